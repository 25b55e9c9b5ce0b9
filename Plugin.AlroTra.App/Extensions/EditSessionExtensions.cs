namespace Plugin.AlroTra.App.Extensions
{
    using Resto.Front.Api;
    using Resto.Front.Api.Editors;

    using PluginContext = Plugin.AlroTra.PluginContext;

    /// <summary>
    /// Расширения для <see cref="IEditSession"/>
    /// </summary>
    public static class EditSessionExtensions
    {
        /// <summary>
        /// Сохранение изменений
        /// </summary>
        /// <param name="editSession">
        /// Сессия
        /// </param>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <returns>
        /// Объект сущности
        /// </returns>
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            // Falls back to the plugin's global operation service when none is given; changes are
            // always submitted with the plugin's own credentials.
            return (operationService ?? PluginContext.Operations).SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
