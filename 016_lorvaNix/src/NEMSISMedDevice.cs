/*
 * Reads an import directory from a configuration file when the object is built, and stops
 * construction with a configuration exception if that setting is blank. getCases loads each file
 * in that directory as an XML device record and reads its fields by absolute XPath. It also turns
 * each numeric device-type code into a readable label through the private DeviceType enum. The
 * remaining interface members hand back fresh empty results or do nothing, so callers get non-null
 * objects without any parsing.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Microsoft.VisualBasic.CompilerServices;

namespace lorvaNix
{
    internal class NEMSISMedDevice : Iekg
    {


        #region "Interface Implementation"

        /// <summary>
        /// Set once by the constructor from the configuration file; getCases reads it on every
        /// call, so later edits to the config are not picked up by this instance.
        /// </summary>
        string importFilePath;
        string configFilePath;
        DataSet importOptions;

        public event Iekg.caseDownloadEventHandler caseDownload;

        public event Iekg.caseDownloadCompleteEventHandler caseDownloadComplete;

        public event Iekg.caseDownloadProgressEventHandler caseDownloadProgress;

        public event Iekg.caseProcessingEventHandler caseProcessing;

        public event Iekg.caseProcessingCompleteEventHandler caseProcessingComplete;

        public event Iekg.caseProcessingProgressEventHandler caseProcessingProgress;

        public EKGBinary getBinary(EKGCase c)
        {
            // Always a new, empty binary, whatever case is passed in.
            return new EKGBinary();
        }

        public List<EKGCase> getCases()
        {
            List<EKGCase> Cases = new List<EKGCase>();

            #region "Examine Files"
            // A missing directory makes DirectoryInfo.GetFiles throw, so getCases fails before
            // reading any file.
            DirectoryInfo i = new DirectoryInfo(importFilePath);
            // GetFiles with no arguments lists only the top level of the directory, not
            // subfolders, and takes every file whatever its extension.
            FileInfo[] fileInfo = i.GetFiles();
            // The bound Length - 1 with <= visits every index; an empty directory skips the loop
            // entirely.
            for (int j = 0; j <= fileInfo.Length - 1; j++)
            {
                FileInfo fI = (FileInfo)fileInfo[j];

                var doc = new XmlDocument();
                // Load throws on a file that is not well-formed XML, which ends the whole call
                // rather than skipping that one file.
                doc.Load(fI.FullName);

                string szCaseNumber = fI.FullName;
                // The paths start with '/', so they are evaluated from the document root and the
                // root element must be eMedDevice; if a node is absent, SelectSingleNode gives
                // null and reading InnerText throws.
                string szDateTime = doc.DocumentElement.SelectSingleNode("/eMedDevice/eMedDevice.05").InnerText;
                string phys = doc.DocumentElement.SelectSingleNode("/eMedDevice/eMedDevice.06").InnerText;
                // SelectNodes returns every eMedDevice.07 element, in document order, so one
                // record can list several devices.
                XmlNodeList devices = doc.DocumentElement.SelectNodes("/eMedDevice/eMedDevice.07");

                string sDevice = "";

                foreach (XmlNode xmlnode in devices)
                {
                    // The element text must parse as an integer, or Conversions.ToInteger throws;
                    // each case casts an enum member to int so the parsed code can be matched.
                    switch (Conversions.ToInteger(xmlnode.InnerText))
                    {
                        // Each matched code adds a label followed by ", ", so a separator is left
                        // at the end. For example, codes 1603017 then 1603027 produce "ECG-12 Lead
                        // or Greater, Oximetry - Oxygen, ".
                        case (int)DeviceType.CapnographyNumeric:
                            sDevice = sDevice + "Capnography - Numeric, ";
                            break;
                        case (int)DeviceType.CapnographyWaveform:
                            sDevice = sDevice + "Capnography - Waveform, ";
                            break;
                        case (int)DeviceType.ChemistryMeasurementBloodSerum:
                            sDevice = sDevice + "Chemistry Measurement - Blood or Serum, ";
                            break;
                        case (int)DeviceType.ChemistryMeasurementGluometer:
                            sDevice = sDevice + "Chemistry Measurement - Glucometer, ";
                            break;
                        case (int)DeviceType.ChemistryMeasurementUrine:
                            sDevice = sDevice + "Chemistry Measurement - Urine, ";
                            break;
                        case (int)DeviceType.CPRExternalDevice:
                            sDevice = sDevice + "CPR - External Device, ";
                            break;
                        case (int)DeviceType.DefibrillatorAutomated:
                            sDevice = sDevice + "Defibrillator - Automated, ";
                            break;
                        case (int)DeviceType.DefibrillatorManual:
                            sDevice = sDevice + "Defibrillator - Manual, ";
                            break;
                        case (int)DeviceType.ECG12LeadGreater:
                            sDevice = sDevice + "ECG-12 Lead or Greater, ";
                            break;
                        case (int)DeviceType.ECGLessThan12Lead_CardiacMonitor:
                            sDevice = sDevice + "ECG-Less than 12 Lead (Cardiac Monitor), ";
                            break;
                        case (int)DeviceType.MedicationInfusionPump:
                            sDevice = sDevice + "Medication Infusion Pump, ";
                            break;
                        case (int)DeviceType.Other:
                            sDevice = sDevice + "Other (Not Listed), ";
                            break;
                        case (int)DeviceType.OximetryCarbonMonoxide:
                            sDevice = sDevice + "Oximetry - Carbon Monoxide, ";
                            break;
                        case (int)DeviceType.OximetryOxygen:
                            sDevice = sDevice + "Oximetry - Oxygen, ";
                            break;
                        case (int)DeviceType.PressureMonitorsInvasive:
                            sDevice = sDevice + "Pressure Monitors - Invasive, ";
                            break;
                        case (int)DeviceType.PressureMonitorsNonInvasive:
                            sDevice = sDevice + "Pressure Monitors - Non-Invasive, ";
                            break;
                        case (int)DeviceType.Respirator_BLS:
                            sDevice = sDevice + "Respirator - BLS, ";
                            break;
                        case (int)DeviceType.Ventilator_ALS:
                            sDevice = sDevice + "Ventilator - ALS, ";
                            break;
                        case (int)DeviceType.VentilatorAssistanceBiPAP:
                            sDevice = sDevice + "Ventilator Assistance - BiPAP, ";
                            break;
                        case (int)DeviceType.VentilatorAssistanceCPAP:
                            sDevice = sDevice + "Ventilator Assistance - CPAP, ";
                            break;
                        // A code outside the enum adds nothing, so unknown values are dropped
                        // silently.
                        default:
                            break;    
                    }
                }

                // Names are read from a nested group element; as above, a missing node throws
                // instead of giving an empty string.
                string firstName = doc.DocumentElement.SelectSingleNode("/eMedDevice/eMedDevice.PatientNameGroup/eMedDevice.11").InnerText;
                string lastName = doc.DocumentElement.SelectSingleNode("/eMedDevice/eMedDevice.PatientNameGroup/eMedDevice.12").InnerText;
            }
            #endregion

            return Cases;
        }

        public List<EKGEvent> getEvents(EKGCase c)
        {
            // getEvents, getReports and getReportFiles all return new empty lists, so callers can
            // iterate without a null check.
            return new List<EKGEvent>();
        }

        public List<EKGReport> getReports(EKGCase c)
        {
            return new List<EKGReport>();
        }

        public List<EKGReport> getReportFiles(EKGCase c)
        {
            return new List<EKGReport>();
        }

        public void importComplete(EKGCase c)
        {

        }

        public event Iekg.importFoundEventHandler importFound;

        public void init()
        {

        }


        public event Iekg.needToSelectEventHandler needToSelect;

        public void stopListening()
        {

        }

        public NEMSISMedDevice(string _configFile, DataSet _filterOptions)
        {
            configFilePath = _configFile;
            importOptions = _filterOptions;

            // This must come after configFilePath is set, because getImportPath reads that path;
            // an exception here leaves no usable instance.
            importFilePath = (string)getImportPath(configFilePath);
        }

        /// <summary>
        /// Returns the path typed as object, and the constructor casts it back to string.
        /// </summary>
        private object getImportPath(string configFilePath)
        {
            // Reads the setting by name from the given configuration file; a null, empty or
            // all-whitespace result counts as not configured.
            string importPath = Util.GetAppSetting(configFilePath, "PhilipsImportDirectory", null, false);
            if (string.IsNullOrWhiteSpace(importPath))
            {
                throw new MonitorConfgiurationException("No import path defined. Import path required for NEMSIS Medical Device Imports");
            }

            return importPath;
        }


        /// <summary>
        /// Maps the integer codes found in eMedDevice.07 to names; getCases uses it only through
        /// int casts in its switch, so the numbers must match the record data exactly.
        /// </summary>
        private enum DeviceType
        {
            CapnographyNumeric = 1603001,
            CapnographyWaveform = 1603003,
            ChemistryMeasurementBloodSerum = 1603005,
            ChemistryMeasurementGluometer = 1603007,
            ChemistryMeasurementUrine = 1603009,
            CPRExternalDevice = 1603011,
            DefibrillatorAutomated = 1603013,
            DefibrillatorManual = 1603015,
            ECG12LeadGreater = 1603017,
            ECGLessThan12Lead_CardiacMonitor = 1603019,
            MedicationInfusionPump = 1603021,
            Other = 1603023,
            OximetryCarbonMonoxide = 1603025,
            OximetryOxygen = 1603027,
            PressureMonitorsInvasive = 1603029,
            PressureMonitorsNonInvasive = 1603031,
            Respirator_BLS = 1603033,
            Ventilator_ALS = 1603035,
            VentilatorAssistanceBiPAP = 1603037,
            VentilatorAssistanceCPAP = 1603039
        }


        #endregion
    }
}
