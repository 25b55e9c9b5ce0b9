namespace Plugin.AlroTra.App.Extensions.MenuApp
{
    using System;
    using System.Linq;

    using Clients.MenuApp.Enums;
    using Clients.MenuApp.Models;

    using Plugin.AlroTra.App.Extensions;

    using Resto.Front.Api;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Editors;

    /// <summary>
    /// Расширения для работы заказов с MenuApp
    /// </summary>
    public static class MenuAppExtensions
    {
        /// <summary>
        /// Название типа оплаты хоста для скидок MenuApp
        /// </summary>
        public const string DiscountPaymentTypeName = "MenuApp";

        public const string CouponKey = "MenuAppCoupon";

        public const string CardNumberKey = "MenuAppCardNumber";

        /// <summary>
        /// Тип оплаты для скидки MenuApp; null, если на хосте его нет
        /// </summary>
        public static IPaymentType GetMenuAppDiscountPaymentType(this IOperationService operationService)
        {
            return operationService.GetPaymentTypes().FirstOrDefault(paymentType => paymentType.Name == DiscountPaymentTypeName);
        }

        /// <summary>
        /// Чек MenuApp из заказа
        /// </summary>
        public static Ticket ToMenuAppTicket(this IOrder order)
        {
            return new Ticket
            {
                Id = order.Id.ToString(),
                OrderType = order is IDeliveryOrder ? OrderType.Delivery : OrderType.DineIn,
                Subtotal = order.Items.Sum(item => item.Amount * item.Price),
                Total = order.ResultSum,
                Items = order.Items.Select(item => new OrderItem { Name = item.Name, Quantity = item.Amount, PriceLevel = new PriceLevel { Price = item.Price } }).ToArray()
            };
        }

        /// <summary>
        /// Сохраняет купон в заказе
        /// </summary>
        /// <returns>
        /// Заказ, каким его теперь держит хост
        /// </returns>
        public static IOrder SetMenuAppCoupon(this IOrder order, string coupon, IOperationService operationService)
        {
            return Edit(order, operationService, editSession => editSession.AddOrderExternalData(CouponKey, coupon, order));
        }

        /// <summary>
        /// Добавляет в заказ оплату скидки MenuApp
        /// </summary>
        public static IOrder AddMenuAppDiscount(this IOrder order, decimal discount, IOperationService operationService)
        {
            var paymentType = operationService.GetMenuAppDiscountPaymentType()
                              ?? throw new InvalidOperationException("Не найден тип оплаты для скидки MenuApp");
            return Edit(order, operationService, editSession => editSession.AddPaymentItem(discount, paymentType, order));
        }

        /// <summary>
        /// Сохраняет номер карты в заказе
        /// </summary>
        public static IOrder SetMenuAppCardNumber(this IOrder order, string cardNumber, IOperationService operationService)
        {
            return Edit(order, operationService, editSession => editSession.AddOrderExternalData(CardNumberKey, cardNumber, order));
        }

        /// <summary>
        /// Вносит изменение в заказ в сессии редактирования от имени плагина
        /// </summary>
        /// <returns>
        /// Заказ, каким его теперь держит хост
        /// </returns>
        private static IOrder Edit(IOrder order, IOperationService operationService, Action<IEditSession> change)
        {
            var editSession = operationService.CreateEditSession();
            change(editSession);
            return editSession.SubmitChanges(operationService).Orders.Single(item => item.Id == order.Id);
        }
    }
}
