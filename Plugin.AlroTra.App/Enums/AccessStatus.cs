namespace Plugin.AlroTra.App.Enums
{
    /// <summary>
    /// Ответ MenuApp на проверку client_id и client_secret в конфигураторе
    /// </summary>
    public enum AccessStatus
    {
        NotChecked,
        Allowed,
        Refused,
        HostUnreachable
    }
}
