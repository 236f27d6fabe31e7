/*
 * Maps patient-record reads and writes onto database commands. Each public method builds one
 * command from a named query resource (or, for next-id lookups, inline SQL) and binds its
 * arguments as typed parameters. It then does one of three things: projects each row by column
 * ordinal into a domain object, reads a single scalar, or runs a non-query and reports whether the
 * returned count exceeded zero. The injected IDatabase is the only state the methods share. Row
 * reads call ToArray or ToList before returning, so results are fully read by then.
 * InsertDignosis, InsertEdDiagnosis and InsertEDProc first query for the next identifier, then
 * insert with it in a second command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework.Data;
using pelsaZo.Domain;
using pelsaZo.Application;
using telviRo.Data.Gateways;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Stateless apart from the database handle, so one instance can serve any number of calls in
    /// any order.
    /// </summary>
    class FollowupGateway : IFollowupGateway
    {
        /// <summary>
        /// Set once by the constructor and used by every method to create commands; no method
        /// reassigns it.
        /// </summary>
        IDatabase _database;

        /// <summary>
        /// Stores the handle without checking it, so a null argument only surfaces when a method
        /// first calls CreateCommand.
        /// </summary>
        public FollowupGateway(IDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Column 0 becomes the display text and column 1 the value, kept as an untyped object so
        /// the caller decides its type.
        /// </summary>
        public IEnumerable<LookupValue> GetInsuredDetails( decimal? prid )
        {

            return _database
              .CreateCommand( GatewayQueriesResource.GetInsuredDetails )
              .AddParameter( "@PRID", DbType.Int32, prid)
              .AsResult( p => new LookupValue()
              {
                  Display = p.GetValue<string>( 0 ),
                  Value = p.GetValue<object>( 1 )
              } ).ToArray();
        
        }

       
        /// <summary>
        /// BillingId is read as Int64 at ordinal 0 and cast down to int. Ordinal 9 is never read:
        /// GroupName comes from ordinal 10, so the query's column order must keep that gap.
        /// </summary>
        public IEnumerable<PatientBillingDetails> GetBillingInformation( decimal? prid )
        {

            return _database
                .CreateCommand( GatewayQueriesResource.GetBillingInformation )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( p => new PatientBillingDetails()
                {
                    BillingId = ( int )  p.GetValue<Int64>(0),
                    Active = p.GetValue<decimal?>( 1 ),
                    Company = p.GetValue<string>( 2 ),
                    CompanyCodedName = p.GetValue<string>( 3 ),
                    GroupNumber = p.GetValue<string>( 4 ),
                    Id = p.GetValue<string>( 5 ),
                    InsuredName = p.GetValue<string>( 6 ),
                    PatientRecordId = p.GetValue<decimal?>( 7 ),
                    PatientId = p.GetValue<decimal?>( 8 ),
                    GroupName = p.GetValue<string>( 10 )

                } ).ToArray();




        }

        /// <summary>
        /// Binds the same two parameters as UpdatePaymentDetails; only the query resource differs.
        /// primaryPaymentMethod is typed object but bound as Int32, so the caller's value must
        /// convert to an integer.
        /// </summary>
        public void InsertPaymentDetails( decimal? prid, object primaryPaymentMethod )
        {

            _database
               .CreateCommand( GatewayQueriesResource.InsertPrimaryPayMethod )
               .AddParameter( "@PRID", DbType.Int32, prid )
               .AddParameter( "@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod )
               .AsNonQuery();
        }
        /// <summary>
        /// Same parameter binding as InsertPaymentDetails, run against the update query instead of
        /// the insert query.
        /// </summary>
        public void UpdatePaymentDetails( decimal? prid, object primaryPaymentMethod ) 
        {
            _database
                .CreateCommand( GatewayQueriesResource.UpdatePrimaryPayMethod )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AddParameter( "@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod )
                .AsNonQuery();
        
        
        }

    
        /// <summary>
        /// The scalar is read as Int64 and widened implicitly to decimal for the return, e.g. 7L
        /// becomes 7m.
        /// </summary>
        public decimal GetMaxExtRptSeq( decimal prid )
        {
          

            return _database
             .CreateCommand( GatewayQueriesResource.GetMaxExtRptDetails )
             .AddParameter( "@PRID", DbType.Int32, prid )
             .AsScalar<Int64>();
        
        }
        /// <summary>
        /// Same Int64-to-decimal widening as GetMaxExtRptSeq, applied to the comment query's
        /// scalar.
        /// </summary>
        public decimal GetMaxCommentSeq( decimal prid )
        {


            return _database
                .CreateCommand( GatewayQueriesResource.GetMaxCommentDetails )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsScalar<Int64>();

        }
        /// <summary>
        /// Prid is copied from the argument rather than read from a row, and ordinal 0 is skipped.
        /// Seq is read as Int64, then cast to int before becoming decimal, so a value of 12 travels
        /// 12L → 12 → 12m.
        /// </summary>
        public ExternalReportData[] GetExtRptDataView( decimal? prid )
        {
            return
                _database
                .CreateCommand( GatewayQueriesResource.GetExternalReportDetails )
                . AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( p => new ExternalReportData()
                {
                      Prid = prid,
                      Seq =(decimal)(int) p.GetValue<Int64>(1),
                      ReportTypeValue =  p.GetValue<string>( 2 ),
                      ReportNumber =  p.GetValue<string>( 3 ),
                      OtherRegistry =  p.GetValue<string>( 4 )
                  
                }).ToArray();



           

        }
        /// <summary>
        /// Prid again comes from the argument. Seq at ordinal 1 is read as int, not Int64 as in
        /// GetExtRptDataView, so the two queries must return different integer widths for their
        /// sequence columns.
        /// </summary>
        public FollowupCommentData[] GetFollowupCommentDataView( decimal? prid )
        {
            return
                _database
                .CreateCommand( GatewayQueriesResource.GetFollowupCommenDetails )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( p => new FollowupCommentData()
                {
                    Prid = prid,
                    Seq = (decimal)p.GetValue<int>( 1 ),
                    Date = p.GetValue<DateTime?>( 2 ),
                    UserId = p.GetValue<decimal?>( 3 ),
                    Comment = p.GetValue<string>( 4 ),
                    Type = p.GetValue<string>( 5 ),
                    CommentDate = p.GetValue<DateTime?>( 6 ),
                    HospitalUnitID = p.GetValue<decimal?>( 7 ),
                    UserName = p.GetValue<string>( 8 ),
                    HospitalUnit = p.GetValue<string>( 9 )

                } ).ToArray();

         
        }

        /// <summary>
        /// Returns the raw DataTable with no projection, so its columns and their order are exactly
        /// what the query produces.
        /// </summary>
        public DataTable GetFollowupCommentsEmailSubscribers( decimal? prid )
        {

            return _database
                .CreateCommand( GatewayQueriesResource.GETEMAILSUBUSERS )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsDataTable();
        }



        /// <summary>
        /// Takes no parameters and reads the whole layout source. Icd9Type is not read from the
        /// row; every returned item gets the constant "F".
        /// </summary>
        public PMHX[] GetPMHXSearchDetailsForIcd9Layout()
        {
            return _database
               .CreateCommand( GatewayQueriesResource.GetPMHXSearchDetailsForICD9LayoutQuery )
               .AsResult( p => new PMHX()
               {
                   Icd9Id = p.GetValue<long>( 0 ),
                   Id = p.GetValue<decimal>( 1 ),
                   ParentId = p.GetValue<decimal>( 2 ),
                   Scode = p.GetValue<string>( 3 ),
                   Name = p.GetValue<string>( 4 ),
                   Hidden = p.GetValue<decimal>( 5 ),
                   Icd9Type = "F"
               } ).ToArray();

        }

        /// <summary>
        /// Ordinals differ from the ICD-9 layout read: name is at 1 and id at 2, so each query must
        /// keep its own column order.
        /// </summary>
        public PMHX[] GetPrimaryDignosis( decimal? prid )
        {
            List<PMHX> primaryDianosis = _database
                .CreateCommand( GatewayQueriesResource.GetPrimaryDignosis )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( p => new PMHX()
                {
                    Icd9Id = p.GetValue<long>( 0 ),
                    Name = p.GetValue<string>( 1 ),
                    Id = p.GetValue<decimal>( 2 ),
                    Scode = p.GetValue<string>( 3 )
                }).ToList();

                if (primaryDianosis == null)
                {
                    primaryDianosis = new List<PMHX>();
                }

            return primaryDianosis.ToArray();
        }

        /// <summary>
        /// Uses the same ordinal mapping as GetPrimaryDignosis; only the query resource differs.
        /// </summary>
        public PMHX[] GetSecondaryDignosis( decimal? prid )
        {
            List<PMHX> secondaryDiagnosis =  _database
               .CreateCommand( GatewayQueriesResource.GetSecondaryDignosis )
               .AddParameter( "@PRID", DbType.Int32, prid )
               .AsResult( p => new PMHX()
               {
                   Icd9Id = p.GetValue<long>( 0 ),
                   Name = p.GetValue<string>( 1 ),
                   Id = p.GetValue<decimal>( 2 ),
                   Scode = p.GetValue<string>( 3 )
               } ).ToList();

                if (secondaryDiagnosis == null)
                {
                    secondaryDiagnosis = new List<PMHX>();
                }                  
            return secondaryDiagnosis.ToArray();
        }

        /// <summary>
        /// Deletes by the diagnosis row key bound as Int64. It returns false when AsNonQuery
        /// reports zero, for example when the id matches no row.
        /// </summary>
        public bool DeleteDignosis( long icd9Id )
        {
         return   _database
               .CreateCommand( GatewayQueriesResource.DeleteDignosis )
               .AddParameter( "@SQL_PR_DIAGNOSIS_ID", DbType.Int64, icd9Id)
               .AsNonQuery() > 0;
        }

        public bool InsertDignosis( decimal? prid, decimal? id, decimal? rank )
        {
            // The next key is the current maximum plus one, or 1 when the table is empty: Max over
            // no rows is NULL, and NULL + 1 is NULL, so the CASE yields 1. With a maximum of 41
            // the insert uses 42. @INFIELD is always bound to 0.
            int maxID = _database.CreateCommand( "Select CASE WHEN (Max(SQL_PR_DIAGNOSIS_ID) + 1) IS NULL THEN 1 ELSE Max(SQL_PR_DIAGNOSIS_ID) + 1 END From PR_DIAGNOSIS" ).AsScalar<int>();

                   return _database
                .CreateCommand( GatewayQueriesResource.InsertDignosis )
                .AddParameter( "@SQL_PR_DIAGNOSIS_ID", DbType.Int32, maxID )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AddParameter( "@ID", DbType.Int32, id )
                .AddParameter( "@RANK", DbType.Int32, rank )
                .AddParameter( "@INFIELD", DbType.Int32, 0 )
                .AsNonQuery() > 0;
        }






        /// <summary>
        /// Binds four parameters. The scalar passes through ToSafeString and is upper-cased with
        /// the current culture, unlike the invariant upper-casing in GetRefRecLocationStateList.
        /// </summary>
        public string GetPriviledges( decimal? userId, decimal? serviceId, string serviceType, string priviledgeName )
        {
            return _database
                .CreateCommand( GatewayQueriesResource.GETPRIVFORCOMMENT )
                .AddParameter( "@USERID", DbType.Int32, userId )
                .AddParameter( "@SERVICEID", DbType.Int32, serviceId)
                .AddParameter( "@SERVICETYPE", DbType.String, serviceType )
                .AddParameter( "@PRIVS", DbType.String, priviledgeName )
                .AsScalar<string>().ToSafeString().ToUpper();
        }

        /// <summary>
        /// The scalar is read as a non-nullable decimal and only then lifted into the nullable
        /// return type.
        /// </summary>
        public decimal? GetServiceID( decimal? prid )
        {
            return _database
                .CreateCommand(GatewayQueriesResource.GetChartServiceID)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsScalar<decimal>();
        }

        /// <summary>
        /// Same scalar handling as GetServiceID, keyed by service id instead of record id.
        /// </summary>
        public decimal? GetDefaultILResID( decimal? serviceId)
        {
            return _database
                .CreateCommand( GatewayQueriesResource.GetDefaultILResID )
                .AddParameter( "@SERVICEID", DbType.Int32, serviceId )
                .AsScalar<decimal>();
        }

        /// <summary>
        /// Takes no arguments, so which rows are filled depends entirely on the query resource. It
        /// returns true only when the reported count is above zero.
        /// </summary>
        public bool FillLocationRecTable() 
        {
            return _database
                .CreateCommand( GatewayQueriesResource.FillLocationRecTable )
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Same pattern as FillLocationRecTable, run against the reference-table query.
        /// </summary>
        public bool FillLocationRefTable()
        {
            return _database
                .CreateCommand( GatewayQueriesResource.FillLocationRefTable )
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Parameterless delete whose scope is set wholly by its query resource; zero affected
        /// yields false.
        /// </summary>
        public bool DeleteRefRecord()
        {
            return _database
                .CreateCommand( GatewayQueriesResource.DeleteRefRecord )
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Same as DeleteRefRecord, run against the rec-table query.
        /// </summary>
        public bool DeleteRecRecord()
        {
            return _database
                .CreateCommand( GatewayQueriesResource.DeleteRecRecord )
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Reads the STATE column by name rather than by ordinal and upper-cases each value with
        /// the invariant culture. Duplicates are kept because no de-duplication happens here.
        /// </summary>
        public List<string> GetRefRecLocationStateList( decimal? prId )
        {
            return _database
                .CreateCommand( GatewayQueriesResource.GetRefRecLocationStateList )
                .AddParameter( "@PRID", DbType.Int32, prId )
                .AsResult( r => r[ColumnStringDeclarations.STATE].ToSafeString().ToUpperInvariant()).ToList();
        }

        /// <summary>
        /// Same display/value projection as GetInsuredDetails: ordinal 0 is display text, ordinal 1
        /// an untyped value.
        /// </summary>
        public IEnumerable<LookupValue> GetTraumaCodeLookup( decimal? prid )
        {
            return _database
                .CreateCommand( GatewayQueriesResource.GetTraumaCodeLookup )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( r => new LookupValue
                {
                    Display = r.GetValue<string>( 0 ),
                    Value = r.GetValue<object>( 1 )
                } ).ToArray();
        }

        /// <summary>
        /// Unlike the diagnosis inserts, no key is computed here. Only the record id and the code
        /// text are bound.
        /// </summary>
        public bool InsertCauseOfInjury( decimal? prid, string name )
        {
          return  _database
               .CreateCommand( GatewayQueriesResource.InsertEDCauseofInjury )
               .AddParameter( "@PRID", DbType.Int32, prid )
               .AddParameter("@CAUSE_ICD10", DbType.String, name )
               .AsNonQuery() > 0;
        }

        /// <summary>
        /// Here ordinal 1 is the record id read as decimal, and the code comes before the name, the
        /// reverse of the diagnosis reads.
        /// </summary>
        public PMHX[] GetCauseOfInjuryDetails( decimal? prid )
        {
            List<PMHX> causeofinjury = _database
                .CreateCommand( GatewayQueriesResource.GetEDCauseofInjury )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsResult( p => new PMHX()
                {
                    Icd9Id = p.GetValue<long>( 0 ),
                    Prid = p.GetValue<decimal>( 1 ),
                    Scode = p.GetValue<string>( 2 ),
                    Name = p.GetValue<string>( 3 )
                    
                }).ToList();

                if (causeofinjury == null)
                {
                    causeofinjury = new List<PMHX>();
                }
          

            return causeofinjury.ToArray();

        }


        /// <summary>
        /// Unkeyed search list; ordinal 0 is the name and ordinal 1 the code.
        /// </summary>
        public PMHX[] CauseOfInjurySearchDetails()
        {
            return _database
             .CreateCommand( GatewayQueriesResource.GetEDCauseofInjurySearchDetails )
             .AsResult( p => new PMHX()
             {
                Name = p.GetValue<string>( 0 ),
                Scode = p.GetValue<string>( 1 )
             } ).ToArray();
        }
        /// <summary>
        /// Same shape as CauseOfInjurySearchDetails but reads the codes query; callers can swap the
        /// two lists without remapping.
        /// </summary>
        public PMHX[] CauseOfInjurySearchCodesDetails()
        {
            return _database
             .CreateCommand( GatewayQueriesResource.GetEDCauseofInjuryCodesSearchDetails )
             .AsResult( p => new PMHX()
             {
                Name = p.GetValue<string>( 0 ),
                Scode = p.GetValue<string>( 1 )
             } ).ToArray();
        }
        /// <summary>
        /// Deletes one cause-of-injury row by its Int64 key and reports whether the count exceeded
        /// zero.
        /// </summary>
        public bool DeleteCauseOfInjury( long icd9Id )
        {
            return _database
               .CreateCommand( GatewayQueriesResource.DeleteEDCauseofInjury )
               .AddParameter( "@SQL_PR_HOSP_UPDATE_ED_INJ_ID", DbType.Int64, icd9Id )
               .AsNonQuery() > 0;
        }

        /// <summary>
        /// Uses the same max-plus-one key scheme as InsertDignosis, on the hospital-update
        /// diagnosis table; an empty table gives key 1. Id is bound as a string here, not as Int32.
        /// </summary>
        public bool InsertEdDiagnosis( decimal? prid, string Id, string type)
        {
            int maxID = _database.CreateCommand( "Select CASE WHEN (Max(SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID) + 1) IS NULL THEN 1 ELSE Max(SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID) + 1 END From PR_HOSP_UPDATE_DIAGNOSIS" ).AsScalar<int>();
            return _database
                .CreateCommand(GatewayQueriesResource.InsertEdDiagnosis)
                .AddParameter( "@SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID", DbType.Int32, maxID )
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@Id", DbType.String, Id)
                .AddParameter("@TYPE", DbType.String, type)
                .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes by the key that InsertEdDiagnosis assigned.
        /// </summary>
        public bool DeleteEdDiagnosis( long icd9Id )
        {
          return  _database
                .CreateCommand( GatewayQueriesResource.DeleteEdDiagnosis )
                .AddParameter( "@SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID", DbType.Int64, icd9Id )
                .AsNonQuery() > 0;
        }


        /// <summary>
        /// Draws from LookupQueriesResource rather than GatewayQueriesResource. The int at ordinal
        /// 1 widens to the decimal Id, and ordinal 2 fills ICD10Id as text.
        /// </summary>
        public PMHX[] EDDiagnosisSearchDetails()
        {
            return _database
                    .CreateCommand( LookupQueriesResource.EMERDIAGNOSIS )
                    .AsResult( p => new PMHX()
                    {
                        Name = p.GetValue<string>( 0 ),
                        Id = p.GetValue<int>( 1 ),
                        ICD10Id = p.GetValue<string>( 2 )
                    } ).ToArray();
        }

        /// <summary>
        /// Filters by both record id and type. Prid is read as int at ordinal 1 here, where
        /// cause-of-injury reads it as decimal.
        /// </summary>
        public PMHX[] GetEDDiagnosisDetails( decimal? prid, string type )
        {
            List<PMHX> edDiagnosis = _database
                .CreateCommand( GatewayQueriesResource.GetEdDiagnosisDetails )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AddParameter( "@TYPE", DbType.String, type )
                .AsResult( p => new PMHX()
                {
                    Icd9Id = p.GetValue<long>( 0 ),
                    Prid = p.GetValue<int>( 1 ),
                    ICD10Id = p.GetValue<string>( 2 ),
                    Name = p.GetValue<string>( 3 )

                } ).ToList();

                if (edDiagnosis == null)
                    edDiagnosis = new List<PMHX>();

            return edDiagnosis.ToArray();  
        }

        /// <summary>
        /// Next key is ifnull(max, 0) + 1, so an empty table gives 0 + 1 = 1 and a maximum of 9
        /// gives 10. The key is read as long but bound as Int32, as are prid and the decimal Id.
        /// </summary>
        public bool InsertEDProc( decimal? prid, decimal Id, string type, string version )
        {
            long maxId = _database.CreateCommand( "Select ifnull(max(SQL_PR_HOSP_UPDATE_PROCEDURES_ID), 0) + 1 from PR_HOSP_UPDATE_PROCEDURES" ).AsScalar<long>();
            return _database
                .CreateCommand(GatewayQueriesResource.InsertProcedures)
                .AddParameter( "@SQL_PR_HOSP_UPDATE_PROCEDURES_ID", DbType.Int32, maxId )
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@ID", DbType.Int32, Id)
                .AddParameter("@TYPE", DbType.String, type)
                .AddParameter("@VERSION", DbType.String, version)
                .AsNonQuery() > 0;
        }


        /// <summary>
        /// A null prid returns false without querying. Otherwise it is true only when the scalar
        /// count is above zero.
        /// </summary>
        public bool HasProcError( decimal? prid )
        {
            if ( prid == null )
                return false;

            return _database
                .CreateCommand( GatewayQueriesResource.HasProcError )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AsScalar<Int32>() > 0;
        }

        /// <summary>
        /// Ordinal 2 is read as text and converted with Convert.ToDecimal, which uses the current
        /// culture. It throws FormatException on non-numeric text and gives 0 for a null string.
        /// </summary>
        public PMHX[] GetEDProcDetails( decimal? prid ,string Type)
        {
            List<PMHX> edProcC = _database
                .CreateCommand( GatewayQueriesResource.GetProcedures )
                .AddParameter( "@PRID", DbType.Int32, prid )
                .AddParameter( "@TYPE", DbType.String, Type )
                .AsResult( p => new PMHX()
                {
                    Icd9Id = p.GetValue<long>( 0 ),
                    Prid = p.GetValue<decimal>( 1 ),
                    Id = Convert.ToDecimal(p.GetValue<string>( 2 )),
                    Scode = p.GetValue<string>( 3 ),
                    Name = p.GetValue<string>( 4 )
                } ).ToList();

                if (edProcC == null)
                    edProcC = new List<PMHX>();
            return edProcC.ToArray();
        }

        /// <summary>
        /// Search list with the name at ordinal 0 and an int id at ordinal 1 widened to decimal; no
        /// code column is read.
        /// </summary>
        public PMHX[] EDProcSearchDetails()
        {
            return _database
             .CreateCommand( GatewayQueriesResource.GetProcedureSearchDetails )
             .AsResult( p => new PMHX()
             {
                 Name = p.GetValue<string>( 0 ),
                 Id = p.GetValue<int>( 1 )
             } ).ToArray();
        }

        /// <summary>
        /// Deletes one procedure row by the key InsertEDProc assigned and reports whether the count
        /// exceeded zero.
        /// </summary>
        public bool DeleteEDProc( long icd9Id )
        {
            return _database
                .CreateCommand( GatewayQueriesResource.DeleteProcedures )
                .AddParameter( "@SQL_PR_HOSP_UPDATE_PROCEDURES_ID", DbType.Int64, icd9Id )
                .AsNonQuery() > 0;
        }
    }
}
