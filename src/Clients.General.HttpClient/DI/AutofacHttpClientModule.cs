/*
 * Registers an HTTP client factory with Autofac, built from the two option properties, which start
 * as default option objects and can be replaced before the module loads.
 */
using Autofac;
using Clients.General.HttpClient.Models.Configurations;

namespace Clients.General.HttpClient.DI
{
	/// <summary>
	/// Модуль регистрации фабрики http клиентов
	/// </summary>
	public class AutofacHttpClientModule : Module
	{
		/// <inheritdoc cref="Models.Configurations.HttpClientOptions"/>
		public HttpClientOptions HttpClientOptions { get; set; } = new HttpClientOptions();

		/// <inheritdoc cref="Models.Configurations.JsonConvertOptions"/>
		public JsonConvertOptions JsonConvertOptions { get; set; } = new JsonConvertOptions();

		/// <inheritdoc/>
		protected override void Load(ContainerBuilder builder)
		{
			// One instance is built here and registered, so every resolution of the factory shares
			// it.
			builder.RegisterInstance(new HttpClientFabric(HttpClientOptions, JsonConvertOptions));
		}
	}
}
