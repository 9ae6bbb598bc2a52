/*
 * Runs the plug-in's EntryPoint against the stub host and checks what lands in Sentry and in the
 * host log, which the stub writes to standard output. xUnit builds a new class instance for each
 * test, so the constructor resets PluginContext.Operations with a terminal, group and restaurant
 * before every test. HostLog captures console output around an action.
 */
using System;
using System.IO;
using System.Linq;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

// The host's state and Serilog's logger are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            PluginContext.Operations = new OperationService
            {
                Terminal = new Terminal { Id = Guid.NewGuid(), Name = "Front 1" },
                TerminalsGroup = new TerminalsGroup { Id = Guid.NewGuid(), Name = "Hall" },
                Restaurant = new Restaurant { Name = "Harbour Cafe", DepartmentId = Guid.NewGuid() }
            };
        }

        /// <summary>
        /// Console.Out is put back in finally, so a throwing action does not leave later tests
        /// writing into this buffer; the exception then propagates and nothing is returned.
        /// </summary>
        private static string HostLog(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static void ReportOrder(int number, decimal sum)
        {
            PluginContext.Notifications.ReportOrderChanged(new Order { Number = number, ResultSum = sum });
        }

        [Fact]
        public void StartLogsToHostAndSentry()
        {
            SentryEvent captured = null;
            string log = HostLog(() =>
            {
                using (new EntryPoint())
                {
                    // Registered once EntryPoint has started, so it sees events captured after
                    // that point; returning null drops each event after storing it, so the test
                    // can read it without it being sent.
                    SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(sentryEvent =>
                    {
                        captured = sentryEvent;
                        return null;
                    }));
                    Log.Information("before");
                    Log.Warning("after");
                }
            });

            Assert.Contains("WARN Start project:\"iiko-sailplay\", version:\"10.12.34\", env:\"dev\"", log);
            Assert.Equal("after", captured.Message.Message);
            // Serilog's Warning is 3 and SentrySink.Emit subtracts one, giving 2, which is
            // Sentry's Warning; "before" at Information (2) becomes Info (1), then breadcrumb
            // level 0, which is Info.
            Assert.Equal(SentryLevel.Warning, captured.Level);
            Assert.Equal("Front 1", captured.Tags["TerminalName"]);
            Assert.Equal("Harbour Cafe", captured.Tags["RestaurantName"]);
            Assert.Contains(captured.Breadcrumbs, crumb => crumb.Message == "before" && crumb.Level == BreadcrumbLevel.Info);
        }

        [Fact]
        public void OrdersAreLoggedUntilStop()
        {
            string log = HostLog(() =>
            {
                using (new EntryPoint())
                {
                    ReportOrder(12, 450m);
                    // Stop clears only the running flag, so the handler still receives order 13
                    // but skips logging it.
                    Plugin.SailPlay.Main.Stop();
                    ReportOrder(13, 99m);
                }
            });

            Assert.Contains("INFO Order 12 changed, sum 450", log);
            Assert.DoesNotContain("Order 13", log);
        }

        [Fact]
        public void DisposeStopsAndReleasesTheHandler()
        {
            // Disposing this instance must release its order handler; otherwise the next
            // instance's report of order 14 would be logged more than once, once for each live
            // subscription.
            string stopped = HostLog(() => new EntryPoint().Dispose());
            string restarted = HostLog(() =>
            {
                using (new EntryPoint())
                {
                    ReportOrder(14, 1m);
                }
            });

            Assert.Equal("INFO Plugin stopped.", stopped.TrimEnd().Split(Environment.NewLine).Last());
            Assert.Single(restarted.Split(Environment.NewLine), line => line.Contains("Order 14"));
        }

        [Fact]
        public void IikoSinkKeepsOnlyErrorAndInformationLevels()
        {
            Exception exception = new InvalidOperationException("boom");
            string log = HostLog(() =>
            {
                using (Serilog.Core.Logger logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger())
                {
                    logger.Error(exception, "error with exception");
                    logger.Error("error alone");
                    logger.Information("information");
                    logger.Warning(exception, "warning");
                    logger.Fatal(exception, "fatal");
                }
            });

            // The exception text gets its own line after its ERROR line, while Warning and Fatal
            // both come out as WARN without the exception text.
            string[] expected = { "ERROR error with exception", exception.ToString(), "ERROR error alone", "INFO information", "WARN warning", "WARN fatal" };
            Assert.Equal(expected, log.TrimEnd().Split(Environment.NewLine));
        }

        [Fact]
        public void StartSurvivesMissingHostData()
        {
            PluginContext.Operations.TerminalsGroup = null;
            string partial = HostLog(() => new EntryPoint().Dispose());
            PluginContext.Operations = null;
            // A null Operations must be caught inside EntryPoint and written as an ERROR with the
            // exception; a throw would escape HostLog and fail the test.
            string failed = HostLog(() => new EntryPoint().Dispose());

            Assert.Contains("WARN Start project:", partial);
            Assert.DoesNotContain("ERROR", partial);
            Assert.StartsWith("ERROR ", failed);
            Assert.Contains("NullReferenceException", failed);
        }
    }
}
