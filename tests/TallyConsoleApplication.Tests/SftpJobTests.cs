using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>The TSI's redis-server, sshd and FTP from stubs/servers.sh, for one test class.</summary>
    public sealed class SftpServers : IDisposable
    {
        public const int SshPort = 2222;
        public const string Tc2 = "/run/tsi-servers/root/gardadex/tally/home/TSICFG/TC2/";

        public SftpServers()
        {
            Run("start");
            for (int i = 0; i < 100 && Redis("PING") != "PONG"; i++) System.Threading.Thread.Sleep(50);
        }

        public void Dispose() { Run("stop"); }

        static void Run(string arg)
        {
            string dir = Path.GetDirectoryName(typeof(SftpServers).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "stubs", "servers.sh"))) dir = Path.GetDirectoryName(dir);
            var p = Process.Start(new ProcessStartInfo("bash", "stubs/servers.sh " + arg)
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true });
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, "stubs/servers.sh " + arg + " failed: " + err);
        }

        public static string Redis(params string[] args)
        {
            var p = Process.Start(new ProcessStartInfo("redis-cli", "--no-auth-warning -a <TSI4000_REDIS_PASSWORD> " + string.Join(" ", args))
            { UseShellExecute = false, RedirectStandardOutput = true });
            string o = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return o;
        }
    }

    /// <summary>
    /// The SFTP jobs in Redis (TC3) mode, run from the main window's menus against the local
    /// servers. The console reaches them only through its settings: the TSI list (one BCS TSI at
    /// 127.0.0.1, whose default login is the servers' test user) and the SSHConnectPort setting.
    /// </summary>
    public class SftpJobTests : IClassFixture<SftpServers>, IDisposable
    {
        public void Dispose() { File.Delete(TsiList); }

        static void Wait(EditingJobApp app, Func<bool> done)
        {
            try { app.WaitFor(done, 20000); }
            catch (TimeoutException) { Assert.True(false, "job did not finish; shown: " + string.Join(" | ", app.Messages.Concat(app.Unexpected).Concat(app.Errors.Select(e => e.ToString())))); }
        }

        static string TsiList { get { return SessionJobConfig.Get<string>("TsiListFilePath"); } }

        internal static EditingJobApp StartApp()
        {
            SessionJobConfig.Call("LoadDefaultDirectorySettings");
            File.WriteAllText(TsiList, "[{\"TSIName\":\"TSI-SFTP\",\"IPAddress1\":\"127.0.0.1\",\"IPAddress2\":\"\",\"AssumeOnline\":true,\"PlatformIsBCS\":true}]");
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Gardadex Video\Tally System Console 3.8"))
                key.SetValue("SSHConnectPort", SftpServers.SshPort, Microsoft.Win32.RegistryValueKind.DWord);
            return EditingJobApp.Start().WithNewSession();
        }

        /// <summary>
        /// A file of the TSI's, owned by its user as the files the TSI writes are: one the test host
        /// (root) made would stay root's, and the SFTP upload over it would fail (servers.sh start
        /// hands the files already there to the user, so only a first run saw that).
        /// </summary>
        static void Remote(string file, string content)
        {
            File.WriteAllText(SftpServers.Tc2 + file, content);
            Process.Start("chown", "ultritouch " + SftpServers.Tc2 + file).WaitForExit();
        }

        /// <summary>A session file written by the console itself, with one source named marker.</summary>
        static string SessionWithSource(EditingJobApp app, string marker)
        {
            app.AddRows(Tables.sourceList, new Source(marker));
            string file = Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid().ToString("N") + ".tc2");
            Exception ex = null;
            Assert.True(new Session(app.Form).SaveSession(file, ref ex, app.Form), "save failed: " + ex);
            app.WithNewSession();
            return File.ReadAllText(file);
        }

        static void AssertLoaded(EditingJobApp app, string file, string marker)
        {
            Wait(app, () => Session.RemoteSessionFile == file && Tables.sourceList.Cast<Source>().Any(s => s.Name == marker));
            Assert.Empty(app.Errors);
        }

        [Fact]
        public void OpenFromTsi_DownloadsChosenConfigurationAndLoadsIt()
        {
            using (EditingJobApp app = StartApp())
            {
                Remote("studio.tc2", SessionWithSource(app, "CAM-SFTP"));
                app.OnDialogUntil<frmTSIOpen>(d =>
                {
                    TreeView tree = EditingJobApp.Descendants(d).OfType<TreeView>().First();
                    TreeNode node = tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == "studio.tc2");
                    if (node == null) return false;
                    tree.SelectedNode = node;
                    EditingJobApp.ClickButton(d, "Open");
                    return true;
                });
                app.Click("openFromTsiToolStripMenuItem");
                AssertLoaded(app, "studio.tc2", "CAM-SFTP");
            }
        }

        /// <summary>
        /// Starts the console with file current on the TSI's Redis (current:tc2, read at start-up)
        /// and opens it with File > Open Current Remote Configuration.
        /// </summary>
        static EditingJobApp OpenCurrent(string file, string marker)
        {
            SftpServers.Redis("SET", "current:tc2", file);
            EditingJobApp app = StartApp();
            Remote(file, SessionWithSource(app, marker));
            app.Click("openCurrentRemoteConfigurationToolStripMenuItem");
            AssertLoaded(app, file, marker);
            return app;
        }

        [Fact]
        public void OpenCurrentRemoteConfiguration_LoadsTheTsisCurrentConfiguration()
        {
            using (OpenCurrent("current.tc2", "CAM-CURRENT")) { }
        }

        [Fact]
        public void SaveAndReboot_UploadsSessionToTsi()
        {
            using (EditingJobApp app = OpenCurrent("current.tc2", "CAM-CURRENT"))
            {
                app.AddRows(Tables.sourceList, new Source("CAM-REBOOTED"));
                // The session names no TSI of the list; the Configuration setting lets it use Redis.
                EditingJobApp.SetConfig("NoRedisForUnknownTSIs", false);
                app.Answer("Yes");
                app.Click("SaveAndRebootToolStripMenuItem");
                Wait(app, () => File.ReadAllText(SftpServers.Tc2 + "current.tc2").Contains("CAM-REBOOTED"));
                Assert.Contains(app.Messages, m => m.Contains("reboot"));
                Assert.Empty(app.Errors);
            }
        }

        [Fact]
        public void SaveAsRemoteSession_UploadsSessionToTsi()
        {
            using (EditingJobApp app = StartApp())
            {
                File.Delete(SftpServers.Tc2 + "saved.tc2");
                app.AddRows(Tables.sourceList, new Source("CAM-SAVED"));
                app.OnDialogUntil<frmTSISaveAs>(d =>
                {
                    EditingJobApp.Descendants(d).OfType<TextBox>().First().Text = "saved.tc2";
                    EditingJobApp.ClickButton(d, "Save");
                    return true;
                });
                app.Click("saveAsRemoteSessiontoolStripMenuItem");
                Wait(app, () => File.Exists(SftpServers.Tc2 + "saved.tc2") && File.ReadAllText(SftpServers.Tc2 + "saved.tc2").Contains("CAM-SAVED"));
                Assert.Empty(app.Errors);
            }
        }

        [Fact]
        public void BackupAndRestoreTsi4000_CopyTc2FilesToAndFromThePc()
        {
            using (EditingJobApp app = StartApp())
            {
                string folder = Path.Combine(Path.GetTempPath(), "sftp-bkp-" + Guid.NewGuid().ToString("N")) + "/";
                EditingJobApp.SetConfig("BackupFilesFolder", folder);
                Remote("plant.tc2", "<on-tsi/>");
                app.Click("backUpFromTSI4000ToolStripMenuItem");
                string local = Path.Combine(folder, "127.0.0.1", "plant.tc2");
                Wait(app, () => File.Exists(local));
                Assert.Equal("<on-tsi/>", File.ReadAllText(local));

                File.WriteAllText(local, "<from-pc/>");
                app.Click("restoreToTSI4000ToolStripMenuItem");
                Wait(app, () => File.ReadAllText(SftpServers.Tc2 + "plant.tc2") == "<from-pc/>");
                Assert.Empty(app.Errors);
            }
        }
    }
}
