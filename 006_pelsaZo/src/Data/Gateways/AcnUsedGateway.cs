namespace pelsaZo.Data.Gateways
{
    using System;
    using System.Data;
    using System.Linq;
    using telviRo.Data.Gateways;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;

    /// <summary>
    /// ACN Used Gateway
    /// </summary>
    internal class AcnUsedGateway : IAcnUsedGateway
    {
        /// <summary>
        /// database
        /// </summary>
        private IDatabase database;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcnUsedGateway" /> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public AcnUsedGateway(IDatabase database)
        {
            // Every query below binds @PRID as Int64, where the billing and complaint gateways use
            // Int32.
            this.database = database;
        }

        /// <summary>
        /// Gets the ACN Phone  data view.
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>ACN Phone  Data View in Array</returns>
        public AcnPhoneDetail[] GetAcnPhoneDataView(decimal? prid)
        {
            using (new Tracer("AcnUsedGateway-GetAcnPhoneDataView"))
            {
                // Prid is copied from the argument rather than read from a column. Column 1 is
                // skipped and columns 2 and 4 give the phone type's number and name.
                return database.CreateCommand(GatewayQueriesResource.GetPhoneDetails).AddParameter("@PRID", DbType.Int64, prid)
                   .AsResult<AcnPhoneDetail>(p => new AcnPhoneDetail
                   {
                       Prid = prid,
                       PhoneSeq = p.GetValue<int>(0),
                       PhoneTypeValue = p.GetValue<int>(2),
                       PhoneNumber = p.GetValue<string>(3),
                       PhoneType = p.GetValue<string>(4),
                   }).ToArray();
            }
        }

        /// <summary>
        /// Gets the ACN Delta  data view.
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>ACN Delta  Data View in Array</returns>
        public AcnDeltaDetail[] GetAcnDeltaDataView(decimal? prid)
        {
            // The trace label here names the phone view, so entries for this method appear in the
            // trace under GetAcnPhoneDataView.
            using (new Tracer("AcnUsedGateway-GetAcnPhoneDataView"))
            {
                // FORCE and UNIT are read as integers from columns 2 and 3, and UNITVALUE is the
                // unit's text from column 4.
                return database.CreateCommand(GatewayQueriesResource.GetDeltaVDetails).AddParameter("@PRID", DbType.Int64, prid)
                   .AsResult<AcnDeltaDetail>(p => new AcnDeltaDetail
                   {
                       Prid = prid,
                       Seq = p.GetValue<int>(0),
                       FORCE = p.GetValue<int>(2),
                       UNIT = p.GetValue<int>(3),
                       UNITVALUE = p.GetValue<string>(4)
                   }).ToArray();
            }
        }

        /// <summary>
        /// Gets the ACN Seat Group data view.
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>ACN Seat Group Data View in Array</returns>
        public AcnSeatLocation[] GetAcnSeatGroupDataView(decimal? prid)
        {
            using (new Tracer("AcnUsedGateway-GetAcnSeatGroupDataView"))
            {
                // Seat flags are stored as "Y" or "N". Y becomes "Yes", N becomes "No", and
                // anything else, including null, becomes an empty string.
                return database.CreateCommand(GatewayQueriesResource.GetAcnSeatGroupDetails).AddParameter("@PRID", DbType.Int64, prid)
                   .AsResult<AcnSeatLocation>(p => new AcnSeatLocation
                   {
                       Prid = prid,
                       Seq = p.GetValue<int>(0),
                       SeatLocation = p.GetValue<int>(2),
                       SeatLocationName = p.GetValue<string>(3),
                       IsSeatOccupied = p.GetValue<string>(4).ToSafeString() == "Y" ? "Yes" : p.GetValue<string>(4).ToSafeString() == "N" ? "No" : string.Empty,
                       IsSeatBeltUsed = p.GetValue<string>(5).ToSafeString() == "Y" ? "Yes" : p.GetValue<string>(5).ToSafeString() == "N" ? "No" : string.Empty,
                       IsAirBagDeployed = p.GetValue<string>(6).ToSafeString() == "Y" ? "Yes" : p.GetValue<string>(6).ToSafeString() == "N" ? "No" : string.Empty
                   }).ToArray();
            }
        }

        /// <summary>
        /// Gets the Max Seq
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>Max Seq</returns>
        public decimal GetMaxSeq(decimal prid)
        {
            using (new Tracer("AcnUsedGateway-GetMaxSeq"))
            {
                // The query result is read as an int and then widened to decimal, so a sequence
                // number must fit in Int32. The seat group and delta versions do the same.
                return (decimal)this.database.CreateCommand(GatewayQueriesResource.GetMaxPhoneDetails)
                                .AddParameter("@PRID", DbType.Int64, prid)
                                .AsScalar<int>();
            }
        }

        /// <summary>
        /// Gets the Max Delta Seq
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>Max Delta Seq</returns>
        public decimal GetMaxDeltaSeq(decimal prid)
        {
            using (new Tracer("AcnUsedGateway-GetMaxDeltaSeq"))
            {
                return (decimal)this.database.CreateCommand(GatewayQueriesResource.GetMaxDeltaDetails)
                                .AddParameter("@PRID", DbType.Int64, prid)
                                .AsScalar<int>();
            }
        }

        /// <summary>
        /// Gets the Max Seat Group Seq
        /// </summary>
        /// <param name="prid">The prid</param>
        /// <returns>Max Seat Group Seq</returns>
        public decimal GetMaxSeatGroupSeq(decimal prid)
        {
            using (new Tracer("AcnUsedGateway-GetMaxSeatGroupSeq"))
            {
                return (decimal)this.database.CreateCommand(GatewayQueriesResource.GetMaxSeatGroupSeq)
                                .AddParameter("@PRID", DbType.Int64, prid)
                                .AsScalar<int>();
            }
        }
    }
}
