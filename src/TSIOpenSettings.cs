/*
 * Keeps per-TSI connection settings (a name, up to two IPv4 addresses and an online flag) and
 * provides static operations that act on one TSI through those addresses. File transfers go
 * through caller-supplied delegates. For a TSI, reads use the first valid address, while writes go
 * to every valid address and succeed only if each one does. SSH commands likewise run on every
 * valid address through TsiSSH. The Redis helpers open a new connection for each call to read keys
 * or publish commands, and reconcile answers from two addresses into SelectedConfig[0]. The whole
 * list is saved and loaded as JSON at Config.TsiListFilePath, and several list-wide operations
 * return early when Config._SendCFGToRedis is off.
 */
using System.IO;

using TallyConsoleApplication.SSH_handler;
using TallyConsoleApplication;

using Renci.SshNet;

using System;
using System.Windows.Forms;
using System.Diagnostics;

using System.Collections.Generic;

using TallyConsoleApplication;
using System.Text;
using Newtonsoft.Json;


namespace TallyConsoleApplication
{
    public partial class TSIOpenSettings
    {
        public string   TSIName     { get; set; }
        public string   IPAddress1  { get; set; }
        public string   IPAddress2  { get; set; }
        /// <summary>
        /// Entries with this false are skipped by the Redis, template and backup loops and by
        /// getFirstOnlineTsi, and ValidateTSISelectedConfig accepts them unconditionally.
        /// </summary>
        public bool     AssumeOnline{ get; set; }


        /// <summary>
        /// Size and date pairs for three device files; they start at zero and the default DateTime,
        /// and as public fields they are written to and read from the JSON list file along with the
        /// properties.
        /// </summary>
        public long DevFileResourceDeviceSize = 0;
        public DateTime DevFileResourceDeviceDate = new DateTime();
             
        public long DevFileStatusDeviceSize = 0;
        public DateTime DevFileStatusDeviceDate = new DateTime();
          
        public long DevFileDeviceIoListSize = 0;
        public DateTime DevFileDeviceIoListDate = new DateTime();
          
        public bool Listed  { get; set; }
        public bool Renamed { get; set; }      
        
        public bool SelectedLocally { get; set; }

        public bool SelectedRemotely { get; set; }

        /// <summary>
        /// Only slot 0 is read or written in this file; it holds the configuration name read from
        /// the Redis key current:tc2. Every constructor sizes the array to 100, and a JSON load
        /// sets it from the file.
        /// </summary>
        public string[] SelectedConfig { get; set; }

        /// <summary>
        /// Json.NET uses this parameterless constructor when loading the list; a new entry starts
        /// online with empty addresses.
        /// </summary>
        public TSIOpenSettings()
        {
            TSIName       = "";
            IPAddress1    = "";
            IPAddress2    = "";
            AssumeOnline  = true;
            if (SelectedConfig == null)
            {
                SelectedConfig = new string[100];
            }
        }

        public TSIOpenSettings(string Name, string IPA1, string IPA2, bool Online)
        {
            TSIName      = Name;
            IPAddress1   = IPA1;
            IPAddress2   = IPA2;
            AssumeOnline = Online;
            if (SelectedConfig == null)
            {
                SelectedConfig = new string[100];
            }
        }

        public TSIOpenSettings(string Name) : this(Name, "0.0.0.0", "0.0.0.0", false)
        {
            if (SelectedConfig == null)
            {
                SelectedConfig = new string[100];
            }
        }

        /// <summary>
        /// Cursor over the two address slots. n is the next slot to try and is advanced past every
        /// slot examined, invalid ones included, so repeated calls with the same n yield each valid
        /// address once and then null. Example: IPAddress1 invalid, IPAddress2 valid, n=0: slot 0
        /// fails validation (n becomes 1) and slot 1 is returned (n becomes 2); the next call hits
        /// default and returns null. Callers loop until null, as SendLoadOnSaveCommand does.
        /// </summary>
        public string GetIPAddress(ref int n)
        {
            string address;
            do
            {
                switch (n++)
                {
                    case 0:
                        address = IPAddress1;
                        break;
                    case 1:
                        address = IPAddress2;
                        break;
                    default:
                        return null;
                }
            } while (!PhysicalSessionFile.ValidIPv4String(address));

            return address;
        }

