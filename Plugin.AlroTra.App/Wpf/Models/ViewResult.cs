namespace Plugin.AlroTra.App.Wpf.Models
{
    using System;

    /// <summary>
    /// Что окно оставило вызвавшему: ошибку или результат лояльности
    /// </summary>
    public sealed class ViewResult
    {
        public Exception Exception { get; set; }

        public LoyaltyResult LoyaltyResult { get; set; }
    }

    /// <summary>
    /// Купон с его скидкой или номер карты
    /// </summary>
    public sealed class LoyaltyResult
    {
        public string Coupon { get; set; }

        public decimal Discount { get; set; }

        public string CardNumber { get; set; }
    }
}
