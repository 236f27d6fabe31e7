/*
 * Checks that BravaTec.LoadData, given a resource name that is not embedded, returns a DataSet
 * with no tables and logs the failure together with its exception. log4net is configured from
 * inline XML so that every event reaches a MemoryAppender, and the FileLogger is registered with
 * LogManager before LoadData runs.
 */
using log4net.Appender;
using log4net.Config;
using pelsaZo.Common.Logger;
using System.Linq;
using System.Xml;
using Xunit;

namespace bravaTec.Tests
{
    public class LoadDataTests
    {
        [Fact]
        public void NameThatIsNotEmbeddedGivesAnEmptyDataSetAndLogsTheError()
        {
            var xml = new XmlDocument();
            xml.LoadXml(@"<log4net>
                <appender name='Memory' type='log4net.Appender.MemoryAppender' />
                <root><level value='ALL' /><appender-ref ref='Memory' /></root>
                <logger name='FileLogger'><level value='INFO' /></logger>
              </log4net>");
            XmlConfigurator.Configure(xml.DocumentElement);
            new LogManager().TryAdd(LogType.LogFile, "FileLogger");

            var data = BravaTec.LoadData("NotEmbedded.xml");

            Assert.Empty(data.Tables);
            var logged = log4net.LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().Single().GetEvents();
            // The expected message shows that LoadData puts "bravaTec." in front of the name it
            // was given.
            Assert.Contains(logged, e => e.RenderedMessage == "bravaTec.NotEmbedded.xml was not loaded" && e.ExceptionObject != null);
        }
    }
}
