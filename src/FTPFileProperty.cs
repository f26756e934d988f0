namespace TallyConsoleApplication
{
    /// <summary>
    /// One entry of an FTP directory listing (FTPHelper.FTPFileOrDirectoryList).
    /// </summary>
    public class FTPFileProperty
    {
        public string name;
        public bool isDirectory;
        public long size;
    }
}
