namespace Plugin.AlroTra.App.Handlers
{
    using System;
    using System.Reactive.Disposables;

    using Ninject;

    using Plugin.AlroTra.App.Wpf.Views;

    using Resto.Front.Api;
    using Resto.Front.Api.UI;

    using Serilog;

    using PluginContext = Plugin.AlroTra.PluginContext;

    /// <summary>
    /// Обработчик кнопки диагностики
    /// </summary>
    public sealed class DiagnosticsMenuAppHandler : IDisposable
    {
        /// <summary>
        /// Подписка
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DiagnosticsMenuAppHandler"/>
        /// </summary>
        internal DiagnosticsMenuAppHandler()
        {
            var compositeDisposable = new CompositeDisposable();
            compositeDisposable.Add(PluginContext.Operations.AddButtonToPluginsMenu("MenuApp diagnostics", OpenMenuAppDiagnostics));
            // The diagnostics view opens from the plugins menu, and by itself when a cafe session
            // opens if the saved MenuApp settings ask for it (OpenDiagnostic).
            compositeDisposable.Add(PluginContext.Notifications.CafeSessionOpening.Subscribe(OpenMenuAppDiagnostics));
            _subscription = compositeDisposable;
        }

        /// <summary>
        /// Открытие диагностики
        /// </summary>
        /// <param name="arg">
        /// Аргументы
        /// </param>
        private void OpenMenuAppDiagnostics((IReceiptPrinter printer, IViewManager viewManager) arg)
        {
            // The session-opening notification supplies its arguments in the reverse tuple order,
            // so they are swapped here to reuse the menu handler.
            if (PluginContext.MenuAppConfig.OpenDiagnostic)
            {
                OpenMenuAppDiagnostics((arg.viewManager, arg.printer));
            }
        }

        /// <summary>
        /// Открытие диагностики
        /// </summary>
        /// <param name="arg">
        /// Аргументы
        /// </param>
        private void OpenMenuAppDiagnostics((IViewManager viewManager, IReceiptPrinter printer) arg)
        {
            try
            {
                // All dependencies are resolved from the kernel inside the view factory, so a
                // resolution failure surfaces here and is only logged.
                PluginContext.ViewSession.ShowView(
                    () => new DiagnosticsMenuAppView(
                        PluginContext.Kernel.Get<Clients.MenuApp.Interfaces.IAuthenticationClient>(),
                        PluginContext.Kernel.Get<Clients.MenuApp.Interfaces.IMenuAppConfig>(),
                        PluginContext.Kernel.Get<IOperationService>(),
                        PluginContext.Kernel.Get<Resto.Front.Api.Data.Security.ICredentials>()));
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
