/*
 * Forwards each Serilog event to the iiko host log, rendering the message template with the given
 * format provider.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            string formattedMessage = logEvent.RenderMessage(_formatProvider);
            
            // Only Error and Information map to matching host levels; Verbose, Debug, Warning and
            // Fatal all go to Warn, and an exception is passed on only for Error events.
            if (logEvent.Level == LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(formattedMessage, logEvent.Exception);
            }
            else if (logEvent.Level == LogEventLevel.Error)
            {
                PluginContext.Log.Error(formattedMessage);
            }
            else if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(formattedMessage);
            }
            else
            {
                PluginContext.Log.Warn(formattedMessage);
            }
        }
    }
}
