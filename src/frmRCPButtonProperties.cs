/*
 * Shows the macros that one RCP button's assigned group applies and the parameters on its LED
 * output expression, and lets the user remove those parameters. Shown fills both lists. Each
 * removal edits the button's expression directly, with no undo. FormClosing turns whether anything
 * was removed into DialogResult Yes or No for the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmRCPButtonProperties : ShadedForm
    {
        private _PButton _currentRCPButton;
        /// <summary>
        /// Becomes true on the first removal and is never reset, so a single removal is enough to
        /// yield DialogResult Yes.
        /// </summary>
        private bool _changedProperties = false;

        public frmRCPButtonProperties()
        {
            InitializeComponent();
            this.ShowExitBox = true;
            this.ShowMinimizeBox = false;
            this.ShowMaximizeBox = false;
        }

        public frmRCPButtonProperties(_PButton button)
        {
            InitializeComponent();
            this.ShowExitBox = true;
            this.ShowMinimizeBox = false;
            this.ShowMaximizeBox = false;
            _currentRCPButton = button;
            this.Text = "RCP Button #" + (button.Index + 1).ToString() + " Properties";
        }

        private void frmRCPButtonProperties_Shown(object sender, EventArgs e)
        {
            if(_currentRCPButton != null)
            {
                if(_currentRCPButton.Group != null)
                {
                    this.macrosBox.DataSource = _currentRCPButton.Group.GetAssignedMacroList();
                }
                else
                {
                    this.macrosBox.DataSource = null;
                }
                if(_currentRCPButton.LEDOutputEntry != null)
                {
                    // Each hashtable entry becomes a ParameterDisplay holding the key as the name
                    // and the value as the InputParameter, so a removal can later find the
                    // parameter by that name.
                    System.Collections.IDictionaryEnumerator matchingOutputNames = _currentRCPButton.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable().GetEnumerator();
                    while (matchingOutputNames.MoveNext())
                    {
                        frmDEParameterMgr.ParameterDisplay p = new frmDEParameterMgr.ParameterDisplay();
                        p.parameterName = matchingOutputNames.Key.ToString();
                        p.parameter = (InputParameter)matchingOutputNames.Value;
                        parameterBox.Items.Add(p);
                    }
                }
            }
        }

        private void RemoveParamButton_Click(object sender, EventArgs e)
        {
            if (parameterBox.SelectedItems.Count > 0)
            {
                // Removing an item from Items also drops it from SelectedItems, so ri-- brings the
                // index back to 0. The loop then takes the first remaining selection until none
                // are left: with three selected, it makes three passes, all at index 0.
                for (int ri = 0; ri < parameterBox.SelectedItems.Count; ri++)
                {
                    frmDEParameterMgr.ParameterDisplay paramDispl = (frmDEParameterMgr.ParameterDisplay)parameterBox.SelectedItems[ri];
                    DescriptiveExpression matchingExpr = _currentRCPButton.LEDOutputEntry.GetExpressionLevelParameters();

                    matchingExpr.RemoveParameter(paramDispl.parameterName);

                    // Once the last parameter is gone, the expression is reset to its
                    // OriginalExpression.
                    if (matchingExpr.GetParameterHashTable().Count == 0)
                        matchingExpr.SetExpression(matchingExpr.OriginalExpression);

                    parameterBox.Items.Remove(paramDispl);
                    ri--;
                    _changedProperties = true;
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmRCPButtonProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This also runs when the exit box closes the form, so the caller gets Yes or No on
            // every close path.
            if(_changedProperties == true)
                this.DialogResult = DialogResult.Yes;
            else
                this.DialogResult = DialogResult.No;
        }
    }
}
