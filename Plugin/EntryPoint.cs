/*
 * Starts the plugin and shuts it down. It configures a global Serilog logger that writes to Sentry
 * and to the front API's own log, then initializes two plugin contexts and a view session, and
 * starts the AlroTra and State modules. Both modules receive one shared stack, where they can
 * leave disposables for later release. Dispose undoes this in reverse order: it stops the modules,
 * empties the stack, shuts down the view session, and flushes the logger last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Events;

namespace Plugin
{

    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Shared with both Run calls. Dispose pops it last-in-first-out, so the disposable
        /// registered last is released first.
        /// </summary>
        readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // A throw here skips every later step. For example, if ViewSession.Initialize fails,
            // neither module runs. The error goes to the front API log because Serilog may not be
            // set up yet.
            try
            {
                // Must come first so the logger and both contexts exist before the view session
                // and modules use them.
                InitializeComponents();
                ViewSession.Initialize();
                AlroTra.Main.Run(subscriptions);
                State.Main.Run(subscriptions);

                ShowStartInfo();
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
        }


        private void ShowStartInfo()
        {
            try
            {
                // Logged at Warning, so it reaches Sentry as an event rather than only as a
                // breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", 
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType);
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            // The contexts are initialized after the logger, so anything they log already goes
            // through the configured sinks.
            AlroTra.PluginContext.Initialize();
            State.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Replaces the static Log.Logger used throughout the plugin.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and above become breadcrumbs, and Warning and above become
                    // Sentry events. Debug and Verbose entries never reach Sentry.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    // These tags are read once, during configuration, so they hold the host values
                    // from startup.
                    AddIikoTags(item);
                })
            .WriteTo.IikoSink(null)
            .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            // When a host object is null, the null-conditional calls yield null, and that tag is
            // added with a null value.
            var terminal = Resto.Front.Api.PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal?.Name);
            var terminalsGroup = Resto.Front.Api.PluginContext.Operations.GetHostTerminalsGroup();
            item.DefaultTags.Add("TerminalsGroupId", terminalsGroup?.Id.ToString());
            item.DefaultTags.Add("TerminalsGroupName", terminalsGroup?.Name);
            var restaurant = Resto.Front.Api.PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant?.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            item.DefaultTags.Add("CompanyName", restaurant?.CompanyName);
            item.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        public void Dispose()
        {
            try
            {
                AlroTra.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }

            try
            {
                State.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
            
            while (subscriptions.Any())
            {
                try
                {
                    // Pop runs before Dispose, so an item that throws is already off the stack and
                    // the loop still ends.
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                }
                catch (Exception exception)
                {
                    Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
       
            // Runs last so that log entries from shutdown are flushed. The final message uses the
            // front API log because Serilog is closed by then.
            Log.CloseAndFlush();
            Resto.Front.Api.PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
