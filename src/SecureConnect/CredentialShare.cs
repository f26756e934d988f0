/*
 * Writes a one-element JSON array holding a cipher string and a serial number to a file as ASCII
 * text, and reads it back. SaveCredential fills slot 0 of the shared data field, overwrites the
 * target file, then calls LoadCredential on that same file and discards what it returns.
 * LoadCredential reads the whole file, deserializes it and returns the first record's Feature1 and
 * SerialNo. On an empty file or a parse failure it returns false and leaves both outputs null.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace TallyConsoleApplication.SecureConnect
{
    class CredentialShare
    {
        /// <summary>
        /// Newtonsoft serializes these public properties by their names, so the cipher is stored
        /// under the key "Feature1". TsiIpAddress is never assigned here, so it is written as null.
        /// </summary>
        class SharedData
        {
            private string _tsiName;
            private string _tsiIpAddress;
            private string _cipher1;
            private string _serialNo;
            public virtual string TsiName
            {
                get { return _tsiName; }
                set { _tsiName = value; }
            }

            public virtual string TsiIpAddress
            {
                get { return _tsiIpAddress; }
                set { _tsiIpAddress = value; }
            }
            public virtual string SerialNo
            {
                get { return _serialNo; }
                set { _serialNo = value; }
            }

            public virtual string Feature1
            {
                get { return _cipher1; }
                set { _cipher1 = value; }
            }

        }
        /// <summary>
        /// Holds exactly one slot, so every saved file is a single-element array.
        /// </summary>
        private SharedData[] data = new SharedData[1];
        public string _baseFileName;
        public CredentialShare(string baseFileName)
        {
            _baseFileName = baseFileName;

        }
        public void SaveCredential(string filename, string cipher, string serialNo)
        {
            data[0] = new SharedData();
            data[0].SerialNo= serialNo;
            // For example, a base name "node" and serial "42" give TsiName "node42".
            data[0].TsiName = _baseFileName + serialNo;
            data[0].Feature1 = cipher;

            //--- Array of SharedData serialized using Newtonsoft.Json
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // FileMode.Create truncates any existing file. ASCII encoding yields one byte per
            // character, so json.Length matches the byte count.
            fs.Write(System.Text.Encoding.ASCII.GetBytes(json), 0, json.Length);
            fs.Close();

            string cipher2;
            string serialNo2;
            // Reads the new file straight back. The outputs and the return value are ignored.
            this.LoadCredential(filename, out cipher2, out serialNo2);
        }

        /// <summary>
        /// A missing file makes the FileStream constructor throw, and that exception is not caught
        /// here. Only parsing and indexing errors are turned into a false return.
        /// </summary>
        public bool LoadCredential(string filename, out string cipher, out string serialNo)
        {

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
            // This local shadows the field, so loading never changes what SaveCredential holds.
            SharedData[] data = new SharedData[1];
            bool ret = false;
            cipher = null;
            serialNo = null;
            using (Stream fsx = fs)
            {
                byte[] buffer = new byte[fsx.Length];
                fsx.Read(buffer, 0, (int)(fsx.Length));

                //deserialize
                string serialized_string = new string(Encoding.ASCII.GetChars(buffer));
                if (!string.IsNullOrEmpty(serialized_string))
                {
                    try
                    {
                        // The JSON text "null" yields a null array and "[]" an empty one. Either
                        // makes data[0] throw, which the catch turns into a false return.
                        data = Newtonsoft.Json.JsonConvert.DeserializeObject<SharedData[]>(serialized_string);
                        cipher = data[0].Feature1;
                        serialNo = data[0].SerialNo;
                        ret = true;
                    }
                    catch (System.Exception ex)
                    {
                        // The exception is logged and swallowed, so ret stays false and the
                        // outputs stay null.
                        Trace.WriteException(ex, false, false, "", "", "");
                    }
                }

                fs.Close();
            }
            return ret;

        }
    }

}
