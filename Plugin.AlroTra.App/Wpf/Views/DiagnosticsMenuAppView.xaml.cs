/*
 * Code-behind for the MenuApp diagnostics window. The constructor builds its view model from the
 * dependencies it is given. Each time the window activates, it binds the result list and the two
 * buttons, and WhenActivated disposes those bindings when the window deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using Clients.MenuApp.Interfaces;
using Plugin.AlroTra.App.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.AlroTra.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для DiagnosticsMenuAppView.xaml
    /// </summary>
    public partial class DiagnosticsMenuAppView : IViewFor<DiagnosticsMenuAppViewModel>
    {
        public DiagnosticsMenuAppView(IAuthenticationClient authenticationClient, IMenuAppConfig menuAppConfig, IOperationService operations, ICredentials credentials)
        {
            InitializeComponent();
            // The view model is set before WhenActivated, so it exists when the bindings are first
            // made.
            ViewModel = new DiagnosticsMenuAppViewModel(this, authenticationClient, menuAppConfig, operations, credentials);
            this.WhenActivated(SetupBindings);
        }

        /// <summary>
        /// A dependency property holds the view model, so WPF bindings and ReactiveUI both see the
        /// same instance.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DiagnosticsMenuAppViewModel), typeof(DiagnosticsMenuAppView));

        public DiagnosticsMenuAppViewModel ViewModel
        {
            get => (DiagnosticsMenuAppViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        /// <summary>
        /// The untyped setter casts, so assigning any other view-model type throws.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (DiagnosticsMenuAppViewModel) value; }

        private void SetupBindings(CompositeDisposable disposable)
        {
            // One-way only: the list shows the view model's items but never writes them back.
            this.OneWayBind(ViewModel, x => x.DiagnosticsItems, x => x.DiagnosticsListView.ItemsSource).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.DiagnosticCommand, view => view.DiagnosticButton).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.CloseCommand, view => view.CloseButton).DisposeWith(disposable);
        }
    }
}
