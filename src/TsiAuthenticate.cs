using System;
using Newtonsoft.Json;
using TallyConsoleApplication.SecureConnect;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Default TSI credentials and the credential record of the newer credential scheme.
    /// </summary>
    public class TsiAuthenticate
    {
        /// <summary>
        /// Gives the built-in default user and password of a credential type when default
        /// credentials are in use (Config.UseDefaultCredentials) and the usage code enables them
        /// for that type (bit 1 root, bit 2 user, bit 4 redis). Returns false, leaving user and pw
        /// unchanged, when the credential has to come from the stored or prompted credentials.
        /// </summary>
        public static bool GetDefaultCredential(CredentialType type, bool isBCS, ref string user, ref string pw)
        {
            if (!Config.UseDefaultCredentials)
                return false;

            switch (type)
            {
                case CredentialType.ROOT:
                    if ((Config.defaultCredentialsUsageCode & 0x1) == 0)
                        return false;
                    user = isBCS ? Constants.bcs_default_user_root : Constants.tsi4000_default_user_root;
                    pw = isBCS ? Constants.bcs_default_pasword_root : Constants.tsi4000_default_pssword_root;
                    return true;

                case CredentialType.USER:
                    if ((Config.defaultCredentialsUsageCode & 0x2) == 0)
                        return false;
                    user = isBCS ? Constants.bcs_default_user_root : Constants.tsi4000_default_user_user;
                    pw = isBCS ? Constants.bcs_default_pasword_root : Constants.tsi4000_default_pssword_user;
                    return true;

                case CredentialType.REDIS:
                    if ((Config.defaultCredentialsUsageCode & 0x4) == 0)
                        return false;
                    user = Constants.tsi4000_default_user_redis;
                    pw = Constants.tsi4000_default_pssword_redis;
                    return true;

                default:
                    // KEY and IV are derived per unit, never defaults.
                    return false;
            }
        }

        /// <summary>
        /// Splits the JSON credential record of the TSI at IPAddress (a JSON array of strings:
        /// root, user and redis credential) into its fields. Returns null when no record is
        /// given, which callers treat as a TSI without a credential record.
        /// </summary>
        public string[] ExtractJsonCredentialRecord(string IPAddress, string jsonRecord)
        {
            if (string.IsNullOrEmpty(jsonRecord))
            {
                Trace.TraceEvent("No credential record for " + IPAddress);
                return null;
            }

            try
            {
                string[] record = JsonConvert.DeserializeObject<string[]>(jsonRecord);
                return record ?? new string[0];
            }
            catch (JsonException e)
            {
                Trace.WriteException(e);
                return new string[0];
            }
        }
    }
}
