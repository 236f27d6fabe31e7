/*
 * Runs CompressionArchive against real files in a temporary folder. The constructor creates source
 * and target subfolders and Dispose removes the whole tree. One test builds an archive one file at
 * a time, then reads it, extracts everything and extracts a single entry. The other checks the
 * ArchiveResults codes returned for bad input, and checks that an entry named with ../ is not
 * written outside the target folder.
 */
using pelsaZo.Common.Compression;
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace pelsaZo.Common.Tests
{
    public class CompressionArchiveTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pz-zip-" + Guid.NewGuid().ToString("N"));

        public CompressionArchiveTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "source"));
            Directory.CreateDirectory(Path.Combine(_root, "target"));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ZipsAFolderAndUnzipsIt()
        {
            var archive = new CompressionArchive();
            var zip = Path.Combine(_root, "case.zip");
            File.WriteAllText(Path.Combine(_root, "source", "ekg.xml"), "<ekg/>");
            File.WriteAllText(Path.Combine(_root, "source", "vitals.txt"), "HR 80");

            foreach (var file in Directory.GetFiles(Path.Combine(_root, "source")))
            {
                // The first call creates case.zip and the second adds to it, giving the two
                // entries counted below.
                Assert.Equal(ArchiveResults.Success, archive.UpdateArchive(file, zip));
            }
            Assert.Equal(2, archive.ReadArchive(zip).Count);
            Assert.Equal(ArchiveResults.Success, archive.ExtractToDirectory(zip, Path.Combine(_root, "target")));

            Assert.Equal("<ekg/>", File.ReadAllText(Path.Combine(_root, "target", "ekg.xml")));
            Assert.Equal("HR 80", File.ReadAllText(Path.Combine(_root, "target", "vitals.txt")));
            // ExtractFromArchive takes the entry name, then the archive, then the destination
            // folder.
            Assert.Equal(ArchiveResults.Success, archive.ExtractFromArchive("vitals.txt", zip, _root));
            Assert.Equal("HR 80", File.ReadAllText(Path.Combine(_root, "vitals.txt")));
        }

        [Fact]
        public void RefusesMissingSourcesRepeatsAndEntriesOutsideTheFolder()
        {
            var archive = new CompressionArchive();
            var zip = Path.Combine(_root, "case.zip");
            var file = Path.Combine(_root, "source", "ekg.xml");
            File.WriteAllText(file, "<ekg/>");

            Assert.Equal(ArchiveResults.SourcePathIncorrectOrMissing, archive.UpdateArchive(Path.Combine(_root, "none.xml"), zip));
            Assert.Equal(ArchiveResults.Success, archive.UpdateArchive(file, zip));
            // Adding the same file a second time returns FileAleadyExistsInArchive.
            Assert.Equal(ArchiveResults.FileAleadyExistsInArchive, archive.UpdateArchive(file, zip));
            Assert.Equal(ArchiveResults.FileDoesNotExistInArchive, archive.ExtractFromArchive("none.xml", zip, _root));
            // A blank destination throws ArgumentNullException naming extractFileToPath instead of
            // returning a result code.
            Assert.Equal("extractFileToPath", Assert.Throws<ArgumentNullException>(() => archive.ExtractFromArchive("ekg.xml", zip, " ")).ParamName);

            var evil = Path.Combine(_root, "evil.zip");
            using (var zipArchive = ZipFile.Open(evil, ZipArchiveMode.Create))
            {
                // The entry name climbs one level above whatever folder it is extracted into; from
                // target, that is _root.
                zipArchive.CreateEntryFromFile(file, "../outside.xml");
            }
            // ExtractToDirectory reports InvalidData for such an entry, and nothing lands in
            // _root.
            Assert.Equal(ArchiveResults.InvalidData, archive.ExtractToDirectory(evil, Path.Combine(_root, "target")));
            Assert.False(File.Exists(Path.Combine(_root, "outside.xml")));
        }
    }
}
