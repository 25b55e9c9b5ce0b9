/*
 * Before the payment screen opens, shows a loyalty view for the order and applies what was entered
 * there. The view writes its outcome into a ViewResult object that is read after ShowView returns:
 * a coupon with a positive discount is stored on the order along with a discount, otherwise a card
 * number is stored. Cancellation is passed back to the caller; any other error is logged and not
 * rethrown.
 */
namespace Plugin.AlroTra.App.Handlers
{
    using System;
    using System.Reactive.Disposables;

    using Plugin.AlroTra.App.Extensions.MenuApp;
    using Plugin.AlroTra.App.Wpf.Models;
    using Plugin.AlroTra.App.Wpf.Views;

    using Serilog;

    /// <summary>
    /// Обработчик изменения экрана
    /// </summary>
    public sealed class ScreenNavigatingHandler : IDisposable
    {
        /// <summary>
        /// Подписка
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScreenNavigatingHandler"/>
        /// </summary>
        internal ScreenNavigatingHandler()
        {
            _subscription = new CompositeDisposable
                                {
                                    PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen)
                                };
        }

        /// <summary>
        /// Происходит переход на экран платежа
        /// </summary>
        /// <param name="arg">
        /// Аргументы
        /// </param>
        private void OnNavigatingToPaymentScreen((Resto.Front.Api.Data.Orders.IOrder order, 
                                                  Resto.Front.Api.Data.Organization.IPointOfSale pos, 
                                                  Resto.Front.Api.IOperationService operationService, 
                                                  Resto.Front.Api.UI.IViewManager viewManager, 
                                                  Resto.Front.Api.OperationContexts.INavigatingToPaymentScreenOperationContext context) arg)
        {
            try
            {
                // A new result object is created for each navigation and shared with the view; it
                // is the only way the view's outcome comes back here.
                var viewResult = new ViewResult();
                PluginContext.ViewSession.ShowView(() => new LoyaltyView(viewResult, PluginContext.PosLoyaltyClient, arg.order, arg.viewManager));
                // An exception stored by the view is rethrown so it reaches the general catch
                // below and is logged there.
                if (viewResult.Exception != null)
                {
                    throw viewResult.Exception;
                }

                // A null result leaves the order unchanged.
                if (viewResult.LoyaltyResult != null)
                {                    
                    // A coupon takes priority: when Coupon is set, CardNumber is ignored even if
                    // it is also filled.
                    if (!string.IsNullOrWhiteSpace(viewResult.LoyaltyResult.Coupon))
                    {
                        // A coupon with a zero or negative discount, e.g. Discount 0, applies
                        // neither the coupon nor the discount.
                        if (viewResult.LoyaltyResult.Discount > decimal.Zero)
                        {
                            // The coupon is set first and the discount is added on what that call
                            // returns; both use the operation service from the navigation
                            // argument.
                            arg.order.SetMenuAppCoupon(viewResult.LoyaltyResult.Coupon, arg.operationService)
                               .AddMenuAppDiscount(viewResult.LoyaltyResult.Discount, arg.operationService);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(viewResult.LoyaltyResult.CardNumber))
                    {
                        // Used only when no coupon was entered, e.g. an empty Coupon with
                        // CardNumber "123" stores just the card number.
                        arg.order.SetMenuAppCardNumber(viewResult.LoyaltyResult.CardNumber, arg.operationService);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unlogged so it reaches the code that raised the
                // notification, unlike other errors.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
