/*
 * Code-behind for the loyalty window. The constructor passes the shared ViewResult, the loyalty
 * client and the order to a new view model. On each activation it binds two text boxes both ways
 * and binds four buttons to commands, and all of those bindings are disposed on deactivation.
 */
using System.Reactive.Disposables;
using System.Windows;
using Clients.MenuApp.Interfaces;
using Plugin.AlroTra.App.Wpf.Models;
using Plugin.AlroTra.App.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.AlroTra.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для LoyaltyView.xaml: купон или номер карты MenuApp перед оплатой
    /// </summary>
    public partial class LoyaltyView : IViewFor<LoyaltyViewModel>
    {
        public LoyaltyView(ViewResult viewResult, IPosLoyaltyClient posLoyaltyClient, IOrder order, IViewManager viewManager)
        {
            InitializeComponent();
            // The view model keeps this window so its commands can close it through the
            // dispatcher.
            ViewModel = new LoyaltyViewModel(this, viewResult, posLoyaltyClient, order);
            this.WhenActivated(SetupBindings);
        }

        /// <summary>
        /// A dependency property holds the view model, so WPF bindings and ReactiveUI share one
        /// instance.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(LoyaltyViewModel), typeof(LoyaltyView));

        public LoyaltyViewModel ViewModel
        {
            get => (LoyaltyViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        /// <summary>
        /// The untyped setter casts, so assigning any other view-model type throws.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (LoyaltyViewModel) value; }

        private void SetupBindings(CompositeDisposable disposable)
        {
            // A two-way binding keeps Coupon equal to the box's text, so CouponCommand sends
            // exactly what was typed.
            this.Bind(ViewModel, x => x.Coupon, x => x.CouponTextBox.Text).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.CouponCommand, view => view.CouponButton).DisposeWith(disposable);
            // Bound the same way, so CardNumberCommand stores the text currently in the box.
            this.Bind(ViewModel, x => x.CardNumber, x => x.CardNumberTextBox.Text).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.CardNumberCommand, view => view.CardNumberButton).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.SkipCommand, view => view.SkipButton).DisposeWith(disposable);
            this.BindCommand(ViewModel, viewModel => viewModel.CancelCommand, view => view.CancelButton).DisposeWith(disposable);
        }
    }
}
