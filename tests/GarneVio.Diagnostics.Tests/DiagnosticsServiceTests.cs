/*
 * Checks that DiagnosticsService writes through log4net: each test attaches a MemoryAppender,
 * rebuilds the service and reads back the events it logged.
 */
using System.Linq;
using GarneVio.Diagnostics.Interfaces;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace GarneVio.Diagnostics.Tests
{
    public class DiagnosticsServiceTests
    {
        [Fact]
        public void MessageReachesTheLog4NetAppenderAtItsLevel()
        {
            var appender = new MemoryAppender();
            // The appender is attached to the root logger before ForceCreateDiagnosticsService
            // rebuilds the service.
            BasicConfigurator.Configure(appender);
            DiagnosticsService.ForceCreateDiagnosticsService(true);

            DiagnosticsService.Instance.Log(DiagnosticLevel.Warn, "disk almost full");
            DiagnosticsService.Instance.Log(DiagnosticLevel.Error, "upload failed");

            var events = appender.GetEvents();
            // Each level must arrive as log4net's level of the same name.
            Assert.Contains(events, e => e.RenderedMessage == "disk almost full" && e.Level.Name == "WARN");
            Assert.Contains(events, e => e.RenderedMessage == "upload failed" && e.Level.Name == "ERROR");
        }

        [Fact]
        public void ReportedExceptionIsLoggedWithItsCaller()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(appender);
            DiagnosticsService.ForceCreateDiagnosticsService(true);

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], new System.IO.IOException("disk gone"));

            // Single requires that the report produced exactly one event mentioning the exception.
            string message = appender.GetEvents().Single(e => e.RenderedMessage.Contains("disk gone")).RenderedMessage;
            // The message names the calling class and method as Class::Method and appends the
            // exception's type and message.
            Assert.Contains("DiagnosticsServiceTests::ReportedExceptionIsLoggedWithItsCaller", message);
            Assert.Contains("[exception: System.IO.IOException: disk gone", message);
        }
    }
}
