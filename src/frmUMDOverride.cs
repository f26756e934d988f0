/*
 * Shows a dialog for editing one display device's text override and raw control strings. The
 * constructor uses the edit type to pick which of the two edit rows to show. A lone row moves up
 * into the first slot, and the form shrinks to fit. Apply sends the matching box values to the
 * main form right away. OK, or Enter in a box, copies both values into the public fields and hides
 * the form so the caller can read them, while Close returns Cancel. The edit type and device set
 * in the constructor are the state the later handlers read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
	public class frmUMDOverride : ShadedForm
	{
		/// <summary>
		/// Each label sits 19 pixels above its box, and the second row is 55 pixels below the
		/// first.
		/// </summary>
		private const int FIRST_LABEL_POSY   = 96;
		private const int FIRST_EDITBOX_POSY = 115;

		/// <summary>
		/// The second row is used only when both boxes are shown; in either single mode the visible
		/// row takes the first-row positions instead.
		/// </summary>
		private const int SECOND_LABEL_POSY  = 151;
		private const int SECOND_EDITBOX_POSY = 170;

		/// <summary>
		/// Outputs read by the caller. OK, Enter or Apply sets them from the boxes' current text.
		/// </summary>
		public string UserTextOverride = null;
		public string UserRawControl = null;

		/// <summary>
		/// Chooses the visible rows, the starting focus and which values Apply sends. It and
		/// umdDevice are assigned only when a device was passed in.
		/// </summary>
		private DisplayObjectOverrideTypes editType;
		private TextBox textOverrideBox;
		private System.Windows.Forms.Label textOverrideLabel;
		private System.Windows.Forms.Label displayNameLabel;
		private System.Windows.Forms.Label rawControlLabel;
		private TextBox rawControlBox;
		private UMDDevice umdDevice = null;
		private Glass.GlassButton closeButton;
		private Glass.GlassButton applyButton;
		private Glass.GlassButton OKButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmUMDOverride()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public frmUMDOverride( DisplayObjectOverrideTypes e, UMDDevice umd )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The outline pens and the title brush are not declared in this class. Here they get
			// black outlines and a white title fill.
			boundary = new System.Drawing.Pen( System.Drawing.Color.Black );
			titleBoundary = new System.Drawing.Pen( System.Drawing.Color.Black );
			titleBrush = new System.Drawing.SolidBrush( System.Drawing.Color.White );

			MaximizeBox = true;
			MinimizeBox = false;

			// With a null device the layout, texts and edit type stay as the designer and field
			// defaults left them.
			if( umd != null )
			{
				editType = e;
				umdDevice = umd;

				if( editType == DisplayObjectOverrideTypes.TEXT_OVERRIDE )
				{
					textOverrideBox.Text = umd.ControlOverride;
					textOverrideLabel.Visible = true;
					textOverrideBox.Visible = true;
					rawControlBox.Visible = false;
					rawControlLabel.Visible = false;

					textOverrideLabel.Top = FIRST_LABEL_POSY;
					textOverrideBox.Top = FIRST_EDITBOX_POSY;
					// With the designer box height of 23 this gives 60 + 115 + 23 = 198. The
					// buttons are anchored to the bottom, so they move up with it.
					Height = 60 + textOverrideBox.Top + textOverrideBox.Height;
				}
				else if( editType == DisplayObjectOverrideTypes.RAW_CONTROL )
				{
					rawControlBox.Text = umd.UserDefinedRawControl;
					textOverrideLabel.Visible = false;
					textOverrideBox.Visible = false;
					rawControlBox.Visible = true;
					rawControlLabel.Visible = true;

					rawControlLabel.Top = FIRST_LABEL_POSY;
					rawControlBox.Top = FIRST_EDITBOX_POSY;
					Height = 60 + rawControlBox.Top + rawControlBox.Height;
				}
				else
				{
					// Any edit type other than the two single ones shows both rows, each filled
					// from the device.
					textOverrideBox.Text = umd.ControlOverride;
					rawControlBox.Text = umd.UserDefinedRawControl;
					textOverrideLabel.Visible = true;
					textOverrideBox.Visible = true;
					rawControlBox.Visible = true;
					rawControlLabel.Visible = true;

					textOverrideLabel.Top = FIRST_LABEL_POSY;
					textOverrideBox.Top = FIRST_EDITBOX_POSY;

					rawControlLabel.Top = SECOND_LABEL_POSY;
					rawControlBox.Top = SECOND_EDITBOX_POSY;
					// Both rows shown: 60 + 170 + 23 = 253.
					Height = 60 + rawControlBox.Top + rawControlBox.Height;
				}

				// For example, a device named Cam 1 with serial 5 in section 2 shows as Cam 1,
				// then (Serial ID:5, Section #2) on a second line.
				displayNameLabel.Text = umd.Name + "\n(Serial ID:" + umd.SerialID.ToString() + ", Section #" + umd.Section.ToString() + ")";
			}
		}

		private void frmUMDOverride_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == System.Windows.Forms.Keys.Escape )
			{
				// KeyPreview is on, so Escape reaches this handler even while an edit box has
				// focus.
				this.Dispose();
			}
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			// Focus goes back to the main window before this dialog closes.
			frmTallySystem.mainFormControl.BringIntoFocus();
			// The public fields stay null unless Apply ran earlier, and then they keep the applied
			// values.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			// Both boxes are copied whatever the edit type. A box that stayed hidden still holds
			// its designer text, so only the value matching the edit type comes from the device.
			UserTextOverride = textOverrideBox.Text;
			UserRawControl = rawControlBox.Text;

			frmTallySystem.mainFormControl.BringIntoFocus();
			this.DialogResult = DialogResult.OK;
			// Hide keeps the form and its public fields readable by the caller after the dialog
			// ends.
			this.Hide();
		}


		private void applyButton_Click(object sender, System.EventArgs e)
		{
			UserTextOverride = textOverrideBox.Text;
			UserRawControl = rawControlBox.Text;

			// Apply the new override right away.
			if( editType == DisplayObjectOverrideTypes.TEXT_OVERRIDE )
			{
				// Each apply call gets the device given to the constructor together with the new
				// string, so the change takes effect while the dialog stays open.
				frmTallySystem.mainFormControl.ApplyTextOverrideAndUpdateTSI( umdDevice, UserTextOverride );
			}
			else if( editType == DisplayObjectOverrideTypes.RAW_CONTROL )
			{
				frmTallySystem.mainFormControl.ApplyRawControlAndUpdateTSI( umdDevice, UserRawControl );
			}
			else if( editType == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL )
			{
				// The text is applied before the raw control.
				frmTallySystem.mainFormControl.ApplyTextOverrideAndUpdateTSI( umdDevice, UserTextOverride );
				frmTallySystem.mainFormControl.ApplyRawControlAndUpdateTSI( umdDevice, UserRawControl );
			}
		}

		private void rawControlBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == System.Windows.Forms.Keys.Enter )
			{
				// Enter in either box acts as OK. The key arguments are passed as the event
				// arguments that the click handler takes.
				this.OKButton_Click( sender, e );
			}
		}

		private void textOverrideBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == System.Windows.Forms.Keys.Enter )
			{
				this.OKButton_Click( sender, e );
			}
		}

		private void frmUMDOverride_Shown(object sender, System.EventArgs e)
		{
			// Focus is set on Shown because the boxes cannot take focus before the form is
			// visible. The combined mode starts in the text box.
			if( editType == DisplayObjectOverrideTypes.RAW_CONTROL )
				rawControlBox.Focus();
			else
				textOverrideBox.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true, that is, on an explicit
			// Dispose rather than from a finalizer.
			if( disposing )
			{
				if( this.components != null ) {
					this.components.Dispose();
				}
			}
			// The base form still runs its own cleanup in both cases.
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textOverrideBox = new System.Windows.Forms.TextBox();
			this.textOverrideLabel = new System.Windows.Forms.Label();
			this.displayNameLabel = new System.Windows.Forms.Label();
			this.rawControlLabel = new System.Windows.Forms.Label();
			this.rawControlBox = new System.Windows.Forms.TextBox();
			this.closeButton = new Glass.GlassButton();
			this.applyButton = new Glass.GlassButton();
			this.OKButton = new Glass.GlassButton();
			this.SuspendLayout();
			// 
			// textOverrideBox
			// 
			this.textOverrideBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textOverrideBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(50)), ((System.Byte)(50)), ((System.Byte)(50)));
			this.textOverrideBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textOverrideBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textOverrideBox.ForeColor = System.Drawing.Color.LightGray;
			this.textOverrideBox.Location = new System.Drawing.Point(28, FIRST_EDITBOX_POSY);
			this.textOverrideBox.Name = "textOverrideBox";
			this.textOverrideBox.Size = new System.Drawing.Size(284, 23);
			this.textOverrideBox.TabIndex = 1;
			this.textOverrideBox.Text = "ac(255)";
			this.textOverrideBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textOverrideBox_KeyDown);
			// 
			// textOverrideLabel
			// 
			this.textOverrideLabel.AutoSize = true;
			this.textOverrideLabel.BackColor = System.Drawing.Color.Transparent;
			this.textOverrideLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textOverrideLabel.ForeColor = System.Drawing.Color.White;
			this.textOverrideLabel.Location = new System.Drawing.Point(25, FIRST_LABEL_POSY);
			this.textOverrideLabel.Name = "textOverrideLabel";
			this.textOverrideLabel.Size = new System.Drawing.Size(82, 16);
			this.textOverrideLabel.TabIndex = 0;
			this.textOverrideLabel.Text = "Text Override";
			// 
			// displayNameLabel
			// 
			this.displayNameLabel.AutoSize = true;
			this.displayNameLabel.BackColor = System.Drawing.Color.Transparent;
			this.displayNameLabel.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.displayNameLabel.ForeColor = System.Drawing.Color.White;
			this.displayNameLabel.Location = new System.Drawing.Point(25, 49);
			this.displayNameLabel.Name = "displayNameLabel";
			this.displayNameLabel.Size = new System.Drawing.Size(99, 18);
			this.displayNameLabel.TabIndex = 2;
			this.displayNameLabel.Text = "DisplayName";
			// 
			// rawControlLabel
			// 
			this.rawControlLabel.AutoSize = true;
			this.rawControlLabel.BackColor = System.Drawing.Color.Transparent;
			this.rawControlLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rawControlLabel.ForeColor = System.Drawing.Color.White;
			this.rawControlLabel.Location = new System.Drawing.Point(25, SECOND_LABEL_POSY);
			this.rawControlLabel.Name = "rawControlLabel";
			this.rawControlLabel.Size = new System.Drawing.Size(86, 16);
			this.rawControlLabel.TabIndex = 3;
			this.rawControlLabel.Text = "Raw Control";
			// 
			// rawControlBox
			// 
			this.rawControlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rawControlBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(50)), ((System.Byte)(50)), ((System.Byte)(50)));
			this.rawControlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.rawControlBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rawControlBox.ForeColor = System.Drawing.Color.LightGray;
			this.rawControlBox.Location = new System.Drawing.Point(28, SECOND_EDITBOX_POSY);
			this.rawControlBox.Name = "rawControlBox";
			this.rawControlBox.Size = new System.Drawing.Size(284, 23);
			this.rawControlBox.TabIndex = 2;
			this.rawControlBox.Text = "ac(255)";
			this.rawControlBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rawControlBox_KeyDown);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.closeButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.closeButton.Font = new System.Drawing.Font("Arial", 9F);
			this.closeButton.Location = new System.Drawing.Point(218, 232);
			this.closeButton.Name = "closeButton";
			this.closeButton.OuterBorderColor = System.Drawing.Color.Gray;
			this.closeButton.ShineColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.closeButton.ShowInnerBorder = false;
			this.closeButton.Size = new System.Drawing.Size(85, 30);
			this.closeButton.TabIndex = 6;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// applyButton
			// 
			this.applyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.applyButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.applyButton.Font = new System.Drawing.Font("Arial", 9F);
			this.applyButton.Location = new System.Drawing.Point(127, 232);
			this.applyButton.Name = "applyButton";
			this.applyButton.OuterBorderColor = System.Drawing.Color.Gray;
			this.applyButton.ShineColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.applyButton.ShowInnerBorder = false;
			this.applyButton.Size = new System.Drawing.Size(85, 30);
			this.applyButton.TabIndex = 7;
			this.applyButton.Text = "&Apply";
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// OKButton
			// 
			this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.OKButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.OKButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.OKButton.Location = new System.Drawing.Point(36, 232);
			this.OKButton.Name = "OKButton";
			this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
			this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.OKButton.ShowInnerBorder = false;
			this.OKButton.Size = new System.Drawing.Size(85, 30);
			this.OKButton.TabIndex = 8;
			this.OKButton.Text = "&OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// frmUMDOverride
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Gray;
			this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((System.Byte)(33)), ((System.Byte)(37)), ((System.Byte)(41)));
			this.ClientSize = new System.Drawing.Size(340, 274);
			this.ControlBox = false;
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.rawControlBox);
			this.Controls.Add(this.rawControlLabel);
			this.Controls.Add(this.textOverrideBox);
			this.Controls.Add(this.textOverrideLabel);
			this.Controls.Add(this.displayNameLabel);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "frmUMDOverride";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Display Properties";
			this.TitleColor = System.Drawing.Color.White;
			this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((System.Byte)(67)), ((System.Byte)(74)), ((System.Byte)(86)));
			this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((System.Byte)(67)), ((System.Byte)(74)), ((System.Byte)(86)));
			this.Shown += new System.EventHandler(this.frmUMDOverride_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmUMDOverride_KeyDown);
			this.Controls.SetChildIndex(this.displayNameLabel, 0);
			this.Controls.SetChildIndex(this.textOverrideLabel, 0);
			this.Controls.SetChildIndex(this.textOverrideBox, 0);
			this.Controls.SetChildIndex(this.rawControlLabel, 0);
			this.Controls.SetChildIndex(this.rawControlBox, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.applyButton, 0);
			this.Controls.SetChildIndex(this.OKButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
