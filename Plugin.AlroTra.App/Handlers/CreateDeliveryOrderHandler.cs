/*
 * Watches order change notifications and treats the first sighting of an order id that was not
 * there at construction as that order's creation. For a new delivery order it looks in the comment
 * for a single %duration:N% tag, sets the delivery duration to N minutes, and writes the comment
 * back without the tag. Ids seen are kept in a list shared by both handlers, so each order is
 * handled at most once, even when handling fails. Exceptions are logged rather than passed back to
 * the notification stream.
 */
namespace Plugin.AlroTra.App.Handlers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Text.RegularExpressions;

    using Plugin.AlroTra.App.Extensions;

    using Polly;

    using Resto.Front.Api;
    using Resto.Front.Api.Data.Common;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.Extensions;

    using Serilog;

    using PluginContext = Plugin.AlroTra.PluginContext;

    /// <summary>
    /// Обработчик событий создания заказа: при создании заказа доставки меняет duration
    /// </summary>
    public sealed class CreateDeliveryOrderHandler : IDisposable
    {
        /// <summary>
        /// Созданные и проверенные заказы
        /// </summary>
        private readonly List<Guid> _createdOrderIds;

        /// <summary>
        /// Подписки
        /// </summary>
        private readonly CompositeDisposable _subscriptions;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CreateDeliveryOrderHandler"/>
        /// </summary>
        internal CreateDeliveryOrderHandler()
        {
            // Seeding the list with the orders returned at construction means later changes to
            // them are never taken as creations; only ids that appear afterwards are processed.
            _createdOrderIds = PluginContext.Operations.GetOrders(false).Select(item => item.Id).ToList();
            // OrderChanged fires on any change, so the id check in the handler is what turns it
            // into a creation event; the subscription is kept in the composite so Dispose can end
            // it.
            _subscriptions = new CompositeDisposable { PluginContext.Notifications.OrderChanged.Subscribe(OnOrderCreated) };
        }

        /// <summary>
        /// Заказ изменен
        /// </summary>
        /// <param name="arg">
        /// Аргументы
        /// </param>
        private void OnOrderCreated(EntityChangedEventArgs<IOrder> arg)
        {
            try
            {
                // An id already in the list was either present at construction or handled before,
                // so repeated change events for the same order do nothing.
                if (_createdOrderIds.Contains(arg.Entity.Id))
                {
                    return;
                }

                try
                {
                    // Orders that are not delivery orders are only recorded, not changed.
                    if (arg.Entity is IDeliveryOrder deliveryOrder)
                    {
                        OnDeliveryOrderCreated(deliveryOrder);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
                finally
                {
                    // Recorded in finally, so a failed or non-delivery order is still marked as
                    // seen and is not tried again on its next change event.
                    _createdOrderIds.Add(arg.Entity.Id);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Заказ доставки создан
        /// </summary>
        /// <param name="deliveryOrder">
        /// Заказ доставки
        /// </param>
        private void OnDeliveryOrderCreated(IDeliveryOrder deliveryOrder)
        {
            try
            {
                Log.Information("Принят заказ доставки {OrderNumber}:{OrderId}. Origin name:{OriginName}. Comment: {Comment}.", deliveryOrder.Number, deliveryOrder.Id, deliveryOrder.OriginName, deliveryOrder.Comment);
                // A null comment becomes an empty string, which the regex can search and in which
                // it finds no match.
                var orderComment = deliveryOrder.Comment ?? string.Empty;
                // The pattern needs both percent signs and the word duration; digits may be
                // absent, e.g. %duration:% matches but then fails the number parse and changes
                // nothing.
                var regex = new Regex(@"(%(duration):\d*%)");
                var matches = regex.Matches(orderComment);
                // Exactly one tag is required: a comment holding %duration:30% and %duration:45%
                // takes the else branch and is left unchanged.
                if (matches.Count == 1)
                {
                    // Removing the tag keeps the rest of the comment, e.g. "Call first
                    // %duration:45%" becomes "Call first " with the trailing space kept.
                    var newComment = orderComment.Replace(matches[0].Value, string.Empty);
                    // Stripping the percent signs and the prefix leaves only the digits:
                    // %duration:45% gives 45 minutes. Empty digits or a number too large for int
                    // make TryParse fail, and then nothing is changed or logged.
                    if (int.TryParse(matches[0].Value.Replace("%", string.Empty).Replace("duration:", string.Empty), out var duration))
                    {
                        // Only an order locked elsewhere is retried: up to 20 more attempts, 5
                        // seconds apart, so the call can wait about 100 seconds before the last
                        // lock error escapes to the outer catch. Any other exception is not
                        // retried.
                        Policy.Handle<EntityAlreadyInUseException>()
                              .WaitAndRetry(
                                   20,
                                   retryAttempt => TimeSpan.FromSeconds(5),
                                   (ex, timeSpan, retryNumber, context) =>
                                   {
                                       Log.Information("Change delivery duration failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.", ex.GetType(), ex.Message, timeSpan, retryNumber);
                                   })
                              .Execute(() =>
                              {
                                  var deliveryDuration = TimeSpan.FromMinutes(duration);
                                  // The order is fetched again before each change, on every retry
                                  // too, so each edit works on its current state.
                                  deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);                                  
                                  // The duration changes before the comment; if the comment change
                                  // hits a lock error, the whole block, duration included, runs
                                  // again on the retry.
                                  PluginContext.Operations.ChangeDeliveryDuration(deliveryDuration, deliveryOrder, PluginContext.Credentials);
                                  deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);
                                  PluginContext.Operations.ChangeDeliveryComment(newComment, deliveryOrder, PluginContext.Credentials);
                                  Log.Information("В коментарии заказа {OrderNumber}:{OrderId} найдена нужная строка и применен новый duration. Duration: {Duration}", deliveryOrder.Number, deliveryOrder.Id, deliveryDuration);   
                              });
                    }
                }
                else
                {
                    Log.Information(
                        "В коментарии заказа {OrderNumber}:{OrderId} не найдена нужная строка.",
                        deliveryOrder.Number,
                        deliveryOrder.Id);
                }
            }
            catch (Exception ex)
            {
                // When retries run out or another error occurs, it is logged here; if the comment
                // change never succeeded, the comment still holds the tag.
                Log.Error(
                    ex,
                    "В коментарии заказа {OrderNumber}:{OrderId} не найдена нужная строка. Ошибка: {ErrorMessage}",
                    deliveryOrder.Number,
                    deliveryOrder.Id,
                    ex.Message);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Ending the subscription stops further order events from reaching the handler.
            _subscriptions.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
