using System.ComponentModel;
using System.Windows.Forms;
using System.Media;

using System.Diagnostics.Contracts;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Grid used for the resource I/O tables; it only adds a component container to DataGridView.
	/// </summary>
	public class ResourceIOGridView : System.Windows.Forms.DataGridView
	{
		private System.ComponentModel.IContainer components = null;

		public ResourceIOGridView()
		{
			InitializeComponent();
		}
		public ResourceIOGridView(System.ComponentModel.IContainer container)
		{
			// Registering with the container lets the container dispose this grid together with
			// its other components.
			container.Add(this);

			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on explicit dispose, not during finalization.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// InitializeComponent - creates the component container of this control
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}


}
