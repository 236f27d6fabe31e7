using System;
using System.Data;

namespace pelsaZo.Application.Helpers
{
    public static class ProcedureHelpers
    {
        /// <summary>
        /// Joins one column from every row, putting the delimiter after each value, including the
        /// last. A null table or a blank column name gives an empty string. An unknown column name
        /// throws from the row indexer.
        /// </summary>
        public static string GetTableColumnConcatenatedString(this DataTable table, string columnDeclaration)
        {
            string concatenatedString = string.Empty;
            if (table != null && !string.IsNullOrWhiteSpace(columnDeclaration))
            {
                foreach (DataRow row in table.Rows)
                {
                    concatenatedString += row[columnDeclaration].ToSafeString() + StringDeclarations.StringDelimiter;
                }
            }
            return concatenatedString;

        }

        /// <summary>
        /// Gets the value from table based on column declaration and medfield
        /// The value will be concatenated form based on based medfield
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="columnDeclaration">The column declaration.</param>
        /// <param name="medFieldValue">The med field value.</param>
        public static string GetTableColumnConcatenatedStringByMedField(this DataTable table, string columnDeclaration, string medFieldValue)
        {
            // Like the method above, but it keeps only rows whose MEDFIELD text equals
            // medFieldValue exactly, case-sensitive. Each value is followed by the delimiter, and
            // a blank filter gives an empty string.
            string concatenatedString = string.Empty;
            if (table != null && !string.IsNullOrWhiteSpace(columnDeclaration) && !string.IsNullOrWhiteSpace(medFieldValue))
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row[ColumnStringDeclarations.MEDFIELD].ToSafeString() == medFieldValue)
                    {
                        concatenatedString += row[columnDeclaration].ToSafeString() + StringDeclarations.StringDelimiter;
                    }
                }
            }
            return concatenatedString;
        }
    }
}
