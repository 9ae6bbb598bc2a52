// Stand-in for the Sentry.Serilog package, which no registry serves here: a small Serilog sink that
// hands each event on to the served Sentry SDK.
using System;
using System.Collections.Generic;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    /// <summary>
    /// Events at or above MinimumEventLevel go to Sentry as events, those at or above
    /// MinimumBreadcrumbLevel as breadcrumbs attached to later events.
    /// </summary>
    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions options;
        private readonly IDisposable sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            this.options = options;
            this.sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            string message = logEvent.RenderMessage();
            // Serilog's levels run Verbose..Fatal from 0, Sentry's Debug..Fatal from 0.
            SentryLevel level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1);
            if (logEvent.Level >= this.options.MinimumEventLevel)
            {
                SentryEvent sentryEvent = new SentryEvent(logEvent.Exception);
                sentryEvent.Message = message;
                sentryEvent.Level = level;
                foreach (KeyValuePair<string, LogEventPropertyValue> property in logEvent.Properties)
                {
                    sentryEvent.SetExtra(property.Key, property.Value.ToString());
                }
                SentrySdk.CaptureEvent(sentryEvent);
            }
            else if (logEvent.Level >= this.options.MinimumBreadcrumbLevel)
            {
                // BreadcrumbLevel starts one lower, at Debug = -1.
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)((int)level - 1));
            }
        }

        /// <summary>
        /// Called by Log.CloseAndFlush; sends what is queued and closes the SDK.
        /// </summary>
        public void Dispose()
        {
            SentrySdk.Flush();
            this.sdk.Dispose();
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(
            this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configure)
        {
            SentrySerilogOptions options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
