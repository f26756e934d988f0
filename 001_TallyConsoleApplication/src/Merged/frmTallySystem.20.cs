namespace TallyConsoleApplication
{
  public partial class frmTallySystem
  {











  }
}
