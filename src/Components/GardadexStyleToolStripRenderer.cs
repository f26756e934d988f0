/*
 * Gives WinForms menus a fixed color scheme. The color table replaces the professional palette
 * with hard-coded colors for borders, selection and press states, the image margin and the
 * drop-down background. The renderer passes such a table to ToolStripProfessionalRenderer, which
 * does all the drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication.Components
{
    class GardadexStyleToolStripRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// The base renderer takes every color it paints from pf, so the look depends entirely on
        /// the table passed in here.
        /// </summary>
        public GardadexStyleToolStripRenderer(ProfessionalColorTable pf) : base(pf)
        { }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs myMenu)
        {
            Rectangle rc = new Rectangle(Point.Empty, myMenu.Item.Size);

            // Background drawing is left wholly to the base renderer, which fills items with the
            // table's selected and pressed colors.
            base.OnRenderMenuItemBackground(myMenu);
        }
    }

    class GardadexStyleColorTable : ProfessionalColorTable
    {
            /// <summary>
            /// With UseSystemColors off, inherited colors not overridden below come from the
            /// professional palette rather than from system colors.
            /// </summary>
            public GardadexStyleColorTable()
            { UseSystemColors = false; }

            public override Color ButtonSelectedHighlight
            {
                get { return Color.Red; }
            }

            public override Color MenuBorder
            { get { return Color.DarkGray;} }

            public override Color MenuItemBorder
            { get { return Color.FromArgb(50, 55, 61); } }

            public override Color MenuItemSelected
            { get { return Color.FromArgb(65, 162, 225); } }

            /// <summary>
            /// Begin and end share one color, so a selected or pressed item is filled flat rather
            /// than with a gradient.
            /// </summary>
            public override Color MenuItemSelectedGradientBegin
            { get { return Color.FromArgb(65, 162, 225); } }

            public override Color MenuItemSelectedGradientEnd
            { get { return Color.FromArgb(65, 162, 225); } }

            public override Color MenuItemPressedGradientBegin
            { get { return Color.FromArgb(65, 162, 225); } }

            public override Color MenuItemPressedGradientEnd
            { get { return Color.FromArgb(65, 162, 225); } }

            /// <summary>
            /// All three image-margin stops use the MenuItemBorder color, giving one solid margin
            /// strip.
            /// </summary>
            public override Color ImageMarginGradientBegin
            {get { return Color.FromArgb(50, 55, 61); } }

            public override Color ImageMarginGradientMiddle
            { get { return Color.FromArgb(50, 55, 61); } }

            public override Color ImageMarginGradientEnd
            { get { return Color.FromArgb(50, 55, 61); } }

            public override Color ToolStripDropDownBackground
            { get { return Color.FromArgb(93, 211, 247); } }
        }
}
