using System;
using System.IO;
using System.Text.RegularExpressions;

namespace TallyConsoleApplication
{
    public class PhysicalSessionFile
    {
        /// <summary>
        /// Checks whether a string conforms to a valid ipv4 IP address.
        /// </summary>
        public static bool ValidIPv4String(string IPaddress)
        {
            // Exactly four dot-separated parts are required, so "1.2.3" and "1.2.3.4.5" fail.
            if (string.IsNullOrEmpty(IPaddress))
                return false;
            string[] splitValues = IPaddress.Split('.');
            int count = 0;
            if (splitValues.Length != 4)
                return false;

            foreach (string val in splitValues)
            {
                try
                {
                    // An empty part, as in "1..2.3", or a non-numeric one throws FormatException
                    // and fails the check.
                    int ival = int.Parse(val);
                    if (ival < 0 || ival > 255)
                        return false;
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
                count++;
            }
            return count == 4;
        }

        /// <summary>
        /// Determines if a local path leads to a file which exists
        /// </summary>
        public static bool ValidLocalFile(string filePath)
        {
            try
            {
                // The FileInfo constructor throws on empty or malformed paths; those cases fall to
                // the catch and give false.
                FileInfo localInfo = new FileInfo(filePath);
                return localInfo.Exists;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if a local path leads to a directory which exists
        /// </summary>
        public static bool ValidLocalPath(string filePath)
        {
            try
            {
                // Only absolute forms accepted by ValidLocalFileName go on; a null path throws
                // there and is caught.
                if (!ValidLocalFileName(filePath))
                    return false;
                return Directory.Exists(Path.GetDirectoryName(filePath));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if a string conforms to a remote pathname
        /// </summary>
        public static bool ValidRemoteFileName(string Filename)
        {
            // At least two name characters must precede the colon, so "C:\x" does not match while
            // "AB:file.cfg" does.
            Regex RemoteFileRx = new Regex(@"^[a-zA-Z0-9_\-][a-zA-Z0-9_\-]+:[a-zA-Z0-9_\-\.]+");
            return RemoteFileRx.IsMatch((Filename));
        }

        /// <summary>
        /// Determines if the string conforms    to a local filename with absolute path of the form c:\filename.ext or \\computername\filename.ext
        /// </summary>
        public static bool ValidLocalFileName(string Filename)
        {
            // Accepts a leading backslash, a drive letter with backslash, or a UNC prefix;
            // "dir\a.txt" fails.
            Regex LocalFileRx = new Regex(@"^(\\|[a-zA-Z]:\\|\\\\)");
            return LocalFileRx.IsMatch(Filename);
        }

        // retrieves information from a remote filespec
        // TSIName:FileName
        // Returns true if successful
        // TSIName is empty if it contains a local filename
        public static bool GetRemoteFileInfo(string RawFileName, out string TSIName, out string FileName)
        {
            int WhichChar;
            // Splits at the first colon only: "unit1:a:b" gives "unit1" and "a:b". A drive path
            // such as "c:\x" also splits, giving "c" and "\x".
            if ((WhichChar = RawFileName.IndexOf(':')) >= 0)
            {
                TSIName = RawFileName.Substring(0, WhichChar);
                FileName = RawFileName.Substring(WhichChar + 1);
                return true;
            }
            else
            {
                TSIName = "";
                FileName = RawFileName;
                return false;
            }
        }

        // Returns a string with the remote pathnames in the form TSIName:FileName
        // assumes checking has already been performed
        public static string SetRemoteFileInfo(string TSIName, string FileName)
        {
            return string.Format("{0}:{1}", new object[] { TSIName, FileName });
        }

        // retrieves information from a remote filespec
        // may contain TSIName:FileName if configured, or may be local path
        // Returns the full filename
        public static string GetRemoteFileInfo(string FileName)
        {
            bool isRemote;
            return GetLocalOrRemoteFileInfo(FileName, out isRemote);
        }

        // retrieves information from a remote filespec
        // may contain TSIName:FileName if configured, or may be local path
        // Returns the full filename
        public static string GetLocalOrRemoteFileInfo(string FileName)
        {
            bool isRemote;
            return GetLocalOrRemoteFileInfo(FileName, out isRemote);
        }

        // retrieves information from a remote filespec
        // may contain TSIName:FileName if configured, or may be local path
        // Returns the remote path, if configured.  isRemote will indicate whether it's a remote file
        public static string GetLocalOrRemoteFileInfo(string FileName, out bool isRemote)
        {
            // With remote configuration off, the name passes through unchanged and is reported
            // local.
            if (!Config._SendCFGToRedis)
            {
                isRemote = false;
                return FileName;
            }

            // When both session values are set, the passed FileName is ignored and the session's
            // remote spec is returned.
            if (Utils.StringIsPopulated(Session.RemoteSessionTSIName) && Utils.StringIsPopulated(Session.RemoteSessionFile))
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
            // Nothing is saved when remote configuration is off.
            if (!Config.SendCFGToRedis)
            {
                return;
            }


            TSIRemoteSession.SaveRemoteSessionFileToTSI(TSIName, RemotePath, RemoteFile, null, TSIRemoteSession.RebootMode.None);
        }

        public static string UpdatePhysicalSessionFile(string filePath, bool write)
        {
            return filePath;
        }
    }
}
