/*
 * Moves session files and their companion files between a local temp folder and the remote units
 * of a TSI pair over SSH, and checks that the pair holds the same configurations. Most operations
 * take a TSIOpenSettings and try its two addresses, IPAddress1 then IPAddress2, with
 * string-address overloads doing the single-host work. A download fetches the session file, then
 * every file listed in its pending-merge metadata, and then hands the result to the load-session
 * callback given at construction. An upload pushes the support files first, then the session file,
 * and then compares the two units' config directories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Drawing.Printing;

using System.Windows.Forms;

using TallyConsoleApplication.SSH_handler;


namespace TallyConsoleApplication
{
    class frmTsiRemoteFiles
    {
        /// <summary>
        /// Shared SSH client, used only when opening a remote session file; the static methods
        /// create their own TsiSSH instances.
        /// </summary>
        TsiSSH RemoteInterface;
        /// <summary>
        /// Passed to directory listings in CheckTSIConfigs; the static methods take their own
        /// frmTallySystem argument instead.
        /// </summary>
        frmTallySystem TallySystem;
        /// <summary>
        /// Callback invoked once a session file and its support files are in the temp folder, with
        /// the local folder, file name, TSI name, chosen address and remote directory.
        /// </summary>
        dlgInitializeSessionLoad dlgLoadSession;

        public frmTsiRemoteFiles(frmTallySystem system, dlgInitializeSessionLoad LoadSession)
        {
            TallySystem = system;
            dlgLoadSession = LoadSession;
            RemoteInterface = new TsiSSH();
        }

        /// <summary>
        /// Opens the first entry of the TSI's selected configuration list, but only when the TSI is
        /// assumed online. If that entry is null, the list is read again through
        /// frmTSIOpen.ReadCurrentConfigList and then checked a second time. An empty array or an
        /// empty name ends the call with nothing done.
        /// </summary>
        public void frmTSIDownloadGivenTsiCurrentConfig( TSIOpenSettings TSI )
        {
            // ret_code holds the last line marker reached, so the exception trace can report how
            // far the checks got before a failure.
            string ret_code = Utils.__LINE__();
            
            try {
            
            ret_code = Utils.__LINE__();
            if (TSI.AssumeOnline)
            {
                ret_code = Utils.__LINE__();

                if (TSI.SelectedConfig != null)
                {
                    ret_code = Utils.__LINE__();
                    if (TSI.SelectedConfig.Length != 0)
                    {
                        // Check to see if one of the servers is down
                        ret_code = Utils.__LINE__();
                        if (TSI.SelectedConfig[0] == null)
                        {
                            // Refreshes the selected configuration list in place; the null check
                            // below then sees the refreshed value.
                            frmTSIOpen.ReadCurrentConfigList(TSI);
                        }

                        if (TSI.SelectedConfig[0] != null)
                        {
                            ret_code = Utils.__LINE__();
                            if (TSI.SelectedConfig[0].Length > 0)
                            {
                                ret_code = Utils.__LINE__();
                                // Now call for file transfer;
                                frmTSIRemoteFileOpen(TSI, TSI.SelectedConfig[0]);
                            }
                        }
                    }
                }
            }

            }
            catch (System.Exception ex)
            {
                // Any exception from the reload or the transfer is traced here and not rethrown,
                // so callers get no sign of a failure.
                Trace.WriteException(ex, false,true, 
                    Utils.__FUNCTION__("frmTSIDownloadGivenTsiCurrentConfig"),
                    Utils.__LINE__(),ret_code);
            }
        }


        /// <summary>
        /// Downloads File from the remote TC2 directory into Config.LocalTempFolder, then its
        /// support files, and then invokes the load-session callback. IPAddress1 wins whenever
        /// PhysicalSessionFile.ValidIPv4String accepts it, and IPAddress2 is tried only when it
        /// does not. The outcome of the download does not affect whether the callback runs.
        /// </summary>
        public void frmTSIRemoteFileOpen(TSIOpenSettings TSI, string File )
        {
        if (TSI.AssumeOnline != true)
        {
            return;
        }
        
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                RemoteInterface.TsiSSHdownload(TSI.IPAddress1, TsiSSH.default_tc2_directory, File,
                                                Config.LocalTempFolder, File, null);

                // Support files are read from the session file's metadata, so the session file
                // must already be in the temp folder at this point.
                DownloadSupportFiles(TSI, Config.LocalTempFolder + File);

                dlgLoadSession(Config.LocalTempFolder, File, TSI.TSIName, TSI.IPAddress1, TsiSSH.default_tc2_directory, File);
                // Returning here keeps the second address from also downloading and loading the
                // same session.
                return;
            }

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                RemoteInterface.TsiSSHdownload(TSI.IPAddress2, TsiSSH.default_tc2_directory, File,
                                                Config.LocalTempFolder, File, null);

                DownloadSupportFiles(TSI, Config.LocalTempFolder + File);

                dlgLoadSession(Config.LocalTempFolder, File, TSI.TSIName, TSI.IPAddress2, TsiSSH.default_tc2_directory, File);
            }
        }


        /// <summary>
        /// Pushes a local session file and its support files to the TSI and then checks that both
        /// units list matching configs. Support files go first. The reboot flag maps to
        /// RebootMode.Reboot or RebootMode.None for the session-file update.
        /// </summary>
        public void frmTSIRemoteFileUpload( TSIOpenSettings TSI, string PathAndFilename, bool reboot = false )
        {
            // No frmTallySystem is available here, so null is passed on to the upload helpers.
            frmTallySystem ts = null;

            UploadSupportFiles(TSI, PathAndFilename, ts);

            // Update the TC2 file

            string destination_filename = System.IO.Path.GetFileName(PathAndFilename);

            TSIRemoteSession.UpdateRemoteSessionFile(TSI,
                                                    PathAndFilename,
                                                    true, ts, 
                                                    reboot == true ? 
                                                    TSIRemoteSession.RebootMode.Reboot :
                                                    TSIRemoteSession.RebootMode.None);



            // Check to see if the configs are consistent between the TSI configurations

            CheckTSIConfigs(TSI);
        }


        /// <summary>
        /// Reader signature shared by both address forms: T is either a whole TSIOpenSettings or a
        /// single IP string, so one generic loop can serve both.
        /// </summary>
        public delegate bool TSIFilesReadDelegate<T>(T TsiAddress, string remoteDirectory, string remoteFilename, string localDirectory, string localFilename, TSIOpenSettings.LocalFileTransfer fnc, frmTallySystem ts);
        /// <summary>
        /// Fetches every file named in a session's pendingToMergeFileList from the remote TC2
        /// directory into Config.LocalTempFolder, keeping the same short name. If the metadata
        /// cannot be read, it returns true, so an unreadable or plain session counts as success. A
        /// failed file sets the result to false, but the loop keeps going, so one missing file does
        /// not stop the rest.
        /// </summary>
        public static bool DownloadSupportFiles<T1>(T1 TsiAddress, string sessionFileName, TSIFilesReadDelegate<T1> ReadFnc)
        {
        bool ret_code = true;
        
                SessionProperties mySessionProperties = new SessionProperties();

					if (Session.PeekSessionMetadata(sessionFileName, ref mySessionProperties) == false)
	                {
                    return ret_code;
                }
    
				if (mySessionProperties.pendingToMergeFileList.Count > 0)
                {
					foreach (MergeSessionInfo fileName in mySessionProperties.pendingToMergeFileList)
                    {
                    // Only the file name is kept. For example, an entry of D:\shows\extra.tc2 is
                    // fetched as extra.tc2 on both sides.
                    string shortFileName = System.IO.Path.GetFileName(fileName.Filename);
                        
                        // Try to get it from the TSI
                        TSIOpenSettings.LocalFileTransfer UpdateAction = new TSIOpenSettings.LocalFileTransfer(new TsiSSH().TsiSSHupload);

                        if ( ReadFnc( TsiAddress, TsiSSH.default_tc2_directory, shortFileName, Config.LocalTempFolder, shortFileName, UpdateAction, null) == false)
                        {
                            ret_code = false;   // Error, file not found on any of the two TSI IP address
                        }
                    }
                }

            return ret_code;
        }



        /// <summary>
        /// Pair form: TSIOpenSettings.TSIFilesRead receives the whole settings object and decides
        /// which address to use.
        /// </summary>
        public static bool DownloadSupportFiles(TSIOpenSettings TSI, string sessionFileName)
        {
            return DownloadSupportFiles<TSIOpenSettings>(TSI, sessionFileName, TSIOpenSettings.TSIFilesRead);
        }
        
        /// <summary>
        /// Single-host form for when one IP string is already known.
        /// </summary>
        public static bool DownloadSupportFiles(string TsiIPAddress, string sessionFileName)
        {
            return DownloadSupportFiles<string>(TsiIPAddress, sessionFileName, TSIOpenSettings.TSIFilesRead);
        }


        /// <summary>
        /// Writer signature matching the reader, except that ts defaults to null.
        /// </summary>
        public delegate bool TSIFilesWriteDelegate<T>(T TsiAddress, string remoteDirectory, string remoteFilename, string localDirectory, string localFilename, TSIOpenSettings.LocalFileTransfer fnc, frmTallySystem ts = null);
        /// <summary>
        /// Upload counterpart of DownloadSupportFiles with the same loop and failure rules. Here
        /// sessionFileName is joined onto Config.LocalTempFolder with Utils.ConcatenatePathAndFile
        /// before the metadata is read. Each listed file is sent from the temp folder under its
        /// short name.
        /// </summary>
        public static bool UploadSupportFiles<T1>(T1 TsiAddress, string sessionFileName, TSIFilesWriteDelegate<T1> WriteFnc, frmTallySystem ts)
        {
        bool ret_code = true;
        SessionProperties mySessionProperties = new SessionProperties();

				if (Session.PeekSessionMetadata(Utils.ConcatenatePathAndFile(Config.LocalTempFolder, sessionFileName), ref mySessionProperties) == false)
                {
                    return ret_code;
                }
    
				if (mySessionProperties.pendingToMergeFileList.Count > 0)
                {
					foreach (MergeSessionInfo fileName in mySessionProperties.pendingToMergeFileList)

                    {
                    string shortFileName = System.IO.Path.GetFileName(fileName.Filename);
    
                        TSIOpenSettings.LocalFileTransfer UpdateAction = new TSIOpenSettings.LocalFileTransfer(new TsiSSH().TsiSSHupload);

                        if ( WriteFnc( TsiAddress, TsiSSH.default_tc2_directory, shortFileName, Config.LocalTempFolder, shortFileName, UpdateAction, ts) == false)
                        {
                            ret_code = false;
                        }
                    }
                }

            return ret_code;
        }

        /// <summary>
        /// Pair form: TSIOpenSettings.TSIFilesWrite receives the whole settings object.
        /// </summary>
        public static bool UploadSupportFiles(TSIOpenSettings TSI, string sessionFileName, frmTallySystem ts)
        {
            return UploadSupportFiles<TSIOpenSettings>(TSI, sessionFileName, TSIOpenSettings.TSIFilesWrite, ts);
        }

        public static bool UploadSupportFiles(string TsiIPAddress, string sessionFileName, frmTallySystem ts)
        {
            return UploadSupportFiles<string>(TsiIPAddress, sessionFileName, TSIOpenSettings.TSIFilesWrite, ts);
        }

        /// <summary>
        /// Copies a session's support files, which are expected beside the session file on disk,
        /// into Config.LocalTempFolder, overwriting any copies already there. A failed copy is
        /// reported in a message box, and the loop moves on to the next file.
        /// </summary>
        public void CopySupportFiles( string sessionFileName )
        {
        SessionProperties mySessionProperties = new SessionProperties();

					if (Session.PeekSessionMetadata(sessionFileName, ref mySessionProperties) == false)
					{
                    return;
                }
    
					if (mySessionProperties.pendingToMergeFileList.Count > 0)
                    {
					foreach (MergeSessionInfo fileName in mySessionProperties.pendingToMergeFileList)
					{
						string shortFileName = System.IO.Path.GetFileName(fileName.Filename);
						string destFileName = Config.LocalTempFolder + shortFileName;

						if (System.IO.File.Exists(destFileName) == true)
						{
							System.IO.File.Delete(destFileName);
						}

						try
						{
							// The source is the session file's folder plus the short name, so
							// support files stored elsewhere under their listed full paths are not
							// found.
							System.IO.File.Copy(System.IO.Path.GetDirectoryName(sessionFileName) + "\\" + shortFileName, destFileName, true);
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.ToString(), "Copyinging support files", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
        } // CopySupportFiles


        /// <summary>
        /// Asks one unit for a remote file's size, IPAddress1 if it is valid and otherwise
        /// IPAddress2. The result is 0 when neither address is valid, so 0 can mean either no host
        /// or an empty file.
        /// </summary>
        public static long GetFileSize(TSIOpenSettings TSI, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
        TsiSSH MyTsiSSH = new TsiSSH();
        long file_length = 0;
        
            // Get file length
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1) == true)
            {
                file_length = MyTsiSSH.GetFileSize(TSI.IPAddress1, null, remoteDirectory, remoteFile, ts);
            }
            else if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2) == true)
            {
                file_length = MyTsiSSH.GetFileSize(TSI.IPAddress2, null, remoteDirectory, remoteFile, ts);
            }
        return file_length;
        } // GetFileSize
        
        public static long GetFileSize(string ip, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
        TsiSSH MyTsiSSH = new TsiSSH();
        long file_length = 0;
        
            file_length = MyTsiSSH.GetFileSize(ip, null, remoteDirectory, remoteFile, ts);
        	return file_length;
        } // GetFileSize



        /// <summary>
        /// Uploads the extension file to every valid address, IPAddress1 and then IPAddress2, so
        /// both units of a pair receive it. Nothing reports whether either upload worked.
        /// </summary>
        public static void UploadExtensionFile(TSIOpenSettings TSI, string Tc2File, frmTallySystem ts )
        {
            string ExtFile = GetExtensionFilename(Tc2File);

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                UploadExtensionFile( TSI.IPAddress1, ExtFile, ts);
            }

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                UploadExtensionFile( TSI.IPAddress2, ExtFile, ts);
            }
        } // UploadExtensionFile


        /// <summary>
        /// Does nothing when the extension file is not in the temp folder, so callers can call it
        /// without checking that the file exists first.
        /// </summary>
        static void UploadExtensionFile(string IPAddress, string Tc2File, frmTallySystem ts )
        {
            string ExtFile = GetExtensionFilename(Tc2File);

            // upload only if file exists.

            if (File.Exists(Config.LocalTempFolder + ExtFile))
            {
                TsiSSH MyTsiSSH = new TsiSSH();
                MyTsiSSH.TsiSSHupload(IPAddress, TsiSSH.default_tc2_directory, ExtFile, Config.LocalTempFolder, ExtFile, ts );
            }
        } // UploadExtensionFile


        /// <summary>
        /// Tries IPAddress1 first and returns as soon as that download succeeds. IPAddress2 is
        /// tried only after a failure or an invalid first address. The result is false when neither
        /// address is valid.
        /// </summary>
        public static bool DownloadExtensionFile(TSIOpenSettings TSI, string Tc2File, frmTallySystem ts )
        {
        bool ret_code = false;
            string ExtFile = GetExtensionFilename(Tc2File);

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                ret_code = DownloadExtensionFile( TSI.IPAddress1, ExtFile, ts);
            }

            if (ret_code == true)
            {
                return ret_code;
            }

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                ret_code = DownloadExtensionFile( TSI.IPAddress2, Tc2File, ts);
            }
        
            return ret_code;
        }


        /// <summary>
        /// Fetches the extension file for Tc2File from the remote TC2 directory into the temp
        /// folder under the same name and returns what TsiSSHdownload reports.
        /// </summary>
        public static bool DownloadExtensionFile(string IPAddress, string Tc2File, frmTallySystem ts)
        {
        bool ret_code = false;
            string ExtFile = GetExtensionFilename(Tc2File);

            Trace.Write1(Utils.__FUNCTION__("DownloadExtensionFile") + " " + IPAddress + " " + Tc2File);
            TsiSSH MyTsiSSH = new TsiSSH();
            if (MyTsiSSH.TsiSSHdownload(IPAddress, TsiSSH.default_tc2_directory, ExtFile, Config.LocalTempFolder, ExtFile, ts) == true)
            {
                ret_code = true;
            }

            return ret_code;
        } // DownloadExtensionFile


        /// <summary>
        /// Same first-success-wins order as DownloadExtensionFile, sharing one TsiSSH instance for
        /// both checks. A true answer means at least one unit has the file, not both.
        /// </summary>
        public static bool ExtensionFileExists(TSIOpenSettings TSI, string Tc2File, frmTallySystem ts)
        {
        bool ret_code = false;
        
            string ExtFile = GetExtensionFilename(Tc2File);

            TsiSSH MyTsiSSH = new TsiSSH();

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                ret_code = MyTsiSSH.TsiSSHFileExists(TSI.IPAddress1, TsiSSH.default_tc2_directory, ExtFile, ts);
            }

            if (ret_code == true)
            {
                return ret_code;
            }

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                ret_code = MyTsiSSH.TsiSSHFileExists(TSI.IPAddress2, TsiSSH.default_tc2_directory, ExtFile, ts);
            }
        
            return ret_code;
        }


        /// <summary>
        /// Returns false without contacting anything when the address string is not accepted as
        /// IPv4.
        /// </summary>
        public static bool ExtensionFileExists(string IPAddress, string Tc2File, frmTallySystem ts)
        {
        bool ret_code = false;
        
            string ExtFile = GetExtensionFilename(Tc2File);

            TsiSSH MyTsiSSH = new TsiSSH();

            if ( PhysicalSessionFile.ValidIPv4String(IPAddress))
            {
                ret_code = MyTsiSSH.TsiSSHFileExists(IPAddress, TsiSSH.default_tc2_directory, ExtFile, ts);
            }

            return ret_code;
        }

		/// <summary>
		/// Swaps the session file's extension for the TSI extension-file extension and drops any
		/// directory, so C:\tmp\show.tc2 becomes show followed by
		/// TsiSSH.default_extension_file_extension.
		/// </summary>
		static string GetExtensionFilename(string Tc2File)
		{
			// Construct the extension file
			return Path.GetFileNameWithoutExtension(Tc2File) + TsiSSH.default_extension_file_extension;
		}


		/// <summary>
		/// Runs only when both addresses are valid, so a single-unit TSI is never checked. It lists
		/// the remote TC2 directory on each unit, sorts both lists into the same order, and treats
		/// a non-null result from Utils.FindString as a mismatch, which is logged and shown to the
		/// user.
		/// </summary>
		public void CheckTSIConfigs( TSIOpenSettings TSI )
		{
		List<string> config_list1 = new List<string>();
		List<string> config_list2 = new List<string>();
		
			if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1) == false)
            {
                return;
            }

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2) == false)
            {
                return;
            }
        
			TsiSSH MyTsiSSH = new TsiSSH();

			MyTsiSSH.ListDirectory(TSI.IPAddress1, TsiSSH.default_tc2_directory, ref config_list1, TallySystem);
			MyTsiSSH.ListDirectory(TSI.IPAddress2, TsiSSH.default_tc2_directory, ref config_list2, TallySystem);

			// Sort it 
			
			config_list1.Sort();
			config_list2.Sort();
			
			if ( Utils.FindString(config_list1, config_list2) != null )
			{
				Trace.LogError(Utils.__FUNCTION__("CheckTSIConfigs") + " Configuration Files not consistent " + TSI.IPAddress1 + " " + TSI.IPAddress2);
				
				MessageBox.Show("Configuration Files not consistent", "TSI Pair Configurations", MessageBoxButtons.OK, MessageBoxIcon.Error );

			}
		}

		/// <summary>
		/// Deletes the extension file for Tc2File from one unit's TC2 directory and returns what
		/// TsiSSHfileDelete reports.
		/// </summary>
		public static bool DeleteExtensionFile(string IPAddress, string Tc2File, frmTallySystem ts)
		{
		bool ret_code = false;
			string ExtFile = GetExtensionFilename(Tc2File);

			Trace.Write1(Utils.__FUNCTION__("DeleteExtensionFile") + " " + IPAddress + " " + Tc2File);
			TsiSSH MyTsiSSH = new TsiSSH();
			if (MyTsiSSH.TsiSSHfileDelete(IPAddress, TsiSSH.default_tc2_directory, ExtFile, ts) == true)
			{
				ret_code = true;
			}

			return ret_code;
		} // DeleteExtensionFile


        /// <summary>
        /// Attempts the delete on every valid address. When both are valid, the returned value is
        /// the IPAddress2 result only, so a failure on IPAddress1 can be hidden by a success on
        /// IPAddress2.
        /// </summary>
        public static bool DeleteExtensionFile(TSIOpenSettings TSI, string Tc2File, frmTallySystem ts)
        {
		bool ret_code = false;
			string ExtFile = GetExtensionFilename(Tc2File);

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
				ret_code = DeleteExtensionFile( TSI.IPAddress1, ExtFile, ts);
            }

            if ( PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
				ret_code = DeleteExtensionFile( TSI.IPAddress2, Tc2File, ts);
            }
        
            return ret_code;
        }

    }
}
