/*
 * Builds and validates a NEMSIS XML export for one chart, and provides the lookups that choose
 * datasets and versions. Validate is the entry point: it may first update the chart's CMS service
 * level, then runs chart validation, then Export. Export picks a version-specific builder, fills
 * it from the database, strips four element kinds, checks the XML against XSD and, only if that
 * passes, against schematron. AddToGenerationLog turns each failing report node into a log warning
 * or error, stores it through the passed INemsisService and swaps in display names and rule
 * overrides. The results come back as a flat list of ValidationSummaryRecord, errors before
 * warnings.
 */
using evteZa;
using evteZa.BillingCmsLevel;
using evteZaDBSQLite;
using lorvaNix;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework.Data.Gateway;
using pelsaZo.RESTService;
using pelsaZo.BillingCmsLevel;
using nemsisbase;
using nemsis3Transfer;
using nemsis3WS;
using NemsisDetermination.Contracts;
using NemsisDetermination.SQLite;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Holds no instance state; the methods work only on their arguments, constants and the shared
    /// DataContext.Current and OptiMobileContext.Current.
    /// </summary>
    public class NemsisExportService : INemsisExportService
    {
        /// <summary>
        /// Validate passes this value boxed as schemaRequest; Export unboxes it and gives it to the
        /// 3.4.0 and 3.5.0 builders only.
        /// </summary>
        private const int _emsDataSetIdentifier = (int)61;
        /// <summary>
        /// GetVersionForDataset compares against this with exact, case-sensitive equality, so only
        /// this upper-case text takes the billing branch.
        /// </summary>
        private const string _billDataSetValue = "BILL";

        /// <summary>
        /// Failures inside the try come back as records rather than exceptions. Builder errors get
        /// source SYSTEM, XSD and schematron results get emsResults.DataSet as their source, and
        /// exceptions become one error with source NEMSIS EXPORT. The unboxing of schemaRequest
        /// happens before the try, so a value that is not a boxed int throws InvalidCastException
        /// to the caller.
        /// </summary>
        public List<ValidationSummaryRecord> Export(int prid, string dataset, string schemaVersion, object schemaRequest, int userID, INemsisService nemsisService)
        {
            EMSInterface NEMSIS3PCR = null;
            var NEMSIS3XMLDoc = default(NEMSISXMLDocument);
            var emsResults = new NEMSISResults(dataset, schemaVersion);
            var ws = new NEMSISService();
            SetAppSetting("schematronFileDirectory", "./SCHEMATRON/");
            SetAppSetting("xsdFileDirectory", "./XSD/");
            int identifier = (int)schemaRequest;

            // Exact match on the three versions that ValidateSupportedSchemaVersion accepts, and
            // only 3.3.4 is built without the identifier. Any other version leaves NEMSIS3PCR
            // null. The first call on it inside the try then throws NullReferenceException, which
            // the catch returns as a single NEMSIS EXPORT error.
            if (schemaVersion == "3.3.4")
            {
                NEMSIS3PCR = new nemsis334ems.Nemsis3(dataset, schemaVersion, userID);
            }
            else if (schemaVersion == "3.4.0")
            {
                NEMSIS3PCR = new nemsis34ems.Nemsis3(dataset, schemaVersion, userID, identifier);
            }
            else if (schemaVersion == "3.5.0")
            {
                NEMSIS3PCR = new nemsis350ems.Nemsis3(dataset, schemaVersion, userID, identifier);
            }

            try
            {
                // EMSDataSetCustom receives the chart id and this database wrapper over the
                // current DataContext and returns the generation log, whose errors decide whether
                // the XML stage runs at all.
                IevteZaDB oDLR = new pelsaZoDB(schemaVersion, new MobileExportGateway(DataContext.Current.Database));
                emsResults.Log = NEMSIS3PCR.EMSDataSetCustom(prid, oDLR);
                // The debug copy is written before the error check, so it is saved even when the
                // builder logged errors. A setting value that is not a boolean makes
                // Convert.ToBoolean throw, and that exception lands in this method's catch.
                TrySaveEmsDataSetFile(NEMSIS3PCR, schemaVersion);

                if (!emsResults.Log.HasErrors)
                {
                    var emsDataSetElementString = NEMSIS3PCR.GetDocumentElementString();
                    // The document is built from the builder's serialized string, so the removals
                    // below change this document and not the builder.
                    NEMSIS3XMLDoc = new NEMSISXMLDocument(dataset, 2, emsDataSetElementString, prid, schemaVersion);
                    RemoveAttachmentNodes(NEMSIS3XMLDoc);
                    // Schematron runs only after XSD passes. AddToGenerationLog reads
                    // emsResults.ReportDocument either way.
                    emsResults.ReportDocument = NEMSIS3XMLDoc.ValidateXSD();

                    if (emsResults.ReportDocument.ValidationPassed)
                    {
                        ws.ValidateSchematron(NEMSIS3XMLDoc, emsResults);
                    }

                    // Failing report nodes go into the same log the builder filled, so the
                    // returned list mixes builder messages with XSD and schematron messages.
                    AddToGenerationLog(emsResults.Log, emsResults.ReportDocument, nemsisService, prid, userID, dataset, schemaVersion);
                    return ConvertToNemsisValidationResultList(emsResults.Log, emsResults.DataSet);
                }
                // Reached only when the builder log has errors. XSD and schematron are skipped and
                // nothing is stored through nemsisService.
                return ConvertToNemsisValidationResultList(emsResults.Log, "SYSTEM");
            }
            catch (Exception e)
            {
                // A fresh logger holds only the exception message, so nothing already in
                // emsResults.Log appears in the returned list.
                var log = new nemsisbase.GenerationLogger();
                log.Errors.Add(e.Message);
                return ConvertToNemsisValidationResultList(log, "NEMSIS EXPORT");
            }
        }

        /// <summary>
        /// Sets a process-wide app setting in memory. Where the settings are read-only (Mono) the
        /// value stays as the config file gives it; the validators default to the same folders.
        /// </summary>
        private static void SetAppSetting(string key, string value)
        {
            try
            {
                ConfigurationManager.AppSettings.Set(key, value);
            }
            catch (Exception e) when (e is NotSupportedException || e is ConfigurationErrorsException)
            {
                LogManager.GetLogger(LogType.FileOnly).Info($"The setting {key} is read-only here: {e.Message}");
            }
        }

        /// <summary>
        /// Writes the builder's XML to lastEmsDataSet.xml, a relative path, only when
        /// SaveLastEMSDataSetForNEMSISGeneration converts to true. A missing setting reads as
        /// false. Each call replaces the previous file.
        /// </summary>
        private void TrySaveEmsDataSetFile(nemsisbase.EMSInterface NEMSIS3PCR, string schemaVersion)
        {
            bool saveLastEmsDataSet = Convert.ToBoolean(ConfigurationManager.AppSettings.Get("SaveLastEMSDataSetForNEMSISGeneration"));
            if (saveLastEmsDataSet)
            {
                var path = @"lastEmsDataSet.xml";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                LogManager.GetLogger(LogType.FileOnly).Info($"Exporting {schemaVersion} dataset to {path}");
                File.WriteAllText(path, NEMSIS3PCR.GetDocumentElementString());
            }
        }

        /// <summary>
        /// Accepts exactly the three version strings that Export has builders for, so a true result
        /// means Export can build that version.
        /// </summary>
        public bool ValidateSupportedSchemaVersion(string schemaVersion)
        {
            if (schemaVersion == "3.3.4" || schemaVersion == "3.4.0" || schemaVersion == "3.5.0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps one message in a one-item list. The error source is the enum value's ToSafeString
        /// text.
        /// </summary>
        public List<ValidationSummaryRecord> CreateValidationSummaryRecord(string message, GenerationLoggerMessageType resultType, ErrorSourceType errorSourceType)
        {
            return new List<ValidationSummaryRecord>()
            {
                new ValidationSummaryRecord()
                {
                    Message = message,
                    ResultType = resultType,
                    ErrorSource = errorSourceType.ToSafeString()
                }
            };
        }

        /// <summary>
        /// Replaces NEMSIS element names in the report text with display names from a per-version
        /// meta table. Example: 3.3.4 gives 334 and keeps tb_nemsis3_meta, while 3.5.0 gives 350
        /// and tb_nemsis350_meta. Each row is a plain substring replace in table order, so later
        /// rows act on text that earlier rows already rewrote. Any failure, including a null
        /// version, is logged and returns null.
        /// </summary>
        public string ReplaceNemsisFieldToEmsChartFields(string schemaValidation, string version)
        {
            try
            {
                var nemsisMetaTblName = "tb_nemsis3_meta";
                var tableVersion = version.Replace(".", "");
                if (!tableVersion.Equals("334")) nemsisMetaTblName = "tb_nemsis" + tableVersion + "_meta";

                var dtschematRules = DataContext.Current.Database.CreateCommand(string.Format(StringDeclarations.GetNemsisDisplayNameUsingSchemaVersion, nemsisMetaTblName)).AsDataTable();

                foreach (DataRow row in dtschematRules.Rows)
                {
                    schemaValidation = schemaValidation.Replace(row["ELEMENTNAME"].ToString(), row["DISP_NAME"].ToString());
                }
                return schemaValidation;
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("ReplaceNemsisFieldToEmsChartFields", e);
                return null;
            }
        }

        /// <summary>
        /// Looks up a replacement for one schematron rule. Single quotes in the rule id are doubled
        /// before it goes into the SQL text. On a match the text becomes NAME =&gt; MESSAGE from
        /// the first row. With no row or a database failure, the original message is returned
        /// unchanged.
        /// </summary>
        public string GetNemsis3SchematronOverride(string ruleID, string originalMesssage)
        {
            var message = originalMesssage;
            try
            {
                DataTable rows = DataContext.Current.Database.CreateCommand("select * from tb_nemsis3_sch_override where rule_id = '" + ruleID?.Replace("'", "''") + "';").AsDataTable();
                if (rows.Rows.Count > 0)
                {
                    message = Convert.ToString(rows.Rows[0]["NAME"]) + " => " + Convert.ToString(rows.Rows[0]["MESSAGE"]);
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetNemsis3SchematronOverride", e);
            }
            return message;
        }

        /// <summary>
        /// Walks the report's LocalSchematron and LocalValidation nodes after display-name
        /// replacement. A null from ReplaceNemsisFieldToEmsChartFields makes LoadXml throw; like
        /// any other failure here, that adds one error to the log instead of propagating. Entries
        /// added before a failure stay in the log.
        /// </summary>
        public void AddToGenerationLog(nemsisbase.GenerationLogger log, nemsis3Transfer.LocalReportDocument reportDocument, pelsaZo.Application.Services.Interfaces.INemsisService nemsisService, decimal prid, decimal userID, string dataset, string nemsisVersion)
        {
            try
            {
                var schtronDoc = new XmlDocument();
                var validationXML = ReplaceNemsisFieldToEmsChartFields(reportDocument.ValidationXML, nemsisVersion);
                schtronDoc.LoadXml(validationXML);
                var root = schtronDoc.DocumentElement;
                System.Xml.XmlNodeList nodeList = GetNodeList(root);
                // GetNodeList returns null when selection fails. The loop then throws, and that
                // failure is also reported through the catch.
                foreach (XmlNode node in nodeList)
                {
                    XmlAttribute attrResult = node.Attributes["TYPE"];
                    if (attrResult != null)
                    {
                        // TYPE is compared case-insensitively. PASS nodes are neither stored nor
                        // logged, and nodes without TYPE are skipped.
                        if (!attrResult.Value.ToUpper().Equals("PASS"))
                        {
                            // Stored before the message is rewritten, so the stored text is the
                            // node's own text and not the override.
                            nemsisService.LogNemsisMessage(node, prid, userID, dataset, nemsisVersion, OptiMobileContext.Current.CurrentService.ServiceID);

                            string ruleID = node.Attributes["RULEID"]?.Value ?? string.Empty;
                            string message = node.InnerText;
                            if (!string.IsNullOrWhiteSpace(ruleID))
                            {
                                // Without a RULEID the node text is used as it stands.
                                message = GetNemsis3SchematronOverride(ruleID, node.InnerText);
                            }

                            // Only WARNING becomes a warning; ERROR or any other non-PASS value is
                            // logged as an error.
                            if (attrResult.Value.ToUpper().Equals("WARNING"))
                            {
                                log.Warn(message);
                            }
                            else
                            {
                                log.Error(message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error: Schematron validation failed: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the CMS level update, then chart validation, then export; chart results come first
        /// in the returned list. The dataset is upper-cased here. prid and userId become int, which
        /// rounds fractions and throws OverflowException outside the int range. Exceptions from
        /// these steps reach the caller.
        /// </summary>
        public List<ValidationSummaryRecord> Validate(decimal prid, decimal userId, string datasetValue, string nemsisVersion, IChartService chartService, pelsaZo.Application.Services.Interfaces.INemsisService nemsisService, IBillingCmsLevelController billingCmsLevelController)
        {
            try
            {
                TrySetBillingCmsServiceLevel(prid, billingCmsLevelController);
                var validationResults = InitialValidation(prid, userId, chartService);
                var exportValidationResults = Export(Convert.ToInt32(prid), datasetValue.ToUpper(), nemsisVersion, _emsDataSetIdentifier, Convert.ToInt32(userId), nemsisService);
                return validationResults.Concat(exportValidationResults).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the level into pr_main only when it is above zero. BillingCmsLevelException is
        /// logged and skipped; any other exception, including one from the update, propagates.
        /// </summary>
        public void TrySetBillingCmsServiceLevel(decimal prid, IBillingCmsLevelController billingCmsLevelController)
        {
            try
            {
                var result = billingCmsLevelController.GetCmsLevel(Convert.ToInt32(prid));
                if (result > 0)
                {
                    DataContext.Current.Database.CreateCommand(String.Format("UPDATE pr_main SET cms_svclevel = {0} where prid = {1}", result, prid)).AsNonQuery();
                }
            }
            catch (BillingCmsLevelException e)
            {
                LogManager.GetLogger(LogType.FileOnly).Info("Skipping setting the CmsServiceLevel.", e);
            }
        }

        /// <summary>
        /// Passes the chart id to ChartValidationService as text.
        /// </summary>
        private List<ValidationSummaryRecord> InitialValidation(decimal prid, decimal userId, IChartService chartService)
        {
            return ChartValidationService.Validate(prid.ToString(), chartService);
        }

        /// <summary>
        /// Deletes every element whose local name is eOther.11, eDevice.05, eLabs.08 or eOther.18,
        /// in any namespace and at any depth. Each loop searches again from the root after every
        /// removal and stops once no match is left.
        /// </summary>
        private void RemoveAttachmentNodes(NEMSISXMLDocument doc)
        {
            while (doc.SelectSingleNode("//*[local-name()='eOther.11']") != null)
            {
                XmlNode node = doc.SelectSingleNode("//*[local-name()='eOther.11']");
                node.ParentNode.RemoveChild(node);
            }

            while (doc.SelectSingleNode("//*[local-name()='eDevice.05']") != null)
            {
                XmlNode node = doc.SelectSingleNode("//*[local-name()='eDevice.05']");
                node.ParentNode.RemoveChild(node);
            }

            while (doc.SelectSingleNode("//*[local-name()='eLabs.08']") != null)
            {
                XmlNode node = doc.SelectSingleNode("//*[local-name()='eLabs.08']");
                node.ParentNode.RemoveChild(node);
            }

            while (doc.SelectSingleNode("//*[local-name()='eOther.18']") != null)
            {
                XmlNode node = doc.SelectSingleNode("//*[local-name()='eOther.18']");
                node.ParentNode.RemoveChild(node);
            }
        }

        /// <summary>
        /// Distinct datasets over all versions. The DataView sort and ToTable(true, ...) give
        /// ascending order without duplicates. A failure is logged and returns null, not an empty
        /// list.
        /// </summary>
        public IEnumerable<string> GetAvailableDatasets()
        {
            try
            {
                var datasetTable = DataContext.Current.Database.CreateCommand($"SELECT DISTINCT DATASET FROM {TableStringDeclarations.TB_NEMSIS3_STATE_ELEMENTS}").AsDataTable();
                datasetTable.DefaultView.Sort = "DATASET Asc";
                var sortedDataTable = datasetTable.DefaultView.ToTable(true, "DATASET");

                var list = new List<string>();
                foreach (DataRow dr in sortedDataTable.Rows)
                {
                    list.Add(dr["DATASET"].ToSafeString());
                }
                return list;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetAvailableDatasets", ex);
                return null;
            }
        }

        /// <summary>
        /// Asks the determination engine for the datasets that apply to this chart, using the
        /// current database connection. Unlike the other overloads there is no catch, so failures
        /// propagate. ToList materializes the collection before returning.
        /// </summary>
        public IEnumerable<string> GetAvailableDatasets(ulong prid)
        {
            IDbConnection dbconnection = DataContext.Current.Database.Connection();
            return ((IDatasetDetermination)DeterminationFactory.CreateDeterminationEngine(new ClientConfiguration()
            {
                Connection = dbconnection
            })).GetNemsisDatasetInfoCollection(prid).ToList();
        }

        /// <summary>
        /// Datasets for one version, with quotes in the version doubled. The NOT LIKE '3.5%' filter
        /// means any 3.5 version gives an empty list. Returns null on failure.
        /// </summary>
        public IEnumerable<string> GetAvailableDatasets(string version)
        {
            try
            {
                var datasetTable = DataContext.Current.Database.CreateCommand($"SELECT DISTINCT DATASET FROM {TableStringDeclarations.TB_NEMSIS3_STATE_ELEMENTS} WHERE VERSION='{version?.Replace("'", "''")}' AND VERSION NOT LIKE '3.5%'").AsDataTable();
                datasetTable.DefaultView.Sort = "DATASET Asc";
                var sortedDataTable = datasetTable.DefaultView.ToTable(true, "DATASET");

                var list = new List<string>();
                foreach (DataRow dr in sortedDataTable.Rows)
                {
                    list.Add(dr["DATASET"].ToSafeString());
                }
                return list;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetAvailableDatasets", ex);
                return null;
            }
        }

        /// <summary>
        /// Every version in the table, 3.5 versions included. The query has no DISTINCT, so
        /// ToTable(true, ...) removes duplicates after sorting.
        /// </summary>
        public IEnumerable<string> GetAvailableVersions()
        {
            try
            {
                var versionTable = DataContext.Current.Query($"{TableStringDeclarations.TB_NEMSIS3_STATE_ELEMENTS}")
                            .Select(new[] { "VERSION" })
                            .AsTable();
                versionTable.DefaultView.Sort = "VERSION Asc";
                var sortedDataTable = versionTable.DefaultView.ToTable(true, "VERSION");

                var list = new List<string>();
                foreach (DataRow dr in sortedDataTable.Rows)
                {
                    list.Add(dr["VERSION"].ToSafeString());
                }
                return list;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetAvailableVersions", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the version text for a dataset. BILL reads the version set for the current
        /// service in services_billing. Other datasets read TB_NEMSIS3_DATASET_CONFIG and add
        /// NEXT_VERSION only once its start date has passed. Example: CURRENT_VERSION 3.4.0 with a
        /// started NEXT_VERSION 3.5.0 gives "3.4.0, 3.5.0". No row, a null billing version or any
        /// failure gives an empty string.
        /// </summary>
        public string GetVersionForDataset(string dataset)
        {
            try
            {
                var escapedDataset = dataset?.Replace("'", "''");
                DataTable rec;
                if (dataset == _billDataSetValue)
                {
                    rec = DataContext.Current.Database.CreateCommand("SELECT v.full_version nemsis_version from services_billing sb, tb_nemsis_version v where sb.service_id =" + OptiMobileContext.Current.CurrentService.ServiceID.ToString() + " and sb.nemsis_version = v.id").AsDataTable();

                } else
                {
                    rec = DataContext.Current.Database.CreateCommand("SELECT CURRENT_VERSION, CASE WHEN NEXT_VERSION_START_DATE IS NOT NULL AND NEXT_VERSION_START_DATE <= CURRENT_TIMESTAMP THEN NEXT_VERSION END AS NEXT_VERSION FROM TB_NEMSIS3_DATASET_CONFIG WHERE DATASET = '" + escapedDataset + "'").AsDataTable();
                }

                if (dataset == _billDataSetValue)
                {
                    rec = DataContext.Current.Database.CreateCommand($@"SELECT v.full_version nemsis_version from services_billing sb, tb_nemsis_version v "
                        + $" where sb.service_id = {OptiMobileContext.Current.CurrentService.ServiceID} and sb.nemsis_version = v.id").AsDataTable();

                    return (rec.Rows.Count > 0) ? ((rec.Rows[0]["NEMSIS_VERSION"] == DBNull.Value) ? string.Empty : rec.Rows[0]["NEMSIS_VERSION"].ToSafeString()) : string.Empty;

                }
                rec = DataContext.Current.Database.CreateCommand("SELECT CURRENT_VERSION, CASE WHEN NEXT_VERSION_START_DATE IS NOT NULL AND NEXT_VERSION_START_DATE <= CURRENT_TIMESTAMP THEN NEXT_VERSION END AS NEXT_VERSION FROM TB_NEMSIS3_DATASET_CONFIG WHERE DATASET = '" + escapedDataset + "'").AsDataTable();
                return (rec.Rows.Count > 0) ? ((rec.Rows[0]["NEXT_VERSION"] != DBNull.Value) ? $"{rec.Rows[0]["CURRENT_VERSION"]}, {rec.Rows[0]["NEXT_VERSION"]}" : rec.Rows[0]["CURRENT_VERSION"].ToSafeString()) : string.Empty;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetAvailableVersions", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Versions for one dataset, again leaving out 3.5 versions, sorted and deduplicated; null
        /// on failure.
        /// </summary>
        public IEnumerable<string> GetAvailableVersions(string dataset)
        {
            try
            {
                var versionTable = DataContext.Current.Database.CreateCommand("SELECT DISTINCT VERSION FROM " + TableStringDeclarations.TB_NEMSIS3_STATE_ELEMENTS + " WHERE DATASET='" + dataset?.Replace("'", "''") + "' AND VERSION NOT LIKE '3.5%'")
                        .AsDataTable();
                versionTable.DefaultView.Sort = "VERSION Asc";
                var sortedDataTable = versionTable.DefaultView.ToTable(true, "VERSION");

                var list = new List<string>();
                foreach (DataRow dr in sortedDataTable.Rows)
                {
                    list.Add(dr["VERSION"].ToSafeString());
                }
                return list;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetAvailableVersions", ex);
                return null;
            }
        }

        /// <summary>
        /// Lists every error before every warning, all with the same source label. An empty logger
        /// gives an empty list.
        /// </summary>
        private List<ValidationSummaryRecord> ConvertToNemsisValidationResultList(nemsisbase.GenerationLogger logger, string errorSourceType)
        {
            var validationSummaryRecords = new List<ValidationSummaryRecord>();
            foreach (var error in logger.Errors)
            {
                validationSummaryRecords.Add(GenerateNemsisValidationResult(error, GenerationLoggerMessageType.Error, errorSourceType));
            }

            foreach (var warning in logger.Warnings)
            {
                validationSummaryRecords.Add(GenerateNemsisValidationResult(warning, GenerationLoggerMessageType.Warning, errorSourceType));
            }

            return validationSummaryRecords;
        }

        public ValidationSummaryRecord GenerateNemsisValidationResult(string message, GenerationLoggerMessageType messageType, string errorSourceType)
        {
            return new ValidationSummaryRecord
            {
                Message = message,
                ResultType = messageType,
                ErrorSource = errorSourceType
            };
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public List<string> GetExportDatasets()
        {
            return new List<string>();
        }

        /// <summary>
        /// Looks only at direct children of root with these two names. A thrown exception is logged
        /// and gives null.
        /// </summary>
        private XmlNodeList GetNodeList(XmlElement root)
        {
            XmlNodeList localSchematronNodeList = null;
            XmlNodeList technicalNodeList = null;
            XmlNodeList nodeList = null;

            try
            {
                // With both kinds present, the union query keeps document order. With one kind
                // present, only that list is returned. With neither, the result is an empty list.
                if (root.SelectNodes("LocalSchematron").Count > 0)
                {
                    localSchematronNodeList = root.SelectNodes("LocalSchematron");
                }

                if (root.SelectNodes("LocalValidation").Count > 0)
                {
                    technicalNodeList = root.SelectNodes("LocalValidation");
                }

                if (technicalNodeList != null && localSchematronNodeList != null)
                {
                    nodeList = root.SelectNodes("LocalSchematron | LocalValidation");
                }
                else if (technicalNodeList != null)
                {
                    nodeList = technicalNodeList;
                }
                else if (localSchematronNodeList != null)
                {
                    nodeList = localSchematronNodeList;
                }
                else
                {
                    nodeList = root.SelectNodes("LocalSchematron | LocalValidation");
                }

                return nodeList;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("GetNodeList", ex);
                return null;
            }
        }
    }
}
