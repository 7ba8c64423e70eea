/*
 * A WPF settings view that binds its controls to a configuration view model whenever the view is
 * active. Eight text boxes and one check box use two-way bindings, so edits flow into the view
 * model and view model changes flow back. The Close and Save buttons run the view model's cancel
 * and save commands. A wait overlay is shown while the view model reports it is waiting. Every
 * binding is disposed when the view deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;

using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;

using ReactiveUI;

using Splat;

namespace Plugin.App.Wpf.Views
{
    public partial class UniversalCommunicatorConfigurationView : IViewFor<UniversalCommunicatorConfigurationViewModel>
    {

        /// <summary>
        /// InitializeComponent must run first because it creates the named controls (text boxes,
        /// buttons, WaitBorder) that the activation block binds to.
        /// </summary>
        public UniversalCommunicatorConfigurationView()
        {
            InitializeComponent();
            // The block runs on each activation, and everything added to d is disposed on
            // deactivation, so showing the view again does not stack duplicate subscriptions.
            this.WhenActivated(d =>
            {
                this.Bind(ViewModel,
                        vm => vm.MenuUrl,
                        v => v.MenuUrlTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.MenuToken,
                        v => v.MenuTokenTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.OrganizationUrl,
                        v => v.OrganizationUrlTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.OrganizationToken,
                        v => v.OrganizationTokenTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.TerminalId,
                        v => v.TerminalIdTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.UCAddress,
                        v => v.UCAddressTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.UCToken,
                        v => v.UCTokenTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.NotFiscalSource,
                        v => v.NotFiscalSourceTextBox.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel,
                        vm => vm.UseFullFiscal,
                        v => v.IsFullFiscalCheckBox.IsChecked)
                    .DisposeWith(d);

                // BindCommand sets the button's Command, so the button is enabled or disabled
                // according to the command's CanExecute.
                this.BindCommand(ViewModel,
                        vm => vm.CancelCommand,
                        v => v.CloseBtn)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel,
                        vm => vm.SaveCommand,
                        v => v.SaveBtn)
                    .DisposeWith(d);
                
                // The null conversion hint is unused; TrueToVisibleConverter replaces the default
                // converter and turns IsWaiting into a Visibility value.
                this.OneWayBind(ViewModel,
                        vm => vm.IsWaiting,
                        v => v.WaitBorder.Visibility,
                        null,
                        new TrueToVisibleConverter())
                    .DisposeWith(d);
            });

            // The null-conditional calls mean no theme is applied, and no error is raised, when
            // the locator or ResourceService is unavailable.
            Locator.Current?.GetService<ResourceService>()?.SetTheme(this.Resources);
        }

        /// <summary>
        /// Storing ViewModel in a dependency property lets the WPF property system and ReactiveUI
        /// read the same value.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(UniversalCommunicatorConfigurationViewModel), typeof(UniversalCommunicatorConfigurationView));

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A value of any other type throws InvalidCastException here; null passes through and
            // clears the view model.
            set => ViewModel = (UniversalCommunicatorConfigurationViewModel)value;
        }

        public UniversalCommunicatorConfigurationViewModel ViewModel
        {
            get => (UniversalCommunicatorConfigurationViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
