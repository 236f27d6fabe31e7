/*
 * Tests the lookup gateway and the custom elements gateway against the shared LocalDatabase
 * fixture. Lookups are read by list name and checked for their HIDDEN filter, sort order, caching
 * and the criteria they carry, and unknown names must throw. Custom elements cover datasets,
 * configs, NOT values, and result rows saved and deleted for a chart number from NewPrid.
 */
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using System;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// Pick lists through the lookup gateway (named queries, cache, filtered lists) and the state's
    /// custom elements of a chart through the custom elements gateway.
    /// </summary>
    [Collection("LocalDatabase")]
    public class LookupCustomElementsTests
    {
        private readonly LocalDatabase db;

        public LookupCustomElementsTests(LocalDatabase db)
        {
            this.db = db;
            DataContext.Current = db.Context;
        }

        [Fact]
        public void Lookups_AreReadByName_CachedUnlessAlwaysFilled()
        {
            // HIDDEN 1 drops Retired, while NULL and 0 both count as shown.
            db.Seed("INSERT INTO TB_GENDER (ID, NAME, HIDDEN) VALUES (1, 'Female', 0), (2, 'Male', NULL), (3, 'Retired', 1)");
            db.Seed("INSERT INTO TB_OTHERLOCATION (ID, NAME) VALUES (1, 'Stadium')");
            var gateway = new LookupGateway(db.Database);

            var genders = gateway.GetLookupFor("Gender").ToList();
            Assert.Equal(new[] { "Female", "Male" }, genders.Select(g => g.Display));
            Assert.Equal(2m, Convert.ToDecimal(genders[1].Value));
            // Unknown, added after the first read, is not returned: the gender list is served from
            // a cache, and "GENDER" reaches the same entry as "Gender".
            db.Seed("INSERT INTO TB_GENDER (ID, NAME) VALUES (4, 'Unknown')");
            Assert.Equal(2, gateway.GetLookupFor("GENDER").Count());

            // OTHERLOCATION is read again on each call, so Airport added afterwards shows up,
            // sorted by name ahead of Stadium.
            Assert.Single(gateway.GetLookupFor("OTHERLOCATION"));
            db.Seed("INSERT INTO TB_OTHERLOCATION (ID, NAME) VALUES (2, 'Airport')");
            Assert.Equal(new[] { "Airport", "Stadium" }, gateway.GetLookupFor("OTHERLOCATION").Select(l => l.Display));
        }

        [Fact]
        public void FilteredLookups_CarryTheirCriteria_AndUnknownNamesAreRefused()
        {
            db.Seed("INSERT INTO TB_COUNTY (ID, NAME, STATE) VALUES (61, 'Franklin', 'OH'), (62, 'Fayette', 'KY')");
            var gateway = new LookupGateway(db.Database);

            // Sorted by name, and each item carries its STATE as Criteria: Franklin, second in the
            // list, gives OH.
            var counties = gateway.GetFilteredLookupFor("County").ToList();
            Assert.Equal(new[] { "Fayette", "Franklin" }, counties.Select(c => c.Display));
            Assert.Equal("OH", counties[1].Criteria);
            // Unknown list names throw, while a free query that fails returns an empty list.
            Assert.Throws<InvalidOperationException>(() => gateway.GetLookupFor("NoSuchList"));
            Assert.Throws<InvalidOperationException>(() => gateway.GetFilteredLookupFor("NoSuchList"));
            Assert.Empty(gateway.GetLookupFromQuery("SELECT NAME, ID FROM NO_SUCH_TABLE"));
        }

        [Fact]
        public void CustomResults_AreSavedPerDatasetAndDeleted()
        {
            db.Seed("INSERT INTO TB_NEMSIS3_STATE_ELEMENTS (ID, DATASET) VALUES (1, 'OH'), (2, 'KY'), (3, 'OH')");
            db.Seed("INSERT INTO TB_NEMSIS3_CUSTOM_CONFIG (ID, DATASET, IS_ACTIVE) VALUES (40, 'OH', 1)");
            db.Seed("INSERT INTO TB_NEMSIS3_CUSTOM_VALUES (ID, CUSTOM_CONFIG_ID, NAME) VALUES (401, 40, 'Yes')");
            db.Seed("INSERT INTO TB_NEMSIS3_NOT_VALUES (ID, NAME, VALUE) VALUES (1, 'Not Applicable', '7701001')");
            var prid = db.NewPrid();
            var gateway = new CustomElementsGateway();

            // Each dataset once, sorted: the three element rows give KY and OH.
            Assert.Equal(new[] { "KY", "OH" }, gateway.GetAvailableDatasets());
            var config = gateway.GetCustomConfig("OH").Single();
            Assert.Equal("Yes", gateway.GetCustomConfigValues(Convert.ToDecimal(config["ID"])).Single()["NAME"]);
            // Maps a NOT value code to its name; a code with no row gives null.
            Assert.Equal("Not Applicable", gateway.LookupNotValue(7701001));
            Assert.Null(gateway.LookupNotValue(1));

            var resultId = gateway.InsertCustomResultRow(40, prid, "OH", "3.4.0", "eCustom.01", null);
            Assert.True(resultId > 0);
            // Two value rows are inserted, but only the one with text is expected back.
            gateway.InsertCustomResultValueRow(resultId, prid, "Yes", "RESULT_TEXT", 1, 40);
            gateway.InsertCustomResultValueRow(resultId, prid, string.Empty, "RESULT_TEXT", 2, 40);
            Assert.Equal(resultId, gateway.GetCustomResultId(prid, "OH", 40));
            Assert.Equal(new object[] { "Yes" }, gateway.GetCustomResultValues(prid, 40).Select(r => r["RESULT_TEXT"]));

            // Deleting by chart and dataset also removes the value rows, checked straight in
            // PR_NEMSIS3_CUSTOM_RESULT_VALUE.
            gateway.DeleteCustomResultRows(prid, "OH");
            Assert.Empty(gateway.GetCustomResultValues(prid, 40));
            Assert.Empty(DataContext.Current.Query("PR_NEMSIS3_CUSTOM_RESULT_VALUE").SelectAllColumns().Where(new { PRID = prid }).AsRows());
        }
    }
}
