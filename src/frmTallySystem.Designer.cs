namespace TallyConsoleApplication
{
	partial class frmTallySystem
	{
		/// <summary>
		/// Creates the main window's controls. The work is split by area: the grids and their
		/// columns, the menus, the editor panels (port settings, status strip, function keys,
		/// search) and the main layout that places all of them.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			InitializeGrids();
			InitializeMenus();
			InitializeEditorPanels();
			InitializeMainLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
