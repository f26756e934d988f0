/*
 * Draws a borderless window with its own gradient background, shaded title bar, border and resize
 * grip, and performs moving, resizing, maximizing, minimizing and closing itself. OnPaint lays out
 * titleRect, which the mouse handlers then use for hit-testing, while OnSizeChanged rebuilds the
 * triangular grip region that OnMouseMove tests. Mouse-down records whether a drag started on the
 * title bar or on the grip, mouse-move then moves or resizes the form, and mouse-up clears both
 * flags. The three caption buttons are placed and given enabled or disabled images when the form
 * is first shown, and their hover and click handlers swap images and change the window state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TallyConsoleApplication.Properties;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Summary description for ShadedForm.
	/// </summary>
	public class ShadedForm : Form
	{
		#region Class Constants

		/// <summary>
		/// The form icon is drawn scaled to 22 by 22 pixels inside the 30-pixel title bar.
		/// </summary>
		private const Int32 ICON_SCALED_WIDTH			= 22;
		private const Int32 ICON_SCALED_HEIGHT			= 22;
		private const Int32 TITLE_BAR_HEIGHT			= 30;
		/// <summary>
		/// The white highlight covers only the top 20 of the title bar's 30 pixels.
		/// </summary>
		private const Int32 HIGHLIGHT_TITLE_BAR_HEIGHT	= 20;

		#endregion

		#region Class Members

		/// <summary>
		/// The background gradient runs horizontally from the left colour to the right;
		/// boundaryColour is shared by the outer border, the title border and the dark grip dots.
		/// </summary>
		protected Color								backGradientLeft		= Color.Gainsboro;
		protected Color								backGradientRight		= Color.GhostWhite;
		protected Color								boundaryColour			= Color.FromArgb(96, 96, 96);
		protected Pen								boundary;
		/// <summary>
		/// dialogRect and titleRect are recomputed on every paint; titleRect also serves the mouse
		/// handlers as the drag and double-click area, so it stays empty until the first paint with
		/// the title bar shown.
		/// </summary>
		protected Rectangle							dialogRect;
		protected Rectangle							titleRect;
		protected Rectangle							highlightTitleRect;
		protected LinearGradientBrush				backgroundBrush;
		protected LinearGradientBrush				highlightBrush;
		protected Font								titleFont;
		protected SolidBrush						fontBrush;
		protected SolidBrush						titleBrush;
		protected Pen								titleBoundary;
		/// <summary>
		/// ExitBox decides whether the close button reacts to hover and clicks and whether it shows
		/// its enabled image, separately from ShowExitBox, which decides whether it is visible.
		/// </summary>
		protected Boolean							ExitBox					= true;

		/// <summary>
		/// The mouse's offset from the form's top-left corner in screen coordinates, captured when
		/// the title bar is pressed so the form keeps the same grab point while dragged.
		/// </summary>
		private	 Point								offsetFromTopLeft;

		private  Boolean							mouseDownOnTitleBar		= false;
		private  Boolean							mouseDownOnGrip			= false;
		private  Boolean							mouseOverGrip			= false;
		/// <summary>
		/// A triangle at the bottom-right corner, rebuilt on each resize, that OnMouseMove tests to
		/// detect the pointer over the size grip.
		/// </summary>
		private	 PointF[]							gripRegion				= null;
		/// <summary>
		/// True from the Shown event until FormClosing; exposed through FormIsOpen.
		/// </summary>
		private  Boolean							_formIsOpen				= false;

		protected	Boolean							ShowTitleBar			= true;
		protected	Boolean							ShowExitBox				= true;
		protected	Boolean							ShowMaximizeBox			= true;
		protected	Boolean							ShowMinimizeBox			= true;
		#endregion
		
        // See https://web.archive.org/web/20120627021226/http://support.microsoft.com/kb/140552
        private const Int32 CS_DROPSHADOW = 0x00020000;

		private System.ComponentModel.IContainer	components;
		private System.Windows.Forms.Button			minimizeButton;
		private System.Windows.Forms.Button			maximizeButton;
		private System.Windows.Forms.Button			exitButton;
		private System.Windows.Forms.ToolTip		toolTip;

		#region Class Constructors

		public ShadedForm()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// Custom painting plus the buffered style lets OnPaint draw everything without
			// flicker. The border style is None, so the window has no system caption or frame and
			// this class supplies both.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			base.FormBorderStyle = FormBorderStyle.None;

			boundary = new Pen(boundaryColour);
			fontBrush = new SolidBrush(Color.Black);
			titleBoundary = new Pen(boundaryColour);
			titleBrush = new SolidBrush(Color.LightSteelBlue);
			titleFont = new Font("Arial", 12, FontStyle.Regular);
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// See https://web.archive.org/web/20120627021226/http://support.microsoft.com/kb/140552
		/// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Adding this class style bit before the window is created makes the system draw a
                // drop shadow around the borderless window.
                CreateParams cParams = base.CreateParams;
                cParams.ClassStyle |= 0x00020000;    // CS_DROPSHADOW

                return cParams;
            }
        }

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// A right triangle 21 pixels on each leg with its right angle at the bottom-right
			// corner. For a 292 by 266 form its corners are (271,266), (292,266) and (292,245).
			PointF [] arrow = {
								  new PointF(this.Width-21, this.Height), 
								  new PointF(this.Width, this.Height), 
								  new PointF(this.Width, this.Height-21)
							  };
			this.gripRegion = arrow;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// One pixel is taken off each size because DrawRectangle with the full Width by Height
			// would put the right and bottom edges just outside the window.
			dialogRect	= new Rectangle(0, 0, this.Width-1, this.Height-1);
			// fill the dialog/panel area with the gradient brush
			backgroundBrush = new LinearGradientBrush(dialogRect, backGradientLeft, backGradientRight, LinearGradientMode.Horizontal);
			pe.Graphics.FillRectangle(backgroundBrush, dialogRect);

			// Do we show the title bar?
			if (ShowTitleBar)
			{
				// fill the title area of the dialog/panel with the title brush
				titleRect = new Rectangle(0, 0, dialogRect.Width, TITLE_BAR_HEIGHT);

				// The title is redrawn only when the invalidated area reaches it; the background
				// above is filled regardless, and backgroundBrush is disposed on either path.
				if (titleRect.IntersectsWith(pe.ClipRectangle))
				{
					pe.Graphics.FillRectangle(titleBrush, titleRect);
				
					// highlight the title area
					highlightBrush = new LinearGradientBrush(titleRect, 
															 Color.FromArgb(175, Color.White), 
															 Color.Transparent, 
															 LinearGradientMode.Vertical);
					// The brush's gradient spans the full 30-pixel title, but only the top 20
					// pixels are filled, so the highlight fades from translucent white across the
					// upper two thirds.
					highlightTitleRect = new Rectangle(0, 0, dialogRect.Width, HIGHLIGHT_TITLE_BAR_HEIGHT);
					pe.Graphics.FillRectangle(highlightBrush, highlightTitleRect);
					highlightBrush.Dispose();
					highlightBrush = null;

					// draw the boundary around the title area of the dialog/panel
					pe.Graphics.DrawRectangle(titleBoundary, 
						titleRect.X, titleRect.Y, 
						titleRect.Width, titleRect.Height-1);

					// display the title strings, starting 5px in from the left
					Int32 xPos = 5;

					// show the icon of the form if required
					if (base.ShowIcon)
					{
						// With the icon shown, the text starts at 5 + 22 + 5 = 32 pixels; without
						// it, the text starts at 5.
						Rectangle iconRect = new Rectangle(xPos, 4, ICON_SCALED_WIDTH, ICON_SCALED_HEIGHT);
						pe.Graphics.DrawIcon(this.Icon, iconRect);
						xPos += ICON_SCALED_WIDTH + 5;
					}

					pe.Graphics.DrawString(this.Text, titleFont, fontBrush, xPos, 7);
				}
			}

			backgroundBrush.Dispose();
			backgroundBrush = null;

			// draw the size grip?
			if (this.SizeGripStyle == SizeGripStyle.Show)
			{
				// Six 2-by-2 light dots form a stepped triangle of one, two and three dots. A dark
				// dot is drawn one pixel up and left of each, so the light ones show as a
				// highlight on their lower-right edge.
				SolidBrush whiteBrush = new SolidBrush(Color.LightGray);
				SolidBrush boundaryBrush = new SolidBrush(this.boundaryColour);
				// draw the light lines
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -5, this.Height-13, 2, 2));
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -9, this.Height-9, 2, 2));
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -5, this.Height-9, 2, 2));
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -13, this.Height-5, 2, 2));
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -9, this.Height-5, 2, 2));
				pe.Graphics.FillRectangle(whiteBrush, new Rectangle(this.Width -5, this.Height-5, 2, 2));
				// draw the dark lines
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -6, this.Height-14, 2, 2));
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -10, this.Height-10, 2, 2));
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -6, this.Height-10, 2, 2));
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -14, this.Height-6, 2, 2));
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -10, this.Height-6, 2, 2));
				pe.Graphics.FillRectangle(boundaryBrush, new Rectangle(this.Width -6, this.Height-6, 2, 2));

				boundaryBrush.Dispose();
				whiteBrush.Dispose();

				boundaryBrush = null;
				whiteBrush = null;
			}

			// draw the dialog/panel boundary
			pe.Graphics.DrawRectangle(boundary, dialogRect);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Change the cursor if he is over the grip
			if (this.SizeGripStyle == SizeGripStyle.Show)
			{
				// The grip cursor and mouseOverGrip are updated on every move, and OnMouseDown
				// checks mouseOverGrip to start a resize.
				PointF ptMouse = new PointF(e.X, e.Y);
				if (UIGraphics.PointInPoly(this.gripRegion, ptMouse))
				{
					this.Cursor = Cursors.SizeNWSE;
					this.mouseOverGrip = true;
				}
				else
				{
					this.Cursor = Cursors.Default;
					this.mouseOverGrip = false;
				}
			}

			// Can we drag it about?
			if (e.Button == MouseButtons.Left)
			{
				// Screen coordinates are used because moving the form shifts client coordinates.
				// Example: form at Left 100 and title pressed at client x 40 give screen 140 and
				// offset 40; dragging to screen x 200 sets Left to 160.
				Point mouseLoc = this.PointToScreen(new Point(e.X, e.Y));

				// If mousedown is on the title bar
				if (this.mouseDownOnTitleBar)
				{
					this.Left = mouseLoc.X - this.offsetFromTopLeft.X;
					this.Top  = mouseLoc.Y - this.offsetFromTopLeft.Y;
					Invalidate();
					return;
				}

				// If mousedown is on the size grip
				if (this.mouseDownOnGrip)
				{
					// The bottom-right corner follows the pointer: with Left 100 and the pointer
					// at screen x 400, Width becomes 300.
					this.Width  = mouseLoc.X - this.Left;
					this.Height = mouseLoc.Y - this.Top;
					Invalidate();
					return;
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// determine if we are on the title bar
			if (e.Button == MouseButtons.Left && !this.mouseDownOnTitleBar)
			{
				Point mouseLoc = this.PointToScreen(new Point(e.X, e.Y));
				if (this.titleRect.Contains(new Point(e.X, e.Y)))
				{
					this.offsetFromTopLeft = new Point(mouseLoc.X - this.Left, mouseLoc.Y - this.Top);
					this.mouseDownOnTitleBar = true;
					return;
				}

				if (this.mouseOverGrip)
				{
					this.mouseDownOnGrip = true;
					return;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == MouseButtons.Left)
			{
				this.mouseDownOnTitleBar = false;
				this.mouseDownOnGrip = false;
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			
			// Toggles only when maximizing is allowed and the button is shown, and sets the button
			// image to the action now available.
			if (this.MaximizeBox && this.ShowMaximizeBox && this.titleRect.Contains(e.Location))
			{
				if (this.WindowState == FormWindowState.Normal)
				{
					this.WindowState = FormWindowState.Maximized;
					this.maximizeButton.Image = Resources.form_normal;
				}
				else
				{
					this.WindowState = FormWindowState.Normal;
					this.maximizeButton.Image = Resources.form_maximize;
				}
				
				Invalidate();
				Refresh();
			}
		}

		public Boolean FormIsOpen
		{
			get { return this._formIsOpen; }
		}

		#endregion

		#region Control buttons

		/// <summary>
		/// These three methods set each caption button's image to its enabled or disabled variant;
		/// the maximize one also chooses between restore and maximize from the window state.
		/// </summary>
		private void ExitButtonEnableState(Boolean state)
		{
			this.exitButton.Image = state ? Resources.form_close : Resources.form_close_disabled;

			Invalidate();
			Refresh();
		}

		private void MaximizeButtonEnableState(Boolean state)
		{
			if (state)
				this.maximizeButton.Image = (this.WindowState == FormWindowState.Normal) ? Resources.form_maximize : Resources.form_normal;
			else
				this.maximizeButton.Image = Resources.form_maximize_disabled;

			Invalidate();
			Refresh();
		}

		private void MinimizeButtonEnableState(Boolean state)
		{
			this.minimizeButton.Image = state ? Resources.form_minimize : Resources.form_minimize_disabled;

			Invalidate();
			Refresh();
		}

		#endregion

		#region Label MouseEvents

		private void exitButton_MouseEnter(object sender, EventArgs e)
		{
			// The hover image appears only while the button is enabled, but the tooltip is reset
			// on every entry; RemoveAll also clears the other caption buttons' tips, because all
			// three share one ToolTip.
			if (ExitBox)
			{
				exitButton.Image = Resources.form_close_over;

				Invalidate();
				Refresh();
			}
			toolTip.RemoveAll();
			toolTip.SetToolTip(exitButton, "Close");
		}

		private void exitButton_MouseLeave(object sender, EventArgs e)
		{
			if (ExitBox)
			{
				exitButton.Image = Resources.form_close;

				Invalidate();
				Refresh();
			}
		}

		private void maximizeButton_MouseEnter(object sender, EventArgs e)
		{
			if (MaximizeBox)
			{
				if(WindowState == FormWindowState.Normal)
					maximizeButton.Image = Resources.form_maximize_over;
				else
					maximizeButton.Image = Resources.form_normal_over;

				Invalidate();
				Refresh();
			}
			toolTip.RemoveAll();
			if(WindowState == FormWindowState.Maximized)
				toolTip.SetToolTip(maximizeButton, "Restore Down");
			else
				toolTip.SetToolTip(maximizeButton, "Maximize");
		}

		private void maximizeButton_MouseLeave(object sender, EventArgs e)
		{
			if (MaximizeBox)
			{
				if(WindowState == FormWindowState.Normal)
					maximizeButton.Image = Resources.form_maximize;
				else
					maximizeButton.Image = Resources.form_normal;

				Invalidate();
				Refresh();
			}
		}

		private void minimizeButton_MouseEnter(object sender, EventArgs e)
		{
			if (MinimizeBox)
			{
				minimizeButton.Image = Resources.form_minimize_over;

				Invalidate();
				Refresh();
			}
			
			toolTip.RemoveAll();
			toolTip.SetToolTip(minimizeButton, "Minimize");
		}

		private void minimizeButton_MouseLeave(object sender, EventArgs e)
		{
			if (MinimizeBox)
			{
				minimizeButton.Image = Resources.form_minimize;

				Invalidate();
				Refresh();
			}
		}

		private void exitButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (ExitBox)
			{
				// Closing through the button reports Cancel to a caller that showed the form as a
				// dialog.
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		private void maximizeButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (MaximizeBox)
			{
				// After the toggle the image is the hover variant of the opposite action, because
				// the pointer is still over the button.
				if(WindowState == FormWindowState.Normal)
				{
					WindowState = FormWindowState.Maximized;
					maximizeButton.Image = Resources.form_normal_over;
				}
				else
				{
					WindowState = FormWindowState.Normal;
					maximizeButton.Image = Resources.form_maximize_over;
				}

				Invalidate();
				Refresh();
			}
		}

		private void minimizeButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (MinimizeBox)
			{
				WindowState = FormWindowState.Minimized;
			}
		}

		#endregion

		private void ShadedForm_Shown(object sender, EventArgs e)
		{
			this._formIsOpen = true;
			if (ControlBox)
			{
				// Width - 16 - 6 + 1 + 1 is Width - 20, so at the designer width of 292 the close
				// button lands at 272. Each shown button then steps left by its 16-pixel width
				// plus its margins; with margins of 3 that gives 250 and 228. A hidden button
				// takes no slot.
				Int32 x_location = this.Width - 16 - 6 + 1 + 1; // last is for added padding

				if (this.ShowExitBox)
				{
					exitButton.Visible = true;
					exitButton.Left = x_location;
					// subtract for the next button
					x_location -= 16 + exitButton.Margin.Left + exitButton.Margin.Right;		// padding around button
				}
				else
				{
					exitButton.Visible = false;
				}
				
				if (this.ShowMaximizeBox)
				{
					maximizeButton.Visible = true;
					maximizeButton.Left = x_location;
					// subtract for the next button
					x_location -= 16 + maximizeButton.Margin.Left + maximizeButton.Margin.Right;	// padding around button
				}
				else
				{
					maximizeButton.Visible = false;
				}
				
				if (this.ShowMinimizeBox)
				{
					minimizeButton.Visible = true;
					minimizeButton.Left = x_location;
					// subtract for the next button
					x_location -= 16 + minimizeButton.Margin.Left + minimizeButton.Margin.Right;	// padding around button
				}
				else
				{
					minimizeButton.Visible = false;
				}
			}
			else
			{
				exitButton.Visible = false;
				maximizeButton.Visible = false;
				minimizeButton.Visible = false;
			}

			// Images are set from the enable flags after placement, whether or not the buttons are
			// visible.
			ExitButtonEnableState(ExitBox);
			MaximizeButtonEnableState(MaximizeBox);
			MinimizeButtonEnableState(MinimizeBox);

			Invalidate();
			Refresh();
		}

		private void ShadedForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// This becomes false as soon as closing starts, even if another handler later cancels
			// the close.
			this._formIsOpen = false;
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Disposing components also disposes the ToolTip, which was created inside that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The buttons are anchored top and right, so they keep their distance from the right edge
		/// when the form is resized.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.minimizeButton = new System.Windows.Forms.Button();
			this.maximizeButton = new System.Windows.Forms.Button();
			this.exitButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// minimizeButton
			// 
			this.minimizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.minimizeButton.BackColor = System.Drawing.Color.Transparent;
			this.minimizeButton.FlatAppearance.BorderSize = 0;
			this.minimizeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.minimizeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.minimizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.minimizeButton.Image = Resources.form_minimize;
			this.minimizeButton.Location = new System.Drawing.Point(228, 8);
			this.minimizeButton.Name = "minimizeButton";
			this.minimizeButton.Size = new System.Drawing.Size(16, 16);
			this.minimizeButton.TabIndex = 20;
			this.minimizeButton.UseVisualStyleBackColor = false;
			this.minimizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.minimizeButton_MouseClick);
			this.minimizeButton.MouseEnter += new System.EventHandler(this.minimizeButton_MouseEnter);
			this.minimizeButton.MouseLeave += new System.EventHandler(this.minimizeButton_MouseLeave);
			// 
			// maximizeButton
			// 
			this.maximizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.maximizeButton.BackColor = System.Drawing.Color.Transparent;
			this.maximizeButton.FlatAppearance.BorderSize = 0;
			this.maximizeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.maximizeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.maximizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.maximizeButton.Image = Resources.form_maximize;
			this.maximizeButton.Location = new System.Drawing.Point(250, 8);
			this.maximizeButton.Name = "maximizeButton";
			this.maximizeButton.Size = new System.Drawing.Size(16, 16);
			this.maximizeButton.TabIndex = 21;
			this.maximizeButton.UseVisualStyleBackColor = false;
			this.maximizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.maximizeButton_MouseClick);
			this.maximizeButton.MouseEnter += new System.EventHandler(this.maximizeButton_MouseEnter);
			this.maximizeButton.MouseLeave += new System.EventHandler(this.maximizeButton_MouseLeave);
			// 
			// exitButton
			// 
			this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.exitButton.BackColor = System.Drawing.Color.Transparent;
			this.exitButton.FlatAppearance.BorderSize = 0;
			this.exitButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.exitButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.exitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.exitButton.Image = Resources.form_close;
			this.exitButton.Location = new System.Drawing.Point(272, 8);
			this.exitButton.Name = "exitButton";
			this.exitButton.Size = new System.Drawing.Size(16, 16);
			this.exitButton.TabIndex = 23;
			this.exitButton.UseVisualStyleBackColor = false;
			this.exitButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.exitButton_MouseClick);
			this.exitButton.MouseEnter += new System.EventHandler(this.exitButton_MouseEnter);
			this.exitButton.MouseLeave += new System.EventHandler(this.exitButton_MouseLeave);
			// 
			// ShadedForm
			// 
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.minimizeButton);
			this.Controls.Add(this.maximizeButton);
			this.Controls.Add(this.exitButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ShadedForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShadedForm_FormClosing);
			this.Shown += new System.EventHandler(this.ShadedForm_Shown);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
