using LazyCache;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.App.Services
{
	/// <inheritdoc cref="ConfigurationService{UniversalCommutatorConfig}"/>
	public class UniversalCommunicatorPluginConfigurationService : ConfigurationService<UniversalCommutatorConfig>
	{
		/// <inheritdoc/>
		public UniversalCommunicatorPluginConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger? logger) : base(generalTerminal, appCache, logger)
		{
		}

		/// <inheritdoc/>
		/// <summary> 
		/// Метод выполняет инициализацию класса DefaultConfig стандартными данными  
		///  </summary> 
		protected override UniversalCommutatorConfig GetDefaultConfig()
		{
			return new UniversalCommutatorConfig
			{
				Token = "_",
				Server = "http://localhost:8090",
				NotFiscalSource = string.Empty,
				UseFullFiscal = false,
			};
		}

		/// <inheritdoc/>
		/// <summary>
		/// Метод возвращает имя файла базовой конфигурации 
		/// </summary> 
		protected override string BaseConfigFileName => "base.universal_communicator_config.xml";

		/// <inheritdoc/> 
		/// <summary>
		/// Метод возвращает имя файла для текущей конфигурации 
		/// </summary> 
		protected override string ConfigFileName => "universal_communicator_config.xml";
	}
}
