using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;

namespace Plugin.Sdk.Interfaces
{
	/// <summary>
	/// Плагин, запускаемый точкой входа SDK
	/// </summary>
	public interface IFrontPlugin
	{
		/// <summary>
		/// Метод регистрирует службы плагина в контейнере
		/// </summary>
		void Configuration(ContainerBuilder builder);

		/// <summary>
		/// Метод запускает плагин; подписки плагина освобождаются при его остановке
		/// </summary>
		void Run(IContainer container, CompositeDisposable subscription);

		/// <summary>
		/// Метод останавливает плагин
		/// </summary>
		void Stop(IContainer container);

		/// <summary>
		/// Метод возвращает метки плагина для журнала
		/// </summary>
		Dictionary<string, string> GetTags(IComponentContext context);
	}
}
