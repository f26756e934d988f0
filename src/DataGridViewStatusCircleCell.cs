/*
 * Shows a LiveStatus value as a small coloured circle in a DataGridView cell. The cell makes sure
 * a stored value is never null by putting an off, grey status in its place. When painting, it
 * picks a circle bitmap from the value, fills the background with the even- or odd-row colour and
 * draws a grid-coloured border. LiveStatus holds an on flag and a colour name, which can also be
 * taken from a few System.Drawing colours.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    class DataGridViewStatusCircleCell : DataGridViewCell
    {
        /// <summary>
        /// Backs ValueType, which always reports LiveStatus whatever the constructor assigns.
        /// </summary>
        private static Type _defaultType = typeof(LiveStatus);

        public DataGridViewStatusCircleCell()
        {
            this.ValueType = typeof(LiveStatus);
            this.Value = new LiveStatus(false, "grey");
        }

        public override Type ValueType
        {
            get
            {
                return _defaultType;
            }
        }

        /// <summary>
        /// A null from the grid or from a caller is stored as an off, grey status, so later code
        /// never meets a null cell value.
        /// </summary>
        protected override bool SetValue(int rowIndex, object value)
        {
            if (value == null)
            {
                value = new LiveStatus(false, "grey");
            }
            return base.SetValue(rowIndex, value);
        }

        // For Mono: its grid formats the new-row placeholder's default value before painting and
        // cannot convert null to LiveStatus.
        public override object DefaultNewRowValue
        {
            get { return new LiveStatus(false, "grey"); }
        }

        public override Type FormattedValueType
        {
            get
            {
                return typeof(LiveStatus);
            }
        }

        public bool DesignMode
        {
            get
            {
                return System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds,
    Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
    object value, object formattedValue, string errorText,
    DataGridViewCellStyle cellStyle,
    DataGridViewAdvancedBorderStyle advancedBorderStyle,
    DataGridViewPaintParts paintParts)
        {
            // Grey is kept for any off status, for a null value and for a colour name not in the
            // switch below.
            Bitmap onCircle = global::TallyConsoleApplication.Properties.Resources.small_grey_circle;

            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            if (value != null)
            {
                // Unboxing copies the struct, so the "Red" default set below changes only this
                // local copy and not the stored cell value.
                LiveStatus liveStatus = (LiveStatus)value;
                if (liveStatus.IsOn)
                {
                    if (string.IsNullOrEmpty(liveStatus.Color))
                    {
                        liveStatus.Color = "Red";
                    }

                    // Matching ignores case, so "Green" and "GREEN" both give the green circle.
                    switch (liveStatus.Color.ToLower())
                    {
                        case "red":
                            onCircle = global::TallyConsoleApplication.Properties.Resources.small_red_circle;
                            break;
                        case "green":
                            onCircle = global::TallyConsoleApplication.Properties.Resources.small_green_circle;break;
                        case "amber":
                            onCircle = global::TallyConsoleApplication.Properties.Resources.small_amber_circle;break;
                        case "yellow":
                            onCircle = global::TallyConsoleApplication.Properties.Resources.small_yellow_circle;break;
                        case "grey":
                            onCircle = global::TallyConsoleApplication.Properties.Resources.small_grey_circle; break;

                    }
                }

            }

            // Even row indexes use the rows' default back colour and odd ones use the alternating
            // colour, so the cell follows the grid's striping.
            Brush backgroundBrush = new SolidBrush(rowIndex % 2 == 0 ? this.DataGridView.RowsDefaultCellStyle.BackColor : this.DataGridView.AlternatingRowsDefaultCellStyle.BackColor);
            // Draw background
            graphics.FillRectangle(backgroundBrush, cellBounds);
            // Centres the bitmap, then lifts it one pixel; for example, a 100-pixel-wide cell at X
            // 0 and a 16-pixel bitmap give X 42.
            graphics.DrawImage(onCircle, cellBounds.X + (cellBounds.Width - onCircle.Width) / 2, (cellBounds.Y - 1) + (cellBounds.Height - onCircle.Height) / 2, onCircle.Width, onCircle.Height);

            Pen p = new Pen(this.DataGridView.GridColor);
            // The border starts one pixel up and left of the cell, on the grid line shared with
            // the neighbouring cells.
            graphics.DrawRectangle(p, cellBounds.X - 1, cellBounds.Y - 1, cellBounds.Width, cellBounds.Height);
            p.Dispose();
            backgroundBrush.Dispose();
            onCircle.Dispose();
        }

    }
    /// <summary>
    /// Value type shown by the status-circle cell: whether it is lit, and which named colour to use
    /// when it is.
    /// </summary>
    public struct LiveStatus
    {
        private string _color;
        private Boolean _isOn;

        public LiveStatus(bool on)
        {
            this._isOn = on;
            this._color = "grey";

        }

        public LiveStatus(bool on, string colorSelected)
        {
            this._isOn = on;
            this._color = colorSelected;

        }
        /// <summary>
        /// Only these four colours are compared; Orange is stored as "amber", and any other Color
        /// gives "grey".
        /// </summary>
        public LiveStatus(bool on, Color c)
        {
            this._isOn = on;

            if (c == System.Drawing.Color.Red)
            {
                this._color = "red";
            }
            else if (c == System.Drawing.Color.Green)
            {
                this._color = "green";
            }
            else if (c == System.Drawing.Color.Yellow)
            {
                this._color = "yellow";
            }
            else if (c == System.Drawing.Color.Orange)
            {
                this._color = "amber";
            }
            else
            {
                this._color = "grey";

            }
        }
        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool IsOn
        {
            get { return _isOn; }
            set { _isOn = value; }
        }
    }
}
