/*
 * Declares the file-system and process operations an updater works through: copying files that
 * match a filter, unpacking zip archives, deleting files and folders, renaming, checking a process
 * id, and starting a process.
 */
using System.IO;

namespace pelsaZo.AutomaticUpdate
{
    public interface IUpdateRepository
    {
        void CopyFilesTo(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder, string fileFilter);

        int DecompressZip(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder);

        void DeleteFile(DirectoryInfo sourceFolder, string fileName);

        void DeleteFolder(DirectoryInfo deleteFolder);

        void RenameFile(DirectoryInfo sourceFolder, string fileName, string destinationFileName);

        /// <summary>
        /// Takes a numeric process id, the same kind of value the controller's PushUpdates
        /// receives.
        /// </summary>
        bool ProcessExists(int processId);

        void Shutdown();

        /// <summary>
        /// Starts a process
        /// </summary>
        /// <param name="fileName">The name of the file</param>
        void StartProcess(string fileName);
    }
}
