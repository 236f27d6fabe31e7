/*
 * Checks the chart list that ChartGateway reads over the shared LocalDatabase fixture. The test
 * saves two charts for different users plus room-assignment and chat command rows, then reads the
 * list as user 41. It expects only that user's chart unless all charts are asked for, the room and
 * message counts taken from the command descriptions, and the lock to show on reload.
 */
using pelsaZo.Application;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// The home screen's chart list (ChartGateway, whose given SQL joins the room and chat
    /// commands with T-SQL CHARINDEX, registered by 004's connection manager).
    /// </summary>
    [Collection("LocalDatabase")]
    public class ChartListTests
    {
        /// <summary>
        /// DataContext.Current is static, so the constructor points it at the fixture's context
        /// before each test.
        /// </summary>
        private readonly LocalDatabase db;

        public ChartListTests(LocalDatabase db)
        {
            this.db = db;
            DataContext.Current = db.Context;
        }

        [Fact]
        public void ChartList_ShowsTheUsersCharts_WithTheirRoomAndChatCounts()
        {
            var mine = ChartPatientTests.SaveChart("Ray", 41, new DateTime(2024, 5, 5, 8, 0, 0));
            var other = ChartPatientTests.SaveChart("Sue", 42, new DateTime(2024, 5, 5, 9, 0, 0));
            // Each REQACTIONDESC starts with the chart number, then the room or the two chat
            // counts, split by '|': "|12B|General" gives room 12B, and "|2|5" gives 2 unread out
            // of 5.
            db.Seed("INSERT INTO REQUESTRESPONSE_COMMANDS (REQACTION, REQACTIONDESC, ISRESPONSED) VALUES ('ASSIGNROOM', @p0, 1), ('ERCHAT', @p1, NULL)", mine + "|12B|General", mine + "|2|5");
            OptiMobileContext.Current.CurrentUser = new User { UserId = 41 };
            var gateway = new ChartGateway(db.Database);

            var chart = gateway.GetCharts(false, false).Single();
            Assert.Equal(mine, chart.ChartId);
            Assert.Equal("Ray, Ann", chart.PatientName);
            Assert.Equal("05/05/2024", chart.Date);
            Assert.Equal("12B", chart.AssignRoom);
            Assert.True(chart.IsAssignRoomResponded);
            Assert.Equal(new long?[] { 2, 5 }, new[] { chart.UnreadMobileMessageCount, chart.TotalMessageCount });
            Assert.False(chart.IsLocked);
            var all = gateway.GetCharts(true, false).Select(c => c.ChartId).ToList();
            // With all charts listed, the other user's later chart comes before this one.
            Assert.True(all.IndexOf(other) >= 0 && all.IndexOf(other) < all.IndexOf(mine));

            gateway.LockChart(mine);
            Assert.True(gateway.GetCharts(false, false).Single().IsLocked);
            // An empty string or null argument gives null or an empty string back, not an
            // exception.
            Assert.Null(gateway.GetCADDetails(string.Empty));
            Assert.Null(gateway.GetCADLastUpdate(null));
            Assert.Equal(string.Empty, gateway.GetAPICount(mine.ToString()));
        }
    }
}
