// Stand-in for ZOLL.CodeData.Transfer (ZOLL CodeData SDK): serial, Bluetooth, infrared, data-card and Wi-Fi transfers. No device link is
// rebuilt: the device is a folder named by the environment variable ZOLL_DEVICE_DIR whose stand-in case files (see Parser.cs) are its memory.
// The device transfers need the SDK licence, which is refused here (License.cs): building one throws LicenseException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using ZOLL.CodeData.Parser;

namespace ZOLL.CodeData.Transfer
{
    public delegate void ProgressEventHandler(int percent);

    public enum FlashReaderType { Unknown }

    public enum WebServiceType { Aiden }

    /// <summary>Copies the device's memory image (its first case file) to the destination, reporting progress.</summary>
    public abstract class DeviceTransfer
    {
        private volatile bool _cancel;

        public event ProgressEventHandler Progress;

        protected DeviceTransfer()
        {
            License.License.Demand(GetType());
        }

        internal static string[] DeviceFiles()
        {
            string dir = Environment.GetEnvironmentVariable("ZOLL_DEVICE_DIR");
            if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f).ToArray();
        }

        protected abstract string Link { get; }

        public void Read(string destination)
        {
            _cancel = false;
            string source = DeviceFiles().FirstOrDefault();
            if (source == null) throw new IOException("No device answered on " + Link);
            byte[] data = File.ReadAllBytes(source);
            using (var output = File.Create(destination))
            {
                int chunk = Math.Max(1, data.Length / 10);
                for (int done = 0; done < data.Length; done += chunk)
                {
                    if (_cancel) throw new OperationCanceledException("Transfer cancelled");
                    Progress?.Invoke(done * 100 / data.Length);
                    output.Write(data, done, Math.Min(chunk, data.Length - done));
                }
            }
            Progress?.Invoke(100);
        }

        public void CancelRead()
        {
            _cancel = true;
        }
    }

    public class SerialTransfer : DeviceTransfer
    {
        public int Baud { get; set; }
        public int Port { get; set; }
        protected override string Link => "COM" + Port;
    }

    public class BluetoothTransfer : SerialTransfer
    {
    }

    public class IrdaTransferAed : DeviceTransfer
    {
        protected override string Link => "IrDA";
    }

    public class FlashTransfer : DeviceTransfer
    {
        public int MemoryWindow { get; set; }
        public FlashReaderType ReaderType { get; set; }
        protected override string Link => "the data card reader";
    }

    public class WebServiceCatalogItem
    {
        public Guid ID { get; set; }
    }

    public class WebServiceCatalogCaseItem : WebServiceCatalogItem
    {
        public DateTime? CaseStart { get; set; }
    }

    public interface IWebServiceClient
    {
        string BaseURL { get; set; }
        List<WebServiceCatalogItem> GetAvailableItems();
        void Read(string fileName, Guid id, bool overwrite);
    }

    public static class WebServiceClient
    {
        public static IWebServiceClient Create(WebServiceType type)
        {
            return new DeviceFolderClient();
        }

        /// <summary>Lists the cases of the device folder, each under an ID made from its identifier, and reads one as a one-case file.</summary>
        private class DeviceFolderClient : IWebServiceClient
        {
            public string BaseURL { get; set; }

            private IEnumerable<Tuple<Guid, JObject>> Cases()
            {
                if (string.IsNullOrWhiteSpace(BaseURL)) throw new InvalidOperationException("BaseURL is not set");
                string[] files = DeviceTransfer.DeviceFiles();
                if (files.Length == 0) throw new IOException("No monitor answered at " + BaseURL);
                foreach (string f in files)
                {
                    foreach (JObject c in CaseFile.ReadCases(f))
                    {
                        using (var md5 = MD5.Create())
                        {
                            yield return Tuple.Create(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes((string)c["Identifier"] ?? ""))), c);
                        }
                    }
                }
            }

            public List<WebServiceCatalogItem> GetAvailableItems()
            {
                return Cases().Select(c => (WebServiceCatalogItem)new WebServiceCatalogCaseItem { ID = c.Item1, CaseStart = CaseFile.Config(c.Item2).Start }).ToList();
            }

            public void Read(string fileName, Guid id, bool overwrite)
            {
                JObject c = Cases().First(x => x.Item1 == id).Item2;
                if (File.Exists(fileName) && !overwrite) throw new IOException(fileName + " exists");
                File.WriteAllText(fileName, new JObject(new JProperty("ZOLL", new JObject(new JProperty("Cases", new JArray(c))))).ToString());
            }
        }
    }
}
