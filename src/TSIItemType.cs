namespace TallyConsoleApplication
{
    /// <summary>
    /// Kind of configuration item reported with a TSI configuration update.
    /// </summary>
    public enum TSIItemType
    {
        GPIO
    }
}
