/*
 * A dialog that lists the visible parameters of one descriptive expression, lets the user remove
 * them and edit the owning control expression's description, and reports through DialogResult
 * whether anything changed. The caller calls SetDescriptiveExpression to fill the fields and list,
 * then shows the form. Remove edits the descriptive expression at once, but the description is
 * copied to the owner only by OK or Return, and Escape closes without copying it. Yes means a
 * parameter was removed or the description was edited after loading; No means neither.
 */
namespace TallyConsoleApplication
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	// Tally System Console - Parameter manager for the descriptive expressions -

	public class frmDEParameterMgr : ShadedForm
	{
		public frmDEParameterMgr()
		{
			modifiedFlag = false;
			initFlag = false;

			ShowMaximizeBox = false;
			ShowMinimizeBox = false;
			ShowExitBox = true;
		}

		/// <summary>
		/// Read-only mode disables both the Remove button and the description box, so the dialog
		/// can only be viewed and closed.
		/// </summary>
		public frmDEParameterMgr(bool readOnlyFlag)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ShowMaximizeBox = false;
			ShowMinimizeBox = false;
			ShowExitBox = true;

			if (readOnlyFlag)
			{
				DisableParameterManager();
			}
			else
			{
				EnableParameterManager();
			}
		}

        /// <summary>
        /// control must not be null, since its parameter list is read in every case, while a null
        /// controlExpression just leaves both text boxes empty.
        /// </summary>
        public void SetDescriptiveExpression(ControlExpression controlExpression, DescriptiveExpression control)
		{
			controlDE = control;

			// ce is the owner (global expression) of this DE
			ce = controlExpression;
            
			if (controlExpression != null)
			{
				descriptionTextBox.Text = controlExpression.Description;
				expressionTextBox.Text = controlExpression.Expression;
			}
			else
			{
				descriptionTextBox.Text = "";
				expressionTextBox.Text = "";
			}

			foreach(ParameterStructure de in control.GetParameterList())
			{
				// Parameters whose names start with "%" and ones with no assignment are hidden,
				// so they can never be removed here. An assignment whose object is not bound is listed.
				if (de.ParameterName.StartsWith("%") == false && (de.GetAssociatedInputParameter().objectReference != null || de.GetAssociatedInputParameter().objectType != null))
				{
					ParameterDisplay pd; pd = new ParameterDisplay();
					// The list keeps the ID form of the name, and that is the value later passed
					// to RemoveParameter.
					pd.parameterName = DescriptiveExpression.GetParameterID(de.ParameterName);
					pd.parameter = de.GetAssociatedInputParameter();
					parameterBox.Items.Add(pd);
				}
			}
			// Set last so the Text assignments above, which raise TextChanged, are not counted as
			// user edits.
			initFlag = true;
		}

		/// <summary>
		/// List item pairing a parameter ID with its input. The ListBox shows it through ToString,
		/// e.g. "A: (T)" when no object is bound, and "A: (T) " followed by the object's text when
		/// one is.
		/// </summary>
		public struct ParameterDisplay
		{
			public string parameterName;
			public InputParameter parameter;

			public override string ToString()
			{
				if (parameter.objectReference == null)
				{
					return parameterName + ": (" + parameter.objectType + ")";
				}
				else
				{
					return parameterName + ": (" + parameter.objectType + ") " + parameter.objectReference.ToString();
				}
			}
		}

		/// <summary>
		/// The description is written back only when an owner exists and the text differs, and the
		/// result code depends only on modifiedFlag.
		/// </summary>
		private void ParamMgrOKButton_Click(object sender, System.EventArgs e)
		{
            if (ce != null && ce.Description != descriptionTextBox.Text)
            {
                ce.Description = descriptionTextBox.Text;
            }

			DialogResult = modifiedFlag ? DialogResult.Yes : DialogResult.No;
			Close();
		}

		private void RemoveParamButton_Click(object sender, System.EventArgs e)
		{
			if (parameterBox.SelectedIndex >= 0)
			{
				int index = parameterBox.SelectedIndex;
				ParameterDisplay pd = (ParameterDisplay)parameterBox.Items[index];

				// The list row is removed only after the expression drops the parameter, which
				// keeps the list and the model in step.
				controlDE.RemoveParameter(pd.parameterName);
				
				// Now make sure that the 'primary' expression reflects the change
				
				if (controlDE.GetParameterHashTable().Count == 0)
				{
					// With no parameters left, the expression is reset to its original text.
					controlDE.SetExpression(controlDE.OriginalExpression);
				}

				parameterBox.Items.RemoveAt(index);
				modifiedFlag = true;
			}
		}

		private void frmDEParameterMgr_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		private void descriptionTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				ParamMgrOKButton_Click(sender, e);
			}
		}

		private void descriptionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Ignored until loading finishes, so only user typing marks the dialog modified.
			if (initFlag)
			{
				modifiedFlag = true;
			}
		}

		private void DisableParameterManager()
		{
			RemoveParamButton.Enabled = false;
			descriptionTextBox.Enabled = false;
		}

		private void EnableParameterManager()
		{
			RemoveParamButton.Enabled = true;
			descriptionTextBox.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.parameterBox = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.RemoveParamButton = new System.Windows.Forms.Button();
            this.ParamMgrOKButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.expressionTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // parameterBox
            // 
            this.parameterBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.parameterBox.FormattingEnabled = true;
            this.parameterBox.Location = new System.Drawing.Point(12, 182);
            this.parameterBox.Name = "parameterBox";
            this.parameterBox.ScrollAlwaysVisible = true;
            this.parameterBox.Size = new System.Drawing.Size(311, 121);
            this.parameterBox.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(9, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(125, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Control Style Description:";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.descriptionTextBox.Location = new System.Drawing.Point(12, 61);
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new System.Drawing.Size(311, 20);
            this.descriptionTextBox.TabIndex = 3;
            this.descriptionTextBox.TextChanged += new System.EventHandler(this.descriptionTextBox_TextChanged);
            this.descriptionTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.descriptionTextBox_KeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(9, 157);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(203, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Applied Parameters to Control Expression:";
            // 
            // RemoveParamButton
            // 
            this.RemoveParamButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoveParamButton.Location = new System.Drawing.Point(249, 309);
            this.RemoveParamButton.Name = "RemoveParamButton";
            this.RemoveParamButton.Size = new System.Drawing.Size(74, 22);
            this.RemoveParamButton.TabIndex = 5;
            this.RemoveParamButton.Text = "&Remove";
            this.RemoveParamButton.UseVisualStyleBackColor = true;
            this.RemoveParamButton.Click += new System.EventHandler(this.RemoveParamButton_Click);
            // 
            // ParamMgrOKButton
            // 
            this.ParamMgrOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom))); 
            this.ParamMgrOKButton.Location = new System.Drawing.Point(130, 340);
            this.ParamMgrOKButton.Name = "ParamMgrOKButton";
            this.ParamMgrOKButton.Size = new System.Drawing.Size(76, 22);
            this.ParamMgrOKButton.TabIndex = 6;
            this.ParamMgrOKButton.Text = "&OK";
            this.ParamMgrOKButton.UseVisualStyleBackColor = true;
            this.ParamMgrOKButton.Click += new System.EventHandler(this.ParamMgrOKButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(9, 93);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Expression:";
            // 
            // expressionTextBox
            // 
            this.expressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.expressionTextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.expressionTextBox.Location = new System.Drawing.Point(12, 109);
            this.expressionTextBox.Name = "expressionTextBox";
            this.expressionTextBox.ReadOnly = true;
            this.expressionTextBox.Size = new System.Drawing.Size(311, 20);
            this.expressionTextBox.TabIndex = 8;
            // 
            // frmDEParameterMgr
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 374);
            this.Controls.Add(this.ParamMgrOKButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.parameterBox);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.expressionTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.RemoveParamButton);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDEParameterMgr";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Parameter Manager";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDEParameterMgr_KeyDown);
            this.Controls.SetChildIndex(this.RemoveParamButton, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.expressionTextBox, 0);
            this.Controls.SetChildIndex(this.descriptionTextBox, 0);
            this.Controls.SetChildIndex(this.parameterBox, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.ParamMgrOKButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components = null;	// Required designer variable.
		private DescriptiveExpression controlDE;
		// ce is the data model object that owns this DE
		private ControlExpression ce;
		/// <summary>
		/// Becomes true once a parameter is removed or the description is edited, and turns into
		/// DialogResult.Yes on OK.
		/// </summary>
		private bool modifiedFlag;
		private bool initFlag;

		private System.Windows.Forms.ListBox parameterBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox descriptionTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button RemoveParamButton;
		private System.Windows.Forms.Button ParamMgrOKButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox expressionTextBox;
	}
}
