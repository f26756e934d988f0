/*
 * A progress window for reading or sending configuration data, whose public methods can be called
 * from any thread. Hide and Show marshal to the UI thread with Invoke and wait, while the message
 * setters and DisplayProgress post with BeginInvoke and return at once. DisplayProgress turns a
 * count into a percentage, names the current section in the label and title, and repaints only
 * when the percentage changes. ProgressIsSendingMode picks the "Sending" or "Reading" prefix and
 * decides whether Cancel stops the reader.
 */
namespace TallyConsoleApplication
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Threading;
	using System.ComponentModel;
	using System.IO;

	// Tally System Console - Status bar from reading/writing files -

	public class frmTSCProgress : ShadedForm
	{
		public  static Mutex displayMutex;
		private bool	   sendProgress;
		private bool       _formIsOpen;
		/// <summary>
		/// True from the Shown event until FormClosing, and false before the form is first shown.
		/// </summary>
		public bool        IsOpen()
		{
			return _formIsOpen;
		}
		private ProgressState _currentState;

		public bool ProgressIsSendingMode
		{
			get
			{
				return sendProgress;
			}
			set
			{
				sendProgress = value;
			}
		}

		public frmTSCProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			sendProgress = false;
			displayMutex = new Mutex();
		}

		public void HideProgressForm()
		{
			if (InvokeRequired)
			{
				this.Invoke(new MethodInvoker(HideProgressForm));
				return;
			}
			// For Mono: hiding a modal form ends ShowDialog but leaves the other windows disabled;
			// ending it through DialogResult, as .NET does on Hide, enables them again.
			DialogResult = DialogResult.Cancel;
			Hide();
		}

		public void ShowProgressForm()
		{
			if (InvokeRequired)
			{
				this.Invoke(new MethodInvoker(ShowProgressForm));  
				return;
			}
			Show();
		}


		private delegate void SetGenericMessageDelegate(string s);

		public void SetGenericMessage(string s)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SetGenericMessageDelegate(SetGenericMessage),new object[]{ s});
				return;
			}
			fileLabel.Text = s;
		}

		/// <summary>
		/// Goes through SetGenericMessage, so it uses the same thread handling and writes the same
		/// label.
		/// </summary>
		public void SetFileTitle(string s)
		{
			SetGenericMessage("File: " + s );
		}


		private delegate void SetStatusMessageDelegate(string s);

		public void SetStatusMessage(string s)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SetStatusMessageDelegate(SetStatusMessage),new object[]{ s});
				return;
			}
			ProgressLabel.Text = s;
		}

		private delegate void DisplayDelegate(ProgressState p1, int p2, int p3);

		public void DisplayProgress(ProgressState state, int currentCount, int totalCount)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new DisplayDelegate(DisplayProgress),new object[]{state,currentCount,totalCount});
				return;
			}
			try
			{
				string s = "";

				// Integer division truncates, so 3 of 12 gives 300/12 = 25 and 5 of 12 gives 41. A
				// totalCount of zero throws here, and the catch below traces the exception.
				int newPercent = (currentCount*100)/totalCount;
				_currentState = state;
				// CONNECT_TSI carries no count to show, so the else branch clears the label and
				// the bar instead.
				if (state != ProgressState.CONNECT_TSI)
				{
					// Steps that leave the percentage unchanged are skipped entirely, so the "n of
					// m" text only updates when the whole percent changes.
					if (newPercent != ProgressBar.Value)
					{
						switch(state)
						{
							case ProgressState.RESOURCE_DEVICE:
								s = "Resource Devices";
								break;
							case ProgressState.INTERCONNECT:
								s = "Interconnects";
								break;
							case ProgressState.RESOURCE_ITEM_NAME:
								s = "Resource Item Names";
								break;
							case ProgressState.RESOURCE_OUTPUT_CONTROL:
								s = "Resource Output Controls";
								break;
							case ProgressState.DISPLAY_UNIT:
								s = "Display Units";
								break;
							case ProgressState.GPIOUT:
								s = "GPI Outputs";
								break;
							case ProgressState.GPIINPUT:
								s = "GPI Inputs";
								break;
							case ProgressState.PARALLEL_4212:
								s = "4212 Parallel Interface Units";
								break;
							case ProgressState.GLOBAL_VARS:
								s = "Subroutines";
								break;
							case ProgressState.LCP_VARS:
								s = "LCP Variables";
								break;
							case ProgressState.MONITOR_WALLS:
								s = "Monitor Walls";
								break;
							case ProgressState.RCP:
								s = "Remote Control Panels";
								break;
							case ProgressState.STATIC_VARS:
								s = "Static Variables";
								break;
							case ProgressState.MAPPING:
								s = "Mapping Tables";
								break;
						}

						// For MAPPING only the bar and title move, and the label keeps its
						// previous text. States not listed above leave s empty, which gives a
						// title such as "25% - ".
						if (state != ProgressState.MAPPING)
						{
							if (sendProgress)
							{
								ProgressLabel.Text = "Sending: ";
							}
							else
							{
								ProgressLabel.Text = "Reading: ";
							}
							ProgressLabel.Text += s + " (" + (currentCount).ToString() + " of " + totalCount.ToString() + ")";
						}

						ProgressBar.Value = newPercent;

						this.Text = (newPercent).ToString() + "% - " + s;
					
						this.Refresh();
					}
				}
				else
				{
					ProgressLabel.Text = "";
					ProgressBar.Value = 0;

					this.Text = "TSI Connection";
					
					this.Refresh();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteException(ex);
			}
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult ends a modal ShowDialog. The reader is stopped only while
			// reading, not while sending or connecting.
			DialogResult = DialogResult.Cancel;
			if (_currentState != ProgressState.CONNECT_TSI)
			{
				if (!sendProgress)
				  TSCReader.Stop();
			}
		}

		private void frmTSCProgress_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Escape takes the same path as the Cancel button, and KeyPreview lets the form
				// see the key first.
				cancelButton_Click(this, null);
			}
		}

		private void frmTSCProgress_FormClosing(object sender, FormClosingEventArgs e)
		{
			_formIsOpen = false;
		}

		private void frmTSCProgress_Shown(object sender, EventArgs e)
		{
			_formIsOpen = true;
		}
        #region Windows Form Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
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
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.fileLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(15, 96);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(397, 20);
            this.ProgressBar.TabIndex = 0;
            this.ProgressBar.Value = 90;
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.AutoSize = true;
            this.ProgressLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProgressLabel.Location = new System.Drawing.Point(12, 62);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(145, 16);
            this.ProgressLabel.TabIndex = 1;
            this.ProgressLabel.Text = "Reading: Display Units";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.cancelButton.Location = new System.Drawing.Point(178, 135);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(73, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.BackColor = System.Drawing.Color.Transparent;
            this.fileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileLabel.Location = new System.Drawing.Point(12, 41);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(33, 16);
            this.fileLabel.TabIndex = 3;
            this.fileLabel.Text = "File:";
            // 
            // frmTSCProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 171);
            this.ControlBox = false;
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.ProgressLabel);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.cancelButton);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTSCProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmTSCProgress";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTSCProgress_FormClosing);
            this.Shown += new System.EventHandler(this.frmTSCProgress_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmTSCProgress_KeyDown);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.ProgressBar, 0);
            this.Controls.SetChildIndex(this.ProgressLabel, 0);
            this.Controls.SetChildIndex(this.fileLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		private System.ComponentModel.IContainer components = null;	// Required designer variable.
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Label ProgressLabel;
		private System.Windows.Forms.Button cancelButton;
        private Label fileLabel;
        #endregion
    }
}
