/*
 * Runs two folder-wide family commands against files under a lib folder: one re-saves families
 * with version and date parameters, and the other upgrades them. Each test writes a family and
 * backups, answers the folder dialog with lib and the message boxes by their text, then checks
 * which files remain and which messages were shown.
 */
using System.IO;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Xunit;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>Families of a folder re-saved with their version and date parameters, backups deleted on request.</summary>
    public class UpdateFamilyTests : Host
    {
        public UpdateFamilyTests() : base("Model.rvt") { }

        [Fact]
        public void TheFolderIsResavedTheBackupsDeletedAndTheFailuresLogged()
        {
            // The backup sits in a sub-folder and is still found: the count expected below is 1 of
            // 1.
            string chair = Write("lib/Chair.rfa", "family"), backup = Write("lib/sub/Chair.0001.rfa", "backup");
            string message = "";
            Result result;
            using (Windows windows = new Windows(f =>
            {
                // A window with no message text is treated as the folder dialog and given the lib
                // folder.
                string text = MessageText(f);
                if (text == null)
                    return ChooseFolder(f, Path.Combine(Root, "lib"));
                // The log question is checked first and answered No; the backup questions get Yes,
                // and any other message gets OK.
                Click(f, text.Contains("see the log file") ? "No" : text.Contains("make a backup copy") || text.Contains("delete the backup files") ? "Yes" : "OK");
                return true;
            }))
            {
                result = ExternalCommandUpdateFamilyWithParameter.AGAExecute(CommandData, ref message, null);
                Seen = windows.Seen;
            }

            Assert.Equal(Result.Succeeded, result);
            // The family remains while its backup is gone.
            Assert.True(File.Exists(chair));
            Assert.False(File.Exists(backup));
            Assert.Contains(Seen, s => s.Contains("1 of 1 backup files were deleted."));
            // The host's family files opened here have no types: nothing is stamped, and the log says so.
            Assert.Contains("Family does not have any type", File.ReadAllText(UpdateFamilyManager.logFile));
        }
    }

    /// <summary>Families of a folder upgraded (re-saved by this release), backups deleted on request.</summary>
    public class UpgradeFamilyTests : Host
    {
        public UpgradeFamilyTests() : base("Model.rvt") { }

        [Fact]
        public void TheFolderIsUpgradedAndItsBackupsDeleted()
        {
            // Chair.0002.rfa is removed while Chair.v2.rfa is kept, so only the numbered name is
            // taken as a backup.
            string chair = Write("lib/Chair.rfa", "family"), backup = Write("lib/Chair.0002.rfa", "backup"), kept = Write("lib/Chair.v2.rfa", "family");
            string message = "";
            using (Windows windows = new Windows(f =>
            {
                string text = MessageText(f);
                if (text == null)
                    return ChooseFolder(f, Path.Combine(Root, "lib"));
                // Unlike the update test, there is no log question here; the backup questions get
                // Yes and anything else OK.
                Click(f, text.Contains("make a backup copy") || text.Contains("delete the backup files") ? "Yes" : "OK");
                return true;
            }))
            {
                // The result is not checked; the test relies on the messages and the files.
                ExternalCommandUpgradeFamilies.AGAExecute(CommandData, ref message, null);
                Seen = windows.Seen;
            }

            // The count of 3 includes the backup, so it is upgraded before the backups are
            // deleted.
            Assert.Contains(Seen, s => s.Contains("3 of 3 files were upgraded."));
            Assert.True(File.Exists(chair) && File.Exists(kept));
            Assert.False(File.Exists(backup));
        }
    }
}
