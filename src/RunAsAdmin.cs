using System.Security.Principal;
using System.Windows.Forms;


namespace TallyConsoleApplication
{
    class RunAsAdmin
    {
        public static bool IsElevated
        {
            get
            {
                // Looks at the owner SID of the current token, which is the Administrators group
                // when the process runs elevated.
                return (WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid));
            }
        }
    }
}
