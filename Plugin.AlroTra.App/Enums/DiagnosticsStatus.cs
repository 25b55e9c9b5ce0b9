namespace Plugin.AlroTra.App.Enums
{
    /// <summary>
    /// Результат проверки диагностики
    /// </summary>
    public enum DiagnosticsStatus
    {
        Success,
        Error
    }
}
