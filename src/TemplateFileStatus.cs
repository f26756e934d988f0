/*
 * Keeps three device definition files in step with every TSI address held in a settings object.
 * For each file, UpdateTsiTemplates passes the stored size and write time by ref to Update, which
 * compares them with the local copy under Config.DefinitionsFolder. When either value differs, the
 * file is uploaded to all valid addresses and the new values are written back into the settings.
 * When both match, only addresses whose remote copy has a different size receive it.
 * TsiAddressProcess does the address walk and applies whichever per-address delegate it is given.
 */
using System;
using System.IO;
using TallyConsoleApplication.SSH_handler;

namespace TallyConsoleApplication
{
    class TemplateFileStatus
    {
        /// <summary>
        /// Per-address action used by TsiAddressProcess; returns whether the file was sent to that
        /// address.
        /// </summary>
        public delegate bool TsiAddressProc(String ip, String file, frmTallySystem ts);

        public TemplateFileStatus() { }

        public bool UpdateTsiTemplates(TSIOpenSettings TSI, frmTallySystem ts)
        {
            // Combined with |= rather than ||, so all three files are still checked after an
            // earlier one reports an update.
            bool updated = false;
            long length;
            DateTime date;
            {
                length = TSI.DevFileResourceDeviceSize;
                date = TSI.DevFileResourceDeviceDate;
                updated |= Update(TSI, "ResourceDevices.dev", ref length, ref date, ts);
                // Copying the ref values back stores the local size and time, so the next call
                // compares against them and does not resend an unchanged file.
                TSI.DevFileResourceDeviceSize = length;
                TSI.DevFileResourceDeviceDate = date;
            }
            {
                length = TSI.DevFileStatusDeviceSize;
                date = TSI.DevFileStatusDeviceDate;
                updated |= Update(TSI, "StatusDevices.dev", ref length, ref date, ts);
                TSI.DevFileStatusDeviceSize = length;
                TSI.DevFileStatusDeviceDate = date;
            }
            {
                length = TSI.DevFileDeviceIoListSize;
                date = TSI.DevFileDeviceIoListDate;
                updated |= Update(TSI, "DeviceIOList.dev", ref length, ref date, ts);
                TSI.DevFileDeviceIoListSize = length;
                TSI.DevFileDeviceIoListDate = date;
            }
            return updated;
        }

        private bool Update(TSIOpenSettings TSI, string Filename, ref long Length, ref DateTime Date, frmTallySystem ts)
        {
            TsiSSH tsiSSH = new TsiSSH();

            FileInfo fileInfo = new FileInfo(Config.DefinitionsFolder + Filename);
            // Example: the stored length is 0 and the local file is 2048 bytes, so the file goes
            // to every address and 2048 is recorded. The result is true even when no address is
            // valid.
            if (fileInfo.Length != Length)
            {
                TsiAddressProcess(TSI, Filename, Send, ts);
                Length = fileInfo.Length;
                Date = fileInfo.LastWriteTime;
                return true;
            }
            else if (fileInfo.LastWriteTime != Date)
            {
                // The size matched but the write time changed, for example after a same-size edit,
                // so the same unconditional upload is done.
                TsiAddressProcess(TSI, Filename, Send, ts);
                Length = fileInfo.Length;
                Date = fileInfo.LastWriteTime;
                return true;
            }
            else
            {
                // Local state is unchanged, so each device is checked individually; the result is
                // true only if at least one address was sent the file.
                return TsiAddressProcess(TSI, Filename, SendIfDifferent, ts);
            }
        }

        private bool TsiAddressProcess(TSIOpenSettings TSI, string filename, TsiAddressProc addrProc, frmTallySystem ts)
        {
            bool updated = false;
            string ip;
            int port = 0;
            // The loop ends when GetIPAddress returns null. port starts at 0 and is passed by ref,
            // so its value carries from one call to the next.
            while ((ip = TSI.GetIPAddress(ref port)) != null)
            {
                // Strings that are not valid IPv4 addresses are skipped without calling the
                // delegate.
                if (PhysicalSessionFile.ValidIPv4String(ip))
                {
                    updated |= addrProc(ip, filename, ts);
                }
            }
            return updated;
        }

        private bool Send(String ip, String templateFileName, frmTallySystem ts)
        {
            TsiSSH tsiSSH= new TsiSSH();
            tsiSSH.TsiSSHTemplateFileupload(ip, null, templateFileName, ts);
            // Reports true once the upload call returns; nothing from the upload is inspected.
            return true;
        }

        private bool SendIfDifferent(String ip, String templateFileName, frmTallySystem ts)
        {
            FileInfo fileInfo = new FileInfo(Config.DefinitionsFolder + templateFileName);
            TsiSSH tsiSSH = new TsiSSH();
            long length = tsiSSH.GetTemplateFileSize(ip, templateFileName, ts);
            // Only the remote size is compared, so a remote copy of equal length counts as
            // current, whatever its content.
            if (fileInfo.Length != length)
            {
                length = fileInfo.Length;
                Send(ip, templateFileName, ts);
                return true;
            }
            return false;
        }

    }
}
