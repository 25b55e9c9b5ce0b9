/*
 * Holds the host's operation and notification services for the State module; both stay null until
 * Initialize copies them from the host's plugin context.
 */
namespace Plugin.State
{
    using Resto.Front.Api;

    /// <summary>
    /// Контекст модуля State: сервисы хоста, которыми он пользуется
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }

        public static INotificationService Notifications { get; private set; }

        /// <summary>
        /// Call this before reading either property.
        /// </summary>
        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
