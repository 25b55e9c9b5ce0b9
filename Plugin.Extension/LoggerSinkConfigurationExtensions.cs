/*
 * Lets Serilog configuration call WriteTo.IikoSink to register an IikoSink that writes to the host
 * log.
 */
using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Plugin.Extension.LogEventSinks;

namespace Plugin.Extension
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            // A null provider is passed through unchanged for message rendering.
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
