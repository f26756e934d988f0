/*
 * Writes the object returned by Tables.GetSource(0) to Config.ObjectExportFilePath as UTF-8 JSON
 * and reports success as a boolean.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;


namespace TallyConsoleApplication
{
    class SrcObject
    {

        public static bool ExportSourceObject()
        {
            try
            {                
                Stream FileBuf;
                string Message;

                // FileMode.Create truncates any existing file, and FileShare.None blocks other
                // opens until Close.
                FileBuf = new FileStream(Config.ObjectExportFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                Source myObj=Tables.GetSource(0);
                Message = "";
               
                // Reads EntryInfo and discards the value, so whatever its getter does happens
                // before serialization.
                _ = myObj.EntryInfo;

                try
                {
                    // Replaces the process-wide default settings for every later JsonConvert call,
                    // so reference loops are skipped rather than throwing.
                    JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    };

                    Message = JsonConvert.SerializeObject(myObj);
                }
                catch (Exception ex)
                {
                    // On a serialization failure Message stays empty, so an empty file is written
                    // and true is still returned.
                    Utils.Breakpoint(ex);
                }


                byte[] MessageBytes = System.Text.Encoding.UTF8.GetBytes(Message);
                FileBuf.Write(MessageBytes, 0, MessageBytes.Length);
                FileBuf.Close();

                return true;
            }
            catch (Exception)
            {
                // Any exception while opening, writing or closing the file yields false.
                return false;
            }
        }
    }
}
