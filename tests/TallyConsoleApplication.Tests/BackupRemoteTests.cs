using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TallyConsoleApplication.SecureConnect;
using Xunit;
using static TallyConsoleApplication.Tests.BackupRemoteData;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Backup and restore of sessions on a TSI (FTP, TSIBCKUP folder), the TSI list and the
    /// console's use of the TSI's Redis server.
    /// </summary>
    public class BackupRemoteTests : IDisposable
    {
        // Message boxes the code opens are acknowledged, so a test fails instead of hanging.
        readonly BackupRemoteDialogs _dialogs = new BackupRemoteDialogs();

        public void Dispose() { _dialogs.Dispose(); }

        // ---- restore ----

        /// <summary>Runs a restore and returns "finished", "failed: reason" or "ftp: reason".</summary>
        static string RunRestore(Func<TSIRestore, bool> start)
        {
            return RunRestoreSeeingDialogs(start, new List<string>());
        }

        /// <summary>As RunRestore; the message boxes the restore opened are added to dialogs.</summary>
        static string RunRestoreSeeingDialogs(Func<TSIRestore, bool> start, List<string> dialogs)
        {
            var restore = new TSIRestore();
            var watcher = new BackupRemoteDialogs();
            string outcome = null;
            var done = new ManualResetEventSlim();
            restore.FinishedRestore += (s, e) => { outcome = "finished"; done.Set(); };
            restore.FailedRestore += (s, e) => { outcome = "failed: " + e.Exception.Message; done.Set(); };
            restore.FailedFTPDownload += (s, e) => { outcome = "ftp: " + e.FailedDescription; done.Set(); };
            Assert.True(start(restore));
            bool ended = done.Wait(15000);
            watcher.Dispose();
            dialogs.AddRange(watcher.Seen);
            Assert.True(ended, "restore did not end");
            return outcome;
        }

        [Fact]
        public void OpenDownloadedBackupFile_JoinsPartsGunzipsAndKeepsTimestamp()
        {
            string folder = NewFolder();
            byte[] session = SessionXml("local");
            var modified = new DateTime(2024, 3, 5, 10, 20, 30, DateTimeKind.Utc);
            foreach (var f in BackupSet("site.tc2", session, modified))
                File.WriteAllBytes(Path.Combine(folder, f.Key), f.Value);

            // openLocalBackupFileToolStripMenuItem_Click: the chosen folder is both source and target.
            var dialogs = new List<string>();
            Assert.Equal("finished", RunRestoreSeeingDialogs(r => r.StartLocalRestore(folder, folder, null), dialogs));

            string restored = Path.Combine(folder, "site.tc2");
            Assert.Equal(session, File.ReadAllBytes(restored));
            Assert.Equal(modified, File.GetLastWriteTimeUtc(restored));
            // The session did not exist in the folder yet, so there was nothing to ask or report.
            Assert.Empty(dialogs);
        }

        [Fact]
        public void OpenBackupOnTsi_DownloadsSetOverFtpIntoChosenFolder()
        {
            using (var ftp = new BackupRemoteFtpServer())
            {
                byte[] session = SessionXml("remote");
                var modified = new DateTime(2023, 11, 1, 8, 0, 0, DateTimeKind.Utc);
                foreach (var f in BackupSet("studio.tc2", session, modified))
                    ftp.Put("TSIBCKUP/" + f.Key, f.Value);
                string folder = NewFolder();

                Assert.Equal("finished", RunRestore(r => r.Start(ftp.Address, folder, null)));

                string restored = Path.Combine(folder, "studio.tc2");
                Assert.Equal(session, File.ReadAllBytes(restored));
                Assert.Equal(modified, File.GetLastWriteTimeUtc(restored));
            }
        }

        [Fact]
        public void Restore_MissingPart_FailsNamingThePart()
        {
            string folder = NewFolder();
            foreach (var f in BackupSet("site.tc2", SessionXml("x"), DateTime.UtcNow))
                if (!f.Key.EndsWith(".002.bkp")) File.WriteAllBytes(Path.Combine(folder, f.Key), f.Value);

            string outcome = RunRestore(r => r.StartLocalRestore(folder, folder, null));

            Assert.StartsWith("failed: Unable to locate required backup file", outcome);
            Assert.Contains("site.tc2.002.bkp", outcome);
        }


        [Fact]
        public void RestoreOverFtp_NoBackupFolderOnTsi_ReportsNoBackupFound()
        {
            using (var ftp = new BackupRemoteFtpServer())
            {
                string outcome = RunRestore(r => r.Start(ftp.Address, NewFolder(), null));

                Assert.Equal("ftp: No backup information was found or backup metadata file missing", outcome);
            }
        }


        [Theory]
        [InlineData("session_filename=site.tc2\r\nbkpfile1=site.tc2.001.bkp\r\n", "is missing session filename or has invalid compressed filesize")]
        [InlineData("session_filename=../site.tc2\r\ncompressed_filesize=10\r\nbkpfile1=site.tc2.001.bkp\r\n", "has an invalid session filename")]
        public void Restore_RefusesMetadataWithoutSizeOrWithNameOutsideFolder(string metadata, string reason)
        {
            using (var ftp = new BackupRemoteFtpServer())
            {
                ftp.Put("TSIBCKUP/site.txt", Encoding.ASCII.GetBytes(metadata));
                ftp.Put("TSIBCKUP/site.tc2.001.bkp", Gzip(SessionXml("x")));
                string parent = NewFolder();
                string folder = Path.Combine(parent, "restore");
                Directory.CreateDirectory(folder);

                string outcome = RunRestore(r => r.Start(ftp.Address, folder, null));

                Assert.Equal("failed: Backup metadata site.txt " + reason + ".", outcome);
                Assert.Empty(Directory.GetFiles(parent, "*", SearchOption.AllDirectories));
            }
        }
    
        // ---- backup to the TSI ----

        static BackupRemoteConfig BackupOptions(bool mergeWithExisting = false)
        {
            return new BackupRemoteConfig().Set("MergeBkup", mergeWithExisting)
                .Set("UseMaxBackupSize", false).Set("UseMinBackupFreeSpace", false);
        }

        /// <summary>
        /// The backup set StartBackupAfterUpload hands over: session file name → a temp copy.
        /// </summary>
        static System.Collections.Specialized.OrderedDictionary SessionCopy(string name, byte[] content)
        {
            string copy = Path.Combine(NewFolder(), Guid.NewGuid() + ".tc2");
            File.WriteAllBytes(copy, content);
            var files = new System.Collections.Specialized.OrderedDictionary();
            files.Add(name, copy);
            return files;
        }

        [Fact]
        public void BackupSessionToTsi_UploadsWhatRestoreReadsBack()
        {
            using (var ftp = new BackupRemoteFtpServer())
            using (BackupOptions())
            {
                ftp.Put("TSIBCKUP/older.tc2.txt", Encoding.ASCII.GetBytes("session_filename=older.tc2"));
                // Large enough to need two 512 KB parts after compression.
                var rnd = new Random(7);
                var noise = new byte[800 * 1024];
                rnd.NextBytes(noise);
                byte[] session = Encoding.ASCII.GetBytes(Convert.ToBase64String(noise));
                var tsi = new TSISystem { Name = "TSI-1", IPAddress = ftp.Address };
                var backup = new TSIBackup();

                Assert.Equal(TSIBackup.BackupState.OK, backup.Start(new List<TSISystem> { tsi }, SessionCopy("plant.tc2", session)));

                Assert.False(ftp.Files.ContainsKey("TSIBCKUP/older.tc2.txt"), "previous backup not replaced");
                Assert.Equal(3, ftp.Files.Keys.Count(k => k.StartsWith("TSIBCKUP/plant.tc2")));
                Assert.Equal(System.Security.Cryptography.MD5.Create().ComputeHash(session), backup.BackupFileHashValue);

                string restoreFolder = NewFolder();
                Assert.Equal("finished", RunRestore(r => r.Start(ftp.Address, restoreFolder, null)));
                Assert.Equal(session, File.ReadAllBytes(Path.Combine(restoreFolder, "plant.tc2")));
            }
        }

        [Fact]
        public void BackupSessionToTsi_OverSizeLimitOrTsiUnreachable_FailsWithoutUploading()
        {
            using (var ftp = new BackupRemoteFtpServer())
            using (BackupOptions().Set("UseMaxBackupSize", true).Set("MaxBackupSize", 1))
            {
                var tsi = new TSISystem { Name = "TSI-1", IPAddress = ftp.Address };
                var rnd = new Random(3);
                var big = new byte[4096];
                rnd.NextBytes(big);

                Assert.Equal(TSIBackup.BackupState.ERROR_EXCEED_MAX_BCKUP_SIZE,
                             new TSIBackup().Start(new List<TSISystem> { tsi }, SessionCopy("plant.tc2", big)));
                Assert.Empty(ftp.Files);
            }
            using (BackupOptions())
            {
                var gone = new TSISystem { Name = "TSI-2", IPAddress = "127.0.0.1:" + FreePort() };
                Assert.Equal(TSIBackup.BackupState.ERROR,
                             new TSIBackup().Start(new List<TSISystem> { gone }, SessionCopy("plant.tc2", SessionXml("x"))));
            }
        }

        static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ClearTsiBackupDirectory_EmptiesTsibckupAndReportsClearedTsi()
        {
            using (var ftp = new BackupRemoteFtpServer())
            {
                foreach (var f in BackupSet("plant.tc2", SessionXml("x"), DateTime.UtcNow))
                    ftp.Put("TSIBCKUP/" + f.Key, f.Value);
                var tsi = new TSISystem { Name = "TSI-1", IPAddress = ftp.Address };
                var gone = new TSISystem { Name = "TSI-2", IPAddress = "127.0.0.1:" + FreePort() };
                var clear = new TSIBackup();
                var failed = new List<TSISystem>();
                List<TSISystem> cleared = null;
                var done = new ManualResetEventSlim();
                clear.FailedBackup += (s, e) => failed.Add(e.TSISystem);
                clear.FinishedBackup += (s, e) => { cleared = e.TSISystem; done.Set(); };

                // clearTSIBackupDirectoryToolStripMenuItem_Click after "Yes", for the Active+Backup TSIs.
                clear.ClearFilesFromTSI(new List<TSISystem> { tsi, gone });

                Assert.True(done.Wait(15000), "clear did not finish");
                Assert.Empty(ftp.Files);
                Assert.Equal(new[] { tsi }, cleared);
                Assert.Equal(new[] { gone }, failed);
            }
        }

        // ---- backup log window ----

        [Fact]
        public void BackupLog_ShowsTheLogAndDismissAsksToClearIt()
        {
            var log = new StringBuilder();
            log.AppendLine("[10:00:00 - TSI-1] Connecting to FTP: TSI-1 (127.0.0.1)");
            log.AppendLine("[10:00:01 - TSI-1] Backup successful");
            string shown = null;
            System.Windows.Forms.DialogResult result;
            using (new BackupRemoteDialogs(f =>
            {
                var window = f as frmLogging;
                if (window == null) return false;
                window.BeginInvoke(new Action(() =>
                {
                    shown = window.Controls.OfType<System.Windows.Forms.TextBox>().Single().Text;
                    window.Controls.OfType<Glass.GlassButton>().Single(b => b.Text == "Dismiss").PerformClick();
                }));
                return true;
            }))
            {
                // backupProgressLabel_Click
                var frmLog = new frmLogging(log);
                frmLog.Text = "Configuration Backup Log";
                frmLog.ShowDismissButton(true);
                result = frmLog.ShowDialog();
                frmLog.Dispose();
            }

            Assert.Equal(log.ToString(), shown);
            // The caller clears the log and the failure mark on Cancel.
            Assert.Equal(System.Windows.Forms.DialogResult.Cancel, result);
        }

        // ---- TSI list ----

        static List<TSIOpenSettings> StoreAndLoadTsiList(params TSIOpenSettings[] entries)
        {
            frmTallySystem.TsiSettingsList = new TSIOpenSettingsList();
            frmTallySystem.TsiSettingsList.List.AddRange(entries);
            // frmTSIOpen stores the list after every add/edit/remove; Form1_Load loads it.
            Assert.True(TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList));
            var loaded = new TSIOpenSettingsList();
            Assert.True(TSIOpenSettings.LoadTSISettings(ref loaded, null));
            return loaded.List;
        }

        [Fact]
        public void EditTsiList_StoredListLoadsBackWithItsEncryptedPassword()
        {
            string file = Path.Combine(NewFolder(), "RemoteTSIs.json");
            using (new BackupRemoteConfig().Set("TsiListFilePath", file).Set("_SendCFGToRedis", true))
            {
                // As frmTsiOpenSettings leaves an entry after OK and password Submit.
                var a = new TSIOpenSettings("Studio A", "127.0.0.1", "127.0.0.2", true) { PlatformIsBCS = true };
                a.Tsi1Password = TSIOpenSettings.SetPw(a.IPAddress1, "pw-of-a");
                a.SelectedConfig[0] = "plant.tc2";
                a.Set_TsiRedis("127.0.0.1", "A1B2C3D4E5F6");
                var b = new TSIOpenSettings("Studio B", "127.0.0.3", "", false);

                List<TSIOpenSettings> loaded = StoreAndLoadTsiList(a, b);

                Assert.Equal(new[] { "Studio A", "Studio B" }, loaded.Select(t => t.TSIName));
                Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3", "" },
                             new[] { loaded[0].IPAddress1, loaded[0].IPAddress2, loaded[1].IPAddress1, loaded[1].IPAddress2 });
                Assert.Equal(new[] { true, false }, loaded.Select(t => t.AssumeOnline));
                Assert.True(loaded[0].PlatformIsBCS);
                Assert.Equal("plant.tc2", loaded[0].SelectedConfig[0]);
                // SetPw uses the data protection API (System.Security, not referenced by the tests).
                var dpapi = Type.GetType("System.Security.Cryptography.ProtectedData, System.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                var scope = Enum.ToObject(dpapi.Assembly.GetType("System.Security.Cryptography.DataProtectionScope"), 0);
                var plain = (byte[])dpapi.GetMethod("Unprotect").Invoke(null, new object[] {
                    Utils.HexStringToByteArray(loaded[0].Tsi1Password), Encoding.UTF8.GetBytes("127.0.0.1"), scope });
                Assert.Equal("pw-of-a", Encoding.UTF8.GetString(plain));
                // The per-unit credential tables are never written to the list file.
                Assert.DoesNotContain("A1B2C3D4E5F6", File.ReadAllText(file));
            }
        }


        // ---- the TSI's Redis server (remote save commands) ----

        /// <summary>
        /// A TSI list with one TSI at the Redis server's address whose credentials are stored the
        /// way the console stores them after asking the TSI: AES with the per-unit key and IV,
        /// hex text in the TSI entry.
        /// </summary>
        static TSIOpenSettings ListTsiWithStoredRedisPassword(string address, string redisPassword)
        {
            var tsi = new TSIOpenSettings("TSI-R", address, "", true);
            var aes = new TsiPwEncrypt();
            string key = aes.Sha512Hash("secret-info-of-" + address);
            string iv = aes.Sha512Hash("SN-4711");
            tsi.Set_TsiKey(address, key);
            tsi.Set_TsiIv(address, iv);
            tsi.Set_TsiRoot(address, Utils.ByteArrayToHexString(aes.TsiPwAesEncrypt("root-pw", key, iv), false));
            tsi.Set_TsiUser(address, Utils.ByteArrayToHexString(aes.TsiPwAesEncrypt("user-pw", key, iv), false));
            tsi.Set_TsiRedis(address, Utils.ByteArrayToHexString(aes.TsiPwAesEncrypt(redisPassword, key, iv), false));
            frmTallySystem.TsiSettingsList = new TSIOpenSettingsList();
            frmTallySystem.TsiSettingsList.List.Add(tsi);
            return tsi;
        }

        static BackupRemoteConfig RedisMode()
        {
            return new BackupRemoteConfig().Set("_SendCFGToRedis", true).Set("UseDefaultCredentials", false);
        }

        [Fact]
        public void CurrentRemoteConfiguration_IsReadFromTsiRedisWithStoredPassword()
        {
            Assert.True(BackupRemoteRedisServer.Installed, "redis-server is not installed");
            using (var redis = new BackupRemoteRedisServer("Redis-Pw-1"))
            using (RedisMode())
            using (var dialogs = new BackupRemoteDialogs())
            {
                redis.Command("SET", "current:tc2", "plant.tc2");
                TSIOpenSettings tsi = ListTsiWithStoredRedisPassword(redis.Address, "Redis-Pw-1");

                // Startup (Form1_Load) and every new TSI connection refresh the list like this;
                // Open current remote configuration then opens SelectedConfig[0].
                TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref frmTallySystem.TsiSettingsList, null);

                Assert.Equal("plant.tc2", tsi.SelectedConfig[0]);
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void RemoteSaveCommands_ArePublishedOnTsiRedis()
        {
            Assert.True(BackupRemoteRedisServer.Installed, "redis-server is not installed");
            using (var redis = new BackupRemoteRedisServer("Redis-Pw-2"))
            using (RedisMode())
            {
                TSIOpenSettings tsi = ListTsiWithStoredRedisPassword(redis.Address, "Redis-Pw-2");
                var received = new System.Collections.Concurrent.BlockingCollection<string>();
                using (redis.Subscribe(received, "saveconfig", "changeconfig", "loadonsave"))
                {
                    TSIOpenSettings.CommandRedisSaveCurrentConfig(redis.Address);
                    TSIOpenSettings.CommandRedisChangeCurrentConfig(redis.Address, "plant.tc2");
                    TSIOpenSettings.SendLoadOnSaveCommand(tsi);

                    var got = new List<string>();
                    string msg;
                    while (got.Count < 3 && received.TryTake(out msg, 5000)) got.Add(msg);
                    Assert.Equal(new[] { "saveconfig=", "changeconfig=plant.tc2", "loadonsave=" }, got);
                }
            }
        }


        [Fact]
        public void RedisQueries_DoNotLeaveConnectionsOpenOnTheTsi()
        {
            Assert.True(BackupRemoteRedisServer.Installed, "redis-server is not installed");
            using (var redis = new BackupRemoteRedisServer("Redis-Pw-4"))
            using (RedisMode())
            {
                redis.Command("SET", "current:unsaved", "0");
                ListTsiWithStoredRedisPassword(redis.Address, "Redis-Pw-4");

                for (int i = 0; i < 3; i++)
                {
                    Assert.True(TSIOpenSettings.GetTsiCurrentConfigSaveStateFromRedis(redis.Address));
                    TSIOpenSettings.CommandRedisSaveCurrentConfig(redis.Address);
                }

                // CLIENT LIST counts this query's own connection too.
                string clients = redis.Command("CLIENT", "LIST");
                int open = clients.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length - 1;
                Assert.True(open <= 1, open + " console connections left open on the TSI's Redis:\n" + clients);
            }
        }

        [Fact]
        public void RedisCommand_ForAddressNotInTsiList_IsNotSent()
        {
            Assert.True(BackupRemoteRedisServer.Installed, "redis-server is not installed");
            using (var redis = new BackupRemoteRedisServer("Redis-Pw-5"))
            using (RedisMode())
            {
                ListTsiWithStoredRedisPassword("127.0.0.1", "Redis-Pw-5");
                var received = new System.Collections.Concurrent.BlockingCollection<string>();
                using (redis.Subscribe(received, "saveconfig"))
                {
                    // No credentials are known for an address that is not in the TSI list.
                    TSIOpenSettings.CommandRedisSaveCurrentConfig(redis.Address);
                    Assert.Null(TSIOpenSettings.QueryRedis(redis.Address, "current:tc2"));

                    string msg;
                    Assert.False(received.TryTake(out msg, 500), "published without credentials: " + msg);
                    Assert.Contains(_dialogs.Seen, d => d.Contains("Unknown TSI"));
                }
            }
        }
    }
}
