using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Models;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using Splat;
using ILogger = Serilog.ILogger;

namespace Plugin.Sdk
{
	/// <summary>
	/// Точка входа плагина iikoFront (API V8): журнал, контейнер, запуск и остановка плагина.
	/// Окна WPF создаются только при их открытии.
	/// </summary>
	public abstract class EntryPointWpfV8<TPlugin, TConstants> : IFrontPlugin
		where TPlugin : Interfaces.IFrontPlugin, new()
		where TConstants : class
	{
		private readonly TPlugin _plugin = new TPlugin();
		private readonly CompositeDisposable _subscription = new CompositeDisposable();
		private readonly ILogger _logger;

		/// <summary>
		/// Контейнер плагина
		/// </summary>
		public IContainer Container { get; }

		/// <summary>
		/// Конструктор, вызываемый iikoFront
		/// </summary>
		protected EntryPointWpfV8()
		{
			_logger = GetLoggerConfiguration().CreateLogger();

			var builder = PreBuild(new ContainerBuilder(), GetType().Assembly);
			_plugin.Configuration(builder);
			Container = builder.Build();

			_logger.Information("Запуск плагина {@Tags}", _plugin.GetTags(Container));
			_plugin.Run(Container, _subscription);
		}

		/// <summary>
		/// Метод возвращает настройки журнала плагина
		/// </summary>
		protected virtual LoggerConfiguration GetLoggerConfiguration() => new LoggerConfiguration();

		/// <summary>
		/// Метод регистрирует то, что плагину дают iikoFront и SDK
		/// </summary>
		public virtual ContainerBuilder PreBuild(ContainerBuilder builder, Assembly assembly)
		{
			var operations = PluginContext.Operations;

			builder.RegisterInstance(_logger.ForContext("Plugin", assembly.GetName().Name)).As<ILogger>();
			builder.RegisterInstance(operations).As<IOperationService>();
			builder.Register(_ => operations.GetCredentials()).As<ICredentials>();
			builder.RegisterInstance(new GeneralTerminalInfo { ConfigsDirectory = operations.GetConfigsDirectoryPath() });
			builder.RegisterType<TConstants>().SingleInstance();
			builder.RegisterType<DialogService>().As<IDialogService>();
			Locator.CurrentMutable.RegisterConstant(new ResourceService());

			return builder;
		}

		/// <summary>
		/// Метод останавливает плагин и освобождает его ресурсы
		/// </summary>
		public void Dispose()
		{
			_plugin.Stop(Container);
			_subscription.Dispose();
			Container.Dispose();
			_logger.Information("Плагин остановлен");
		}
	}
}
