using System.Timers;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Button position of an LCP panel or profile; its button is an LCPButton. On a profile, the
    /// buttons of an LCP group scroll through the group's resources.
    /// </summary>
    public class LCPButtonOverlay : _ButtonOverlay
    {
        public LCPButtonOverlay(_PanelObject panel, int x, int y, int index)
            : base(panel, x, y, index)
        {
        }

        public LCPButton LcpPanelButton
        {
            get { return PButton as LCPButton; }
            set { PButton = value; }
        }

        /// <summary>
        /// The button type as written into the LCP configuration (the type name).
        /// </summary>
        public string LcpButtonTypeString
        {
            get { return LcpButtonType.ToString(); }
        }

        /// <summary>
        /// Special buttons show their function; group buttons the resource they show now;
        /// other buttons their assigned profile, source or tally area.
        /// </summary>
        protected override string GetLabel()
        {
            if (LcpButtonType != LCPSpecialButtonType.NONE && LcpButtonType != LCPSpecialButtonType.NORMAL)
                return LcpButtonTypeString;
            _PButton button = PButton;
            if (button == null)
                return null;
            if (button.AssignedLcpGroup != null)
                return button.AssignedLcpGroup.ButtonAssignment(button.Index);
            if (button.AssignedProfile != null)
                return button.AssignedProfile.DisplayedName;
            if (button.AssignedSource != null)
                return button.AssignedSource.Name;
            if (button.AssignedTallyArea != null)
                return button.AssignedTallyArea.Name;
            return null;
        }

        /// <summary>
        /// Scroll timer step while the mouse rests on the first button of the group.
        /// </summary>
        public void ScrollLcpGroupLeft(object sender, ElapsedEventArgs e)
        {
            LCPProfileObject profile = _panel as LCPProfileObject;
            if (profile == null || PButton == null || PButton.AssignedLcpGroup == null)
                return;
            PButton.AssignedLcpGroup.ScrollResourcesLeft(profile.ButtonScroll);
            RefreshLayoutControl();
        }

        /// <summary>
        /// Scroll timer step while the mouse rests on the last button of the group.
        /// </summary>
        public void ScrollLcpGroupRight(object sender, ElapsedEventArgs e)
        {
            LCPProfileObject profile = _panel as LCPProfileObject;
            if (profile == null || PButton == null || PButton.AssignedLcpGroup == null)
                return;
            PButton.AssignedLcpGroup.ScrollResourcesRight(profile.ButtonScroll);
            RefreshLayoutControl();
        }

        /// <summary>
        /// The timer runs on a pool thread, so the repaint is posted to the control's thread.
        /// </summary>
        private void RefreshLayoutControl()
        {
            CPLayoutControl layoutControl = _panel.panelObjectLayoutControl;
            if (layoutControl == null || !layoutControl.IsHandleCreated)
                return;
            if (layoutControl.InvokeRequired)
                layoutControl.BeginInvoke(new MethodInvoker(layoutControl.Invalidate));
            else
                layoutControl.Invalidate();
        }
    }
}
