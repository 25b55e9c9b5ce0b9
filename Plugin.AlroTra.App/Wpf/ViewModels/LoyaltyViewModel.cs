/*
 * Runs the loyalty window before payment. The cashier sends a coupon, which MenuApp checks against
 * the order's ticket, or enters a card number, or skips, or cancels. Each path leaves its outcome
 * in the ViewResult passed in and then closes the window. An Exception means cancel or failure, a
 * LoyaltyResult carries either a coupon with its discount or a card number, and both null means
 * skip. Commands run away from the UI thread, so closing goes through the window's dispatcher.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Wpf.Models;
using Plugin.AlroTra.App.Wpf.Views;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.ViewModels
{
    /// <summary>
    /// Takes a coupon, checked with MenuApp, or a card number before payment, and leaves the outcome in the view result.
    /// </summary>
    public sealed class LoyaltyViewModel : ReactiveObject
    {
        private readonly LoyaltyView _view;
        /// <summary>
        /// Shared with whoever opened the window; it is the only way results leave this view model.
        /// </summary>
        private readonly ViewResult _viewResult;
        private readonly IPosLoyaltyClient _posLoyaltyClient;
        private readonly IOrder _order;
        private readonly CompositeDisposable _disposables;
        private string _coupon;
        private string _cardNumber;

        public LoyaltyViewModel(LoyaltyView view, ViewResult viewResult, IPosLoyaltyClient posLoyaltyClient, IOrder order)
        {
            _view = view;
            _viewResult = viewResult;
            _posLoyaltyClient = posLoyaltyClient;
            _order = order;
            CouponCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(ApplyCoupon));
            CardNumberCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(() =>
            {
                // The card number is not checked here, so any text, even an empty one, is taken as
                // it stands.
                _viewResult.LoyaltyResult = new LoyaltyResult { CardNumber = CardNumber };
                CloseView();
            }));
            // Skip closes the window and leaves the view result untouched.
            SkipCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(CloseView));
            CancelCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(() =>
            {
                // Cancel is reported as an exception, so the caller can tell it apart from Skip.
                _viewResult.Exception = new OperationCanceledException("Loyalty cancelled by the cashier");
                CloseView();
            }));

            // Any other error is left for the caller in the view result, and the window closes.
            _disposables = new CompositeDisposable
            {
                CouponCommand.ThrownExceptions.Merge(CardNumberCommand.ThrownExceptions)
                             .Merge(SkipCommand.ThrownExceptions)
                             .Merge(CancelCommand.ThrownExceptions)
                             .Subscribe(ex =>
                             {
                                 Log.Error(ex, ex.Message);
                                 // An error overwrites any exception already stored. The window
                                 // then closes, whatever the command had done before it failed.
                                 _viewResult.Exception = ex;
                                 CloseView();
                             })
            };
        }

        public string Coupon
        {
            get => _coupon;
            set => this.RaiseAndSetIfChanged(ref _coupon, value);
        }

        public string CardNumber
        {
            get => _cardNumber;
            set => this.RaiseAndSetIfChanged(ref _cardNumber, value);
        }

        public ReactiveCommand<Unit, Unit> CouponCommand { get; }

        public ReactiveCommand<Unit, Unit> CardNumberCommand { get; }

        public ReactiveCommand<Unit, Unit> SkipCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelCommand { get; }

        /// <summary>
        /// Sends the coupon with the order's ticket; on success keeps it with its discount and closes, else tells the
        /// cashier and stays open.
        /// </summary>
        private void ApplyCoupon()
        {
            // The ticket reflects the order as it is now: subtotal is the sum of amount × price
            // over the items, and total is the host's ResultSum.
            var response = _posLoyaltyClient.CalculateDiscount(new CalculateBody
            {
                Discounts = new[] { new Discount { RedemptionCode = Coupon } },
                Ticket = _order.ToMenuAppTicket()
            });
            // All three must hold: HTTP success, body status "OK" and a ticket in the data. For
            // example, a 200 reply with any other status counts as rejected.
            var ticket = response.IsSuccessful && response.Data?.Status == "OK" ? response.Data.Data?.Ticket : null;
            if (ticket is null)
            {
                // ErrorMessage covers transport failures; otherwise the response body is shown.
                // The window stays open so the cashier can try again.
                PluginContext.Operations.AddErrorMessage($"MenuApp did not accept the coupon {Coupon}: {response.ErrorMessage ?? response.Content}");
                return;
            }

            // The discount comes from the ticket MenuApp returned; nothing is computed here.
            _viewResult.LoyaltyResult = new LoyaltyResult { Coupon = Coupon, Discount = ticket.Discount };
            CloseView();
        }

        private void CloseView()
        {
            // Invoke waits until the window has been closed on its own thread.
            _view.Dispatcher.Invoke(_view.Close);
        }
    }
}
