using System;
using System.Collections.Generic;
using System.Drawing;

namespace TallyConsoleApplication
{
    class CameraDelegationPanel : RCPPanelObject
    {
        /// <summary>
        /// Each row holds 20 buttons of 45 units square.
        /// </summary>
        const int MAX_BUTTONS_PER_ROW = 20;

        #region CONSTRUCTOR

        /// <summary>
        /// Panel constructur given default type
        /// </summary>
        public CameraDelegationPanel()
        {
        }

        /// <summary>
        /// Panel constructur when size specified
        /// </summary>
        /// <param name="layoutControl">
        /// Reference to layout control which manages all objects that display
        /// on the RCP Layout canvas
        /// </param>
        public CameraDelegationPanel(
            CPLayoutControl layoutControl,
            RCPLayout layoutWall,
            RCPDevice rcp,
            int id,
            int xUnits,
            int yUnits)
        {
            this.panelObjectLayoutControl = layoutControl;
            this.PanelLayoutWall = layoutWall;
            this._panelPortDevice = rcp;
            this.ID = id;
            this.Top = 0;
            this.Left = 0;

            // The stored size must parse as a PanelSize name, otherwise Enum.Parse throws; empty
            // falls back to SIZE_40.
            if (!string.IsNullOrEmpty(rcp.Size))
            {
                _panelSize =
                    (PanelSize)Enum.Parse(typeof(PanelSize),
                    rcp.Size);
            }
            else
            {
                _panelSize =
                    (PanelSize)Enum.Parse(typeof(PanelSize),
                    "SIZE_40");
            }

            // Top and Left are still 0 here, so the button layers are laid out relative to the
            // origin.
            this.SetPanelSize(_panelSize);

            // Position is set in 15-unit grid steps after sizing.
            this.Top = yUnits * 15;
            this.Left = xUnits * 15;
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
            // Button i goes to column i mod 20 and row i div 20; for i = 23 that is column 3, row
            // 1, at offset 135, 45.
            for(int i = 0; i < (int)_panelSize; i++)
            {
                Rectangle r = new Rectangle((i % MAX_BUTTONS_PER_ROW) * 45 + xOffset,
                    (i / MAX_BUTTONS_PER_ROW) * 45 + yOffset,
                    45,45);
                buttonOverlays[i] = new RCPButtonOverlay(this, r.X, r.Y, i);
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
            RCPButtonOverlay[] oldButtons =
                new RCPButtonOverlay[0];

            // save value in local variables
            if(buttonOverlays != null && buttonOverlays.Length > 0)
            {
                // Buttons beyond the new size lose their assignment before the overlays are
                // rebuilt.
                for (int i = 0; i < (int)_panelSize; i++)
                {
                    if (i >= (int)newPanelSize &&
                        buttonOverlays[i].PButton != null)
                    {
                        UnassignPanelButton(buttonOverlays[i].PButton);
                    }
                }

                oldButtons = new RCPButtonOverlay[(int)_panelSize];
                // Copies only the first _panelSize entries, so the old array must be at least that
                // long.
                Array.Copy(buttonOverlays, oldButtons, (int)_panelSize);

                for (int i = 0; i < buttonOverlays.Length; i++)
                {
                    _layers.Remove(buttonOverlays[i]);
                }
            }

            buttonOverlays = new RCPButtonOverlay[(int)newPanelSize];

            _panelSize = newPanelSize;

            numButtonsAcross = MAX_BUTTONS_PER_ROW;

            // Integer division drops a partial row, so sizes that are not a multiple of 20 get a
            // height short by one row.
            int unadjHeight = ((buttonOverlays.Length / numButtonsAcross) * 45);
            int unadjWidth = numButtonsAcross * 45;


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
                    oldButtons[i].RcpPanelButton;
                buttonOverlays[i].Text =
                    oldButtons[i].Text;
                buttonOverlays[i].Selected =
                    oldButtons[i].Selected;
                buttonOverlays[i].SelectedGroup =
                    oldButtons[i].SelectedGroup;

                if (buttonOverlays[i].PButton != null)
                {
                    // Re-points the button back at its new overlay before assigning it again.
                    buttonOverlays[i].PButton.PButtonOverlay =
                        buttonOverlays[i];

                    this.AssignPanelButton(buttonOverlays[i].PButton);
                }
            }
        }

        #endregion
    }
}
