/*
 * Sets up the plugin by registering services, HTTP clients and a shared cache in an Autofac
 * container builder. When the plugin runs, it starts the nomenclature service and adds a
 * plugins-menu button. The button opens a modal settings dialog whose view and view model come
 * from a short-lived child scope. The button's registration handle is stored in the caller's
 * subscription, so disposing that subscription removes the button.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Autofac;

using LazyCache;

using Plugin.App.Services;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;
using Clients.Bellissimo.Clients;
using Clients.Bellissimo.Interfaces;
using UniversalCommunicatorClientLibrary;
using Plugin.App.Interfaces;
using Resto.Front.Api.Attributes;
using Plugin.Sdk;
using Plugin.Sdk.Interfaces;
using Serilog;

using System.Reactive.Disposables;
using Clients.General.HttpClient;
using Clients.General.HttpClient.DI;
using Clients.General.HttpClient.Models.Configurations;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : EntryPointWpfV8<FrontPlugin, GeneralConstantsService>
    {

        /// <summary>
        /// Returns a configuration with no sinks and no minimum level set.
        /// </summary>
        protected override LoggerConfiguration GetLoggerConfiguration()
        {
            return new LoggerConfiguration();
        }

        public override ContainerBuilder PreBuild(ContainerBuilder builder, Assembly assembly)
        {
            return base.PreBuild(builder, assembly);
        }
    }

    public class FrontPlugin : IFrontPlugin
    {
        public void Configuration(ContainerBuilder builder)
        {
            // One CachingService instance is shared as IAppCache by both API clients below.
            builder.Register(_ =>
                {
                    return new CachingService();
                })
                .As<IAppCache>()
                .SingleInstance();

            // Without SingleInstance, these configuration services use Autofac's default
            // per-dependency lifetime, so each resolve creates a new instance.
            builder.RegisterType<UniversalCommunicatorPluginConfigurationService>()
                .AsSelf();

            builder.RegisterType<BellissimoPluginConfigurationService>()
                .AsSelf();

            builder.RegisterType<FiscalizationService>()
                .As<IFiscalizationService>()
                .SingleInstance();

            builder.RegisterType<NomenclatureService>()
                .As<INomenclatureService>()
                .SingleInstance();

            builder.RegisterType<OrderConverter>()
                .As<IOrderConverter>();

            builder.Register(ctx =>
            {
                // The configuration is read through Get() each time the client is resolved, so a
                // newly resolved client sees the current settings. A client already captured by a
                // singleton keeps the values it was built with.
                return new MenuItemsClient(ctx.Resolve<BellissimoPluginConfigurationService>().Get(),
                    ctx.Resolve<ILogger>(), ctx.Resolve<IAppCache>());
            }).As<IMenuItemsClient>();
            
            
            builder.Register(ctx =>
            {
                return new OrganizationClient(ctx.Resolve<BellissimoPluginConfigurationService>().Get(),
                    ctx.Resolve<ILogger>(), ctx.Resolve<IAppCache>());
            }).As<IOrganizationClient>();
            
            // HTTP calls time out after 10 seconds, and JSON serialization omits properties whose
            // value is null.
            builder.RegisterModule(new AutofacHttpClientModule()
            {
                HttpClientOptions = new HttpClientOptions()
                {
                    Timeout = TimeSpan.FromSeconds(10)
                },
                JsonConvertOptions = new JsonConvertOptions()
                {
                    NullValueHandling = NullValueHandling.Ignore
                }
            });

            // This client depends on HttpClientFabric, which is provided by the module registered
            // above.
            builder.Register(ctx => new UniversalCommunicatorClient(ctx.Resolve<HttpClientFabric>(), ctx.Resolve<ILogger>(), ctx.Resolve<UniversalCommunicatorPluginConfigurationService>().Get()))
                .As<IUniversalCommunicatorClient>();
        }

        public void Run(IContainer container, CompositeDisposable subscription)
        {
            container.Resolve<INomenclatureService>().Start();

            // The disposable returned for the button is added to the subscription, so disposing
            // the subscription removes the menu item.
            subscription.Add(Resto.Front.Api.PluginContext.Operations.AddButtonToPluginsMenu(
                "Bellissimo: настройки", viewManager => ShowSettings(container, viewManager)));
        }

        private static void ShowSettings(IContainer container, IViewManager viewManager)
        {
            var screen = new AppRouterScreen();
            // The child scope adds the screen, the view manager and the dialog types. The using
            // declaration disposes the scope only when the method ends.
            using var scope = container.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(screen).As<IScreen>();
                builder.RegisterInstance(viewManager);
                builder.RegisterType<UniversalCommunicatorConfigurationViewModel>();
                // PropertiesAutowired fills the view's public settable ViewModel property with the
                // view model registered in this scope.
                builder.RegisterType<UniversalCommunicatorConfigurationView>().PropertiesAutowired();
            });

            screen.View.Content = scope.Resolve<UniversalCommunicatorConfigurationView>();
            // ShowDialog blocks until the window closes, so the scope and its view model stay
            // alive for the whole dialog.
            screen.View.ShowDialog();
        }

        /// <summary>
        /// Performs no cleanup.
        /// </summary>
        public void Stop(IContainer container)
        {
        }

        public Dictionary<string, string> GetTags(IComponentContext context)
        {
            // A new empty dictionary is returned on every call, so the plugin reports no tags.
            return new Dictionary<string, string>();
        }
    }
}