        // the LocalFileTransfer delegate is used for reading and writing files with a local file name and path
        public delegate bool LocalFileTransfer(string IPAddress, string remotePath,  string remoteFile, string localPath, string localFile, frmTallySystem ts);

        // Read or Write operations on the TSI
        static public bool TSIFilesRead(string TsiIPAddress, string remotePath, string remoteFile, string localPath, string localFile, LocalFileTransfer fnc, frmTallySystem ts = null)
        {
            // Address overload: calls fnc once with the given address, without validating it.
            return fnc(TsiIPAddress, remotePath, remoteFile, localPath, localFile, ts);
        }

        /// <summary>
        /// Reads from one address only: IPAddress1 if it is valid, otherwise IPAddress2. A failed
        /// transfer from IPAddress1 returns its false without trying IPAddress2; only when neither
        /// address is valid is an error traced and false returned.
        /// </summary>
        static public bool TSIFilesRead(TSIOpenSettings TSI, string remotePath, string remoteFile, string localPath, string localFile, LocalFileTransfer fnc, frmTallySystem ts = null)
        {

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                return fnc(TSI.IPAddress1, remotePath, remoteFile, localPath, localFile, ts);
            } else if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                return fnc(TSI.IPAddress2, remotePath, remoteFile, localPath, localFile, ts);
            }
            Trace.LogError(Utils.__FUNCTION__("TSIFilesRead") + " Invalid IP address " + remotePath + " " + remoteFile);
            return false;
        }

        static public bool TSIFilesWrite(string TsiIPAddress, string remotePath, string remoteFile, string localPath, string localFile, LocalFileTransfer fnc, frmTallySystem ts = null)
        {
            return fnc(TsiIPAddress, remotePath, remoteFile, localPath, localFile, ts);
        }

        /// <summary>
        /// Writes go to each valid address in turn, IPAddress1 first, and every attempted write
        /// must succeed. Example: both valid, the first returns true and the second false, so the
        /// result is false; with only IPAddress2 valid the result is just ret2.
        /// </summary>
        static public bool TSIFilesWrite(TSIOpenSettings TSI, string remotePath, string remoteFile, string localPath, string localFile, LocalFileTransfer fnc, frmTallySystem ts = null)
        {
            bool ret1 = false;
            bool ret2 = false;

            bool ip1Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1);
            bool ip2Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2);

            if (ip1Valid)
            {
                ret1 = fnc(TSI.IPAddress1, remotePath, remoteFile, localPath, localFile, ts);
            }
            if (ip2Valid)
            {
                ret2 = fnc(TSI.IPAddress2, remotePath, remoteFile, localPath, localFile, ts);
            }

            if (ip1Valid && ip2Valid) {
                return ret1 && ret2;
            } else if (ip1Valid)
            {
                return ret1;
            } else if (ip2Valid)
            {
                return ret2;
            } else
            {
                Trace.LogError(Utils.__FUNCTION__("TSIFilesWrite") + " Invalid IP address " + remotePath + " " + remoteFile);
                return false;
            }
        }

        /// <summary>
        /// Runs CommandList over SSH with the ROOT credential on each valid address, filling
        /// ResultList1 from IPAddress1 and ResultList2 from IPAddress2. If GetPassword finds no
        /// credentials, the command is skipped for that address. ret1 and ret2 are set true
        /// regardless of GetPassword or RunCommand, so the return reports only which addresses were
        /// valid.
        /// </summary>
        static public bool TSICommandExecute(TSIOpenSettings TSI, int count, string[] CommandList, string[] ResultList1, string[] ResultList2, frmTallySystem ts = null)
        {
            bool ret1 = false;
            bool ret2 = false;

            bool ip1Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1);
            bool ip2Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2);

            if (ip1Valid)
            {
                TallyConsoleApplication.SSH_handler.TsiSSH ssh = new TallyConsoleApplication.SSH_handler.TsiSSH();
                if (new TallyConsoleApplication.SecureConnect.TsiPwEncrypt().GetPassword(TSI.IPAddress1, out string user, out string pw, TallyConsoleApplication.SecureConnect.CredentialType.ROOT))
                    ssh.RunCommand(TSI.IPAddress1, CommandList, ResultList1, user, pw);
                ret1 = true;

            }

            if (ip2Valid)
            {
                TallyConsoleApplication.SSH_handler.TsiSSH ssh = new TallyConsoleApplication.SSH_handler.TsiSSH();
                if (new TallyConsoleApplication.SecureConnect.TsiPwEncrypt().GetPassword(TSI.IPAddress2, out string user, out string pw, TallyConsoleApplication.SecureConnect.CredentialType.ROOT))
                    ssh.RunCommand(TSI.IPAddress2, CommandList, ResultList2, user, pw);
                ret2 = true;
            }

            if (ip1Valid && ip2Valid)
            {
                return ret1 && ret2;
            }
            else if (ip1Valid)
            {
                return ret1;
            }
            else if (ip2Valid)
            {
                return ret2;
            }
            else
            {
                Trace.LogError(Utils.__FUNCTION__("TSICommandExecute") + " Invalid IP address");
                return false;
            }
        }


        // the RemoteFileTransfer delegate is used for reading and writing files with no local file or path
        public delegate bool RemoteFileTransfer(string IPAddress, string remotePath, string remoteFile, frmTallySystem ts);

        // Read or Write operations on the TSI
        static public bool TSIFilesRead(string TsiIPAddress, string remotePath, string remoteFile, ref RemoteFileTransfer fnc, frmTallySystem ts)
        {
            return fnc(TsiIPAddress, remotePath, remoteFile, ts);
        }

        /// <summary>
        /// Same first-valid-address choice as the LocalFileTransfer read: IPAddress2 is used only
        /// when IPAddress1 fails validation, not when the transfer from it fails.
        /// </summary>
        static public bool TSIFilesRead(TSIOpenSettings TSI, string remotePath, string remoteFile, ref RemoteFileTransfer fnc, frmTallySystem ts)
        {
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                return fnc(TSI.IPAddress1, remotePath, remoteFile, ts);
            } else if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                return fnc(TSI.IPAddress2, remotePath, remoteFile, ts);
            }
            else
            {
                Trace.LogError(Utils.__FUNCTION__("TSIFilesRead") + " Invalid IP address " + remotePath + " " + remoteFile);
                return false;
            }
        }

        static public bool TSIFilesWrite(string TsiIPAddress, string remotePath, string remoteFile, ref RemoteFileTransfer fnc, frmTallySystem ts = null)
        {
            // ts is not used in this operation
            return fnc(TsiIPAddress, remotePath, remoteFile, null);
        }

        /// <summary>
        /// Same all-addresses rule as the LocalFileTransfer write; unlike the address overload
        /// above, this one passes ts through to fnc.
        /// </summary>
        static public bool TSIFilesWrite(TSIOpenSettings TSI, string remotePath, string remoteFile, ref RemoteFileTransfer fnc, frmTallySystem ts = null)
        {
            bool ret1 = false;
            bool ret2 = false;

            bool ip1Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1);
            bool ip2Valid = PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2);

            if (ip1Valid)
            {
                ret1 = fnc(TSI.IPAddress1, remotePath, remoteFile, ts);
            }

            if (ip2Valid)
            {
                ret2 = fnc(TSI.IPAddress2, remotePath, remoteFile, ts);
            }

            if (ip1Valid && ip2Valid)
            {
                return ret1 && ret2;
            } else if (ip1Valid)
            {
                return ret1;
            } else if (ip2Valid)
            {
                return ret2;
            } else
            {
                Trace.LogError(Utils.__FUNCTION__("TSIFilesWrite") + " Invalid IP address " + remotePath + " " + remoteFile);
                return false;
            }
        }

        /// <summary>
        /// Serializes only the List property of LocalSettingsList to JSON and overwrites the file,
        /// since FileMode.Create truncates an existing one. ASCII encoding gives one byte per
        /// character, so strTsiList.Length is also the byte count. Any exception, such as the file
        /// being open elsewhere, yields false with nothing logged.
        /// </summary>
        static public bool StoreTSISettings(TSIOpenSettingsList LocalSettingsList)
        {
            try
            {

                Stream TsiListFileStream = new FileStream(Config.TsiListFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
  

                // save the list
                String strTsiList = Newtonsoft.Json.JsonConvert.SerializeObject(LocalSettingsList.List);

                TsiListFileStream.Write(Encoding.ASCII.GetBytes(strTsiList), 0, strTsiList.Length);

                TsiListFileStream.Close();

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// The loaded list still reaches the caller through this non-ref overload, because
        /// LoadTSISettings assigns the List property of the same object rather than replacing the
        /// object.
        /// </summary>
        static public bool LoadTSISettings(TSIOpenSettingsList LocalSettings)
        {
            return LoadTSISettings(ref LocalSettings);
        }

        /// <summary>
        /// Does nothing and reports success when Config._SendCFGToRedis is off, leaving the list as
        /// it was. Otherwise it records the call through Utils.LogSSHIntrusion, reads the whole
        /// file, decodes it as ASCII and replaces LocalSettings.List with the deserialized entries.
        /// A missing file or any read or parse error shows a modal message box and returns false,
        /// and List is left unchanged.
        /// </summary>
        static public bool LoadTSISettings(ref TSIOpenSettingsList LocalSettings, frmTallySystem ts = null)
        {
            if (!Config._SendCFGToRedis)
            {
                return true;
            }

            Utils.LogSSHIntrusion(Utils.__FUNCTION__("LoadTSISettings") + " " +
                Path.GetFileName(Utils.__FILE__()) + " "
                + Utils.__LINE__());

            if (File.Exists(Config.TsiListFilePath))
            {
                try
                {

                    Stream TsiListFileStream = new FileStream(Config.TsiListFilePath, FileMode.Open, FileAccess.Read, FileShare.None);

                    byte[] TsiListBuffer;

                    TsiListBuffer = new byte[TsiListFileStream.Length];

                    TsiListFileStream.Read(TsiListBuffer, 0, (int)TsiListFileStream.Length);

                    String strTsiList = new string(Encoding.ASCII.GetChars(TsiListBuffer));

                    LocalSettings.List = JsonConvert.DeserializeObject<List<TSIOpenSettings>>(strTsiList);

                    TsiListFileStream.Close();

                    return true;

                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Config.TsiListFilePath + "stream error" + Ex.ToString(), "TSI List File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Config.TsiListFilePath + " missing", "TSI List File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
 
        }

        /// <summary>
        /// Returns the first entry in list order that has AssumeOnline set. It returns null when no
        /// entry is online or when Config._SendCFGToRedis is off, so callers must handle null in
        /// both cases.
        /// </summary>
        public static TSIOpenSettings getFirstOnlineTsi(TSIOpenSettingsList TSIList)
        {
            if (!Config._SendCFGToRedis)
            {
                return null;
            }
            foreach (TSIOpenSettings settings in TSIList.List)
            {
                if (settings.AssumeOnline)
                {
                    return settings;
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes SelectedConfig[0] in place for every online entry from Redis. A status message
        /// is shown while this runs and cleared afterwards; nothing is saved to disk here.
        /// </summary>
        public static void updateTSISettingsListWithCurrentConfigs(ref TSIOpenSettingsList TSIList, frmTallySystem ts)
        {
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            TSIRemoteSession.StatusUpdate("Retrieving TSI Current Config Info", ts);

            foreach (TSIOpenSettings settings in TSIList.List)
            {
                if (settings.AssumeOnline)
                {
                    GetTsiCurrentConfigFromRedis(settings);
                }
            }

            TSIRemoteSession.StatusUpdate("", ts);
        }

        /// <summary>
        /// Needs both Config._SendCFGToRedis and Config.CopyTemplateFilesToTSI4000. Each online
        /// entry gets its own TemplateFileStatus, and the results are ORed, so one reported change
        /// is enough to trigger a single save at the end.
        /// </summary>
        public static void updateTSITemplateFiles(ref TSIOpenSettingsList TSIList, frmTallySystem ts)
        {
            bool settingsChanged = false;
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            if (!Config.CopyTemplateFilesToTSI4000)
            {
                return;
            }

            TSIRemoteSession.StatusUpdate("Updating TSI template files", ts);

            foreach (TSIOpenSettings settings in TSIList.List)
            {
                if (settings.AssumeOnline)
                {
                    TemplateFileStatus tfs = new TemplateFileStatus();
                    settingsChanged |= tfs.UpdateTsiTemplates(settings, ts);

                }
            }

            TSIRemoteSession.StatusUpdate("", ts);

            if (settingsChanged)
            {
                // The list saved is frmTallySystem.TsiSettingsList, not TSIList, so changes to
                // TSIList entries reach the file only when both refer to the same list.
                StoreTSISettings(frmTallySystem.TsiSettingsList);
            }
        }

        /// <summary>
        /// Publishes value on the Redis pub/sub channel named by topic, opening a new connection
        /// for the call and disposing it on return. Failures, including an unreachable TSI, are
        /// traced and written to the error log file rather than thrown, and the void return gives
        /// callers no sign of delivery.
        /// </summary>
        public static void CommandRedis(string IPAddress, string topic, string value)
        {

            try
            {
                RedisConnect redis = new RedisConnect();

                using StackExchange.Redis.ConnectionMultiplexer Connection = redis.Connect(IPAddress, "", 3000);

                StackExchange.Redis.ISubscriber db = Connection.GetSubscriber();
                db.Publish(topic, value);
            }
            catch (Exception Ex)
            {
                Trace.WriteException(Ex, false);
                Utils.WriteErrorLog("Error Publishing command to redis", Utils.__FUNCTION__("CommandRedis"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
            }
        }

        /// <summary>
        /// Matches the bool overload of CurrentConfigMismatchPrompt. QueryRedis calls it with true
        /// when two addresses disagree and with false when neither returned a value.
        /// </summary>
        public delegate void MismatchPromptDelegate(TSIOpenSettings TSI, bool mismatch);

        public static void CurrentConfigMismatchPrompt(TSIOpenSettings TSI, string prompt, string title)
        {
            MessageBox.Show(string.Format("TSIs have different configurations selected (1)\n" +
                "Using selection of TSI at " + TSI.IPAddress1, TSI.TSIName), "TSI current configuration error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Shows one of two modal errors. On a mismatch it names IPAddress1 as the source used,
        /// which agrees with QueryRedis returning config1; otherwise it reports that the TSI has no
        /// selected configuration.
        /// </summary>
        public static void CurrentConfigMismatchPrompt(TSIOpenSettings TSI, bool mismatch)
        {
            if (mismatch)
            {
                MessageBox.Show(string.Format("TSIs have different configurations selected (2)\n" +
                    "Using selection of TSI at " + TSI.IPAddress1, TSI.TSIName), "TSI current configuration error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                MessageBox.Show(string.Format("TSI " + TSI.TSIName + " has no selected configuration"), "TSI current configuration error", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
        }


        public static void SavedStateMismatchPrompt(TSIOpenSettings TSI, bool mismatch)
        {
        }
        /// <summary>
        /// True only when the key current:unsaved reads exactly "0". Any other value, a missing key
        /// or an unreachable address (QueryRedis then returns null) gives false.
        /// </summary>
        public static bool GetTsiCurrentConfigSaveStateFromRedis(string IPAddress)
        {
            return QueryRedis(IPAddress, "current:unsaved") == "0";
        }

        /// <summary>
        /// Reads current:tc2 from each valid address and stores the result in SelectedConfig[0].
        /// When both answer and differ, it keeps the value that differs from the one already
        /// stored, checking config1 first, and logs the conflict. One of the two branches is always
        /// taken, because config1 and config2 differ. Example: stored A, config1 A, config2 B gives
        /// B; stored A, config1 B, config2 C gives B. If neither address answers, a message box is
        /// shown and SelectedConfig[0] keeps its old value.
        /// </summary>
        public static void GetTsiCurrentConfigFromRedis(TSIOpenSettings TSI)
        {
            string config1 = null;
            string config2 = null;

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                config1 = QueryRedis(TSI.IPAddress1, "current:tc2");
            }

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                config2 = QueryRedis(TSI.IPAddress2, "current:tc2");
            }

            if ((config1 != null) && (config2 != null))
            {
                // quite expected that they will be different 
                // but should match in the forst instance
                if (config1 == config2)
                {
                    TSI.SelectedConfig[0] = config1;
                } else
                {
                    // use the selected config ie the one that is 
                    // not displaying the default config
                    if (config1 != TSI.SelectedConfig[0])
                    {
                        TSI.SelectedConfig[0] = config1;
                    } else if (config2 != TSI.SelectedConfig[0])
                    {
                        TSI.SelectedConfig[0] = config2;
                    }

                    Utils.WriteErrorLog(string.Format("Cconfiguration conflict (may be momentary) TSI {0} has {1} TSI {2} has {3} ",
                        TSI.IPAddress1, config1, TSI.IPAddress2, config2),
                        Utils.__FUNCTION__("GetTsiCurrentConfigFromRedis"),
                        Utils.__LINE__(),
                        Utils.ErrorLogMode.FILE, true);
                }
            } else if (config1 != null)
            {
                TSI.SelectedConfig[0] = config1;
            } else if (config2 != null)
            {
                TSI.SelectedConfig[0] = config2;
            } else
            {
                MessageBox.Show(string.Format("TSI " + TSI.TSIName + " has no selected configuration"), "TSI current configuration error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Queries the same key on both valid addresses and prefers IPAddress1: agreeing values,
        /// disagreeing values and a lone IPAddress1 answer all return config1. Example: config1 X
        /// and config2 Y return X after mismatchPrompt(TSI, true). A null result means no address
        /// returned a value, and the prompt then gets false.
        /// </summary>
        public static string QueryRedis(TSIOpenSettings TSI, string QueryString, MismatchPromptDelegate mismatchPrompt = null)
        {
            string config1 = null;
            string config2 = null;

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                config1 = QueryRedis(TSI.IPAddress1, QueryString);
            }

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                config2 = QueryRedis(TSI.IPAddress2, QueryString);
            }

            if ((config1 != null) && (config2 != null))
            {
                if (config1 == config2)
                {
                    return config1;
                }
                else
                {
                    if (mismatchPrompt != null)
                    {
                        mismatchPrompt(TSI, true);
                    }
                    return config1;
                }
            }
            else if (config1 != null)
            {
                return config1;
            }
            else if (config2 != null)
            {
                return config2;
            }
            else
            {
                if (mismatchPrompt != null)
                {
                    mismatchPrompt(TSI, false);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the string value of key from the default database at IPAddress. It returns null
        /// for an invalid address, a null connection, a missing key (a null RedisValue converts to
        /// a null string) or any exception, which is also logged. A new connection is created and
        /// disposed for each call.
        /// </summary>
        public static string QueryRedis(string IPAddress, string key)
        {
            if (!PhysicalSessionFile.ValidIPv4String(IPAddress))
            {
                return null;
            }

            try
            {
                RedisConnect redis = new RedisConnect();

                using StackExchange.Redis.ConnectionMultiplexer Connection = redis.Connect(IPAddress, "", 3000);

                if (Connection == null) { return null; }
                StackExchange.Redis.IDatabase db = Connection.GetDatabase();

                String value = db.StringGet(key);

                return value;

            }
            catch (Exception Ex)
            {
                Trace.WriteException(Ex, false);
                Utils.WriteErrorLog("Error Querying Redis", Utils.__FUNCTION__("QueryRedis"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
            }
            return null;
        }

        public static void CommandRedisSaveCurrentConfig(string IPAddress)
        {
            // Publishes on the saveconfig channel of one address with an empty payload.
            CommandRedis(IPAddress, "saveconfig", "");
        }

        public static void CommandRedisChangeCurrentConfig(string IPAddress, string ConfigName)
        {

            // Publishes ConfigName on the changeconfig channel of one address.
            CommandRedis(IPAddress, "changeconfig", ConfigName);
        }

        /// <summary>
        /// Sends loadonsave to every valid address of the TSI; the GetIPAddress cursor skips
        /// invalid slots.
        /// </summary>
        public static void SendLoadOnSaveCommand(TSIOpenSettings TSI)
        {
            int n = 0;
            string address;
            while ((address = TSI.GetIPAddress(ref n)) != null)
            {
                CommandRedisLoadOnSave(address);
            }
        }

        /// <summary>
        /// Unlike the TSI overload, this passes the address to CommandRedis without a
        /// ValidIPv4String check.
        /// </summary>
        public static void SendLoadOnSaveCommand(string IPAdddress)
        {
            CommandRedisLoadOnSave(IPAdddress);
        }

        public static void CommandRedisLoadOnSave(string IPAddress)
        {
            CommandRedis(IPAddress, "loadonsave", "");
        }

        /// <summary>
        /// Offline entries pass unconditionally. An online entry passes only when
        /// Utils.StringIsPopulated accepts SelectedConfig[0]; the other slots are not consulted.
        /// </summary>
        public static bool ValidateTSISelectedConfig(TSIOpenSettings TSI, bool ShowMessage = false)
        {
            if (!TSI.AssumeOnline)
            {
                return true;
            }
            if (TSI.SelectedConfig != null && Utils.StringIsPopulated(TSI.SelectedConfig[0]))
            {
                return true;
            }
            else
            {
                if (ShowMessage)
                {
                    MessageBox.Show(string.Format("Active TSI {0} has no selected configuration ", TSI.TSIName), "TSI current configuration error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return false;
            }
        }

        /// <summary>
        /// Reports true when Config._SendCFGToRedis is off, since LoadTSISettings then skips the
        /// file; otherwise it is true only if the file exists.
        /// </summary>
        public static bool ValidateTSIListFile()
        {
            if (!Config._SendCFGToRedis)
            {
                return true;
            }
            return File.Exists(Config.TsiListFilePath);
        }

        /// <summary>
        /// BackupTSIs and RestoreTSIs differ only in which Tsi4000Backup method is handed to
        /// TransferConfigurations as the per-address action.
        /// </summary>
        public static void BackupTSIs(TSIOpenSettingsList LocalSettings, frmTallySystem ts = null)
        {
            Tsi4000Backup backup = new Tsi4000Backup();
            TransferConfigurations(LocalSettings, backup.Backup, ts);
        }

        public static void RestoreTSIs(TSIOpenSettingsList LocalSettings, frmTallySystem ts = null)
        {
            Tsi4000Backup backup = new Tsi4000Backup();
            TransferConfigurations(LocalSettings, backup.Restore, ts);
        }
        /// <summary>
        /// Transfer step used in both directions: it receives one TSI address, the remote tc2
        /// directory and the local folder for that address.
        /// </summary>
        public delegate void TransferDelegate(string IPAddress, string remotePath, string localPath, frmTallySystem ts);

        /// <summary>
        /// For each online entry and each of its valid addresses, uses a local folder named after
        /// the address under Config.BackupFilesFolder, creating it if needed. It then calls
        /// transfer with TsiSSH.default_tc2_directory as the remote path. Example: an entry with
        /// both slots valid gives two folders and two transfer calls. No Config._SendCFGToRedis
        /// check is made here.
        /// </summary>
        public static void TransferConfigurations(TSIOpenSettingsList LocalSettings, TransferDelegate transfer, frmTallySystem ts = null)
        {

            foreach (TSIOpenSettings settings in LocalSettings.List)
            {
                if (settings.AssumeOnline)
                {
                    int n = 0;
                    string address;
                    while ((address = settings.GetIPAddress(ref n)) != null)
                    {
                        string path = Utils.ExtendPath(Config.BackupFilesFolder, address);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        // Checked again after creation, so transfer runs only against a folder
                        // that exists.
                        if (Directory.Exists(path))
                        {
                            transfer(address, TsiSSH.default_tc2_directory, path, ts);
                        }
                    }
                }
            }

        }
    }
}
