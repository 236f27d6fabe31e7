using pelsaZo.Common.Logger;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace pelsaZo.Common.Compression
{
    /// <summary>
    /// Used to specify the result of an archive operation.
    /// </summary>
    public enum ArchiveResults
    {
        /// <summary>
        /// Specified when the source file path and name exist.
        /// </summary>
        SourcePathIncorrectOrMissing = 0,
        /// <summary>
        /// Specified when the destination file path and name exist.
        /// </summary>
        DestinationPathIncorrectOrMissing = 1,
        /// <summary>
        /// Specified when a file does not exist in the expected archive.
        /// </summary>
        FileDoesNotExistInArchive = 2,
        /// <summary>
        /// Specified when a file already exists in the expected archive.
        /// </summary>
        FileAleadyExistsInArchive = 3,
        /// <summary>
        /// Specified when the file system contains corrupt data.
        /// ref:DataException
        /// </summary>
        InvalidData = 4,
        /// <summary>
        /// Specified when the archive file path and name exist.
        /// </summary>
        ArchivePathIncorrectOrMissing = 5,
        /// <summary>
        /// Specified when the operation completes without error.
        /// </summary>
        Success = 6,
        /// <summary>
        /// Specified when the operation causes an unsupported IO exception.
        /// ref:NotSupportedException
        /// </summary>
        NotSupported = 7,
        /// <summary>
        /// Specified when reading from a closed archive.
        /// </summary>
        ObjectDisposed = 8,
        /// <summary>
        /// An unknown error has occured cast it as one of the above results.
        /// </summary>
        UnknownError = 9
    }

    /// <summary>
    /// Handles standard archive operations for .zip formatted archives.
    /// </summary>
    /// 
    public class CompressionArchive
    {
        #region private variables
        
        private static readonly ILog _log = log4net.LogManager.GetLogger(typeof(CompressionArchive));

        /// <summary>
        /// Keys are exact full type names, so a derived exception type that is not listed (such as
        /// EndOfStreamException, which derives from IOException) maps to UnknownError rather than
        /// to its base type's result.
        /// </summary>
        private static readonly Dictionary<string, ArchiveResults> _errors = new Dictionary<string, ArchiveResults>(){
            {typeof(FileNotFoundException).FullName, ArchiveResults.SourcePathIncorrectOrMissing},
            {typeof(DirectoryNotFoundException).FullName, ArchiveResults.NotSupported},
            {typeof(PathTooLongException).FullName, ArchiveResults.NotSupported},
            {typeof(IOException).FullName, ArchiveResults.NotSupported},
            {typeof(UnauthorizedAccessException).FullName, ArchiveResults.NotSupported},
            {typeof(InvalidDataException).FullName, ArchiveResults.InvalidData},
            {typeof(NotSupportedException).FullName, ArchiveResults.NotSupported},
            {typeof(ObjectDisposedException).FullName, ArchiveResults.ObjectDisposed}
        };
        #endregion
        #region public methods

        public CompressionArchive()
        {

        }
        /// <summary>
        /// Updates an archive, adding a file to it.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// If filePath or archiveFilePath is null.
        /// </exception>
        /// <param name="sourcePath">The full path and file name of the file to add to the archive.</param>
        /// <param name="archivePath">The full path and file name of the archive.</param>
        /// <returns></returns>
        public ArchiveResults UpdateArchive(string sourcePath, string archivePath)
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }
            if (string.IsNullOrWhiteSpace(archivePath))
            {
                throw new ArgumentNullException("archivePath");
            }

            // The source file itself must exist. The archive only needs an existing parent
            // directory, because a missing archive is created below.
            if (!TryGetFileInformation(sourcePath, false, out FileInfo sourceFile))
            {
                return ArchiveResults.SourcePathIncorrectOrMissing;
            }
            if (!TryGetFileInformation(archivePath, true, out FileInfo archiveFile))
            {
                return ArchiveResults.ArchivePathIncorrectOrMissing;
            }
            
            // Create starts a new archive when none exists, and Open keeps the existing entries.
            // Both modes open the stream read/write, which Update mode requires.
            var fileMode = FileMode.Create;
            if (File.Exists(archivePath))
            {
                fileMode = FileMode.Open;
            }

            try
            {
                using (FileStream fileStream = new FileStream(archivePath, fileMode))
                {
                    using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Update))
                    {
                        // Duplicates are detected by the bare file name at the archive root only.
                        // An entry with the same name inside a folder does not count.
                        if (zipArchive.GetEntry(sourceFile.Name) != null)
                        {
                            return ArchiveResults.FileAleadyExistsInArchive;
                        }
                        // The entry is stored at the archive root under the file name alone, so
                        // the source file's folders are not kept.
                        zipArchive.CreateEntryFromFile(sourceFile.FullName, sourceFile.Name);
                        return ArchiveResults.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures inside the try become results instead of propagating. The argument
                // checks above run before it and still throw.
                ArchiveResults results = GetErrorResult(ex);
                _log.Error($"{nameof(UpdateArchive)} encountered the error {results.ToString()}.", ex);
                return results;
            }
        }

        #region Additions

        /// <summary>
        /// Extracts a file from an archive at the indicated path.
        /// </summary>
        /// <param name="archivePath">The file path and name with extension to the archive.</param>
        /// <param name="extractFileToPath">The file path to extract to from the archive. 
        /// If a directory within the archive is targeted, this will be a directory path,
        /// if a file is targeted, this will be a file path. Additional testing is required to test
        /// potential null reference behavior.</param>
        /// <returns>A list of entries extracted from the archive into the designated directory.</returns>
        public ArchiveResults ExtractToDirectory(string archivePath, string extractFileToPath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(archivePath, FileMode.Open))
                {
                    using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                    {
                        foreach (ZipArchiveEntry entry in zipArchive.Entries)
                        {
                            // Zip entry names use '/', so separators are turned into '\\' for the
                            // trailing-separator check on directory entries below.
                            string newFullName = entry.FullName.Replace("/", "\\");
                            string newPath = Path.Combine(extractFileToPath, entry.FullName);
                            string fileToCreate = string.Empty;
                            // This is used only to resolve extractFileToPath to a full path for
                            // the containment check.
                            FileInfo destinationFile = new FileInfo(extractFileToPath);
                            // An empty Name marks a directory entry, whose full name ends in a
                            // separator.
                            if (entry.Name == "")
                            {
                                var lastFolder = newFullName.LastIndexOf('\\');

                                string input = newFullName;

                                // This strips the trailing separator. Example: "docs/img/" becomes
                                // "docs\\img\\" (length 9, last '\\' at 8), so input becomes
                                // "docs\\img".
                                if (lastFolder == newFullName.Length - 1)
                                {
                                    input = newFullName.Substring(0, lastFolder);
                                }
                                
                                // This throws InvalidDataException, reported as InvalidData, when
                                // the entry would land outside the destination. Entries already
                                // extracted before that entry stay on disk.
                                fileToCreate = GetPathInsideFolder(destinationFile.FullName, input);

                                // An existing folder is first granted Everyone full control so the
                                // recursive delete is not refused, then removed with all its
                                // contents. Any files already extracted under it earlier in this
                                // loop are removed as well.
                                if (Directory.Exists(fileToCreate))
                                {
                                    ChangeFolderPermissions(fileToCreate, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit);

                                    Directory.Delete(fileToCreate, true);
                                }

                                // The new folder grants Everyone Modify rights. Because only
                                // ObjectInherit is set, files in it inherit the rule but
                                // subfolders do not.
                                var directorySecurity = CreateDataSecurity(FileSystemRights.Modify, InheritanceFlags.ObjectInherit, PropagationFlags.None);
                                Directory.CreateDirectory(fileToCreate, directorySecurity);
                            }
                            else
                            {
                                // File entries keep their relative archive path under the
                                // destination.
                                fileToCreate = GetPathInsideFolder(destinationFile.FullName, entry.FullName);
                                // This creates any missing parent folders with the same Everyone
                                // rule. Folders that already exist are left as they are.
                                Directory.CreateDirectory(Path.GetDirectoryName(fileToCreate), CreateDataSecurity(FileSystemRights.Modify, InheritanceFlags.ObjectInherit, PropagationFlags.None));
                                // An existing file at the target is overwritten.
                                entry.ExtractToFile(fileToCreate, true);
                            }
                        }
                    }
                }

                // Success is reached only after every entry is processed. The first exception
                // stops the loop at that entry.
                return ArchiveResults.Success;
            }
            catch (Exception ex)
            {
                ArchiveResults results = GetErrorResult(ex);
                _log.Error($"{nameof(ExtractFromArchive)} encountered the error {results.ToString()}.", ex);
                return results;
            }
        }
        /// <summary>
        /// Sets security with the create commands to escape the folder within the data directory.
        /// Data Directory is specifically set here, to allow a generic createDataSecurity from this and from CreateDataSecurity, so
        /// it can be made robust.
        /// </summary>
        /// <returns></returns>
        public DirectorySecurity CreateDataSecurity(FileSystemRights fileSystemRights, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            // Create a new DirectorySecurity object.
            DirectorySecurity dSecurity = new DirectorySecurity();

            // Add the FileSystemAccessRule to the security settings.
            // Everyone is a world id, which is the 2nd parameter.
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), fileSystemRights,
                inheritanceFlags, propagationFlags, AccessControlType.Allow));
            // The rule applies to the world SID (Everyone), for which no domain SID is needed.
            return dSecurity;
        }
        /// <summary>
        /// Used to ensure folders can be deleted to overwrite with newly compressed retrieved Archives.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DirectorySecurity ChangeFolderPermissions(string filePath, FileSystemRights fileSystemRights, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            // Create a DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(filePath);

            // Get a DirectorySecurity object that represents the 
            // current security settings.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Add the FileSystemAccessRule to the security settings.
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), fileSystemRights,
                                    inheritanceFlags, propagationFlags, AccessControlType.Allow));

            // Set the new access settings.
            dInfo.SetAccessControl(dSecurity);
            // The rule is added to the folder's current access list rather than replacing it.
            // Changing the list needs permission on the folder, and without it SetAccessControl
            // throws.
            return dSecurity;
        }
        #endregion
        /// <summary>
        /// Extracts a file from an archive at the indicated path.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// If fileName, archivePath, or extractFileToPath are null.
        /// </exception>
        /// <param name="fileName">The name of the file to extract from the archive.</param>
        /// <param name="archivePath">The file path and name with extension to the archive.</param>
        /// <param name="extractFileToPath">The file path to extract to from the archive. This path must end in a directory. 
        /// A file name will be applied to the destination file during the extraction operation.</param>
        /// <returns>ArchiveResults.DestinationPathIncorrectOrMissing when the path specified does not exist, fileName is null, or archivePath is null.<br></br>
        /// ArchiveResults.FileDoesNotExistInArchive when the file is not found in the archive.<br></br>
        /// ArchiveResults.Success when the unzip operation completes without error.</returns>
        public ArchiveResults ExtractFromArchive(string fileName, string archivePath, string extractFileToPath)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(archivePath))
            {
                throw new ArgumentNullException("archivePath");
            }
            if (string.IsNullOrWhiteSpace(extractFileToPath))
            {
                throw new ArgumentNullException("extractFileToPath");
            }

            // fileName is both the entry name inside the archive and the output name. Example:
            // "sub/a.txt" is written under the "sub" folder of extractFileToPath.
            string destinationPath = Path.Combine(extractFileToPath, fileName);

            // Only the parent folder of the destination must exist. The destination file itself
            // may be missing.
            if (!TryGetFileInformation(destinationPath, true, out FileInfo destinationFile))
            {
                return ArchiveResults.DestinationPathIncorrectOrMissing;
            }

            FileInfo archiveFile = new FileInfo(archivePath);

            try
            {
                using (FileStream fileStream = new FileStream(archivePath, FileMode.Open))
                {
                    using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                    {
                        // Lookup needs the entry's exact full path inside the archive, with '/'
                        // separators.
                        ZipArchiveEntry entry = zipArchive.GetEntry(fileName);
                        if (entry == null)
                        {
                            return ArchiveResults.FileDoesNotExistInArchive;
                        }
                        // An existing destination file is overwritten.
                        entry.ExtractToFile(destinationPath, true);
                        return ArchiveResults.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                ArchiveResults results = GetErrorResult(ex);
                _log.Error($"{nameof(ExtractFromArchive)} encountered the error {results.ToString()}.", ex);
                return results;
            }
        }
        /// <summary>
        /// Reads an archive's file paths and names.
        /// </summary>
        /// <param name="archivePath">The file path and name with extension to the archive.</param>
        /// <exception cref="ArgumentNullException">
        /// If archivePath is null.
        /// </exception>
        /// <exception cref="DirectoryNotFoundException">
        /// If the archive directory does not exist.
        /// </exception>
        /// <returns>An IEnumerable of ZipArchiveEntry objects.</returns>
        public ReadOnlyCollection<ZipArchiveEntry> ReadArchive(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
            {
                throw new ArgumentNullException("archivePath");
            }
            // A missing archive folder throws here. A missing archive file in an existing folder
            // throws from the FileStream below instead. Unlike the other methods, nothing here is
            // turned into an ArchiveResults value.
            if (!TryGetFileInformation(archivePath, true, out FileInfo archiveFileInfo))
            {
                throw new DirectoryNotFoundException();
            }

            ReadOnlyCollection<ZipArchiveEntry> result = null;
            using (FileStream fileStream = new FileStream(archivePath, FileMode.Open))
            {
                using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    result = zipArchive.Entries;
                }
            }
            if (result == null)
            {
                result = new ReadOnlyCollection<ZipArchiveEntry>(new List<ZipArchiveEntry>());
            }
            return result;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Resolves an archive entry path below the given folder.
        /// </summary>
        /// <param name="folderPath">The folder the entry is extracted into.</param>
        /// <param name="entryPath">The relative path of the entry within the archive.</param>
        /// <exception cref="InvalidDataException">
        /// If the entry path resolves to a location outside of the folder.
        /// </exception>
        /// <returns>The full path of the entry within the folder.</returns>
        private static string GetPathInsideFolder(string folderPath, string entryPath)
        {
            string folder = Path.GetFullPath(folderPath);
            // The trailing separator stops a sibling folder from passing the prefix check.
            // Example: "C:\\out2\\x" does not start with "C:\\out\\".
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }

            // GetFullPath collapses ".." segments, so "..\\x" resolves outside the folder and
            // fails the check. A rooted entryPath replaces the folder in Combine and fails as
            // well.
            string fullPath = Path.GetFullPath(Path.Combine(folder, entryPath));
            // Case is ignored to match paths on a case-insensitive file system.
            if (!fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException($"Entry '{entryPath}' is outside of the extraction folder.");
            }
            return fullPath;
        }
        /// <summary>
        /// Gets file information about the specified file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="ignoreMissingFileName">If true, the method will return true, even if the 
        /// file path points to a directory and not an actual file.</param>
        /// <param name="fileInfo">The file information created from the file path.
        /// If the directory does not exist, or the file does not exist with ignoreMissingFileName
        /// set to false, the operation is unsuccessful.</param>
        /// <returns></returns>
        private static bool TryGetFileInformation(string filePath, bool ignoreMissingFileName, out FileInfo fileInfo)
        {
            fileInfo = new FileInfo(filePath);
            bool success = false;

            // The parent folder must exist in every case. The flag only relaxes whether the file
            // itself must exist.
            if (fileInfo.Directory.Exists)
            {
                if (ignoreMissingFileName)
                {
                    success = true;
                } else if (fileInfo.Exists)
                {
                    success = true;
                }
            }
            return success;
        }
        /// <summary>
        /// Gets an error result from an exception, if the exception
        /// is unhandled it returns one value.
        /// </summary>
        /// <param name="ex">The Exception to get the results of.</param>
        /// <returns>An enum of ArchiveResults.</returns>
        private static ArchiveResults GetErrorResult(Exception ex)
        {
            string name = ex.GetType().FullName;
            // The match is on the exact runtime type only. Base types are never consulted.
            if (_errors.ContainsKey(name))
            {
                return _errors[name];
            }
            return ArchiveResults.UnknownError;
        }
        #endregion
    }
}
