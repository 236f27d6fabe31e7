/*
 * Runs the updater's controller against a throwaway install folder so its real file work can be
 * checked. The constructor makes a fresh folder under the temp path, makes it the process's
 * current directory and seeds it with an App.dll holding "old" and a config file. Tests build a
 * zip beside that folder and drive the controller in order: backup, download, then configuration
 * upscale and backup deletion. Shutdown is routed to a recording repository, so a rollback shows
 * as a signalled event rather than an ended test run. Dispose restores the directory before
 * deleting the folder and the zip.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using WindowsInstaller.CustomActions;
using Xunit;

namespace pelsaZo.AutomaticUpdate.Tests
{
    /// <summary>
    /// The updater works in the current directory, its install folder: each test makes its own.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        const string Config =
            "<configuration><runtime><assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\"><dependentAssembly>" +
            "<assemblyIdentity name=\"WindowsInstaller.CustomActions\" publicKeyToken=\"\" culture=\"neutral\" />" +
            "<bindingRedirect oldVersion=\"0.0.0.0-0.9.0.0\" newVersion=\"0.9.0.0\" />" +
            "</dependentAssembly></assemblyBinding></runtime></configuration>";

        /// <summary>
        /// The current directory is shared by the whole process, so Dispose must put it back before
        /// deleting the folder that is current.
        /// </summary>
        readonly string _previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// The GUID gives every test instance its own folder. The update zip is always this path
        /// plus ".zip", a sibling of the folder.
        /// </summary>
        readonly string _install = Path.Combine(Path.GetTempPath(), "pz-update-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects "LEVEL message" lines from the controller's Log delegate. Tests search it for
        /// messages.
        /// </summary>
        readonly StringBuilder _log = new StringBuilder();

        public UpdateTests()
        {
            Directory.CreateDirectory(_install);
            Directory.SetCurrentDirectory(_install);
            // The "old" content is how the rollback tests tell that App.dll was restored.
            File.WriteAllText("App.dll", "old");
            File.WriteAllText("pelsaZo.exe.config", Config);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_install, true);
            // This runs for tests that never built a zip too; File.Delete on a missing file does
            // not throw.
            File.Delete(_install + ".zip");
        }

        /// <summary>
        /// Both cases must end with Templates/chart.xsl on disk. The second has no folder entry, so
        /// the folder has to be created while extracting the file.
        /// </summary>
        [Theory]
        [InlineData("App.dll", "Templates/", "Templates/chart.xsl")]
        [InlineData("App.dll", "Templates/chart.xsl")] // zip tools often write no folder entries
        public void Update_UnzipsOverTheInstallAndUpscalesTheConfiguration(params string[] entries)
        {
            // Without this library beside the config, UpScaleConfiguration only logs an error, as
            // the later test shows.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WindowsInstaller.CustomActions.dll"), "WindowsInstaller.CustomActions.dll");
            var repository = new ExitRecordingRepository();
            var controller = Create(MakeZip(entries), repository);

            controller.CreateBackup();
            controller.DownloadUpdates();
            // DownloadUpdates returns before the unzip ends. The event signals completion, and the
            // wait is bounded at 10000 ms.
            Assert.True(controller.FileUploadedChangeEvent.WaitOne(10000));
            controller.UpScaleConfiguration();
            controller.DeleteBackupFolder();

            Assert.Equal("new App.dll", File.ReadAllText("App.dll"));
            Assert.Equal("new Templates/chart.xsl", File.ReadAllText("Templates/chart.xsl"));
            Assert.Contains("newVersion=\"1.0.0.0\"", File.ReadAllText("pelsaZo.exe.config"));
            // WaitOne(0) only samples the event, confirming Shutdown was never called on the
            // success path.
            Assert.False(Directory.Exists("backup") || Directory.Exists("temp") || repository.Exited.WaitOne(0));
        }

        [Fact]
        public void Update_WithAnEntryOutsideTheInstall_RollsBackAndShutsDown()
        {
            // The entry "../pz-update-<guid>.txt" resolves to a file directly in the temp path.
            // Its name is unique, so its absence proves nothing was written outside.
            var outside = Path.GetFileName(_install) + ".txt";
            var repository = new ExitRecordingRepository();
            var controller = Create(MakeZip("App.dll", "../" + outside), repository);

            controller.CreateBackup();
            controller.DownloadUpdates();

            Assert.True(repository.Exited.WaitOne(10000));
            // The zip held a new App.dll, so "old" here means the backup was copied back.
            Assert.Equal("old", File.ReadAllText("App.dll"));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), outside)));
            Assert.False(Directory.Exists("backup"));
        }

        [Fact]
        public void Update_WithAFailedDownload_RollsBackAndShutsDownWithoutPushing()
        {
            var repository = new ExitRecordingRepository();
            var controller = Create(new Uri(_install + ".zip"), repository); // no package there

            controller.CreateBackup();
            controller.DownloadUpdates();

            Assert.True(repository.Exited.WaitOne(10000));
            // The absence of this message shows the step after downloading was never reached.
            Assert.DoesNotContain("Pushing updates.", _log.ToString());
            Assert.Equal("old", File.ReadAllText("App.dll"));
            Assert.False(Directory.Exists("backup"));
        }

        [Fact]
        public void UpScaleConfiguration_WithoutTheCustomActionsLibrary_LogsAndGoesOn()
        {
            var controller = Create(new Uri(_install + ".zip"), new ExitRecordingRepository());

            // The call must return normally; a propagated exception would fail the test.
            controller.UpScaleConfiguration();

            Assert.Contains("ERROR UpScaleConfiguration has failed.", _log.ToString());
            Assert.Equal(Config, File.ReadAllText("pelsaZo.exe.config"));
        }

        [Fact]
        public void Main_WithOneArgument_LogsTheUsageAndTouchesNothing()
        {
            // The usage text asks for two arguments. The log path is relative, so it lands in the
            // install folder.
            Program.Main(new[] { "1" });

            Assert.Contains("Usage: [ProcessId] [UpdateZipPath]", File.ReadAllText("logs/AutomaticUpdateErrorLog.log"));
            Assert.False(Directory.Exists("backup") || Directory.Exists("temp"));
        }

        [Fact]
        public void InstallAfter_WithACommentInAppSettings_SetsTheInstallEnvironment()
        {
            // The comment node sits before the add element, so appSettings has a child that is not
            // an element.
            File.WriteAllText("pelsaZo.exe.config", "<configuration><appSettings><!-- set by the installer -->" +
                "<add key=\"InstallEnvironment\" value=\"test\" /></appSettings></configuration>");
            // Mono keeps the installer's slash in the key, so the parameter is given without it.
            var installer = new CustomActionInstaller { Context = new InstallContext("CustomInstall.log", new[] { "InstallEnvironment=prod" }) };

            installer.InstallAfter();

            Assert.Contains("<add key=\"InstallEnvironment\" value=\"prod\" />", File.ReadAllText("pelsaZo.exe.config"));
        }

        /// <summary>
        /// Builds the update zip beside the install folder; each entry holds "new " and its name, a name ending in / is a folder.
        /// </summary>
        Uri MakeZip(params string[] entries)
        {
            // An entry whose name ends in "/" is left empty so it acts as a folder entry.
            using (var zip = ZipFile.Open(_install + ".zip", ZipArchiveMode.Create))
            {
                foreach (var name in entries)
                {
                    var entry = zip.CreateEntry(name);
                    if (!name.EndsWith("/"))
                    {
                        using (var writer = new StreamWriter(entry.Open()))
                        {
                            writer.Write("new " + name);
                        }
                    }
                }
            }
            return new Uri(_install + ".zip");
        }

        /// <summary>
        /// Configured as Program.Main configures it.
        /// </summary>
        UpdateController Create(Uri downloadUri, IUpdateRepository repository)
        {
            // InstalledFolder is relative, so it follows the current directory set in the
            // constructor. The backup and temp folders come from the static UpdateRepository
            // helpers.
            return new UpdateController(new UpdateControllerConfiguration
            {
                UpdateRepository = repository,
                CustomInstallerRepository = new CustomInstallerRespository(Directory.GetCurrentDirectory()),
                DownloadUri = downloadUri,
                BackupFolder = UpdateRepository.CreateDirectory(UpdateRepository.SelectFolderName("backup")),
                InstalledFolder = new DirectoryInfo("./"),
                UpdateFolder = UpdateRepository.CreateDirectory(UpdateRepository.SelectFolderName("temp")),
                Log = (level, message, ex) => _log.AppendLine(level + " " + message)
            });
        }

        /// <summary>
        /// The real repository, except that Shutdown records the exit instead of ending the test run.
        /// </summary>
        class ExitRecordingRepository : IUpdateRepository
        {
            readonly UpdateRepository _files = new UpdateRepository();
            /// <summary>
            /// A ManualResetEvent stays set, so a wait made after the shutdown still sees it.
            /// </summary>
            public readonly ManualResetEvent Exited = new ManualResetEvent(false);

            public void CopyFilesTo(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder, string fileFilter) => _files.CopyFilesTo(sourceFolder, destinationFolder, fileFilter);
            public int DecompressZip(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder) => _files.DecompressZip(sourceFolder, destinationFolder);
            public void DeleteFile(DirectoryInfo sourceFolder, string fileName) => _files.DeleteFile(sourceFolder, fileName);
            public void DeleteFolder(DirectoryInfo deleteFolder) => _files.DeleteFolder(deleteFolder);
            public void RenameFile(DirectoryInfo sourceFolder, string fileName, string destinationFileName) => _files.RenameFile(sourceFolder, fileName, destinationFileName);
            public bool ProcessExists(int processId) => _files.ProcessExists(processId);
            public void StartProcess(string fileName) => _files.StartProcess(fileName);
            /// <summary>
            /// Every other member forwards to the real repository; only this one differs.
            /// </summary>
            public void Shutdown() => Exited.Set();
        }
    }
}
