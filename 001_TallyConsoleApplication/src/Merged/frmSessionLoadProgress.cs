using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmSessionLoadProgress: ShadedForm
    {







    }
}
