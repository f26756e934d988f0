namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// BCS platform flag of the TSI listed under this address (false for an unknown unit).
        /// </summary>
        public static bool FindTsiBcsFlagByIp(string IPAddress)
        {
            TSIOpenSettings TSI = GetTsiByIP(IPAddress);
            return TSI != null && TSI.PlatformIsBCS;
        }
    }
}
