using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Entry point for the Automatic Updater application.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Relative path, so the log folder is created under the current directory, which is also
        /// the folder being updated.
        /// </summary>
        static string _logPath = "logs";
        static string _logName = "AutomaticUpdateErrorLog.log";
        static object _logLock = new object();

        /// <summary>
        /// Entry point
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            Log("INFO", "Starting the Automatic Uploader.");

            // Validate the parameters
            if (args.Length != 2
                || string.IsNullOrEmpty(args[0])
                || string.IsNullOrEmpty(args[1]))
            {
                Log("ERROR", "The correct number of the arguments has not been provided.");
                Log("INFO", "Usage: [ProcessId] [UpdateZipPath]");
                Log("WARN", "Then application is shutting down");
                return;
            }

            // Both arguments are logged before parsing, so a bad process id or URI still appears
            // in the log.
            Log("INFO", "Provided PROCESS ID: " + args[0]);
            Log("INFO", "Provided DOWNLOAD URI: " + args[1]);

            // Extract the provided master process id used to determine when the evteZa.exe process has completed and can then be updated.
            if (!int.TryParse(args[0], out var processId))
            {
                Log("ERROR", "The process id could not be converted to an integer: " + args[0]);
                Log("WARN", "Then application is shutting down");

                return;
            }

            // Extract the provided uri from which to download the update.
            var downloadUri = args[1];

            // Installation folder which will be updated for the evteZa.exe and the evteZaService.exe. 
            // FORMAT: [C:\\Program Files\\evteZa_Windows\\]
            var installedFolder = new DirectoryInfo("./");

            // The install folder is the current directory, the same folder
            // CustomInstallerRespository uses to find the installer dll.
            Log("INFO", "Installation folder to update: " + installedFolder.FullName);

            // Temp folder for the download will be created when the service is updating.
            // e.g. C:\\Program Files\\evteZa_Windows\\tempN
            var updateFolder = UpdateRepository.CreateDirectory(UpdateRepository.SelectFolderName("temp"));
            // Assigning Attributes replaces every flag, so Directory is set again next to Hidden.
            updateFolder.Attributes = FileAttributes.Hidden | FileAttributes.Directory;

            Log("INFO", "Upload folder to copy the download to: " + updateFolder.FullName);

            // Backup folder will be created when the service is updating.
            // e.g. C:\\Program Files\\evteZa_Windows\\backupN
            var backupFolder = UpdateRepository.CreateDirectory(UpdateRepository.SelectFolderName("backup"));
            backupFolder.Attributes = FileAttributes.Hidden | FileAttributes.Directory;

            Log("INFO", "Backup folder to copy original files to: " + backupFolder.FullName);


            // A malformed second argument makes the Uri constructor throw here, after the temp and
            // backup folders already exist.
            _updateController = new UpdateController(new UpdateControllerConfiguration()
            {
                UpdateRepository = new UpdateRepository(), // Handles System IO .
                CustomInstallerRepository = new CustomInstallerRespository(Directory.GetCurrentDirectory()), // Handles Custom Installer Library dll Dynamic Loading.
                ProcessId = processId,
                DownloadUri = new Uri(downloadUri),
                BackupFolder = backupFolder,
                InstalledFolder = installedFolder,
                UpdateFolder = updateFolder,
                Log = Log
            });

            // Backup files before updating
            _updateController.CreateBackup();

            // Run the asychronous interactions with the windows form
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Log("INFO", "Starting the UpdateForm");

            // Start launches the worker and the download thread before the message loop runs; Run
            // blocks until Application.Exit is called.
            Application.Run(new UpdateForm(_updateController).Start());
            Log("INFO", "Shutting down.");
        }

        static UpdateController _updateController;


        /// <summary>
        /// The lock serialises writes from the UI thread, the background worker, the download
        /// thread and WebClient callbacks. Each call reopens the file, so every line is on disk
        /// before it returns. Any failure is swallowed so logging never stops an update.
        /// </summary>
        static void Log(string level, string message, Exception ex = null)
        {
            lock (_logLock)
            {
                StreamWriter log;

                try
                {
                    if (!Directory.Exists(_logPath))
                    {
                        Directory.CreateDirectory(_logPath);
                    }
                    using (log = File.AppendText(Path.Combine(_logPath, _logName)))
                    {
                        // Produces lines such as "<local time> AutomaticUpdate.exe <version> INFO:
                        // Shutting down.", with the time formatted by the current culture.
                        log.WriteLine(string.Format("{0} AutomaticUpdate.exe {1} {2}: {3}", DateTime.Now, Application.ProductVersion, level, message));
                        if (ex != null)
                        {
                            log.WriteLine(string.Format("{0} AutomaticUpdate.exe {1} {2}: {3} {4}", DateTime.Now, Application.ProductVersion, level, ex.Message, ex.StackTrace?.ToString()));
                            if (ex.InnerException != null)
                            {
                                log.WriteLine(string.Format("{0} AutomaticUpdate.exe {1} {2}: {3} {4}", DateTime.Now, Application.ProductVersion, level, ex.InnerException.Message, ex.InnerException.StackTrace?.ToString()));
                            }
                        }
                    }

                }
                catch
                {
                    // Eat exceptions
                }
            }
        }
    }
}
