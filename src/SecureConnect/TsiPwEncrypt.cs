/*
 * Obtains credentials for each TSI address and keeps passwords only as hex AES ciphertext in its
 * TSIOpenSettings record. GetPassword is the entry point: it prefers a default credential,
 * otherwise ensures a key and IV exist, then decrypts a stored credential or prompts, encrypts and
 * saves one. GetRootPassword creates the key and IV by SHA-512 hashing two values read over SSH
 * with the entered root password. Passwords can also come from an exported file, decrypted with a
 * key pair derived from a serial number. Every root credential obtained is passed to
 * SetupSystemTallyPath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.SSH_handler;
using static TallyConsoleApplication.Constants;
using static TallyConsoleApplication.TsiAuthenticate;
using static TallyConsoleApplication.Utils;

namespace TallyConsoleApplication.SecureConnect
{
    public class TsiPwEncrypt
    {
        /// <summary>
        /// Pairs a text name with an integer id; used to build InterfaceIdinitTable.
        /// </summary>
        public class KeyValuePair
        {
            public string name;
            public int id;
            public KeyValuePair(string s, int n) { name = s; id = n; }
        }

        /// <summary>
        /// Maps the digit strings "0" to "4" to the ids 0 to 4.
        /// </summary>
        static private KeyValuePair[] InterfaceIdinitTable = new KeyValuePair[]
        {
            new KeyValuePair("0", 0),
            new KeyValuePair("1", 1),
            new KeyValuePair("2", 2),
            new KeyValuePair("3", 3),
            new KeyValuePair("4", 4),
        };


        /// <summary>
        /// GetPassword
        ///   gets the key,iv and any required credentials for AES encryption/decryption
        /// </summary>
        /// <param name="type"> credential type </param>
        /// <param name="IPAddress"> ip address </param>
        /// <param name="user"> returned user name  </param>
        /// <param name="pw"> returned password </param>
        /// <returns></returns>

        public bool GetPassword(string IPAddress, out string user, out string pw, CredentialType type)
        {
            // Both outs start empty, so every early return leaves them defined; callers must treat
            // false as no credential.
            user = pw = "";
            TSIOpenSettings TSI = null;
            // module holds the last checkpoint reached, so the outer catch can report which step
            // threw.
            string module = __LINE__(36);

            WriteDebugOutput(IPAddress,__FUNCTION__("GetPassword"),__LINE__(38));
            try
            {
                module = __LINE__(43);

                // The settings record for this address holds the key, IV and every stored
                // credential; without it nothing can be decrypted, so the method stops here.
                if ((TSI = frmTallySystem.GetTsiByIP(IPAddress)) == null)
                {
                    WriteStackTraceForDebug("Unknown TSI error");
                    WriteErrorLog("Unknown TSI (Add TSI list or credentials usage change required) ", __FUNCTION__("GetPassword"),__LINE__(48), ErrorLogMode.ALL);
                    WriteDebugOutput("Unknown TSI at " + IPAddress + " (enter to TSI list or change credentials usage?)",__FUNCTION__("GetPassword"),__LINE__(49));
                    return false;
                }

                module = __LINE__(53);

                // A default credential from TsiAuthenticate takes precedence over anything stored
                // or prompted for, and it is returned without any encryption step.
                if (TsiAuthenticate.GetDefaultCredential(type,TSI.PlatformIsBCS,ref user,ref pw))
                {
                    WriteDebugOutput("using default pw of type " + type.ToString(),__FUNCTION__("GetPassword"),__LINE__(57));

                    // For a root credential, SetupSystemTallyPath is run with it before returning,
                    // as on every later path that yields a root credential.
                    if (type == CredentialType.ROOT)
                    {
                        new TsiSSH().SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);
                    }
                    return true;
                }

                module = __LINE__(65);

                // All five values must be present for this address; if any one is missing, the key
                // and IV may not exist yet, so GetRootPassword is run to create them.
                bool root = !String.IsNullOrEmpty(TSI.Get_TsiKey(IPAddress));                   // key
                bool iv = !String.IsNullOrEmpty(TSI.Get_TsiIv(IPAddress));                      // initialization vecctor
                bool user_root = !String.IsNullOrEmpty(TSI.Get_TsiRoot(IPAddress));             // root user credential
                bool user_user = !String.IsNullOrEmpty(TSI.Get_TsiUser(IPAddress));             // redis user credential
                bool redis = !String.IsNullOrEmpty(TSI.Get_TsiRedis(IPAddress));                // redis credential

                WriteDebugOutput("",__FUNCTION__("GetPassword"),__LINE__(74));

                module = __LINE__(76);

                if (!(root && iv && user_root && user_user && redis))
                {
                    WriteDebugOutput("keys not ready",__FUNCTION__("GetPassword"),__LINE__(80));

                    module = __LINE__(82);

                    // GetRootPassword may prompt the operator, derive a new key and IV and store
                    // the root, user and redis values; only its Error result stops here, so Found
                    // and New both continue.
                    if (GetRootPassword(TSI, IPAddress) == Result.Error)
                    {
                        user = pw = "";
                        WriteErrorLog("Error getting primary credential (exit)",__FUNCTION__("GetPassword"),__LINE__(87));
                        return false;
                    }
                }

                module = __LINE__(92);

                   // Key and IV are read again because GetRootPassword may have just written them.
                   bool k = !String.IsNullOrEmpty(TSI.Get_TsiKey(IPAddress));
                   bool v = !String.IsNullOrEmpty(TSI.Get_TsiIv(IPAddress));

                module = __LINE__(97);

                // The check is reported through Valid, but this method does not branch on it.
                Valid(k && v, "TSI connection is insecure (1)", false, LogTarget.ERRLOG,"GetPassword",99);

                module = __LINE__(101);

                // get password of appropriate type

                if (!TSI.Get_TsiCredential(type, IPAddress))
                {
                    // No stored credential of this type: the operator is asked for one, and it is
                    // encrypted and saved so that later calls take the decrypt path below.
                    WriteDebugOutput($"credential type {type.ToString()} not found ",__FUNCTION__("GetPassword"),__LINE__(106));

                    try
                    {
                        Invalid(type == CredentialType.ROOT, "credential not set", true, LogTarget.ERRLOG);

                        module = __LINE__(113);
                        // Only the password is prompted for; the user name comes from the settings
                        // record, and the prompt text is chosen by type from DictionaryPrompt.
                        user = TSI.GetRootUserName(type);
                        pw = PromptForPassword(IPAddress, TSI.DictionaryPrompt[type]);

                        WriteDebugOutput(String.IsNullOrEmpty(pw) ? "no password entered" : "password entered",__FUNCTION__("GetPassword"),__LINE__(119), true);

                        module = __LINE__(121);

                        // An empty result covers a cancel, a file that failed to load (null) and
                        // an empty entry; none of them store anything.
                        if (String.IsNullOrEmpty(pw))
                        {
                            module = __LINE__(125);
                            WriteErrorLog("Invalid/no password for TSI. Encrypt failed",__FUNCTION__("GetPassword"),__LINE__(126));
                            return false;
                        }


                        byte[] cipher;

                        // The password is encrypted with this address's key and IV and stored as
                        // hex; StoreTSISettings then saves the whole settings list, not just this
                        // record.
                        if ((cipher = this.TsiPwAesEncrypt(pw, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress), 256)) != null)
                        {
                            module = __LINE__(131);
                            TSI.Set_TsiCredential(type, IPAddress, user, Utils.ByteArrayToHexString(cipher, false));
                            TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList);
                            if (type == CredentialType.ROOT)
                            {
                                new TallyConsoleApplication.SSH_handler.TsiSSH().SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);
                            }
                        }
                        else
                        {
                            module = __LINE__(139);
                            WriteErrorLog("encrypt failed",__FUNCTION__("GetPassword"),__LINE__(140));
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while prompting or encrypting clears both outs and yields
                        // false instead of propagating.
                        user = pw = "";
                        WriteErrorLog("encrypt failed: " + ex.Message,__FUNCTION__("GetPassword"),__LINE__(147));
                        Trace.WriteException(ex);

                        return false;
                    }

                }
                else
                {
                    try
                    {
                        module = __LINE__(156);

                        // Stored credential path: the second value read is the hex ciphertext,
                        // which is decoded and decrypted with the same key and IV that encrypted
                        // it.
                        if (TSI.Get_TsiCredential(type, IPAddress, out user, out pw))
                        {
                            module = __LINE__(159);
                            byte[] cipher = Utils.HexStringToByteArray(pw);

                            module = __LINE__(162);
                            pw = TsiPwAesDecrypt(cipher, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress),__FUNCTION__("GetPassword"),__LINE__(163));

                            module = __LINE__(165);

                            if (type == CredentialType.ROOT)
                            {
                               module = __LINE__(168);
                               new TallyConsoleApplication.SSH_handler.TsiSSH().SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);
                            }
                        }
                        else
                        {
                            WriteErrorLog($"credential type {type.ToString()} not found (exit) ",__FUNCTION__("GetPassword"),__LINE__(175));
                            return false;
                        }

                    }
                    catch (Exception ex)
                    {
                        // The log shows the module checkpoint, which tells whether decoding,
                        // decrypting or the SSH setup failed.
                        user = pw = "";
                        WriteErrorLog("Credential not found: " + module,__FUNCTION__("GetPassword"),__LINE__(182));
                        Trace.WriteException(ex);

                        return false;
                    }
                }

                // A credential with only one of its two parts is logged, and the return below is
                // false for it.
                if ((string.IsNullOrEmpty(user)) || String.IsNullOrEmpty(pw))
                {
                    WriteErrorLog("credential incomplete ",__FUNCTION__("GetPassword"),__LINE__(190));
                }

                WriteDebugOutput($"returning user/pw {user}/******** ",__FUNCTION__("GetPassword"),__LINE__(193));
           
                return !String.IsNullOrEmpty(user) && !String.IsNullOrEmpty(pw);
            }
            catch (Exception ex)
            {
                // Failures outside the inner handlers are logged with the checkpoint and then
                // rethrown.
                WriteErrorLog($"err={ex.Message} prg={module} (exception) ",__FUNCTION__("GetPassword"),__LINE__(201));
                Trace.WriteException(ex);
                throw;
            }

        }


        /// <summary>
        /// Maps the dialog's three outcomes to a password: Yes returns the typed text, No loads an
        /// exported credential file, and anything else marks this TSI offline and saves that.
        /// Returns an empty string when nothing was obtained, or null when the chosen file could
        /// not be loaded.
        /// </summary>
        private string PromptForPassword(string ipAddress,string  pwTypeName)
        {
            TSIOpenSettings TSI = frmTallySystem.GetTsiByIP(ipAddress);
         
            // display dialog for credential
            Password_Dialog dlg = new Password_Dialog();

            // put the credential type in the password prompt

            dlg.TSIPw_Prompt_label.Text = string.Format("Enter {0} for TSI-4000 ({1}) at {2} ", pwTypeName,TSI.TSIName, ipAddress);

            DialogResult rc = dlg.ShowDialog();

            // No is the dialog's choice for loading a credential file instead of typing a
            // password.
            if (rc == DialogResult.No)
            {
                // credentials file was selected

                OpenFileDialog fileDialog = new OpenFileDialog();

                fileDialog.AutoUpgradeEnabled = true;
                fileDialog.AddExtension = true;
                fileDialog.CheckFileExists = true;
                fileDialog.CheckPathExists = true;
                fileDialog.DefaultExt = "json";
                fileDialog.Filter = "TC3.6 TSI-4000 credential export (*.json)|*.json|All files (*.*)|*.*";

                // If the file dialog is cancelled, control falls through to the empty-string
                // return at the end.
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    return DecryptCredential(fileDialog.FileName);
                }
            }
            else if (rc == DialogResult.Yes)
            {
                // return entered password
                return dlg.TSIPw_Entry_textBox.Text;
            }
            else
            {
                // mark tsi as being offline
                TSI.AssumeOnline = false;

                // save the settings
                TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList);

                ///
                /// report to operator
                ///

                MessageBox.Show(
                    string.Format("TSI(s) {0} is now assumed offline.\n 'Edit TSI List' {1}after the TSI is connected",
                       TSI.TSIName,
                       (Config.CredentialsRefreshEnable) ? "or 'Set Up TSI Passwords' " : ""),
                   "Password acquisition canceled",
                   MessageBoxButtons.OK, MessageBoxIcon.Error);

            }


            // Reached after a cancelled file dialog or the offline branch; callers treat the empty
            // string as no password.
            return "";
        }


        /// <summary>
        /// LoadCredential yields the hex ciphertext and the value used as the serial number for
        /// TsiPwRootPwDecrypt. rc stays null if the file cannot be loaded.
        /// </summary>
        private string DecryptCredential(string filename)
        {
            CredentialShare credential = new CredentialShare("TSI-Serial#-");
            string sigdata, procdata;

            string rc = null;


            if (credential.LoadCredential(filename, out sigdata, out procdata))
            {
                rc = TsiPwRootPwDecrypt(Utils.HexStringToByteArray(sigdata), procdata);

            }
            return rc;
        }



        /// <summary>
        /// CheckCredentials
        ///   called to fetch and display credentials on load user prompt
        /// </summary>

        public void CheckCredentials(TSIOpenSettings tsi)
        {
            string user, pw;

            // A TSI marked offline, for example after a cancelled prompt, is skipped, so the
            // operator is not asked again.
            if (!tsi.AssumeOnline)
            {
                return;
            }


            TsiPwEncrypt pwe = new TsiPwEncrypt();


            // Each configured address has its own key, IV and credentials, so both are handled.
            // The results are discarded; the calls are made for their prompting and storing.
            if (!String.IsNullOrEmpty(tsi.IPAddress1))
            {
                pwe.GetRootPassword(tsi, tsi.IPAddress1, out user, out pw);
            }

            if (!String.IsNullOrEmpty(tsi.IPAddress2))
            {
                pwe.GetRootPassword(tsi, tsi.IPAddress2, out user, out pw);
            }
        }

      
        /// <summary>
        /// GetRootPassword
        ///   fetches and parses the credential file from the TSI-4000
        /// </summary>
        /// <param name="tsi"></param>
        /// <param name="IPAddress"></param>
        /// <returns></returns>

        public Result GetRootPassword(TSIOpenSettings tsi, string IPAddress)
        {
            // Same as the four-argument overload, with the user and password discarded.
            return GetRootPassword(tsi, IPAddress, out _, out _);
        }


        /// <summary>
        /// Returns Found when a default or stored root credential exists, and New after prompting
        /// for the root password and creating the key, IV and stored credentials. Returns Error
        /// when no password is entered or the JSON credential record has too few fields.
        /// SetupSystemTallyPath runs with the root credential before Found or New is returned.
        /// </summary>
        public Result GetRootPassword(TSIOpenSettings TSI, string IPAddress, out string user, out string pw)
        {
            string module = __LINE__(293);

            try
            {
                user = pw = "";
                TsiSSH ts = new TallyConsoleApplication.SSH_handler.TsiSSH();

                module = __LINE__(301);

                // if root credential is externally defined use that
                if (TsiAuthenticate.GetDefaultCredential(CredentialType.ROOT, TSI.PlatformIsBCS, ref user, ref pw))
                {
                    ts.SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);
                    return Result.Found;
                }


                // current scheme uses a single root credential 

                CredentialType type = CredentialType.ROOT;

                WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(317));

                module = __LINE__(319);

                // A stored root credential is decrypted with the existing key and IV, so no prompt
                // is needed.
                if (TSI.Get_TsiCredential(type, IPAddress, out string tmpUser, out string tmpClipher))
                {
                    module = __LINE__(323);
                    WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(324));
                    byte[] cipher = Utils.HexStringToByteArray(tmpClipher);
                    user = tmpUser;
                    pw = this.TsiPwAesDecrypt(cipher, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress),__FUNCTION__("GetRootPassword"),__LINE__(327));
                    ts.SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);
                    return Result.Found;

                }

                WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(335));

                module = __LINE__(337);

                string pwStr;
                {
                    // No stored root credential exists, so the operator supplies one.
                    pwStr = PromptForPassword(IPAddress, TSI.DictionaryPrompt[type]);

                    WriteDebugOutput(String.IsNullOrEmpty(pwStr) ? "no password entered" : "password entered",__FUNCTION__("GetRootPassword"),__LINE__(341), true);

                    if (!String.IsNullOrEmpty(pwStr))
                    {
                        WriteDebugOutput("password entered",__FUNCTION__("GetRootPassword"),__LINE__(345));
                        user = TSI.GetRootUserName(type);
                        pw = pwStr;

                        module = __LINE__(352);


                        // The entered credentials are used to read two values over SSH; both must
                        // be non-empty, since they seed the key and IV.
                        string info = ts.GetSystemSecretInfo(IPAddress, user, pw);
                        string sn = ts.GetSystemSerialNumber(IPAddress, user, pw);

                        Invalid(!string.IsNullOrEmpty(info), "null key (1)", true, LogTarget.ERRLOG);
                        Invalid(!string.IsNullOrEmpty(sn), "null key (2)", true, LogTarget.ERRLOG);

                        module = __LINE__(359);

                        // Key and IV are the SHA-512 hex digests of these values. TsiPwAesEncrypt
                        // passes them through ConcatenateString with 64 and 32 and expects 32 and
                        // 16 bytes after hex decoding.
                        TSI.Set_TsiKey(IPAddress, Sha512Hash(info));
                        TSI.Set_TsiIv(IPAddress, Sha512Hash(sn));

                        // Identical hashes would mean both seeds were equal, which is rejected as
                        // unexpected.
                        Invalid(TSI.Get_TsiKey(IPAddress) != TSI.Get_TsiIv(IPAddress), "hashes are unexpectedly identical", true, LogTarget.ERRLOG);

                        module = __LINE__(366);

                        // The root password is stored as hex ciphertext under the new key and IV.
                        byte[] cipher = this.TsiPwAesEncrypt(pw, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress), 256);

                        module = __LINE__(371);

                        if (Valid(cipher != null, "Encrypt fail",__FUNCTION__("GetRootPassword"),__LINE__(373)))
                        {
                            
                            WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(375));
                            TSI.Set_TsiRoot(IPAddress, Utils.ByteArrayToHexString(cipher, false));
                        }
                        else
                        {
                            WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(380));
                        }



                        module = __LINE__(383);
                        ts.SetupSystemTallyPath(IPAddress, TSI.PlatformIsBCS, user, pw);

                        module = __LINE__(387);

                        TsiAuthenticate auth = new TsiAuthenticate();

                        module = __LINE__(390);

                        // The JSON credential record decides the next step. Three or more fields
                        // give the user and redis values, and null is treated as an older TSI
                        // without the record. A shorter record is an error.
                        string[] updated = auth.ExtractJsonCredentialRecord(IPAddress,null);


                        // NEW SCHEME - extract credentials from json

                        if (updated != null && updated.Length >= 3)
                        {
                            module = __LINE__(394);
                            WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(395));

                            // Fields 1 and 2 are stored as returned, without being encrypted here.
                            TSI.Set_TsiUser (IPAddress, updated[1]);
                            TSI.Set_TsiRedis(IPAddress, updated[2]);
                        }
                        else if (updated == null)
                        {
                            /* older TSIs do not contain root credentials */

                            module = __LINE__(401);
                            WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(402));

                            // GetDefaultCredential overwrites tmpUser and tmpClipher through ref.
                            // If a default exists, pw is encrypted under the key and IV and stored
                            // in the user slot; otherwise only a log entry is written.
                            if (TsiAuthenticate.GetDefaultCredential(CredentialType.USER, TSI.PlatformIsBCS, ref tmpUser, ref tmpClipher))
                            {
                                WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(405));

                                if( (cipher = TsiPwAesEncrypt(pw, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress), 256)) != null)
                                {
                                    module = __LINE__(408);
                                    WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(409));
                                    TSI.Set_TsiUser(IPAddress, Utils.ByteArrayToHexString(cipher, false));
                                }
                            }
                            else
                            {
                                WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(415));
                                WriteErrorLog($"Credential files not found on TSI-4000 - will use default user credential ",__FUNCTION__("GetRootPassword"),__LINE__(416));
                            }


                            module = __LINE__(420);
                            WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(421));

                            // Same handling for the redis slot, again encrypting pw.
                            if (TsiAuthenticate.GetDefaultCredential(CredentialType.REDIS, TSI.PlatformIsBCS, ref tmpUser, ref tmpClipher))
                            {
                                WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(425));
                                if ((cipher = TsiPwAesEncrypt(pw, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress), 256)) != null)
                                {
                                    module = __LINE__(428);
                                    WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(429));
                                    TSI.Set_TsiRedis(IPAddress, Utils.ByteArrayToHexString(cipher, false));
                                }
                            }
                            else
                            {
                                WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(435));
                                WriteErrorLog($"Credential files not found on TSI-4000 - will use default redis credential ",__FUNCTION__("GetRootPassword"),__LINE__(436));
                            }
                        }
                        else
                        {
                            // A short record clears both outs and returns before the settings list
                            // is saved.
                            user = "";
                            pw = "";

                            WriteDebugOutput("Error",__FUNCTION__("GetRootPassword"),__LINE__(444));
                            MessageBox.Show($"Credentials not found on TSI-4000 at {IPAddress} ",
                                  "TSI-4000 Credentials error",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                            WriteDebugOutput("Credential files not found on TSI-4000",__FUNCTION__("GetRootPassword"),__LINE__(446));
                            return Result.Error;

                        }


                        WriteDebugOutput("Storing Credentials",__FUNCTION__("GetRootPassword"),__LINE__(450));

                        module = __LINE__(452);
                       // Key, IV, root and any user and redis values are saved together.
                       TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList);



                        // check for user pw

                        module = __LINE__(458);

                        // If stored, the user and redis ciphertexts are each decrypted once here;
                        // the plaintext is not kept.
                        if (TSI.Get_TsiCredential(CredentialType.USER, IPAddress, out tmpUser, out tmpClipher))
                        {
                            WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(461));

                            module = __LINE__(462);
                            cipher = Utils.HexStringToByteArray(tmpClipher);

                            module = __LINE__(464);

                            this.TsiPwAesDecrypt(cipher, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress),__FUNCTION__("GetRootPassword"),__LINE__(465));
                        }
                        

                        //  redis pw, see if already set

                        module = __LINE__(468);

                        if (TSI.Get_TsiCredential(CredentialType.REDIS, IPAddress, out tmpUser, out tmpClipher))
                        {
                            module = __LINE__(471);
                            WriteDebugOutput("",__FUNCTION__("GetRootPassword"),__LINE__(472));
                            cipher = Utils.HexStringToByteArray(tmpClipher);
                            this.TsiPwAesDecrypt(cipher, TSI.Get_TsiKey(IPAddress), TSI.Get_TsiIv(IPAddress),__FUNCTION__("GetRootPassword"),__LINE__(474));

                        }

                        module = __LINE__(477);
                        // New tells GetPassword that fresh credentials were created; it continues
                        // just as for Found.
                        return Result.New;

                    }
                    else
                    {
                        WriteDebugOutput("No password entered",__FUNCTION__("GetRootPassword"),__LINE__(485));
                        user = "";
                        pw = "";

                        return Result.Error;

                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced with the checkpoint and rethrown, so callers still see the
                // failure.
                Trace.WriteException(ex,__FUNCTION__("GetRootPassword"),module);
                throw;
            }
        }


        /// <summary>
        /// Returns an empty string for every credential type.
        /// </summary>
        public static string GetTsiPassword(CredentialType type)
        {
            return "";
        }


        /// <summary>
        /// Derives the key pair for exported credential files through MakeByteArrayValue: a 32-byte
        /// key from a constant phrase and a 16-byte IV from the serial number written twice. The
        /// same serial number always gives the same pair, which lets TsiPwRootPwDecrypt undo
        /// TsiPwRootPwEncrypt.
        /// </summary>
        private static void TsiTsiPwRootPwSetup(TsiPwEncrypt pwe, string serialNo, out byte[] key, out byte[] iv)
        {
           key = pwe.MakeByteArrayValue("ROOT_PW_KEY_PHRASE_PLACEHOLDER" ,32);
           iv = pwe.MakeByteArrayValue(serialNo + serialNo,16);
        }

        public static byte[] TsiPwRootPwEncrypt(string text, string serialNo)
        {
            byte[] key, iv;
            TsiPwEncrypt pwe = new TsiPwEncrypt();

            TsiTsiPwRootPwSetup(pwe, serialNo, out key, out iv);

            // The text is filled with '~' through StringPad because Encrypt runs without padding;
            // the cipher is what is returned.
            byte[] cipher = Encrypt(StringPad(text, "~", 32), key, iv, 256,true);

            string plain = StringStrip(Decrypt(cipher, key, iv, 256,true), "~");


            return cipher;
        }

     public   static string TsiPwRootPwDecrypt(byte[] cipher, string serialNo)
        {
       

            byte[] key, iv;
            TsiPwEncrypt pwe = new TsiPwEncrypt();

            TsiTsiPwRootPwSetup(pwe, serialNo, out key, out iv);

            // Decrypts with the same derived pair and strips the '~' fill.
            return StringStrip(Decrypt(cipher, key, iv, 256, true), "~");

        }


        /// <summary>
        /// Encrypt Cipher using AES etc
        /// </summary>

        public byte[] TsiPwAesEncrypt(string text, string key, string iv, int keysize = 256)
        {
            //using AES CBC mode of encryption 

            if(Invalid(!string.IsNullOrEmpty(key),"null key (3)",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(49)))
            {
                return null;
            }

            if (Invalid(!string.IsNullOrEmpty(iv),"null key (4)",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(52)))
            {
                return null;
            }

            // The key string is passed through ConcatenateString with 64 and hex-decoded; 64 hex
            // digits give the 32 bytes AES-256 needs, and the check logs if they don't.
            key = ConcatenateString(key,64);
            byte[] key_b = Utils.HexStringToByteArray(key);
            Valid(key_b.Length == 32, "key must be 32 bytes",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(59));

            // Likewise, 32 hex digits give the 16-byte IV, one AES block.
            iv = ConcatenateString(iv, 32);
            byte[] iv_b = Utils.HexStringToByteArray(iv);
            Valid(iv_b.Length == 16, "iv must be 16 bytes",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(65));

            // Encrypt runs with padding off, so the plaintext is filled with '~' through
            // StringPad; decryption strips the fill again.
            text = StringPad(text, "~", 32);

            // Encrypt plain text
            byte[] cipher = Encrypt(text, key_b, iv_b, keysize,true);
            if (Invalid(cipher != null,"encrypt fail",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(71)))
            {
                return null;
            }

            PrintEncyption("Encrypted",text, cipher, key_b, iv_b,__FUNCTION__("TsiPwAesEncrypt"),__LINE__(74));

            // Decrypt cipherA 
            string plain_res = Decrypt(cipher, key_b, iv_b, keysize,true);
            // The cipher is decrypted straight back and compared with the unfilled text. A
            // mismatch is only reported; the cipher is returned either way.
            plain_res = StringStrip(plain_res, "~");

            PrintEncyption("Readback",cipher, plain_res, key_b, iv_b,__FUNCTION__("TsiPwAesEncrypt"),__LINE__(80));

            // verify decrypted equals plaintext
            Valid(plain_res == StringStrip(text, "~"), "Encrypt error",__FUNCTION__("TsiPwAesEncrypt"),__LINE__(82),false,LogTarget.ERRLOG);

            return cipher;
        }

        /// <summary>
        /// Undoes TsiPwAesEncrypt, preparing the key and IV strings the same way. fnc and line name
        /// the caller in the PrintEncyption log entry.
        /// </summary>
        public string TsiPwAesDecrypt(byte[] cipher, string key, string iv, string fnc, string line, int keysize = 256)
        {
            //using AES CBC mode of encryption 

            Valid(cipher.Length % 32 == 0, "Plain text length must be multiple of 32 bytes",  __FUNCTION__("TsiPwAesDecrypt"),__LINE__(94),false,LogTarget.ERRLOG);

              // Ciphertext from TsiPwAesEncrypt is expected in whole 32-byte units, matching the
              // '~' fill; the length check above only reports.
              key = ConcatenateString(key, 64);
            byte[] key_b = Utils.HexStringToByteArray(key);
            Valid(key_b.Length == 32, "key must be 32 bytes",__FUNCTION__("TsiPwAesDecrypt"),__LINE__(102));

           iv = ConcatenateString(iv, 32);
            byte[] iv_b = Utils.HexStringToByteArray(iv);
            Valid(iv_b.Length == 16, "iv must be 16 bytes",__FUNCTION__("TsiPwAesDecrypt"),__LINE__(108));

            // Decrypt cipher A and
            string plain_res = Decrypt(cipher, key_b, iv_b, keysize,true);
            // The '~' fill is removed so the caller gets the original password back.
            plain_res = StringStrip(plain_res, "~");
            PrintEncyption("Decrypted",cipher, plain_res, key, iv,fnc,line);

            return plain_res;
        }



        /// <summary>
        /// AES encryption of a string through a CryptoStream. With nopadding set, the written bytes
        /// must fill whole 16-byte blocks or the transform throws.
        /// </summary>
        private static byte[] Encrypt(string plainText, byte[] Key, byte[] IV,int keysize=256, bool nopadding =false)
        {
            byte[] encrypted;
            // Create a new AesManaged.    
            using (AesManaged aes = new AesManaged())
            {
                aes.KeySize = keysize;
                if(nopadding)
                {
                    aes.Padding = PaddingMode.None;
                }

                // Create encryptor
                ICryptoTransform encryptor;
                // A key or IV of the wrong size makes CreateEncryptor throw; that becomes a null
                // return, which callers check.
                try
                {
                    encryptor= aes.CreateEncryptor(Key,IV);
                }
                catch (System.Exception ) 
                { 
                    encryptor = null;
                    return null;
                }

                    // Create MemoryStream    
                using (MemoryStream ms = new MemoryStream())
                {
                    // Create crypto stream using the CryptoStream class. This class is the key to encryption    
                    // and encrypts and decrypts data from any given stream. In this case, we will pass a memory stream    
                    // to encrypt    
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        // Create StreamWriter and write data to a stream    
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            // StreamWriter encodes as UTF-8 here, so a non-ASCII character takes
                            // more than one byte.
                            sw.Write(plainText);
                        }

                            // Read after the writer is disposed, because that disposal closes the
                            // CryptoStream, which flushes the final block into ms.
                            encrypted = ms.ToArray();
                        
                    }
                }
            }
            // Return encrypted data    
            return encrypted;
        }
        /// <summary>
        /// Reverse of Encrypt. Returns an empty string for a null cipher and null when reading
        /// fails. A key or IV of the wrong size throws from CreateDecryptor, which is not guarded.
        /// </summary>
        private static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV,int keysize = 256, bool nopadding=false)
        {
            if( Invalid (cipherText != null,"unexpectedly null cipher",__FUNCTION__("Decrypt"),__LINE__(169)) )
            {
                return "";
            }

            string plaintext = null;

            // Create AesManaged    
            using (AesManaged aes = new AesManaged())
            {
                aes.KeySize = keysize;
                if(nopadding)
                {
                    aes.Padding = PaddingMode.None;
                }
                // Create a decryptor    
                ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV);
                
                // Create the streams used for decryption.    
                using (MemoryStream ms = new MemoryStream(cipherText))
                {
                    // Create crypto stream    
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        // Read crypto stream    
                        try
                        {
                            using (StreamReader reader = new StreamReader(cs))
                                plaintext = reader.ReadToEnd();
                        }
                        catch (Exception ex)
                        {
                            // Read errors, such as a wrong key when padding is on, are written to
                            // the console and leave plaintext null.
                            System.Console.WriteLine(ex.Message);
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// MakeByteArrayValue
        ///   return n-bit key from hash
        /// </summary>
        /// <param name="s"></param>

        public byte[] MakeByteArrayValue(string s, int byte_length)
        {
            // Takes byte_length*2 hex digits of the SHA-512 digest of s through ConcatenateString
            // and decodes them at two digits per byte: 32 gives 64 digits and 32 bytes, and 16
            // gives 32 digits and 16 bytes.
            return Utils.HexStringToByteArray(Utils.ConcatenateString(this.Sha512Hash(s), byte_length * 2));
        }


        /// <summary>
        /// Sha512Hash
        ///   does SHA512 hash
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string Sha512Hash(string plainText)
        {
            SHA512 sha512 = System.Security.Cryptography.SHA512.Create();
            string hex;
            // ASCII encoding turns any non-ASCII character into '?', so such inputs hash the same
            // as their '?' forms.
            byte[] text = System.Text.Encoding.ASCII.GetBytes(plainText);

            Console.WriteLine("{0},{1} text characters to hash",plainText.Length,text.Length);
            
            sha512.ComputeHash(text);
            hex = System.BitConverter.ToString(sha512.Hash).ToString();

            // The 64-byte digest is returned as a hex string built by Utils.Byte2HexString.
            hex = Utils.Byte2HexString(sha512.Hash);
            return hex;
        }
    }
}
