/*
 * Defines a read-only grid column whose cells are DataGridViewSRDrawCell, passed to the base as
 * the default template and required for any replacement template.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DataGridViewSRDrawColumn : DataGridViewColumn
    {
        public DataGridViewSRDrawColumn()
            : base(new DataGridViewSRDrawCell())
        {
            this.ReadOnly = true;
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // Rejects null or any other cell type with ArgumentException before the base template
            // is replaced, so cells cloned from the template are always DataGridViewSRDrawCell.
            set
            {
                // Ensure that the cell used for the template is a DataGridViewSRDrawCell.
                if (value == null ||
                    !(value is DataGridViewSRDrawCell))
                {
                    throw new System.ArgumentException("Invalid cell type, DataGridViewSRDrawColumn can only contain DataGridViewSRDrawCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
