/*
 * Checks the plugin's lifecycle against the in-memory host, where constructing EntryPoint starts
 * it and Dispose stops it. Also checks how the Serilog sink turns each event level and exception
 * into a host log line.
 */
using System;
using Plugin.Extension;
using Resto.Front.Api.InMemory;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class EntryPointTests
    {
        [Fact]
        public void StartAddsTheMenuButtonsAndStopRemovesThem()
        {
            var host = new InMemoryHost { Terminal = new HostEntity("Terminal 1"), Restaurant = new Restaurant { Name = "Test" } };

            // Constructing the plugin is what starts it.
            var plugin = new EntryPoint();

            Assert.Equal(new[] { "MenuApp Config", "MenuApp diagnostics" }, host.PluginButtons);
            Assert.Contains(host.Log.Lines, line => line.StartsWith("WARN Start project:\"iiko-alrotra\""));
            Assert.DoesNotContain(host.Log.Lines, line => line.StartsWith("ERROR"));
            plugin.Dispose();
            Assert.Empty(host.PluginButtons);
            // The stop message must be the last line the host logged.
            Assert.Equal("INFO Plugin stopped.", host.Log.Lines[host.Log.Lines.Count - 1]);
        }

        [Fact]
        public void IikoSinkMapsTheLevelsOntoTheHostLog()
        {
            var host = new InMemoryHost();
            using var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger();

            logger.Error(new InvalidOperationException("boom"), "with {Name}", "exception");
            logger.Error("error");
            logger.Information("information");
            logger.Debug("debug");
            logger.Fatal(new InvalidOperationException("fatal"), "fatal");
            logger.Warning(new InvalidOperationException("kept"), "warning");

            // Debug maps to WARN and Fatal to ERROR. Error and Fatal add the exception as "(Type:
            // message)" on the same line, while Warning appends its full text on a new line, and
            // string properties render quoted.
            Assert.Equal(new[] { "ERROR with \"exception\" (InvalidOperationException: boom)", "ERROR error", "INFO information", "WARN debug",
                "ERROR fatal (InvalidOperationException: fatal)", "WARN warning" + Environment.NewLine + "System.InvalidOperationException: kept" }, host.Log.Lines);
        }
    }
}
