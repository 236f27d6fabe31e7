/*
 * Runs the RemoveFiles program in a separate application domain whose base folder is a temporary
 * folder seeded with files and folders, then checks what is left. pelsaZo.db, MonitorLog.txt and
 * the RefDocs folder with its contents go. keep.txt, the keep folder and the copied executable
 * stay.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace pelsaZo.RemoveFiles.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void RemovesTheListedFilesAndFoldersBesideTheExecutable()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pz-remove-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "RefDocs", "sub"));
            Directory.CreateDirectory(Path.Combine(folder, "keep"));
            foreach (var file in new[] { "pelsaZo.db", "MonitorLog.txt", "keep.txt", "RefDocs/sub/a.pdf", "keep/print" })
            {
                File.WriteAllText(Path.Combine(folder, file), file);
            }
            var exe = Path.Combine(folder, "pelsaZo.RemoveFiles.exe");
            // The test assembly's Program type locates the RemoveFiles assembly, which is copied
            // in under the executable's name.
            File.Copy(typeof(Program).Assembly.Location, exe);

            // The program cleans its own folder, so it runs in a domain whose base is that folder.
            var domain = AppDomain.CreateDomain("RemoveFiles", null, new AppDomainSetup { ApplicationBase = folder });
            // ExecuteAssembly runs the entry point to completion before returning, so the folder
            // is settled when the checks run.
            domain.ExecuteAssembly(exe);
            AppDomain.Unload(domain);

            Assert.Equal(new[] { "keep.txt", "pelsaZo.RemoveFiles.exe" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
            Assert.Equal(new[] { "keep" }, Directory.GetDirectories(folder).Select(Path.GetFileName));
            // A file named print inside a kept folder is left alone.
            Assert.True(File.Exists(Path.Combine(folder, "keep", "print")));
            Directory.Delete(folder, true);
        }
    }
}
