namespace TallyConsoleApplication
{
	public class frmSessionValidate : ShadedForm
	{
		private const int COLLAPSED_FORM_HEIGHT = 136;
		private const int EXPANDED_FORM_HEIGHT = 376;
		private ValidationResult _result = null;
		private bool formIsOpen = false;
		private bool errorFormExpanded = false;
		public TableType currentTableType;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button showErrorDetailsButton;
		private System.Windows.Forms.DataGridView errorGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn ErrPageColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn ErrRowColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn ErrColColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn ErrTextColumn;
		private System.Windows.Forms.Label alternateLabel;
		private System.Windows.Forms.Label statusLabel;

		public frmSessionValidate()
		{
			InitializeComponent();

			this.Height = COLLAPSED_FORM_HEIGHT;
			ShowMaximizeBox = false;
			ShowMinimizeBox = false;

			statusLabel.Text = "";
			alternateLabel.Text = "";
		}

		public void SetValidationSection(ValidationSection vs)
		{
			if (!InvokeRequired)
			{
				switch( vs )
				{
				case ValidationSection.NONE:
					this.statusLabel.Text = "";
					break;
				case ValidationSection.TSI_SYSTEMS:
					this.statusLabel.Text = "Tally System Interface Units";
					break;
				case ValidationSection.INTERCONNECTS:
					this.statusLabel.Text = "Interconnects";
					break;
				case ValidationSection.PORT_DEVICES:
					this.statusLabel.Text = "Port Device Configuration";
					break;
				case ValidationSection.PORT_CONFIG_PANEL:
					this.statusLabel.Text = "Port Configuration Panel";
					break;
				case ValidationSection.SOURCES:
					this.statusLabel.Text = "Sources";
					break;
				case ValidationSection.DESTINATION_DEFINITIONS:
					this.statusLabel.Text = "Destination Definitions";
					break;
				case ValidationSection.INPUT_DEFINITIONS:
					this.statusLabel.Text = "Input Definitions";
					break;
				case ValidationSection.GPI_INPUT_DEFINITIONS:
					this.statusLabel.Text = "GPI Input Definitions";
					break;
				case ValidationSection.GPI_OUTPUTS:
					this.statusLabel.Text = "GPI Outputs";
					break;
				case ValidationSection.DISPLAY_UNITS:
					this.statusLabel.Text = "Display Units";
					break;
				case ValidationSection.PARALLEL_INTERFACE_DEVICES:
					this.statusLabel.Text = "Parallel Interface Devices";
					break;
				case ValidationSection.RESOURCE_ITEM_INPUTS:
					this.statusLabel.Text = "Resource Item Inputs";
					break;
				case ValidationSection.RESOURCE_ITEM_OUTPUTS:
					this.statusLabel.Text = "Resource Item Outputs";
					break;
				case ValidationSection.TALLY_AREAS_LIST:
					this.statusLabel.Text = "Available Tally Areas";
					break;
				case ValidationSection.TALLY_AREA:
					this.statusLabel.Text = "Tally Area";
					break;
				case ValidationSection.CONTROL_EXPRESSIONS:
					this.statusLabel.Text = "Control Expressions";
					break;
				case ValidationSection.OUTPUT_CONTROL_EXPRESSIONS:
					this.statusLabel.Text = "Output Control Expressions";
					break;
				case ValidationSection.GLOBAL_EXPRESSIONS:
					this.statusLabel.Text = "Global Expressions";
					break;
				case ValidationSection.MONITOR_WALL:
					this.statusLabel.Text = "Monitor Walls";
					break;
				case ValidationSection.RCP_LAYOUT:
					this.statusLabel.Text = "RCP Layouts";
					break;
				case ValidationSection.RCP_MACROS:
					this.statusLabel.Text = "RCP Layout Data (Macro Definitions)";
					break;
				case ValidationSection.TALLY_MAP_INPUTS:
					this.statusLabel.Text = "Tally Map Inputs";
					break;
				}

				Invalidate();
				return;
			}

			BeginInvoke(new SetValidationSectionDelegate(SetValidationSection), new object[] { vs });
			return;
		}

		public void SetAlternateText(string textString)
		{
			if (!InvokeRequired)
			{
				try
				{
					alternateLabel.Text = textString;
					this.Invalidate();
				}
				catch (System.Exception ex)
				{
					Trace.WriteException(ex);
				}
				return;
			}

			BeginInvoke(new SetAlternateTextDelegate(SetAlternateText), new object[] { textString });
			return;
		}

