// Stand-in for the Physio-Control record sync control (COM interop RRSYNCCTRLLib): while enabled it reports each case file that
// appears in a CODE-STAT database folder (%AllUsersProfile%\Physio-Control\Databases\<name>) by its file name, the patient record ID.
using System;
using System.IO;

namespace RRSYNCCTRLLib
{
    public delegate void NewPatientRecordIdEventHandler(string patientRecordId);

    public class RRSyncCtrl
    {
        private FileSystemWatcher _watcher;

        public event NewPatientRecordIdEventHandler NewPatientRecordId;

        public bool Enabled
        {
            get { return _watcher != null; }
            set
            {
                if (value == Enabled) return;
                if (!value)
                {
                    _watcher.Dispose();
                    _watcher = null;
                    return;
                }
                string profile = Environment.GetEnvironmentVariable("AllUsersProfile");
                if (string.IsNullOrWhiteSpace(profile)) profile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string root = Path.Combine(profile, "Physio-Control", "Databases");
                Directory.CreateDirectory(root);
                _watcher = new FileSystemWatcher(root, "*.json") { IncludeSubdirectories = true };
                _watcher.Created += (s, e) => NewPatientRecordId?.Invoke(Path.GetFileNameWithoutExtension(e.Name));
                _watcher.EnableRaisingEvents = true;
            }
        }
    }
}
