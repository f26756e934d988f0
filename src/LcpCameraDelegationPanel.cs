using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

// methods names should be consistent with those in tally software for consistency

namespace TallyConsoleApplication
{
    public class LcpCameraDelegationPanel : LCPPanelObject
    {
        /// <summary>
        /// Static count of every instance made with the full constructor; never decremented.
        /// </summary>
        public static int LcpCameraDelegationPanel_instance_count = 0;
        public int LcpCameraDelegationPanel_instance_no;

        /// <summary>
        /// Each row holds 16 buttons of 60 units square.
        /// </summary>
        const int MAX_BUTTONS_PER_ROW = 16;

        #region CONSTRUCTOR

        /// <summary>
        /// Panel constructur given default type
        /// </summary>
        public LcpCameraDelegationPanel()
        {
        }

        /// <summary>
        /// Panel constructur when size specified
        /// </summary>
        /// <param name="layoutControl">
        /// Reference to layout control which manages all objects that display
        /// on the LCP Layout canvas
        /// </param>
        public LcpCameraDelegationPanel(
            CPLayoutControl layoutControl,
            LCPLayout layoutWall,
            LCPDevice lcp,
            int id,
            int xUnits,
            int yUnits)
        {
            this.panelObjectLayoutControl =
                layoutControl;                              // assign layout control
            this.PanelLayoutWall = layoutWall;              // assign layout wall
            this.PanelPortDevice = lcp;                     // assign lcp device
            this.ID = id;
            this.Top = 0;
            this.Left = 0;

            // The stored size must parse as a PanelSize name, otherwise Enum.Parse throws; empty
            // falls back to SIZE_16.
            if (!string.IsNullOrEmpty(lcp.Size))
            {
                _panelSize =
                    (PanelSize)Enum.Parse(typeof(PanelSize),
                    lcp.Size);
            }
            else
            {
                _panelSize =
                    (PanelSize)Enum.Parse(typeof(PanelSize),
                    "SIZE_16");
            }

            // Top and Left are still 0 here, so the button layers are laid out relative to the
            // origin.
            SetPanelSize(_panelSize);                       // set panel buttons depending panel size param

            // Position is set in 15-unit grid steps after sizing.
            this.Top = yUnits * 15;
            this.Left = xUnits * 15;

            // Numbered from 1 in order of construction.
            LcpCameraDelegationPanel_instance_no = 
                ++LcpCameraDelegationPanel_instance_count;
        }
        #endregion

        #region SET_PANEL_SIZE

        /// <summary>
        /// Initialise the panel layers
        /// </summary>
        /// <param name="xOffset">
        /// Panel X co-ordinate
        /// </param>
        /// <param name="yOffset">
        /// Panel Y co-ordinate
        /// </param>
        /// <param name="width">
        /// Panel width
        /// </param>
        /// <param name="height">
        /// Panel height
        /// </param>
        public void InitializeLayers(int xOffset, int yOffset, int width, int height)
        {
            // Button i goes to column i mod 16 and row i div 16; for i = 17 that is column 1, row
            // 1, at offset 60, 60.
            for (int i = 0; i < (int)_panelSize; i++)
            {
                Rectangle r = new Rectangle((i % MAX_BUTTONS_PER_ROW) * 60 + xOffset,
                    (i / MAX_BUTTONS_PER_ROW) * 60 + yOffset,
                    60, 60);

                buttonOverlays[i] = new LCPButtonOverlay(this, r.X, r.Y, i);
                buttonOverlays[i].Boundary = r;

                this._layers.Add(buttonOverlays[i]);
            }
        }

        /// <summary>
        /// This function will initialise a specific set of panel buttons 
        /// and labels to the layout object
        /// </summary>
        public void SetPanelSize(PanelSize newPanelSize)
        {
            LCPButtonOverlay[] oldButtons =
                new LCPButtonOverlay[0];

            // save value in local variables
            if (buttonOverlays != null && buttonOverlays.Length > 0)
            {
                // Buttons beyond the new size lose their assignment before the overlays are
                // rebuilt.
                for (int i = 0; i < (int)_panelSize; i++)
                {
                    if (i >= (int)newPanelSize &&
                        buttonOverlays[i].PButton != null)
                    {
                        UnassignLCPButton(buttonOverlays[i].PButton);
                    }
                }

                oldButtons = new LCPButtonOverlay[(int)_panelSize];
                // Copies only the first _panelSize entries, so the old array must be at least that
                // long.
                Array.Copy(buttonOverlays, oldButtons, (int)_panelSize);

                for (int i = 0; i < buttonOverlays.Length; i++)
                {
                    _layers.Remove(buttonOverlays[i]);
                }
            }

            buttonOverlays = new LCPButtonOverlay[(int)newPanelSize];

            _panelSize = newPanelSize;

            numButtonsAcross = MAX_BUTTONS_PER_ROW;

            // Integer division drops a partial row, so a size below 16 gives zero height.
            int unadjHeight = ((buttonOverlays.Length / numButtonsAcross) * 60);
            int unadjWidth = numButtonsAcross * 60;


            // Adds 15 to the height and 45 to the width as a margin, split evenly on both sides,
            // giving offsets of 7 and 22.
            Height = unadjHeight + 15;
            Width = unadjWidth + 45;

            int heightAdj = (Height - unadjHeight) /
                2;
            int widthAdj = (Width - unadjWidth) / 2;

            InitializeLayers(Left + widthAdj, Top + heightAdj,
                unadjWidth, unadjHeight);
            buttonsDrawingArea =
                new System.Drawing.Rectangle(widthAdj,
                    heightAdj,
                    unadjWidth,
                    unadjHeight);

            // Carries over the button, text and selection state for indices present in both the
            // old and new sizes.
            for (int i = 0; i < oldButtons.Length && i < (int)newPanelSize; i++)
            {
                buttonOverlays[i].PButton =
                    oldButtons[i].LcpPanelButton;
                buttonOverlays[i].Text =
                    oldButtons[i].Text;
                buttonOverlays[i].Selected =
                    oldButtons[i].Selected;
                buttonOverlays[i].SelectedGroup =
                    oldButtons[i].SelectedGroup;

                if (buttonOverlays[i].PButton != null)
                {
                    buttonOverlays[i].PButton.PButtonOverlay =
                        buttonOverlays[i];

                    // The cast requires every carried-over button to be an LCPButton.
                    this.AssignLCPButton((LCPButton)buttonOverlays[i].PButton);
                }
            }
        }
        #endregion
    }
}
