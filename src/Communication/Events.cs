/*
 * Declares the delegate types for events in the communication layer and in the backup, restore,
 * discovery, download and timer flows. Every delegate here takes a sender and an argument object,
 * except one that takes six strings.
 */
using System;

namespace TallyConsoleApplication.Communication
{
    public delegate void MessageSendHandler(object sender, MessageSendEventArgs e);
    public delegate void ConnectEventHandler(object sender, EventArgs e);
    public delegate void ReceiveDataEventHandler(object sender, ReceiveEventArgs e);
    public delegate void NetworkConnectEventHandler(object sender, NetworkEventArgs e);
}

namespace TallyConsoleApplication
{
    //
    // Backup
    //
    public delegate void BackupConnectHandler(object sender, BackupConnectEventArgs e);
    /// <summary>
    /// This delegate has no sender or event-argument object. Subscribers get the folder, file,
    /// TSIName, remote IP, remote path and remote file as separate strings, in that order.
    /// </summary>
    public delegate void dlgInitializeSessionLoad(string folder, string file, string TSIName, string RemoteIP, string RemotePath, string RemoteFile);
    public delegate void DiscoveredTSIHandler(object sender, DiscoveredTSIEventArgs e);
    public delegate void ProgressChangedHandler(object sender, ProgressChangedEventArgs e);
    public delegate void FinishedRestoreHandler(object sender, FinishedRestoreEventArgs e);
    public delegate void FinishedBackupHandler(object sender, FinishedBackupEventArgs e);
    public delegate void FailedRestoreHandler(object sender, FailedRestoreEventArgs e);
    public delegate void FailedBackupHandler(object sender, FailedBackupEventArgs e);
    public delegate void FTPFailedDownloadHandler(object sender, FTPFailedDownloadEventArgs e);
    public delegate void ElapsedTimerHandler(object sender, ElapsedTimerEventArgs e);
    public delegate void TSCReaderEndEventHandler(object sender, TSCReaderEventArgs e);
}
