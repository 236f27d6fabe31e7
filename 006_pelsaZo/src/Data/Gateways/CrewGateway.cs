/*
 * Reads and writes crew data for a record keyed by a PRID value, through the injected IDatabase.
 * Each public method runs a single command from the query resources, except GetCrew, which runs
 * one extra query per crew row. Update, insert and delete methods return true when AsNonQuery
 * yields a count above zero and false otherwise, so a call that matches no row reports false
 * instead of throwing. Read methods map result columns by position into Crew or LookupValue
 * objects. Every method wraps its work in a Tracer that is disposed when the method returns.
 */
using System;
using System.Data;
using System.Linq;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using telviRo.Data.Gateways;
namespace pelsaZo.Data.Gateways
{
    internal class CrewGateway : ICrewGateway
    {
        /// <summary>
        /// Shared by every method; it is set once in the constructor and never reassigned here.
        /// </summary>
        private IDatabase database;
        public CrewGateway(IDatabase database)
        {
            this.database = database;
        }
        /// <summary>
        /// Writes the first crew slot on the record identified by prid. GetFieldValue turns a null
        /// crew1 into DBNull.Value, and any non-null value is bound unchanged as an Int32
        /// parameter.
        /// </summary>
        public bool UpdatePrMainCrew1(object crew1, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdatePrMainCrew1"))
            return database.CreateCommand(GatewayQueriesResource.UpdatePrMainCrew1Query)
                .AddParameter("@CREW1", DbType.Int32, GetFieldValue(crew1))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }
        public bool UpdatePrMainCrew2(object crew2, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdatePrMainCrew2"))
            return database.CreateCommand(GatewayQueriesResource.UpdatePrMainCrew2Query)
                .AddParameter("@CREW2", DbType.Int32, GetFieldValue(crew2))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }
        public bool UpdatePrMainCrew3(object crew3, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdatePrMainCrew3"))
            return database.CreateCommand(GatewayQueriesResource.UpdatePrMainCrew3Query)
                .AddParameter("@CREW3", DbType.Int32, GetFieldValue(crew3))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }
        public bool UpdatePrMainCrew4(object crew4, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdatePrMainCrew4"))
            return database.CreateCommand(GatewayQueriesResource.UpdatePrMainCrew4Query)
                .AddParameter("@CREW4", DbType.Int32, GetFieldValue(crew4))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }
        /// <summary>
        /// Unlike the numbered slots, this binds the value as a string instead of Int32; a null
        /// value again becomes DBNull.Value.
        /// </summary>
        public bool UpdatePrMainCrewOther(object crewOther, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdatePrMainCrewOther"))
            return database.CreateCommand(GatewayQueriesResource.UpdatePrMainCrewOtherQuery)
                .AddParameter("@CREW_OTHER", DbType.String, GetFieldValue(crewOther))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }
        /// <summary>
        /// Column 0 becomes the display text and column 1 the value. The value is kept as object,
        /// so the caller gets whatever type the query returns.
        /// </summary>
        public LookupValue[] GetCrewRole()
        {
            using (new Tracer("CrewGateway-GetCrewRole"))
            return database.CreateCommand(LookupQueriesResource.CREWROLE)
                  .AsResult(p => new LookupValue
                  {
                      Display = p.GetValue<string>(0),
                      Value = p.GetValue<object>(1)
                  }).ToArray();
        }

        /// <summary>
        /// Uses the same column layout as GetCrewRole: display in column 0, value in column 1.
        /// </summary>
        public LookupValue[] GetAllUsers()
        {
            using (new Tracer("CrewGateway-GetAllUsers"))
            return database.CreateCommand(LookupQueriesResource.USERS)
                  .AsResult(p => new LookupValue
                  {
                      Display = p.GetValue<string>(0),
                      Value = p.GetValue<object>(1)
                  }).ToArray();
        }

