/*
 * Reads complaint, instruction and lookup values for a patient record and writes its HPI text.
 * Each method runs a single GatewayQueriesResource query through the injected IDatabase. Scalars
 * arrive as int or int? and are widened to decimal or decimal? on return, while the complaint list
 * is mapped by column ordinal. The database reference is the only shared state, and no method
 * depends on another having run first.
 */
namespace pelsaZo.Data.Gateways
{
    using System;
    using System.Linq;
    using telviRo.Data.Gateways;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;
    using System.Data;

    /// <summary>
    /// CCSC HPI Gateway
    /// </summary>
    internal class CCSCHPIGateway : ICCSCHPIGateway
    {
        /// <summary>
        /// Defines the database
        /// </summary>
        private IDatabase database;

        /// <summary>
        /// Initializes a new instance of the <see cref="CCSCHPIGateway"/> class.
        /// </summary>
        /// <param name="database">The database<see cref="IDatabase"/></param>
        public CCSCHPIGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// The GetMaxOtherComplaint
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="decimal"/></returns>
        public decimal GetMaxOtherComplaint(decimal prid)
        {
            using (new Tracer("CCSCHPIGateway-GetMaxOtherComplaint"))
            {
                // The cast widens the int scalar to decimal, so the value is whatever the query
                // returns for that prid, now typed as decimal.
                return (decimal)database.CreateCommand(GatewayQueriesResource.GetMaxOtherComplaint).AddParameter("@PRID", DbType.Int32, prid).AsScalar<int>();
            }
        }

        /// <summary>
        /// The GetInstructionDescription
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetInstructionDescription(decimal prid)
        {
            using (new Tracer("CCSCHPIGateway-GetInstructionDescription"))
            {
                // Binds a fixed @ID of 3 alongside the prid, reads the scalar as object and turns
                // it into a string with ToSafeString.
                return this.database.CreateCommand(GatewayQueriesResource.GetInstructionDescription)
                                    .AddParameter("@PRID", DbType.Int32, prid)
                                    .AddParameter("@ID", DbType.Int32, 3)
                                    .AsScalar<object>()
                                    .ToSafeString();
            }
        }

        /// <summary>
        /// Gets the Other_Complaint Data View.
        /// </summary>
        /// <param name="prid">The prid<see cref="Nullable{decimal}"/></param>
        /// <returns>The Other_Complaint Data View<see cref="CCSCHPIComplaint[]"/></returns>
        public CCSCHPIComplaint[] GetOtherComplaintDataView(decimal? prid)
        {
            using (new Tracer("CCSCHPIGateway-GetOtherComplaintDataView"))
            {
                // Column 1 is skipped. Duration and DurationUnit are read through
                // GetValueNullableInt as nullable values, unlike Seq, which is read as a plain
                // int.
                return database.CreateCommand(GatewayQueriesResource.GetOtherComplaintDataView).AddParameter("@PRID", DbType.Int32, prid)
                 .AsResult(p => new CCSCHPIComplaint
                 {
                     Prid = prid,
                     Seq = p.GetValue<int>(0),
                     Complaint = p.GetValue<string>(2),
                     DurationUnitName = p.GetValue<string>(3),
                     Duration = p.GetValueNullableInt(4),
                     DurationUnit = p.GetValueNullableInt(5)
                 }).ToArray();
            }
        }

        public decimal? GetAlsAssess(decimal responsecode)
        {
            // Runs without a Tracer. The int? result converts implicitly to decimal?, so a null
            // scalar stays null rather than becoming 0.
            return database.CreateCommand(GatewayQueriesResource.GetAlsAssess)
              .AddParameter("@ID", DbType.Int32, responsecode)
              .AsScalar<int?>();
        }

        public decimal? GetNemsisDispInfo(decimal? outcomeid)
        {
            // Binds the nullable outcome id as Int32, and as in GetAlsAssess a null int? scalar is
            // returned as null.
            return database.CreateCommand(GatewayQueriesResource.GetNemsisDispInfo)
              .AddParameter("@OUTCOME", DbType.Int32, outcomeid)
              .AsScalar<int?>();
        }

        public void UpdateHpi(decimal prid,  string HPI)
        {
            using (new Tracer("CCSCHPIGateway-UpdateHpi"))
            {
                // Writes the HPI text for the prid as a String parameter and ignores the returned
                // count.
                database.CreateCommand(GatewayQueriesResource.UpdatePR_MAINHpi).AddParameter("@PRID", DbType.Int32, prid).AddParameter("@HPI", DbType.String, HPI).AsNonQuery();
            }
        }
    }
}
