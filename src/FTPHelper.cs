using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace TallyConsoleApplication
{
    /// <summary>
    /// FTP access to the TSI backup folder (TSIBCKUP) with FtpWebRequest. Logins are anonymous.
    /// Paths are passed as a folder URL ending with "/" (for example "ftp://host/TSIBCKUP/")
    /// plus a file name. Failures are thrown as WebException, which the callers report.
    /// </summary>
    public class FTPHelper
    {
        private const int FTP_TIMEOUT = 10000;

        /// <summary>
        /// Lists folder ftpPath + directory into list: its files, or its sub-folders when
        /// directoriesOnly is set.
        /// </summary>
        public void FTPFileOrDirectoryList(string ftpPath, string directory, List<FTPFileProperty> list, bool directoriesOnly)
        {
            string folder = ftpPath;
            if (!string.IsNullOrEmpty(directory))
            {
                folder += directory.TrimEnd('/') + "/";
            }

            FtpWebRequest request = CreateRequest(folder, WebRequestMethods.Ftp.ListDirectoryDetails);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    FTPFileProperty entry = ParseListLine(line);
                    if (entry == null || entry.name == "." || entry.name == "..")
                        continue;
                    if (entry.isDirectory == directoriesOnly)
                        list.Add(entry);
                }
            }
        }

        /// <summary>
        /// Downloads ftpPath + fileName and appends it to stream.
        /// </summary>
        public void FTPDownload(string ftpPath, string fileName, MemoryStream stream)
        {
            FtpWebRequest request = CreateRequest(ftpPath + fileName, WebRequestMethods.Ftp.DownloadFile);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                responseStream.CopyTo(stream);
            }
        }

        /// <summary>
        /// Uploads count bytes of data as ftpPath + fileName, replacing an existing file.
        /// </summary>
        public void FTPUpload(string ftpPath, string fileName, byte[] data, int offset, int count)
        {
            FtpWebRequest request = CreateRequest(ftpPath + fileName, WebRequestMethods.Ftp.UploadFile);
            request.ContentLength = count;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, offset, count);
            }
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
            }
        }

        public void FTPDelete(string ftpPath, string fileName)
        {
            FtpWebRequest request = CreateRequest(ftpPath + fileName, WebRequestMethods.Ftp.DeleteFile);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
            }
        }

        /// <summary>
        /// Creates folder ftpPath + directory; an already existing folder is not an error.
        /// </summary>
        public void FTPMakeDirectory(string ftpPath, string directory)
        {
            try
            {
                FtpWebRequest request = CreateRequest(ftpPath + directory, WebRequestMethods.Ftp.MakeDirectory);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                }
            }
            catch (WebException e)
            {
                FtpWebResponse response = e.Response as FtpWebResponse;
                if (response == null || response.StatusCode != FtpStatusCode.ActionNotTakenFileUnavailable)
                    throw;
            }
        }

        private FtpWebRequest CreateRequest(string uri, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.UseBinary = true;
            request.KeepAlive = false;
            request.Timeout = FTP_TIMEOUT;
            request.ReadWriteTimeout = FTP_TIMEOUT;
            return request;
        }

        /// <summary>
        /// Parses one LIST line, Unix style ("-rw-r--r-- 1 user group 1234 Jan 01 12:00 name")
        /// or DOS style ("01-01-24 12:00PM &lt;DIR&gt; name" / "01-01-24 12:00PM 1234 name").
        /// </summary>
        private static FTPFileProperty ParseListLine(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
                return null;

            string[] fields = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            FTPFileProperty entry = new FTPFileProperty();
            long size;

            if (fields.Length >= 9 && (line[0] == '-' || line[0] == 'd' || line[0] == 'l'))
            {
                entry.isDirectory = (line[0] == 'd');
                long.TryParse(fields[4], out size);
                entry.size = size;
                entry.name = NameAfterFields(line, 8);
            }
            else if (fields.Length >= 4)
            {
                entry.isDirectory = fields[2].Equals("<DIR>", StringComparison.OrdinalIgnoreCase);
                if (!entry.isDirectory)
                {
                    long.TryParse(fields[2], out size);
                    entry.size = size;
                }
                entry.name = NameAfterFields(line, 3);
            }
            else
            {
                // A bare name list (NLST style).
                entry.name = line.Trim();
            }
            return entry;
        }

        /// <summary>
        /// The rest of the line after skipping count space-separated fields, so names with spaces
        /// stay whole.
        /// </summary>
        private static string NameAfterFields(string line, int count)
        {
            int pos = 0;
            for (int i = 0; i < count; i++)
            {
                while (pos < line.Length && line[pos] == ' ') pos++;
                while (pos < line.Length && line[pos] != ' ') pos++;
            }
            while (pos < line.Length && line[pos] == ' ') pos++;
            return line.Substring(pos);
        }
    }
}
