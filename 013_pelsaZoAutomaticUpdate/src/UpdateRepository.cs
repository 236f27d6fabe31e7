using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Handles file system operations on a local file system.
    /// </summary>
    public class UpdateRepository : IUpdateRepository
    {
        /// <summary>
        /// Obtains a folder name that does not currently exist 
        /// adding a [n] to the end of the folder name, 
        /// where n would be incremented starting from 0 
        /// until an unused directory name could be found e.g. backup, backup0, backup1.
        /// </summary>
        /// <param name="rootName"></param>
        /// <returns>
        /// Either the rootName passed in or 
        /// rootName[n], where n is incremented until 
        /// an unused directory name is found.
        /// </returns>
        /// <exception cref="Exception"></exception>
        public static string SelectFolderName(string rootName)
        {
            // Names are relative to the current directory. If "backup" exists the next try is
            // "backup0", then "backup1", and so on; the counter starts at 0 only after the bare
            // name is taken.
            var directoryName = rootName;
            var currentCount = 0;
            try
            {
                while (Directory.Exists(directoryName))
                {
                    directoryName = $"{rootName}{currentCount++}";
                }
            }
            catch (Exception e)
            {
                throw new Exception("Empty directory for " + rootName + " could not be found.", e);
            }

            return directoryName;
        }

        /// <summary>
        /// Calls Directory.Create(); with exception handling.
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static DirectoryInfo CreateDirectory(string directoryName)
        {
            try
            {
                // An existing directory is returned rather than treated as an error.
                return Directory.CreateDirectory(directoryName);
            }
            catch (Exception e)
            {
                throw new Exception("Directory " + directoryName + " could not be created.", e);
            }
        }

        /// <summary>
        /// Copies the files found in the sourceFolder that match fileFilter to the destinationFolder, overwriting existing files.
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="destinationFolder"></param>
        /// <param name="fileFilter"></param>
        public void CopyFilesTo(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder, string fileFilter)
        {
            // A missing source is a no-op. Only top-level files are copied and existing files are
            // overwritten; the destination folder must already exist.
            if (sourceFolder.Exists == false)
            {
                return;
            }

            foreach (var file in sourceFolder.GetFiles(fileFilter))
            {
                var destPath = Path.Combine(destinationFolder.FullName, file.Name);
                file.CopyTo(destPath, true);
            }
        }

        /// <summary>
        /// Deletes the folder and its contents when it exists.
        /// </summary>
        /// <param name="deleteFolder"></param>
        public void DeleteFolder(DirectoryInfo deleteFolder)
        {
            if (deleteFolder.Exists)
            {
                deleteFolder.Delete(true);
            }
            // DirectoryInfo caches its state, so Refresh makes Exists report the deletion on this
            // same instance.
            deleteFolder.Refresh();
        }

        /// <summary>
        /// Deletes the files found in the sourceFolder 
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="fileName"></param>
        public void DeleteFile(DirectoryInfo sourceFolder, string fileName)
        {
            if (sourceFolder.Exists == false)
            {
                return;
            }

            foreach (var file in sourceFolder.GetFiles(fileName))
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Renames the files found in the sourceFolder
        /// and moves the files to destinationFileName.
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="fileName"></param>
        public void RenameFile(DirectoryInfo sourceFolder, string fileName, string destinationFileName)
        {
            if (sourceFolder.Exists == false)
            {
                return;
            }

            foreach (var file in sourceFolder.GetFiles(fileName))
            {
                // Every match is moved to the same destination name. MoveTo throws when that file
                // already exists, so a second match fails.
                file.MoveTo(destinationFileName);
            }
        }

        /// <summary>
        /// Decompresses every zip archive found at the top level of sourceFolder
        /// to destinationFolder, overwriting existing files.
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="destinationFolder"></param>
        /// <returns>The number of archives decompressed.</returns>
        public int DecompressZip(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder)
        {
            int decompressedFile = 0;
            // Only top-level archives are read. Two zips return 2, and an empty folder returns 0.
            foreach (var filePath in Directory.GetFiles(sourceFolder.FullName, "*.zip", SearchOption.TopDirectoryOnly))
            {
                ExtractToDirectory(filePath, destinationFolder.FullName);
                decompressedFile++;
            }
            return decompressedFile;
        }

        /// <summary>
        /// Replaces Compression.ZipFile.ExtractToDirectory; leveraging 
        /// overwriteFiles = true and including a check 
        /// for creation of subfolder paths prior to the extract.
        /// </summary>
        /// <param name="archivePath"></param>
        /// <param name="extractFileToPath"></param>
        /// <returns></returns>
        public void ExtractToDirectory(string archivePath, string extractFileToPath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(archivePath, FileMode.Open))
                using (ZipArchive zip = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        // Zip entry names use '/', which is converted to the Windows separator.
                        var normalizedName = entry.FullName.Replace("/", "\\");
                        // the root folder will always exist, thus files will not contain a subfolder and 
                        // thus we have to handle decompression of 2 scenarios: files do not contain subfolder (root) and file do contain subfolder
                        // Since we dynamically created a new temp folder and that folder has the same attribute as the destination, 
                        // we need to do some manipulation on the destination folder to reflect the paths of the temp files.
                        // e.g. temp0\18.0.0.14346.14375 is sent to newversion\18.0.0.14346.14375\
                        string extractSubDirectory = string.Empty;
                        var destinationFolder = new FileInfo(extractFileToPath);
                        // Folders created below grant Everyone Modify. ObjectInherit passes the
                        // rule to files, not to subfolders.
                        var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        var directorySecurity = new DirectorySecurity();
                        directorySecurity.AddAccessRule(new FileSystemAccessRule(everyoneSid, FileSystemRights.Modify, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                        // An empty Name marks a directory entry; for example, "bin/" becomes "bin"
                        // once the trailing separator is removed.
                        if (entry.Name == "")
                        {
                            var nameLastIndex = normalizedName.LastIndexOf('\\');
                            var normalizedFolderName = normalizedName;

                            // Remove the trailing separator from the folder name
                            if (nameLastIndex == normalizedName.Length - 1)
                            {
                                normalizedFolderName = normalizedName.Substring(0, nameLastIndex);
                            }

                            extractSubDirectory = GetPathInsideFolder(destinationFolder.FullName, normalizedFolderName);

                            //we dynamically create, thus a directory cannot exist already.
                            if (Directory.Exists(extractSubDirectory))
                            {
                                // An existing folder and its contents are removed before it is
                                // recreated with the access rule.
                                Directory.Delete(extractSubDirectory, true);
                            }
                            
                            //recurisvely create the subfolders.
                            Directory.CreateDirectory(extractSubDirectory, directorySecurity);
                        }
                        else
                        {
                            extractSubDirectory = GetPathInsideFolder(destinationFolder.FullName, entry.FullName);
                            // Parent folders are created for file entries too, so archives without
                            // directory entries still extract.
                            Directory.CreateDirectory(Path.GetDirectoryName(extractSubDirectory), directorySecurity);
                            //always override file
                            entry.ExtractToFile(extractSubDirectory, true);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new UpdateRepositoryException("Failed to unzip the archive " + archivePath, e);
            }
        }

        /// <summary>
        /// Combines the folder with the relative entry path and ensures the result lies within the folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="entryPath"></param>
        /// <returns>The full path of the entry below the folder.</returns>
        private static string GetPathInsideFolder(string folder, string entryPath)
        {
            var basePath = Path.GetFullPath(folder);
            // The trailing separator keeps the prefix test exact. With base "C:\app\", the path
            // "C:\app2\x" does not match, while "C:\app\x" does.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryPath));
            // Rejects entries such as "..\x" that resolve outside the folder, and entries that
            // resolve to the folder itself.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= basePath.Length)
            {
                throw new IOException("The archive entry " + entryPath + " is outside of the destination folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Determines if the given process id is running in the OS.
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public bool ProcessExists(int processId)
        {
            // Takes a snapshot of every running process on each call; PushUpdates calls it once a
            // second.
            return Process.GetProcesses().Any(x => x.Id == processId);
        }

        /// <summary>
        /// Starts a process by given the full qualified path.
        /// </summary>
        /// <param name="fileName"></param>
        public void StartProcess(string fileName)
        {
            Process process = new Process
            {
                StartInfo = { FileName = fileName }
            };
            // The file name is resolved against the current directory. A failed or cancelled start
            // surfaces as Win32Exception, which UpdateForm handles by its native error code.
            process.Start();
        }

        /// <summary>
        /// Terminates this process and gives control back to the operating system.
        /// </summary>
        public void Shutdown()
        {           
            // Ends the whole process from any thread with exit code 1, so nothing after a Shutdown
            // call runs.
            Environment.Exit(1);
        }
    }
}
