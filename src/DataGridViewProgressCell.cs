/*
 * Draws an integer value from 0 to 100 as a shaded progress bar with a percentage label inside a
 * DataGridView image cell. The cell reports a blank 1x1 bitmap as its formatted value, so the base
 * image cell paints nothing of its own. Paint then lets the base class draw the background,
 * borders and selection without the content, and draws the bar and text on top.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace TallyConsoleApplication
{
    internal class DataGridViewProgressCell : DataGridViewImageCell
    {
        // Used to make custom cell consistent with a DataGridViewImageCell
        static DataGridViewProgressCell()
        {
            // A 32bpp ARGB bitmap starts fully transparent, so this shared image shows nothing
            // when the base class handles it.
            emptyImage = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        private ProgressBar pb = new ProgressBar();
        private System.Windows.Forms.Label lbl = new System.Windows.Forms.Label();
        private const int minVal = 0;
        private const int maxVal = 100;
        private const int margin = 4;
        public DataGridViewProgressCell()
            : base()
        {
            // Declares int as the cell's value type, which matches the (int) cast in Paint.
            this.ValueType = typeof(int);
            pb.Minimum = minVal;
            pb.Maximum = maxVal;
            pb.Value = 0;
        }

        /// <summary>
        /// True when the current process's name equals "devenv"; nothing in this class reads it.
        /// </summary>
        public bool DesignMode
        {
            get
            {
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        private static Image emptyImage;

        protected override object GetFormattedValue(Object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            // Returns the same blank image for every value, so the base image cell never tries to
            // convert the int into an Image.
            return emptyImage;
        }

        protected override void Paint(System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds,
            System.Drawing.Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value,
            object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Pegar o progresso
            int val = 0;
            if (value != null)
            {
                // A null value paints as 0; a boxed value of another type would make this cast
                // throw.
                val = (int)value;
            }
            // Maps 0 to 100 onto 0.0 to 1.0, so a value of 50 gives 0.5.
            float percentage = (float)(((float)val) / 100.0);

            SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
            Brush selectionBrush = new SolidBrush(cellStyle.ForeColor);
            Pen p = new Pen(Color.DimGray);


            // Pintar conteúdo
            base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                elementState, value, "", errorText,
                cellStyle, advancedBorderStyle, (paintParts & ~DataGridViewPaintParts.ContentForeground));

            // Pintar porcentagem
            if (percentage > 0)
            {
                // Leaves a margin of about 4 pixels on the right and rounds to the nearest pixel.
                // Example: 50% in a cell 200 wide gives 0.5*200-4 = 96.
                int width = Convert.ToInt32((percentage * cellBounds.Width) - margin);
                // A value of 2 in a cell 200 wide gives 4-4 = 0, so the width is raised to 1.
                if (width == 0)
                    width = 1; // caso seja 0 o desenho da barra é inválido
                int height = cellBounds.Height - margin;

                // Desenhar barra
                Rectangle rect = new Rectangle(cellBounds.X + 1,
                        cellBounds.Y + 1, width, height);

                // The gradient runs from top to bottom across the bar's own rectangle, so the
                // shading scales with the bar's height.
                var brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.GhostWhite, Color.Silver, System.Drawing.Drawing2D.LinearGradientMode.Vertical);

                graphics.FillRectangle(brush, rect); // pintar barra
                graphics.DrawRectangle(p, rect); // pintar margem da barra

                // Desenhar texto em cima
                graphics.DrawString(val.ToString() + "%", cellStyle.Font,
                        selectionBrush, cellBounds.X + 6, cellBounds.Y + 1);

                brush.Dispose();

            }
            else if (this.DataGridView.CurrentRow != null)
            {
                // Desenhar texto em cima
                graphics.DrawString(val.ToString() + "%", cellStyle.Font,
                        selectionBrush, cellBounds.X + 6, cellBounds.Y + 2);
            }


            // The pen and brushes are created again on every paint call, so they are released here
            // before returning.
            p.Dispose();
            selectionBrush.Dispose();
            cellBackground.Dispose();

        }
    }

}
