/*
 * Tests LogManager, which maps a LogType to a named log4net logger. log4net is configured from
 * inline XML with one memory appender on the root. A type added with TryAdd gets a working log
 * from the static GetLogger, while a type never added gets a BlankLog that records nothing.
 */
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using pelsaZo.Common.Logger;
using System.Linq;
using System.Xml;
using Xunit;

namespace pelsaZo.Common.Tests
{
    public class LogManagerTests
    {
        private static MemoryAppender ConfigureLog4Net()
        {
            // The programs configure log4net from the log4net section of their app.config; this is that section.
            var xml = new XmlDocument();
            xml.LoadXml(@"<log4net>
                <appender name='Memory' type='log4net.Appender.MemoryAppender' />
                <root><level value='ALL' /><appender-ref ref='Memory' /></root>
                <logger name='CommonTestLogger'><level value='DEBUG' /></logger>
              </log4net>");
            XmlConfigurator.Configure(xml.DocumentElement);
            // Returns the single MemoryAppender declared in the XML, so a test can read the events
            // it captured.
            return log4net.LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().Single();
        }

        [Fact]
        public void AddedLoggerWritesToTheConfiguredAppenderAtInfoOrAbove()
        {
            var appender = ConfigureLog4Net();
            var manager = new LogManager();

            Assert.True(manager.TryAdd(LogType.UI, "CommonTestLogger"));
            // A second TryAdd for the same type fails, so each type maps to one logger.
            Assert.False(manager.TryAdd(LogType.UI, "CommonTestLogger"));

            var log = LogManager.GetLogger(LogType.UI);
            // The XML sets this logger to DEBUG, yet only the Info event is captured, so the log
            // returned by LogManager drops Debug calls.
            log.Debug("hidden");
            log.Info("charted");

            var events = appender.GetEvents();
            Assert.Single(events);
            Assert.Equal("charted", events[0].RenderedMessage);
            Assert.Equal(Level.Info, events[0].Level);
            // GetLogger is static, so the mapping outlives the manager instance. Removing it keeps
            // UI unmapped for other tests.
            manager.TryRemove(LogType.UI);
        }

        [Fact]
        public void UnknownTypeGetsBlankLog()
        {
            var appender = ConfigureLog4Net();

            var log = LogManager.GetLogger(LogType.ServerLog);
            log.Error("nowhere");

            Assert.IsType<BlankLog>(log);
            Assert.Empty(appender.GetEvents());
        }
    }
}
