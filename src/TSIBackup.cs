using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Backup of the session (and its merge files) to the TSIBCKUP folder of a TSI over FTP, in
    /// the layout TSIRestore reads back: per file one gzip-compressed copy, split into parts, and
    /// a ".txt" metadata file naming the session file, its timestamps, the compressed size and
    /// the parts in order.
    /// </summary>
    public class TSIBackup
    {
        public enum BackupState
        {
            OK,
            ERROR,
            ERROR_SAVE,
            ERROR_EXCEED_MAX_BCKUP_SIZE,
            ERROR_MIN_FREE_SPACE,
            ERROR_CANCELLED
        }

        private const string BACKUP_PART_EXTENSION = ".bkp";
        private const string METADATA_EXTENSION = ".txt";
        private const int BACKUP_PART_SIZE = 512 * 1024;

        private volatile bool _running;
        private volatile bool _stopRequested;
        private byte[] _backupFileHashValue = new byte[0];
        private bool _backupFileInSync;

        public event BackupConnectHandler BackupConnect;
        public event FailedBackupHandler FailedBackup;
        public event FinishedBackupHandler FinishedBackup;
        public event ProgressChangedHandler ProgressChanged;

        /// <summary>
        /// MD5 of the session file of the last backup (empty before one was made).
        /// </summary>
        public byte[] BackupFileHashValue
        {
            get { return _backupFileHashValue; }
        }

        /// <summary>
        /// Whether the current session still matches the last backup; maintained by the caller.
        /// </summary>
        public bool BackupFileInSync
        {
            get { return _backupFileInSync; }
            set { _backupFileInSync = value; }
        }

        public bool IsBackupRunning()
        {
            return _running;
        }

        /// <summary>
        /// Asks a running backup or clear to stop before its next file transfer.
        /// </summary>
        public void Stop()
        {
            _stopRequested = true;
        }

        /// <summary>
        /// Backs up the files (key: file name on the TSI, value: local path of the copy to send;
        /// the first entry is the session file) to every TSI in the list. Runs to completion on
        /// the calling thread, raising BackupConnect and ProgressChanged on the way; failures are
        /// returned as the state (and traced), the caller reports them.
        /// </summary>
        public BackupState Start(List<TSISystem> tsiList, OrderedDictionary backupFiles)
        {
            if (_running)
                return BackupState.ERROR;

            _running = true;
            _stopRequested = false;
            try
            {
                List<BackupItem> items = PrepareBackupItems(backupFiles);

                long compressedTotal = 0;
                foreach (BackupItem item in items)
                    compressedTotal += item.compressed.Length;
                if (Config.UseMaxBackupSize && compressedTotal > (long)Config.MaxBackupSize * 1024)
                {
                    Trace.LogError("Backup size " + compressedTotal + " bytes exceeds the limit of " + Config.MaxBackupSize + "KB");
                    return BackupState.ERROR_EXCEED_MAX_BCKUP_SIZE;
                }

                FTPHelper ftp = new FTPHelper();
                foreach (TSISystem tsi in tsiList)
                {
                    if (_stopRequested)
                        return BackupState.ERROR_CANCELLED;

                    OnBackupConnect(new BackupConnectEventArgs(tsi));

                    // The free space is known once a backup query has answered.
                    if (Config.UseMinBackupFreeSpace && tsi.CurrentTotalSpace > 0 &&
                        tsi.CurrentFreeSpace < (long)Config.MinBackupFreeSpace * 1024)
                    {
                        Trace.LogError("TSI " + tsi.IPAddress + ": free space " + tsi.CurrentFreeSpace + " bytes is below the required " + Config.MinBackupFreeSpace + "KB");
                        return BackupState.ERROR_MIN_FREE_SPACE;
                    }

                    string ftpRoot = "ftp://" + tsi.IPAddress + "/";
                    string ftpFolder = ftpRoot + Constants.TSI_BACKUP_FOLDER + "/";
                    ftp.FTPMakeDirectory(ftpRoot, Constants.TSI_BACKUP_FOLDER);

                    // "Delete existing files before backup", otherwise merge with them.
                    if (!Config.MergeBkup)
                    {
                        DeleteBackupFiles(ftp, ftpRoot);
                    }

                    int totalParts = 0;
                    foreach (BackupItem item in items)
                        totalParts += item.partCount + 1;
                    int sentParts = 0;

                    foreach (BackupItem item in items)
                    {
                        for (int part = 0; part < item.partCount; part++)
                        {
                            if (_stopRequested)
                                return BackupState.ERROR_CANCELLED;
                            int offset = part * BACKUP_PART_SIZE;
                            int count = Math.Min(BACKUP_PART_SIZE, item.compressed.Length - offset);
                            ftp.FTPUpload(ftpFolder, item.PartName(part), item.compressed, offset, count);
                            OnProgressChanged(new ProgressChangedEventArgs(tsi, (++sentParts * 100) / totalParts));
                        }

                        // The metadata goes last, so a restore never finds it without its parts.
                        byte[] metadata = item.BuildMetadata();
                        ftp.FTPUpload(ftpFolder, item.MetadataName(), metadata, 0, metadata.Length);
                        OnProgressChanged(new ProgressChangedEventArgs(tsi, (++sentParts * 100) / totalParts));
                    }
                    Trace.TraceEvent("TSI " + tsi.IPAddress + ": backup of " + items.Count + " file(s) written to " + ftpFolder);
                }

                if (items.Count > 0)
                    _backupFileHashValue = items[0].hash;
                return BackupState.OK;
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                return BackupState.ERROR;
            }
            finally
            {
                _running = false;
            }
        }

        /// <summary>
        /// Removes the TC2 backup files from the TSIBCKUP folder of every TSI in the list, on a
        /// pool thread. Each TSI that fails raises FailedBackup; FinishedBackup then lists the TSIs
        /// that were cleared.
        /// </summary>
        public void ClearFilesFromTSI(List<TSISystem> tsiList)
        {
            if (_running)
                return;

            _running = true;
            _stopRequested = false;
            List<TSISystem> list = new List<TSISystem>(tsiList);
            Task.Factory.StartNew(() =>
            {
                List<TSISystem> cleared = new List<TSISystem>();
                try
                {
                    FTPHelper ftp = new FTPHelper();
                    foreach (TSISystem tsi in list)
                    {
                        if (_stopRequested)
                            break;
                        try
                        {
                            DeleteBackupFiles(ftp, "ftp://" + tsi.IPAddress + "/");
                            cleared.Add(tsi);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteException(e);
                            OnFailedBackup(new FailedBackupEventArgs(tsi, e, BackupState.ERROR));
                        }
                    }
                }
                finally
                {
                    _running = false;
                }
                OnFinishedBackup(new FinishedBackupEventArgs(cleared, "Backup files cleared from " + cleared.Count + " TSI(s)"));
            });
        }

        private void DeleteBackupFiles(FTPHelper ftp, string ftpRoot)
        {
            List<FTPFileProperty> files = new List<FTPFileProperty>();
            ftp.FTPFileOrDirectoryList(ftpRoot, Constants.TSI_BACKUP_FOLDER, files, false);
            foreach (FTPFileProperty file in files)
            {
                ftp.FTPDelete(ftpRoot + Constants.TSI_BACKUP_FOLDER + "/", file.name);
            }
        }

        private List<BackupItem> PrepareBackupItems(OrderedDictionary backupFiles)
        {
            List<BackupItem> items = new List<BackupItem>();
            foreach (DictionaryEntry entry in backupFiles)
            {
                BackupItem item = new BackupItem();
                item.fileName = (string)entry.Key;
                FileInfo fi = new FileInfo((string)entry.Value);
                item.created = fi.CreationTimeUtc.ToFileTimeUtc();
                item.modified = fi.LastWriteTimeUtc.ToFileTimeUtc();

                byte[] content = File.ReadAllBytes(fi.FullName);
                using (MD5 md5 = MD5.Create())
                {
                    item.hash = md5.ComputeHash(content);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        gz.Write(content, 0, content.Length);
                    }
                    item.compressed = ms.ToArray();
                }
                item.partCount = Math.Max(1, (item.compressed.Length + BACKUP_PART_SIZE - 1) / BACKUP_PART_SIZE);
                items.Add(item);
            }
            return items;
        }

        private class BackupItem
        {
            public string fileName;
            public long created;
            public long modified;
            public byte[] hash;
            public byte[] compressed;
            public int partCount;

            public string PartName(int part)
            {
                return string.Format("{0}.{1:d3}{2}", fileName, part + 1, BACKUP_PART_EXTENSION);
            }

            public string MetadataName()
            {
                return fileName + METADATA_EXTENSION;
            }

            public byte[] BuildMetadata()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("; Tally console session backup");
                sb.AppendLine("session_filename=" + fileName);
                sb.AppendLine("create_timestamp=" + created.ToString());
                sb.AppendLine("modified_timestamp=" + modified.ToString());
                sb.AppendLine("compressed_filesize=" + compressed.Length.ToString());
                for (int part = 0; part < partCount; part++)
                {
                    int size = Math.Min(BACKUP_PART_SIZE, compressed.Length - part * BACKUP_PART_SIZE);
                    sb.AppendLine(string.Format("bkpfile{0}={1},{2}", part + 1, PartName(part), size));
                }
                return System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            }
        }

        protected virtual void OnBackupConnect(BackupConnectEventArgs e)
        {
            if (BackupConnect != null)
                BackupConnect(this, e);
        }

        protected virtual void OnFailedBackup(FailedBackupEventArgs e)
        {
            if (FailedBackup != null)
                FailedBackup(this, e);
        }

        protected virtual void OnFinishedBackup(FinishedBackupEventArgs e)
        {
            if (FinishedBackup != null)
                FinishedBackup(this, e);
        }

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }
    }
}
