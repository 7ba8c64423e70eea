using System;
using System.Net.Http;
using Clients.Bellissimo.Models;
using Clients.General.HttpClient;
using Clients.General.HttpClient.Models.Configurations;
using LazyCache;
using Serilog;

namespace Clients.Bellissimo.Clients
{
	/// <summary>
	/// Базовый клиент микросервисов сети: запросы с токеном и кэширование ответов
	/// </summary>
	public abstract class BellissimoClient
	{
		private static readonly HttpClientFabric Fabric = new HttpClientFabric(new HttpClientOptions(), new JsonConvertOptions());
		private readonly ILogger _logger;
		private readonly IAppCache _appCache;

		/// <inheritdoc cref="BellissimoConfig"/>
		protected BellissimoConfig Config { get; }

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		protected BellissimoClient(BellissimoConfig config, ILogger logger, IAppCache appCache)
		{
			Config = config;
			_logger = logger;
			_appCache = appCache;
		}

		/// <summary>
		/// Метод запрашивает данные у сервиса или из кэша, null если сервис отказал
		/// </summary>
		protected T? Get<T>(string server, string path, string token) where T : class
		{
			var key = $"{server}|{path}|{token}";
			var cached = _appCache.Get<T>(key);

			if (cached != null)
				return cached;

			try
			{
				var value = Fabric.Send<T>(HttpMethod.Get, server, path, token);
				_appCache.Add(key, value);
				return value;
			}
			catch (Exception ex)
			{
				_logger?.Error(ex, "Сервис {Server} отказал в запросе {Path}", server, path);
				return null;
			}
		}
	}
}
