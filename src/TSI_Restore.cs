/*
 * Restores a backed-up configuration file, either over FTP from a TSI device or from a local
 * folder, on a background task started by Start or StartLocalRestore. Both paths look for .txt
 * metadata files and parse each one with ReadBackupMetaDataFile into shared fields: the target
 * filename, timestamps, compressed size and part list. The listed parts are joined into a
 * temporary tc2bckup.gz, and DecompressFiles gunzips it into the restore folder with the recorded
 * timestamps. CheckFileExist may prompt the user and redirect the target before anything is
 * written. Callers learn the outcome only through the FinishedRestore, FailedRestore and
 * FailedFTPDownload events, which are raised from inside the restore task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace TallyConsoleApplication
{
    /// <summary>
    /// The fields below are rewritten by each Start call and by each metadata file parsed. Reading
    /// them through the getters while IsRestoreRunning is true can therefore see a partly updated
    /// restore.
    /// </summary>
    public class TSIRestore
    {
        private enum RestoreMode { REMOTE, LOCAL };

        /// <summary>
        /// Passed into FTPFailedDownloadEventArgs to choose its message for a missing-file FTP
        /// reply; RestoreProcess passes METADATA.
        /// </summary>
        public enum RestoreType { METADATA, CONFIG };

        /// <summary>
        /// Handed back unchanged by GetProgressForm.
        /// </summary>
        private Form _progressForm;

        private string _tsiIP;
        private string _localRestoreFolder;
        /// <summary>
        /// Destination folder, always ending in a backslash (from FolderPathValidation or
        /// CheckFileExist) so filenames can be appended by plain concatenation; CheckFileExist may
        /// replace it mid-run.
        /// </summary>
        private string _restoreFolder;
        /// <summary>
        /// Target filename taken from session_filename; reset to empty at the start of each
        /// metadata parse.
        /// </summary>
        private string _restoreFilename;
        /// <summary>
        /// Part filenames from bkpfile lines in file order; this order is also the order in which
        /// the gzip data is concatenated.
        /// </summary>
        private List<string> _restoreFileList;
        /// <summary>
        /// Raw string values under the keys ct, mt and fc. A key absent from the metadata reads as
        /// null, which Convert.ToInt64 turns into 0.
        /// </summary>
        private Hashtable _restoreFileInfo;
        /// <summary>
        /// Last non-FTP failure; WebExceptions in the remote path go to FailedFTPDownload without
        /// setting this field.
        /// </summary>
        private Exception _ex;

        private Task _restoreTask;

        public event FTPFailedDownloadHandler FailedFTPDownload;
        public event FailedRestoreHandler FailedRestore;
        public event FinishedRestoreHandler FinishedRestore;

        public string GetRestoreFilename()
        {
            return _restoreFilename;
        }

        public Form GetProgressForm()
        {
            return _progressForm;
        }

        public Exception GetException()
        {
            return _ex;
        }

        /// <summary>
        /// A task that ended with an exception also counts as not running, since a faulted task
        /// reports IsCompleted.
        /// </summary>
        public bool IsRestoreRunning()
        {
            if (_restoreTask == null)
                return false;

            if (_restoreTask.IsCanceled || _restoreTask.IsCompleted || _restoreTask.IsCompleted)
                return false;

            return true;
        }

        public Task GetRestoreTask()
        {
            return _restoreTask;
        }

        /// <summary>
        /// Returns false and leaves every field untouched if a restore is already in progress.
        /// Otherwise it records the inputs and starts RestoreProcess on a new task, returning
        /// before any FTP work happens; restoreFolder must be non-null.
        /// </summary>
        public bool Start(string tsiIP, string restoreFolder, Form progressForm)
        {
            if (IsRestoreRunning())
                return false;

            _tsiIP = tsiIP;
            _localRestoreFolder = null;

            _restoreFolder = FolderPathValidation(restoreFolder);
            _progressForm = progressForm;

            _restoreTask = Task.Factory.StartNew(RestoreProcess);
            return true;
        }

        /// <summary>
        /// Same contract as Start, but RestoreProcessLocal reads the metadata and the parts from
        /// localRestoreFolder instead of the device.
        /// </summary>
        public bool StartLocalRestore(string localRestoreFolder, string restoreFolder, Form progressForm)
        {
            if (IsRestoreRunning())
                return false;

            _tsiIP = null;
            _localRestoreFolder = FolderPathValidation(localRestoreFolder);

            _restoreFolder = FolderPathValidation(restoreFolder);
            _progressForm = progressForm;

            _restoreTask = Task.Factory.StartNew(RestoreProcessLocal);
            return true;
        }

        /// <summary>
        /// Each .txt entry in the device's TSIBCKUP directory is treated as one backup description
        /// and restored in turn; other entries are ignored. A WebException from the listing, a
        /// metadata download or a part download ends the whole run with FailedFTPDownload typed
        /// METADATA. Any other exception ends it with FailedRestore, and FinishedRestore fires only
        /// if the loop completes.
        /// </summary>
        private void RestoreProcess()
        {
            try
            {
                long sessionTimestamp = DateTime.Now.ToFileTimeUtc();
                long modifiedTimestamp = sessionTimestamp;
                long compressedFilesize = 0;

                string webSvrRestoreFilesFtpPath = "ftp://" + _tsiIP + "/";

                FTPHelper ftpHelper = new FTPHelper();
                List<FTPFileProperty> ftpFilesPropertyList = new List<FTPFileProperty>();

                // Fills ftpFilesPropertyList with the directory listing; an empty listing skips
                // the loop and still reports FinishedRestore.
                ftpHelper.FTPFileOrDirectoryList(webSvrRestoreFilesFtpPath, "TSIBCKUP", ftpFilesPropertyList, false);
                string webSvrRestoreFilesFtpDir = "TSIBCKUP";
                foreach (FTPFileProperty ftpFilePropertyItem in ftpFilesPropertyList)
                {
                    MemoryStream ms = new MemoryStream();
                    if (Path.GetExtension(ftpFilePropertyItem.name).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ftpHelper.FTPDownload("ftp://" + _tsiIP + "/" + webSvrRestoreFilesFtpDir + "/",
                            ftpFilePropertyItem.name, ms);

                        // A .txt file without a session_filename line is skipped silently rather
                        // than treated as an error.
                        if (ReadBackupMetaDataFile(ms))
                        {
                            // Values are FILETIME ticks. A missing ct or mt gives 0, and a
                            // non-numeric value throws FormatException, which is reported through
                            // FailedRestore.
                            sessionTimestamp = Convert.ToInt64(_restoreFileInfo["ct"]);
                            modifiedTimestamp = Convert.ToInt64(_restoreFileInfo["mt"]);
                            compressedFilesize = Convert.ToInt64(_restoreFileInfo["fc"]);

                            // compressed_filesize serves only as a presence check: any positive
                            // value passes, and it is not compared with the byte count downloaded.
                            if (!string.IsNullOrEmpty(_restoreFilename) && compressedFilesize > 0)
                            {
                                // Rejects session names that resolve outside the restore folder,
                                // such as ..\x.cfg, before any prompt or write.
                                if (!IsPathInsideFolder(_restoreFolder, _restoreFilename))
                                    throw new Exception("Backup metadata " + ftpFilePropertyItem.name + " has an invalid session filename.");

                                // May prompt, rename the target, or throw to cancel. It runs
                                // before the temp file is created, so a cancel leaves nothing
                                // written.
                                CheckFileExist();

                                // FileMode.Create truncates any earlier tc2bckup.gz, so each
                                // metadata file starts from an empty temp file.
                                using (FileStream fs =
                                    new FileStream(Path.GetTempPath() + "tc2bckup.gz",
                                        FileMode.Create))
                                {
                                    using (MemoryStream ms2 = new MemoryStream())
                                    {
                                        foreach (string fileItem in _restoreFileList)
                                        {
                                            // Resetting length and position reuses one buffer, so
                                            // each part download starts empty.
                                            ms2.SetLength(0);
                                            ms2.Position = 0;
                                            ftpHelper.FTPDownload(
                                                "ftp://" + _tsiIP + "/" + webSvrRestoreFilesFtpDir + "/",
                                                fileItem, ms2);

                                            // GetBuffer returns the internal array, which can be
                                            // longer than the data; writing only Length bytes
                                            // appends exactly the downloaded part.
                                            fs.Write(ms2.GetBuffer(), 0, (int) ms2.Length);
                                        }
                                    }
                                }

                                // Called after the using blocks have closed the temp file, so
                                // DecompressFiles can reopen it and read every byte written.
                                DecompressFiles(modifiedTimestamp, sessionTimestamp);
                            }
                            else
                            {
                                throw new Exception("Backup metadata " + ftpFilePropertyItem.name + " is missing session filename or has invalid compressed filesize.");
                            }
                        }
                    }
                }

                // _restoreFolder here may differ from the folder passed to Start if CheckFileExist
                // redirected the target.
                OnFinishedRestore(new FinishedRestoreEventArgs(_restoreFolder));
            }
            catch (WebException ftpFailedException)
            {
                OnFTPFailedDownload(new FTPFailedDownloadEventArgs(ftpFailedException, RestoreType.METADATA));
            }
            catch (Exception ex)
            {
                _ex = ex;
                OnFailedRestore(new FailedRestoreEventArgs(_ex));
            }
        }

        /// <summary>
        /// Mirrors RestoreProcess against a local folder: each .txt file found there is parsed and
        /// restored in the order GetFiles returns them. All failures, including I/O errors, go to
        /// FailedRestore; this path raises no FTP-specific event.
        /// </summary>
        private void RestoreProcessLocal()
        {
            try
            {
                long sessionTimestamp = DateTime.Now.ToFileTimeUtc();
                long modifiedTimestamp = sessionTimestamp;
                long compressedFilesize = 0;

                // find all backup files in restore folder
                DirectoryInfo dirInfo = new DirectoryInfo(_localRestoreFolder);
                // Only files directly in the folder are scanned, not subfolders.
                FileInfo[] fileInfoList = dirInfo.GetFiles();
                foreach (FileInfo fileInfoItem in fileInfoList)
                {
                    MemoryStream ms = new MemoryStream();
                    if (Path.GetExtension(fileInfoItem.Name).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Utils.ValidateFile(fileInfoItem, "", Utils.__FUNCTION__("RestoreProcessLocal"),
                            Utils.__LINE__());
                        if (fileInfoItem.Exists)
                        {
                            // The whole metadata file is copied into memory in 4096-byte chunks
                            // before parsing.
                            byte[] buffer = new byte[4096];
                            FileStream metaDatafs = fileInfoItem.OpenRead();
                            int bytesRead;
                            while ((bytesRead = metaDatafs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ms.Write(buffer, 0, bytesRead);
                            }

                            metaDatafs.Close();
                            metaDatafs.Dispose();
                            metaDatafs = null;
                        }
                        else
                            throw new Exception("Unable to locate required backup file: " + _localRestoreFolder + fileInfoItem.Name);

                        if (ReadBackupMetaDataFile(ms))
                        {
                            sessionTimestamp = Convert.ToInt64(_restoreFileInfo["ct"]);
                            modifiedTimestamp = Convert.ToInt64(_restoreFileInfo["mt"]);
                            compressedFilesize = Convert.ToInt64(_restoreFileInfo["fc"]);

                            if (!string.IsNullOrEmpty(_restoreFilename) && compressedFilesize > 0)
                            {
                                if (!IsPathInsideFolder(_restoreFolder, _restoreFilename))
                                    throw new Exception("Backup metadata " + fileInfoItem.Name + " has an invalid session filename.");

                                CheckFileExist();

                                using (FileStream fs =
                                    new FileStream(Path.GetTempPath() + "tc2bckup.gz",
                                        FileMode.Create))
                                {
                                    using (MemoryStream ms2 = new MemoryStream())
                                    {
                                        foreach (string fileItem in _restoreFileList)
                                        {
                                            ms2.SetLength(0);
                                            ms2.Position = 0;

                                            // Part names are checked against the local backup
                                            // folder, where they are read from, rather than the
                                            // restore folder; a name like ..\other.gz is rejected.
                                            if (!IsPathInsideFolder(_localRestoreFolder, fileItem))
                                                throw new Exception("Backup metadata " + fileInfoItem.Name + " has an invalid backup file name: " + fileItem);

                                            FileInfo fi = new FileInfo(_localRestoreFolder + fileItem);
                                            Utils.ValidateFile(fileInfoItem, "", Utils.__FUNCTION__("RestoreProcessLocal"),
                                                Utils.__LINE__());
                                            if (fi.Exists)
                                            {
                                                FileStream backupFs = fi.OpenRead();
                                                // Each part is appended in full to the temp file in
                                                // bkpfile order, forming the single gzip stream that
                                                // DecompressFiles reads.
                                                backupFs.CopyTo(fs);

                                                backupFs.Close();
                                                backupFs.Dispose();
                                                backupFs = null;
                                            }
                                            else
                                                throw new Exception("Unable to locate required backup file: " +
                                                                    _localRestoreFolder + fileItem);
                                        }
                                    }
                                }

                                DecompressFiles(modifiedTimestamp, sessionTimestamp);
                            }
                            else
                            {
                                throw new Exception("Backup metadata " + fileInfoItem.Name + " is missing session filename or has invalid compressed filesize.");
                            }
                        }
                    }
                }

                OnFinishedRestore(new FinishedRestoreEventArgs(_restoreFolder));
            }
            catch (Exception ex)
            {
                _ex = ex;
                OnFailedRestore(new FailedRestoreEventArgs(_ex));
            }
        }

        /// <summary>
        /// Parses key=value lines from the start of ms and returns true only when a
        /// session_filename line was seen, even one with an empty value. It first resets the
        /// filename, part list and value table, so each metadata file describes one restore on its
        /// own. Disposing the StreamReader also disposes ms, so the stream cannot be reused
        /// afterwards.
        /// </summary>
        private bool ReadBackupMetaDataFile(MemoryStream ms)
        {
            bool bFoundSessionFile = false;

            ms.Position = 0;

            _restoreFileInfo = new Hashtable();
            _restoreFilename = "";
            _restoreFileList = new List<string>();

            using (StreamReader readMetaDataSR = new StreamReader(ms))
            {
                while (!readMetaDataSR.EndOfStream)
                {
                    // Only the whole line is trimmed. In "session_filename = a.cfg" the key
                    // becomes "session_filename " and is not recognised, and the value keeps its
                    // leading space.
                    string lineItem = readMetaDataSR.ReadLine().Trim();
                    string key = "";
                    string value = "";

                    // ok to ignore commented lines
                    if (!lineItem.StartsWith(";"))
                    {
                        int positionOfEqualsSign = lineItem.IndexOf('=');
                        // Lines with no '=' or with '=' at index 0 leave key empty and are
                        // ignored.
                        if (positionOfEqualsSign > 0)
                        {
                            key = lineItem.Substring(0, positionOfEqualsSign).ToLower();
                            // Any key containing bkpfile, such as BKPFILE1 or bkpfile_02, counts
                            // as a part entry, which allows parts to be numbered.
                            if (key.Contains("bkpfile"))
                                key = "bkpfile";

                            value = lineItem.Substring(positionOfEqualsSign + 1);
                        }

                        if (!string.IsNullOrEmpty(key))
                        {
                            switch (key)
                            {
                                case "session_filename":
                                    _restoreFilename = value;
                                    bFoundSessionFile = true;
                                    break;

                                case "create_timestamp":
                                    // Hashtable.Add throws ArgumentException if ct, mt or fc
                                    // appears twice, which fails the restore; a repeated
                                    // session_filename simply overwrites the earlier one.
                                    _restoreFileInfo.Add("ct", value);
                                    break;

                                case "modified_timestamp":
                                    _restoreFileInfo.Add("mt", value);
                                    break;

                                case "compressed_filesize":
                                    _restoreFileInfo.Add("fc", value);
                                    break;

                                case "bkpfile":
                                    // Only the text before the first comma is kept:
                                    // "bkpfile1=part1.gz,123" adds part1.gz.
                                    string[] bkpFileParts = value.Split(',');
                                    _restoreFileList.Add(bkpFileParts[0]);
                                    break;
                            }
                        }
                    }
                }
            }

            return bFoundSessionFile;
        }

        /// <summary>
        /// If the target already exists, the user is asked what to do. Yes keeps the name and lets
        /// DecompressFiles overwrite the file. No opens a save dialog whose choice replaces both
        /// _restoreFilename and _restoreFolder. Cancel, or an empty dialog result, throws, and the
        /// restore method reports this through FailedRestore. A target that does not exist returns
        /// without any prompt.
        /// </summary>
        private void CheckFileExist()
        {
            FileInfo fi = new FileInfo(_restoreFolder + _restoreFilename);
            if (fi.Exists)
            {
                DialogResult overwriteDialogResult = frmTallySystem.mainFormControl.ShowMessageBox("File to restore already exists in selected folder.  Overwrite existing configuration?", "Restoring " + _restoreFilename, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (overwriteDialogResult == DialogResult.No)
                {
                    string newFileName = frmTallySystem.mainFormControl.ShowSaveRestoreFileDialog(_restoreFolder + _restoreFilename);
                    if (!string.IsNullOrEmpty(newFileName))
                    {
                        _restoreFilename = Utils.GetFileName(newFileName);
                        // The trailing backslash keeps the folder-plus-filename concatenation used
                        // elsewhere valid.
                        _restoreFolder = Utils.GetDirectoryWithoutTrailingBackslash(newFileName) + @"\";
                    }
                    else
                        throw new Exception("User requested to cancel restore to local file: " + _restoreFolder + _restoreFilename);
                }
                else if (overwriteDialogResult == DialogResult.Cancel)
                    throw new Exception("User requested to cancel restore to local file: " + _restoreFolder + _restoreFilename);
            }
        }

        /// <summary>
        /// Resolves folder plus fileName to an absolute path and accepts it only if it lies
        /// strictly below folder, compared case-insensitively. With folder C:\r\, a.cfg gives
        /// C:\r\a.cfg and passes; ..\a.cfg gives C:\a.cfg and fails. An empty name gives C:\r\
        /// itself, which fails the length test. Relies on folder already ending in a separator,
        /// since the two strings are joined directly.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string fileName)
        {
            string baseFull = Path.GetFullPath(folder);
            // Without the trailing separator, C:\r would also be a prefix of C:\rx\a.cfg.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;

            string full = Path.GetFullPath(folder + fileName);
            return full.Length > baseFull.Length &&
                   full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends a backslash if missing, so C:\data becomes C:\data\; a null path throws
        /// NullReferenceException from EndsWith.
        /// </summary>
        private string FolderPathValidation(string pathName)
        {
            if (!pathName.EndsWith(@"\"))
            {
                pathName += @"\";
            }

            return pathName;
        }

        /// <summary>
        /// Gunzips the temp file into _restoreFolder plus _restoreFilename, replacing any existing
        /// file, then stamps its creation and last-write times from the FILETIME values ct and mt.
        /// The timestamps are set after the output stream is closed, since later writes would
        /// update the last-write time. A temp file that is not valid gzip makes GZipStream throw,
        /// ending the restore through FailedRestore.
        /// </summary>
        private void DecompressFiles(long mt, long ct)
        {
            using (FileStream backupFs = new FileStream(Path.GetTempPath() + "tc2bckup.gz", FileMode.Open))
            {
                using (FileStream decompressFs = new FileStream(_restoreFolder + _restoreFilename, FileMode.Create))
                {
                    using (GZipStream decompressionStream = new GZipStream(backupFs, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressFs);
                    }
                }

                DateTime lastWriteTime = DateTime.FromFileTimeUtc(mt);
                DateTime createTime = DateTime.FromFileTimeUtc(ct);

                FileInfo restoredFile = new FileInfo(_restoreFolder + _restoreFilename);
                restoredFile.CreationTimeUtc = createTime;
                restoredFile.LastWriteTimeUtc = lastWriteTime;
            }
        }

        /// <summary>
        /// Each On method raises its event only when a handler is attached. Handlers run on the
        /// thread executing the restore task, which is not necessarily the form's UI thread.
        /// </summary>
        protected virtual void OnFTPFailedDownload(FTPFailedDownloadEventArgs e)
        {
            if (FailedFTPDownload != null)
                FailedFTPDownload(this, e);
        }

        protected virtual void OnFailedRestore(FailedRestoreEventArgs e)
        {
            if (FailedRestore != null)
                FailedRestore(this, e);
        }

        protected virtual void OnFinishedRestore(FinishedRestoreEventArgs e)
        {
            if (FinishedRestore != null)
                FinishedRestore(this, e);
        }
    }

    /// <summary>
    /// Carries the exception that ended a restore through FailedRestore.
    /// </summary>
    public class FailedRestoreEventArgs : EventArgs
    {
        private Exception _ex;

        public FailedRestoreEventArgs(Exception e)
        {
            _ex = e;
        }

        public Exception Exception
        {
            get { return _ex; }
        }
    }

    public class FTPFailedDownloadEventArgs : EventArgs
    {
        private Exception _ex;
        private TSIRestore.RestoreType _restoreType;

        public FTPFailedDownloadEventArgs(Exception e, TSIRestore.RestoreType restoreType)
        {
            _ex = e;
            _restoreType = restoreType;
        }

        /// <summary>
        /// Assumes the stored exception is a WebException; the cast throws InvalidCastException
        /// otherwise. An FTP 550 reply (ActionNotTakenFileUnavailable) maps to a readable message
        /// chosen by restore type. Any other failure, including one with no FTP response, returns
        /// the exception's own message.
        /// </summary>
        public string FailedDescription
        {
            get
            {
                WebException ftpWebExrecution = (WebException) _ex;
                FtpWebResponse ftpResponse = ftpWebExrecution.Response as FtpWebResponse;
                if (ftpResponse != null && ftpResponse.StatusCode ==
                    FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    if (_restoreType == TSIRestore.RestoreType.METADATA)
                        return "No backup information was found or backup metadata file missing";
                    else
                        return ("Expected backup file(s) could not be found on TSI");
                }
                else
                    return ftpWebExrecution.Message;
            }
        }
    }

    /// <summary>
    /// Carries the folder the file was finally restored into, which reflects any redirect made in
    /// CheckFileExist.
    /// </summary>
    public class FinishedRestoreEventArgs : EventArgs
    {
        private string _restoreFolder;

        public FinishedRestoreEventArgs(string restoreFolder)
        {
            _restoreFolder = restoreFolder;
        }

        public string RestoreFolder
        {
            get { return _restoreFolder; }
        }
    }
}
