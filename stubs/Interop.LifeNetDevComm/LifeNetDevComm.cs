// Stand-in for the Physio-Control LIFENET device communication library (COM interop LifeNetDevComm). No device link is rebuilt:
// Communication only keeps its state. The import queue is the folder %AllUsersProfile%\Physio-Control\DevComm Rcv\Import, where a
// received case file (the case format of CASECONNECTORLib) waits; with AutoImportOn each file that arrives is, one at a time, announced and moved
// into the first CODE-STAT database folder (..\Databases\<name>), or into ..\DevComm Rcv\FailedImport when there is none.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace LifeNetDevComm
{
    public enum eQueueName { Waiting_For_Import }

    public delegate void StatusChangedEventHandler(int handle);

    public delegate void SizeChangedEventHandler(eQueueName queue, int currentSize);

    public class Communication
    {
        private bool _started;

        public event StatusChangedEventHandler StatusChanged;

        public int Count => 0;

        public void Start() { _started = true; }
        public void Stop() { _started = false; }
        public void Abort() { _started = false; }
        public void AppExit() { _started = false; }

        public int GetHandle(int index)
        {
            throw new COMException("No device link " + index);
        }

        public void GetStatus(int handle, out string port, out string info1, out string info2, out int status, out string info3)
        {
            throw new COMException("No device link " + handle);
        }
    }

    public class Queue
    {
        private static readonly object ImportLock = new object();
        private FileSystemWatcher _watcher;
        private readonly string _root;

        public event SizeChangedEventHandler SizeChanged;

        public Queue()
        {
            string profile = Environment.GetEnvironmentVariable("AllUsersProfile");
            if (string.IsNullOrWhiteSpace(profile)) profile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _root = Path.Combine(profile, "Physio-Control");
        }

        private string ImportFolder => Path.Combine(_root, "DevComm Rcv", "Import");

        public bool AutoImportOn
        {
            get { return _watcher != null; }
            set
            {
                if (value == AutoImportOn) return;
                if (!value)
                {
                    _watcher.Dispose();
                    _watcher = null;
                    return;
                }
                Directory.CreateDirectory(ImportFolder);
                _watcher = new FileSystemWatcher(ImportFolder, "*.json");
                _watcher.Created += (s, e) => { lock (ImportLock) Import(e.FullPath); };
                _watcher.EnableRaisingEvents = true;
            }
        }

        public int Size(eQueueName queue)
        {
            return Directory.Exists(ImportFolder) ? Directory.GetFiles(ImportFolder, "*.json").Length : 0;
        }

        private void Import(string file)
        {
            SizeChanged?.Invoke(eQueueName.Waiting_For_Import, Size(eQueueName.Waiting_For_Import));
            string databases = Path.Combine(_root, "Databases");
            string target = Directory.Exists(databases) ? Directory.GetDirectories(databases).OrderBy(d => d).FirstOrDefault() : null;
            if (target == null) target = Directory.CreateDirectory(Path.Combine(_root, "DevComm Rcv", "FailedImport")).FullName;
            try
            {
                File.Move(file, Path.Combine(target, Path.GetFileName(file)));
            }
            catch (FileNotFoundException)
            {
                return; // another Queue object of this machine's queue imported it
            }
            SizeChanged?.Invoke(eQueueName.Waiting_For_Import, Size(eQueueName.Waiting_For_Import));
        }
    }
}
