/*
 * Holds the administrator screen's editable settings as bindable properties: each setter stores
 * its value and raises PropertyChanged with the property's name, so a bound view updates. The
 * constructor fills two pick lists once: the fixed ZOLL transmit methods, and the serial ports
 * present on this machine at that moment. The Is* flags that decide which EKG fields show are
 * plain settable properties. This class does not derive them from the import type or the transmit
 * method, so whoever sets ZollTransmitMethod must also set the flags.
 */
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// The settings the administrator screen edits: the server and CAD addresses and ports, the
    /// timings, and the EKG import fields. Which EKG fields show depends on the import type and, for
    /// ZOLL monitors, on the transmit method; the methods are named as the ZOLL import reads them.
    /// </summary>
    public class AdminSetting : Model
    {
        /// <summary>
        /// Addresses, ports, intervals and times are kept as text exactly as typed; nothing here
        /// parses or checks them, so a non-numeric port or interval reaches the caller unchanged.
        /// </summary>
        private string serverAddress;
        private string dataTransferPort;
        private string realTimePort;
        private string updateInterval;
        private string autoLogoffTimeInMinutes;
        private string cadServerAddress;
        private string cadPort;
        private string commServerAddress;
        private string baseSynchronizationUrl;
        private string deviceId;
        private string philipsImportDirectory;
        private string zollBaudRate;
        private string zollDrive;
        private string zollMemoryWindow;
        /// <summary>
        /// Visibility flags for the EKG import fields; they start false, so every one of those
        /// fields is hidden until a flag is set.
        /// </summary>
        private bool isPhilipsImportDirectory;
        private bool isZollTransmitMethod;
        private bool isZollComPort;
        private bool isZollBaudRate;
        private bool isZollDrive;
        private bool isZollMemoryWindow;
        /// <summary>
        /// The chosen items of the two pick lists; null until a choice is made or assigned.
        /// </summary>
        private LookupValue zollTransmitMethod;
        private LookupValue zollComPort;

        public AdminSetting()
        {
            // Each method's value is its position plus one, as text: Serial is "1", USB "2", Flash
            // "5" and Web "7". Inserting or reordering a name shifts every value after it, which
            // changes what a stored method value means.
            ZollTransmitMethods = new ObservableCollection<LookupValue>(new[] { "Serial", "USB", "Bluetooth", "Infrared", "Flash", "WIFI", "Web" }
                .Select((name, index) => new LookupValue { Display = name, Value = (index + 1).ToString() }));
            // The port list is read once, here, so a port that appears after the object is built
            // is not listed. Names are sorted as strings, so COM10 comes before COM2. Display and
            // Value are both the port name.
            ZollComPorts = new ObservableCollection<LookupValue>(SerialPort.GetPortNames().OrderBy(p => p).Select(p => new LookupValue { Display = p, Value = p }));
        }

        /// <summary>
        /// Values 1 Serial and 3 Bluetooth use a COM port and baud rate, 2 USB a drive, 5 Flash a
        /// memory window.
        /// </summary>
        public ObservableCollection<LookupValue> ZollTransmitMethods { get; private set; }

        /// <summary>
        /// The serial ports of this machine.
        /// </summary>
        public ObservableCollection<LookupValue> ZollComPorts { get; private set; }

        /// <summary>
        /// Setters raise the change on every assignment, an equal value too. The string passed must
        /// match the property name exactly, or a binding to it will not refresh.
        /// </summary>
        public string ServerAddress
        {
            get { return serverAddress; }
            set
            {
                serverAddress = value;
                RaisePropertyChanged("ServerAddress");
            }
        }

        public string DataTransferPort
        {
            get { return dataTransferPort; }
            set
            {
                dataTransferPort = value;
                RaisePropertyChanged("DataTransferPort");
            }
        }

        public string RealTimePort
        {
            get { return realTimePort; }
            set
            {
                realTimePort = value;
                RaisePropertyChanged("RealTimePort");
            }
        }

        public string UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                updateInterval = value;
                RaisePropertyChanged("UpdateInterval");
            }
        }

        public string AutoLogoffTimeInMinutes
        {
            get { return autoLogoffTimeInMinutes; }
            set
            {
                autoLogoffTimeInMinutes = value;
                RaisePropertyChanged("AutoLogoffTimeInMinutes");
            }
        }

        public string CADServerAddress
        {
            get { return cadServerAddress; }
            set
            {
                cadServerAddress = value;
                RaisePropertyChanged("CADServerAddress");
            }
        }

        public string CADPort
        {
            get { return cadPort; }
            set
            {
                cadPort = value;
                RaisePropertyChanged("CADPort");
            }
        }

        public string CommServerAddress
        {
            get { return commServerAddress; }
            set
            {
                commServerAddress = value;
                RaisePropertyChanged("CommServerAddress");
            }
        }

        public string BaseSynchronizationUrl
        {
            get { return baseSynchronizationUrl; }
            set
            {
                baseSynchronizationUrl = value;
                RaisePropertyChanged("BaseSynchronizationUrl");
            }
        }

        public string DeviceId
        {
            get { return deviceId; }
            set
            {
                deviceId = value;
                RaisePropertyChanged("DeviceId");
            }
        }

        public string PhilipsImportDirectory
        {
            get { return philipsImportDirectory; }
            set
            {
                philipsImportDirectory = value;
                RaisePropertyChanged("PhilipsImportDirectory");
            }
        }

        public string ZollBaudRate
        {
            get { return zollBaudRate; }
            set
            {
                zollBaudRate = value;
                RaisePropertyChanged("ZollBaudRate");
            }
        }

        public string ZollDrive
        {
            get { return zollDrive; }
            set
            {
                zollDrive = value;
                RaisePropertyChanged("ZollDrive");
            }
        }

        public string ZollMemoryWindow
        {
            get { return zollMemoryWindow; }
            set
            {
                zollMemoryWindow = value;
                RaisePropertyChanged("ZollMemoryWindow");
            }
        }

        /// <summary>
        /// Setting one flag changes none of the others; nothing in this class keeps them consistent
        /// with each other or with the chosen method.
        /// </summary>
        public bool IsPhilipsImportDirectory
        {
            get { return isPhilipsImportDirectory; }
            set
            {
                isPhilipsImportDirectory = value;
                RaisePropertyChanged("IsPhilipsImportDirectory");
            }
        }

        public bool IsZollTransmitMethod
        {
            get { return isZollTransmitMethod; }
            set
            {
                isZollTransmitMethod = value;
                RaisePropertyChanged("IsZollTransmitMethod");
            }
        }

        public bool IsZollComPort
        {
            get { return isZollComPort; }
            set
            {
                isZollComPort = value;
                RaisePropertyChanged("IsZollComPort");
            }
        }

        public bool IsZollBaudRate
        {
            get { return isZollBaudRate; }
            set
            {
                isZollBaudRate = value;
                RaisePropertyChanged("IsZollBaudRate");
            }
        }

        public bool IsZollDrive
        {
            get { return isZollDrive; }
            set
            {
                isZollDrive = value;
                RaisePropertyChanged("IsZollDrive");
            }
        }

        public bool IsZollMemoryWindow
        {
            get { return isZollMemoryWindow; }
            set
            {
                isZollMemoryWindow = value;
                RaisePropertyChanged("IsZollMemoryWindow");
            }
        }

        /// <summary>
        /// Assigning a method does not touch the IsZoll* flags, and does not clear the port, baud
        /// rate, drive or memory window already entered.
        /// </summary>
        public LookupValue ZollTransmitMethod
        {
            get { return zollTransmitMethod; }
            set
            {
                zollTransmitMethod = value;
                RaisePropertyChanged("ZollTransmitMethod");
            }
        }

        /// <summary>
        /// The selected port is held as the LookupValue object itself; an item that is not in
        /// ZollComPorts is still stored and raised like any other.
        /// </summary>
        public LookupValue ZollComPort
        {
            get { return zollComPort; }
            set
            {
                zollComPort = value;
                RaisePropertyChanged("ZollComPort");
            }
        }
    }
}