		public void SetProgress(int progress)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SetProgressDelegate(SetProgress), new object[] { progress });
				return;
			}
			else
			{
				try
				{
					progressBar.Value = progress;
					this.Invalidate();
				}
				catch (System.Exception ex)
				{
					Trace.WriteException(ex);
				}
			}
		}

		public void ShowDetailsButton( bool show )
		{
			if (!InvokeRequired)
			{
				try
				{
					this.showErrorDetailsButton.Visible = this.OKButton.Visible = show;				}
				catch( System.Exception exception )
				{
					Trace.WriteException( exception );
				}
				return;
			}
			BeginInvoke( new ShowDetailsButtonDelegate( ShowDetailsButton ), new object[] { show } );
			return;
		}

		private void frmSessionValidate_Shown(object sender, System.EventArgs e)
		{
			this.formIsOpen = true;

			foreach( DynamicTableGridView dtgv in frmTallySystem.GetGridViewList() )
			{
				dtgv.CellContentValidate = false;
				dtgv.CurrentCell = null;
				dtgv.selectedCellGroupStart = dtgv.selectedCellGroupEnd = null;
			}
		}

		private void frmSessionValidate_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			this.formIsOpen = false;

			foreach( DynamicTableGridView dtgv in frmTallySystem.GetGridViewList() )
			{
				dtgv.CellContentValidate = false;
			}
		}

		public bool IsFormOpen()
		{
			return this.formIsOpen;
		}

		private void showErrorDetailsButton_Click(object sender, System.EventArgs e)
		{
			if( !errorFormExpanded )
			{
				this.showErrorDetailsButton.Text = "&Hide Details";
				this.Height = EXPANDED_FORM_HEIGHT;
				this.errorFormExpanded = true;
			}
			else
			{
				this.showErrorDetailsButton.Text = "&Show Details";
				this.Height = COLLAPSED_FORM_HEIGHT;
				this.errorFormExpanded = false;
			}

			this.Invalidate();
		}

		public void PopulateErrorGrid(ValidationResult result)
		{
			if (!InvokeRequired)
			{
				try
				{
					// store result
					_result = result;

					// clear the errors so far
					errorGridView.RowCount = 0;

					foreach (ValidationResult.ErrorEntry e in result.GetErrorList())
					{
						errorGridView.Rows.Add();

						// set all the columns that we need to
						errorGridView[ErrPageColumn.Index, errorGridView.Rows.Count - 1].Value = e._errPage + 1;
						errorGridView[ErrRowColumn.Index, errorGridView.Rows.Count - 1].Value = e._errRowIdx + 1;
						errorGridView[ErrColColumn.Index, errorGridView.Rows.Count - 1].Value = e._errColIdx + 1;
						errorGridView[ErrTextColumn.Index, errorGridView.Rows.Count - 1].Value = e._reason;
					}

					errorGridView.CurrentCell = null;
				}
				catch (System.Exception excep)
				{
					Trace.WriteException(excep);
				}

				return;
			}

			BeginInvoke(new PopulateErrorGridHandler(PopulateErrorGrid), new object[] { result });
			return;
		}

		private void errorGridView_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		public void CrossThreadSafeClose()
		{
			if(!InvokeRequired)
			{
				try
				{
					DialogResult = System.Windows.Forms.DialogResult.OK;
					Close();
				}
				catch (System.Exception ex)
				{
					Trace.WriteException(ex);
				}
				return;
			}

			BeginInvoke(new System.Windows.Forms.MethodInvoker(CrossThreadSafeClose));
			return;
		}

		private void errorGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			// fire off the code to navigate to this validation row
			if( _result != null && errorGridView.SelectedRows.Count > 0)
			{
				frmTallySystem.mainFormControl.SessionValidationNavigate( _result, errorGridView.SelectedRows[0].Index);
			}

		}

		delegate void SetValidationSectionDelegate(ValidationSection vs);
		delegate void SetAlternateTextDelegate(string m);
		delegate void SetProgressDelegate(int progress);
		delegate void PopulateErrorGridHandler(ValidationResult result);
		delegate void ShowDetailsButtonDelegate(bool show);
		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.OKButton = new System.Windows.Forms.Button();
			this.showErrorDetailsButton = new System.Windows.Forms.Button();
			this.errorGridView = new System.Windows.Forms.DataGridView();
			this.ErrPageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ErrRowColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ErrColColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ErrTextColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.alternateLabel = new System.Windows.Forms.Label();
			this.statusLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.errorGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(38, 81);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(402, 14);
			this.progressBar.TabIndex = 0;
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(379, 101);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(61, 22);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "&OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Visible = false;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// showErrorDetailsButton
			// 
			this.showErrorDetailsButton.Location = new System.Drawing.Point(280, 101);
			this.showErrorDetailsButton.Name = "showErrorDetailsButton";
			this.showErrorDetailsButton.Size = new System.Drawing.Size(93, 21);
			this.showErrorDetailsButton.TabIndex = 2;
			this.showErrorDetailsButton.Text = "&Show Details";
			this.showErrorDetailsButton.UseVisualStyleBackColor = true;
			this.showErrorDetailsButton.Visible = false;
			this.showErrorDetailsButton.Click += new System.EventHandler(this.showErrorDetailsButton_Click);
			// 
			// errorGridView
			// 
			this.errorGridView.AllowUserToAddRows = false;
			this.errorGridView.AllowUserToDeleteRows = false;
			this.errorGridView.AllowUserToResizeRows = false;
			this.errorGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.errorGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.errorGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ErrPageColumn,
            this.ErrRowColumn,
            this.ErrColColumn,
            this.ErrTextColumn});
			this.errorGridView.Location = new System.Drawing.Point(12, 149);
			this.errorGridView.MultiSelect = false;
			this.errorGridView.Name = "errorGridView";
			this.errorGridView.ReadOnly = true;
			this.errorGridView.RowHeadersVisible = false;
			this.errorGridView.RowTemplate.Height = 20;
			this.errorGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.errorGridView.Size = new System.Drawing.Size(456, 213);
			this.errorGridView.TabIndex = 3;
			this.errorGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.errorGridView_CellClick);
			this.errorGridView.SelectionChanged += new System.EventHandler(this.errorGridView_SelectionChanged);
			// 
			// ErrPageColumn
			// 
			this.ErrPageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.ErrPageColumn.HeaderText = "Page";
			this.ErrPageColumn.Name = "ErrPageColumn";
			this.ErrPageColumn.ReadOnly = true;
			this.ErrPageColumn.Width = 57;
			// 
			// ErrRowColumn
			// 
			this.ErrRowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.ErrRowColumn.HeaderText = "Row";
			this.ErrRowColumn.Name = "ErrRowColumn";
			this.ErrRowColumn.ReadOnly = true;
			this.ErrRowColumn.Width = 54;
			// 
			// ErrColColumn
			// 
			this.ErrColColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.ErrColColumn.HeaderText = "Column";
			this.ErrColColumn.Name = "ErrColColumn";
			this.ErrColColumn.ReadOnly = true;
			this.ErrColColumn.Width = 67;
			// 
			// ErrTextColumn
			// 
			this.ErrTextColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ErrTextColumn.HeaderText = "Description";
			this.ErrTextColumn.Name = "ErrTextColumn";
			this.ErrTextColumn.ReadOnly = true;
			// 
			// alternateLabel
			// 
			this.alternateLabel.AutoSize = true;
			this.alternateLabel.BackColor = System.Drawing.Color.Transparent;
			this.alternateLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.alternateLabel.Location = new System.Drawing.Point(35, 104);
			this.alternateLabel.Name = "alternateLabel";
			this.alternateLabel.Size = new System.Drawing.Size(103, 14);
			this.alternateLabel.TabIndex = 6;
			this.alternateLabel.Text = "Alternate Label";
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = true;
			this.statusLabel.BackColor = System.Drawing.Color.Transparent;
			this.statusLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.statusLabel.Location = new System.Drawing.Point(35, 46);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(86, 14);
			this.statusLabel.TabIndex = 7;
			this.statusLabel.Text = "Status Label";
			// 
			// frmSessionValidate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(480, 376);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.alternateLabel);
			this.Controls.Add(this.errorGridView);
			this.Controls.Add(this.showErrorDetailsButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.progressBar);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSessionValidate";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Validating Session...";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSessionValidate_FormClosing);
			this.Shown += new System.EventHandler(this.frmSessionValidate_Shown);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.OKButton, 0);
			this.Controls.SetChildIndex(this.showErrorDetailsButton, 0);
			this.Controls.SetChildIndex(this.errorGridView, 0);
			this.Controls.SetChildIndex(this.alternateLabel, 0);
			this.Controls.SetChildIndex(this.statusLabel, 0);
			((System.ComponentModel.ISupportInitialize)(this.errorGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
