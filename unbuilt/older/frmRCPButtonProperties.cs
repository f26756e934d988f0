/*
 * Shows, for one RCP button, the macros its assigned group applies and the parameters on its LED
 * output expression, and lets the user remove those parameters. The constructor stores the button,
 * the Shown handler fills both lists from it, and the Remove handler edits the expression and sets
 * a change flag. The closing handler turns that flag into Yes or No as the dialog result for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    public partial class frmRCPButtonProperties : ShadedForm
    {
        public frmRCPButtonProperties()
        {
            InitializeComponent();
            this.ShowExitBox = true;
            this.ShowMinimizeBox = false;
            this.ShowMaximizeBox = false;
        }
        
        /// <summary>
        /// The index is shown one-based, so a button with Index 0 gets the title "RCP Button #1
        /// Properties".
        /// </summary>
        public frmRCPButtonProperties(_PButton button)
        {
            InitializeComponent();
            this.ShowExitBox = true;
            this.ShowMinimizeBox = false;
            this.ShowMaximizeBox = false;
            this._currentRCPButton = button;
            this.Text = "RCP Button #" + (button.Index + 1) + " Properties";
        }

        /// <summary>
        /// Fills the lists from the stored button; with the parameterless constructor the button is
        /// null and both lists stay empty. Each display item keeps the parameter's key name so
        /// Remove can later delete it by name.
        /// </summary>
        private void frmRCPButtonProperties_Shown(object sender, EventArgs e)
        {
            if (_currentRCPButton != null)
            {
                if (_currentRCPButton.Group != null)
                {
                    macrosBox.DataSource = _currentRCPButton.Group.GetAssignedMacroList();
                }
                else
                {
                    macrosBox.DataSource = null;
                }
                if (_currentRCPButton.LEDOutputEntry != null)
                {
                    foreach (System.Collections.DictionaryEntry entry in _currentRCPButton.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable())
                    {
                        frmDEParameterMgr.ParameterDisplay newItem = new frmDEParameterMgr.ParameterDisplay();
                        newItem.parameterName = entry.Key.ToString();
                        newItem.parameter = (InputParameter)entry.Value;
                        parameterBox.Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Removing an item from Items also drops it from SelectedItems, so the i-- holds i at 0
        /// and the loop keeps taking the first selected item until none remain; with two selected,
        /// both passes run at index 0.
        /// </summary>
        private void RemoveParamButton_Click(object sender, EventArgs e)
        {
            if (parameterBox.SelectedItems.Count > 0)
            {
                // Remove params
                for (int i = 0; i < parameterBox.SelectedItems.Count; i++)
                {
                    frmDEParameterMgr.ParameterDisplay selectedItem = (frmDEParameterMgr.ParameterDisplay)parameterBox.SelectedItems[i];
                    DescriptiveExpression expression = _currentRCPButton.LEDOutputEntry.GetExpressionLevelParameters();
                    // Remove exp params
                    expression.RemoveParameter(selectedItem.parameterName);
                    // Once the last parameter is gone, the expression is restored to its
                    // OriginalExpression.
                    if (expression.GetParameterHashTable().Count == 0)
                    {
                        expression.SetExpression(expression.OriginalExpression);
                    }
                    // Update display
                    parameterBox.Items.Remove(selectedItem);
                    i--;

                    _changedProperties = true;
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A close by OK or by the exit box passes through here, so the caller gets Yes if at least
        /// one parameter was removed and No otherwise.
        /// </summary>
        private void frmRCPButtonProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_changedProperties)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Yes;
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
            }
        }
    }
}
