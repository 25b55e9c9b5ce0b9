/*
 * Code-behind for the MenuApp settings window, which builds its own view model and binds the
 * controls to it once activated. The constructor passes the view itself to the view model.
 * ReactiveUI's WhenActivated then calls SetupBindings and disposes every binding on deactivation.
 * Text boxes and the diagnostics checkbox are two-way bound. The access status and the wait
 * overlay follow view model state one way.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Plugin.AlroTra.App.Wpf.ViewModels.Configs;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.AlroTra.App.Wpf.Views.Configs
{
    /// <summary>
    /// Логика взаимодействия для MenuAppConfiguratorView.xaml
    /// </summary>
    public partial class MenuAppConfiguratorView: IViewFor<MenuAppConfiguratorViewModel>
    {
        public MenuAppConfiguratorView(IViewManager viewManager)
        {
            InitializeComponent();
            // The view model is created before activation, so the bindings set up below always
            // find a non-null ViewModel.
            ViewModel = new MenuAppConfiguratorViewModel(viewManager, this);
            this.WhenActivated(SetupBindings);
        }

        /// <summary>
        /// Stores ViewModel as a dependency property so that WPF and ReactiveUI can observe when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(MenuAppConfiguratorViewModel), typeof(MenuAppConfiguratorView));

        public MenuAppConfiguratorViewModel ViewModel
        {
            get => (MenuAppConfiguratorViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        /// <summary>
        /// The untyped IViewFor setter casts, so assigning an object of another type throws.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (MenuAppConfiguratorViewModel) value; }

        private void SetupBindings(CompositeDisposable disposable)
        {
            this.Bind(ViewModel, x => x.ClientId, x => x.ClientIdTextBox.Text).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.ClientIdClearCommand, view => view.ClientIdClear).DisposeWith(disposable);

            this.Bind(ViewModel, x => x.ClientSecret, x => x.ClientSecretTextBox.Text).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.ClientSecretClearCommand, view => view.ClientSecretClear).DisposeWith(disposable);

            this.Bind(ViewModel, x => x.Server, x => x.ServerTextBox.Text).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.ServerClearCommand, view => view.ServerClear).DisposeWith(disposable);

            this.Bind(ViewModel, x => x.OpenDiagnostic, x => x.OpenDiagnosticCheckBox.IsChecked).DisposeWith(disposable);

            //Access status
            this.OneWayBind(ViewModel, x => x.Access, x => x.AccessStatusTextBlock.Text).DisposeWith(disposable);
            // The same Access value drives both the status text and its colour, so converters for
            // both target types are needed.
            this.OneWayBind(ViewModel, x => x.Access, x => x.AccessStatusTextBlock.Foreground).DisposeWith(disposable);
            
            this.BindCommand(ViewModel, viewModel => viewModel.VerificationCommand, view => view.VerificationButton).DisposeWith(disposable);
            // The wait overlay shows while verification runs; ReactiveUI converts the boolean into
            // a Visibility value.
            this.WhenAnyObservable(x => x.ViewModel.VerificationCommand.IsExecuting).BindTo(WaitBorder, x => x.Visibility).DisposeWith(disposable);
            
            // This binding writes the same Visibility as the verification one, so whichever
            // command changes state last decides whether the overlay is visible.
            this.WhenAnyObservable(x => x.ViewModel.ApplyCommand.IsExecuting).BindTo(WaitBorder, x => x.Visibility).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.ApplyCommand, view => view.ApplyButton).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.CloseCommand, view => view.CloseButton).DisposeWith(disposable);
        }
    }
}
