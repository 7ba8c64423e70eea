using System;
using System.IO;
using System.Xml.Serialization;
using Autofac;
using Clients.Bellissimo.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Stubs;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.Tests
{
	/// <summary>
	/// Плагин, запущенный в хосте-заменителе с настройками на сервисы-заменители
	/// </summary>
	internal sealed class PluginRun : IDisposable
	{
		public ServiceStandIns Services { get; }
		public FrontHost Host { get; }
		public EntryPoint Plugin { get; }
		public string Configs { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public PluginRun(string terminalId = "terminal-1")
		{
			// каждый запуск начинается с пустого кэша, как новый процесс iikoFront
			CachingService.DefaultCacheProvider = new Lazy<ICacheProvider>(() => new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
			Services = StandIns.Start(out var server);
			Directory.CreateDirectory(Configs);
			Write("base.bellissimo_config.xml", new BellissimoConfig
			{
				OrganizationUrl = server, OrganizationToken = "organization-token", MenuUrl = server, MenuToken = "menu-token", TerminalId = terminalId
			});
			Write("base.universal_communicator_config.xml", new UniversalCommutatorConfig { Server = server, Token = "uc-token" });
			Host = new FrontHost(Configs);
			Plugin = new EntryPoint();
		}

		public T Resolve<T>() => Plugin.Container.Resolve<T>();

		/// <summary>
		/// Writes the base settings files, which the plugin's configuration services fall back to
		/// when no current file exists.
		/// </summary>
		private void Write<T>(string file, T config)
		{
			using var stream = File.Create(Path.Combine(Configs, file));
			new XmlSerializer(typeof(T)).Serialize(stream, config);
		}

		public void Dispose()
		{
			Plugin.Dispose();
			Services.Dispose();
			Directory.Delete(Configs, true);
		}
	}
}
