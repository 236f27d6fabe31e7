/*
 * Declares the contract for an update workflow: downloading updates, pushing them into place,
 * rolling back, cleaning up folders and reporting progress. The byte and file counters, together
 * with two AutoResetEvent properties, form state that a waiting caller can observe. The two
 * progress methods take a wait time in milliseconds.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace pelsaZo.AutomaticUpdate
{
    public interface IUpdateController
    {
        string BackupDirectory { get; set; }

        int CurrentFileUpdate { get; set; }

        long DownloadBytesReceived { get; set; }

        int DownloadedFileCount { get; set; }

        /// <summary>
        /// An AutoResetEvent wakes one waiting thread each time it is Set and then resets itself,
        /// so each signal releases only a single waiter.
        /// </summary>
        AutoResetEvent DownloadFileSizeChangeEvent { get; set; }

        AutoResetEvent FileUploadedChangeEvent { get; set; }

        double DownloadTotalBytesToRecieved { get; set; }

        string UpdateDirectory { get; set; }

        void DownloadUpdates();

        void DeleteBackupFolder();

        void DeleteDownloadedFolder();

        void Log(string logLevel, string message, Exception ex = null);

        void PushUpdates(int processId);

        void Rollback();

        void Shutdown();
        bool StartMobile();
        void UpScaleConfiguration();

        int GetDownloadProgress(int waitTimeInMilliseconds);

        int GetUpdateProgress(int waitTimeInMilliseconds);

        void ShowMessageBox(Form owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        void Exit();
    }
}
