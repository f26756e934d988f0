/*
 * Static helpers check IPv4 and session-file strings, and convert between local file names and a
 * remote reference written as a name, a colon and a file name. ValidRemoteFileName and
 * GetRemoteFileInfo read that colon form, and SetRemoteFileInfo builds it.
 * GetLocalOrRemoteFileInfo returns it in place of a given local name when a configuration flag is
 * on and the shared Session values name a remote file. ResourceTable holds a list of ResourceItem
 * alongside a separate counter.
 */
namespace TallyConsoleApplication
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using Renci.SshNet;

    public class PhysicalSessionFile
    {

        public static bool ValidIPv4String(string IPaddress)
        {
            if (string.IsNullOrEmpty(IPaddress))
            { return false; }

            string[] splitValues = IPaddress.Split('.');
            var count = 0;
            // A wrong part count is logged only when the string holds nothing but digits and dots,
            // such as "1.2.3"; "host.name" fails with no log entry.
            if (splitValues.Length != 4)
            {
                var ipv4Format = new Regex(@"^[\.0123456789]+$"); // Is it just made up of numbers and decimal place
                if (ipv4Format.IsMatch(IPaddress))
                {
                    Utils.WriteErrorLog(string.Format("bad ip {0} has {1} octets ", IPaddress, splitValues.Length.ToString()),Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                }
                return false;
            }

            foreach (var item in splitValues)
            {
                try
                {
                    // A non-numeric part, such as the empty part in "1..2.3", raises
                    // FormatException, and a very long digit run raises OverflowException; both
                    // are logged and rejected.
                    int octet = int.Parse(item);
                    if (octet < 0 || octet > 255)
                    {
                        return false;
                    }
                }
                catch (System.FormatException)
                {
                    Utils.WriteErrorLog(string.Format("{0}: Bad Format", item),Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                    return false;
                }
                catch (System.OverflowException)
                {
                    Utils.WriteErrorLog(string.Format("{0}: Overflow", item),Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                    return false;
                }
                count++;
            }

            // Each loop pass either returns false or adds one, so reaching here after four parts
            // gives a count of 4.
            return count == 4;
        }

        public static bool ValidTC2FileName(string Filename)
        {
            // Accepts a bare name ending in .tc2 in any case, such as "Show.TC2"; any slash,
            // backslash or colon fails the match, so neither a local path nor the "name:file"
            // remote form passes.
            Regex regex = new Regex(@"^[^\\/:\*\?""<>|\r\n]+\.tc2$", RegexOptions.IgnoreCase);
            return regex.IsMatch(Filename);
        }

        public static bool ValidLocalFile(string filePath)
        {
            try
            {
                // The FileInfo constructor throws on a null or malformed path and the catch turns
                // that into false; Exists is also false when the path names a directory.
                System.IO.FileInfo f = new System.IO.FileInfo(filePath);               
                return f.Exists;
            }
            catch { return false; }
        }

        public static bool ValidLocalPath(string filePath)
        {

            try
            {
                // Only the directory part has to exist, so a file not yet created can pass. A root
                // such as "C:\" has a null directory name and fails, and a null path throws inside
                // the regex, which the catch turns into false.
                if (!ValidLocalFileName(filePath))
                {
                    return false;
                }
                return Directory.Exists(Path.GetDirectoryName(filePath));                
            }
            catch { return false; }

        }

        public static bool ValidRemoteFileName(string Filename)
        {
            // Neither part may contain a colon, so a match has exactly one colon, a non-empty
            // prefix and a file ending in lower-case .tc2, such as "tsi1:show.tc2"; unlike
            // ValidTC2FileName this match is case-sensitive.
            String letter = "[^\\\\/\\:*\\?\"<>|\\r\\n]+";
            String letter1 = "[^\\\\/\\:*\\?\"<>|\\r\\n]+";
            Regex regex = new Regex(@"^" + letter + ":" + letter1 + "\\.tc2$");
            return regex.IsMatch(Filename);

        }

        public static bool ValidLocalFileName(string Filename)
        {
            // Accepts "\", "C:\" or "\\" prefixes, and "/" for a rooted path on Mono; a
            // device-style name like "dev:x.tc2" does not match because its colon follows more
            // than one letter.
            Regex regex = new Regex(@"^(\\|/|[a-zA-Z]:\\|\\\\)");
            return regex.IsMatch(Filename);
        }

        public static bool GetRemoteFileInfo(string RawFileName, out string TSIName, out string FileName)
        {
            int ColonInd;

            // Splits at the first colon: "tsi1:show.tc2" gives "tsi1" and "show.tc2" and returns
            // true. A drive path such as "C:\a.tc2" also splits, into "C" and "\a.tc2". With no
            // colon the whole string becomes the file name and the method returns false.
            if ((ColonInd = RawFileName.IndexOf(':')) >= 0)
            {
                TSIName = RawFileName.Substring(0, ColonInd);
                FileName = RawFileName.Substring(ColonInd + 1);
                return true;
            }
            else
            {
                TSIName = "";
                FileName = RawFileName;
                return false;
            }
        }
        public static string SetRemoteFileInfo(string TSIName, string FileName)
        {
            // Builds the form that GetRemoteFileInfo splits; the round trip holds only when
            // TSIName contains no colon.
            return string.Format("{0}:{1}", TSIName, FileName);
        }
        // Get Generic Remote File Path Stuff
        public static string GetRemoteFileInfo(string FileName)
        {
            bool isRemote;
            // Discards the remote flag, so this returns exactly what the one-argument
            // GetLocalOrRemoteFileInfo returns.
            return GetLocalOrRemoteFileInfo(FileName, out isRemote);

        }
        // Get Generic Remote File Path Stuff
        public static string GetLocalOrRemoteFileInfo(string FileName)
        {
            bool isRemote;
            return GetLocalOrRemoteFileInfo(FileName, out isRemote);

        }

        public static string GetLocalOrRemoteFileInfo(string FileName, out bool isRemote)
        {
            // With the configuration flag off, the given name is passed back unchanged and
            // reported as local.
            if (!Config._SendCFGToRedis)
            {
                isRemote = false;
                return FileName;
            }

            // When the shared Session holds both a TSI name and a file, the argument is ignored
            // and the stored pair comes back as "name:file".
            if ((Utils.StringIsPopulated(Session.RemoteSessionTSIName)) && (Utils.StringIsPopulated(Session.RemoteSessionFile)))
            {
                isRemote = true;
                return PhysicalSessionFile.SetRemoteFileInfo(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
            }
            else
            {
                isRemote = false;
                return FileName;
            }
        }

        public void SavePhysicalSessionFile(string TSIName, string RemotePath, string RemoteFile)
        {
            // Does nothing unless the configuration flag is on; otherwise it hands the three
            // values to TSIRemoteSession with no extra data and RebootMode.None.
            if (!Config.SendCFGToRedis)
            { return; }

            TSIRemoteSession.SaveRemoteSessionFileToTSI(TSIName, RemotePath, RemoteFile, null, TSIRemoteSession.RebootMode.None);

        }

        public static string UpdatePhysicalSessionFile(string filePath, bool write)
        {
            return filePath;
        }

    }


    internal class ResourceTable
    {
        /// <summary>
        /// Count is kept apart from resourceTableList and starts at 0; it changes only where code
        /// assigns it, not when items are added to the list.
        /// </summary>
        public int Count;

        public List<ResourceItem> resourceTableList;

        public ResourceTable()
        {
            resourceTableList = new List<ResourceItem>();
            Count = 0;
        }
    }
}
