/*
 * Exercises ApplicationData's static file helpers inside a throwaway product folder. The
 * constructor writes the product and sub-product names into ConfigAppDomain, so the helpers
 * resolve relative names under ApplicationData, then the product, then Tool. Dispose clears those
 * keys, plus the override key one test sets, and deletes the folder. Tests in the AppDomain
 * collection are not run in parallel with each other, so these process-wide settings are not
 * changed under a running test.
 */
using System;
using System.IO;
using Tallenex.FENNOTOR.Pelvodor.Utilities.AppDomainUtils;
using Xunit;
using static Tallenex.FENNOTOR.Pelvodor.Utilities.AppDomainUtils.ApplicationData;

namespace Tallenex.Pelvodor.Utilities.Tests
{
    /// <summary>
    /// Public fields and the implicit parameterless constructor are what XML serialization needs to
    /// write and read this type.
    /// </summary>
    public class Settings
    {
        public string Name;
        public int Count;
    }

    /// <summary>
    /// Points the product folder at a unique name under the user's application data folder and
    /// removes it afterwards.
    /// </summary>
    [Collection("AppDomain")]
    public class ApplicationDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder name.
        /// </summary>
        readonly string product = "PelvodorTest" + Guid.NewGuid().ToString("N");
        readonly string root;

        public ApplicationDataTests()
        {
            root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product);
            // Every helper called later in the test resolves its paths through these two values.
            ConfigAppDomain.SetValue("ApplicationData_ProductFENNOTOR", product);
            ConfigAppDomain.SetValue("ApplicationData_SubProductFENNOTOR", "Tool");
        }

        public void Dispose()
        {
            ConfigAppDomain.SetValue("ApplicationData_ProductFENNOTOR", null);
            ConfigAppDomain.SetValue("ApplicationData_SubProductFENNOTOR", null);
            // The override key is cleared as well, so a value set by one test cannot redirect the
            // tests that follow.
            ConfigAppDomain.SetValue("ApplicationData_SubProductFENNOTOR_HACK", null);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void SettingsRoundTripThroughTheProductFolder()
        {
            SerializeXml(new Settings { Name = "a", Count = 3 }, "settings.xml");

            // Only the written file exists in Tool, so the name given maps directly under the
            // sub-product folder.
            Assert.Equal(new[] { Path.Combine(root, "Tool", "settings.xml") }, Directory.GetFiles(Path.Combine(root, "Tool")));
            Settings read = (Settings)DeserializeXml(typeof(Settings), "settings.xml");
            Assert.Equal("a", read.Name);
            Assert.Equal(3, read.Count);
            // A missing file yields null rather than an exception.
            Assert.Null(DeserializeXml(typeof(Settings), "missing.xml"));
        }

        [Fact]
        public void UnreadableFileThrowsUnlessExceptionsAreCaught()
        {
            File.WriteAllText(GetFilePath("bad.xml"), "not xml");

            // Content that is not XML fails with InvalidOperationException. With the third
            // argument true, the same failure yields null instead.
            Assert.Throws<InvalidOperationException>(() => DeserializeXml(typeof(Settings), "bad.xml"));
            Assert.Null(DeserializeXml(typeof(Settings), "bad.xml", true));
        }

        [Fact]
        public void HackKeyOverridesTheSubProduct()
        {
            ConfigAppDomain.SetValue("ApplicationData_SubProductFENNOTOR_HACK", "Other");
            // The override value takes the place of Tool as the sub-folder.
            Assert.Equal(Path.Combine(root, "Other"), GetApplicationDataAndToolFolder());
        }

        [Fact]
        public void ExistingFileIsKeptDeletedOrGivenAFreeIndex()
        {
            // With None, the path is returned even though no file exists yet, and the Sub folder
            // is created along the way.
            string first = GetFileName("Sub\\a.xml", FileExistsAction.None);
            string folder = Path.Combine(root, "Tool", "Sub");
            Assert.True(Directory.Exists(folder));
            File.WriteAllText(first, "");
            // Taking a1.xml forces AddIndex past index 1.
            File.WriteAllText(Path.Combine(folder, "a1.xml"), "");

            Assert.Equal(first, GetFileName("Sub\\a.xml", FileExistsAction.None));
            Assert.True(File.Exists(first));
            // AddIndex counts up from 1 past names already taken: a.xml and a1.xml exist, so the
            // result is a2.xml and the original file is untouched.
            Assert.Equal(Path.Combine(folder, "a2.xml"), GetFileName("Sub\\a.xml", FileExistsAction.AddIndex));
            Assert.True(File.Exists(first));
            // Delete removes the existing file and hands back the same path.
            Assert.Equal(first, GetFileName("Sub\\a.xml", FileExistsAction.Delete));
            Assert.False(File.Exists(first));
        }

        [Fact]
        public void FileNameInAFolderNotYetThere_CanBeWritten()
        {
            string folder = Path.Combine(root, "New");
            // The call creates the missing folder, so the file can be written with no further
            // step.
            string file = GetFileNameInFolder("a.xml", folder, FileExistsAction.None);

            File.WriteAllText(file, "x");
            Assert.Equal("x", File.ReadAllText(Path.Combine(folder, "a.xml")));
        }

        [Fact]
        public void RenamedFileMovesAndAFailedRenameReachesTheCaller()
        {
            File.WriteAllText(GetFilePath("a.xml"), "x");

            RenameFile("a.xml", "b.xml");
            Assert.False(File.Exists(GetFilePath("a.xml")));
            Assert.Equal("x", File.ReadAllText(GetFilePath("b.xml")));
            // The second rename looks for a.xml, which is already gone, and the
            // FileNotFoundException reaches the caller.
            Assert.Throws<FileNotFoundException>(() => RenameFile("a.xml", "c.xml"));
        }
    }
}