        /// <summary>
        /// Keeps only the first matching row, or returns null when the query yields none, so
        /// callers must check for null before reading the certificate fields.
        /// </summary>
        public Crew GetCrewCertificate(decimal crewId)
        {
            using (new Tracer("CrewGateway-GetCrewCertificate"))
            return database.CreateCommand(GatewayQueriesResource.GetCrewCertificateQuery)
                .AddParameter("@CREWID", DbType.Int32, crewId)
                .AsResult(p => new Crew
                {
                    CertificateId = p.GetValue<string>(0),
                    CertificateName = p.GetValue<string>(1),
                    CertificateState = p.GetValue<string>(2)
                })
                .FirstOrDefault();
        }

        /// <summary>
        /// Reads the four slot user values and the other-crew text from one row, and returns null
        /// when no row matches prid. Columns are read by position, so the query must return slots 1
        /// to 4 in order, followed by the text.
        /// </summary>
        public Crew GetSelectedCrewUser(decimal prid)
        {
            using (new Tracer("CrewGateway-GetSelectedCrewUser"))
                return database.CreateCommand((GatewayQueriesResource.GetSelectedCrewUserQuery))
                     .AddParameter("@PRID", DbType.Int32, prid)
                  .AsResult(p => new Crew
                  {
                      SelectedCrew1User = p.GetValue<decimal>(0),
                      SelectedCrew2User = p.GetValue<decimal>(1),
                      SelectedCrew3User = p.GetValue<decimal>(2),
                      SelectedCrew4User = p.GetValue<decimal>(3),
                      CrewOther = p.GetValue<string>(4)
                  })
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds the crew list in two stages: one query for the crew rows of prid, then one role
        /// query per row. A record with n crew rows therefore issues n + 1 commands; for example,
        /// three crew rows cause four round trips.
        /// </summary>
        public Crew[] GetCrew(decimal prid)
        {
            Crew[] crewDetail;
            using (new Tracer("CrewGateway-GetCrew"))
            {
                // The first column is read as long and narrowed to int for CrewId. Id, read from
                // column 2, is the value that keys the role query below.
                crewDetail = database.CreateCommand(GatewayQueriesResource.GetCrewQuery)
                    .AddParameter("@PRID", DbType.Int32, prid)
                 .AsResult(p => new Crew
                 {
                     CrewId = (int)(p.GetValue<long>(0)),
                     CrewLevel = p.GetValue<string>(1),
                     Id = p.GetValue<decimal>(2),
                     LevelState = p.GetValue<string>(3),
                     PS = p.GetValue<string>(4),
                     Role = p.GetValue<decimal>(5),
                 }).ToArray();

                if (crewDetail.Count() > 0)
                {
                    foreach (var item in crewDetail)
                    {
                        // Binds item.Id, not CrewId, as @CREW_ID, so roles are matched on the Id
                        // column read from column 2 of the crew query.
                        var multipleRole = database.CreateCommand(GatewayQueriesResource.GetCrewRolesQuery)
                            .AddParameter("@PRID", DbType.Int32, prid)
                            .AddParameter("@CREW_ID", DbType.Int32, item.Id)
                            .AsResult(p => new Crew
                            {
                                Id = p.GetValue<long>(0),
                                Role = p.GetValue<int>(1),
                                CrewId = p.GetValue<int>(2),
                                PRID = p.GetValue<int>(3),
                            });

                        item.MultipleRoles = multipleRole;
                    }
                }
            }

            // Because ToArray ran on the first result, this is an array, which is empty when no
            // crew rows match prid.
            return crewDetail;
        }

        /// <summary>
        /// The parameter order differs from InsertCrewLevelState: here levelState comes before id,
        /// so callers moving between the two must reorder their arguments.
        /// </summary>
        public bool UpdateCrewLevelState(string crewLevel, string levelState, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdateCrewLevelState"))
            return database.CreateCommand(GatewayQueriesResource.UpdateCrewLevelStateQuery)
                  .AddParameter("@CREWLEVEL", DbType.String, crewLevel)
                  .AddParameter("@LEVELSTATE", DbType.String, levelState)
                  .AddParameter("@ID", DbType.Int32, id)
                  .AddParameter("@PRID", DbType.Int32, prid)
                  .AsNonQuery() > 0;
        }

        public bool InsertCrewLevelState(string crewLevel, decimal id, string levelState, decimal prid)
        {
            using (new Tracer("CrewGateway-InsertCrewLevelState"))
            return database.CreateCommand(GatewayQueriesResource.InsertCrewLevelStateQuery)
                .AddParameter("@CREWLEVEL", DbType.String, crewLevel)
                .AddParameter("@ID", DbType.Int32, id)
                .AddParameter("@LEVELSTATE", DbType.String, levelState)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Removes the crew row identified by id within prid; returns false when nothing matched.
        /// </summary>
        public bool DeleteCrew(decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-DeleteCrew"))
            return database.CreateCommand(GatewayQueriesResource.DeleteCrewQuery)
                .AddParameter("@ID", DbType.Int32, id)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }

        public bool UpdateCrewLevel(string level, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdateCrewLevel"))
            return database.CreateCommand(GatewayQueriesResource.UpdateCrewLevelQuery)
                .AddParameter("@PS", DbType.String, level)
                .AddParameter("@ID", DbType.Int32, id)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }

        public bool InsertCrewLevel(string ps, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-InsertCrewLevel"))
            return database.CreateCommand(GatewayQueriesResource.InsertCrewLevelQuery)
                  .AddParameter("@PS", DbType.String, ps)
                  .AddParameter("@ID", DbType.Int32, id)
                  .AddParameter("@PRID", DbType.Int32, prid)
                  .AsNonQuery() > 0;
        }

        /// <summary>
        /// A role of zero, the decimal default, is sent as DBNull.Value. InsertCrewRole has no such
        /// mapping and binds zero as is.
        /// </summary>
        public bool UpdateCrewRole(decimal role, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-UpdateCrewRole"))
            return database.CreateCommand(GatewayQueriesResource.UpdateCrewRoleQuery)
                 .AddParameter("@ROLE", DbType.Int32, role == default(decimal)?(object)DBNull.Value:role)
                 .AddParameter("@ID", DbType.Int32, id)
                 .AddParameter("@PRID", DbType.Int32, prid)
                 .AsNonQuery() > 0;
        }

        public bool DeleteMultipleCrewRole(decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-DeleteCrewRoleForMultiple"))
            return database.CreateCommand(GatewayQueriesResource.DeleteCrewRoleQueryForMultiple)
          .AddParameter("@CREW_ID", DbType.Int32, id)
          .AddParameter("@PRID", DbType.Int32, prid)
          .AsNonQuery() > 0;
        }

        public bool InsertCrewRole(decimal role, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-InsertCrewRole"))
            return database.CreateCommand(GatewayQueriesResource.InsertCrewRoleQuery)
                 .AddParameter("@ROLE", DbType.Int32, role)
                 .AddParameter("@ID", DbType.Int32, id)
                 .AddParameter("@PRID", DbType.Int32, prid)
                 .AsNonQuery() > 0;
        }

        /// <summary>
        /// Adds one role entry per call, so a crew member with several roles needs one call for
        /// each.
        /// </summary>
        public bool InsertMultipleCrewRole(decimal role, decimal id, decimal prid)
        {
            using (new Tracer("CrewGateway-InsertMultipleCrewRole"))
               return database.CreateCommand(GatewayQueriesResource.InsertCrewRoleQueryForMultiple)
                 .AddParameter("@ROLE", DbType.Int32, role)
                 .AddParameter("@CREW_ID", DbType.Int32, id)
                 .AddParameter("@PRID", DbType.Int32, prid)
                 .AsNonQuery() > 0;
        }

        /// <summary>
        /// Maps null to DBNull.Value and passes any other value through unchanged, since ADO.NET
        /// treats a null parameter value as not supplied.
        /// </summary>
        private static object GetFieldValue(object field)
        {
            using (new Tracer("CrewGateway-GetFieldValue"))
                return field == null ? DBNull.Value : field;
        }
    }
}
