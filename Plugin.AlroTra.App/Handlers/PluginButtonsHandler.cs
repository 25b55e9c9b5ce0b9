/*
 * Adds a "MenuApp Config" button to the plugins menu that opens the configurator view, and removes
 * the button on Dispose. The registration is held in a composite disposable, so disposing the
 * handler undoes it.
 */
namespace Plugin.AlroTra.App.Handlers
{
    using System;
    using System.Reactive.Disposables;

    using Plugin.AlroTra.App.Wpf.Views.Configs;

    using Resto.Front.Api;
    using Resto.Front.Api.UI;

    using Serilog;

    using PluginContext = Plugin.AlroTra.PluginContext;

    /// <summary>
    /// Обработчик кнопок плагина
    /// </summary>
    public sealed class PluginButtonsHandler : IDisposable
    {
        /// <summary>
        /// Подписка
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PluginButtonsHandler"/>
        /// </summary>
        internal PluginButtonsHandler()
        {
            var compositeDisposable = new CompositeDisposable();
            // The disposable returned when adding the button is what removes it again, so it must
            // be kept until Dispose.
            compositeDisposable.Add(PluginContext.Operations.AddButtonToPluginsMenu("MenuApp Config", OpenMenuAppConfigurator));
            _subscription = compositeDisposable;
        }

        /// <summary>
        /// Открытие конфигуратора
        /// </summary>
        /// <param name="arg">
        /// Аргументы
        /// </param>
        private void OpenMenuAppConfigurator((IViewManager viewManager, IReceiptPrinter printer) arg)
        {
            try
            {
                // The view manager from the button press is handed to the configurator; the
                // printer part of the argument is not used.
                PluginContext.ViewSession.ShowView(() => new MenuAppConfiguratorView(arg.viewManager));
            }
            catch (Exception ex)
            {
                // Errors while opening the view are logged and not shown to the cashier.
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
