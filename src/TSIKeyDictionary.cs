/*
 * Holds string values keyed by SecureConnect.CredentialType in four maps, plus a map from string
 * keys to further maps of that kind. Every ShouldSerialize method here returns false. Json.NET
 * calls a method named ShouldSerialize followed by a member name to decide whether to write that
 * member, so none of these members appear in its JSON output.
 */
namespace TallyConsoleApplication
{
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using Renci.SshNet;
    using System.Security.Cryptography;
    using System.Net.NetworkInformation;

    public class TSIKeyDictionary
    {
        public Dictionary<SecureConnect.CredentialType, string> DictionaryUser;
        public Dictionary<SecureConnect.CredentialType, string> DictionaryTsi1Key;
        public Dictionary<SecureConnect.CredentialType, string> DictionaryTsi2Key;
        public Dictionary<SecureConnect.CredentialType, string> DictionaryPrompt;
        /// <summary>
        /// Each string key maps to its own credential map, so one entry holds a full set of values
        /// for that key.
        /// </summary>
        public Dictionary<string, Dictionary<SecureConnect.CredentialType, string>> DictionaryFromIPAddress;

        /// <summary>
        /// Returning false affects only writing: these dictionaries are left out of serialized
        /// JSON, but deserializing can still fill them from matching properties.
        /// </summary>
        public bool ShouldSerializeDictionaryUser() { return false; }
        public bool ShouldSerializeDictionaryTsi1Key() { return false; }
        public bool ShouldSerializeDictionaryTsi2Key() { return false; }
        public bool ShouldSerializeDictionaryPrompt() { return false; }
        public bool ShouldSerializeDictionaryFromIPAddress() { return false; }

        /// <summary>
        /// The same rule applies to the members named Tsi1Key through Tsi2Redis, which Json.NET
        /// matches to these methods by name.
        /// </summary>
        public bool ShouldSerializeTsi1Key() { return false; }
        public bool ShouldSerializeTsi1Iv() { return false; }
        public bool ShouldSerializeTsi1Root() { return false; }
        public bool ShouldSerializeTsi1User() { return false; }
        public bool ShouldSerializeTsi1Redis() { return false; }

        public bool ShouldSerializeTsi2Key() { return false; }
        public bool ShouldSerializeTsi2Iv() { return false; }
        public bool ShouldSerializeTsi2Root() { return false; }
        public bool ShouldSerializeTsi2User() { return false; }
        public bool ShouldSerializeTsi2Redis() { return false; }
    }

}
