/*
 * Configures Serilog's process-wide static logger and wraps its level methods so that logging
 * failures never reach the caller. InitializeLogger must run first; until then Log.Logger is
 * Serilog's default silent logger.
 */
using System;
using Serilog;
using Serilog.Formatting.Compact;

namespace BrisaRio.Core.Helper
{
    public class SerilogService
    {
        /// <summary>
        /// The console sink gets Debug and above. The file sink gets Information and above as
        /// compact JSON, written asynchronously, rolled daily and capped at 1073741824 = 1024³
        /// bytes per file. A configuration error is swallowed and leaves the previous logger in
        /// place.
        /// </summary>
        public static void InitializeLogger()
        {
            try
            {
                Log.Logger = new LoggerConfiguration()
                    .Enrich.WithMachineName()
                    .Enrich.WithThreadId()
                    .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                    .MinimumLevel.Debug()
                    .WriteTo.Async(a => a.File(new CompactJsonFormatter(), @"Logs\log.json", Serilog.Events.LogEventLevel.Information, fileSizeLimitBytes: 1073741824L, rollingInterval: RollingInterval.Day))
                    .CreateLogger();
            }
            catch (Exception)
            { }
        }

        public static void Information(string messageTemplate, params object[] values)
        {
            try
            {
                Log.Information(messageTemplate, values);
            }
            catch (Exception)
            { }
        }

        public static void Warning(string messageTemplate, params object[] values)
        {
            try
            {
                Log.Warning(messageTemplate, values);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// No property values are passed, so placeholders in the template stay unfilled.
        /// </summary>
        public static void Error(string messageTemplate, Exception ex = null)
        {
            try
            {
                Log.Error(ex, messageTemplate);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Verbose is below the Debug minimum, so these events are dropped.
        /// </summary>
        public static void Verbose(string messageTemplate, params object[] values)
        {
            try
            {
                Log.Verbose(messageTemplate, values);
            }
            catch (Exception)
            { }
        }
    }
}
