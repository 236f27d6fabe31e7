/*
 * Reads and writes patient record data through one injected IDatabase. Each method builds a single
 * command from a resource query or inline SQL, binds its parameters, and either projects rows by
 * column position into domain objects or returns a scalar, an affected-row test or a DataTable.
 * Most methods run inside a named Tracer using block. No state is shared beyond the database
 * reference and the fixed assessment query, so the methods can be called in any order. The
 * multi-selection readers splice table and lookup names into the SQL text and tag each row by rank
 * or as present or not present.
 */
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Every reader maps columns by ordinal, not by name, so the column order of each referenced
    /// query must match the indexes used here; reordering a SELECT silently shifts values between
    /// properties.
    /// </summary>
    internal class PatientInformationGateway : IPatientInformationGateway
    {
        /// <summary>
        /// Set once by the constructor and used by every method to create commands; no connection
        /// or transaction state is held in this class.
        /// </summary>
        private IDatabase database;
        /// <summary>
        /// Generate the Query to fetch the overall Exams
        /// </summary>
        private string query = "SELECT COUNT(PRESENT) AS ASSESSED FROM " +
                           "( " +
                               "    SELECT 1 AS PRESENT FROM PR_EXAM WHERE PRID = @PRID AND LOCATION_ID NOT IN (1, 6)" +
                               "    UNION " +
                               "    SELECT 1 AS PRESENT FROM PR_EXAM_FINDINGS WHERE PRID = @PRID AND EXAM_LOCATION_ID NOT IN (1, 6)" +
                               "    UNION " +
                               "    SELECT 1 AS PRESENT FROM PR_EXAM_BURNS WHERE PRID = @PRID" +
                          " ) a ";
        /// <summary>
        /// The database is stored as given with no check, so a null argument only fails when a
        /// method first calls CreateCommand on it.
        /// </summary>
        public PatientInformationGateway(IDatabase database)
        {
            this.database = database;
        }
        public IEnumerable<EmailDetail> GetEmailInformation(decimal? prid, decimal? ptid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetEmailInformation"))
            {
                // The nullable ids are bound as Int32 parameters. ToArray reads all rows before
                // the Tracer block is disposed, so the query runs inside the traced scope rather
                // than when the caller enumerates.
                return this.database.CreateCommand(GatewayQueriesResource.GetEmailInformation)
                   .AddParameter("@PRID", DbType.Int32, prid)
                   .AddParameter("@PTID", DbType.Int32, ptid)
                   .AsResult(p => new EmailDetail
                   {
                       EmailDetailsId = p.GetValue<int>(0),
                       Prid = p.GetValueNullableInt(1),
                       Ptid = p.GetValueNullableInt(2),
                       EmailType = p.GetValue<string>(3),
                       EmailAddress = p.GetValue<string>(4),
                       EmailTypeValue = p.GetValueNullableInt(5)
                   }).ToArray();
            }
        }

        public PatientDetails GetPatientDetails(decimal patientId)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetPatientDetails"))
            {
                // FirstOrDefault keeps only the first row and gives null when the query returns
                // none, so callers must handle a missing patient. County is read as a decimal and
                // turned into text with ToString, while Country is read as int and passed through
                // ToSafeString.
                return this.database.CreateCommand(GatewayQueriesResource.GetPatientDetailsQuery)
                  .AddParameter("@PRID", DbType.Int32, patientId)
                  .AsResult(p => new PatientDetails
                  {
                      ServicePatientId = p.GetValue<string>(0),
                      PatientRunId = p.GetValue<string>(1),
                      LastName = p.GetValue<string>(2),
                      FirstName = p.GetValue<string>(3),
                      MiddleName = p.GetValue<string>(4),
                      Suffix = p.GetValue<string>(5),
                      DOB = p.GetValue<DateTime>(6),
                      SSN = p.GetValue<string>(7),
                      Address1 = p.GetValue<string>(8),
                      Address2 = p.GetValue<string>(9),
                      City = p.GetValue<string>(10),
                      State = p.GetValue<string>(11),
                      Sex = p.GetValue<string>(12),
                      BloodType = p.GetValue<string>(13),
                      Weight = p.GetValue<string>(14),
                      Race = p.GetValue<string>(15),
                      DriversLicense = p.GetValue<string>(16),
                      DNR = p.GetValue<string>(17),
                      PTID = p.GetValue<decimal>(18),
                      PRID = p.GetValue<decimal>(19),
                      Age = p.GetValue<decimal?>(20),
                      AgeType = p.GetValue<string>(21),
                      NameUnknown = p.GetValue<decimal>(22),
                      AddressUnknown = p.GetValue<decimal>(23),
                      InternationalAddressUnknown = p.GetValue<decimal>(24),
                      Zip = p.GetValue<string>(25),
                      County = p.GetValue<decimal>(26).ToString(),
                      Country = p.GetValue<int>(27).ToSafeString(),

                  }).FirstOrDefault();
            }
        }


        public PatientNeonatalApgar GetPatientNeonatalApgarDetails(decimal patientId)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetPatientNeonatalApgarDetails"))
            {
                // Binds the patient id as @PTID and returns only the first Apgar row, or null when
                // none exist.
                return this.database.CreateCommand(GatewayQueriesResource.GetPatientNeonatalApgarDetails)
                  .AddParameter("@PTID", DbType.Int32, patientId)
                  .AsResult(p => new PatientNeonatalApgar
                  {
                      NeonatalApgarRowId = p.GetValue<int>(0),
                      Apgar = p.GetValue<string>(1),
                      ApgarTotal = p.GetValue<decimal>(2),
                      Interval = p.GetValue<decimal>(3),
                      PatientId = p.GetValue<decimal>(4)
                  }).FirstOrDefault();
            }
        }

        public IEnumerable<PatientDetails> GetRelativeInformation(decimal? prid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetRelativeInformation"))
            {
                // The related patient's RelativeId arrives as a long in column 9 and is narrowed
                // to int with an explicit cast. Column 10 carries the related PTID, so each
                // returned PatientDetails describes a relationship rather than a standalone
                // patient record.
                return this.database.CreateCommand(GatewayQueriesResource.GetRelativeInformationQuery)
                   .AddParameter("@PRID", DbType.Int32, prid)
                   .AsResult(p => new PatientDetails
                   {

                       Relationship = p.GetValue<string>(0),
                       LastName = p.GetValue<string>(1),
                       FirstName = p.GetValue<string>(2),
                       SSN = p.GetValue<string>(3),
                       Phone = p.GetValue<string>(4),
                       DOB = p.GetValue<DateTime>(5),
                       Sex = p.GetValue<string>(6),
                       PTID = p.GetValue<decimal>(7),
                       PRID = p.GetValue<decimal>(8),
                       RelativeId = (int)p.GetValue<long>(9),
                       RelatedPTID = p.GetValue<decimal>(10)
                   }).ToArray();
            }
        }

        public IEnumerable<PatientNeonatalApgar> GetNeonatalApgarInformation(decimal? ptid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetNeonatalApgarInformation"))
            {
                // Runs the same resource query as GetPatientNeonatalApgarDetails but keeps every
                // row instead of the first. The total is read as decimal? here rather than
                // decimal.
                return this.database.CreateCommand(GatewayQueriesResource.GetPatientNeonatalApgarDetails)
                   .AddParameter("@PTID", DbType.Int32, ptid)
                   .AsResult(p => new PatientNeonatalApgar
                   {
                       NeonatalApgarRowId = p.GetValue<int>(0),
                       Apgar = p.GetValue<string>(1),
                       ApgarTotal = p.GetValue<decimal?>(2),
                       Interval = p.GetValue<decimal>(3),
                       PatientId = p.GetValue<decimal>(4)
                   }).ToArray();
            }
        }
        public ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetEkgImportAttachment"))
            {
                // The rows are first copied into a List and then into an ObservableCollection, so
                // the caller gets a collection it can bind to and change. IsChecked is set to
                // false, so every attachment starts unselected whatever the database holds.
                return new ObservableCollection<EkgImportAttachment>(this.database.CreateCommand(GatewayQueriesResource.GetEkgImportAttachment)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsResult(m => new EkgImportAttachment
                    {
                        Id = m.GetValue<decimal>(0),
                        Name = m.GetValue<string>(1),
                        CategoryName = m.GetValue<string>(2),
                        UploadedDateTime = m.GetValue<DateTime>(3),
                        PRID = m.GetValue<decimal>(4),
                        IsChecked = false
                    }).ToList());
            }
        }

        public bool InsertMOLST(decimal? prid, decimal? ptid, string name)
        {
            using (new Tracer("PatientInformationGateway-InsertMOLST"))
            {
                // The next key is the table's highest SQL_PR_PT_MOLST_ID plus one, or 1 when the
                // table is empty, because MAX over no rows yields NULL and NULL + 1 is NULL. For
                // example, a maximum of 41 gives 42, and an empty table gives 1.
                int sql_pr_pt_molst_id = this.database.CreateCommand("Select CASE WHEN (Max(SQL_PR_PT_MOLST_ID) + 1) IS NULL THEN 1 ELSE Max(SQL_PR_PT_MOLST_ID) + 1 END From PR_PT_MOLST").AsScalar<int>();
                // Inserts the row under the key computed above and reports true when at least one
                // row was affected.
                return this.database.CreateCommand(GatewayQueriesResource.InsertMOLST)
                    .AddParameter("@SQL_PR_PT_MOLST_ID", DbType.Int32, sql_pr_pt_molst_id)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@PTID", DbType.Int32, ptid)
                    .AddParameter("@VALUE", DbType.String, name)
                    .AsNonQuery() > 0;
            }
        }

        public PMHX[] GetMOLSTDetails(decimal? prid, decimal? ptid)
        {
            using (new Tracer("PatientInformationGateway-GetMOLSTDetails"))
            {


                // Column 0 fills Icd9Id and column 4 fills Id. Prid and Ptid are read back as int
                // even though they are passed in as nullable decimals.
                var results = this.database.CreateCommand(GatewayQueriesResource.GetMOLSTDetails)
                .AddParameter("@PRID", DbType.Int32, prid)
                   .AddParameter("@PTID", DbType.Int32, ptid)
                   .AsResult(p => new PMHX
                   {
                       Icd9Id = p.GetValue<int>(0),
                       Prid = p.GetValue<int>(1),
                       Ptid = p.GetValue<int>(2),
                       Name = p.GetValue<string>(3),
                       Id = p.GetValue<decimal>(4)

                   }).ToList();

                if (results == null)
                {
                    results = new List<PMHX>();
                }

                return results.ToArray();
            }
        }

        /// <summary>
        /// Takes no parameters and returns whatever rows the search query yields, filling only Name
        /// and Id. The other PMHX properties stay at their defaults.
        /// </summary>
        public PMHX[] GetMOLSTSearchDetails()
        {
            using (new Tracer("PatientInformationGateway-GetMOLSTSearchDetails"))
            {
                using (new Tracer("MOLST Search Details"))
                {
                    // The inner Tracer block nests inside the outer one, so this query runs within
                    // both scopes.
                    return this.database.CreateCommand(GatewayQueriesResource.GetMOLSTSearchDetails)
                       .AsResult(p => new PMHX
                       {
                           Name = p.GetValue<string>(0),
                           Id = p.GetValue<decimal>(1)

                       }).ToArray();
                }
            }
        }

        public bool DeleteMOLST(long icd9Id)
        {
            using (Tracer tracer = new Tracer("FollowupGateway-DeleteDignosis"))
            {
                return this.database.CreateCommand(GatewayQueriesResource.DeleteMOLST)
                    .AddParameter("@SQL_PR_PT_MOLST_ID", DbType.Int32, icd9Id)
                    .AsNonQuery() > 0;
            }
        }

        public byte[] GetAttachmentContent(decimal id)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetAttachmentContent"))
            {
                // Reads the first column of the first row as a byte array holding the attachment
                // content for the given id.
                return this.database.CreateCommand(GatewayQueriesResource.GetAttachmentContent)
                .AddParameter("@ID", DbType.Int32, id)
                .AsScalar<byte[]>();

            }
        }

        public decimal? GetCriticalCareSequence(decimal? prid)
        {
            // Numbers critical care entries per record: the highest SEQ for the PRID plus one,
            // with coalesce turning "no rows" into 0. A record with SEQ values 1 to 3 gets 4, and
            // a record with none gets 1. The int result always converts to a non-null decimal?.
            return this.database.CreateCommand(@"select coalesce(max(SEQ),0)+1 as SEQ from PR_IABP where prid = @PRID ")
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsScalar<int>();
        }

        public decimal DeleteEkgImportAttachment(decimal id,decimal deletedFlag, decimal userId, DateTime recordDate)
        {
            // Marks the PR_BLOB row as deleted by writing the flag, the user and the timestamp;
            // the row itself stays in the table.
            return this.database.CreateCommand(@"Update PR_BLOB set  DELETED = @ISDELETED, DELETED_BY = @USERID, DELETED_DT = @DATE where ID = @ID ")
                .AddParameter("@ID", DbType.Int32, id)
                .AddParameter("@ISDELETED", DbType.Int32, deletedFlag)
                .AddParameter("@USERID", DbType.Int32, userId)
                .AddParameter("@DATE", DbType.DateTime, recordDate)
                .AsScalar<int>();
        }

        public IEnumerable<PatientDetails> GetRelatednokInformation(decimal? relatedPrid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetRelatedNOKInformation"))
            {
                // The argument is bound as @RELATEDPTID. The layout matches GetRelativeInformation
                // for columns 0 to 10, and columns 11 and 12 add ReversedRelationship and
                // Relatednok.
                return this.database.CreateCommand(GatewayQueriesResource.GetRelatedNOKInformationQuery)
                   .AddParameter("@RELATEDPTID", DbType.Int32, relatedPrid)
                   .AsResult(p => new PatientDetails
                   {
                       Relationship = p.GetValue<string>(0),
                       LastName = p.GetValue<string>(1),
                       FirstName = p.GetValue<string>(2),
                       SSN = p.GetValue<string>(3),
                       Phone = p.GetValue<string>(4),
                       DOB = p.GetValue<DateTime>(5),
                       Sex = p.GetValue<string>(6),
                       PTID = p.GetValue<decimal>(7),
                       PRID = p.GetValue<decimal>(8),
                       RelativeId = (int)p.GetValue<long>(9),
                       RelatedPTID = p.GetValue<decimal>(10),
                       ReversedRelationship = p.GetValue<decimal>(11),
                       Relatednok = p.GetValue<decimal>(12),
                   }).ToArray();
            }
        }

        public IEnumerable<PhoneDetails> GetPhoneInformation(decimal? prid, decimal? ptid)
        {
            using (Tracer tracer = new Tracer("PatientInformationGateway-GetPhoneInformation"))
            {
                // Prid, Ptid and the phone type value are read through GetValueNullableInt, so
                // those columns can be null. PhoneDetailsSeq, read from column 6, is the per-phone
                // sequence that GetMaxphoneNumberSeq works from.
                return this.database.CreateCommand(GatewayQueriesResource.GetPhoneInformation)
                  .AddParameter("@PRID", DbType.Int32, prid)
                  .AddParameter("@PTID", DbType.Int32, ptid)
                  .AsResult(p => new PhoneDetails
                  {
                      PhoneDetailsId = p.GetValue<int>(0),
                      Prid = p.GetValueNullableInt(1),
                      Ptid = p.GetValueNullableInt(2),
                      PhoneNumberType = p.GetValue<string>(3),
                      PhoneNumber = p.GetValue<string>(4),
                      PhoneTypeValue = p.GetValueNullableInt(5),
                      PhoneDetailsSeq = p.GetValue<int>(6),
                  }).ToArray();
            }
        }
        public decimal GetMaxphoneNumberSeq(decimal prid, decimal ptid)
        {
            using (Tracer tracer = new Tracer("FollowupGateway-GetMaxphoneNumberSeq"))
            {
                // The query's int scalar is widened to decimal on return. Which maximum it yields
                // for a patient is set by the resource query.
                return this.database.CreateCommand(GatewayQueriesResource.GetMaxphoneNumberSeq)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@PTID", DbType.Int32, ptid)
                    .AsScalar<int>();
            }
        }

        public decimal GetMaxEmailIdSeq(decimal prid, decimal ptid)
        {
            using (Tracer tracer = new Tracer("FollowupGateway-GetMaxEmailIdSeq"))
            {
                // Built like GetMaxphoneNumberSeq: it binds the same two ids and widens the int
                // scalar to decimal.
                return this.database.CreateCommand(GatewayQueriesResource.GetMaxEmailIdSeq)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@PTID", DbType.Int32, ptid)
                    .AsScalar<int>();
            }
        }

        /// <summary>
        /// To check, whether any one of the tables has anything present.
        /// </summary>
        public bool IsInjuryAssessmentPerformed(decimal patientId)
        {
            // Because every branch of the stored query selects the constant 1 and UNION removes
            // duplicates, the derived table holds at most one row, so the count is 0 or 1. For
            // example, two qualifying exam rows plus one burns row collapse into a single row,
            // giving 1 and true. Exam and finding rows at the location ids listed in the query are
            // not counted.
            return this.database.CreateCommand(query)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsScalar<int>() > 0;
        }
        public LookupValue[] GetRelativeLookup()
        {
            using (new Tracer("PatientInformationGateway-GetRelativeLookup"))
            {
                // Value is read as object, so each lookup entry keeps whatever type the
                // RELATIONSHIP query returns for its key column.
                return this.database.CreateCommand(LookupQueriesResource.RELATIONSHIP)
                .AsResult(p => new LookupValue 
                {
                    Display = p.GetValue<string>(0),
                    Value = p.GetValue<object>(1)
                }).ToArray();
            }
        }
        public IEnumerable<MultiSelectionTable> GetTableRecord(string tableName, decimal? prid,string lookupName)
        {
            // tableName and lookupName are pasted into the SQL text, so they must be names of
            // existing tables or views whose columns match CODE, RANK, PRID, ID and NAME. RANK
            // becomes three 0/1 flags: 1 sets Primary, 2 sets Secondary and 99 sets Other, while
            // any other rank leaves all three at 0. Column 4 (PRID) is selected but not mapped,
            // and Name comes from column 5.
            return database.CreateCommand(  @"select case when A.RANK = 1 then 1 else 0 end as [Primary],  
	                                                           case when A.RANK = 2 then 1 else 0 end as [Secondary],
                                                               case when A.RANK = 99 then 1 else 0 end as [Other],
		                                                       A.Code ,A.PRID ,B.NAME from "
		                                                       +tableName+" as A " 
		                                                       +" INNER JOIN  "+lookupName+" as B ON A.Code = B.ID "+ "where PRID = @PRID")
                                                     .AddParameter("@PRID", DbType.Int32, prid)
                                                     .AsResult(r => new MultiSelectionTable        
                                                   {	
				                                    Primary = r.GetValueNullableInt(0),
                                                    Secondary = r.GetValueNullableInt(1),
                                                    Other = r.GetValueNullableInt(2),
                                                    Id = r.GetValue<decimal?>(3),	
				                                    Name = r.GetValue<string>(5)
                                             }).ToArray();
        }


        public IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName)
        {
            // The first branch returns the record's ranked rows from tableName with NotPresent set
            // to 0. The second branch returns the record's entries from PR_NEGATIVE, joined to the
            // same lookup, with all rank flags 0 and NotPresent set to 1. This local query hides
            // the class-level query field inside this method.
            var query = @"select  case when A.RANK = 1 then 1 else 0 end as [Primary],
                            case when A.RANK = 2 then 1 else 0 end as [Secondary],
                            case when A.RANK = 99 then 1 else 0 end as [Other],
                            0 as [NotPresent],A.CODE AS ID, B.NAME, 
                            A.PRID from "
                                + tableName + "  as A inner join " + lookupName
                                + " as B on A.CODE = B.ID  where A.PRID = @PRID " +
                   @"union select 0 as [Primary], 0 as  [Secondary] ,  0 as [Other],1 as [NotPresent],C.ELEMENT_VALUE AS ID ,D.NAME,C.PRID from "
                                + "PR_NEGATIVE as C inner join " + lookupName
                                + " as D on C.ELEMENT_VALUE = D.ID  where C.PRID = @PRID";

         // Each row is turned into a MultiSelectionTable by CreatePertinantNegative, so the column
         // order above has to match what that factory reads.
         return database.CreateCommand(query)
             .AddParameter("@PRID", DbType.Int32, prid)
             .AsResult(r => MultiSelectionTable.CreatePertinantNegative(r)).ToArray();
        
        }



        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria)
        {
            // The negative table name is built by appending _NEGATIVE to tableName; for example,
            // "X" reads from "X_NEGATIVE". Both branches filter on the same PRID and on TYPE equal
            // to the criteria string.
            var query = string.Format(@"select 0 as [NotPresent], 1 as [Present], A.VALUE, B.NAME, A.PRID from {0} as A inner join {1} as B on A.VALUE = B.ID  where A.PRID = @PRID AND A.TYPE = @CRITERIA union select 1 as [NotPresent],0 as [Present],C.VALUE ,D.NAME,C.PRID from {0}_NEGATIVE as C inner join {1} as D on C.VALUE = D.ID  where C.PRID = @PRID AND C.TYPE = @CRITERIA", tableName, lookupName);
            // VALUE is read as text and converted with Convert.ToDecimal, so it must hold a number
            // in a form the current culture parses; non-numeric text throws a FormatException.
            return database.CreateCommand(query)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@CRITERIA", DbType.String, criteria)
                .AsResult(r => new MultiSelectionTable
            {
                Present = r.GetValueNullableInt(1),
                NotPresent = r.GetValueNullableInt(0),
                Id = Convert.ToDecimal(r.GetValue<string>(2)),
                Name = r.GetValue<string>(3)
            }).ToArray();
        }
        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria)
        {
            using (new Tracer("PatientInformationGateway-GetNeuroMentalPertinentTableRecord"))
            {
                // The lookup view name is derived from lookupName: "TB_COLOR" becomes
                // "V_TB_COLOR_P3" and then "V_COLOR_P3". Replace removes every "TB_" in the
                // string, not just a leading one.
                string LOOKUP = ("V_" + lookupName + "_P3").Replace("TB_", "");
                // Joins three parts. The first gives present rows, and the second gives rows from
                // the _NEGATIVE table. The third, joined by UNION ALL, adds each lookup entry
                // found in neither table for this PRID and location, with both flags 0, nemsis3 as
                // the alternate value and the PRID parameter echoed back. The result covers every
                // lookup option plus any recorded rows whose ids match the lookup.
                var query = "select 0 as [NotPresent], 1 as [Present], A.CUSTOM_ID_CMD_FAC as [ID], B.NAME as [Name], A.EXAM_VALUE_ID as [AlternateValue], A.PRID  from " + tableName + " as A inner join " + LOOKUP + " as B on A.CUSTOM_ID_CMD_FAC = B.ID " +
                @"where A.PRID = @PRID and A.LOCATION_ID = @CRITERIA " +
                @"union " +
                @"select 1 as [NotPresent], 0 as [Present], C.CUSTOM_ID_CMD_FAC as [ID], D.NAME as [NAME], C.EXAM_VALUE_ID as [AlternateValue], C.PRID from " + tableName + "_NEGATIVE as C inner join " + LOOKUP + " as D on C.CUSTOM_ID_CMD_FAC = D.ID " +
                @"where C.PRID = @PRID and C.LOCATION_ID = @CRITERIA " +
                @"union all " +
                @"select 0 as [NotPresent], 0 as [Present], [ID], [Name], nemsis3 as AlternateValue, @PRID as PRID " +
                @"from " + LOOKUP + @" WHERE " +
                string.Format(@"id not in (select custom_id_cmd_fac from {0}_NEGATIVE where prid = @PRID and location_id = @CRITERIA) AND id not in (select custom_id_cmd_fac from {0} where prid = @PRID and location_id = @CRITERIA) ", tableName);

                // The criteria string is compared with LOCATION_ID in all three parts and in both
                // NOT IN subqueries.
                return database.CreateCommand(query)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@CRITERIA", DbType.String, criteria)
                    .AsResult(r => MultiSelectionTable.CreatePertinantNegative(r)).ToArray();
            }
        }



        public IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName)
        {
            using (new Tracer("PatientInformationGateway-GetNeuroMentalPertinentTableRecord"))
            {
                // Same present/negative union as the other pertinent readers. Here, though, the id
                // is EXAM_VALUE_ID and the location filter is the integer bodyPart bound as
                // @BODYPART.
                var query = "select 0 as [NotPresent],1 as [Present],A.EXAM_VALUE_ID as [ID] , B.NAME as [NAME], A.PRID from " + tableName + "  as A inner join " + lookupName + " as B on A.EXAM_VALUE_ID = B.ID  where A.PRID = @PRID AND A.LOCATION_ID = @BODYPART " +
                 @"union select 1 as [NotPresent],0 as [Present],C.EXAM_VALUE_ID ,D.NAME,C.PRID from " + tableName + "_NEGATIVE as C inner join " + lookupName + " as D on C.EXAM_VALUE_ID = D.ID  where C.PRID = @PRID AND C.LOCATION_ID = @BODYPART";

                return database.CreateCommand(query)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@BODYPART", DbType.Int32, bodyPart)
                    .AsResult(r => new MultiSelectionTable
                {
                    Present = r.GetValueNullableInt(1),
                    NotPresent = r.GetValueNullableInt(0),
                    Id = r.GetValue<decimal>(2),
                    Name = r.GetValue<string>(3)
                }).ToArray();
            }
        }

        /// <summary>
        /// Clears both the left and right brachial pulse columns for the record in one statement.
        /// It returns false when no PR_NABC row exists for the PRID.
        /// </summary>
        public bool UpdateBrachialPulseRecord(decimal? prid)
        {
            return database.CreateCommand("Update PR_NABC set PULSE_BRA_L = null, PULSE_BRA_R = null where PRID = @PRID")
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
        }

        public DataTable GetAssignRoomForChartTitle(decimal? prid)
        {
            // The PRID is bound as @CHARTID with DbType.String, so it is sent as text. The rows
            // come back as an untyped DataTable that callers read by column name.
            return database.CreateCommand(LookupQueriesResource.AssignRoomForChartTitle)
                             .AddParameter("@CHARTID", DbType.String, prid)
                             .AsDataTable();
        }

        public DataTable GetCrewMembers(decimal? prid)
        {
            // Uses the same @CHARTID string binding as GetAssignRoomForChartTitle, but runs the
            // crew member lookup query.
            return database.CreateCommand(LookupQueriesResource.GETCREWMEMBERS)
                             .AddParameter("@CHARTID", DbType.String, prid)
                             .AsDataTable();
        }

    }
}
