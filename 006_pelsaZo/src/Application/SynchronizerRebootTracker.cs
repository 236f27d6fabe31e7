/*
 * Keeps a request to remove the local database on the next reboot as a marker file. Reading the
 * property checks whether the file exists, and writing it creates or deletes that file.
 */
using pelsaZo.Common.Logger;
using System.IO;

namespace pelsaZo.Application
{
    public class SynchronizerRebootTracker
    {
        /// <summary>
        /// A relative path, resolved against the current working directory, so readers and writers
        /// only agree when they share that directory.
        /// </summary>
        private const string _removeDatabaseOnRebootFileName = "removeDatabaseOnReboot.txt";

        /// <summary>
        /// Whether removal of the local database on reboot is requested, kept as a marker file.
        /// </summary>
        public bool RebootStatus
        {
            get
            {
                return File.Exists(_removeDatabaseOnRebootFileName);
            }

            set
            {
                if (value)
                {
                    LogManager.GetLogger(LogType.Debug).Info("Database removal on reboot requested. Adding file removeDatabaseOnReboot.txt.");
                    // Setting true again leaves an existing file alone, though the log line is
                    // still written.
                    if (!File.Exists(_removeDatabaseOnRebootFileName))
                    {
                        // The getter checks only that the file exists, so its text is never read.
                        File.WriteAllText(_removeDatabaseOnRebootFileName, "Remove Database requested.");
                    }
                }
                else
                {
                    LogManager.GetLogger(LogType.Debug).Info("Database removal on reboot request rescinded. Removing file removeDatabaseOnReboot.txt.");
                    // Rescinding when no file exists does nothing beyond logging.
                    if (File.Exists(_removeDatabaseOnRebootFileName))
                    {
                        File.Delete(_removeDatabaseOnRebootFileName);
                    }
                }
            }
        }
    }
}
