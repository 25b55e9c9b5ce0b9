namespace Plugin.AlroTra.App.Wpf.Models
{
    using Plugin.AlroTra.App.Enums;

    /// <summary>
    /// Строка диагностики: проверка, её результат и пояснение
    /// </summary>
    public sealed class DiagnosticsItem
    {
        public string Name { get; set; }

        public DiagnosticsStatus Status { get; set; }

        public string Information { get; set; }
    }
}
