/*
 * Logs each cafe session opening along with the host terminal's name. The subscription goes onto
 * the shared stack, so the entry point disposes it. Stop only logs.
 */
namespace Plugin.State
{
    using System;
    using System.Collections.Generic;

    using Serilog;

    /// <summary>
    /// Модуль State: отмечает в журнале открытие кассовой смены
    /// </summary>
    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions)
        {
            // If the host reports no terminal, the name is logged as null rather than failing.
            subscriptions.Push(PluginContext.Notifications.CafeSessionOpening.Subscribe(_ =>
                Log.Information("Cafe session opening on terminal {TerminalName}", PluginContext.Operations.GetHostTerminal()?.Name)));
            Log.Information("Module State started");
        }

        public static void Stop()
        {
            Log.Information("Module State stopped");
        }
    }
}
