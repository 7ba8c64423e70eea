using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.UI;
using Serilog;
using Splat;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Wpf.ViewModels
{
	/// <summary>
	/// Модель представления для страницы конфигурации
	/// </summary>
	public class ConfigurationViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
	{
		private readonly ILogger? _logger;
		private readonly IAppCache _appCache;
		private readonly UniversalCommunicatorPluginConfigurationService _universalCommunicatorConfigurationService;
		private readonly BellissimoPluginConfigurationService _bellissimoPluginConfigurationService;
		private readonly ILifetimeScope _lifetimeScope;
		/// <summary>
		/// Token for the load started at the end of the constructor.
		/// </summary>
		private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
		/// <summary>
		/// Holds the three commands and their error subscriptions, so Dispose releases them
		/// together.
		/// </summary>
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		/// <summary>
		/// Флаг видимости контрола загрузки
		/// </summary>
		[Reactive]
		public Visibility IsWaiting { get; set; } = Visibility.Hidden;

		/// <summary>
		/// Сообщение отображаемое в контроле загрузки
		/// </summary>
		[Reactive]
		public string WaitingMessage { get; set; } = string.Empty;

		/// <summary>
		/// Команда сохранения конфигурации
		/// </summary>
		[Reactive]
		public ReactiveCommand<Unit, Unit> SaveCommand { get; }

		/// <summary>
		/// Команда закрытия окна конфигурации
		/// </summary>
		[Reactive]
		public ReactiveCommand<Unit, Unit> CancelCommand { get; }

		/// <summary>
		/// Команда загрузки данных конфигурации
		/// </summary>
		[Reactive]
		public ReactiveCommand<Unit, Unit> LoadCommand { get; }

		/// <inheritdoc cref="IViewManager"/>
		[Reactive]
		public IViewManager? ViewManager { get; }

		/// <summary>
		/// токен доступа к библиотеке обмена данных с фискальным регистратором
		/// </summary>
		[Reactive]
		public string? UniversalCommunicatorToken { get; set; }

		/// <summary>
		/// адрес на котором доступна библиотека обмена данных с фискальным регистратором
		/// </summary>
		[Reactive]
		public string? UniversalCommunicatorAddress { get; set; }

		/// <summary>
		/// Url адрес микросервиса меню
		/// </summary>
		[Reactive]
		public string? MenuUrl { get; set; }

		/// <summary>
		/// токен аутентификации микросервиса меню
		/// </summary>
		[Reactive]
		public string? MenuToken { get; set; }

		/// <summary>
		/// Url адрес микросервиса организаций
		/// </summary>
		[Reactive]
		public string? OrganizationUrl { get; set; }

		/// <summary>
		/// токен аутентификации микросервиса организаций
		/// </summary>
		[Reactive]
		public string? OrganizationToken { get; set; }

		/// <summary>
		/// идентификатор терминала
		/// </summary>
		[Reactive]
		public string? TerminalId { get; set; }

		/// <summary>
		/// доступные фискальные кассы 
		/// </summary>
		[Reactive]
		public string NotFiscalSource { get; set; }

		/// <summary>
		/// параметр определяющий будет ли формироваться полная фискализация чека
		/// </summary>
		[Reactive]
		public bool UseFullFiscal { get; set; }

		/// <summary>
		/// Resolved on every access, so HostScreen must be an AppRouterScreen; any other IScreen
		/// throws InvalidCastException here and at the Cancel command.
		/// </summary>
		private Dispatcher _dispatcher => ((AppRouterScreen)HostScreen).View.Dispatcher;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public ConfigurationViewModel(
			ILifetimeScope lifetimeScope,
			ILogger? logger,
			IViewManager viewManager,
			BellissimoPluginConfigurationService bellissimoPluginConfigurationService,
			UniversalCommunicatorPluginConfigurationService universalCommunicatorConfigurationService,
			IAppCache appCache,
			IScreen screen)
		{
			_lifetimeScope = lifetimeScope;
			// Must be assigned before CancelCommand is created and before the load starts, because
			// both go through HostScreen.
			HostScreen = screen;
			_appCache = appCache;
			_logger = logger;
			_bellissimoPluginConfigurationService = bellissimoPluginConfigurationService;
			_universalCommunicatorConfigurationService = universalCommunicatorConfigurationService;
			ViewManager = viewManager;
			SaveCommand = ReactiveCommand.CreateFromObservable(Save).DisposeWith(_disposable);
			CancelCommand = ReactiveCommand.Create(((AppRouterScreen)HostScreen).View.Close).DisposeWith(_disposable);
			LoadCommand = ReactiveCommand.CreateFromObservable(Initialize).DisposeWith(_disposable);

			// The overlay stays up until Initialize finishes. If reading either configuration
			// throws, the overlay is never hidden, and the failure only reaches the log.
			IsWaiting = Visibility.Visible;

			// Without these subscribers, ReactiveUI sends command exceptions to
			// RxApp.DefaultExceptionHandler, which rethrows them by default and would bring the
			// window down.
			_disposable.Add(SaveCommand.ThrownExceptions.Subscribe(ErrorLogged));
			_disposable.Add(CancelCommand.ThrownExceptions.Subscribe(ErrorLogged));
			_disposable.Add(LoadCommand.ThrownExceptions.Subscribe(ErrorLogged));

			// Execute() is cold and does nothing until it is subscribed. RunAsync subscribes it,
			// so the configuration loads as soon as the model is built.
			Observable.RunAsync(LoadCommand.Execute(), _tokenSource.Token);
		}

		/// <summary>
		/// Метод регистрации ошибок
		/// </summary>
		private void ErrorLogged(Exception ex)
		{
			// Failures go to the log at Information level, marked by the [Error] prefix. With a
			// null logger they are dropped silently.
			_logger?.Information(ex, "[Error] Execute command is failed: \r\n{0}", ex.Message);
		}

		#region IRoutableViewModel

		/// <inheritdoc/>
		public string UrlPathSegment => nameof(ConfigurationViewModel);

		/// <inheritdoc />
		public IScreen HostScreen { get; }

		#endregion IRoutableViewModel

		#region Methods

		/// <summary>
		/// Метод инициализирует базовые параметры конфигурации
		/// </summary>
		private IObservable<Unit> Initialize()
		{
			// The configuration is read here. The reactive properties are changed only inside the
			// dispatcher call below, so bound controls update on the window's thread.
			return Observable.StartAsync(async () =>
			{
				var ucConfig = _universalCommunicatorConfigurationService.Get();
				var bellissimoConfig = _bellissimoPluginConfigurationService.Get();

				// Invoke is synchronous, so the observable completes only after every property has
				// been set.
				_dispatcher.Invoke(() =>
				{
					IsWaiting = Visibility.Visible;
					UniversalCommunicatorToken = ucConfig.Token;
					UniversalCommunicatorAddress = ucConfig.Server;
					// NotFiscalSource is non-nullable, so a missing value becomes an empty string.
					// The Bellissimo fields below keep null as it is.
					NotFiscalSource = ucConfig.NotFiscalSource ?? string.Empty;

					MenuUrl = bellissimoConfig.MenuUrl;
					MenuToken = bellissimoConfig.MenuToken;
					OrganizationUrl = bellissimoConfig.OrganizationUrl;
					OrganizationToken = bellissimoConfig.OrganizationToken;
					TerminalId = bellissimoConfig.TerminalId;

					UseFullFiscal = ucConfig.UseFullFiscal;
					IsWaiting = Visibility.Hidden;
				});
			}, RxApp.MainThreadScheduler);
		}

		/// <summary>
		/// Метод сохраняет конфигурацию
		/// </summary>
		private IObservable<Unit> Save()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
			}), RxApp.MainThreadScheduler);
		}

		/// <summary>
		/// Метод освобождает ресурсы модели
		/// </summary>
		public void Dispose()
		{
			// Releases the commands and their subscriptions. After this the commands no longer
			// execute.
			_disposable?.Dispose();
		}

		#endregion Methods
	}
}
