// Small replacement for Sentry.Serilog, which no registry serves, written from the plugin's calls: a Serilog sink
// that hands events and breadcrumbs on to the Sentry SDK (the Sentry package).
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;

        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var level = ToSentryLevel(logEvent.Level);
            // In this stub an entry at or above MinimumEventLevel becomes only an event; the
            // Sentry.Serilog sink also adds such an entry as a breadcrumb, so later events carry
            // it.
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = level });
            }
            else if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                // Both enums name their levels alike.
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)Enum.Parse(typeof(BreadcrumbLevel), level.ToString()));
            }
        }

        public void Dispose()
        {
            SentrySdk.Flush();
            _sdk.Dispose();
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal:
                    return SentryLevel.Fatal;
                case LogEventLevel.Error:
                    return SentryLevel.Error;
                case LogEventLevel.Warning:
                    return SentryLevel.Warning;
                case LogEventLevel.Information:
                    return SentryLevel.Info;
                default:
                    return SentryLevel.Debug;
            }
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
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
