/*
 * Declares application-wide enumerations and a handler delegate used by other code in this
 * namespace.
 */
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Members without explicit values count from 0, so NONE is each such enum's default.
    /// </summary>
    public enum CharacterType { 
        NONE,
        ALPHA,
        NUMERIC
    }

    public enum Anchor
    {
        NONE,
        TOP,
        BOTTOM
    }

    public enum DeleteRowResultTypes
    {
        YES,
        YES_ALL,
        NO,
        NO_ALL
    }

    public enum ColumnInsertPosition { 
        NONE,
        LEFT,
        RIGHT
    }

   public enum DataComsStatusType
    {
        /// <summary>
        /// RX starts at 1, making TX 2 and HB 3; no member is 0, so a default-valued variable
        /// matches no name.
        /// </summary>
        RX = 1,
        TX,
        HB
    }

    public delegate void BackupConnectHandler(object sender, BackupConnectEventArgs e);                    // Backup Connect handler delegate



}
