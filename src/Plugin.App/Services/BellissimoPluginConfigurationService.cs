using Clients.Bellissimo.Models;
using LazyCache;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Services
{
	/// <inheritdoc cref="ConfigurationService{BellissimoConfig}"/>
	public class BellissimoPluginConfigurationService : ConfigurationService<BellissimoConfig>
	{
		/// <inheritdoc/>
		public BellissimoPluginConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger? logger) : base(generalTerminal, appCache, logger)
		{
		}

		/// <inheritdoc/>
		/// <summary> 
		/// Метод выполняет инициализацию класса DefaultConfig стандартными данными  
		///  </summary> 
		protected override BellissimoConfig GetDefaultConfig()
		{
			return new BellissimoConfig
			{
				OrganizationToken = "_",
				OrganizationUrl = "https://branch.pizzeria.example",
				MenuToken = "_",
				MenuUrl = "https://delivery.pizzeria.example",
			};
		}

		/// <inheritdoc/>
		/// <summary>
		/// Метод возвращает имя файла базовой конфигурации 
		/// </summary> 
		protected override string BaseConfigFileName => "base.bellissimo_config.xml";

		/// <inheritdoc/> 
		/// <summary>
		/// Метод возвращает имя файла для текущей конфигурации 
		/// </summary> 
		protected override string ConfigFileName => "bellissimo_config.xml";
	}
}
