/*
 * Data-access methods for a patient's immunization, physician and immune-status records, plus a
 * state lookup. Each method builds a command from a named query in GatewayQueriesResource on the
 * injected IDatabase, binds parameters, and either maps result rows to domain objects by column
 * position or runs a non-query or scalar. Every call is wrapped in a using block that creates a
 * Tracer with a label and disposes it on exit. The delete methods take objects returned by the two
 * read methods, because they key on the row ids those reads fill in.
 */
using System.Data;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Holds no state besides the database handle, so the same instance can serve every call; each
    /// method opens its own command.
    /// </summary>
    internal class OtherPatientInfoGateway : IOtherPatientInfoGateway
    {
        /// <summary>
        /// Assigned only in the constructor; every query in this class runs through it.
        /// </summary>
        private IDatabase database;

        public OtherPatientInfoGateway(IDatabase database) => this.database = database;

        /// <summary>
        /// Rows are mapped by position, so the query's column order must match indexes 0 to 5. The
        /// decimal ids are bound as Int32 parameters.
        /// </summary>
        public OtherPatientInfoImmunization[] GetPatientDetails(decimal patientId, decimal prId)
        {
            using (new Tracer("OtherPatientInfoGateway-GetPatientDetails"))
            {
                // The row id is read as a long and narrowed to int. PrId falls back to the
                // caller's prId when column 5 is null: with prId 42 and a null column 5, the
                // object gets PrId 42.
                return database.CreateCommand(GatewayQueriesResource.GetImmunizationDetailsQuery)
                                              .AddParameter("@PTID", DbType.Int32, patientId)
                                              .AddParameter("@PRID", DbType.Int32, prId)
                                              .AsResult(p => new OtherPatientInfoImmunization
                                              {
                                                  SqlPTImmuneId = (int)p.GetValue<long>(0),
                                                  Ptid = p.GetValue<decimal>(1),
                                                  Year = p.GetValue<decimal>(2),
                                                  Status = p.GetValue<string>(3),
                                                  OtherName = p.GetValue<string>(4),                                                  
                                                  PrId = p.GetValue<decimal?>(5).HasValue ? p.GetValue<decimal>(5) : prId,
                                              })
                                              .ToArray();
            }
        }

        /// <summary>
        /// Unlike the immunization read, PrId here comes from column 7 read as int, with no
        /// fallback to the prId argument.
        /// </summary>
        public OtherPatientInfoPhysician[] GetPatientDetailsPhysician(decimal patientId, decimal prId)
        {
            using (new Tracer("OtherPatientInfoGateway-GetPatientDetailsPhysician"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetPhysicianDetails)
                                              .AddParameter("@PTID", DbType.Int32, patientId)
                                              .AddParameter("@PRID", DbType.Int32, prId)
                                              .AsResult(p => new OtherPatientInfoPhysician
                                              {
                                                  DRFirstName = p.GetValue<string>(0),
                                                  DRLastName = p.GetValue<string>(1),
                                                  DRMiddleName = p.GetValue<string>(2),
                                                  OtherName = p.GetValue<string>(3),
                                                  Seq = p.GetValue<decimal>(4),
                                                  SqlPTMedDetailsId = (int)p.GetValue<long>(5),
                                                  Ptid = p.GetValue<decimal>(6),
                                                  PrId = p.GetValue<int>(7),
                                              })
                                              .ToArray();
            }
        }

        /// <summary>
        /// Keys only on SqlPTImmuneId, which GetPatientDetails fills from column 0; the other
        /// fields of the argument are ignored.
        /// </summary>
        public bool DeletePatientDetails(OtherPatientInfoImmunization otherPatientInfoDetails)
        {
            bool deleted = false;
            using (new Tracer("OtherPatientInfoGateway-DeletePatientDetails"))
            {             
               // Any count of one or more rows gives true. A count of zero, for example when the
               // id no longer exists, leaves deleted false.
               deleted =  database.CreateCommand(GatewayQueriesResource.DeleteImmuneDetails)
                        .AddParameter("@SQL_PT_IMMUNE_ID", DbType.Int32, otherPatientInfoDetails.SqlPTImmuneId)
                        .AsNonQuery() >= 1;
            }
            return deleted;
        }

        /// <summary>
        /// Keys only on SqlPTMedDetailsId, which GetPatientDetailsPhysician fills from column 5. It
        /// returns true when at least one row was removed.
        /// </summary>
        public bool DeletePatientDetailsPhysician(OtherPatientInfoPhysician otherPatientInfoDetails)
        {
            bool deleted = false;
            using (new Tracer("OtherPatientInfoGateway-DeletePatientDetailsPhysician"))
            {
              deleted =  database.CreateCommand(GatewayQueriesResource.DeletePhysicianDetails)
                        .AddParameter("@SQL_PT_MEDDETAILS_ID", DbType.Int32, otherPatientInfoDetails.SqlPTMedDetailsId)
                        .AsNonQuery() >= 1;
            }
            return deleted;
        }

        /// <summary>
        /// Returns the query's single scalar for the patient as an int.
        /// </summary>
        public int GetMaxSeq(decimal ptid)
        {
            using (new Tracer("OtherPatientInfoGateway-GetMaxSeq"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromPtMain)
                  .AddParameter("@PTID", DbType.Int32, ptid)
                  .AsScalar<int>();
            }
        }

        /// <summary>
        /// immuneStatus is typed object but is bound as an Int32 parameter. The affected-row count
        /// is discarded, so callers cannot tell whether any row changed.
        /// </summary>
        public void UpdatePTMain(decimal ptid, object immuneStatus, string incompleteReason)
        {
            using (new Tracer("OtherPatientInfoGateway-UpdatePTMain"))
            {
                 database.CreateCommand(GatewayQueriesResource.UpdateImmuneStatusInPtMain)
              .AddParameter("@PTID", DbType.Int32, ptid)
              .AddParameter("@IMMUNESTATUS", DbType.Int32, immuneStatus)
              .AddParameter("@INCOMPLETEREASON", DbType.String, incompleteReason)
              .AsNonQuery();
            }
        }

        /// <summary>
        /// Each row becomes a LookupValue: column 0 is the display text, and column 1 is the value,
        /// kept as an untyped object.
        /// </summary>
        public LookupValue[] GetStateLookup(decimal countryId)
        {
            using (new Tracer("OtherPatientInfoGateway-GetStateLookup"))
            {
                return database.CreateCommand(GatewayQueriesResource.STATEEMPLOYEE)
                                            .AddParameter("@COUNTRY", DbType.Int32, countryId)
                                            .AsResult(p => new LookupValue
                                            {
                                                Display = p.GetValue<string>(0),
                                                Value = p.GetValue<object>(1),
                                            })
                                            .ToArray();
            }
        }

    
    }
}
