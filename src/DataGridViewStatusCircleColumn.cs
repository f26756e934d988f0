/*
 * Grid column that builds its cells from a status-circle cell template and is read-only, so users
 * cannot edit the circles.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DataGridViewStatusCircleColumn : DataGridViewColumn
    {
        public DataGridViewStatusCircleColumn() : base(new DataGridViewStatusCircleCell())
        {
            this.ReadOnly = true;
        }
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Any template that is not a status-circle cell, including null, is rejected with
                // an ArgumentException.
                if (value == null || !(value is DataGridViewStatusCircleCell))
                {
                    throw new ArgumentException("Invalid cell type, DataGridViewStatusCircleColumn can only contain DataGridViewStatusCircleCell");
                }
                base.CellTemplate = value;
            }
        }

    }
}
