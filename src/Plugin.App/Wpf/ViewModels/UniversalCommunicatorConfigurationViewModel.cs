/*
 * Lets the user edit and save the plugin's connection settings for two services, a universal
 * communicator and Bellissimo, in a routed WPF view. On construction the load command builds one
 * Dataflow chain per service and copies the stored settings into bindable properties. The save
 * command posts a trigger into the head of each chain. Each chain snapshots the current
 * properties, checks them against its service, saves them if no error was recorded, and hands the
 * result to its last block, where the save command waits on Receive. When both results are clean
 * the view closes; otherwise a yes/no dialog decides whether both configs are saved anyway before
 * the view closes.
 */
#region

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows.Threading;
using Autofac;
using Clients.Bellissimo.Clients;
using Clients.Bellissimo.Models;
using Clients.General.HttpClient;
using JetBrains.Annotations;
using LazyCache;
using Newtonsoft.Json;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;
using Unit = System.Reactive.Unit;

#endregion

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// The block fields below stay null until LoadCommandHandle has run, so a save only works after
    /// the load has finished.
    /// </summary>
    public class UniversalCommunicatorConfigurationViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// Head of the communicator chain: it ignores the posted int and emits a snapshot of the
        /// current properties.
        /// </summary>
        private TransformBlock<int, FlowModelConfigurationValidate<UniversalCommutatorConfig>>
            _universalCommunicatorStartValidation;

        private TransformBlock<FlowModelConfigurationValidate<UniversalCommutatorConfig>,
            FlowModelConfigurationValidate<UniversalCommutatorConfig>> _universalCommunicatorValidation;

        private TransformBlock<FlowModelConfigurationValidate<UniversalCommutatorConfig>,
            FlowModelConfigurationValidate<UniversalCommutatorConfig>> _universalCommunicatorSaveConfiguration;

        /// <summary>
        /// Head of the Bellissimo chain, which runs three steps after the snapshot: organization
        /// check, menu check, save.
        /// </summary>
        private TransformBlock<int, FlowModelConfigurationValidate<BellissimoConfig>> _bellissimoStartValidation;

        private TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
            FlowModelConfigurationValidate<BellissimoConfig>> _bellissimoOrganizationValidation;

        private TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
            FlowModelConfigurationValidate<BellissimoConfig>> _bellissimoMenuValidation;

        private TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
            FlowModelConfigurationValidate<BellissimoConfig>> _bellissimoSaveConfiguration;


        /// <summary>
        /// Builds a new config from the property values as they are at this moment, with no error
        /// set, so each save checks what is on screen rather than what is stored.
        /// </summary>
        private FlowModelConfigurationValidate<UniversalCommutatorConfig> UniversalCommunicatorStartValidation(
            int arg)
        {
            return new FlowModelConfigurationValidate<UniversalCommutatorConfig>
            {
                Exception = null,
                Configuration = new UniversalCommutatorConfig()
                {
                    Token = UCToken,
                    Server = UCAddress,
                    NotFiscalSource = NotFiscalSource,
                    UseFullFiscal = UseFullFiscal
                }
            };
        }

        /// <summary>
        /// Asks the service for the cash number. A null or empty answer, or any exception, is
        /// stored in flowData.Exception instead of being thrown, so the item always reaches the
        /// save block and Receive never waits for an item that was dropped.
        /// </summary>
        private FlowModelConfigurationValidate<UniversalCommutatorConfig> UniversalCommunicatorValidation(
            FlowModelConfigurationValidate<UniversalCommutatorConfig> flowData)
        {
            try
            {
                var client = new UniversalCommunicatorClient(_lifetimeScope.Resolve<HttpClientFabric>(), _logger,
                    flowData.Configuration);
                var cashNumber = client.CashNumber();
                if (string.IsNullOrEmpty(cashNumber))
                {
                    flowData.Exception =
                        new Exception("Не корректные настройки для подключения к UniversalCommunicator");
                }
            }
            catch (Exception e)
            {
                flowData.Exception = e;
            }

            return flowData;
        }

        /// <summary>
        /// Saves only when the check left Exception null. A failure while saving is stored the same
        /// way, so the save command treats it like a failed check.
        /// </summary>
        private FlowModelConfigurationValidate<UniversalCommutatorConfig> UniversalCommunicatorSaveConfiguration(
            FlowModelConfigurationValidate<UniversalCommutatorConfig> flowData)
        {
            try
            {
                if (flowData.Exception == null)
                {
                    _universalCommunicatorConfigurationService.Save(flowData.Configuration);
                }
            }
            catch (Exception e)
            {
                flowData.Exception = e;
            }

            return flowData;
        }

        #region Bellissimo Validation

        private FlowModelConfigurationValidate<BellissimoConfig> BellissimoStartValidation(int arg)
        {
            return new FlowModelConfigurationValidate<BellissimoConfig>()
            {
                Exception = null,
                Configuration = new BellissimoConfig
                {
                    TerminalId = this.TerminalId,
                    MenuUrl = this.MenuUrl,
                    MenuToken = this.MenuToken,
                    OrganizationUrl = this.OrganizationUrl,
                    OrganizationToken = this.OrganizationToken
                }
            };
        }

        /// <summary>
        /// A null organization, or an exception from the client, marks the snapshot as failed. The
        /// item is passed on either way.
        /// </summary>
        private FlowModelConfigurationValidate<BellissimoConfig> BellissimoOrganizationValidation(
            FlowModelConfigurationValidate<BellissimoConfig> flowData)
        {
            try
            {
                var client = new OrganizationClient(flowData.Configuration, _logger,
                    _lifetimeScope.Resolve<IAppCache>());
                var organization = client.GetOrganization();
                if (organization == null)
                {
                    flowData.Exception =
                        new Exception(
                            "Не корректные настройки для подключения к сервису Bellissimo");
                }
            }
            catch (Exception e)
            {
                flowData.Exception = e;
            }

            return flowData;
        }

        /// <summary>
        /// Runs even when the organization check has failed. An empty menu counts as a failure
        /// because FirstOrDefault returns null. For example, if the organization step set an error
        /// and this call returns items, that error stays. If this call throws, its exception
        /// replaces the earlier one, so only the last error reaches the save step.
        /// </summary>
        private FlowModelConfigurationValidate<BellissimoConfig> BellissimoMenuValidation(
            FlowModelConfigurationValidate<BellissimoConfig> flowData)
        {
            try
            {
                var client = new MenuItemsClient(flowData.Configuration, _logger, _lifetimeScope.Resolve<IAppCache>());
                var menu = client.GetMenuItems();
                if (menu.FirstOrDefault() == null)
                {
                    flowData.Exception =
                        new Exception(
                            "Не корректные настройки для подключения к сервису Bellissimo");
                }
            }
            catch (Exception e)
            {
                flowData.Exception = e;
            }

            return flowData;
        }

        /// <summary>
        /// Like the communicator save: it saves only a snapshot with no recorded error and stores
        /// any save failure in Exception.
        /// </summary>
        private FlowModelConfigurationValidate<BellissimoConfig> BellissimoSaveConfiguration(
            FlowModelConfigurationValidate<BellissimoConfig> flowData)
        {
            try
            {
                if (flowData.Exception == null)
                {
                    _bellissimoPluginConfigurationService.Save(flowData.Configuration);
                }
            }
            catch (Exception e)
            {
                flowData.Exception = e;
            }

            return flowData;
        }

        #endregion

        #region Service

        private readonly ILogger _logger;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly UniversalCommunicatorPluginConfigurationService _universalCommunicatorConfigurationService;
        private readonly BellissimoPluginConfigurationService _bellissimoPluginConfigurationService;

        /// <summary>
        /// Looks up the host view's dispatcher each time it is read. It is null when HostScreen is
        /// not an AppRouterScreen or has no view, which is why most calls use ?.Invoke.
        /// </summary>
        private Dispatcher _dispatcher => (HostScreen as AppRouterScreen)?.View?.Dispatcher;

        #endregion

        #region Front Api

        [Reactive] public IViewManager ViewManager { get; set; }


        #endregion

        #region Store Property

        [Reactive] public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        [Reactive] public ReactiveCommand<Unit, Unit> CancelCommand { get; set; }

        private ReactiveCommand<Unit, Unit> LoadCommand { get; set; }

        #endregion

        #region ViewModel Property

        [Reactive] public string MenuUrl { get; set; }

        [Reactive] public string MenuToken { get; set; }

        [Reactive] public string OrganizationUrl { get; set; }

        [Reactive] public string OrganizationToken { get; set; }

        [Reactive] public string TerminalId { get; set; }

        [Reactive] public string UCAddress { get; set; }

        [Reactive] public string UCToken { get; set; }

        [Reactive] public string NotFiscalSource { get; set; }

        [Reactive] public bool UseFullFiscal { get; set; }

        /// <summary>
        /// Set to true through the dispatcher when a save starts, and set back to false on the save
        /// worker once both chain results are in.
        /// </summary>
        [Reactive] public bool IsWaiting { get; set; }

        #endregion

        #region Private Method

        /// <summary>
        /// Expires after 30 seconds. Its token is passed only to the run of the load command.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Owns the three commands and their error subscriptions.
        /// </summary>
        private readonly CompositeDisposable _disposable;

        /// <summary>
        /// Builds both chains and then loads the stored configs. The chains must exist before
        /// SaveCommandHandle posts to them.
        /// </summary>
        private IObservable<Unit> LoadCommandHandle()
        {
            return Observable.StartAsync(async () =>
            {
                _universalCommunicatorStartValidation =
                    new TransformBlock<int, FlowModelConfigurationValidate<UniversalCommutatorConfig>>(
                        UniversalCommunicatorStartValidation);
                _universalCommunicatorValidation =
                    new TransformBlock<FlowModelConfigurationValidate<UniversalCommutatorConfig>,
                        FlowModelConfigurationValidate<UniversalCommutatorConfig>>(
                        UniversalCommunicatorValidation);
                _universalCommunicatorSaveConfiguration =
                    new TransformBlock<FlowModelConfigurationValidate<UniversalCommutatorConfig>,
                        FlowModelConfigurationValidate<UniversalCommutatorConfig>>(UniversalCommunicatorSaveConfiguration);

                // LinkTo is called without options, so completion does not propagate. The chains
                // stay open and carry one item for each save.
                _universalCommunicatorStartValidation.LinkTo(_universalCommunicatorValidation);
                _universalCommunicatorValidation.LinkTo(_universalCommunicatorSaveConfiguration);


                _bellissimoStartValidation = new TransformBlock<int, FlowModelConfigurationValidate<BellissimoConfig>>(
                    BellissimoStartValidation);
                _bellissimoOrganizationValidation =
                    new TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
                        FlowModelConfigurationValidate<BellissimoConfig>>(
                        BellissimoOrganizationValidation);
                _bellissimoMenuValidation =
                    new TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
                        FlowModelConfigurationValidate<BellissimoConfig>>(BellissimoMenuValidation);
                _bellissimoSaveConfiguration =
                    new TransformBlock<FlowModelConfigurationValidate<BellissimoConfig>,
                        FlowModelConfigurationValidate<BellissimoConfig>>(BellissimoSaveConfiguration);

                _bellissimoStartValidation.LinkTo(_bellissimoOrganizationValidation);
                _bellissimoOrganizationValidation.LinkTo(_bellissimoMenuValidation);
                _bellissimoMenuValidation.LinkTo(_bellissimoSaveConfiguration);

                // Both stored configs are read before any property is set. Setting the [Reactive]
                // properties raises change notifications, so bound fields show the stored values.
                var bellissimo = _bellissimoPluginConfigurationService.Load();
                var uc = _universalCommunicatorConfigurationService.Load();

                MenuUrl = bellissimo.MenuUrl;
                MenuToken = bellissimo.MenuToken;
                OrganizationUrl = bellissimo.OrganizationUrl;
                OrganizationToken = bellissimo.OrganizationToken;
                TerminalId = bellissimo.TerminalId;
                UCAddress = uc.Server;
                UCToken = uc.Token;
                NotFiscalSource = uc.NotFiscalSource;
                UseFullFiscal = uc.UseFullFiscal;
            });
        }

        /// <summary>
        /// Every command failure is logged here at Information level, with the exception and its
        /// message.
        /// </summary>
        private void ErrorLogged(Exception ex) => _logger?.Information(ex, "[Error] Execute command is failed: \r\n{0}",
            ex.Message);


        /// <summary>
        /// Runs the whole save on a separate task, so the blocking Receive calls and the dialog
        /// happen there, and the view is touched through the dispatcher.
        /// </summary>
        private IObservable<Unit> SaveCommandHandle()
        {
            return Observable.StartAsync(async () =>
            {
                await Task.Factory.StartNew(() =>
                {
                    _dispatcher?.Invoke(() => { IsWaiting = true; });
                    // The posted value is ignored. Each block turns one input into one output, so
                    // one Post yields exactly one item at each chain's last block.
                    _universalCommunicatorStartValidation.Post(0);
                    _bellissimoStartValidation.Post(0);

                    // Receive blocks until the communicator chain's save step has produced its
                    // result. The two chains run at the same time, so the wait lasts about as long
                    // as the slower one.
                    var universalCommunicatorFlowModelConfigurationValidate =
                        _universalCommunicatorSaveConfiguration.Receive();
                    var bellissimoFlowModelConfigurationValidate = _bellissimoSaveConfiguration.Receive();

                    // After both results arrive, the worker waits five seconds before clearing
                    // IsWaiting and acting on them.
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                    IsWaiting = false;
                    // When both results are clean, each chain has already saved its config in its
                    // own save block, so closing the view is all that is left.
                    if (universalCommunicatorFlowModelConfigurationValidate.Exception == null &&
                        bellissimoFlowModelConfigurationValidate.Exception == null)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            (HostScreen as AppRouterScreen)?.View?.Close();
                        });
                    }

                    else if (_lifetimeScope.Resolve<IDialogService>().ShowYesNo(
                        "Ошибка в настройках плагина",
                        "При сохранении настроек выявлены проблемы, вы уверены что хотите сохранить текуще настройки?",
                        "Да", "Нет"))
                    {
                        // Saves the snapshots exactly as they were checked, including any that
                        // failed. A chain whose checks passed has already saved once in its own
                        // save block, so its config is saved a second time here.
                        _universalCommunicatorConfigurationService.Save(universalCommunicatorFlowModelConfigurationValidate.Configuration);
                        _bellissimoPluginConfigurationService.Save(bellissimoFlowModelConfigurationValidate.Configuration);

                        _dispatcher?.Invoke(() => { (HostScreen as AppRouterScreen)?.View?.Close(); });
                    }
                    else
                    {
                        // Choosing No also closes the view. A chain whose checks passed has still
                        // saved its config in its save block.
                        _dispatcher?.Invoke(() => { (HostScreen as AppRouterScreen)?.View?.Close(); });
                    }
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
            }, RxApp.MainThreadScheduler);
        }

        #endregion

        #region ViewModel life

        /// <summary>
        /// The route segment is the class name.
        /// </summary>
        [UsedImplicitly] public string UrlPathSegment => nameof(UniversalCommunicatorConfigurationViewModel);
        public IScreen HostScreen { get; }

        public UniversalCommunicatorConfigurationViewModel(ILifetimeScope lifetimeScope, IViewManager viewManager,
            IScreen screen)
        {
            // This token's timeout starts counting at construction, so it covers only the load
            // started at the end of the constructor.
            _cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            _disposable = new CompositeDisposable();

            _lifetimeScope = lifetimeScope;

            _logger = _lifetimeScope.Resolve<ILogger>();
            _universalCommunicatorConfigurationService =
                _lifetimeScope.Resolve<UniversalCommunicatorPluginConfigurationService>();
            _bellissimoPluginConfigurationService = _lifetimeScope.Resolve<BellissimoPluginConfigurationService>();

            HostScreen = screen;
            ViewManager = viewManager;

            // HostScreen is cast directly here, without "as". The constructor therefore needs an
            // AppRouterScreen that already has a view, or the cast or the member access throws
            // before any command exists.
            CancelCommand = ReactiveCommand.Create(((AppRouterScreen) HostScreen).View.Close).DisposeWith(_disposable);
            SaveCommand = ReactiveCommand.CreateFromObservable(SaveCommandHandle).DisposeWith(_disposable);
            LoadCommand = ReactiveCommand.CreateFromObservable(LoadCommandHandle).DisposeWith(_disposable);
            // Errors from all three commands are sent to ErrorLogged. These subscriptions keep the
            // errors from reaching ReactiveUI's default exception handler.
            _disposable.Add(LoadCommand.ThrownExceptions.Subscribe(ErrorLogged));
            _disposable.Add(SaveCommand.ThrownExceptions.Subscribe(ErrorLogged));
            _disposable.Add(CancelCommand.ThrownExceptions.Subscribe(ErrorLogged));

            // Starts the load right away with the 30-second token. The constructor does not wait
            // for it, so a save that starts before the load finishes finds the blocks still null.
            LoadCommand.Execute().RunAsync(_cancellationTokenSource.Token);
        }

        #endregion
    }
}
