using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LazyCache;
using Plugin.Sdk.Models;
using Serilog;

namespace Plugin.Sdk.Services
{
	/// <summary>
	/// Сервис конфигурации плагина, хранимой в XML файлах папки конфигураций
	/// </summary>
	public abstract class ConfigurationService<T> where T : class
	{
		private readonly GeneralTerminalInfo _generalTerminal;
		private readonly IAppCache _appCache;
		private readonly ILogger? _logger;
		private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		protected ConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger? logger)
		{
			_generalTerminal = generalTerminal;
			_appCache = appCache;
			_logger = logger;
		}

		/// <summary>
		/// Метод возвращает конфигурацию по-умолчанию
		/// </summary>
		protected abstract T GetDefaultConfig();

		/// <summary>
		/// Имя файла базовой конфигурации
		/// </summary>
		protected abstract string BaseConfigFileName { get; }

		/// <summary>
		/// Имя файла текущей конфигурации
		/// </summary>
		protected abstract string ConfigFileName { get; }

		/// <summary>
		/// Метод читает текущую конфигурацию, иначе базовую, иначе возвращает конфигурацию по-умолчанию
		/// </summary>
		public T Load()
		{
			foreach (var file in new[] { ConfigFileName, BaseConfigFileName }.Select(PathOf).Where(File.Exists))
			{
				_logger?.Information("Чтение конфигурации {File}", file);
				using var stream = File.OpenRead(file);
				return (T)_serializer.Deserialize(stream);
			}

			return GetDefaultConfig();
		}

		/// <summary>
		/// Метод возвращает конфигурацию из кэша, загружая ее при отсутствии
		/// </summary>
		public T Get() => _appCache.GetOrAdd(GetType().FullName, Load);

		/// <summary>
		/// Метод записывает текущую конфигурацию и обновляет кэш
		/// </summary>
		public void Save(T config)
		{
			Directory.CreateDirectory(_generalTerminal.ConfigsDirectory);

			using (var stream = File.Create(PathOf(ConfigFileName)))
				_serializer.Serialize(stream, config);

			_appCache.Add(GetType().FullName, config);
		}

		private string PathOf(string fileName) => Path.Combine(_generalTerminal.ConfigsDirectory, fileName);
	}
}
