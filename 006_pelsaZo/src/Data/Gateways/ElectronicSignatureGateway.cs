/*
 * Stores and reads the electronic signature rows for a chart, identified by PRID, and resolves
 * signer names from the users table. GetRows is the shared lookup, and DeleteSignatures and
 * GetSignatures both build on it. Each ElectronicSignature that is built receives this gateway
 * instance. The injected database is kept in a field, while the queries run through
 * DataContext.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using pelsaZo.Application;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    class ElectronicSignatureGateway : IElectronicSignatureGateway
    {
        IDatabase database;

        public ElectronicSignatureGateway(IDatabase database)
        {
            this.database = database;
        }

        public void DeleteSignatures(decimal prid)
        {
            foreach (var row in GetRows(prid))
            {
                DataContext.Current.Query(TableStringDeclarations.PR_ESIGNATURES).Delete(row).AsNonQuery();
            }
        }

        public void InsertSignature(TableRow row)
        {
            DataContext.Current.Query(TableStringDeclarations.PR_ESIGNATURES).Insert(row).AsNonQuery();
        }

        /// <summary>
        /// Builds one ElectronicSignature per row by converting PRID, FORM_ID, USER_ID and DT. DT
        /// passes through its string form before Convert.ToDateTime parses it, so the stored value
        /// must render as a parseable date.
        /// </summary>
        public List<ElectronicSignature> GetSignatures(decimal prid)
        {
            List<ElectronicSignature> signatures = new List<ElectronicSignature>();

            foreach (var row in GetRows(prid))
            {
                signatures.Add(new ElectronicSignature(Convert.ToDecimal(row["PRID"]),
                                                        Convert.ToInt32(row["FORM_ID"]),
                                                        Convert.ToDecimal(row["USER_ID"]),
                                                        Convert.ToDateTime(row["DT"].ToSafeString()),
                                                        this));
            }

            return signatures;
        }

        /// <summary>
        /// Loads every signature row and filters by PRID in memory. Both sides are compared as
        /// ToSafeString output, so the stored PRID and the argument must render identically to
        /// match.
        /// </summary>
        public IEnumerable<TableRow> GetRows(decimal prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_ESIGNATURES).SelectAllColumns().AsRows()
                .Where(r => r[ColumnStringDeclarations.PRID].ToSafeString().Equals(prid.ToSafeString()));
        }
        /// <summary>
        /// Loads all user rows and takes the first whose USER_ID equals userId. It returns the
        /// first and last name joined by a space, or an empty string when no user matches.
        /// </summary>
        public string GetFullName(decimal userId)
        {
            var rowUser = DataContext.Current.Query(TableStringDeclarations.USERS).Select(ColumnStringDeclarations.FNAME, ColumnStringDeclarations.LNAME, ColumnStringDeclarations.USER_ID).AsRows()
                .Where(r => Convert.ToDecimal(r["USER_ID"]) == userId).FirstOrDefault();

            if (rowUser != null)
            {
                return ((rowUser[ColumnStringDeclarations.FNAME].ToSafeString() + " " + rowUser[ColumnStringDeclarations.LNAME].ToSafeString()));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the newest DT among the chart's signatures, or null if the chart has none. Rows
        /// are ordered by the raw DT objects, and only the top row is converted to DateTime.
        /// </summary>
        public DateTime? GetLatestSignature(decimal prid)
        {
            var row = DataContext.Current.Query(TableStringDeclarations.PR_ESIGNATURES).Select(ColumnStringDeclarations.PRID,
                                                    ColumnStringDeclarations.DT).AsRows()
                                                    .Where(r => Convert.ToDecimal(r[ColumnStringDeclarations.PRID]) == prid)
                                                    .OrderByDescending(d => d[ColumnStringDeclarations.DT])
                                                    .FirstOrDefault();
            if(row == null)
            {
                return null;
            }

            return Convert.ToDateTime(row[ColumnStringDeclarations.DT]);
        }
    }
}
