using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Provides UI to the user about the downloading and push to the install folder of updates.
    /// </summary>
    public partial class UpdateForm : Form
    {
        /// <summary>
        /// Update interactions.
        /// </summary>
        private readonly IUpdateController _updateController;

        /// <summary>
        /// Time in milliseconds for updateController.GetDownloadProgress(_waitTimeInMilliseconds) to wait before checking for download progress.
        /// </summary>
        private const int _waitTimeInMilliseconds = 30000; //30 seconds max

        /// <summary>
        /// Defines an UpdateForm with an <see cref="IUpdateController"/>
        /// <param name="updateController"></param>
        /// </summary>
        public UpdateForm(IUpdateController updateController)
        {
            // Throws ArgumentException carrying the parameter name as its message.
            _updateController = updateController ?? throw new ArgumentException("updateController");
            
            InitializeComponent();
            // Ensure the form is central on the screen
            CenterToScreen();
        }

        /// <summary>
        /// Initializes a background worker and
        /// attempts to asynchronously download and update other files.
        /// </summary>
        /// <returns></returns>
        public Form Start()
        {
            // Both the progress worker and the download thread run off the UI thread. The form is
            // returned so it can be passed straight to Application.Run.
            backgroundWorker1.RunWorkerAsync();
            new Thread(DownloadUpdates).Start();
            return this;
        }

        private void DownloadUpdates()
        {
            try
            {
                //long running operation
                _updateController.DownloadUpdates();
            }
            catch (UpdateRepositoryException ex)
            {
                // A download that fails to start shows a message, restores the backup and then
                // ends the process.
                _updateController.Log("ERROR", "Download updates has failed.", ex);
                _updateController.ShowMessageBox(this, "Updates could not be retrieved for download",
                    "Downloading update", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                _updateController.Rollback();
                _updateController.Shutdown();
            }
        }

        /// <summary>
        /// Monitors the state of the background worker, and
        /// contiously checks the download status
        /// and updates the progress bar in the UI
        /// until the progress reaches 100.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ProcessUpdateStatus(object sender, DoWorkEventArgs e)
        {
            try
            {
                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Downloading Updates...";
                }));

                // Matches the designer's initial progress bar value.
                int progress = 1;
                do
                {
                    // Each poll waits up to 30 seconds for an event. The loop ends only at 50,
                    // which GetDownloadProgress returns only at 100% downloaded.
                    progress = _updateController.GetDownloadProgress(_waitTimeInMilliseconds);

                    Invoke(new Action(delegate
                    {
                        updateProgressBar.Value = progress;

                    }));

                } while (progress < 50);

                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Installing Updates...";
                }));

                do
                {
                    // Ends only at 100, which GetUpdateProgress returns when extracted archives
                    // divided by downloaded files equals 1.
                    progress = _updateController.GetUpdateProgress(_waitTimeInMilliseconds);

                    Invoke(new Action(delegate
                    {
                        updateProgressBar.Value = progress;

                    }));

                } while (progress < 100);

                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Updating the configuration file...";
                }));
                // Runs after the new files are in place. Its failures are logged inside and are
                // not thrown to this method.
                _updateController.UpScaleConfiguration();

                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Cleaning up...";
                }));

                // The backup is deleted only after install and transform have finished. A Rollback
                // after this point finds nothing to restore.
                _updateController.DeleteBackupFolder();

                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Starting windows application...";
                }));

                if (_updateController.StartMobile())
                {
                    _updateController.ShowMessageBox(this, "Update Completed", "Update Complete",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    _updateController.ShowMessageBox(this, "Update Completed, please restart application", "Update Complete",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                Invoke(new Action(delegate
                {
                    updateLabel.Text = "Upload complete...";
                }));
                Thread.Sleep(1000);
            }
            catch (UpdateRepositoryException updateEx)
            {
                _updateController.Log("INFO", "ProcessUpdateStatus has failed", updateEx);
                _updateController.ShowMessageBox(this, "Update has not completed as expected.\nPlease review the ApplicationUploaderError.log", "Update Complete",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                _updateController.Rollback();
                _updateController.Shutdown();
            }
            catch (Win32Exception win32ex)
            {
                _updateController.Log("ERROR", "ProcessUpdateStatus has failed", win32ex);
                // 1223 is the Win32 cancelled code, raised when starting the executable is
                // declined. Files are already installed, so this path does not roll back.
                if (win32ex.NativeErrorCode == 1223)
                {
                    _updateController.ShowMessageBox(this, "Opening the evteZa Windows application has been cancelled by the user."
                        , "Update Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (ObjectDisposedException objExp)
            {
                _updateController.Log("ERROR", "ProcessUpdateStatus has failed", objExp);
            }
            catch(Exception ex)
            {
                _updateController.Log("ERROR", "ProcessUpdateStatus has failed", ex);
                _updateController.ShowMessageBox(this, "Update has not completed as expected.\nPlease review the ApplicationUploaderError.log", "Update Complete",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                _updateController.Rollback();
                _updateController.Shutdown();
            }
            // Exiting through Application.Exit gives the close reason ApplicationExitCall, so
            // OnFormClosing skips its cleanup and rollback.
            Invoke(new Action(delegate { _updateController.Exit(); }));
        }

        /// <summary>
        /// Monitors the progress of the file download.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            updateProgressBar.Value = e.ProgressPercentage;
            Text = e.ProgressPercentage.ToString();
        }

        /// <summary>
        /// Handles form closing event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // On a Windows shutdown the interruption is only logged; no cleanup or rollback runs.
            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                _updateController.Log("ERROR", "Update Interrupted by forced close");
                return;
            }

            // Do a full cleanup, because we know for sure that this is done by
            // either a manual or programmatic termination of automatic update 
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                // Any close other than Application.Exit, such as the user or another process
                // closing the form, deletes the download and restores the backup.
                _updateController.DeleteDownloadedFolder();
                _updateController.Rollback();
            }
        }
    }
}
