using System;
using System.IO;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Groups properties used when constructing an UpdateController.
    /// <see cref="UpdateController"/>
    /// </summary>
    public class UpdateControllerConfiguration
    {
        /// <summary>
        /// Provides ability to manage source project files.
        /// </summary>
        public IUpdateRepository UpdateRepository { get; set; }

        /// <summary>
        /// Uri to download the zip file used to update the installation folder file (exe,dll,xml,etc.) with new versions.
        /// Can be either a local path to the zip file or remote url to the zip file
        /// </summary>
        public Uri DownloadUri { get; set; }

        /// <summary>
        /// Id of the process that has to stop before the update is pushed.
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// Provides ability to interact with  CustomActions.
        /// </summary>
        public ICustomInstallerRepository CustomInstallerRepository { get; set; }

        /// <summary>
        /// Folder to hold a backup of the project files that are to be updated.
        /// </summary>
        public DirectoryInfo BackupFolder { get; set; }

        /// <summary>
        /// Folder to be updated with the download package.
        /// </summary>
        public DirectoryInfo InstalledFolder { get; set; }

        /// <summary>
        /// Folder used to download the zip file to.
        /// </summary>
        public DirectoryInfo UpdateFolder { get; set; }

        /// <summary>
        /// UpdateController.Log checks this for null, but DownloadUpdates and the WebClient
        /// callbacks call it directly, so those paths need it set.
        /// </summary>
        public LogMessage Log { get; set; }
    }
}
