/*
 * Draws a borderless window with its own look: a gradient background, a gradient title bar with
 * icon and caption, a one-pixel outline and a dotted resize grip at the bottom-right corner.
 * Because the system border is removed, the mouse handlers move and resize the window themselves.
 * OnMouseDown sets a drag flag from titleRect or the grip state, OnMouseMove acts on that flag,
 * and OnMouseUp clears it. OnSizeChanged rebuilds the grip triangle that OnMouseMove hit-tests.
 * Each time the form becomes visible, VisibleChanged lays out up to three 16-pixel caption buttons
 * from right to left and picks their images, and the buttons' enter and leave handlers swap hover
 * images and tooltips.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Summary description for ShadedForm.
	/// </summary>
	public class ShadedForm : Form
	{
		/// <summary>
		/// ORed into the window class style in CreateParams to ask Windows for a drop shadow behind
		/// the form.
		/// </summary>
		private const int CS_DROPSHADOW = 0x20000;
		private const int ICON_SCALED_WIDTH = 22;
		private const int ICON_SCALED_HEIGHT = 22;
		/// <summary>
		/// Sets the title bar height used for painting, for hit-testing in OnMouseDown and
		/// OnMouseDoubleClick, and for centring the 16-pixel buttons vertically: (30 - 16) / 2 = 7.
		/// </summary>
		private const int TITLE_BAR_HEIGHT = 30;
		private const int HIGHLIGHT_TITLE_BAR_HEIGHT = 20;

		private Color _titleGradientColorBegin = Color.Black;
		/// <summary>
		/// These two have no initializer, so they hold Color.Empty until the BackGradient
		/// properties are set.
		/// </summary>
		private Color _backGradientColorEnd;
		private Color _backGradientColorBegin;
		private Color _titleGradientColorEnd = Color.White;
		private Color _titleColor = Color.White;
		/// <summary>
		/// Becomes true when the form turns visible, and false when it is hidden or starts closing;
		/// FormIsOpen exposes it.
		/// </summary>
		private bool _formIsOpen;
		protected Color boundaryColour = Color.FromArgb(96, 96, 96);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Both outline pens take boundaryColour at construction, so changing boundaryColour
		/// afterwards does not reach them.
		/// </summary>
		protected Pen boundary;
		protected Rectangle dialogRect;
		protected Rectangle titleRect;
		protected Rectangle highlightTitleRect;
		/// <summary>
		/// Each paint creates these brushes and disposes them again, so between paints they are
		/// null.
		/// </summary>
		protected LinearGradientBrush backgroundBrush = null;
		protected LinearGradientBrush highlightBrush = null;
		protected Font titleFont;
		protected SolidBrush fontBrush;
		protected SolidBrush titleBrush;
		protected Pen titleBoundary;
		/// <summary>
		/// ExitBox controls the close button's hover image and whether clicking it closes the form.
		/// The Show flags decide whether a button is visible at all, and ShowTitleBar only affects
		/// painting.
		/// </summary>
		protected bool ExitBox = true;
		protected bool ShowTitleBar = true;
		protected bool ShowExitBox = true;
		protected bool ShowMaximizeBox = true;
		protected bool ShowMinimizeBox = true;
		/// <summary>
		/// Holds the cursor's offset from the window's top-left corner at the moment of the press,
		/// so the drag keeps the same grab point under the cursor.
		/// </summary>
		private Point offsetFromTopLeft = new Point();
		private bool mouseDownOnTitleBar = false;
		private bool mouseDownOnGrip = false;
		private bool mouseOverGrip = false;
		/// <summary>
		/// Holds the bottom-right triangle in client coordinates; it stays null until OnSizeChanged
		/// first runs.
		/// </summary>
		private PointF[] gripRegion;
		private Button minimizeButton;
		private Button maximizeButton;
		private Button exitButton;
		private ToolTip toolTip;

		public ShadedForm()
		{
			this.InitializeComponent();

			// Painting everything in WM_PAINT into an off-screen buffer avoids flicker from a
			// separate background erase. UpdateStyles applies the change to the window.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();

			// With no system border or caption, OnPaint draws the chrome and the mouse handlers
			// move and resize the form.
			this.FormBorderStyle = FormBorderStyle.None;
			boundary = new Pen(boundaryColour);
			titleBoundary = new Pen(boundaryColour);
			titleBrush = new SolidBrush(_titleColor);
			titleFont = new Font("Arial", 12, FontStyle.Regular);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// ORing keeps the class styles the base form already sets.
				cp.ClassStyle = cp.ClassStyle | CS_DROPSHADOW;    // Turn on CS_DROPSHADOW   
				return cp;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// The triangle's legs are 21 pixels long. For a 300x200 form the corners are
			// (279,200), (300,200) and (300,179). Invalidate follows because the grip and the
			// gradients depend on the size.
			gripRegion = new PointF[3] {new PointF (Width - 21, Height), new PointF (Width, Height), new PointF (Width, Height - 21)};
			Invalidate();
		}

		/// <summary>
		/// Gets or sets the beginning gradient color of the title bar.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "Black"), Description("The beginning gradient color of the title bar.")]
		public virtual Color TitleGradientColorBegin
		{
			get { return _titleGradientColorBegin; }
			set
			{
				// Repaints only when the value actually changes and a window handle exists; before
				// the handle exists, the first paint uses the new value anyway.
				if (_titleGradientColorBegin != value)
				{
					_titleGradientColorBegin = value;
					if (IsHandleCreated)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the ending gradient color of the background.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "Control"), Description("The ending gradient color of the background.")]
		public virtual Color BackGradientColorEnd
		{
			get { return _backGradientColorEnd; }
			set
			{
				if (_backGradientColorEnd != value)
				{
					_backGradientColorEnd = value;
					if (IsHandleCreated)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the beginning gradient color of this control.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "Control"), Description("The beginning gradient color of the background.")]
		public virtual Color BackGradientColorBegin
		{
			get { return _backGradientColorBegin; }
			set
			{
				if (_backGradientColorBegin != value)
				{
					_backGradientColorBegin = value;
					if (IsHandleCreated)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the ending gradient color of the title bar.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "White"), Description("The ending gradient color of the title bar.")]
		public virtual Color TitleGradientColorEnd
		{
			get { return _titleGradientColorEnd; }
			set
			{
				if (_titleGradientColorEnd != value)
				{
					_titleGradientColorEnd = value;
					if (IsHandleCreated)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text color of the title bar.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "White"), Description("The text color of the title bar.")]
		public virtual Color TitleColor
		{
			get { return _titleColor; }
			set
			{
				if (_titleColor != value)
				{
					_titleColor = value;
					// The brush is rebuilt because its colour is fixed when it is created; the old
					// brush is disposed first.
					if (titleBrush != null)
						titleBrush.Dispose();
					titleBrush = new SolidBrush(_titleColor);
					if (IsHandleCreated)
						Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Uses one less than the size because a one-pixel DrawRectangle covers width+1 by
			// height+1 pixels, so the outline drawn at the end stays inside the form.
			dialogRect = new Rectangle(0, 0,
				Width - 1, Height - 1);
			backgroundBrush = new LinearGradientBrush(dialogRect,
				_backGradientColorBegin, _backGradientColorEnd,
				LinearGradientMode.Horizontal);

			pe.Graphics.FillRectangle(backgroundBrush, dialogRect);

			if (ShowTitleBar)
			{
				titleRect = new Rectangle(0, 0,
					dialogRect.Width, TITLE_BAR_HEIGHT);
				// Skips the title bar when the repaint region does not touch it; the background is
				// still filled for the whole form.
				if (titleRect.IntersectsWith(pe.ClipRectangle))
				{
					highlightBrush = new LinearGradientBrush(titleRect,
						_titleGradientColorBegin, _titleGradientColorEnd,
						LinearGradientMode.Vertical);
					highlightTitleRect = titleRect;

					pe.Graphics.FillRectangle(highlightBrush, highlightTitleRect);
					highlightBrush.Dispose();
					highlightBrush = null;
					// Height - 1 keeps the title outline within the 30 rows 0 to 29.
					pe.Graphics.DrawRectangle(titleBoundary, titleRect.X, titleRect.Y,
						titleRect.Width, titleRect.Height - 1);
					// The caption starts 15 pixels in. With an icon, the icon is drawn 22x22 at
					// (15,4) and the text moves to 15 + 22 + 5 = 42.
					int left = 15;
					if (ShowIcon)
					{
						pe.Graphics.DrawIcon(
							Icon, new Rectangle(left, 4,
							ICON_SCALED_WIDTH,
							ICON_SCALED_HEIGHT));
						left += ICON_SCALED_WIDTH + 5;
					}
					pe.Graphics.DrawString(Text, titleFont, titleBrush, left, 7f);
				}
			}

			backgroundBrush.Dispose();
			backgroundBrush = null;

			// Draws a staircase of 1, 2 and 3 dots. Light-gray 2x2 squares go first, then
			// boundary-coloured squares shifted one pixel up and left, so a light edge shows at
			// the lower right of each dot.
			if (SizeGripStyle == SizeGripStyle.Show)
			{
				SolidBrush brush1 = new SolidBrush(Color.LightGray);
				SolidBrush brush2 = new SolidBrush(boundaryColour);

				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 5, Height - 13, 2, 2));
				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 9, Height - 9, 2, 2));
				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 5, Height - 9, 2, 2));
				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 13, Height - 5, 2, 2));
				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 9, Height - 5, 2, 2));
				pe.Graphics.FillRectangle(brush1, new Rectangle(
					Width - 5, Height - 5, 2, 2));

				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 6, Height - 14, 2, 2));
				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 10, Height - 10, 2, 2));
				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 6, Height - 10, 2, 2));
				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 14, Height - 6, 2, 2));
				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 10, Height - 6, 2, 2));
				pe.Graphics.FillRectangle(brush2, new Rectangle(
					Width - 6, Height - 6, 2, 2));

				brush2.Dispose();
				brush1.Dispose();
				brush2 = null;
				brush1 = null;
			}

			// The outline is drawn last so that nothing painted earlier covers it.
			pe.Graphics.DrawRectangle(boundary, dialogRect);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// When the grip is hidden, neither the cursor nor mouseOverGrip is updated here, so
			// both keep their last values.
			if (SizeGripStyle == SizeGripStyle.Show)
			{
				PointF pt = new PointF (e.X, e.Y);
				if (UIGraphics.PointInPoly (gripRegion, pt))
				{
					Cursor = Cursors.SizeNWSE;
					mouseOverGrip = true;
				}
				else
				{
					Cursor = Cursors.Default;
					mouseOverGrip = false;
				}
			}

			if (e.Button == MouseButtons.Left)
			{
				// Top-level Left and Top are screen coordinates, so the cursor is converted to
				// screen space before the window is positioned.
				Point mouse = PointToScreen(new Point(e.X, e.Y));
				if (mouseDownOnTitleBar)
				{
					// Example: grabbed at offset (40,10) with the cursor at screen (500,300), the
					// form moves to Left 460, Top 290.
					Left = mouse.X - offsetFromTopLeft.X;
					Top = mouse.Y - offsetFromTopLeft.Y;
					Invalidate();
				}
				else if (mouseDownOnGrip)
				{
					// The cursor becomes the bottom-right corner. For example, with Left 100 and
					// the cursor at screen X 520, Width becomes 420.
					Width = mouse.X - Left;
					Height = mouse.Y - Top;
					Invalidate();
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// The title bar is tested before the grip, so a press that qualifies for both starts a
			// move.
			if (e.Button == MouseButtons.Left && !mouseDownOnTitleBar)
			{
				Point mouse = this.PointToScreen(new Point(e.X, e.Y));
				// titleRect is in client coordinates, so the unconverted e.X and e.Y are tested,
				// not the screen point.
				if (titleRect.Contains(new Point(e.X, e.Y)))
				{
					offsetFromTopLeft = new Point(mouse.X - this.Left, 
						mouse.Y - this.Top);
					mouseDownOnTitleBar = true;
				}
				else if (mouseOverGrip)
				{
					mouseDownOnGrip = true;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (e.Button == MouseButtons.Left)
			{
				// Releasing the left button ends both a move and a resize.
				mouseDownOnTitleBar = false;
				mouseDownOnGrip = false;
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			// A double-click in the title bar toggles maximize like the button does, but sets the
			// plain image rather than the hover one, because the cursor is not over the button.
			if (MaximizeBox && ShowMaximizeBox && titleRect.Contains(e.Location)) 
			{
				if (WindowState == FormWindowState.Normal)
				{
					WindowState = FormWindowState.Maximized;
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_normal;
				}
				else 
				{
					WindowState = FormWindowState.Normal;
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize;
				}
			}
		}
		public bool FormIsOpen
		{
			get{ return _formIsOpen; }
		}
		/// <summary>
		/// These three helpers choose the normal or disabled image. The maximize helper shows the
		/// restore image whenever the window is not in the Normal state.
		/// </summary>
		private void ExitButtonEnableState(bool state)
		{
			if (state)
				this.exitButton.Image = TallyConsoleApplication.Properties.Resources.form_close;
			else
				this.exitButton.Image = TallyConsoleApplication.Properties.Resources.form_close_disabled;
		}
		private void MaximizeButtonEnableState(bool state)
		{
			if (state)
				if (this.WindowState == FormWindowState.Normal)
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize;
				else
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_normal;
			else
				this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize_disabled;
		}
		private void MinimizeButtonEnableState(bool state)
		{
			if (state)
				this.minimizeButton.Image = TallyConsoleApplication.Properties.Resources.form_minimize;
			else
				this.minimizeButton.Image = TallyConsoleApplication.Properties.Resources.form_minimize_disabled;
		}

		private void exitButton_MouseEnter(object sender, System.EventArgs e)
		{
			if (ExitBox)
				this.exitButton.Image = TallyConsoleApplication.Properties.Resources.form_close_over;
			// Clears earlier tooltips so that only the button under the cursor has a tip
			// registered.
			toolTip.RemoveAll();
			toolTip.SetToolTip(exitButton, "Close");
		}

		private void exitButton_MouseLeave(object sender, System.EventArgs e)
		{
			if (ExitBox)
				this.exitButton.Image = TallyConsoleApplication.Properties.Resources.form_close;
		}

		private void maximizeButton_MouseEnter(object sender, System.EventArgs e)
		{
			if (MaximizeBox)
				if (this.WindowState == FormWindowState.Normal)
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize_over;
				else
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_normal_over;
			toolTip.RemoveAll();
			// The tip text follows the current state: Restore Down when maximized, otherwise
			// Maximize.
			if (WindowState == FormWindowState.Maximized)
				toolTip.SetToolTip(maximizeButton, "Restore Down");
			else
				toolTip.SetToolTip(maximizeButton, "Maximize");
		}

		private void maximizeButton_MouseLeave(object sender, System.EventArgs e)
		{
			if (MaximizeBox)
			{
				if (this.WindowState == FormWindowState.Normal)
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize;
				else
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_normal;
				// Refresh after Invalidate repaints at once instead of waiting for the next paint
				// message.
				this.Invalidate();
				this.Refresh();
			}
		}

		private void minimizeButton_MouseEnter(object sender, System.EventArgs e)
		{
			if (MinimizeBox)
			{
				this.minimizeButton.Image = TallyConsoleApplication.Properties.Resources.form_minimize_over;
				this.Invalidate();
				this.Refresh();
			}
			toolTip.RemoveAll();
			toolTip.SetToolTip(minimizeButton, "Minimize");
		}

		private void minimizeButton_MouseLeave(object sender, System.EventArgs e)
		{
			if (MinimizeBox)
			{
				this.minimizeButton.Image = TallyConsoleApplication.Properties.Resources.form_minimize;
				this.Invalidate();
				this.Refresh();
			}
		}
		private void exitButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (ExitBox)
			{
				// Setting DialogResult to Cancel before closing means a caller using ShowDialog
				// gets Cancel back.
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		private void maximizeButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (MaximizeBox)
			{
				if (this.WindowState == FormWindowState.Normal)
				{
					this.WindowState = FormWindowState.Maximized;
					// After a click the cursor is still over the button, so the hover image for
					// the new state is used.
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_normal_over;
				}
				else
				{
					this.WindowState = FormWindowState.Normal;
					this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize_over;
				}

				this.Invalidate();
				this.Refresh();
			}
		}

		private void minimizeButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (MinimizeBox)
				this.WindowState = FormWindowState.Minimized;
		}

		private void ShadedForm_Shown(object sender, System.EventArgs e)
		{
		}

		private void ShadedForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Also clears the flag when closing starts, in addition to VisibleChanged clearing it
			// when the form is hidden.
			_formIsOpen = false;
		}

		private void ShadedForm_VisibleChanged(object sender, System.EventArgs e)
		{
			if (this.Visible)
			{
				_formIsOpen = true;
				// Both rectangles are recomputed here because the buttons can be placed before
				// OnPaint has set titleRect.
				dialogRect = new Rectangle(0, 0, Width - 1, Height - 1);
				if (ControlBox)
				{
					titleRect = new Rectangle(0, 0,
						dialogRect.Width, TITLE_BAR_HEIGHT);
					// Works out to Width - 26. On a 300-pixel form the close button goes at x =
					// 274, and each visible button after it shifts left by 16 plus its margins (22
					// with 3-pixel margins).
					int left = Width - 16 - 6 + 1 + 1 - 6;

					// With a title bar at y = 0, this gives 0 + (30 - 16) / 2 = 7.
					int top = titleRect.Y + ((titleRect.Height - 16) / 2);

					if (this.ShowExitBox)
					{
						this.exitButton.Visible = true;
						this.exitButton.Left = left;
						this.exitButton.Top = top;
						left -= 16 + this.exitButton.Margin.Left + this.exitButton.Margin.Right;
					}
					else
					{
						this.exitButton.Visible = false;
					}

					if (this.ShowMaximizeBox)
					{
						this.maximizeButton.Visible = true;
						this.maximizeButton.Left = left;
						this.maximizeButton.Top = top;
						left -= 16 + this.maximizeButton.Margin.Left + this.maximizeButton.Margin.Right;
					}
					else
					{
						this.maximizeButton.Visible = false;
					}

					if (this.ShowMinimizeBox)
					{
						this.minimizeButton.Visible = true;
						this.minimizeButton.Left = left;
						this.minimizeButton.Top = top;
						left -= 16 + this.minimizeButton.Margin.Left + this.minimizeButton.Margin.Right;
					}
					else
					{
						this.minimizeButton.Visible = false;
					}
				}
				else
				{
					this.exitButton.Visible = false;
					this.maximizeButton.Visible = false;
					this.minimizeButton.Visible = false;
				}
				// Refreshes the button images from the current ExitBox, MaximizeBox and
				// MinimizeBox values each time the form is shown.
				ExitButtonEnableState(ExitBox);
				MaximizeButtonEnableState(MaximizeBox);
				MinimizeButtonEnableState(MinimizeBox);
				this.Invalidate();
			}
			else
				_formIsOpen = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container owns the tooltip, so disposing it also disposes the
			// tooltip.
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
		/// Sets up three flat, transparent 16x16 buttons anchored to the top and right so they
		/// follow the right edge when the form resizes. Their design-time positions are replaced by
		/// VisibleChanged, and the handlers wired here supply the hover images, tooltips and
		/// clicks.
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
			this.minimizeButton.Image = TallyConsoleApplication.Properties.Resources.form_minimize;
			this.minimizeButton.Location = new System.Drawing.Point(216, 12);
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
			this.maximizeButton.Image = TallyConsoleApplication.Properties.Resources.form_maximize;
			this.maximizeButton.Location = new System.Drawing.Point(238, 12);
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
			this.exitButton.Image = TallyConsoleApplication.Properties.Resources.form_close;
			this.exitButton.Location = new System.Drawing.Point(260, 12);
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
			this.VisibleChanged += new System.EventHandler(this.ShadedForm_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
