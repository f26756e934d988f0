using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Everything except the alwaysFalse field is static, so no instance is needed to call these
    /// methods.
    /// </summary>
    public class Utils
    {
        // Stop drawing
        private const int WM_SETREDRAW = 11;
        /// <summary>
        /// Win32 SendMessage from user32; the bool wParam is marshalled as a 4-byte BOOL, so false
        /// and true arrive as 0 and 1. In this file it is only sent WM_SETREDRAW, by SuspendDrawing
        /// and ResumeDrawing, and its return value is ignored.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, // handle to destination window
                                             int wMsg, // message
                                             bool wParam, // first message parameter
                                             int lParam // second message parameter
                                             );

        public const bool ShowStackTrace = true;


        /// <summary>
        /// Name and number pair; in this file it seeds the two lookup dictionaries, with name
        /// becoming the key and id the value.
        /// </summary>
        public class KeyValuePair
        {
            public string name;
            public int id;

            public KeyValuePair(string s, int n)
            {
                name = s;
                id = n;
            }
        }

        /// <summary>
        /// Null until the first ExtractInterfaceId call, which builds it from InterfaceIdinitTable;
        /// later calls reuse it.
        /// </summary>
        static Dictionary<string, int> InterfaceIdLookup = null;
        /// <summary>
        /// Null until the first ExtractStatusDeviceType call, which builds it from
        /// StatusDeviceTypeInitTable.
        /// </summary>
        static Dictionary<string, int> StatusDeviceTypeLookup = null;
        private static bool DebugLogInit = false;
        /// <summary>
        /// Shared by AppendToDebugFile and _WriteErrorLogFile, so debug and error-log appends from
        /// different threads run one at a time even though they target different files.
        /// </summary>
        public static object debugFileLock = new object();
        /// <summary>
        /// Appears only in the message box shown when a debug append fails with an IOException; the
        /// append itself writes to Config.DebugLogFilePath.
        /// </summary>
        static string DebugLogPath = "TC2Debug.txt";
        public static readonly bool notUsed = true;        // use in calls to WriteDebugOutput to keep calls but remove from run-time debug
        public static readonly bool _false_ = false;        // use in calls to WriteDebugOutput to keep calls but remove from run-time debug
        /// <summary>
        /// Set by _WriteErrorLogFile after each successful append, to that call's flag argument,
        /// and read and cleared by checkErrorLog.
        /// </summary>
        private static bool ErrorLogWritten = false;
        private volatile bool alwaysFalse = false;
        /// <summary>
        /// The value is 128 + 512 + 1024 = 1664. Of the bits tested in this file, only bit 9
        /// (WriteErrorLog8) and bit 10 (WriteErrorLog9) are set, so WriteErrorLog1 to
        /// WriteErrorLog5 and WriteBytes1 return early unless the field is changed at run time.
        /// </summary>
        public static int ErrorLogVerbosity = (
                                                      (1 << 7)
                                                      | (1 << 9)
                                                      | (1 << 10)
                                                    ); // The use of bits in the error log verbosity field are unstructured, 
                                                       // and replaces individually exanded error logging do'ers for debug.

        private static KeyValuePair[] InterfaceIdinitTable = new KeyValuePair[]
        {
            new KeyValuePair("0",0),
            new KeyValuePair("1",1),
            new KeyValuePair("2",2),
            new KeyValuePair("3",3),
            new KeyValuePair("4",4),
            new KeyValuePair("5",5),
            new KeyValuePair("6",6),
            new KeyValuePair("7",7),
            new KeyValuePair("8",8),
            new KeyValuePair("9",9),
            new KeyValuePair("A",10),
            new KeyValuePair("a",10),
            new KeyValuePair("B",11),
            new KeyValuePair("b",11),
            new KeyValuePair("C",12),
            new KeyValuePair("c",12),
            new KeyValuePair("D",13),
            new KeyValuePair("d",13),
            new KeyValuePair("E",14),
            new KeyValuePair("e",14),
            new KeyValuePair("F",15),
            new KeyValuePair("f",15),
            new KeyValuePair("G",16),
            new KeyValuePair("g",36),
            new KeyValuePair("H",17),
            new KeyValuePair("h",37),
            new KeyValuePair("I",18),
            new KeyValuePair("i",38),
            new KeyValuePair("J",19),
            new KeyValuePair("j",39),
            new KeyValuePair("K",20),
            new KeyValuePair("k",40),
            new KeyValuePair("L",21),
            new KeyValuePair("l",41),
            new KeyValuePair("M",22),
            new KeyValuePair("m",42),
            new KeyValuePair("N",23),
            new KeyValuePair("n",43),
            new KeyValuePair("O",24),
            new KeyValuePair("o",44),
            new KeyValuePair("P",25),
            new KeyValuePair("p",45),
            new KeyValuePair("Q",26),
            new KeyValuePair("q",46),
            new KeyValuePair("R",27),
            new KeyValuePair("r",47),
            new KeyValuePair("S",28),
            new KeyValuePair("s",48),
            new KeyValuePair("T",29),
            new KeyValuePair("t",49),
            new KeyValuePair("U",30),
            new KeyValuePair("u",50),
            new KeyValuePair("V",31),
            new KeyValuePair("v",51),
            new KeyValuePair("W",32),
            new KeyValuePair("w",52),
            new KeyValuePair("X",33),
            new KeyValuePair("x",53),
            new KeyValuePair("Y",34),
            new KeyValuePair("y",54),
            new KeyValuePair("Z",35),
            new KeyValuePair("z",55),
        };

        /// <summary>
        /// Only digits and upper-case letters appear here, giving 0 to 9 and 10 to 35.
        /// ExtractStatusDeviceType therefore returns -1 for a lower-case type character.
        /// </summary>
        private static KeyValuePair[] StatusDeviceTypeInitTable = new KeyValuePair[]
        {
            new KeyValuePair("0",0),
            new KeyValuePair("1",1),
            new KeyValuePair("2",2),
            new KeyValuePair("3",3),
            new KeyValuePair("4",4),
            new KeyValuePair("5",5),
            new KeyValuePair("6",6),
            new KeyValuePair("7",7),
            new KeyValuePair("8",8),
            new KeyValuePair("9",9),
            new KeyValuePair("A",10),
            new KeyValuePair("B",11),
            new KeyValuePair("C",12),
            new KeyValuePair("D",13),
            new KeyValuePair("E",14),
            new KeyValuePair("F",15),
            new KeyValuePair("G",16),
            new KeyValuePair("H",17),
            new KeyValuePair("I",18),
            new KeyValuePair("J",19),
            new KeyValuePair("K",20),
            new KeyValuePair("L",21),
            new KeyValuePair("M",22),
            new KeyValuePair("N",23),
            new KeyValuePair("O",24),
            new KeyValuePair("P",25),
            new KeyValuePair("Q",26),
            new KeyValuePair("R",27),
            new KeyValuePair("S",28),
            new KeyValuePair("T",29),
            new KeyValuePair("U",30),
            new KeyValuePair("V",31),
            new KeyValuePair("W",32),
            new KeyValuePair("X",33),
            new KeyValuePair("Y",34),
            new KeyValuePair("Z",35),
        };

        /// <summary>
        /// Bit flags meant to be combined with |. ALL is a bit of its own rather than FILE |
        /// MESSAGE. LogMode treats a mode exactly equal to ALL as matching every flag, so
        /// _WriteErrorLog with ALL writes the file entry, shows a box and appends a stack trace.
        /// </summary>
        public enum ErrorLogMode
        {
            NONE = 0,
            FILE = (1 << 0),//mode == 1 Append to error log file
            MESSAGE = (1 << 1),//mode == 2 Pop up window with message
            ALL = (1 << 2),//mode == 4 FILE AND MESSAGE
            STACKTRACE = (1 << 3),// Write Exception Stack Trace to Error Log
            FSTACK = (1 << 4),// Write FRAME Stack Trace to Error Log
            BREAKPOINT = (1 << 5),
        };

        /// <summary>
        /// True only for a non-empty string of ASCII digits 0 to 9. Signs, spaces, decimal points
        /// and non-ASCII digits make it false. '007' passes, and so does a digit string too long to
        /// fit in an int.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return false;
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] < '0' || s[i] > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps only the device part of ReadSwitcherRouterName's result. deviceName is left
        /// unchanged when name is null or the parse fails.
        /// </summary>
        public static bool ReadSwitcherRouterDeviceName(string name, ref string deviceName)
        {
            string device = "";
            string level = "";
            string io = "";

            if (name == null)
            {
                return false;
            }
            if (ReadSwitcherRouterName(name, ref device, ref level, ref io) == true)
            {
                deviceName = device;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the io part, optionally followed by the level in brackets. 'Rtr[2]::5' gives
        /// '5[2]' with includeLevel and '5' without it, while 'Rtr' gives an empty io either way.
        /// ioName is unchanged on a false return.
        /// </summary>
        public static bool ReadSwitcherRouterIOName(string name, ref string ioName, bool includeLevel)
        {
            string device = "";
            string level = "";
            string io = "";

            if (name == null)
            {
                return false;
            }
            if (ReadSwitcherRouterName(name, ref device, ref level, ref io) == true)
            {
                if (includeLevel && level != null && level != "")
                {
                    ioName = io + "[" + level + "]";
                }
                else
                {
                    ioName = io;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses "device[level]::io" or "device::io[level]" names. In the drag-drop form the level
        /// ends the string, so "Rtr::5[2]" gives device "Rtr", io "5", level "2", and "Rtr[2]::5"
        /// gives the same parts. Without "::", "Rtr[2]" gives
        /// device "Rtr", level "2" and an empty io. A name without '[' gives level "", and the io
        /// comes from after "::" if present. The ref outputs are only assigned on a true return.
        /// </summary>
        public static bool ReadSwitcherRouterName(string name, ref string deviceName, ref string level, ref string IOString)
        {
            int levelIndex = -1;
            if (name != null)
            {
                if (name.Length > 2)
                {
                    // levelIndex must be above 0 and the last character must be ']'. A '[' at
                    // index 0 falls through to the no-level branch below, and a '[' with no
                    // closing ']' at the end is tried as the normal "device[level]::io" form.
                    if ((levelIndex = name.IndexOf('[')) > 0 && name.Substring(name.Length - 1, 1) == "]")
                    {
                        int IOindex = name.IndexOf("::");
                        // An IOindex of 0, meaning the name starts with '::', matches neither
                        // branch here. Because levelIndex is positive it also skips the no-level
                        // block and returns false.
                        if (IOindex > 0)
                        {
                            // The io runs from after '::' up to the '[', and the level from after
                            // '[' to just before the final ']'. For 'Rtr::5[2]', IOindex is 3 and
                            // levelIndex 6, so the io is name.Substring(5, 1) and the level
                            // name.Substring(7, 1).
                            IOString = name.Substring(IOindex + 2, levelIndex - (IOindex + 2));
                            level = name.Substring(levelIndex + 1, name.Length - 1 - (levelIndex + 1));
                            deviceName = name.Substring(0, IOindex);
                            return true;
                        }
                        else if (IOindex < 0)
                        {
                            IOString = "";
                            level = name.Substring(levelIndex + 1, name.Length - 1 - (levelIndex + 1));
                            deviceName = name.Substring(0, levelIndex);
                            return true;
                        }
                    }
                    else if (levelIndex > 0)
                    {
                        // Normal form: the level ends at the first ']::' after '['. For
                        // 'Rtr[2]::5', levelIndex is 3 and closeIndex 5, giving level Substring(4,
                        // 1) = '2' and io Substring(8) = '5'.
                        int closeIndex = name.IndexOf("]::", levelIndex);
                        if (closeIndex > levelIndex)
                        {
                            IOString = name.Substring(closeIndex + 3);
                            level = name.Substring(levelIndex + 1, closeIndex - levelIndex - 1);
                            deviceName = name.Substring(0, levelIndex);
                            return true;
                        }
                    }
                }
                // Reached for names of 2 or fewer characters too, since levelIndex stays -1 for
                // them. "ab" returns device "ab". When '[' is found but ']' does not end the
                // string and the normal form does not match, levelIndex is positive, so the
                // method returns false.
                if (levelIndex < 0)
                {
                    int IOindex = name.IndexOf("::");//we didn't find a level
                    // Only the first '::' splits the name, so 'A::B::C' gives device 'A' and io
                    // 'B::C'.
                    if (IOindex > 0)
                    {
                        IOString = name.Substring(IOindex + 2);
                        deviceName = name.Substring(0, IOindex);
                        level = "";
                        return true;
                    }
                    else if (IOindex < 0)
                    {
                        IOString = "";
                        deviceName = name;
                        level = "";
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Parses names laid out as columnID, a number, '-', a number, ':', then the io text, as
        /// MakeDynamicColumnName builds them. With columnID 'Col', 'Col3-7:In1' gives deviceNum 3,
        /// devBaseIndex 7 and IOString 'In1'. Only the length of columnID is used, not its text,
        /// and the splits happen at the first '-' and the first ':'.
        /// </summary>
        public static bool ReadDynamicColumnName(string name, string columnID, ref int deviceNum, ref int devBaseIndex, ref string IOString)
        {
            if (name != null)
            {
                int IOindex = name.IndexOf(":");
                // If there is no ':' after the first character, nothing is assigned and false is
                // returned. When a ':' is present, a missing '-' or non-digit number text makes
                // Substring or Convert.ToInt32 throw instead of returning false.
                if (IOindex > 0)
                {
                    int deviceIndex = name.IndexOf("-");
                    deviceNum = Convert.ToInt32(name.Substring(columnID.Length, deviceIndex - columnID.Length));
                    devBaseIndex = Convert.ToInt32(name.Substring(deviceIndex + 1, IOindex - deviceIndex - 1));
                    IOString = name.Substring(IOindex + 1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns everything after the first ':', so 'Col3-7:In:1' gives 'In:1'. A ':' at index 0,
        /// or no ':' at all, returns false.
        /// </summary>
        public static bool ReadDynamicColumnName(string name, ref string IOString)
        {
            if (name != null)
            {
                int IOindex = name.IndexOf(":");
                if (IOindex > 0)
                {
                    IOString = name.Substring(IOindex + 1);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the number between '-' and ':' rather than the number right after columnID, so
        /// 'Col3-7:In1' gives 7.
        /// </summary>
        public static bool ReadDynamicColumnBaseIndex(string name, string columnID, ref int baseIndex)
        {
            int deviceNum = 0;
            int devBaseIndex = 0;
            string IOString = "";

            if (name != null)
            {
                if (ReadDynamicColumnName(name, columnID, ref deviceNum, ref devBaseIndex, ref IOString) == true)
                {
                    baseIndex = devBaseIndex;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the names ReadSwitcherRouterName parses. For 'Rtr', '2', '5' the normal form is
        /// 'Rtr[2]::5' and the drag-drop form 'Rtr::5[2]'. An empty level drops the brackets and an
        /// empty io drops the '::', so 'Rtr', '', '' gives 'Rtr'.
        /// </summary>
        public static string MakeSwitcherRouterName(string deviceName, string level, string IOString, bool dragDropFormat)
        {
            string outString = deviceName;
            string levelString = "";

            if (string.IsNullOrEmpty(level) == false)
            {
                levelString = "[" + level + "]";
            }
            if (dragDropFormat == false)
            {
                outString = outString + levelString;
                if (string.IsNullOrEmpty(IOString) == false)
                {
                    outString = outString + "::" + IOString;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(IOString) == false)
                {
                    outString = outString + "::" + IOString;
                }
                outString = outString + levelString;
            }
            return outString;
        }

        /// <summary>
        /// For 'Col', 3, 7, 'In1' this yields 'Col3-7:In1', the layout the ReadDynamicColumnName
        /// overloads parse.
        /// </summary>
        public static string MakeDynamicColumnName(string columnID, int baseIndex, int childIndex, string IOString)
        {
            return columnID + baseIndex.ToString() + "-" + childIndex.ToString() + ":" + IOString;
        }

        /// <summary>
        /// Only the port name and physical number appear in the result: 'Port', 4, 0 gives
        /// 'Port::4'.
        /// </summary>
        public static string MakeGPIInputFormat(string devicePortName, int physicalNum, int logicalNum)//logical num is always 0 for 3rd party addon
        {
            return devicePortName + "::" + physicalNum.ToString();
        }
        /// <summary>
        /// Produces the next name in a sequence. A numeric suffix with leading zeros keeps its
        /// width ('Cam007' gives 'Cam008', 'Cam099' gives 'Cam100'), while one without them grows
        /// freely ('Cam9' gives 'Cam10'). With no suffix, a final letter A to Y or a to y is
        /// advanced ('Cam' gives 'Can'), and any other final character gets '1' appended ('Camz'
        /// gives 'Camz1'). An all-digit name keeps its width too, so '0099' gives '0100'. Null or
        /// empty input gives ''.
        /// </summary>
        public static string TextSequenceIncrement(string originalString)
        {
            if (String.IsNullOrEmpty(originalString))
            {
                return "";
            }
            string s1 = null; // leading
            string s2 = null; // trailing numeric

            // After the scan this holds the number of zeros at the start of the numeric suffix,
            // because each nonzero digit met while moving left resets it; for 'Cam0090' it ends at
            // 2. It only decides whether the width is kept, not the width itself.
            int lz = 0;

            int i;

            for (i = originalString.Length - 1; i >= 0; i--)
            {
                if ((originalString[i] >= '0') && (originalString[i] <= '9'))
                {
                    if (originalString[i] == '0')
                    {
                        lz++;
                    }
                    else
                    {
                        lz = 0;
                    }
                }
                else
                {
                    // Splits at the rightmost non-digit: s1 keeps that character and everything
                    // before it, and s2 gets the digits after it, possibly none. If every
                    // character is a digit the loop never breaks and both stay null.
                    s1 = originalString.Substring(0, i + 1);
                    s2 = originalString.Substring(i + 1);
                    break;
                }
            }

            if (String.IsNullOrEmpty(s2))
            {
                if (String.IsNullOrEmpty(s1))
                {
                    if (String.IsNullOrEmpty(originalString))
                    {
                        return s1 + "1";
                    }
                    else
                    {
                        // All-digit input: s1 is null, which String.Format writes as empty, so
                        // only the incremented number is returned.
                        s2 = originalString;
                        int newNumber = Convert.ToInt32(s2);
                        string leadingZeroCount = lz > 0 ? s2.Length.ToString() : "";
                        return String.Format("{0}{1:D" + leadingZeroCount + "}", s1, newNumber + 1);
                    }
                }
                else
                {
                    char lastCharacter = s1[s1.Length - 1];
                    string start = s1.Substring(0, s1.Length - 1);
                    // The upper bounds are exclusive, so 'Z' and 'z' do not wrap; they fall
                    // through to the branch that appends '1'.
                    if (((lastCharacter >= 'A') && (lastCharacter < 'Z')) ||
                        ((lastCharacter >= 'a') && (lastCharacter < 'z')))
                    {
                        return start + ((char)(lastCharacter + 1));
                    }
                    else
                    {
                        return s1 + "1";
                    }
                }
            }
            else
            {
                // Convert.ToInt32 throws OverflowException for a suffix above int.MaxValue, such
                // as a ten-digit run starting with 3.
                int newNumber = Convert.ToInt32(s2);
                // The format becomes 'D' plus the suffix length when there are leading zeros, for
                // example '{1:D3}' for '007'. Otherwise it is a plain '{1:D}', which adds no
                // padding.
                string leadingZeroCount = lz > 0 ? s2.Length.ToString() : "";
                return String.Format("{0}{1:D" + leadingZeroCount + "}", s1, newNumber + 1);
            }
        }

        /// <summary>
        /// Strips only '0' characters at the start: '0070' gives '70', and '000' gives '' rather
        /// than '0'. Null also gives ''.
        /// </summary>
        static public string RemoveLeadingZeros(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return "";
            }
            int i = 0;
            while (i < s.Length && s[i] == '0')
            {
                i++;
            }

            if (i < s.Length)
            {
                return s.Substring(i);
            }
            return "";
        }

        /// <summary>
        /// Returns the pixel width of the rendered text, tighter than Graphics.MeasureString, by
        /// drawing the text followed by '|' into a 32 by 1 bitmap. The text is placed at x = 32
        /// minus its measured width so its end lands near the right edge, and at y = -Height/2 so
        /// the single sampled row crosses the middle of the glyphs. The scan then trims the padding
        /// that MeasureString includes.
        /// </summary>
        public static  int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            System.Drawing.Bitmap workingBitmap = new System.Drawing.Bitmap(32, 1, graphics);
            SizeF fsize = graphics.MeasureString(text, font);
            Graphics memoryGraphics = System.Drawing.Graphics.FromImage(workingBitmap);

            // The starting value is the MeasureString width truncated to int; the loop below only
            // subtracts from it.
            int unitWidth = (int)fsize.Width;

            if (memoryGraphics != null)
            {
                memoryGraphics.Clear(System.Drawing.Color.White);  

                memoryGraphics.DrawString(text + "|", font, System.Drawing.Brushes.Black, 32 - unitWidth, -font.Height / 2);
                //
                // measures width of used string
                // iterate from right to left
                for (int i = workingBitmap.Width - 1; i >= 0; i--)
                {
                    // One is subtracted for each white column from the right, up to and including
                    // the first non-white one. A measured width of 50 with the first dark pixel at
                    // column 29 gives three passes (31, 30, 29) and returns 47. If the whole row
                    // stays white, the result is 32 below the measured width.
                    unitWidth--;
                    System.Drawing.Color pixelColor = workingBitmap.GetPixel(i, 0);

                    if (pixelColor.R != 255)
                    {
                        break;
                    }
                }
            }
            return unitWidth;
        }

        /// <summary>
        /// Splits on the last backslash only: 'C:\data\clip.mov' gives 'clip.mov', while a
        /// forward-slash path or a bare name comes back whole. A null argument throws.
        /// </summary>
        public static string GetFileName(string fullPathToFile)
        {
            string fileName;
            int index = fullPathToFile.LastIndexOf('\\');
            if (index >= 0)
            {
                fileName = fullPathToFile.Substring(index + 1);
            }
            else
            {
                fileName = fullPathToFile;
            }
            return fileName;
        }

        /// <summary>
        /// Drops the final character before searching, so it expects a folder path ending in a
        /// separator: 'C:\data\proj\' gives 'proj'. The last character is removed whatever it is,
        /// and a path with no other backslash gives ''.
        /// </summary>
        public static string GetTargetFolderName(string fullPathToFile)
        {
            if (fullPathToFile.Length == 0)
            {
                return "";
            }
            string tempstring = fullPathToFile.Remove(fullPathToFile.Length - 1);
            int index = tempstring.LastIndexOf('\\');
            if (index >= 0)
            {
                return tempstring.Substring(index + 1);
            }
            return "";
        }

        // Splits on the delimiter and decodes "\xx" hex escapes in each token
        public static string[] SplitStringByDelimiter(string s, char delim)
        {
            // Splitting happens before decoding, so an escaped delimiter such as '\2C' for ','
            // stays inside its token and becomes the character only afterwards.
            string[] tokens = s.Split(delim);
            for (int t = 0; t < tokens.Length; t++)
            {
                string token = tokens[t];
                string escape = "";
                string output = "";
                // State 0 copies plain characters, state 1 has seen a backslash, and state 2 has
                // seen a backslash plus one hex digit. escape holds the raw text of a pending
                // sequence so it can be written back unchanged if the sequence does not complete.
                int state = 0;
                for (int i = 0; i < token.Length; i++)
                {
                    switch (state)
                    {
                        case 0:
                            if (token[i] == '\\')
                            {
                                escape += token[i].ToString();
                                state = 1;
                            }
                            else
                            {
                                output += token[i].ToString();
                            }
                            break;
                        case 1:
                            // Example: in 'a\41b', the backslash, '4' and '1' build '\41'. Its two
                            // hex digits parse to 0x41, which adds 'A', giving 'aAb'.
                            if (Uri.IsHexDigit(token[i]))
                            {
                                escape += token[i].ToString();
                                state = 2;
                            }
                            else
                            {
                                // Stepping i back re-reads the non-hex character in state 0 after
                                // the pending backslash is written out literally. So '\q' stays
                                // '\q', and two backslashes followed by '41' give one backslash
                                // then 'A'.
                                i--;
                                output += escape;
                                escape = "";
                                state = 0;
                            }
                            break;
                        case 2:
                            if (Uri.IsHexDigit(token[i]))
                            {
                                escape += token[i].ToString();
                                // Exactly two hex digits are read, so the value is 0 to 255 and
                                // becomes a single char with that code; '\4142' gives 'A' followed
                                // by '42'.
                                int value = int.Parse(escape.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                                output += ((char)value).ToString();
                                escape = "";
                                state = 0;
                            }
                            else
                            {
                                i--;
                                output += escape;
                                escape = "";
                                state = 0;
                            }
                            break;
                    }
                }
                // A sequence cut off by the end of the token, such as a trailing '\4', is appended
                // exactly as typed.
                if (state != 0)
                {
                    output += escape;
                }
                tokens[t] = output;
            }
            return tokens;
        }

        /// <summary>
        /// Stops the control from repainting until ResumeDrawing is called on the same control.
        /// Calls must be paired, because nothing here turns redraw back on.
        /// </summary>
        public static void SuspendDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Paint messages were dropped while redraw was off, so a full Refresh is needed to
            // show changes made in between.
            parent.Refresh();
        }

        /// <summary>
        /// Returns the matching element itself, compared with ordinal ==, or null when there is no
        /// match. A null array throws, and a null value matches a null element.
        /// </summary>
        public static string FindString(string[] str, string value)
        {
            foreach (string s in str)
            {
                if (s == value)
                {
                    return s;
                }
            }
            return null;
        }

        // Returns the first string found in only one of the two lists
        public static string FindString(List<string> str1, List<string> str2)
        {
            // str1 is searched first, so {'a','b'} and {'b','c'} give 'a', and 'c' is returned
            // only when str1 has no extras. Duplicates do not count: {'a','a'} and {'a'} give
            // null.
            foreach (string s in str1)
            {
                // Each examined element is timestamped into the debug file through
                // WriteDebugOutput(string, bool), which has no LiveEditLogEnable or verbosity
                // check. Only Config.EnableFileWrites in AppendToDebugFile stops it.
                WriteDebugOutput("FindString:" + s, true);
                if (!str2.Contains(s))
                {
                    return s;
                }
            }
            foreach (string s in str2)
            {
                WriteDebugOutput("FindString:" + s, true);
                if (!str1.Contains(s))
                {
                    return s;
                }
            }
            return null;
        }

        public static bool StringIsPopulated(string str)
        {
            return !String.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison. A null str1 throws NullReferenceException because
        /// Equals is called on it, while a null str2 gives false.
        /// </summary>
        public static bool StringIsEqual(string str1, string str2)
        {
            return str1.Equals(str2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool StringNotEqual(string str1, string str2)
        {
            return !str1.Equals(str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both paths are resolved with Path.GetFullPath, relative ones against the current
        /// directory, then compared ignoring case and a trailing backslash, so 'C:\Data\' and
        /// 'c:\data' are equal. An empty or null path, or one that GetFullPath rejects, gives
        /// false.
        /// </summary>
        public static bool PathsAreEqual(string path1, string path2)
        {
            if (!StringIsPopulated(path1) || !StringIsPopulated(path2))
            {
                return false;
            }
            if (!StringIsPopulated(path2) || !StringIsPopulated(path1))
            {
                return false;
            }
            try
            {
                return String.Compare(Path.GetFullPath(path1).TrimEnd('\\'), Path.GetFullPath(path2).TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cuts at the last platform separator: on Windows 'C:\a\b.txt' gives 'C:\a'. A path
        /// without a separator gives ''.
        /// </summary>
        public static string GetDirectoryWithoutTrailingBackslash(string fullPathToFile)
        {
            string directory;
            int index = fullPathToFile.LastIndexOf(Path.DirectorySeparatorChar);
            if (index >= 0)
            {
                directory = fullPathToFile.Substring(0, index);
            }
            else
            {
                directory = "";
            }
            return directory;
        }

        /// <summary>
        /// With isfile true, the result keeps everything up to and including the last separator.
        /// With isfile false, path is treated as a folder and made to end in exactly one separator,
        /// so 'C:\a\\' becomes 'C:\a\'.
        /// </summary>
        public static string GetDirectoryWithTrailingBackslash(string path, bool isfile = true)
        {
            string directory;
            if (isfile)
            {
                // For Mono: the program's own folders end in '\\' after a '/' path; on Windows the
                // separator is the backslash.
                int index = path.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar });
                if (index >= 0)
                {
                    directory = path.Substring(0, index + 1);
                }
                else
                {
                    directory = "";
                }
            }
            else
            {
                directory = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar.ToString();
            }
            return directory;
        }

        /// <summary>
        /// Keeps only the file-name part of filename, so 'C:\out\' with 'sub\clip.mov' gives
        /// 'C:\out\clip.mov'. Any exception from the path calls, such as one for invalid
        /// characters, gives ''.
        /// </summary>
        public static string ConcatenatePathAndFile(string path, string filename)
        {
            try
            {
                return Path.GetFullPath(path).TrimEnd('\\') + "\\" + Path.GetFileName(filename);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Resolves basePath, then appends subPath with backslashes trimmed from both ends and,
        /// unless isFile is true, a trailing backslash. 'C:\base' with '\sub\' gives
        /// 'C:\base\sub\'. Exceptions, including those from null arguments, give ''.
        /// </summary>
        public static string ExtendPath(string basePath, string subPath, bool isFile = false)
        {
            try
            {
                return Path.GetFullPath(basePath).TrimEnd('\\') + "\\" + subPath.TrimStart('\\').TrimEnd('\\') + (isFile ? "" : "\\");
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds an absolute '/'-separated folder path without resolving it: 'opt/' with '/app'
        /// gives '/opt/app/'. Only leading and trailing slashes are trimmed, and the exception from
        /// a null argument is caught, giving ''.
        /// </summary>
        public static string ExtendLinuxPath(string basePath, string subPath)
        {
            try
            {
                return "/" + basePath.TrimStart('/').TrimEnd('/') + "/" + subPath.TrimStart('/').TrimEnd('/') + "/";
            }
            catch (Exception)
            {
                return "";
            }
        }

        // Returns the common leading part of two strings, or null if there is none or one string is a prefix of the other
        public static string getCommonName(string s1, string s2)
        {
            // Example: 'Cam1' and 'Cam2' share 'Cam'. 'Cam' and 'Cam1' match up to the shorter
            // length and give null, as do equal strings. Null arguments throw.
            int length = Math.Min(s1.Length, s2.Length);
            int i = 0;
            for (; i < length; i++)
            {
                if (s1[i] != s2[i])
                {
                    break;
                }
            }
            if (i == 0)
            {
                return null;
            }
            if (i == length)
            {
                return null;
            }
            return s1.Substring(0, i);
        }

        /// <summary>
        /// n outside 0 to 3 gives ''. Otherwise the text is split on '.' without further checks, so
        /// n 3 returns the part after the third dot, and text with fewer than n + 1 parts throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string getIPOctet(string IPaddress, int n)
        {
            if (n < 0 || n >= 4)
            {
                return "";
            }
            return IPaddress.Split('.')[n];
        }

        public static string GetQuotedName(string s)
        {
            return s;
        }

        /// <summary>
        /// When lineNumber is omitted the compiler fills in the caller's line. D5 zero-pads it, so
        /// 42 becomes '00042' and log columns line up.
        /// </summary>
        public static string __LINE__([CallerLineNumber] int lineNumber = 0)
        {
            return lineNumber.ToString("D5");
        }

        /// <summary>
        /// The full path is padded to 16 characters before the file name is taken, so with a short
        /// path the padding spaces stay at the end of the returned name.
        /// </summary>
        public static string __FILE__([CallerFilePath] string fileName = "")
        {
            return Path.GetFileName(fileName.PadRight(16));
        }

        /// <summary>
        /// Pads the caller's member name to 32 characters so log entries keep a fixed column;
        /// longer names are not truncated.
        /// </summary>
        public static string __FUNCTION__([CallerMemberName] string memberName = "")
        {
            return memberName.PadRight(32);
        }

        public static void Breakpoint()
        {
        }

        public static void Breakpoint(Exception e)
        {
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        public static void WriteDebugOutput01(string msg) // deprecated -- don't call, just remove calls
        {
        }

        public static void WriteDebugOutput02(string msg)
        {
        }

        public static void WriteDebugOutput03(string msg)
        {
        }

        /// <summary>
        /// Writes only when live-edit logging is on and bit 32 of LiveEditLogVerbosityBitMap64_1 is
        /// set. The entry starts with a newline, the 12-hour time and the two-digit managed thread
        /// id, as in '3:05:09 PM [07] msg', and false tells AppendToDebugFile to add no further
        /// newline.
        /// </summary>
        public static void WriteDebugOutput04(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 32)) == 0) { return; }
            AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg, false);
        }

        /// <summary>
        /// Same layout as WriteDebugOutput04, selected by bit 8 of LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput06(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 8)) == 0 ){ return; }
            AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg, false);
        }

        public static void WriteDebugOutput07(string msg, bool newline = true)
        {
        }

        public static void WriteDebugOutput08(string msg, bool newline = true)
        {
        }

        public static void WriteDebugOutput09(string msg, bool newline = true)
        {
        }

        public static void WriteDebugOutput10(string msg, bool newline = true)
        {
        }

        public static void WriteDebugOutput11(string msg, bool newline = true)
        {
        }

        /// <summary>
        /// A VerbosityBitmap of 0 skips the bit test, while a nonzero one passes when any of its
        /// bits is set in LiveEditLogVerbosityBitMap64_1. No timestamp is added, and the message
        /// gets a trailing space. While notUsed is true the method returns before any of these
        /// checks.
        /// </summary>
        public static void WriteDebugOutput12(string msg, UInt64 VerbosityBitmap = 0, bool newline = true, bool enable = true)
        {
            if (notUsed) { return; }
            if (enable == false) { return; }
            if (Config.LiveEditLogEnable == false) { return; }
            if ((VerbosityBitmap != 0) && ((Config.LiveEditLogVerbosityBitMap64_1 & VerbosityBitmap)== 0)) { return; }
            AppendToDebugFile((newline ? Environment.NewLine : "") + msg + " ", false);
        }
        /// <summary>
        /// After its own checks, it writes the message with the function and line through the
        /// overload above, then the current stack trace; both writes are subject to that overload's
        /// gates.
        /// </summary>
        public static void WriteDebugOutput12(string msg, string fuction, string line, UInt64 VerbosityBitmap = 0, bool stackTrace = false, bool newline = true, bool enable = true)
        {
            if (enable == false) { return; }
            if (Config.LiveEditLogEnable == false) { return; }
            if ((VerbosityBitmap != 0) && ((Config.LiveEditLogVerbosityBitMap64_1 & VerbosityBitmap) == 0)) { return; }
            WriteDebugOutput12(msg + " " + fuction + " " + line, VerbosityBitmap , newline, enable);
            WriteDebugOutput12(new StackTrace().ToString(), VerbosityBitmap, true, true);
        }

        public static void WriteDebugOutput14(string msg) // removed
        {
        }
        /// <summary>
        /// Timestamped like WriteDebugOutput04, selected by bit 9 of
        /// LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput15(string msg, int unused)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 9)) == 0) { return; }
            AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg,false);
        }
        /// <summary>
        /// With newline false the text is appended with no separator or timestamp, so it continues
        /// the previous entry; a caller can open an entry with newline true and add to it with
        /// false. Selected by bit 10 of LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput16(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 10)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Same as WriteDebugOutput16, selected by bit 11.
        /// </summary>
        public static void WriteDebugOutput17(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 11)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Has no LiveEditLogEnable or bitmap check; it writes whenever Config.EnableFileWrites
        /// allows file writes.
        /// </summary>
        public static void WriteDebugOutput18(string msg, bool newline = false)
        {
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Same as WriteDebugOutput16, selected by bit 12.
        /// </summary>
        public static void WriteDebugOutput19(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 12)) == 0 ) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Same as WriteDebugOutput16, selected by bit 13.
        /// </summary>
        public static void WriteDebugOutput20(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 13)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Same as WriteDebugOutput16, selected by bit 14.
        /// </summary>
        public static void WriteDebugOutput21(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 14)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Returns at once while notUsed is true, as do WriteDebugOutput23 to WriteDebugOutput32
        /// below.
        /// </summary>
        public static void WriteDebugOutput22(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput23(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput24(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput25(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput26(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput27(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput28(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput29(string msg, bool newline = false)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput30(string msg, bool newline = true)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput31(string msg, bool newline = true)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        public static void WriteDebugOutput32(string msg, bool newline = true)
        {
            if (notUsed) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Selected by bit 16 of LiveEditLogVerbosityBitMap64_1. A new entry carries the function
        /// and line strings between the thread id and the message, while a continuation (newline
        /// false) carries only the message.
        /// </summary>
        public static void WriteDebugOutput33(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 16)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + " " + line + " " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Same as WriteDebugOutput33, selected by bit 17.
        /// </summary>
        public static void WriteDebugOutput34(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 17)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + " " + line + " " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Needs bit 18 here and then bit 19 inside WriteDebugOutput36, so both must be set; both
        /// methods also stop while notUsed is true.
        /// </summary>
        public static void WriteDebugOutput35(string msg, string function, string line, bool newline = true)
        {
            if (notUsed) { return; }
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 18)) == 0) { return; }
            WriteDebugOutput36(msg, function, line, newline);
        }
        public static void WriteDebugOutput36(string msg, string function, string line, bool newline = true)
        {
            if (notUsed) { return; }
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 19)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + " " + line + " " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Caller-info overload: the compiler supplies the calling member and line, which
        /// __FUNCTION__ and __LINE__ pad before the main overload runs with enable false.
        /// </summary>
        public static void WriteDebugOutput37(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteDebugOutput37(msg, __FUNCTION__(function), __LINE__(line)); }
        /// <summary>
        /// enable true bypasses the bit 20 test but not LiveEditLogEnable or the notUsed check,
        /// which runs first. WriteDebugOutput45 to WriteDebugOutput49 route here, each passing its
        /// own bit or true as enable.
        /// </summary>
        public static void WriteDebugOutput37(string msg, string function, string line, bool enable = false, bool newline = true)
        {
            if (notUsed) { return; }
            if (!Config.LiveEditLogEnable) { return; }
            if ((enable == false) && ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 20)) == 0)) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + " " + line + " " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Selected by bit 21. Unlike WriteDebugOutput33, the function and line arguments are not
        /// written.
        /// </summary>
        public static void WriteDebugOutput38(string msg, string function, string line, bool newline = true)
        {
            if (notUsed) { return; }
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 21)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Selected by bit 22. The message is written with a timestamp through
        /// WriteDebugOutput(string, bool), and function, line and newline do not appear in the
        /// output.
        /// </summary>
        public static void WriteDebugOutput39(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 22)) == 0) { return; }
            WriteDebugOutput(msg, true);
        }
        /// <summary>
        /// Same as WriteDebugOutput39, selected by bit 23.
        /// </summary>
        public static void WriteDebugOutput40(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 23)) == 0) { return; }
            WriteDebugOutput(msg, true);
        }
        /// <summary>
        /// Selected by bit 24. AppendToDebugFile is called with its default of no extra newline.
        /// </summary>
        public static void WriteDebugOutput41(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 24)) == 0) { return; }
            AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
        }
        public static void WriteDebugOutput42(string msg)
        {
            if (notUsed) { return; }
            System.Diagnostics.Trace.WriteLine(msg);
            if (False())
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
        }
        /// <summary>
        /// Writes whenever enable is true, regardless of LiveEditLogEnable; with enable false it
        /// stops while notUsed is true. WriteDebugOutput44 and the one-argument WriteDebugOutput45
        /// pass true after their own checks.
        /// </summary>
        public static void WriteDebugOutput43(string msg, bool enable = false)
        {
            if (notUsed && !enable) { return; }
            AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
        }
        /// <summary>
        /// Selected by bit 25 of LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput44(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 25)) == 0) { return; }
            WriteDebugOutput43(msg, true);
        }
        /// <summary>
        /// Passes the state of bit 26 as enable, so the entry is written when bit 26 or bit 20 is
        /// set, subject to WriteDebugOutput37's other gates.
        /// </summary>
        public static void WriteDebugOutput45(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput37(msg, function, line, ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 26)) != 0), true);
        }
        /// <summary>
        /// Selected by bit 27, then writes unconditionally with a timestamp through
        /// WriteDebugOutput43.
        /// </summary>
        public static void WriteDebugOutput45(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 27)) == 0) { return; }
            WriteDebugOutput43(msg,true);
        }
        /// <summary>
        /// Same pattern as WriteDebugOutput45 above, keyed on bit 28.
        /// </summary>
        public static void WriteDebugOutput46(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput37(msg, function, line, ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 28)) != 0), true);
        }
        /// <summary>
        /// Caller-info overload, as with WriteDebugOutput37; the main overload keys on bit 29.
        /// </summary>
        public static void WriteDebugOutput47(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteDebugOutput47(msg, __FUNCTION__(function), __LINE__(line)); }
        public static void WriteDebugOutput47(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput37(msg, function, line, ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 29)) != 0), true);
        }
        public static void WriteDebugOutput48(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteDebugOutput48(msg, __FUNCTION__(function), __LINE__(line)); }
        /// <summary>
        /// Always passes enable true, so only LiveEditLogEnable and the notUsed check in
        /// WriteDebugOutput37 decide whether anything is written.
        /// </summary>
        public static void WriteDebugOutput48(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput37(msg, function, line, true, true);
        }
        /// <summary>
        /// Same as WriteDebugOutput48, without the caller-info overload.
        /// </summary>
        public static void WriteDebugOutput49(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput37(msg, function, line, true, true);
        }

        /// <summary>
        /// The compiler fills in caller info here, but the main overload below writes only the
        /// message.
        /// </summary>
        public static void WriteDebugOutput50(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteDebugOutput50(msg, __FUNCTION__(function), __LINE__(line)); }
        /// <summary>
        /// Selected by bit 30 of LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput50(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 30)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Selected by bit 31; written with a timestamp through WriteDebugOutput(string, bool).
        /// </summary>
        public static void WriteDebugOutput51(string msg)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_1 & ((ulong)1 << 31)) == 0) { return; }
            WriteDebugOutput(msg, true);
        }
        /// <summary>
        /// From here the selector bits come from LiveEditLogVerbosityBitMap64_2: WriteDebugOutput52
        /// to WriteDebugOutput60 use bits 0 to 8 in order, and WriteDebugOutput61 uses bit 10.
        /// </summary>
        public static void WriteDebugOutput52(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 0)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput53(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 1)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput54(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 2)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput55(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 3)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput56(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 4)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput57(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 5)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput58(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 6)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput59(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 7)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput60(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 8)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        public static void WriteDebugOutput61(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 10)) == 0) { return; }
            WriteDebugOutput(msg, newline);
        }
        /// <summary>
        /// Returns true when logging is on and bit 11 of LiveEditLogVerbosityBitMap64_2 is set,
        /// whether or not anything was written. A caller can pass an empty message to ask whether
        /// the category is on before building costly text. A null msg throws when the category is
        /// on.
        /// </summary>
        public static bool WriteDebugOutput62(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return false; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 11)) == 0) { return false; }
            if (msg.Length > 0) { WriteDebugOutput(msg, newline); }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 11)) != 0) { return true; }
            return false;
        }
        /// <summary>
        /// Same as WriteDebugOutput62, selected by bit 12.
        /// </summary>
        public static bool WriteDebugOutput63(string msg, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return false; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 12)) == 0) { return false; }
            if (msg.Length > 0) { WriteDebugOutput(msg, newline); }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 12)) != 0) { return true; }
            return false;
        }

        /// <summary>
        /// Selected by bit 13 of LiveEditLogVerbosityBitMap64_2, with the function and line in the
        /// entry as in WriteDebugOutput33.
        /// </summary>
        public static void WriteDebugOutput64(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 13)) == 0) { return; }
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + " " + line + " " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }
        /// <summary>
        /// Checks bit 14 here, then WriteDebugOutput36 applies notUsed and bit 19 of
        /// LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput65(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 14)) == 0) { return; }
            WriteDebugOutput36(msg, function, line, newline);
        }
        /// <summary>
        /// Bitmap overload that forwards to WriteDebugOutput12, so a bitmap of 0 means no category
        /// filter.
        /// </summary>
        public static void WriteDebugOutput(string msg, UInt64 VerbosityBitmap, bool newline = true, bool enable = true)
        {
            WriteDebugOutput12(msg, VerbosityBitmap, newline, enable);
        }
        /// <summary>
        /// Function-and-line overload that forwards to WriteDebugOutput33, so it needs bit 16 of
        /// LiveEditLogVerbosityBitMap64_1.
        /// </summary>
        public static void WriteDebugOutput(string msg, string function, string line, bool newline = true)
        {
            WriteDebugOutput33(msg, function, line, newline);
        }
        /// <summary>
        /// The base writer: it has no category checks, only Config.EnableFileWrites inside
        /// AppendToDebugFile. Many of the gated methods end here once their bit test passes.
        /// </summary>
        public static void WriteDebugOutput(string msg, bool newline = true)
        {
            if (newline)
            {
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }

        /// <summary>
        /// The argument order differs from the other writers: bitmap, newline, then message.
        /// Entries start with a bare '\n' and 'LiveEntryTrace: ' and carry no timestamp. Unlike
        /// WriteDebugOutput12, a bitmap of 0 never passes the test here. While notUsed is true it
        /// returns at once.
        /// </summary>
        public static void WriteDebugOutput05(UInt64 VerbosityBitmap, bool newline, string msg, bool enable = true)
        {
            if (notUsed) { return; }
            if (enable == false) { return; }
            if (Config.LiveEditLogEnable == false) { return;}
            if ((Config.LiveEditLogVerbosityBitMap64_1 & VerbosityBitmap) == 0) { return;}
            if (newline)
            {
                AppendToDebugFile("\n" + "LiveEntryTrace: " + msg);
            }
            else
            {
                AppendToDebugFile(msg);
            }
        }

        public static void TraceRebootPrompt(string msg)
        {
        }


        /// <summary>
        /// Writes a stack trace to the debug file
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteStackTraceForDebug(string msg)
        {
            // Enabled by bit 15 of LiveEditLogVerbosityBitMap64_2.
            if (!Config.LiveEditLogEnable) { return; }
            if ((Config.LiveEditLogVerbosityBitMap64_2 & ((ulong)1 << 15)) == 0) { return; }
            try
            {
                AppendToDebugFile("\n======= Stack Trace ========\n", false);
                AppendToDebugFile(Environment.NewLine + DateTime.Now.ToString("h:mm:ss tt") + " [" + Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg, false);
                AppendToDebugFile(Environment.NewLine, false);
                // Frames are listed from the innermost outward, so the first name written is
                // normally Utils.WriteStackTraceForDebug itself, followed by its caller.
                StackTrace st = new StackTrace();
                StackFrame[] sfarray = st.GetFrames(); // get method calls (frames)
                foreach (StackFrame sf in sfarray)// write call stack method names
                {
                    MethodBase method = sf.GetMethod();
                    // Only the type and method names are written, one per line, without file or
                    // line details.
                    AppendToDebugFile(String.Format("{0}.{1}", method.DeclaringType, method.Name), false);
                    AppendToDebugFile(Environment.NewLine, false);
                }
                AppendToDebugFile("======= END Stack Trace ========\n", false);

            }
            catch (Exception e)
            {
                // Failures while walking the stack are recorded in the debug file instead of being
                // thrown. An exception from AppendToDebugFile itself still propagates unless it is
                // an IOException.
                AppendToDebugFile("Exception: " + __FUNCTION__("WriteStackTraceForDebug") + " : [" + e.Message + "] ", false); 
            }
        }
        public static void AppendToDebugFile(string msg, bool newline = false)
        {
            // With file writes disabled, every debug entry is dropped silently.
            if (!Config.EnableFileWrites) { return; }

            try
            {
                // Holding debugFileLock keeps another thread's append out of the middle of this
                // one and also serializes this write with error-log writes. File.AppendAllText
                // opens, writes and closes the file on each call, creating it if needed.
                lock (debugFileLock)
                {
                    if (newline)
                    {
                        // newline true puts Environment.NewLine in front. The timestamped writers
                        // in this file pass text that already begins with one and leave this
                        // false.
                        System.IO.File.AppendAllText(Config.DebugLogFilePath, Environment.NewLine + msg);
                    }
                    else
                    {
                        System.IO.File.AppendAllText(Config.DebugLogFilePath, msg);
                    }
                }
            }
            catch (IOException)
            {
                // An IOException, such as the file being locked by another process, shows a modal
                // box on the calling thread instead of propagating; other exception types are not
                // caught.
                System.Windows.Forms.MessageBox.Show("Debug file in use: " + DebugLogPath, "Debug file in use", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Shows at most one reminder per batch of error-log entries: the flag is cleared before
        /// the box appears and is set again only by a later successful _WriteErrorLogFile call
        /// whose flag argument is true. When Config.ErrorLogMessageBoxEnabled is false nothing
        /// happens and the flag stays set.
        /// </summary>
        public static void checkErrorLog()
        {
            if (ErrorLogWritten && Config.ErrorLogMessageBoxEnabled)
            {
                ErrorLogWritten = false;
                System.Windows.Forms.MessageBox.Show("Check Error Log for messages: " + Config.ErrorLogFilePath, "Error log", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Logged only when Config.SendCFGToRedis is false, and then only if bit 5 of
        /// ErrorLogVerbosity is set, which the default value leaves clear.
        /// </summary>
        public static void LogSSHIntrusion(string s)
        {

            if (!Config.SendCFGToRedis)
            {
                Utils.WriteErrorLog5(Utils.__FUNCTION__("LogSSHIntrusion") + " " + s);
            }
        }

        /// <summary>
        /// Returns the condition. On false it logs with ErrorLogMode.ALL, so the entry goes to the
        /// error log file, a modal box appears and a stack trace is appended.
        /// </summary>
        public static bool Assume(bool valid_condition, string comment, string function, string line)
        {
            if (valid_condition == true) return true;

            Utils.WriteErrorLogMessage(comment, function, line);
            return false;
        }

        // Use Valid() to report expected failures, clearly indentify point of failure, and include useful debug and diagnostic information 

        public static bool Valid(bool valid_condition, string comment, bool msgBox = false, LogTarget logTarget = LogTarget.ERRLOG, [System.Runtime.CompilerServices.CallerMemberName] string function = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = -1)
        {
            // The compiler fills in function and line from the call site; the line number is
            // passed as plain digits, without the D5 padding that __LINE__ adds.
            return Valid(valid_condition, comment, function, line.ToString(), msgBox, logTarget);
        }

        /// <summary>
        /// Returns valid_condition unchanged so it can guard an if. On false, ERRLOG or BOTH writes
        /// an error-log entry, adding a box and stack trace when msgBox is true (mode ALL). DBGLOG
        /// or BOTH writes 'function:line: comment' through WriteDebugOutput58, which needs bit 6 of
        /// LiveEditLogVerbosityBitMap64_2. NEITHER logs nothing.
        /// </summary>
        public static bool Valid(bool valid_condition, string comment, string function, string line, bool msgBox = false, LogTarget logTarget = LogTarget.ERRLOG)
        {
            if (valid_condition == true) return true;
            if (logTarget == LogTarget.ERRLOG || logTarget == LogTarget.BOTH)
            {
                _WriteErrorLog(comment, function, line, msgBox ? ErrorLogMode.ALL : ErrorLogMode.FILE);
            }
            if (logTarget == LogTarget.DBGLOG || logTarget == LogTarget.BOTH)
            {
                WriteDebugOutput58(function + ":" + line + ": " + comment);
            }
            return false;
        }

        /// <summary>
        /// The negation of Valid: returns true when the condition fails, after the same logging.
        /// </summary>
        public static bool Invalid(bool valid_condition, string comment, string function, string line, bool msgBox = false,LogTarget logTarget = LogTarget.ERRLOG)
        {
            return !Utils.Valid(valid_condition, comment, function, line, msgBox, logTarget);
        }
        /// <summary>
        /// This overload shows a box by default, and the logged location is the fixed name
        /// 'Invalid' with a fixed line string rather than the caller's.
        /// </summary>
        public static bool Invalid(bool valid_condition, string comment, bool msgBox = true, LogTarget logTarget = LogTarget.ERRLOG)
        {
            return !Utils.Valid(valid_condition, comment, Utils.__FUNCTION__("Invalid"), Utils.__LINE__(1690), msgBox, logTarget);
        }

        /// <summary>
        /// Valid compares these by equality, so BOTH is a value of its own even though it equals
        /// ERRLOG | DBGLOG numerically.
        /// </summary>
        public enum LogTarget
        {
            NEITHER = 0,
            ERRLOG = 1,
            DBGLOG = 2,
            BOTH = 3
        }

        // Use Assert for internal consistency checks
        // An assertion failure is an unexpected,internal, fatal programming error.

        static public void Assert(bool a, string comment, string function, string line)
        {
            // Throws a plain Exception with text such as 'Load : 00120-index out of range ' for
            // function 'Load', line '00120' and comment 'index out of range'. Nothing is logged
            // first.
            if (a == false)
            {
                throw new Exception(string.Format("{0} : {1}-{2} ", function, line, comment));
            }
        }

        /// <summary>
        /// Does nothing if the file exists. Otherwise it writes a FILE-mode error entry, writes a
        /// debug stack trace when logging and bit 15 of LiveEditLogVerbosityBitMap64_2 allow it,
        /// shows a blocking message box, then calls Trace.WriteException with empty arguments. msg
        /// is joined to 'File not found:' with no space, so callers supply their own separator.
        /// </summary>
        static public void ValidateFile(FileInfo fi, string msg, string function, string line)
        {
            if (fi.Exists == false)
            {
                _WriteErrorLog(msg + "File not found:" + fi.FullName, function, line, ErrorLogMode.FILE);
                WriteStackTraceForDebug("");
                System.Windows.Forms.MessageBox.Show(string.Format("File {0} does not exist ", fi.FullName), "File not found", System.Windows.Forms.MessageBoxButtons.OK);
                Trace.WriteException(null, false, false, "", "", "");
            }
        }
        /// <summary>
        /// Always uses ErrorLogMode.ALL, which gives a file entry, a box and a stack trace.
        /// </summary>
        static public void WriteErrorLogMessage(string msg, string function, string line)
        {
            _WriteErrorLog(msg, function, line, ErrorLogMode.ALL);
        }
        /// <summary>
        /// Caller-info overload: the compiler supplies the member and line, which __FUNCTION__ and
        /// __LINE__ pad.
        /// </summary>
        static public void WriteErrorLog(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteErrorLog(msg, __FUNCTION__(function), __LINE__(line)); }
        /// <summary>
        /// setExitFlag becomes the new value of ErrorLogWritten when the file is written, so
        /// passing false also clears a pending checkErrorLog reminder.
        /// </summary>
        static public void WriteErrorLog(string msg, string function, string line, ErrorLogMode mode = ErrorLogMode.FILE, bool setExitFlag = true)
        {
            _WriteErrorLog(msg, function, line, mode, setExitFlag);
        }
        /// <summary>
        /// WriteErrorLog1 tests bit 0 of ErrorLogVerbosity, WriteErrorLog2 bit 1, WriteErrorLog3
        /// bit 2, WriteErrorLog4 bit 4, WriteErrorLog5 bit 5, WriteErrorLog8 bit 9 and
        /// WriteErrorLog9 bit 10. With the default value of 1664, only WriteErrorLog8 and
        /// WriteErrorLog9 pass.
        /// </summary>
        static public void WriteErrorLog1(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & (1 << 0)) == 0) { return; }
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }
        static public void WriteErrorLog1(string msg, string function, string line, ErrorLogMode mode)
        {
            if ((ErrorLogVerbosity & (1 << 0)) == 0) { return; }
            _WriteErrorLog(msg, function, line, mode);
        }

        static public void WriteErrorLog2(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & (1 << 1)) == 0) { return; }
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }
        /// <summary>
        /// Writes msg to the error file without the function and line prefix that _WriteErrorLog
        /// adds.
        /// </summary>
        static public void WriteErrorLog2(string msg)
        {
            if ((ErrorLogVerbosity & (1 << 1)) == 0) { return; }
            _WriteErrorLogFile(msg);
        }

        /// <summary>
        /// Function and line are empty, so only their separating spaces come before msg in the
        /// entry.
        /// </summary>
        static public void WriteErrorLog3(string msg)
        {
            if ((ErrorLogVerbosity & (1 << 2)) == 0) { return; }
            _WriteErrorLog(msg, "", "", ErrorLogMode.FILE);
        }
        static public void WriteErrorLog4(string msg, string function, string line, ErrorLogMode mode)
        {
            if ((ErrorLogVerbosity & (1 << 4)) == 0) { return; }
            _WriteErrorLog(msg, function, line, mode);
        }

        static public void WriteErrorLog5(string msg)
        {
            if ((ErrorLogVerbosity & (1 << 5)) == 0) { return; }
            _WriteErrorLogFile(msg);
        }

        static public void WriteErrorLog7(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int line = 0) { WriteErrorLog7(msg, __FUNCTION__(function), __LINE__(line)); }
        /// <summary>
        /// Not filtered by ErrorLogVerbosity; it always attempts a FILE entry.
        /// </summary>
        static public void WriteErrorLog7(string msg, string function, string line)
        {
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }

        /// <summary>
        /// MESSAGE mode shows a box only: nothing is written to the error file, and ErrorLogWritten
        /// is not changed.
        /// </summary>
        static public void WriteErrorLog8(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & (1 << 9)) == 0) { return; }
            _WriteErrorLog(msg, function, line, ErrorLogMode.MESSAGE);
        }
        
        /// <summary>
        /// Bit 10 is set in the default ErrorLogVerbosity, so this writes a FILE entry unless the
        /// bits are changed.
        /// </summary>
        static public void WriteErrorLog9(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & (1 << 10)) == 0) { return; }
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }

        // Write bytes with filtered binary submits
        // verbosity unused

        static public void WriteBytes(int verbosity, string prefixString, byte[] array, string function, string line, bool newline = false)
        {
            string output = "";
            // ASCII decoding turns every byte above 0x7F into '?', so only control characters
            // below space are shown as codes; bytes 0x41 0x0D 0x0A give 'A<0D><0A>'.
            char[] bc = System.Text.Encoding.ASCII.GetChars(array);
            for (int i = 0; i < bc.Length; i++)
            {
                if (bc[i] < ' ') // filter control-values below ' ' 
                {
                    output += "<" + String.Format("{0:X2}", (int)bc[i]) + ">";
                }
                else
                {
                    output += bc[i].ToString();
                }
            }
            // The entry is 'prefix:text function line ' with no timestamp; newline true puts
            // Environment.NewLine in front.
            AppendToDebugFile(String.Format("{0}:{1} {2} {3} ", prefixString, output, function, line), newline);
        }
        /// <summary>
        /// Selected by bit 3 of ErrorLogVerbosity, which is clear by default, although the output
        /// goes to the debug file.
        /// </summary>
        static public void WriteBytes1(int verbosity, string prefixString, byte[] array, string function, string line, bool newline = false)
        {
            if ((ErrorLogVerbosity & (1 << 3)) == 0) { return; }
            WriteBytes(verbosity, prefixString, array, function, line, newline);
        }
        /// <summary>
        /// Unfiltered wrapper that always writes, with newline false.
        /// </summary>
        static public void WriteBytes2(int verbosity, string prefixString, byte[] array, string function, string line)
        {
            WriteBytes(verbosity, prefixString, array, function, line);
        }

        /// <summary>
        /// Writes the current stack, including this method's own frame, to the error log; when the
        /// write succeeds, ErrorLogWritten becomes true.
        /// </summary>
        static public void WriteStackTrace()
        {
            _WriteErrorLogFile(new StackTrace().ToString());
        }
        /// <summary>
        /// Tests one flag in mode. A mode exactly equal to ALL matches every value, so LogMode(ALL,
        /// FSTACK) is true. Other modes match only by shared bits: FILE | FSTACK matches FILE and
        /// FSTACK but not MESSAGE.
        /// </summary>
        static bool LogMode(ErrorLogMode flag, ErrorLogMode value)
        {
            if (flag == ErrorLogMode.ALL)
                return true;
            return ((flag & value) != 0);
        }

        static private void _WriteErrorLog(string msg, string function, string line, ErrorLogMode mode, bool setExitFlag = true)  // Writes to logfile in data directory
        {
            // The second test catches combined modes that include the ALL bit, so they get both
            // the file entry and the box here; only a mode exactly equal to ALL also gets the
            // stack trace below.
            if ((LogMode(mode, ErrorLogMode.FILE)) || (LogMode(mode, ErrorLogMode.ALL)))
            {
                // The entry text is 'function line msg ', and setExitFlag is passed on as the
                // value for ErrorLogWritten.
                _WriteErrorLogFile(function + " " + line + " "+ msg + " ",setExitFlag);
            }
            if ((LogMode(mode, ErrorLogMode.MESSAGE)) || (LogMode(mode, ErrorLogMode.ALL)))
            {
                // The box blocks the calling thread until it is dismissed; its caption is
                // 'function:line'.
                System.Windows.Forms.MessageBox.Show(msg, function + ":" + line, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            if (LogMode(mode, ErrorLogMode.FSTACK))
            {
                WriteStackTrace();
            }
        }
        /// <summary>
        /// Each entry is a new line holding '[yyyy-MM-dd HH:mm:ss] ', the label from
        /// frmAbout.getVersionLabel() and the message, appended to Config.ErrorLogFilePath under
        /// debugFileLock. flag is stored in ErrorLogWritten only after the append succeeds.
        /// </summary>
        static private void _WriteErrorLogFile(string msg, bool flag = true)
        {
            if (!Config.EnableFileWrites) { return; }
            try
            {
                lock (debugFileLock)
                {
                    string line = System.Environment.NewLine;
                    line = line + DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " ";
                    line = line + frmAbout.getVersionLabel();
                    System.IO.File.AppendAllText(Config.ErrorLogFilePath, line + " " + msg);
                    ErrorLogWritten = flag;
                }
            }
            catch (Exception ex)
            {
                // A failed write, including one caused by an exception from the version label, is
                // passed to Trace.Write1 with a time prefix and the error text rather than thrown,
                // and ErrorLogWritten keeps its earlier value.
                Trace.Write1(DateTime.Now.ToString("[HH:mm:ss.ffff]") + msg + " " + ex.Message);
            }
        }


        /// <summary>
        /// Writes each char's code as uppercase hex with at least two digits, so 'AB' gives '4142'.
        /// Codes above 0xFF produce three or four digits, so the result pairs up evenly only for
        /// chars up to 0xFF.
        /// </summary>
        public static string String2HexString(string input)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                sb.AppendFormat("{0:X2}", (int)c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Goes through hex text, so each char up to 0xFF becomes one byte with that value; wider
        /// chars shift the pairing that HexStringToByteArray reads.
        /// </summary>
        public static byte[] String2ByteArray(string ascii)
        {
            return HexStringToByteArray(String2HexString(ascii));
        }

        /// <summary>
        /// ASCII decoding: bytes above 0x7F become '?'.
        /// </summary>
        public static string ByteArray2String(byte[] bytes)
        {
            return System.Text.Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Reads two hex characters per byte, in either case: 'A0ff' gives {0xA0, 0xFF}. The length
        /// must be even, because an odd final character makes Substring throw, and non-hex pairs
        /// make Convert.ToByte throw.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }
        /// <summary>
        /// Accumulates base 16 from the left: '1aF' gives 1, then 1*16+10 = 26, then 26*16+15 =
        /// 431. The input must contain only hex digits. An empty string gives 0.
        /// </summary>
        public static int HexStringToInteger(string hex)
        {
            int val = 0;
            int i = 0;
            while (i < hex.Length)
            {
                val *= 16;
                val = val + "0123456789ABCDEF".IndexOf(char.ToUpper(hex[i++]));
            }
            return val;
        }
        /// <summary>
        /// Emits two lowercase hex characters per byte (uppercase when upper is true) from a nibble
        /// table, so 0xAB, 0x01 give 'ab01'. A null array returns the marker '&lt;null&gt;' instead
        /// of throwing.
        /// </summary>
        public static string ByteArrayToHexString(byte[] Bytes, bool upper = false)
        {
            if (Bytes == null) { return "<null>"; }
            StringBuilder Result = new StringBuilder(Bytes.Length * 2);
            string HexAlphabet = upper ? "0123456789ABCDEF" : "0123456789abcdef";

            foreach (byte B in Bytes)
            {
                Result.Append(HexAlphabet[B >> 4]);
                Result.Append(HexAlphabet[B & 0xF]);
            }

            return Result.ToString();
        }

        /// <summary>
        /// BitConverter gives 'AB-01'; removing the dashes leaves the uppercase 'AB01'. A null
        /// array throws.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }

        /// <summary>
        /// True for a non-empty string made only of hex digits; '' gives false and null throws. A
        /// new Regex is constructed on every call.
        /// </summary>
        public static bool StringIsHex(string s)
        {
            Regex r = new Regex("^[0123456789abcdefABCDEF]+$");
            return r.IsMatch(s);
        }

        /// <summary>
        /// True for a non-empty string made only of the letters g to z, in either case, none of
        /// which StringIsHex accepts.
        /// </summary>
        public static bool StringIs3rdPartyGpioPort(string s)
        {
            Regex r = new Regex("^[g-zG-Z]+$");
            return r.IsMatch(s);
        }

        /// <summary>
        /// delimiter is a regular-expression pattern, so '::' splits literally but characters such
        /// as '.' or '|' must be escaped. Consecutive delimiters yield empty strings.
        /// </summary>
        public static string[] SplitString(string s, string delimiter)
        {
            return Regex.Split(s, delimiter);
        }

        public static string StringLeft(string s, int n)
        {
            /*
			 * requires n < str.length()
			 */
            return s.Substring(0, n);
        }

        public static string StringMid(string s, int m, int n)
        {
            /*
			 * requires m + n < str.length()
			 */
            return s.Substring(m, n);
        }

        /// <summary>
        /// Returns the last n characters before the first '\0', or of the whole string if there is
        /// none, so 'ABCD\0xx' with n 2 gives 'CD'. An n larger than that length makes Substring
        /// throw.
        /// </summary>
        public static string StringRight(string s, int n)
        {
            int x = s.IndexOf('\0'); // ignore data after teminator
            x = (x < 0) ? s.Length : x;
            return s.Substring(x - n);
        }

        /// <summary>
        /// Repeats src until the result is exactly size characters long, so 'ab' with 5 gives
        /// 'ababa'. Each pass adds whichever is shorter: what is still needed, or all of src. A
        /// zero or negative size gives ''.
        /// </summary>
        public static string ConcatenateString(string src, int size)
        {
            if (String.IsNullOrEmpty(src))
            {
                return "";
            }
            if (src.Length == 0)
            {
                return "";
            }
            if (size == 0)
            {
                return "";
            }
            string tmp = "";

            for (int length = size; tmp.Length < length; tmp += src.Substring(0, Math.Min(length - tmp.Length, src.Length))) { }
            return tmp;
        }
        /// <summary>
        /// Cuts text to size, then fills it out with repeats of filler, so 'abc', '-.', 6 gives
        /// 'abc-.-'. Empty text or a zero size gives ''. filler must not be empty when text is
        /// shorter than size, because each pass has to add at least one character.
        /// </summary>
        public static string StringPad(string text, string filler, int size)
        {
            if (text.Length == 0)
            {
                return "";
            }
            if (size == 0)
            {
                return "";
            }

            string tmp = text.Substring(0, Math.Min(text.Length, size));

            for (; tmp.Length < size; tmp += filler.Substring(0, Math.Min(size - tmp.Length, filler.Length))) { }
            return tmp;
        }

        /// <summary>
        /// Removes any mix of filler's characters from the end only: 'abc- -' with ' -' gives
        /// 'abc', and the start is untouched.
        /// </summary>
        public static string StringStrip(string text, string filler)
        {
            char[] chars = filler.ToCharArray(0, filler.Length);
            return text.TrimEnd(chars);
        }
        /// <summary>
        /// Returns dst when it has content, otherwise src.
        /// </summary>
        public static string CopyUsedStringToUnusedString(string src, string dst)
        {
            if (!String.IsNullOrEmpty(dst))
            {
                return dst;
            }
            return src;
        }

        /// <summary>
        /// Consumes a '\0'-terminated field from the front of src: 'ab\0cd' returns 'ab' and leaves
        /// 'cd', and with includeTerminator it returns 'ab\0'. Without a '\0', index is -1, so ''
        /// is returned and src is left whole. A src of only '\0' returns '' and is not consumed.
        /// </summary>
        public static string ExtractTerminatedString(ref string src, bool includeTerminator = false)
        {
            if (src == null)
            {
                return "";
            }
            else if (src == "\0")
            {
                return "";
            }
            else
            {
                int index = src.IndexOf('\0');
                string dst = src.Substring(0, Math.Max(0, index + (includeTerminator ? 1 : 0)));
                src = src.Substring(index + 1);
                return dst;
            }
        }

        /// <summary>
        /// Takes a fixed-length field and appends '\0' to what remains, so a following
        /// ExtractTerminatedString still finds an end: 'ABCDE' with 2 returns 'AB' and leaves
        /// 'CDE\0'.
        /// </summary>
        public static string ExtractEnumeratedString(ref string src, int len)
        {
            string dst = src.Substring(0, len);
            src = src.Substring(len);
            src = src + '\0';
            return dst;
        }

        /// <summary>
        /// Reads an address of AddressLen characters that ends one place before the final
        /// character, then keeps only that final character in src: 'AB12C' with 2 returns '12' and
        /// leaves 'C'. A src no longer than AddressLen returns '' and is left unchanged.
        /// </summary>
        public static string ExtractUmdAddress(ref string src, int AddressLen)
        {
            if ((src.Length - AddressLen) < 1)
            {
                return "";
            }
            string umdAddress = StringMid(src, src.Length - AddressLen - 1, AddressLen);
            src = StringRight(src, 1);
            return umdAddress;
        }

        /// <summary>
        /// Splits on '::'. One part returns the whole name, two parts return the part after '::'
        /// ('Port::Dev' gives 'Dev'), and more parts give ''.
        /// </summary>
        public static string ExtractDeviceName(string src)
        {
            string[] toksplit = Utils.SplitString(src, "::");
            if (String.IsNullOrEmpty(src))
            {
                return "";
            }
            switch (toksplit.Length)  /* should result in two strings */
            {
                case 0:
                    return "";
                case 1:
                    return Utils.SplitString(src, "::")[0];// no port facess in name, just device name
                case 2:
                    return Utils.SplitString(src, "::")[1];// contains portname::devicename
                default:
                    return "";  // too many tokens
            }
        }

        /// <summary>
        /// Counterpart of ExtractDeviceName: two parts give the part before '::', so 'Port::Dev'
        /// gives 'Port'. A name without '::' is returned whole, as in ExtractDeviceName.
        /// </summary>
        public static string ExtractPortName(string src)
        {
            string[] toksplit = Utils.SplitString(src, "::");
            if (String.IsNullOrEmpty(src))
            {
                return "";

            }
            switch (toksplit.Length)  /* should result in two strings */
            {
                case 0:
                    return "";
                case 1:
                    return Utils.SplitString(src, "::")[0];// no port facess in name, just device name
                case 2:
                    return Utils.SplitString(src, "::")[0];// contains portname::devicename
                default:
                    return "";  // too many tokens
            }
        }

        /// <summary>
        /// Consumes len characters and parses them as hex: '1Fxx' with 2 returns 31 and leaves
        /// 'xx'. Invalid text throws FormatException and leaves src unchanged.
        /// </summary>
        public static int ExtractHexInteger(ref string src, int len)
        {
            int val = int.Parse(src.Substring(0, len), System.Globalization.NumberStyles.HexNumber);
            src = src.Substring(len);
            return val;
        }

        /// <summary>
        /// Decimal counterpart: '07xx' with 2 returns 7 and leaves 'xx'. A leading sign or
        /// surrounding spaces, which NumberStyles.Integer allows, are accepted.
        /// </summary>
        public static int ExtractDecimalByte(ref string src, int len)
        {
            int val = int.Parse(src.Substring(0, len), System.Globalization.NumberStyles.Integer);
            src = src.Substring(len);
            return val;
        }

        /// <summary>
        /// Reads eight hex characters as four octets, each pair becoming a decimal number ('0A'
        /// gives 10), then joins them with dots. A following ':' is consumed together with four hex
        /// characters of port, so '1F90' gives '8080'. Any other next character leaves the port ''
        /// and that character in src, but at least one character must follow the octets for
        /// Substring(0, 1).
        /// </summary>
        public static void ExtractIpaddress(ref string src, out string ipAddress, out string ipPort)
        {
            int[] octet = new int[4];
            octet[0] = int.Parse(StringParse(ref src, 2), System.Globalization.NumberStyles.HexNumber);
            octet[1] = int.Parse(StringParse(ref src, 2), System.Globalization.NumberStyles.HexNumber);
            octet[2] = int.Parse(StringParse(ref src, 2), System.Globalization.NumberStyles.HexNumber);
            octet[3] = int.Parse(StringParse(ref src, 2), System.Globalization.NumberStyles.HexNumber);
            ipAddress = String.Format("{0}.{1}.{2}.{3}", octet[0], octet[1], octet[2], octet[3]);

            if (src.Substring(0, 1) == ":") // and numeric
            {
                StringParse(ref src, 1);
                int port = int.Parse(StringParse(ref src, 4), System.Globalization.NumberStyles.HexNumber);
                ipPort = port.ToString();
            }
            else
            {
                ipPort = "";
            }
        }

        /// <summary>
        /// Returns the first len characters and removes them from src. If src has fewer than len
        /// characters, it throws and src is left as it was.
        /// </summary>
        public static string StringParse(ref string src, int len)
        {
            string s = src.Substring(0, len);
            src = src.Substring(len);
            return s;
        }

        /// <summary>
        /// Consumes one character from src and maps it through InterfaceIdinitTable: '0' to '9'
        /// give 0 to 9, 'A' to 'F' and 'a' to 'f' both give 10 to 15, 'G' to 'Z' give 16 to 35, and
        /// 'g' to 'z' give 36 to 55. Any other character returns -1 and is still consumed.
        /// </summary>
        public static int ExtractInterfaceId(ref string src)
        {
            // Built on the first call. The table has no duplicate names, so Add does not throw.
            if (InterfaceIdLookup == null)
            {
                InterfaceIdLookup = new Dictionary<string, int>();
                foreach (KeyValuePair p in InterfaceIdinitTable)
                {
                    InterfaceIdLookup.Add(p.name, p.id);
                }
            }
            string key = StringParse(ref src, 1);
            if (!InterfaceIdLookup.ContainsKey(key))
            {
                return -1;
            }
            return InterfaceIdLookup[key];
        }

        /// <summary>
        /// A type1 of '/' means the value is in type2 as hex, so '/' with '2A' gives 42. Otherwise
        /// type1 must be a single character '0' to '9' or 'A' to 'Z', giving 0 to 35, and anything
        /// else, lower case included, returns -1.
        /// </summary>
        public static int ExtractStatusDeviceType(string type1, string type2)
        {
            if (StatusDeviceTypeLookup == null)
            {
                StatusDeviceTypeLookup = new Dictionary<string, int>();
                foreach (KeyValuePair p in StatusDeviceTypeInitTable)
                {
                    StatusDeviceTypeLookup.Add(p.name, p.id);
                }
            }
            if (type1 != "/")
            {
                if (!StatusDeviceTypeLookup.ContainsKey(type1))
                {
                    return -1;
                }
                return StatusDeviceTypeLookup[type1];
            }
            else
            {
                return int.Parse(type2, System.Globalization.NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// Same output as ByteArrayToHexString with lowercase letters, but a null array throws
        /// instead of giving '&lt;null&gt;'.
        /// </summary>
        public static string Byte2HexString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Compares dot-separated parts as integers from the left and returns the first nonzero
        /// difference itself, not just its sign, so '1.10' against '1.9' gives 1. If the shared
        /// parts are equal, the one with more parts is larger, so '1.0' against '1.0.1' and '1.0'
        /// against '1.0.0' both give -1. A non-numeric part throws FormatException.
        /// </summary>
        public static int CompareVersions(string v1, string v2)
        {
            string[] tokens1 = v1.Split('.');
            string[] tokens2 = v2.Split('.');

            int result;
            int shortest = Math.Min(tokens1.Length, tokens2.Length);

            for (int i = 0; i < shortest; i++)
            {
                result = Convert.ToInt32(tokens1[i]) - Convert.ToInt32(tokens2[i]);
                if (result != 0)
                    return result;
            }
            return tokens1.Length - tokens2.Length;
        }

        /// <summary>
        /// Checks the equal, smaller, larger and extra-part cases; each failing check shows a
        /// warning box, and passing checks show nothing.
        /// </summary>
        public static void CompareVersionsTest()
        {
            if (Utils.CompareVersions("1.0", "1.0") != 0) { Utils.CompareVersionsFail(); }
            if (Utils.CompareVersions("1.0", "1.1") >= 0) { Utils.CompareVersionsFail(); }
            if (Utils.CompareVersions("1.1", "1.0") <= 0) { Utils.CompareVersionsFail(); }
            if (Utils.CompareVersions("1.0", "1.0.1") >= 0) { Utils.CompareVersionsFail(); }
            if (Utils.CompareVersions("1.0.1", "1.0") <= 0) { Utils.CompareVersionsFail(); }
        }

        public static void CompareVersionsFail()
        {
            MessageBox.Show("ComapareVersion() Test failed", "CompareVersion() Test", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static bool False()
        {
            return (new Utils().alwaysFalse);
        }

        /// <summary>
        /// Console dump for encryption steps: the key's length is printed but its content is
        /// replaced by '&lt;hidden&gt;', byte arrays appear as lowercase hex, and the label is
        /// left-aligned in 14 columns. The overloads differ in whether cipher, text, key and iv
        /// arrive as bytes or strings, and in whether text or cipher is shown first.
        /// </summary>
        public static void PrintEncyption(string str, string text, byte[] cipher, byte[] key, byte[] iv, string fnc, string line)
        {
            Console.WriteLine(String.Format("{0,-14}:   text={1},{2} => cipher={3},{4} key={5},{6} iv={7},{8} : {9}-{10}", str, text.Length, text, cipher.Length, Utils.ByteArrayToHexString(cipher), key.Length, "<hidden>", iv.Length, Utils.ByteArrayToHexString(iv), fnc, line));
        }

        public static void PrintEncyption(string str, string text, byte[] cipher, string key, string iv, string fnc, string line)
        {
            Console.WriteLine(String.Format("{0,-14}:   text={1},{2} => cipher={3},{4} key={5},{6} iv={7},{8} : {9}-{10}", str, text.Length, text, cipher.Length, Utils.ByteArrayToHexString(cipher), key.Length, "<hidden>", iv.Length, iv, fnc, line));
        }

        public static void PrintEncyption(string str, byte[] cipher, string text, byte[] key, byte[] iv, string fnc, string line)
        {
            Console.WriteLine(String.Format("{0,-14}: cipher={1},{2} => text={3},{4} key={5},{6} iv={7},{8} : {9}-{10}", str, cipher.Length, Utils.ByteArrayToHexString(cipher), text.Length, text, key.Length, "<hidden>", iv.Length, Utils.ByteArrayToHexString(iv), fnc, line));
        }

        public static void PrintEncyption(string str, byte[] cipher, string text, string key, string iv, string fnc, string line)
        {
            Console.WriteLine(String.Format("{0,-14}: cipher={1},{2} => text={3},{4} key={5},{6} iv={7},{8} : {9}-{10}", str, cipher.Length, Utils.ByteArrayToHexString(cipher), text.Length, text, key.Length, "<hidden>", iv.Length, iv, fnc, line));
        }

        public static void PrintEncyption(string str, string cipher, string text, string key, string iv, string fnc, string line)
        {
            Console.WriteLine(String.Format("{0,-14}: cipher={1},{2} => text={3},{4} key={5},{6} iv={7},{8} : {9}-{10}", str, cipher.Length, cipher, text.Length, text, key.Length, "<hidden>", iv.Length, iv, fnc, line));
        }

        /// <summary>
        /// Prints the same bytes twice, once as lowercase hex and once as Base64, each with the
        /// byte count.
        /// </summary>
        public static void PrintEncryptedData(byte[] data)
        {
            if (data == null)
            {
                Console.WriteLine(String.Format("Encrypted data(b): none"));
                return;
            }
            int len = data.Length;
            string output = ByteArrayToHexString(data);
            Console.WriteLine(String.Format("Encrypted data(b): len={0} {1}", len, output));

            output = Convert.ToBase64String(data);
            Console.WriteLine(String.Format("Encrypted data(b): len={0} {1}", len, output));
        }
        /// <summary>
        /// Prints the string as given, with its character count; null or empty prints 'none'.
        /// </summary>
        public static void PrintEncryptedData(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                Console.WriteLine(String.Format("Encrypted data(s): none"));
                return;
            }
            int len = s.Length;
            Console.WriteLine(String.Format("Encrypted data(s): len={0} {1}", len, s));
        }

        /// <summary>
        /// Runs a system command, returns true if the command fails.
        /// </summary>
        public static bool ExecuteSystemCommand(string strCommand, string strWorkingDirectory = "")
        {
            string resultString = "";
            string errorString = "";
            // The output and error text are discarded; only the failure result reaches the caller.
            return ExecuteSystemCommand(strCommand, ref resultString, ref errorString, "cmd.exe", strWorkingDirectory);
        }

        // ExecuteSysCommand
        public static bool ExecuteSystemCommand(string strargs, ref string result, ref string errstr, string cmdfilename = "cmd.exe", string strWorkingDirectory = "")
        {
            Utils.WriteDebugOutput48(cmdfilename + "||" + strargs, __FUNCTION__("ExecuteSystemCommand"), __LINE__(2469));
            // Single quotes become double quotes before anything runs, so a caller can write echo
            // 'a b' and cmd receives echo "a b"; a literal single quote cannot be passed through.
            strargs = strargs.Replace("'", "\"");
            Utils.WriteDebugOutput48(cmdfilename + "||" + strargs, __FUNCTION__("ExecuteSystemCommand"), __LINE__(2473));
            Utils.WriteDebugOutput51(String.Format("{0} {1} cmd={2} args={3} ", __FUNCTION__("ExecuteSystemCommand"), __LINE__(2475), cmdfilename, strargs));
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = cmdfilename;
            // cmd.exe gets '/C' so it runs the command and then exits; any other program receives
            // the arguments as given.
            proc.StartInfo.Arguments = cmdfilename == "cmd.exe" ? "/C " + strargs : strargs;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            // An empty working directory leaves the child process in the current directory.
            proc.StartInfo.WorkingDirectory = strWorkingDirectory;
            // Start throws if the program cannot be launched, and that exception reaches the
            // caller.
            proc.Start();
            // Standard output is read asynchronously while standard error is read to the end on
            // this thread, so neither pipe can fill up and stall the child while the other is
            // being read.
            Task<string> outputTask = proc.StandardOutput.ReadToEndAsync();
            errstr = proc.StandardError.ReadToEnd();
            result = outputTask.Result;
            // Both streams have closed by this point; WaitForExit makes ExitCode available.
            proc.WaitForExit();
            // Only a nonzero exit code counts as failure; text on standard error is logged but
            // does not change the result.
            bool error = (proc.ExitCode != 0);
            Utils.WriteDebugOutput52(String.Format("{0} {1} result={2} ", __FUNCTION__("ExecuteSystemCommand"), __LINE__(2506), result));
            Utils.WriteDebugOutput48(String.Format("result:{0}", result), __FUNCTION__("ExecuteSystemCommand"), __LINE__(2508));
            if (StringIsPopulated(errstr))
            {
                Utils.WriteDebugOutput48(String.Format("error: {0}", errstr), __FUNCTION__("ExecuteSystemCommand"), __LINE__(2512));
                Utils.WriteDebugOutput52(String.Format("{0} {1} errstr={2} ", __FUNCTION__("ExecuteSystemCommand"), __LINE__(2513), errstr));
            }
            if (error)
            {
                Utils.WriteDebugOutput48(String.Format("non-zero errorcode={0} ", proc.ExitCode), __FUNCTION__("ExecuteSystemCommand"), __LINE__(2518));
                Utils.WriteDebugOutput52(String.Format("{0} {1} errorcode={2} ", __FUNCTION__("ExecuteSystemCommand"), __LINE__(2519), proc.ExitCode));
            }
            return error;
        }
    }// end class
}// end namespace
