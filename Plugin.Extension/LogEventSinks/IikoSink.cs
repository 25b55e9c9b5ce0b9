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

            // Error and Fatal go to the host's Error, with the exception overload when there is one.
            if (logEvent.Level >= LogEventLevel.Error &&
                logEvent.Exception != null)
            {
                PluginContext.Log.Error(renderMessage, logEvent.Exception);
                return;
            }

            if (logEvent.Level >= LogEventLevel.Error)
            {
                PluginContext.Log.Error(renderMessage);
                return;
            }

            // Info and Warn take no exception, so it is written into the message.
            if (logEvent.Exception != null)
                renderMessage += Environment.NewLine + logEvent.Exception;

            // Only Information maps to Info. Verbose, Debug and Warning all fall through to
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
