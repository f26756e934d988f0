using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Path rules of the session and help jobs: the program joins its folders with '\' and ends
    /// them with '\', as on Windows, and its cuts must find that separator on Mono too.
    /// </summary>
    public class SessionPathRuleTests
    {
        // Save As stores the open folder ending in '\'; Open then cuts the dialog's file name.
        [Fact]
        public void OpenAfterSaveAsInTheSameFolderLoadsTheSession()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                string file = app.PathOf("sessB.tc2");
                app.ClickAndPick("saveAsToolStripMenuItem", file);
                app.Click("newToolStripMenuItem");

                // Picked by its name in the folder the dialog opens in.
                app.ClickAndPick("openToolStripMenuItem", "sessB.tc2");

                Assert.True(SessionJobApp.Tsi("TSI-A") != null, "not loaded; dialogs: " + app.Dialogs.ShownText);
                Assert.Equal(file, Path.GetFullPath(SessionJobConfig.MRUList.First().Replace('\\', '/')));
            }
        }

        // The backup folder as the program builds it and as Management > Configuration stores a
        // chosen one: ending in '\'.
        [Fact]
        public void TwoSavesLeaveTwoBackupCopiesInTheBackupFolder()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string backups = app.PathOf("TC2Backups");
                SessionJobConfig.Set("BackupFilesFolder", backups + "\\");
                app.Form.SetActiveSession(app.WriteSessionFile("show.tc2", "TSI-A", "127.0.0.1"));

                app.Click("saveToolStripMenuItem");
                Thread.Sleep(1100);
                app.Click("saveToolStripMenuItem");

                Assert.True(Directory.Exists(backups) && Directory.GetFiles(backups, "show-*.tc2").Length == 2,
                    "files: " + string.Join(", ", Directory.GetFileSystemEntries(app.Dir)));
            }
        }

        // The help file is the program's own, in the exe folder; the table button opens its topic.
        [Fact]
        public void TableHelpButtonAsksForTheProgramsChmAtTheTablesTopic()
        {
            using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
            {
                app.Form.NavigateToTable(TableType.TSI_SYSTEMS);
                app.Field<Button>("tableHelpButton").PerformClick();
                app.Pump(300);

                // No help viewer under Xvfb: Mono names the file and topic it was asked to show.
                string chm = Path.Combine(Path.GetDirectoryName(typeof(frmTallySystem).Assembly.Location), "TallyConsoleApplication.chm");
                Assert.Contains(app.Messages, m => m.Replace("//", "/").Contains(chm + "::/Hardware-Tally System Interface Units.html"));
            }
        }
    }
}
