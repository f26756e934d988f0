/*
 * Copies a TSI unit's files over SSH between a remote directory and a local folder, in either
 * direction. Both directions use the same extension filter, so only those four file types are
 * backed up or restored.
 */
using System;
using TallyConsoleApplication.SSH_handler;

namespace TallyConsoleApplication
{
    class Tsi4000Backup
    {
        String[] filter = new string[] { ".acl", ".exj", ".tc2", ".wtm" };

        public void Backup(String IPAddress, String remotePath, String localPath, frmTallySystem ts)
        {
            TsiSSH tsiSSH = new TsiSSH();
            tsiSSH.DownloadDirectory(IPAddress, remotePath, localPath, filter, ts);
        }

        public void Restore(String IPAddress, String remotePath, String localPath, frmTallySystem ts)
        {
            TsiSSH tsiSSH = new TsiSSH();
            tsiSSH.UploadDirectory(IPAddress, remotePath, localPath, filter, ts);
        }

    }
}
