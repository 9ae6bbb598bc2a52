/*
 * Starts and stops the plugin inside the iiko Front host. The constructor first builds the global
 * Serilog logger, which writes to Sentry and to the host log. It then initializes the plugin
 * context and view session, and passes the shared subscription stack to Main.Run so that
 * registered work can be undone later. Dispose reverses this order: it stops Main, disposes
 * subscriptions newest first, shuts down the view session and closes the Serilog logger last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Plugin.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
         // Стек подписок
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Any startup exception goes to the host log and is swallowed, so a failing step leaves
        /// every later step unrun.
        /// </summary>
        public EntryPoint()
        {
            this.subscriptions = new Stack<IDisposable>();
            try
            {
                // Must run before Main.Run because it sets Log.Logger, which later code logs
                // through.
                this.InitializeComponents();
                
                ViewSession.Initialize();

                Main.Run(
                    this.subscriptions,
                    Consts.ProjectName,
                    Consts.ReleaseType,
                    Consts.ReleaseVersion
                );
                // Logged at Warning so it reaches Sentry's MinimumEventLevel and is sent as an
                // event, not only as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception ex)
            {
                // Uses the host log directly because Serilog may not be configured if
                // InitializeLogger threw.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }
                
        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 200;
                    
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    
                    // Information and above are kept as breadcrumbs attached to later events; only
                    // Warning and above are sent to Sentry as events.
                    options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;

                    // Queries the host terminal and restaurant while the logger is built, so host
                    // operations must already be usable at this point.
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Every tag value can be null, because each host lookup is read with null-conditional
        /// access.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId",terminal?.Id.ToString());
            options.DefaultTags.Add("TerminalName",terminal?.Name);
            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            options.DefaultTags.Add("TerminalsGroupId",terminalsGroup?.Id.ToString());
            options.DefaultTags.Add("TerminalsGroupName",terminalsGroup?.Name);
            var host = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName",host?.Name);
            options.DefaultTags.Add("DepartmentCode",host?.DepartmentCode);
            options.DefaultTags.Add("CompanyName",host?.CompanyName);
            options.DefaultTags.Add("DepartmentId",host?.DepartmentId.ToString());
        }

        public void Dispose()
        {
            // InvalidComObjectException is ignored without logging; any other exception is logged
            // and shutdown continues.
            try
            {
                Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
                        
            // Stack order disposes subscriptions in reverse of registration, and each Dispose is
            // guarded so that one failure does not stop the rest.
            while (this.subscriptions.Any())
            {
                try
                {
                    this.subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }
            
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
            // Closes the Serilog logger and its sinks only after every step that might log through
            // it.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
