/*
 * Checks the comment text CommentGenerator builds from a procedure row and its complications row.
 * Each test sets the static Lookups dictionary to just the value/display pairs it needs, calls a
 * generator, and compares the whole string. Dispose clears the dictionary afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using Xunit;

namespace pelsaZo.Tests.ViewModels
{
    /// <summary>
    /// The generated part of a procedure's stored comment, as a procedure editor's save builds it.
    /// </summary>
    public class CommentGeneratorTests : System.IDisposable
    {
        /// <summary>
        /// xUnit disposes each test's instance once that test ends, so nulling the shared static
        /// stops one test's lookups from reaching any later test.
        /// </summary>
        public void Dispose()
        {
            CommentGenerator.Lookups = null;
        }

        /// <summary>
        /// Arguments alternate value and display text. For example, Lookup(4500m, "None", 4501m,
        /// "Burn") gives two entries. An odd count throws at valueDisplayPairs[i + 1].
        /// </summary>
        private static ObservableCollection<object> Lookup(params object[] valueDisplayPairs)
        {
            var lookup = new ObservableCollection<object>();
            for (int i = 0; i < valueDisplayPairs.Length; i += 2)
            {
                lookup.Add(new LookupValue { Value = valueDisplayPairs[i], Display = (string)valueDisplayPairs[i + 1] });
            }
            return lookup;
        }

        [Fact]
        public void CardiacComment_ShowsTheChosenActionsFieldsAsTheirDisplayText()
        {
            // The lookup values are decimals or an int, while the row holds strings such as "2"
            // and "200". The expected text therefore requires the generator to match them across
            // types.
            CommentGenerator.Lookups = new Dictionary<string, ObservableCollection<object>>
            {
                { LookupStringDeclarations.CARDIACACTION, Lookup("Defibrillation", "Defibrillation") },
                { LookupStringDeclarations.CARDIACTYPE, Lookup(2m, "Biphasic") },
                { LookupStringDeclarations.CARDIACENERGYSETTING, Lookup(200, "200 Joules") },
                { LookupStringDeclarations.SUCCESSFUL, Lookup(1m, "Yes") },
                { LookupStringDeclarations.COMPLICATIONS, Lookup(4500m, "None", 4501m, "Burn") },
            };
            var procedure = new TableRow(TableStringDeclarations.PR_PROCEDURES);
            procedure[ColumnStringDeclarations.FIELD3] = "Defibrillation";
            procedure[ColumnStringDeclarations.FIELD6] = "2";
            procedure[ColumnStringDeclarations.FIELD5] = "200";
            // FIELD4 is null and the expected comment has no item for it, so an empty field is
            // left out.
            procedure[ColumnStringDeclarations.FIELD4] = null;
            procedure[ColumnStringDeclarations.S] = 1m;
            var complications = new TableRow(TableStringDeclarations.PR_PROC_COMPLICATIONS);
            // The trailing comma must not produce an empty entry: "4500,4501," is expected to read
            // "None, Burn".
            complications[ColumnStringDeclarations.COMPLICATION] = "4500,4501,";

            string comment = CommentGenerator.GetCardiacComment(procedure, complications);

            Assert.Equal("Action: Defibrillation, Type: Biphasic, Energy: 200 Joules, Successful: Yes, Complications: None, Burn.", comment);
        }

        [Fact]
        public void Comment_KeepsValuesWithoutALookupEntryAndIsEmptyWhenNothingIsFilled()
        {
            CommentGenerator.Lookups = new Dictionary<string, ObservableCollection<object>>
            {
                { LookupStringDeclarations.IVSITE, Lookup(3m, "Left antecubital") },
            };
            var procedure = new TableRow(TableStringDeclarations.PR_PROCEDURES);
            procedure[ColumnStringDeclarations.FIELD1] = "3";
            procedure[ColumnStringDeclarations.FIELD3] = "Saline lock";

            // "Saline lock" has no lookup entry and appears unchanged, while "3" is turned into
            // its display text.
            Assert.Equal("Type: Saline lock, Site: Left antecubital.", CommentGenerator.GetIVComment(procedure, null));
            // A row with nothing filled must give string.Empty, not a lone ".".
            Assert.Equal(string.Empty, CommentGenerator.GetIVComment(new TableRow(TableStringDeclarations.PR_PROCEDURES), null));
        }
    }
}
