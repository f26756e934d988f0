using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using TallyConsoleApplication.SecureConnect;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Platform and credential part of a TSI list entry. The per-address credentials (AES key and
    /// IV, and the encrypted root, user and redis passwords, all hex text) live in the
    /// TSIKeyDictionary tables, which are never written to the TSI list file: after loading the
    /// list, updateTSISettingsDictionaries rebuilds them, and they are filled again from the TSI
    /// or the operator when first needed.
    /// </summary>
    public partial class TSIOpenSettings : TSIKeyDictionary
    {
        /// <summary>
        /// The unit is a BCS platform (other default user and remote paths).
        /// </summary>
        public bool PlatformIsBCS { get; set; }

        /// <summary>
        /// Passwords entered in the TSI settings dialog for the two addresses, protected with
        /// SetPw.
        /// </summary>
        public string Tsi1Password { get; set; }
        public string Tsi2Password { get; set; }

        private bool? _dictionaryUserBCS;

        public static void updateTSISettingsDictionaries(ref TSIOpenSettingsList settingsList)
        {
            if (settingsList == null || settingsList.List == null)
                return;

            foreach (TSIOpenSettings settings in settingsList.List)
            {
                if (settings != null)
                    settings.UpdateDictionaries();
            }
        }

        /// <summary>
        /// True when either valid address answers a ping.
        /// </summary>
        public static bool SetOnlineIfPingable(string ipAddress1, string ipAddress2)
        {
            if (PhysicalSessionFile.ValidIPv4String(ipAddress1) && Pinger.PingHost(ipAddress1))
                return true;
            if (PhysicalSessionFile.ValidIPv4String(ipAddress2) && Pinger.PingHost(ipAddress2))
                return true;
            return false;
        }

        /// <summary>
        /// Protects a password for storage in the TSI list with the Windows data protection API
        /// (current user, the address as additional entropy); returns hex text.
        /// </summary>
        public static string SetPw(string ipAddress, string pw)
        {
            if (string.IsNullOrEmpty(pw))
                return "";
            byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(pw),
                                                  Encoding.UTF8.GetBytes(ipAddress ?? ""),
                                                  DataProtectionScope.CurrentUser);
            return Utils.ByteArrayToHexString(cipher, false);
        }

        /// <summary>
        /// User name of a credential type on this unit's platform.
        /// </summary>
        public string GetRootUserName(CredentialType type)
        {
            UpdateDictionaries();
            string user;
            return DictionaryUser.TryGetValue(type, out user) ? user : "";
        }

        public string Get_TsiKey(string ipAddress) { return GetValue(ipAddress, CredentialType.KEY); }
        public string Get_TsiIv(string ipAddress) { return GetValue(ipAddress, CredentialType.IV); }
        public string Get_TsiRoot(string ipAddress) { return GetValue(ipAddress, CredentialType.ROOT); }
        public string Get_TsiUser(string ipAddress) { return GetValue(ipAddress, CredentialType.USER); }
        public string Get_TsiRedis(string ipAddress) { return GetValue(ipAddress, CredentialType.REDIS); }

        public void Set_TsiKey(string ipAddress, string value) { SetValue(ipAddress, CredentialType.KEY, value); }
        public void Set_TsiIv(string ipAddress, string value) { SetValue(ipAddress, CredentialType.IV, value); }
        public void Set_TsiRoot(string ipAddress, string value) { SetValue(ipAddress, CredentialType.ROOT, value); }
        public void Set_TsiUser(string ipAddress, string value) { SetValue(ipAddress, CredentialType.USER, value); }
        public void Set_TsiRedis(string ipAddress, string value) { SetValue(ipAddress, CredentialType.REDIS, value); }

        /// <summary>
        /// Whether the encrypted password of this type is known for the address.
        /// </summary>
        public bool Get_TsiCredential(CredentialType type, string ipAddress)
        {
            return !string.IsNullOrEmpty(GetValue(ipAddress, type));
        }

        /// <summary>
        /// The user name and the encrypted password (hex) of this type for the address.
        /// </summary>
        public bool Get_TsiCredential(CredentialType type, string ipAddress, out string user, out string cipher)
        {
            cipher = GetValue(ipAddress, type);
            user = GetRootUserName(type);
            if (string.IsNullOrEmpty(cipher))
            {
                cipher = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the encrypted password (hex) of this type for the address; a user name other
        /// than the platform default replaces it for this unit.
        /// </summary>
        public void Set_TsiCredential(CredentialType type, string ipAddress, string user, string cipher)
        {
            SetValue(ipAddress, type, cipher);
            if (!string.IsNullOrEmpty(user))
                DictionaryUser[type] = user;
        }

        private string GetValue(string ipAddress, CredentialType type)
        {
            Dictionary<CredentialType, string> table = TableFor(ipAddress);
            string value;
            if (table != null && table.TryGetValue(type, out value))
                return value;
            return null;
        }

        private void SetValue(string ipAddress, CredentialType type, string value)
        {
            Dictionary<CredentialType, string> table = TableFor(ipAddress);
            if (table != null)
                table[type] = value;
            else
                Trace.LogError("TSI " + TSIName + ": no address " + ipAddress + " for credential " + type.ToString());
        }

        private Dictionary<CredentialType, string> TableFor(string ipAddress)
        {
            UpdateDictionaries();
            Dictionary<CredentialType, string> table;
            if (!string.IsNullOrEmpty(ipAddress) && DictionaryFromIPAddress.TryGetValue(ipAddress, out table))
                return table;
            return null;
        }

        /// <summary>
        /// Creates the tables when missing and maps the current addresses to them (the addresses
        /// can be edited in the TSI list).
        /// </summary>
        private void UpdateDictionaries()
        {
            if (DictionaryTsi1Key == null)
                DictionaryTsi1Key = new Dictionary<CredentialType, string>();
            if (DictionaryTsi2Key == null)
                DictionaryTsi2Key = new Dictionary<CredentialType, string>();

            if (DictionaryUser == null || _dictionaryUserBCS != PlatformIsBCS)
            {
                _dictionaryUserBCS = PlatformIsBCS;
                DictionaryUser = new Dictionary<CredentialType, string>();
                DictionaryUser[CredentialType.ROOT] = PlatformIsBCS ? Constants.bcs_default_user_root : Constants.tsi4000_default_user_root;
                DictionaryUser[CredentialType.USER] = PlatformIsBCS ? Constants.bcs_default_user_root : Constants.tsi4000_default_user_user;
                DictionaryUser[CredentialType.REDIS] = Constants.tsi4000_default_user_redis;
            }

            if (DictionaryPrompt == null)
            {
                DictionaryPrompt = new Dictionary<CredentialType, string>();
                DictionaryPrompt[CredentialType.KEY] = "key";
                DictionaryPrompt[CredentialType.IV] = "initialization vector";
                DictionaryPrompt[CredentialType.ROOT] = "root password";
                DictionaryPrompt[CredentialType.USER] = "user password";
                DictionaryPrompt[CredentialType.REDIS] = "redis password";
            }

            Dictionary<string, Dictionary<CredentialType, string>> fromIP = new Dictionary<string, Dictionary<CredentialType, string>>();
            if (!string.IsNullOrEmpty(IPAddress1))
                fromIP[IPAddress1] = DictionaryTsi1Key;
            if (!string.IsNullOrEmpty(IPAddress2) && !fromIP.ContainsKey(IPAddress2))
                fromIP[IPAddress2] = DictionaryTsi2Key;
            DictionaryFromIPAddress = fromIP;
        }
    }
}
