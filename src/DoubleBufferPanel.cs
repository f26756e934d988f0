using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Summary description for DoubleBufferPanel.
	/// </summary>
	public class DoubleBufferPanel: Panel
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		public DoubleBufferPanel()
		{
			// The container is created before the painting styles are set.
			this.InitializeComponent();

			//Added due to ugliness of Panel control, specifically, users complained that Panel was far too flickery, so I attempted to improve.
			SetStyle(ControlStyles.UserPaint |
					 ControlStyles.AllPaintingInWmPaint | 
					 ControlStyles.OptimizedDoubleBuffer, true);		

		}

		/// <summary>
		/// Adding itself to the container means the container disposes it; a null container throws
		/// here.
		/// </summary>
		public DoubleBufferPanel(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);

			this.InitializeComponent();

			//Added due to ugliness of Panel control, specifically, users complained that Panel was far too flickery, so I attempted to improve.
			SetStyle(ControlStyles.UserPaint |
					 ControlStyles.AllPaintingInWmPaint | 
					 ControlStyles.OptimizedDoubleBuffer, true);		

		}

		#region Event Handlers


		/// <summary>
		/// Represents the method that handles the key down event of the panel.
		/// </summary>
		public delegate void KeyDownHandler(object sender,DoubleBufferPanelEventArgs e);

		/// <summary>
		/// Represents the method that handles the key up event of the panel.
		/// </summary>
		public delegate void KeyUpHandler(object sender,DoubleBufferPanelEventArgs e);

		/// <summary>
		/// PanelOnKeyDown event handlers
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnKeyDownHandler(DoubleBufferPanelEventArgs e)
		{
            // With no subscribers the key press is dropped.
            if (PanelOnKeyDown != null)
            {
                PanelOnKeyDown(this, e);
            }
		}
		/// <summary>
		/// PanelOnKeyUp event handlers
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnKeyUpHandler(DoubleBufferPanelEventArgs e)
		{
            if (PanelOnKeyUp != null)
            {
                PanelOnKeyUp(this, e);
            }
		}

		/// <summary>
		/// KeyDown override
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Base OnKeyDown is not called, so the panel's standard KeyDown event is never raised
			// and subscribers must use PanelOnKeyDown instead.
			DoubleBufferPanelEventArgs eventArgs = new DoubleBufferPanelEventArgs(e);
			this.OnKeyDownHandler(eventArgs);
		}

		/// <summary>
		/// KeyUp override
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Base OnKeyUp is not called either, so only PanelOnKeyUp fires.
			DoubleBufferPanelEventArgs eventArgs = new DoubleBufferPanelEventArgs(e);
			this.OnKeyUpHandler(eventArgs);
		}

		/// <summary>
		/// Occurs when a key is pressed while the panel has focus.
		/// </summary>
		public event KeyDownHandler PanelOnKeyDown;

		/// <summary>
		/// Occurs when a key is released while the panel has focus.
		/// </summary>
		public event KeyUpHandler PanelOnKeyUp;

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
