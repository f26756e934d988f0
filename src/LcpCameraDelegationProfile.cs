using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

// methods names should be consistent with those in tally software for consistency

namespace TallyConsoleApplication
{
    public class LcpCameraDelegationProfile : LCPProfileObject
    {
        public static int LcpCameraDelegationProfile_instance_count = 0;
        public int LcpCameraDelegationProfile_instance_no;

        /// <summary>
        /// Each row holds 16 buttons of 60 units square.
        /// </summary>
        static readonly int MAX_BUTTONS_PER_ROW = 16;

        #region CONSTRUCTOR

        /// <summary>
        /// Panel constructur given default type
        /// </summary>
        public LcpCameraDelegationProfile()
        {
        }

        /// <summary>
        /// Panel constructur when size specified
        /// </summary>
        /// <param name="layoutControl">
        /// Reference to layout control which manages all objects that display
        /// on the Layout canvas
        /// </param>
        public LcpCameraDelegationProfile(
            CPLayoutControl layoutControl,
            LCPLayout layoutWall,
            LCPProfile profile,
            int id,
            int xUnits,
            int yUnits)
        {
            this.panelObjectLayoutControl = layoutControl;
            this.PanelLayoutWall = layoutWall;
            this.Profile = profile;
            this.ID = id;
            this.Top = 0;
            this.Left = 0;

            // no size is specified so default to a 16-button size
            _panelSize = (PanelSize)Enum.Parse(typeof(PanelSize), "16");

            // Top and Left are still 0 here, so the button layers are laid out relative to the
            // origin.
            SetPanelSize(_panelSize);

            // Position is set in 15-unit grid steps after sizing.
            this.Top = yUnits * 15;
            this.Left = xUnits * 15;

            LcpCameraDelegationProfile_instance_no =
                ++LcpCameraDelegationProfile_instance_count;

            // Links the profile back to this object so each one can reach the other.
            profile.ProfileObject = this;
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
            for (int i = 0; i < (int)_panelSize; i++)
            {
                // Button i goes to column i mod 16 and row i div 16 at 60-unit steps.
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
                Array.Copy(buttonOverlays, oldButtons, (int)_panelSize);

                for (int i = 0; i < buttonOverlays.Length; i++)
                {
                    _layers.Remove(buttonOverlays[i]);
                }
            }

            buttonOverlays = new LCPButtonOverlay[(int)newPanelSize];

            _panelSize = newPanelSize;

            numButtonsAcross = MAX_BUTTONS_PER_ROW;

            // Integer division, so a partial row adds no height.
            int unadjHeight = ((buttonOverlays.Length / numButtonsAcross) * 60);
            int unadjWidth = numButtonsAcross * 60;


            // Adds 15 to the height and 45 to the width as a margin, split evenly on both sides.
            Height = unadjHeight + 15;
            Width = unadjWidth + 45;

            int heightAdj = (Height - unadjHeight) / 2;
            int widthAdj = (Width - unadjWidth) / 2;

            InitializeLayers(Left + widthAdj, Top + heightAdj,
                unadjWidth, unadjHeight);

            buttonsDrawingArea = new System.Drawing.Rectangle(widthAdj, heightAdj,
                unadjWidth, unadjHeight);

            // For profiles we need to create the buttons because we start with
            // a default size of zero buttons
            for (int i = 0; i < (int)newPanelSize; i++)
            {
                // Overlays are always new here, so every slot gets a fresh button and old buttons
                // are not carried over.
                if (buttonOverlays[i].PButton == null)
                {
                    buttonOverlays[i].PButton = new LCPButton(this, buttonOverlays[i]);
                }

                if (buttonOverlays[i].PButton != null)
                {
                    this.AssignLCPButton((LCPButton)buttonOverlays[i].PButton);
                }
            }
        }
        #endregion
    }
}
