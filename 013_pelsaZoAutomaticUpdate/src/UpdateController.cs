using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Takes an UpdateRepository implementation, which can manage project files, 
    /// an WebClient implementation provides the ability to download using the https protocol, 
    /// and an CustomActionRepository provides the ability to run custom actions. This is mainly used to update configuration files.
    /// </summary>
    public class UpdateController : IUpdateController
    {
        WebClient _webClient;
        UpdateControllerConfiguration _configuration;
        public string BackupDirectory { get; set; }
        public int CurrentFileUpdate { get; set; }

        /// <summary>
        /// Tracks the percentage of data being downloaded.
        /// </summary>
        public int DownloadProgressPercent { get; set; }

        /// <summary>
        /// Tracks the current data and compares this to <see cref="DownloadTotalBytesToRecieved"/>.
        /// </summary>
        public long DownloadBytesReceived { get; set; }

        /// <summary>
        /// Tracks the number of files downloaded.
        /// </summary>
        public int DownloadedFileCount { get; set; }

        /// <summary>
        /// Obtains the total bytes to compare to <see cref="DownloadBytesReceived"/>.
        /// </summary>
        public double DownloadTotalBytesToRecieved { get; set; }
        public string UpdateDirectory { get; set; }
        public AutoResetEvent DownloadFileSizeChangeEvent { get; set; }
        public AutoResetEvent FileUploadedChangeEvent { get; set; }

        public UpdateController(UpdateControllerConfiguration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException("configuration");
            DownloadFileSizeChangeEvent = new AutoResetEvent(false);
            FileUploadedChangeEvent = new AutoResetEvent(false);
            // Stored as the folder name with a trailing slash, relative to the current directory.
            // For a folder named temp0 this gives "temp0/", and the first download goes to
            // "temp0//updateFile0.zip". A null folder gives "/".
            UpdateDirectory = $"{_configuration.UpdateFolder?.Name}/";
            BackupDirectory = $"{_configuration.BackupFolder?.Name}/";
        }

        /// <summary>
        /// Defines the implementation for the <see cref="IUpdateRepository"/> 
        /// and will be used to backup files before updating.
        /// </summary>
        public void CreateBackup()
        {
            // Only top-level dlls and pelsaZo.exe are copied. Rollback later copies back every
            // file in the backup folder, so only these files are restored.
            try
            {
                // Copy all dll's from install dir to backup dir
                _configuration.UpdateRepository.CopyFilesTo(_configuration.InstalledFolder, _configuration.BackupFolder, "*.dll");

                // Copy all exe's from install dir to backup dir
                _configuration.UpdateRepository.CopyFilesTo(_configuration.InstalledFolder, _configuration.BackupFolder, "pelsaZo.exe");

            }
            catch (Exception e)
            {
                throw new UpdateRepositoryException("Creating backup has failed.", e);
            }
        }

        /// <summary>
        /// Initializes a new WebClient and performs the download to the udpate folder 
        /// and then begins the process of pushing updates.
        /// 
        /// If the URI is a local path, then updating continues.
        /// If the URI is a remote path, then the webclient downloads the zip file.
        /// </summary>
        public void DownloadUpdates()
        {
            _configuration.Log("INFO", "DownloadUpdates", null);

            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += Client_DownloadProgressChanged;
            _webClient.DownloadFileCompleted += Client_DownloadProgressCompleted;
            try
            {
                // DownloadFileAsync returns at once and the update continues in
                // Client_DownloadProgressCompleted. The post-increment names the first file
                // updateFile0.zip and leaves DownloadedFileCount at 1, which GetUpdateProgress
                // divides by.
                _webClient.DownloadFileAsync(_configuration.DownloadUri, $"{UpdateDirectory}/updateFile{DownloadedFileCount++}.zip");
            }
            catch (UpdateRepositoryException e)
            {
                // Repository failures are rewrapped without a rollback. Any other failure restores
                // the backup and shuts down; with UpdateRepository that ends the process with exit
                // code 1.
                throw new UpdateRepositoryException("Downloading updates has failed.", e);
            }
            catch (Exception e)
            {
                Rollback();
                _configuration.UpdateRepository.Shutdown();
                throw new UpdateRepositoryException("Downloading updates has failed.", e);
            }
            finally
            {
                _webClient.Dispose();
            }
        }

        /// <summary>
        /// Defines the implementation for the <see cref="IUpdateRepository"/>
        /// and will be used to delete the download folder.
        /// </summary>
        public void DeleteDownloadedFolder()
        {
            Log("INFO", "Deleting the download folder.");

            try
            {
                // Cancelling first makes the completion handler take the Cancelled branch, so
                // PushUpdates is not started for a folder that is being deleted.
                _webClient?.CancelAsync();
                _configuration.UpdateRepository.DeleteFolder(_configuration.UpdateFolder);
            }
            catch (Exception e)
            {
                throw new UpdateRepositoryException("Delete download folder has failed.", e);
            }
        }

        public void DeleteBackupFolder()
        {
            try
            {
                Log("INFO", "Deleting the Backup folder.");
                _configuration.UpdateRepository.DeleteFolder(_configuration.BackupFolder);
            }
            catch (Exception e)
            {
                throw new UpdateRepositoryException("Creating backup folder has failed.", e);
            }
        }
        /// <summary>
        /// Decompresses the downloaded zip files to the package installation directory 
        /// and signals that the files have been updated.
        /// </summary>
        public void PushUpdates(int processId)
        {
            Log("INFO", "Pushing updates.");

            try
            {
                // Ids of zero or below skip the wait. Otherwise the loop polls once a second with
                // no time limit, for as long as that process runs.
                if (processId > 0)
                {
                    while (_configuration.UpdateRepository.ProcessExists(processId))
                    {
                        Log("INFO", $"Waiting for process id {processId} to stop.");
                        Thread.Sleep(1000);
                    }
                    Log("INFO", $"Process id {processId} is stopped.");
                }
                else
                {
                    Log("INFO", "Negative processId detected, Ignoring Wait for Process Shutdown.");
                    Log("WARNING", "Automatic Update may encounter errors during copying process when processId is <= 0.");
                }

                Log("INFO", "Decompressing upload to install folder.");
                // Assuming only 1 file will be generated from the upload .zip.
                CurrentFileUpdate = _configuration.UpdateRepository.DecompressZip(
                    _configuration.UpdateFolder,
                    _configuration.InstalledFolder);
                Log("INFO", "Decompressing complete.");

                // The temp folder is removed before signalling, so the form's later stages start
                // only after this cleanup.
                DeleteDownloadedFolder();

                // Wakes GetUpdateProgress at once instead of leaving it to its timeout.
                FileUploadedChangeEvent.Set();
            }
            catch (Exception e)
            {
                throw new UpdateRepositoryException("Pushing updates to the installed folder has failed.", e);
            }
        }

        /// <summary>
        /// Copies all files in the dynamically selected backup folder to the installation folder of the package.
        /// </summary>
        public void Rollback()
        {
            Log("INFO", "Rolling back the last update attempt.");
            // Files in the backup folder overwrite those in the install folder, and then the
            // backup folder is removed. A second Rollback copies nothing because CopyFilesTo
            // returns when the source folder is missing.
            _configuration.UpdateRepository.CopyFilesTo(_configuration.BackupFolder,
                _configuration.InstalledFolder, "*.*");
            _configuration.UpdateRepository.DeleteFolder(_configuration.BackupFolder);
            Log("INFO", "Rollback complete.");
        }

        /// <summary>
        /// Terminates the current application and closes all resources.
        /// </summary>
        public void Shutdown()
        {
            Log("INFO", "Shutting down the application.");
            _configuration.UpdateRepository.Shutdown();
        }


        /// <summary>
        /// Starts the updated windows application.
        /// </summary>
        /// <returns>returns true when pelsaZo.exe is started successfully or returns false when pelsaZo.exe is not found in the current folder</returns>
        public bool StartMobile()
        {
            // Resolved against the current directory, which is the install folder.
            if (System.IO.File.Exists("pelsaZo.exe"))
            {
                Log("INFO", "Attempting to start the pelsaZo.exe.");
                _configuration.UpdateRepository.StartProcess("pelsaZo.exe");
                Log("INFO", "StartProcess for pelsaZo.exe has completed without error.");

                return true;
            }
            Log("ERROR", "The executable has not been found and starting pelsaZo.exe has been skipped.");
            return false;
        }

        /// <summary>
        /// Transforms the configuration to the new version.
        /// </summary>
        public void UpScaleConfiguration()
        {
            if (_configuration.CustomInstallerRepository == null)
            {
                Log("ERROR", "UpScaleConfiguration has not executed, a CustomInstallerRepository is not set.");
            }

            try
            {
                Log("INFO", "Initializing the dynamic library.");
                _configuration.CustomInstallerRepository.Initialize();
                Log("INFO", "Updating the current configuration.");
                _configuration.CustomInstallerRepository.Transform();
            }
            catch (CustomInstallerRepositoryException e)
            {
                Log("ERROR", "UpScaleConfiguration has failed.", e);
            }
            catch (Exception e)
            {
                Log("ERROR", "UpScaleConfiguration has failed.", e);
            }
            finally
            {
                // Close runs even when Initialize or Transform failed. Those failures are only
                // logged, so the caller goes on to cleanup and restart.
                _configuration.CustomInstallerRepository.Close();
            }
        }

        public void Log(string logLevel, string message, Exception ex = null)
        {
            if (_configuration.Log != null)
            {
                _configuration.Log(logLevel, message, ex);
            }
        }

        public int GetDownloadProgress(int waitTimeInMilliseconds)
        {
            // Returns on a progress event or after the timeout. In both cases the latest stored
            // percentage is read, and each Set releases only one wait.
            DownloadFileSizeChangeEvent.WaitOne(waitTimeInMilliseconds); //to avoid race condition where both download and file change completed and new waits remain for new threads

            if (DownloadProgressPercent == 0)
            {
                return 0;
            }
            // Maps the download's 0–100 onto 0–50. For example, 73% gives 36 and 100% gives 50,
            // which is the value that ends the form's download loop.
            return DownloadProgressPercent / 2; //not 100 so to pass thru 50 only
        }

        public int GetUpdateProgress(int waitTimeInMilliseconds)
        {
            // Starts where the download phase ended, so the bar never moves backwards.
            int progress = 50; //last value assigned that was less than 100%
            FileUploadedChangeEvent.WaitOne(waitTimeInMilliseconds); //to avoid race condition where both download and file change completed and new waits remain for new threads

            if (CurrentFileUpdate != 0 && DownloadedFileCount != 0)
            {
                // Integer division: one archive extracted from one download gives 1/1 = 1, and
                // progress jumps to 100.
                if ((CurrentFileUpdate / DownloadedFileCount) != 1)
                {
                    double uploadPercent = (CurrentFileUpdate / DownloadedFileCount) * 50;
                    progress += (int)uploadPercent;
                }
                else
                {
                    progress = 100;
                }
            }
            return progress;
        }

        /// <summary>
        /// Provides UI progress to the user through WinForms.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                DownloadProgressPercent = e.ProgressPercentage;
                DownloadBytesReceived = e.BytesReceived;
                DownloadTotalBytesToRecieved = e.TotalBytesToReceive;

                _configuration.Log("INFO", $"{DownloadBytesReceived} bytes downloaded of {DownloadTotalBytesToRecieved} bytes.", null);
                // Runs on a WebClient callback thread. Set wakes the form's pending
                // GetDownloadProgress poll.
                DownloadFileSizeChangeEvent.Set();
            }
            catch (Exception ex)
            {
                _configuration.Log("ERROR", $"An unexpected error has occured in Client_DownloadProgressChanged.", ex);
            }
        }

        /// <summary>
        /// Indicates that the download has completed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Client_DownloadProgressCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                _configuration.Log("INFO", "Download is complete.", null);

                // Error is checked before Cancelled, so a failed download always rolls back and
                // shuts down without pushing files.
                if (e.Error != null)
                {
                    _configuration.Log("ERROR", "Download has failed, PushingUpdates has been skipped", e.Error);
                    Rollback();
                    Shutdown();
                }
                else if(!e.Cancelled)
                {
                    // Runs on the completion callback, so the wait for the process and the
                    // extraction both happen on that thread.
                    PushUpdates(_configuration.ProcessId);
                }
                else
                {
                    _configuration.Log("WARN", "Cancellation has been detected, PushingUpdates has been skipped", null);
                }
            }
            catch (Exception ex)
            {
                _configuration.Log("ERROR", $"An unexpected error has occurred in Client_DownloadProgressCompleted.", ex);
                // Any exception from PushUpdates lands here, restores the backup and ends the
                // process.
                Rollback();
                Shutdown();
            }
        }

        /// <summary>
        /// Displays the specified System.Windows.Forms.MessageBox 
        /// with the specified owner, text, caption, buttons and icon.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        public void ShowMessageBox(Form owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner.InvokeRequired)
            {
                // Calls from the worker or download threads are marshalled to the form's UI
                // thread. Invoke blocks the caller until the box is closed.
                owner.Invoke(new ShowMessageBox_Delegate(ShowMessageBox), owner, message, caption, buttons, icon);
            }
            else
            {
                MessageBox.Show(owner, message, caption, buttons, icon);
            }
        }

        /// <summary>
        /// Exits the current windows application.
        /// </summary>
        public void Exit()
        {
            Application.Exit();
        }

        /// <summary>
        /// Declares the signature for the showMessageBox function.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        private delegate void ShowMessageBox_Delegate(Form owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
