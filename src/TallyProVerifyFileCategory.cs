namespace TallyConsoleApplication
{
    /// <summary>
    /// File categories for Utils.ValidateFile; each is the text put in front of the logged
    /// message when the file is missing.
    /// </summary>
    public static class TallyProVerifyFileCategory
    {
        public const string Session = "Session: ";
    }
}
