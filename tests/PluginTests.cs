using System;
using System.Collections.Generic;
using System.Linq;
using Plugin;
using Plugin.Extension;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests share the host stand-in, Serilog's Log.Logger and the Sentry SDK, so they stay in one class,
    /// which xunit runs one test at a time.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// This is the host log's own Entries list, not a copy, so anything the plugin logs shows
        /// up here.
        /// </summary>
        private readonly List<(string Level, string Message, Exception Exception)> _hostLog = PluginContext.Log.Entries;

        /// <summary>
        /// xunit builds a new instance for each test, so this resets the shared host state before
        /// each one and undoes changes such as the null terminal in FailedStartIsContained.
        /// </summary>
        public PluginTests()
        {
            _hostLog.Clear();
            PluginContext.Operations.AgentId = Guid.NewGuid();
            PluginContext.Operations.Terminal = new Terminal { Id = Guid.NewGuid(), Name = "Front 1" };
            PluginContext.Operations.Restaurant = new Restaurant { Name = "Cafe Lira", DepartmentCode = "D-07" };
        }

        [Fact]
        public void LoadsAndUnloads()
        {
            new EntryPoint().Dispose();

            Assert.Contains(_hostLog, e => e.Level == "Warn" && e.Message.StartsWith("Start project:"));
            Assert.Contains(_hostLog, e => e.Level == "Warn" && e.Message.Contains("Front 1") && e.Message.Contains("Cafe Lira"));
            Assert.Contains(_hostLog, e => e.Level == "Info" && e.Message.Contains("module started"));
            Assert.Contains(_hostLog, e => e.Level == "Info" && e.Message.Contains("module stopped"));
            // Last() requires that nothing is logged after the stop message.
            Assert.Equal("Plugin stopped.", _hostLog.Last().Message);
        }

        [Fact]
        public void FailedStartIsContained()
        {
            // With no terminal, the constructor must log a NullReferenceException at Error instead
            // of throwing. The module then never starts, so Dispose logs no "module stopped".
            PluginContext.Operations.Terminal = null;

            var plugin = new EntryPoint();
            Assert.Contains(_hostLog, e => e.Level == "Error" && e.Exception is NullReferenceException);
            plugin.Dispose();

            Assert.DoesNotContain(_hostLog, e => e.Message.Contains("module stopped"));
            Assert.Equal("Plugin stopped.", _hostLog.Last().Message);
        }

        [Fact]
        public void HostLogSinkWritesAtTheEventsLevel()
        {
            var failure = new InvalidOperationException("failure");
            using (var logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger())
            {
                logger.Error(failure, "error {Code}", 1);
                logger.Error("error {Code}", 2);
                logger.Information("info {Code}", 3);
                logger.Warning("warning {Code}", 4);
                logger.Fatal(failure, "fatal {Code}", 5);
            }

            // Fatal is written as Error, and the messages arrive rendered: "fatal {Code}" with 5
            // gives "fatal 5". The one (Exception) cast gives the array's tuples an Exception
            // element.
            Assert.Equal(
                new[] { ("Error", "error 1", failure), ("Error", "error 2", null), ("Info", "info 3", null), ("Warn", "warning 4", (Exception)null), ("Error", "fatal 5", failure) },
                _hostLog.ToArray());
        }

        [Fact]
        public void SentryGetsWarningsAsTaggedEventsAndInformationAsBreadcrumbs()
        {
            var events = new List<SentryEvent>();
            var plugin = new EntryPoint();
            // The processor is added after the plugin has started, so it goes on the scope of the
            // SDK the plugin set up and sees each event sent after this point.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
            {
                events.Add(e);
                return e;
            }));

            Log.Information("breadcrumb {Code}", 1);
            Log.Warning("event {Code}", 2);
            plugin.Dispose();

            // Exactly one event means Information gave none and Warning gave one. The plugin has
            // therefore lowered MinimumEventLevel to Warning from the options' default of Error,
            // and the Information entry comes back as a breadcrumb on that event.
            var sent = Assert.Single(events);
            Assert.Equal("event 2", sent.Message.Message);
            Assert.Equal(SentryLevel.Warning, sent.Level);
            Assert.Equal("0.5.21", sent.Release);
            Assert.Equal("Front 1", sent.Tags["TerminalName"]);
            Assert.Contains(sent.Breadcrumbs, b => b.Message == "breadcrumb 1");
        }
    }
}
