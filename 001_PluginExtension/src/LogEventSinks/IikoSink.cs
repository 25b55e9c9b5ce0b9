using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // A null format provider renders with the current culture.
            var renderMessage = logEvent.RenderMessage(_formatProvider);

            // The exception overload is used only for Error events; Warning, Debug or Fatal events
            // with an exception lose it here.
            if (logEvent.Level == LogEventLevel.Error &&
                logEvent.Exception != null)
            {
                PluginContext.Log.Error(renderMessage, logEvent.Exception);
                return;
            }

            if (logEvent.Level == LogEventLevel.Error)
            {
                PluginContext.Log.Error(renderMessage);
                return;
            }

            // Only Information maps to Info. Verbose, Debug, Warning and Fatal all fall through to
            // Warn below.
            if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(renderMessage);
                return;
            }

            PluginContext.Log.Warn(renderMessage);
        }
    }
}
