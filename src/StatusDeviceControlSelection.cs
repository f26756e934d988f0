/*
 * Holds a fixed pair of anchor and edit positions set at construction; NoSelection stands for the
 * empty case, with both positions at 65535.
 */
namespace TallyConsoleApplication
{
    public class StatusDeviceControlSelection
    {
        private int _anchor;
        private int _edit;

        public StatusDeviceControlSelection(int anchorPosition, int editPosition)
        {
            _anchor = anchorPosition;
            _edit = editPosition;
        }

        public int AnchorPosition
        {
            get 
            {
                return _anchor;
            }
        }

        public int EditPosition
        {
            get 
            {
                return _edit;
            }
        }

        /// <summary>
        /// Each read builds a new instance, so test for no selection by comparing both positions,
        /// not by reference.
        /// </summary>
        public static StatusDeviceControlSelection NoSelection
        {
            get
            {
                return new StatusDeviceControlSelection(65535, 65535);
            }
        }
    }
}
