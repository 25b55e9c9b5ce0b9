namespace Plugin.AlroTra
{
    using System;
    using System.Collections.Generic;

    using Plugin.AlroTra.App.Handlers;
    using Plugin.Extension;

    using Serilog;

    /// <summary>
    /// Модуль AlroTra: обработчики заказов доставки, кнопок плагина, диагностики и лояльности
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Запуск: обработчики кладутся в общий стек подписок, их освобождает точка входа
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CreateDeliveryOrderHandler());
            subscriptions.Push(new PluginButtonsHandler());
            subscriptions.Push(new DiagnosticsMenuAppHandler());
            subscriptions.Push(new ScreenNavigatingHandler());
            Log.Information("Module {PluginName} started", Consts.PluginName);
        }

        /// <summary>
        /// Остановка: освобождает ядро зависимостей
        /// </summary>
        public static void Stop()
        {
            PluginContext.Kernel?.Dispose();
            Log.Information("Module {PluginName} stopped", Consts.PluginName);
        }
    }
}
