/*
 * Checks one patient care record, identified by its PRID, against a fixed set of completeness and
 * time-order rules and collects the failures as ValidationSummaryRecord entries. Validate clears
 * the shared static list, runs nine validators in a fixed order and passes each result to
 * AddToList, which keeps only records that carry a message. Each validator reads the rows it needs
 * through the supplied IChartService. These are mostly the PR_MAIN row for the PRID plus
 * service-wide setting rows fetched with no filter conditions. A validator returns either a
 * filled-in record naming the page, group, field and problem, or one without a message. The list
 * order follows the order of the calls in Validate.
 */
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Within this class only Validate and AddToList touch the result list; every validator can
    /// also be called on its own and simply returns its record.
    /// </summary>
    public static class ChartValidationService
    {
        /// <summary>
        /// Shared by all callers. Validate clears and refills this same instance and returns it, so
        /// a list returned by one call is emptied by the next call, and concurrent calls write into
        /// one list. AddToList appends without clearing, so calling it outside Validate adds to
        /// whatever the last run left.
        /// </summary>
        public static List<ValidationSummaryRecord> allValidationSummaryRecords = new List<ValidationSummaryRecord>();


        /// <summary>
        /// Page location for NFIRS errors, used by ValidateNFIRS when fire reports are enabled for
        /// the current service.
        /// </summary>
        private const string _nfirsGroupId = "14";
        private const string _nfirsPageId = "14.1";
        /// <summary>
        /// Page path and ids of Dispatch -&gt; General, shared by the Unit, Base, Dispatch ID and
        /// Local ID checks so their errors all point to the same page.
        /// </summary>
        private const string _generalPagePath = "Dispatch -> General";
        private const string _generalPageGroupId = "1";
        private const string _generalPageId = "1.1";

        /// <summary>
        ///  Method returning chart validation result.
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static List<ValidationSummaryRecord> Validate(string prid, IChartService chartService)
        {
            // Clearing first keeps results from an earlier PRID out of this run's list.
            allValidationSummaryRecords.Clear();
            // The list keeps the order of these calls: a time-order error, if any, comes first and
            // a Base error last. Each validator queries on its own, so one that throws stops the
            // rest and no list is returned.
            AddToList(ValidateDate(prid, chartService));
            AddToList(ValidateSignature(prid, chartService));
            AddToList(ValidateDispatchID(prid, chartService));
            AddToList(ValidateLocalID(prid, chartService));
            AddToList(ValidatePatientID(prid, chartService));
            AddToList(ValidatePatient(prid, chartService));
            AddToList(ValidateNFIRS(prid, chartService));
            AddToList(ValidateUnit(prid, chartService));
            AddToList(ValidateBase(prid, chartService));
            return allValidationSummaryRecords;
        }
        /// <summary>
        ///  Validate Unit Method.
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static ValidationSummaryRecord ValidateUnit(string prid, IChartService chartService)
        {
            // Starts as a record without a message, which AddToList drops; it is replaced only
            // when the unit is missing.
            var summaryRecord = new ValidationSummaryRecord();
            var eRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "UNIT_ID" },
              new Dictionary<string, object>
              {
                        { "PRID", prid }
              });

            // The value is read as text; blank or whitespace-only text counts as no unit.
            var unit = eRow["UNIT_ID"].ToSafeString();

            if (string.IsNullOrWhiteSpace(unit))
            {
                // The error is tied to the Unit field of the Dispatch -> General page and marked
                // as a SYSTEM error.
                summaryRecord = new ValidationSummaryRecord(_generalPagePath, _generalPageId, _generalPageGroupId, "Unit", "81", GenerationLoggerMessageType.Error, "SYSTEM");
                summaryRecord.Message = "Unit is missing";
            }
            return summaryRecord;
        }
        public static ValidationSummaryRecord ValidateBase(string prid, IChartService chartService)
        {
            // Same shape as ValidateUnit but reads BASE_ID; the local named unit holds the base id
            // here.
            var summaryRecord = new ValidationSummaryRecord();
            var eRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "BASE_ID" },
              new Dictionary<string, object>
              {
                        { "PRID", prid }
              });
            var unit = eRow["BASE_ID"].ToSafeString();
            if (string.IsNullOrWhiteSpace(unit))
            {
                summaryRecord = new ValidationSummaryRecord(_generalPagePath, _generalPageId, _generalPageGroupId, "Base", "204", GenerationLoggerMessageType.Error, "SYSTEM");
                summaryRecord.Message = "Base is missing";
            }
            return summaryRecord;
        }

        /// <summary>
        ///  Validate the PCR Date-Time
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static ValidationSummaryRecord ValidateDate(string prid, IChartService chartService)
        {
            // Walks the call times in the order they should happen and stops at the first one the
            // helper reports as less than the time before it. nextDate holds the time each present
            // entry is compared with. Received and, from Dispatched on, every present time becomes
            // nextDate after its check, and absent times are skipped without breaking the chain.
            // The order is Received, Notified, Dispatched, EnRoute, Staging, On Scene, At Pt, Lv
            // w/Pt, Dep Ref, Arv Rec, Available, with Transfer Care placed by outcome.
            ValidationSummaryRecord validationResult = new ValidationSummaryRecord();
            // valid turns false at the first out-of-order time, and every later check tests it, so
            // at most one time error is reported.
            bool valid = true;
            // Tells the Notified and Dispatched steps whether an earlier time already set
            // nextDate, so they do not overwrite it with their own possibly missing value.
            bool recievedFound = false;
            // columnName and nextColumnName end up as "Label: time" for the failing time and for
            // the time it was compared with; columnNameText is the label of the current nextDate.
            string columnName = string.Empty;
            string columnNameText = string.Empty;
            string nextColumnName = string.Empty;
            DateTime? disp = null;
            DateTime? recieved = null;
            DateTime? notify = null;
            DateTime? enroute = null;
            DateTime? arrive = null;
            DateTime? atpt = null;
            DateTime? lvpt = null;
            DateTime? avail = null;
            DateTime? txcare = null;
            DateTime? lvref = null;
            DateTime? arvrec = null;
            DateTime? staging = null;
            DateTime? nextDate = null;
            // True when the outcome's NHTSA value is 4845, false for any other value, and null
            // when there is no outcome row or no NHTSA value. It decides where Transfer Care sits
            // in the chain, or whether it is checked at all.
            bool? nhsta = null;
            // OUTCOME is read along with the times so its NHTSA code can be looked up.
            string[] fields = { "DT_REC", "DT_DISP", "DT_NOTIFY",
                    "DT_ENROUTE", "DT_ARRIVE",
                    "DT_ATPT", "DT_LVPT",
                    "DT_TXCARE", "DT_LVREF",
                    "DT_ARVREC", "DT_AVAILABLE",
                    "DT_STAGING", "OUTCOME"
            };
            var row = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, fields,
                      new Dictionary<string, object>
                      {
                        { ColumnStringDeclarations.PRID, prid }
                      });
            // The outcome row is looked up by the chart's OUTCOME id; a null result leaves nhsta
            // null.
            var rowoutcomeTable = chartService.GetTableRow(TableStringDeclarations.TB_PROUTCOME, new[] { "NHTSA" },
                    new Dictionary<string, object> { { "id", row[ColumnStringDeclarations.OUTCOME] } });
            if (rowoutcomeTable != null)
            {
                if (rowoutcomeTable["NHTSA"] != null)
                {
                    if (rowoutcomeTable["NHTSA"]?.ToString() == "4845")
                    {
                        nhsta = true;
                    }
                    else
                    {
                        nhsta = false;
                    }
                }
            }


            // Each time stays null when its column is blank. A non-blank value goes through
            // Convert.ToDateTime, which throws if the text cannot be read as a date.
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_REC]?.ToString()))
            {
                recieved = Convert.ToDateTime(row[ColumnStringDeclarations.DT_REC]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_DISP]?.ToString()))
            {
                disp = Convert.ToDateTime(row[ColumnStringDeclarations.DT_DISP]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_NOTIFY]?.ToString()))
            {
                notify = Convert.ToDateTime(row[ColumnStringDeclarations.DT_NOTIFY]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_ENROUTE]?.ToString()))
            {
                enroute = Convert.ToDateTime(row[ColumnStringDeclarations.DT_ENROUTE]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_ARRIVE]?.ToString()))
            {
                arrive = Convert.ToDateTime(row[ColumnStringDeclarations.DT_ARRIVE]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_ATPT]?.ToString()))
            {
                atpt = Convert.ToDateTime(row[ColumnStringDeclarations.DT_ATPT]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_LVPT]?.ToString()))
            {
                lvpt = Convert.ToDateTime(row[ColumnStringDeclarations.DT_LVPT]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_TXCARE]?.ToString()))
            {
                txcare = Convert.ToDateTime(row[ColumnStringDeclarations.DT_TXCARE]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_LVREF]?.ToString()))
            {
                lvref = Convert.ToDateTime(row[ColumnStringDeclarations.DT_LVREF]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_ARVREC]?.ToString()))
            {
                arvrec = Convert.ToDateTime(row[ColumnStringDeclarations.DT_ARVREC]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_AVAILABLE]?.ToString()))
            {
                avail = Convert.ToDateTime(row[ColumnStringDeclarations.DT_AVAILABLE]);
            }
            if (!string.IsNullOrWhiteSpace(row[ColumnStringDeclarations.DT_STAGING]?.ToString()))
            {
                staging = Convert.ToDateTime(row[ColumnStringDeclarations.DT_STAGING]);
            }
            // Received, when present, is the first link of the chain.
            if (recieved != null)
            {
                nextDate = recieved;

                columnNameText = "Recieved";
                recievedFound = true;
            }
            else if (!recievedFound)
            {
                nextDate = notify;
                columnNameText = "Dsp.Notified";

            }

            // Notified is checked against nextDate but does not become nextDate. With Received
            // present and Dispatched absent, the later times are still compared with Received.
            if (valid && notify != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, notify.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;

                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Dsp.Notified", notify.ToString());
                }
                recievedFound = true;
            }
            else if (!recievedFound)
            {
                nextDate = disp;

                columnNameText = "Dispatched";
            }

            // Dispatched always replaces nextDate when present, so later times are compared with
            // it rather than with Received or Notified.
            if (valid && disp != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, disp.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Dispatched", disp.ToString());

                }
                recievedFound = true;
                nextDate = disp;
                columnNameText = "Dispatched";
            }
            if (nextDate == null)
            {
                nextDate = DateTime.MinValue;
            }
            // Example: Received 10:00, no Notified or Dispatched, EnRoute 09:55. nextDate is still
            // Received, so if the helper reports 09:55 as less, valid turns false. columnName
            // becomes "EnRoute: …09:55…" and nextColumnName becomes "Recieved: …10:00…".
            if (valid && enroute != null)
            {
                // If none of Received, Notified or Dispatched is set, nextDate starts at the
                // earliest possible time, so the first present time from here on passes.
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, enroute.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "EnRoute", enroute.ToString());


                }
                nextDate = enroute;
                columnNameText = "EnRoute";

            }

            // Staging sits between EnRoute and On Scene, so an On Scene time is compared with
            // Staging when both are set.
            if (valid && staging != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, staging.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Staging", staging.ToString());


                }
                nextDate = staging;
                columnNameText = "Staging";

            }
            // On Scene is compared with the latest present earlier time, which may be Staging,
            // EnRoute, Dispatched, Received or DateTime.MinValue.
            if (valid && arrive != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, arrive.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "On Scene", arrive.ToString());
                }
                nextDate = arrive;
                columnNameText = "On Scene";

            }
            if (valid && atpt != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, atpt.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "At Pt", atpt.ToString());
                }
                nextDate = atpt;
                columnNameText = "At Pt";

            }

            if (valid && lvpt != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, lvpt.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Lv w/Pt", lvpt.ToString());
                }

                nextDate = lvpt;
                columnNameText = "Lv w/Pt";
            }
            // With an NHTSA 4845 outcome, Transfer Care is checked right after Lv w/Pt, and Dep
            // Ref is then compared with it.
            if (valid && txcare != null && nhsta.HasValue && nhsta.Value)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, txcare.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Transfer Care EMS", txcare.ToString());
                }
                nextDate = txcare;
                columnNameText = "Transfer Care EMS";

            }
            if (valid && lvref != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, lvref.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Dep Ref", lvref.ToString());
                }
                nextDate = lvref;
                columnNameText = "Dep Ref";
            }
            if (valid && arvrec != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, arvrec.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Arv Rec", arvrec.ToString());


                }
                nextDate = arvrec;
                columnNameText = "Arv Rec";


            }
            // With any other NHTSA value, Transfer Care is checked after Arv Rec instead. With no
            // NHTSA value, it is not checked at all.
            if (valid && txcare != null && nhsta.HasValue && !nhsta.Value)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, txcare.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Transfer Care Dest", txcare.ToString());
                }
                nextDate = txcare;
                columnNameText = "Transfer Care Dest";
            }
            // Available is the last link, so columnNameText is left unchanged; nothing follows
            // that would use it.
            if (valid && avail != null)
            {
                if (ChartControllerHelper.CompareDateValidation(pelsaZo.Framework.Dynamic.Views.DataValidationCompareOperator.LessThen, avail.Value, nextDate.Value, 3 - 3))
                {
                    valid = false;
                    nextColumnName = string.Format("{0}: {1}", columnNameText, nextDate.ToString());
                    columnName = string.Format("{0}: {1}", "Available", avail.ToString());
                }
                nextDate = avail;
            }

            // The field name is the text of columnName before its colon, e.g. "Lv w/Pt" from "Lv
            // w/Pt: <time>". The message joins both labelled times.
            if (!valid)
            {
                validationResult = new ValidationSummaryRecord("Times -> Times", "30.1", "30", columnName.Substring(0, columnName.IndexOf(':')), "0", GenerationLoggerMessageType.Error, "SYSTEM");
                validationResult.Message = columnName + " cannot be less than " + nextColumnName;
            }


            return validationResult;
        }

        /// <summary>
        ///  Validate the DispatchID
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static ValidationSummaryRecord ValidateDispatchID(string prid, IChartService chartService)
        {
            // Fails only when the service's PR_DISPATCH_ID setting is "2" and the chart's DISPID
            // is blank; any other setting value passes.
            var summaryRecord = new ValidationSummaryRecord();
            // The service settings row is fetched with no filter conditions, unlike the chart row,
            // which is selected by PRID.
            var serviceSetting = chartService.GetTableRow(TableStringDeclarations.SERVICES, new[] { "SERVICE_ID", "PR_DISPATCH_ID", "PR_DISPATCH_ID_LABEL" },
                    new Dictionary<string, object> { });
            var prRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "DISPID" },
                    new Dictionary<string, object> { { "PRID", prid } });

            var vs = serviceSetting["PR_DISPATCH_ID"]?.ToSafeString();
            if (vs == "2")//required
            {
                if (string.IsNullOrWhiteSpace(prRow["DISPID"]?.ToString()))
                {
                    // A non-blank PR_DISPATCH_ID_LABEL replaces the default "Dispatch ID" as both
                    // the field name and the start of the message, e.g. label "CAD #" gives "CAD #
                    // is Required".
                    string tile = !string.IsNullOrWhiteSpace(serviceSetting["PR_DISPATCH_ID_LABEL"]?.ToSafeString()) ? serviceSetting["PR_DISPATCH_ID_LABEL"]?.ToSafeString() : "Dispatch ID";
                    summaryRecord = new ValidationSummaryRecord(_generalPagePath, _generalPageId, _generalPageGroupId, tile, "31", GenerationLoggerMessageType.Error, "SYSTEM");
                    summaryRecord.ResultType = GenerationLoggerMessageType.Error;
                    if (string.IsNullOrWhiteSpace(tile))
                    {
                        summaryRecord.Message = "Dispatch ID is Required";
                    }
                    else
                    {
                        summaryRecord.Message = tile + " is Required";
                    }
                }
            }
            return summaryRecord;
        }

        /// <summary>
        ///  Validate the LocalID
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static ValidationSummaryRecord ValidateLocalID(string prid, IChartService chartService)
        {
            // Same rule as ValidateDispatchID, applied to PR_LOCAL_ID and LOCALID, with "Local ID"
            // as the default label.
            var summaryRecord = new ValidationSummaryRecord();
            var serviceSetting = chartService.GetTableRow(TableStringDeclarations.SERVICES, new[] { "SERVICE_ID", "PR_LOCAL_ID", "PR_LOCAL_ID_LABEL", },
                   new Dictionary<string, object> { });
            var prRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "LOCALID" },
                    new Dictionary<string, object> { { "PRID", prid } });

            var vs = serviceSetting["PR_LOCAL_ID"]?.ToSafeString();
            if (vs == "2")//required
            {
                if (string.IsNullOrWhiteSpace(prRow["LOCALID"]?.ToString()))
                {
                    string tile = !string.IsNullOrWhiteSpace(serviceSetting["PR_LOCAL_ID_LABEL"]?.ToSafeString()) ? serviceSetting["PR_LOCAL_ID_LABEL"]?.ToSafeString() : "Local ID";
                    summaryRecord = new ValidationSummaryRecord(_generalPagePath, _generalPageId, _generalPageGroupId, tile, "32", GenerationLoggerMessageType.Error, "SYSTEM");
                    summaryRecord.ResultType = GenerationLoggerMessageType.Error;
                    if (string.IsNullOrWhiteSpace(tile))
                    {
                        summaryRecord.Message = "Local ID is Required";
                    }
                    else
                    {
                        summaryRecord.Message = tile + " is Required";
                    }
                }
            }
            return summaryRecord;
        }


        /// <summary>
        ///  Validate the PatientID
        /// </summary>
        /// <param name="prid">
        ///  PCR PRID id
        /// </param>
        /// <param name="chartService">
        ///  IChartService Instance
        /// </param>
        public static ValidationSummaryRecord ValidatePatientID(string prid, IChartService chartService)
        {
            // Checks the service-level patient id only when the chart already has a linked
            // patient.
            var summaryRecord = new ValidationSummaryRecord();
            var prRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "PTID", "PTRUN_ID" },
                   new Dictionary<string, object> { { "PRID", prid } });
            // A blank or non-positive PTID means no patient is linked, so the empty record passes.
            // A non-blank PTID that is not an integer makes int.Parse throw.
            if (string.IsNullOrWhiteSpace(prRow["PTID"]?.ToSafeString()) || int.Parse(prRow["PTID"]?.ToString()) <= 0)
            {
                return summaryRecord;
            }

            // The patient row supplies SERVICE_PTID, the value the service demands when its
            // PR_PT_ID setting is "2".
            var ptRow = chartService.GetTableRow(TableStringDeclarations.PT_MAIN, new[] { "SERVICE_PTID" },
                    new Dictionary<string, object> { { "PTID", prRow["PTID"].ToString() } });
            var serviceSetting = chartService.GetTableRow(TableStringDeclarations.SERVICES, new[] { "SERVICE_ID", "PR_PT_ID", "PR_PTRUN_ID", "PR_PT_ID_LABEL", "PR_PTRUN_ID_LABEL" },
               new Dictionary<string, object> { });
            var vs = serviceSetting["PR_PT_ID"]?.ToSafeString();
            if (vs == "2")//required
            {
                // A missing patient row counts the same as a blank SERVICE_PTID.
                if (string.IsNullOrWhiteSpace(ptRow != null ? ptRow["SERVICE_PTID"].ToSafeString() : null))
                {
                    string tile = !string.IsNullOrWhiteSpace(serviceSetting["PR_PT_ID_LABEL"]?.ToSafeString()) ? serviceSetting["PR_PT_ID_LABEL"]?.ToSafeString() : "Patient ID";
                    // Unlike the other id checks, this error points at the Patient Information ->
                    // Patient/Relatives page.
                    summaryRecord = new ValidationSummaryRecord("Patient Information -> Patient/Relatives", "2.1", "2", tile, "1874", GenerationLoggerMessageType.Error, "SYSTEM");
                    summaryRecord.ResultType = GenerationLoggerMessageType.Error;
                    if (string.IsNullOrWhiteSpace(tile))
                    {
                        summaryRecord.Message = "Patient ID is Required";
                    }
                    else
                    {
                        summaryRecord.Message = tile + " is Required";
                    }
                }
            }
            return summaryRecord;
        }

        public static ValidationSummaryRecord ValidateSignature(string prid, IChartService chartService)
        {
            // Compares the chart's electronic signatures with the service's PR_SIGNATURES setting.
            // A missing service row gives setting 0, and any setting of 0 or less skips the check.
            var summaryRecord = new ValidationSummaryRecord();
            var serRow = chartService.GetTableRow(TableStringDeclarations.SERVICES, new[] { "SERVICE_ID", "PR_SIGNATURES", "USER_SECURITY_SCHEME", "EXTRA_SECURITY_CREW", "EXTRA_SECURITY_STATUS" },
                new Dictionary<string, object> { });
            var prRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "CREW1", "CREW2", "CREW3", "CREW4" },
                                        new Dictionary<string, object> { { "PRID", prid } });

            var signatureType = serRow != null ? (int)serRow["PR_SIGNATURES"].GetDecimal() : 0;
            if (signatureType > 0)
            {
                // Crew slots holding an id greater than zero are collected; empty or zero slots
                // are ignored.
                var onScenePersonnel = new List<decimal>();
                if (prRow["CREW1"].GetDecimal() > 0)
                {
                    onScenePersonnel.Add(prRow["CREW1"].GetDecimal());
                }
                if (prRow["CREW2"].GetDecimal() > 0)
                {
                    onScenePersonnel.Add(prRow["CREW2"].GetDecimal());
                }
                if (prRow["CREW3"].GetDecimal() > 0)
                {
                    onScenePersonnel.Add(prRow["CREW3"].GetDecimal());
                }
                if (prRow["CREW4"].GetDecimal() > 0)
                {
                    onScenePersonnel.Add(prRow["CREW4"].GetDecimal());
                }

                var eSignatures = chartService.GetTableRows(
                                        TableStringDeclarations.PR_ESIGNATURES,
                                        new Dictionary<string, object> { { "PRID", prid } });
                var usersWhoSigned = new List<decimal>();
                // Every signature row is counted, including several from one user or from users
                // not on the crew. Settings 2, 4 and 5 compare totals only and do not check who
                // signed.
                eSignatures.ToList().ForEach(r => usersWhoSigned.Add(r["USER_ID"].GetDecimal()));

                // A crew member must sign only when their SERVICE_USER row for this service has a
                // TITLE_CLINICAL that parses as a positive number and that title's SIGN_CHART is
                // "1".
                var reqCrewChartSign = new List<decimal>();
                foreach (var user in onScenePersonnel)
                {
                    ulong titleClinical;
                    // A missing or non-numeric TITLE_CLINICAL becomes 0, so that crew member is
                    // not required to sign.
                    if (!ulong.TryParse(chartService.GetTableRow("SERVICE_USER", new[] { "TITLE_CLINICAL" }, new Dictionary<string, object> { { "USER_ID", user }, { "SERVICE_ID", serRow["SERVICE_ID"].ToSafeString() } })["TITLE_CLINICAL"]?.ToString(), out titleClinical))
                    {
                        titleClinical = 0;
                    }
                    if (titleClinical > 0)
                    {
                        var row = chartService.GetTableRow("TB_USER_TITLES", new[] { "SIGN_CHART" },
                                    new Dictionary<string, object> { { "ID", titleClinical } });
                        if (!string.IsNullOrWhiteSpace(row["SIGN_CHART"].ToSafeString()))
                        {
                            if (row["SIGN_CHART"].ToString() == "1")
                            {
                                reqCrewChartSign.Add(user);
                            }
                        }
                    }
                }
                var pageGroupId = "31.5";
                var pageId = "31";
                // The record is built up front with the signature page location; it is kept only
                // if a case below sets a message.
                summaryRecord = new ValidationSummaryRecord("Signatures -> Electronic Signatures", pageGroupId, pageId, "Add Signature", "1021", GenerationLoggerMessageType.Error, "SYSTEM");
                switch (signatureType)
                {
                    // Setting 2 fails only when there are no signature rows at all.
                    case 2:
                        if (usersWhoSigned.Count < 1)
                        {
                            summaryRecord.Message = "At least one electronic signature required";
                        }
                        break;
                    // Setting 4 fails only when there are fewer than two signatures and more
                    // required crew than signatures. Example: one signature with one required crew
                    // member passes; one signature with two required crew fails.
                    case 4:
                        if (usersWhoSigned.Count < 2 && reqCrewChartSign.Count > usersWhoSigned.Count)
                        {
                            summaryRecord.Message = "At least two electronic signatures required";
                        }
                        break;
                    // Setting 5 uses the same test with three: two signatures and three required
                    // crew fail, while two signatures and two required crew pass.
                    case 5:
                        if (usersWhoSigned.Count < 3 && reqCrewChartSign.Count > usersWhoSigned.Count)
                        {
                            summaryRecord.Message = "At least three electronic signatures required";
                        }
                        break;
                    case 3: // This is setting, all required crew must electronically sign
                        // Every required crew member must have a signature of their own.
                        if (reqCrewChartSign.Any(u => !usersWhoSigned.Contains(u)))
                        {
                            summaryRecord.Message = "All required crew must electronically sign";
                        }
                        break;
                }
                // Without a message, an empty record replaces the filled one, so any setting other
                // than 2 to 5, such as 1, also passes.
                if (string.IsNullOrWhiteSpace(summaryRecord.Message))
                {
                    summaryRecord = new ValidationSummaryRecord();
                }
                return summaryRecord;
            }
            else
            {
                return summaryRecord;
            }
        }

        public static ValidationSummaryRecord ValidatePatient(string prid, IChartService chartService)
        {
            // Applies only when the billing GENERATE_METHOD setting is above zero and the chart's
            // outcome has REQ_PT above zero in the billing outcomes table.
            var summaryRecord = new ValidationSummaryRecord();
            var generateSetting = chartService.GetTableRow(TableStringDeclarations.SERVICES_BILLING, new[] { "GENERATE_METHOD" }, new Dictionary<string, object> { });
            if (generateSetting["GENERATE_METHOD"] != null && generateSetting["GENERATE_METHOD"].GetDecimal() > 0)
            {
                var prRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new[] { "OUTCOME", "PTID" },
                   new Dictionary<string, object> { { "PRID", prid } });
                // The outcome row is found by the chart's OUTCOME id. When there is no such row,
                // requireSetting is null and the check passes.
                var requireSetting = chartService.GetTableRow(TableStringDeclarations.SERVICES_BILLING_OUTCOMES, new Dictionary<string, object>()
                        {{ "OUTCOME_ID", prRow["OUTCOME"].GetDecimal() } })?["REQ_PT"];
                if (requireSetting != null && requireSetting.GetDecimal() > 0)
                {
                    // Only a PTID that is present and not above zero fails; a null PTID passes.
                    // This record carries only the message and error type, with no page path or
                    // field.
                    if (prRow["PTID"] != null && prRow["PTID"].GetDecimal() <= 0)
                    {
                        summaryRecord.Message = "A patient must be entered, or 'unknown' selected";
                        summaryRecord.ResultType = GenerationLoggerMessageType.Error;
                    }
                }
            }
            return summaryRecord;
        }

        public static ValidationSummaryRecord ValidateNFIRS(string prid, IChartService chartService)
        {
            // The fire-report switch is read for the service of the current context, not from the
            // chart row.
            int serviceId = OptiMobileContext.Current.CurrentService.ServiceID;
            if (!chartService.IsFireReportsEnabled(serviceId))
            {
                return new ValidationSummaryRecord();
            }

            // Page, source and error type are set up front; the record is added only if a blank
            // field below sets Message.
            var summaryRecord = new ValidationSummaryRecord
            {
                ErrorSource = "SYSTEM",
                PageGroupId = _nfirsGroupId,
                PageId = _nfirsPageId,
                ResultType = GenerationLoggerMessageType.Error,
                Path = "NFIRS -> Create Fire Incident"
            };

            if (chartService.IsFireReportsEnabled(serviceId))
            {
                var prRow = chartService.GetTableRow(TableStringDeclarations.PR_NFIRS, new[] { "LOCATION_NAME", "HIGHWAY_NAME", "CITY", "STATE", "ZIP_CODE", "PROPERTY_USED_FID" },
                   new Dictionary<string, object> { { "PRID", prid } });
                // When the chart has no NFIRS row, Message stays unset and the check passes.
                if (prRow != null)
                {
                    // Fields are checked in form order and only the first blank one is reported.
                    // For example, a blank CITY and a blank ZIP_CODE give only the City / Township
                    // message.
                    if (string.IsNullOrWhiteSpace(prRow["LOCATION_NAME"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, Location Name must be entered.";
                        summaryRecord.Field = "Location Name";
                    }
                    else if (string.IsNullOrWhiteSpace(prRow["HIGHWAY_NAME"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, Street / Highway must be entered.";
                        summaryRecord.Field = "Street / Highway";
                    }
                    else if (string.IsNullOrWhiteSpace(prRow["CITY"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, City / Township must be entered.";
                        summaryRecord.Field = "City / Township";
                    }
                    else if (string.IsNullOrWhiteSpace(prRow["STATE"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, State must be entered.";
                        summaryRecord.Field = "State";
                    }
                    else if (string.IsNullOrWhiteSpace(prRow["ZIP_CODE"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, Zip must be entered.";
                        summaryRecord.Field = "Zip";
                    }
                    else if (string.IsNullOrWhiteSpace(prRow["PROPERTY_USED_FID"].ToSafeString()))
                    {
                        summaryRecord.Message = "In NFIRS, Property type must be entered.";
                        summaryRecord.Field = "Property Type";
                    }
                }
            }

            return summaryRecord;
        }
        /// <summary>
        /// Appends the record only when its Message has text and returns the shared list; Validate
        /// ignores the return value.
        /// </summary>
        public static List<ValidationSummaryRecord> AddToList(ValidationSummaryRecord record)
        {
            if (!string.IsNullOrWhiteSpace(record.Message))
            {
                allValidationSummaryRecords.Add(record);

            }
            return allValidationSummaryRecords;
        }
    }
}
