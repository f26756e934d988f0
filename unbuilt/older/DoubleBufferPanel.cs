/*
 * Provides a panel that paints through an off-screen buffer and republishes its key events as its
 * own PanelOnKeyDown and PanelOnKeyUp events. Both constructors build the component container and
 * then turn on the same three paint styles. Key presses flow from the overridden OnKeyDown/OnKeyUp
 * into a wrapping event-args object, then through the virtual raisers to subscribers.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DoubleBufferPanel : System.Windows.Forms.Panel
    {
        private System.ComponentModel.IContainer components;

        public event KeyDownHandler PanelOnKeyDown;
        public event KeyUpHandler PanelOnKeyUp;

        #region Constructors
        public DoubleBufferPanel()
        {
            // Setting these styles together routes all painting, background included, through the
            // control's own paint code into a buffer, so redraws don't flicker.
            this.InitializeComponent();
			
            //// Set standard double buffer strategy
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint 
                        | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public DoubleBufferPanel(System.ComponentModel.IContainer container) 
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();

            //// Set standard double buffer strategy
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint 
                        | ControlStyles.OptimizedDoubleBuffer, true);
        }
		#endregion
		
		#region Overriden window message handlers
		protected virtual void OnKeyDownHandler(DoubleBufferPanelEventArgs e)
		{
			// The null check skips raising when nobody has subscribed; a subclass that overrides
			// this raiser sees every key-down before subscribers do.
			if (PanelOnKeyDown != null) 
				this.PanelOnKeyDown(this, e);
		}

		protected virtual void OnKeyUpHandler(DoubleBufferPanelEventArgs e)
		{
			if (PanelOnKeyUp != null) 
				this.PanelOnKeyUp(this, e);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// base.OnKeyDown is not called, so the ordinary KeyDown event is not raised; listeners
			// must subscribe to PanelOnKeyDown instead.
			DoubleBufferPanelEventArgs de = new DoubleBufferPanelEventArgs(e);
			OnKeyDownHandler(de);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			DoubleBufferPanelEventArgs de = new DoubleBufferPanelEventArgs(e);
			OnKeyUpHandler(de);
		}

		#endregion

        #region  Component Designer generated code
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.

		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if (components != null)components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
		#endregion

        #region Delegates
        public delegate void KeyDownHandler(object sender, DoubleBufferPanelEventArgs e); 
        public delegate void KeyUpHandler(object sender, DoubleBufferPanelEventArgs e); 	
		#endregion
    }
}
