/*
 * Supplies a grid column whose cells are progress cells. The constructor passes a new progress
 * cell as the template that the grid clones for each new row, and the CellTemplate setter refuses
 * any other cell type.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DataGridViewProgressColumn : DataGridViewColumn
    {
        public DataGridViewProgressColumn()
            : base(new DataGridViewProgressCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // Accepts only a non-null DataGridViewProgressCell and throws ArgumentException
            // otherwise, so every row's cells keep painting as progress bars.
            set
            {
                // Ensure that the cell used for the template is a DataGridViewProgressCell.
                if (value == null ||
                    !(value is DataGridViewProgressCell))
                {
                    throw new System.ArgumentException("Invalid cell type, DataGridViewStatusTextColumn can only contain DataGridViewStatusTextCell");
                }
                base.CellTemplate = value;
            }
        }

    }

}
