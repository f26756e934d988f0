/*
 * Static helpers for a WinForms tool: they build and parse device, router and column name strings,
 * decode hex-escaped fields and fixed-width hex records, handle paths and strings, and write debug
 * and error logs. The name helpers come in build/parse pairs, and parsing returns false on a shape
 * it does not accept. The record readers take the source string by ref and remove what they
 * consume, so calls must follow the record's field order. Every log writer goes through
 * AppendToDebugFile or _WriteErrorLogFile. Both are gated by Config.EnableFileWrites and
 * serialised on the shared debugFileLock, so debug and error writes from different threads never
 * interleave.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using TallyConsoleApplication;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


namespace TallyConsoleApplication
{
    /// <summary>
    /// Holds only static members apart from the alwaysFalse instance field, which False() reads.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Win32 WM_SETREDRAW message id, sent through SendMessage by SuspendDrawing and
        /// ResumeDrawing to switch a control's repainting off and on.
        /// </summary>
        private const int WM_SETREDRAW = 11;
        public const bool ShowStackTrace = true;

        /// <summary>
        /// Cache built from InterfaceIdinitTable on the first ExtractInterfaceId call; it stays
        /// null until then.
        /// </summary>
        private static Dictionary<string, int> InterfaceIdLookup;
        /// <summary>
        /// Cache built from StatusDeviceTypeInitTable on the first ExtractStatusDeviceType call; it
        /// stays null until then.
        /// </summary>
        private static Dictionary<string, int> StatusDeviceTypeLookup;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        /// <summary>
        /// One lock shared by AppendToDebugFile and _WriteErrorLogFile, so debug and error writes
        /// are serialised against each other and not just within each file.
        /// </summary>
        static public object debugFileLock = new object();

        /// <summary>
        /// Only used in the "Debug file in use" message box text; the writes themselves go to
        /// Config.DebugLogFilePath.
        /// </summary>
        static string DebugLogPath = "TC2Debug.txt";
        static readonly bool notUsed = true;

        /// <summary>
        /// Set by _WriteErrorLogFile after a successful error-log write, and read and cleared by
        /// checkErrorLog.
        /// </summary>
        static bool ErrorLogWritten = false;

        /// <summary>
        /// Bit mask tested by the WriteErrorLogN and WriteBytes1 gates. 0x280 is 0x200 | 0x80, so
        /// by default only WriteErrorLog7 (0x80) and WriteErrorLog8 (0x200) pass, while the bits
        /// 0x01, 0x02, 0x04, 0x08, 0x10 and 0x20 are off.
        /// </summary>
        public static int ErrorLogVerbosity = 0x280;

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII digits. "0042" passes, but "",
        /// null, "-1", "1.5" and " 7" fail. No parse is done, so digit strings too long for an int
        /// still return true.
        /// </summary>
        public static bool IsNumeric(string s)
                {
                if (!String.IsNullOrEmpty(s))
                        {
                        for (int i = 0; i < s.Length; i++)
                            {
                            if ((s[i] < '0') || (s[i] > '9'))
                                {
                                return false;
                                }
                            }
                        }
                else
                        {
                        return false;
                        }

                return true;
                }

        /// <summary>
        /// Builds "Dev[Level]::IO" in normal form or "Dev::IO[Level]" in drag-drop form, leaving
        /// out the empty parts. ("Rtr", "2", "In5", true) gives "Rtr::In5[2]", while false gives
        /// "Rtr[2]::In5". ReadSwitcherRouterName accepts the drag-drop form and the forms without
        /// IO, but not the normal form with both a level and an IO.
        /// </summary>
        public static string MakeSwitcherRouterName(string deviceName, string level, string IOString, bool dragDropFormat)
                {
                string devicename = deviceName;
                string levelStr = "";

                if (!String.IsNullOrEmpty(level))
                        {
                        levelStr = "[" + level + "]";
                        }

                if (!dragDropFormat)
                        {
                        devicename += levelStr;

                        if (!String.IsNullOrEmpty(IOString))
                                {
                                devicename += "::" + IOString;
                                }
                        }
                else
                        {
                        if (!String.IsNullOrEmpty(IOString))
                                {
                                devicename += "::" + IOString;
                                }
                        devicename += levelStr;
                        }

                return devicename;
                }

        /// <summary>
        /// Wraps ReadSwitcherRouterName and passes on only the device part. deviceName is written
        /// only when parsing succeeds.
        /// </summary>
        public static bool ReadSwitcherRouterDeviceName(string name, ref string deviceName)
                {
                string level = "";
                string IOString = "";

                if ((name != null) && (ReadSwitcherRouterName(name, ref deviceName, ref level, ref IOString)))
                        {
                        return true;
                        }
                else
                        {
                        return false;
                        }
                }

        /// <summary>
        /// Returns the IO part of a parsed name, with "[level]" added when includeLevel is set and
        /// a level exists. "Rtr::In5[2]" gives "In5[2]" with the level and "In5" without it. A name
        /// with no "::" succeeds with an empty ioName.
        /// </summary>
        public static bool ReadSwitcherRouterIOName(string name, ref string ioName, bool includeLevel)
                {
                string deviceName = "";
                string level = "";
                string ioString = "";

                if ((name != null) && (ReadSwitcherRouterName(name, ref deviceName, ref level, ref ioString)))
                        {
                        if (includeLevel && level != null && level != "")
                                {
                                ioName = ioString + "[" + level + "]";
                                return true;
                                }
                        else
                                {
                                ioName = ioString;
                                return true;
                                }
                        }
                else
                        {
                        return false;
                        }
                }

        /// <summary>
        /// Splits a name into device, level and IO. The bracketed path needs more than two
        /// characters, a '[' after position 0 and a final ']'. "Rtr::In5[2]" gives device "Rtr", IO
        /// "In5" and level "2", and "Rtr[2]" gives device "Rtr" with an empty IO.
        /// </summary>
        public static bool ReadSwitcherRouterName(string name, ref string deviceName, ref string level, ref string IOString)
                {
                int lb = -1;
                int rb = -1;

                if (name != null)
                        {
                        // Names of two characters or fewer skip the level check, so lb stays -1
                        // and they fall to the no-level branch: "A[" comes back as device "A[".
                        if (name.Length > 2)
                                {
                                lb = name.IndexOf('[');
                                // rb is the index of the last character only when that character
                                // is ']', otherwise -1, so a level must close the string.
                                rb = name[name.Length - 1] == ']' ? name.Length - 1 : -1;
                                if (lb > 0 && rb >= 0)
                                        {
                                        int s1 = name.IndexOf("::");
                                        // The "::" must come before the '['. Otherwise lb - (s1 +
                                        // 2) is negative and Substring throws.
                                        if (s1 > 0) // Device name, level, IO name
                                                {
                                                IOString = name.Substring(s1 + 2, lb - (s1 + 2));
                                                level = name.Substring(lb + 1, rb - (lb + 1));
                                                deviceName = name.Substring(0, s1);
                                                return true;
                                                }
                                        else if (s1 < 0)// Device name, level
                                                {
                                                IOString = "";
                                                level = name.Substring(lb + 1, rb - (lb + 1));
                                                deviceName = name.Substring(0, lb);
                                                return true;
                                                }
                                        }
                                }

                        // Reached when the bracketed path did not return. If a '[' was found at
                        // all (lb >= 0), for example "Rtr[2]::In5", "[x]" or "Rtr[2", the name
                        // falls through to return false.
                        if (lb < 0) // No level:
                                {
                                int s1 = name.IndexOf("::");
                                // s1 == 0 (a name starting with "::") matches neither branch, so
                                // such names return false. An empty name succeeds as an empty
                                // device.
                                if (s1 > 0) // Device name, IO name
                                        {
                                        IOString = name.Substring(s1 + 2);
                                        deviceName = name.Substring(0, s1);
                                        level = "";
                                        return true;
                                        }
                                else if (s1 < 0)// Device name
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
        /// This function parses a string of the following form into device name and port name without regard to special characters:
        ///    JackField:3-fields:devicename
        /// It is an error if this format is not matched.  colIndex indicates the index of a given column field, extracted from 3-fields in the example.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="columnID"></param>
        /// <param name="deviceNum"></param>
        /// <param name="devBaseIndex"></param>
        /// XML file uses dynamic column names to save the state of the connect table.  Nested calls back and forth across different tables require
        /// the base index (devBaseIndex) which increments by "number of fields", that is, the total number of fields per column when the table was
        /// loaded.
        /// <param name="IOString"></param>
        /// <returns></returns>
        public static bool ReadDynamicColumnName(string name, string columnID, ref int deviceNum, ref int devBaseIndex, ref string IOString)
        {
            if (name != null)
            {
                int s1 = name.IndexOf(":");
                if (s1 > 0)
                {
                    int dash = name.IndexOf("-");
                    deviceNum = Convert.ToInt32(name.Substring(columnID.Length, dash - (columnID.Length)));
                    devBaseIndex = Convert.ToInt32(name.Substring(dash + 1, s1 - dash - 1));
                    IOString = name.Substring(s1 + 1);
                    return true;
                }
            }

            return false;

        }
        /// <summary>
        /// Lighter overload that returns only the text after the first ':'. It needs a colon past
        /// position 0, so ":x" and "abc" return false.
        /// </summary>
        public static bool ReadDynamicColumnName(string name, ref string IOString)
        {
            if (name != null)
            {
                int s1 = name.IndexOf(":");
                if (s1 > 0)
                {
                    IOString = name.Substring(s1 + 1);
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Returns the number after the '-' from the five-argument ReadDynamicColumnName, so
        /// "Col3-12:Out1" gives baseIndex 12. baseIndex is left alone on failure.
        /// </summary>
        public static bool ReadDynamicColumnBaseIndex(string name, string columnID, ref int baseIndex)
        {
            int deviceNum = 0;
            int devBaseIndex = 0;
            String IOString = "";

            if ((name != null) && (ReadDynamicColumnName(name, columnID, ref deviceNum, ref devBaseIndex, ref IOString)))
            {
                baseIndex = devBaseIndex;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// String.Concat formats the ints with the current culture's default. ("Col", 3, 12,
        /// "Out1") gives "Col3-12:Out1".
        /// </summary>
        public static string MakeDynamicColumnName(string columnID, int baseIndex, int childIndex, string IOString)
        {
            return String.Concat(columnID, baseIndex, "-", childIndex, ":", IOString);
        }
        /// <summary>
        /// Joins the port name and physical number with "::", so ("GPI", 4, 9) gives "GPI::4".
        /// </summary>
        public static string MakeGPIInputFormat(string devicePortName, int physicalNum, int logicalNum)
        {
            return devicePortName + "::" + physicalNum.ToString();

        }

        /// <summary>
        /// Increments the trailing number of a label and keeps its zero padding. "A007" gives
        /// "A008" and "A99" gives "A100". A label ending in a letter A–Y or a–y steps that letter
        /// ("RowA" to "RowB"), while any other last character appends "1" ("RowZ" to "RowZ1").
        /// Empty input returns "".
        /// </summary>
        public static string TextSequenceIncrement(string originalString)
        {
            if (String.IsNullOrEmpty(originalString))
                return "";
            string LeadingChars = null;
            string NumericChars = null;
            int   CountLeadingZeros = 0;
            // Scans right to left. CountLeadingZeros ends as the number of zeros directly after
            // the last non-digit: "A007" counts 2 because '7' resets to 0 and the two zeros add
            // up. "A10" ends at 0 because the '1' resets the count.
            for (int i = originalString.Length - 1; i >= 0; --i)
                {
                char ch = originalString[i];
                if ((ch < '0') || (ch > '9'))
                    {
                    // LeadingChars takes everything up to and including the last non-digit, and
                    // NumericChars takes the digits after it. For a label ending in a non-digit,
                    // NumericChars is "".
                    LeadingChars = originalString.Substring(0, i + 1);
                    NumericChars = originalString.Substring(i + 1);
                    break;
                    }
                else if (ch == '0')
                    {
                    ++CountLeadingZeros;
                    }
                else
                    {
                    CountLeadingZeros = 0;
                    }
                }
            // NumericChars is null when the loop never broke (the input is all digits) and "" when
            // the last character is not a digit. Both cases come here.
            if (String.IsNullOrEmpty(NumericChars))
                {
                if (String.IsNullOrEmpty(LeadingChars))
                    {
                    if (String.IsNullOrEmpty(originalString))
                        {
                        return LeadingChars + "1";
                        }
                    else
                        {
                        // All-digit input: "007" gives "008" and "42" gives "43". Digit strings
                        // beyond Int32 range make Convert.ToInt32 throw OverflowException.
                        NumericChars = originalString;
                        int numVal = Convert.ToInt32(NumericChars);
                        return String.Format("{0}{1:D" + (CountLeadingZeros > 0 ? NumericChars.Length.ToString() : "") + "}", LeadingChars, numVal + 1);
                        }
                    }
                else
                    {
                    char lastChar = LeadingChars[LeadingChars.Length - 1];
                    String lastCharString = LeadingChars.Substring(0, LeadingChars.Length - 1);
                    // The upper bounds are strict, so 'Z' and 'z' are not stepped and fall to the
                    // "1" append.
                    if ((lastChar >= 'A' && lastChar < 'Z') || (lastChar >= 'a' && lastChar < 'z'))
                        {
                        return lastCharString + (Char) (lastChar + 1);
                        }
                    else
                        {
                        return LeadingChars + "1";
                        }
                    }
                }
            else
                {
                int numVal = Convert.ToInt32(NumericChars);
                // The pad width is the original digit count only when padding zeros were seen.
                // "A009" uses D3 and gives "A010", while "A10" uses plain D and gives "A11". A
                // count that outgrows the width just widens, as "A09" gives "A10".
                return String.Format("{0}{1:D" + (CountLeadingZeros > 0 ? NumericChars.Length.ToString() : "") + "}", LeadingChars, numVal + 1);
                }
            }
        /// <summary>
        /// Strips only leading '0' characters: "0070" gives "70". An all-zero string such as "000",
        /// an empty string and null all give "".
        /// </summary>
        public static string RemoveLeadingZeros(string s)
        {
            if (s == "" || s == null)
                return "";
            int i = 0;
            while (i < s.Length && s[i] == '0')
            {
                ++i; // skip over zeros
            }
            if (i < s.Length)
                return s.Substring(i);
            else
                return "";
        }
        /// <summary>
        /// Returns MeasureString's width less a right-hand margin found by drawing. The text plus
        /// "|" is drawn into a 32×1 white strip, shifted left by the measured width and up by half
        /// the font height. The scan then walks from column 31 leftward and subtracts one per
        /// column until it meets a pixel whose red channel is not 255, counting that column too.
        /// </summary>
        public static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            Bitmap bitmap = new Bitmap(32, 1, graphics);
            SizeF bitmap_size = graphics.MeasureString(text, font);
            Graphics g = Graphics.FromImage(bitmap);
            int baseLevel = (int)bitmap_size.Width;
            if (g != null)
            {
                g.Clear(Color.White);
                // The y offset uses integer division of font.Height before the cast, so the
                // one-pixel row cuts through about the middle of the glyphs.
                g.DrawString(text + "|", font, Brushes.Black, (float)(32 - baseLevel), (float)(-font.Height / 2));
                for (int i = 31; i >= 0; --i)
                {
                    --baseLevel;
                    if (bitmap.GetPixel(i, 0).R != 255)
                    {
                        break;
                    }
                }
            }
            return baseLevel;
        }


        /// <summary>
        /// Splits only on '\\', so "C:\\a\\f.txt" gives "f.txt". Forward slashes are not treated as
        /// separators, and text with no backslash comes back whole.
        /// </summary>
        public static string GetFileName(string fullPathToFile)
        {
            string filename;
            int s = fullPathToFile.LastIndexOf('\\');
            if (s >= 0)
            {
                filename = fullPathToFile.Substring(s + 1);
            }
            else
            {
                filename = fullPathToFile;
            }
            return filename;
        }

        /// <summary>
        /// Expects a folder path with a trailing backslash and drops its last character first, so
        /// "C:\\a\\b\\" gives "b". Without the trailing backslash, "C:\\a\\b" loses the 'b' and
        /// gives "". Empty input gives "".
        /// </summary>
        public static string GetTargetFolderName(string fullPathToFile)
        {
            if (fullPathToFile.Length == 0)
            {
                return "";
            }
            string directory = fullPathToFile.Remove(fullPathToFile.Length - 1);
            int s = directory.LastIndexOf('\\');
            if (s >= 0)
            {
                return directory.Substring(s + 1);
            }

            return "";
        }

        /// <summary>
        /// Splits on delim first and then decodes "\\" followed by two hex digits into that
        /// character in each field. Because the split comes first, an escaped delimiter stays
        /// inside its field. "a\\41b" gives "aAb". Escapes that are not complete are kept
        /// literally: "\\4x" stays "\\4x" and "\\z" stays "\\z".
        /// </summary>
        public static string[] SplitStringByDelimiter(string s, char delim)
        {
            string[] arr = s.Split(delim);
            string hexByte = "";
            string mixedString = "";

            string mid;

            int state = 0;

            // '\' - escape character, followed by two hex digits
            for (int i = 0; i < arr.Length; ++i)
            {
                mid = arr[i];

                // The state, the pending escape text and the output are reset per field, so an
                // escape never carries across a delimiter.
                state = 0;
                mixedString = "";
                hexByte = "";
                for (int c = 0; c < mid.Length; ++c)
                {
                    switch (state)
                    {
                        case 0:
                            {   // Scanning for escape character
                                if (mid[c] == '\\')
                                {
                                    hexByte += mid[c];
                                    state = 1;
                                }
                                else
                                {
                                    mixedString += mid[c];
                                }
                            }
                            break;
                        case 1:
                            {   // Attempting to read an integer after escape character, but may fail...
                                if ((mid[c] >= '0' && mid[c] <= '9')
                                    || (mid[c] >= 'a' && mid[c] <= 'f')
                                    || (mid[c] >= 'A' && mid[c] <= 'F'))
                                {
                                    hexByte += mid[c];
                                    state = 2;
                                }
                                else
                                {
                                    // Stepping c back makes the next pass rescan the same
                                    // character in state 0. A second backslash therefore starts a
                                    // new escape: "\\\\41" gives "\\A".
                                    --c;
                                    mixedString += hexByte;
                                    hexByte = "";
                                    state = 0;
                                }
                            }
                            break;
                        case 2:
                            {   //  Accumulating digits after escape
                                if (!((mid[c] >= '0' && mid[c] <= '9')
                                    || (mid[c] >= 'a' && mid[c] <= 'f')
                                    || (mid[c] >= 'A' && mid[c] <= 'F')))
                                {
                                    --c; // Process previous character on next iteration
                                    mixedString += hexByte;
                                    hexByte = "";
                                    state = 0;
                                }
                                else
                                {
                                    hexByte += mid[c];
                                    // hexByte is now the backslash plus two digits. Characters 1–2
                                    // are parsed as hex and added as one char, so "\\7E" adds '~'.
                                    int convVal = int.Parse(hexByte.Substring(1, 2), NumberStyles.HexNumber);
                                    mixedString += ((char)convVal).ToString();
                                    hexByte = "";
                                    state = 0;
                                }
                            }
                            break;
                    }
                }

                // An escape cut off by the end of the field, such as "ab\\" or "ab\\4", is added
                // as-is.
                if (state != 0)
                {
                    mixedString += hexByte;
                }
                arr[i] = mixedString;
            }
            return arr;
        }

        /// <summary>
        /// Stops the control from repainting until ResumeDrawing is called. Reading Handle creates
        /// the window handle if it does not exist yet.
        /// </summary>
        static public void SuspendDrawing(Control parent)
                {
                Utils.SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
                }

        /// <summary>
        /// Turns repainting back on and calls Refresh, because changes made while drawing was off
        /// are not painted on their own.
        /// </summary>
        static public void ResumeDrawing(Control parent)
                {
                Utils.SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
                parent.Refresh();
                }
        /// <summary>
        /// Returns the element equal to value by ordinal == comparison, or null if none is. A null
        /// value matches a null element.
        /// </summary>
        public static string FindString(string[] str, string value)
        {
            foreach (string i in str)
            {
                if (i == value)
                    return i;
            }
            return null;
        }
        /// <summary>
        /// Returns the first string in str1 that is not in str2, otherwise the first in str2 that
        /// is not in str1, otherwise null. Only membership is compared, so ["a","a"] against ["a"]
        /// gives null.
        /// </summary>
        public static string FindString(List<string> str1, List<string> str2)
        {
            foreach (string s in str1)
                {
                if (!str2.Contains(s))
                    {
                    return s;
                    }
                }
            foreach (string s in str2)
                {
                if (!str1.Contains(s))
                    {
                    return s;
                    }
                }

            return null;
        }

        public static bool StringIsPopulated(string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Ordinal case-insensitive comparison. str1 must not be null or the call throws
        /// NullReferenceException, while a null str2 just gives false.
        /// </summary>
        public static bool StringIsEqual(string str1, string str2)
        {
            return str1.Equals(str2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool StringNotEqual(string str1, string str2)
        {
            return (str1.Equals(str2, StringComparison.OrdinalIgnoreCase) == false);
        }


        /// <summary>
        /// Null or empty paths give false. The others go through Path.GetFullPath, which resolves
        /// relative paths against the current directory, and lose their trailing backslashes before
        /// a case-insensitive compare. "C:\\A\\" equals "c:\\a". Any exception from GetFullPath
        /// gives false.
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
                string fullpath1 = System.IO.Path.GetFullPath(path1).TrimEnd('\\');
                string fullpath2 = System.IO.Path.GetFullPath(path2).TrimEnd('\\');

                return (String.Compare(fullpath1, fullpath2, StringComparison.InvariantCultureIgnoreCase) == 0);
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the part after the last backslash, along with the backslash: "C:\\a\\f.txt" gives
        /// "C:\\a". A path with no backslash gives "".
        /// </summary>
        public static string GetDirectoryWithoutTrailingBackslash(string fullPathToFile)
        {
            string directory;
            int s = fullPathToFile.LastIndexOf('\\');
            if (s >= 0)
            {
                directory = fullPathToFile.Substring(0, s);
            }
            else
            {
                directory = "";
            }
            return directory;
        }

        /// <summary>
        /// Keeps the last backslash: "C:\\a\\f.txt" gives "C:\\a\\". A path with no backslash gives
        /// "".
        /// </summary>
        public static string GetDirectoryWithTrailingBackslash(string fullPathToFile)
        {
            string directory;
            int s = fullPathToFile.LastIndexOf('\\');
            if (s >= 0)
            {
                directory = fullPathToFile.Substring(0, s + 1);
            }
            else
            {
                directory = "";
            }
            return directory;
        }

        /// <summary>
        /// Only the file-name part of filename is kept, so ("C:\\a\\", "x\\y.txt") gives
        /// "C:\\a\\y.txt". A relative path is resolved to a full one, and any exception returns "".
        /// </summary>
        public static string ConcatenatePathAndFile(string path, string filename)
        {
            try
            {
                return System.IO.Path.GetFullPath(path).TrimEnd('\\') + "\\" + System.IO.Path.GetFileName(filename);
            }
            catch (Exception )
            {
                return "";
            }
        }

        /// <summary>
        /// The result always ends in exactly one backslash, since both parts are trimmed first:
        /// ("C:\\a", "b\\") gives "C:\\a\\b\\". Any exception returns "".
        /// </summary>
        public static string ExtendPath(string basePath, string subPath)
        {
            try
            {
                return System.IO.Path.GetFullPath(basePath).TrimEnd('\\') + "\\" + subPath.TrimEnd('\\') + "\\";
            }
            catch (Exception )
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the shared prefix of two strings, so "Cam1" and "Cam2" give "Cam". It returns
        /// null when the first characters differ, or when the prefix covers the shorter string,
        /// which includes equal strings and "Cam" with "Cam1".
        /// </summary>
        public static string getCommonName(string s1, string s2)
        {
            int minLength = Math.Min(s1.Length, s2.Length);
            int i = 0;
            while (i < minLength)
            {
                if (s1[i] != s2[i])
                    break;
                ++i;
            }
            if (i == 0)
                return null;
            if (i == minLength)
                return null;
            return s1.Substring(0, i);
        }

        public static string getIPOctet(string IPaddress, int n)
        {
            if (n < 0 || n >= 4)
                return "";
            return IPaddress.Split('.')[n];
        }

        /// <summary>
        /// Returns its argument as is.
        /// </summary>
        public static string GetQuotedName(string s)
        {
            return s;
        }

        /// <summary>
        /// The compiler supplies the caller's line number when the argument is omitted. The result
        /// is text, for passing as the line argument of the log writers.
        /// </summary>
        public static string __LINE__([CallerLineNumber] int lineNumber = 0)
        {
            return lineNumber.ToString();
        }

        /// <summary>
        /// The compiler supplies the caller's source path when the argument is omitted.
        /// </summary>
        public static string __FILE__([CallerFilePath] string fileName = "")
        {
            return fileName;
        }

        /// <summary>
        /// The compiler supplies the calling member's name when the argument is omitted. Passing a
        /// value explicitly, as LogSSHIntrusion does, overrides it.
        /// </summary>
        public static string __FUNCTION__([CallerMemberName] string memberName = "")
        {
            return memberName;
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

        public static void WriteDebugOutput01(string msg)
        {
        }

        public static void WriteDebugOutput02(string msg)
        {
        }

        public static void WriteDebugOutput03(string msg)
        {
        }

        public static void WriteDebugOutput04(string msg)
        {
        }
        /// <summary>
        /// Needs Config.LiveEditLogEnable and bit 0x0010 of Config.LiveEditLogVerbosityBitMap. Each
        /// entry starts on a new line as "h:mm:ss tt [threadId] msg", e.g. "3:07:12 PM [9] text".
        /// </summary>
        public static void WriteDebugOutput06(string msg)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0010) == 0)
                return;
            AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);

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
        /// A VerbosityBitmap of 0 skips the mask test, so the message is written whenever logging
        /// is enabled. A non-zero mask needs at least one bit in common with
        /// Config.LiveEditLogVerbosityBitMap. A space is appended after msg so that consecutive
        /// non-newline calls stay apart.
        /// </summary>
        public static void WriteDebugOutput12(string msg, int VerbosityBitmap = 0x00, bool newline = true, bool enable = true)
        {
            if (!enable)
                return;
            if (!Config.LiveEditLogEnable)
                return;
            if (VerbosityBitmap != 0 && ((Config.LiveEditLogVerbosityBitMap & VerbosityBitmap) == 0))
                return;
            AppendToDebugFile(((newline == true) ? System.Environment.NewLine : "") + msg + " ");
        }

        /// <summary>
        /// Writes "msg function line" and then the current stack trace on its own line, each
        /// through the simpler overload. Because both calls repeat the same gates, the trace
        /// appears exactly when the header does.
        /// </summary>
        public static void WriteDebugOutput12(string msg, string fuction, string line, int VerbosityBitmap = 0x00, bool stackTrace = false, bool newline = true, bool enable = true)
        {
            if (!enable)
                return;
            if (!Config.LiveEditLogEnable)
                return;
            if (VerbosityBitmap != 0 && ((Config.LiveEditLogVerbosityBitMap & VerbosityBitmap) == 0))
                return;

            WriteDebugOutput12(msg + " " + fuction + " " + line, VerbosityBitmap, newline, enable);
            WriteDebugOutput12(new StackTrace().ToString(), VerbosityBitmap);
        }

        public static void WriteDebugOutput14(string msg)
        {
        }

        public static void WriteDebugOutput15(string msg, int unused)
        {
        }

        /// <summary>
        /// Gated on bit 0x0020. With newline false (the default) msg is appended as-is with no time
        /// or thread prefix, so it continues the previous entry.
        /// </summary>
        public static void WriteDebugOutput16(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0020) == 0)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        /// <summary>
        /// Same as WriteDebugOutput16 but gated on bit 0x0040.
        /// </summary>
        public static void WriteDebugOutput17(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0040) == 0)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        /// <summary>
        /// Has no LiveEdit gate, so it writes whenever Config.EnableFileWrites allows file writes.
        /// </summary>
        public static void WriteDebugOutput18(string msg, bool newline = false)
        {
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        /// <summary>
        /// Same pattern, gated on bit 0x0080.
        /// </summary>
        public static void WriteDebugOutput19(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0080) == 0)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        /// <summary>
        /// Same pattern, gated on bit 0x0100.
        /// </summary>
        public static void WriteDebugOutput20(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0100) == 0)
                return;


            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        /// <summary>
        /// Same pattern, gated on bit 0x0200.
        /// </summary>
        public static void WriteDebugOutput21(string msg, bool newline = false)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0200) == 0)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput22(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput23(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput24(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput25(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput26(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput27(string msg, bool newline = false)
        {
            if (notUsed)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput28(string msg, bool newline = false)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput29(string msg, bool newline = false)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput30(string msg, bool newline = true)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput31(string msg, bool newline = true)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        public static void WriteDebugOutput32(string msg, bool newline = true)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput33(string msg, string function, string line, bool newline = true)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + function + " " + line + " " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput34(string msg, string function, string line, bool newline = true)
        {
            if (notUsed)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + function + " " + line + " " + msg);
            else
                AppendToDebugFile(msg);
        }
        public static void WriteDebugOutput35(string msg, string function, string line, bool newline = true)
        {
            if (notUsed)
                return;
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x0400) == 0)
                return;

            WriteDebugOutput36(msg, function, line, newline);
        }

        /// <summary>
        /// Writes without any LiveEdit gate, adding function and line before msg in the timestamped
        /// form.
        /// </summary>
        public static void WriteDebugOutput36(string msg, string function, string line, bool newline = true)
        {
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + function + " " + line + " " + msg);
            else
                AppendToDebugFile(msg);
        }

        /// <summary>
        /// Gated on bit 0x0800. The thread id is padded to two digits with "D2", so thread 7 prints
        /// as "[07]".
        /// </summary>
        public static void WriteDebugOutput47(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x00000800) == 0)
                return;

            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + msg);
            else
                AppendToDebugFile(msg);
        }

        /// <summary>
        /// Gated on bit 0x1000. It joins function and line with '-', as in "Load-214 msg", and pads
        /// the thread id to two digits.
        /// </summary>
        public static void WriteDebugOutput49(string msg, string function, string line, bool newline = true)
        {
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & 0x00001000) == 0)
                return;
            if (newline)
                AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString("D2") + "] " + function + "-" + line + " " + msg);
            else
                AppendToDebugFile(msg);
        }

        /// <summary>
        /// Unlike WriteDebugOutput12, a VerbosityBitmap of 0 never passes here, because x &amp; 0
        /// is always 0. New entries begin with "\n" instead of Environment.NewLine, followed by a
        /// "LiveEntryTrace: " prefix.
        /// </summary>
        public static void WriteDebugOutput05(int VerbosityBitmap, bool newline, string msg, bool enable = true)
        {
            if (!enable)
                return;
            if (!Config.LiveEditLogEnable)
                return;
            if ((Config.LiveEditLogVerbosityBitMap & VerbosityBitmap) == 0)
                return;

            if (newline)
                AppendToDebugFile("\nLiveEntryTrace: " + msg);
            else
                AppendToDebugFile(msg);
        }
        /// <summary>
        /// Passes only the Config.EnableFileWrites gate. It writes a timestamped header, a line
        /// break and then the current stack trace as three separate appends.
        /// </summary>
        public static void WriteStackTraceForDebug(string msg)
        {
            StackTrace stackTrace = new StackTrace();
            AppendToDebugFile(System.Environment.NewLine + System.DateTime.Now.ToString("h:mm:ss tt") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + msg);
            AppendToDebugFile(System.Environment.NewLine);
            AppendToDebugFile(stackTrace.ToString());
        }
        /// <summary>
        /// The single sink for the debug writers. It appends to Config.DebugLogFilePath under
        /// debugFileLock, and File.AppendAllText creates the file if it is missing. An IOException,
        /// such as the file being held by another process, shows a message box. Other exception
        /// types are not caught here.
        /// </summary>
        public static void AppendToDebugFile(string msg, bool newline = false)
        {
            if (!Config.EnableFileWrites)
                return;
            try
            {
                lock (debugFileLock)
                {
                    if (newline)
                        System.IO.File.AppendAllText(Config.DebugLogFilePath, System.Environment.NewLine + msg);
                    else
                        System.IO.File.AppendAllText(Config.DebugLogFilePath, msg);
                }
            }
            catch (IOException )
            {
                var dlg = MessageBox.Show("Debug file in use: " + DebugLogPath, "Debug file in use", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }


        /// <summary>
        /// Shows the reminder box at most once per batch of error-log writes, because the flag is
        /// cleared before the box is shown. Nothing happens when Config.ErrorLogMessageBoxEnabled
        /// is off, and the flag is then left set.
        /// </summary>
        public static void checkErrorLog()
        {
            if (ErrorLogWritten && Config.ErrorLogMessageBoxEnabled)
            {
                ErrorLogWritten = false;
                var dlg = MessageBox.Show("Check Error Log for messages: " + Config.ErrorLogFilePath, "Error log", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Nothing is written when Config.SendCFGToRedis is set. Otherwise it goes through
        /// WriteErrorLog5, whose bit 0x20 is off in the default ErrorLogVerbosity of 0x280, so
        /// nothing is logged unless that field is changed.
        /// </summary>
        public static void LogSSHIntrusion(string s)
        {
            if (Config.SendCFGToRedis)
                return;
            WriteErrorLog5(__FUNCTION__("LogSSHIntrusion") + " " + s);

        }

        /// <summary>
        /// When the condition is false, the comment is logged with ErrorLogMode.ALL, which means a
        /// file line plus a message box.
        /// </summary>
        public static void Assume(bool condition, string comment, string function, string line)
        {
            if (condition) return;
            WriteErrorLogMessage(comment, function, line);
        }

        /// <summary>
        /// For a missing file it logs only to the error file, shows a "File not found" box and then
        /// calls Trace.WriteException. An existing file produces nothing.
        /// </summary>
        public static void ValidateFile(FileInfo fi, string msg, string function, string line)
        {
            if (!fi.Exists)
            {
                _WriteErrorLog(msg + "File not found:" + fi.FullName, function, line, ErrorLogMode.FILE);
                var dlg = MessageBox.Show(string.Format("File {0} does not exist ", fi.FullName), "File not found", System.Windows.Forms.MessageBoxButtons.OK);
                Trace.WriteException(null, false, false);
            }
        }
        /// <summary>
        /// Always writes to the file and shows a message box, since it passes ErrorLogMode.ALL.
        /// </summary>
        public static void WriteErrorLogMessage(string msg, string function, string line)
        {
            _WriteErrorLog(msg, function, line, ErrorLogMode.ALL);
        }
        /// <summary>
        /// _WriteErrorLog compares these with == rather than testing bits. MESSAGE or ALL shows a
        /// box, FSTACK adds a stack trace, and the file line is written for every mode, NONE
        /// included, so combined values such as FILE | FSTACK get neither extra.
        /// </summary>
        public enum ErrorLogMode { NONE = 0x00, FILE = 0x01, MESSAGE = 0x02, ALL = 0x03, STACKTRACE = 0x04, FSTACK = 0x08 };
        /// <summary>
        /// Ungated by ErrorLogVerbosity. Passing setExitFlag false writes ErrorLogWritten = false,
        /// which clears a reminder already pending from earlier writes.
        /// </summary>
        public static void WriteErrorLog(string msg, string function, string line, ErrorLogMode mode = ErrorLogMode.FILE, bool setExitFlag = true)
        {
            _WriteErrorLog(msg, function, line, mode, setExitFlag);
        }
        /// <summary>
        /// The numbered variants below gate on one ErrorLogVerbosity bit each: 1 on 0x01, 2 on
        /// 0x02, 3 on 0x04, 4 on 0x10, 5 on 0x20, 7 on 0x80 and 8 on 0x200.
        /// </summary>
        public static void WriteErrorLog1(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & 0x01) == 0)
                return;
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }
        public static void WriteErrorLog1(string msg, string function, string line, ErrorLogMode mode)
        {
            if ((ErrorLogVerbosity & 0x01) == 0)
                return;
            _WriteErrorLog(msg, function, line, mode);
        }
        public static void WriteErrorLog2(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & 0x02) == 0)
                return;
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }
        /// <summary>
        /// Writes msg without the function/line prefix that _WriteErrorLog adds.
        /// </summary>
        public static void WriteErrorLog2(string msg)
        {
            if ((ErrorLogVerbosity & 0x02) == 0)
                return;
            _WriteErrorLogFile(msg);
        }
        public static void WriteErrorLog3(string msg)
        {
            if ((ErrorLogVerbosity & 0x04) == 0)
                return;
            // The empty function and line still leave two leading spaces in the logged line.
            _WriteErrorLog(msg, "", "", ErrorLogMode.FILE);
        }
        public static void WriteErrorLog4(string msg, string function, string line, ErrorLogMode mode)
        {
            if ((ErrorLogVerbosity & 0x10) == 0)
                return;
            _WriteErrorLog(msg, function, line, mode);
        }
        public static void WriteErrorLog5(string msg)
        {
            if ((ErrorLogVerbosity & 0x20) == 0)
                return;
            _WriteErrorLogFile(msg);
        }
        public static void WriteErrorLog7(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & 0x80) == 0)
                return;
            _WriteErrorLog(msg, function, line, ErrorLogMode.FILE);
        }
        /// <summary>
        /// Uses MESSAGE mode, so a passing call both writes to the file and shows a message box.
        /// </summary>
        public static void WriteErrorLog8(string msg, string function, string line)
        {
            if ((ErrorLogVerbosity & 0x200) == 0)
                return;
            _WriteErrorLog(msg, function, line, ErrorLogMode.MESSAGE);
        }
        /// <summary>
        /// Writes "prefix:bytes function line " to the debug file, not the error log. The bytes are
        /// decoded as ASCII, so values above 0x7F appear as '?', and control characters below a
        /// space are shown as hex in angle brackets: {0x41, 0x0D} becomes "A&lt;0D&gt;".
        /// </summary>
        public static void WriteBytes(int verbosity, string prefixString, byte[] array, string function, string line, bool newline = false)
        {
            string bstring = "";
            var asciiBytes = Encoding.ASCII.GetChars(array);
            for (int i = 0; i < asciiBytes.Length; ++i)
            {
                if (asciiBytes[i] < ' ')
                {
                    bstring += "<" + string.Format("{0:X2}", (int)asciiBytes[i]) + ">";
                }
                else
                {
                    bstring += asciiBytes[i];
                }
            }
            AppendToDebugFile(string.Format("{0}:{1} {2} {3} ", prefixString, bstring, function, line), newline);

        }
        /// <summary>
        /// Gated on ErrorLogVerbosity bit 0x08, which is off in the default 0x280.
        /// </summary>
        public static void WriteBytes1(int verbosity, string prefixString, byte[] array, string function, string line, bool newline = false)
        {
            if ((ErrorLogVerbosity & 0x08) == 0)
                return;
            WriteBytes(verbosity, prefixString, array, function, line, newline);
        }
        /// <summary>
        /// Ungated, and always appends without a leading newline.
        /// </summary>
        public static void WriteBytes2(int verbosity, string prefixString, byte[] array, string function, string line)
        {
            WriteBytes(verbosity, prefixString, array, function, line);
        }

        /// <summary>
        /// Goes straight to the error file, ungated by ErrorLogVerbosity.
        /// </summary>
        public static void WriteStackTrace()
        {
            _WriteErrorLogFile(new StackTrace().ToString());
        }
        /// <summary>
        /// The file line is "function line msg ". The box uses msg as its text and "function:line"
        /// as its title, and MessageBox.Show blocks the calling thread until it is dismissed.
        /// </summary>
        static void _WriteErrorLog(string msg, string function, string line, ErrorLogMode mode, bool setExitFlag = true)
        {
            _WriteErrorLogFile(function + " " + line + " " + msg + " ", setExitFlag);
            if (mode == ErrorLogMode.MESSAGE || mode == ErrorLogMode.ALL)
            {
                var dlg = MessageBox.Show(msg, function + ":" + line, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            if (mode == ErrorLogMode.FSTACK)
            {
                WriteStackTrace();
            }
        }
        // Appends to Config.ErrorLogFilePath; creates the log file if it does not exist.
        static void _WriteErrorLogFile(string msg, bool flag = true)
        {
            if (!Config.EnableFileWrites)
                return;

            try
            {
                lock (debugFileLock)
                {
                    // Each entry starts on a new line as "[HH:mm:ss.ffff] " followed by the label
                    // from frmAbout.getVersionLabel() and then msg.
                    string s = System.Environment.NewLine;

                    s += System.DateTime.Now.ToString("[HH:mm:ss.ffff]") + " ";
                    s += frmAbout.getVersionLabel();
                    System.IO.File.AppendAllText(Config.ErrorLogFilePath, s + " " + msg);
                    // Set only after the append has succeeded, so a failed write does not trigger
                    // checkErrorLog's reminder.
                    ErrorLogWritten = flag;
                }
            }
            catch (Exception e)
            {
                // A failed write does not throw to the caller; the message and the exception text
                // go to Trace.Write1 instead.
                Trace.Write1(System.DateTime.Now.ToString("[HH:mm:ss.ffff]") + msg + " " + e.Message);
            }
        }

        /// <summary>
        /// Uppercase hex with no separators: {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
                {
                return BitConverter.ToString(ba).Replace("-", "");
                }
                
        /// <summary>
        /// Needs at least one character, because of '+', and only 0-9, a-f and A-F. "" gives false
        /// and "1aF" gives true.
        /// </summary>
        public static bool StringIsHex(string s)
        {
            Regex r = new Regex("^[0123456789abcdefABCDEF]+$");
            return r.IsMatch(s);
        }

        /// <summary>
        /// Matches only letters g–z in either case, so strings that contain a hex letter or digit
        /// fail: "gh" gives true, while "ag" and "g1" give false.
        /// </summary>
        public static bool StringIs3rdPartyGpioPort(string s)
        {
            Regex r = new Regex("^[g-zG-Z]+$");
            return r.IsMatch(s);
        }

        /// <summary>
        /// The delimiter is a regular expression, so "::" works literally but "." or "|" would need
        /// escaping.
        /// </summary>
        public static string[] SplitString(string s, string delimiter)
        {

            return Regex.Split(s, delimiter);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException if n is larger than the string.
        /// </summary>
        public static string StringLeft(string s, int n)
        {
            return s.Substring(0, n);
        }
        public static string StringMid(string s, int m, int n)
        {
            return s.Substring(m, n);
        }
        /// <summary>
        /// Counts from the first '\0', or from the end if there is none, but Substring keeps
        /// everything to the real end. "ABC\0xx" with n 2 gives "BC\0xx", and "ABCD" with n 1 gives
        /// "D".
        /// </summary>
        public static string StringRight(string s, int n)
        {
            int eol = s.IndexOf('\0');
            eol = (eol < 0) ? s.Length : eol;
            return s.Substring(eol - n);
        }

        /// <summary>
        /// Returns the text before the first '\0' and leaves src holding what follows it: "AB\0CD"
        /// gives "AB" and src becomes "CD". With includeTerminator the result is "AB\0". A src of
        /// exactly "\0" gives "" and stays unchanged. src must contain a '\0' when
        /// includeTerminator is false, otherwise Substring gets length -1 and throws.
        /// </summary>
        public static string ExtractTerminatedString(ref string src, bool includeTerminator=false)
        {
            if (src == null)
            {
                return "";
            }
            if (src == "\0")
            {
                return "";
            }
            int index = src.IndexOf('\0');
            String s = src.Substring(0, index + (includeTerminator ? 1 : 0));

            src = src.Substring(index + 1);
            return s;
        }
        /// <summary>
        /// Takes a fixed-length field and appends '\0' to the remainder, so "ABCD" with len 2 gives
        /// "AB" and src becomes "CD\0". That lets ExtractTerminatedString or StringRight find an
        /// end marker later.
        /// </summary>
        public static string ExtractEnumeratedString(ref string src, int len)
        {
            String s = src.Substring(0, len);

            src = src.Substring(len);
            src = src + '\0';
            return s;
        }


        /// <summary>
        /// Takes the AddressLen characters that end just before the final character, then cuts src
        /// down to one character via StringRight. "NAME0123X" with AddressLen 4 gives "0123" and
        /// src becomes "X". src must be longer than AddressLen, or "" is returned and src is left
        /// as it was.
        /// </summary>
        public static string ExtractUmdAddress(ref string src, int AddressLen)
        {
            if ((src.Length - AddressLen) < 1)
                return "";

            string s = StringMid(src, src.Length - AddressLen - 1, AddressLen);
            src = StringRight(src, 1);
            return s;

        }

        // Device name for oldstyle is unformatted and looks like:   
        // Alpha::MultiviewerHD3
        // 
        public static string ExtractDeviceName(string src)
        {
            // Returns the part after "::", or the whole string when there is none. Three or more
            // parts, as in "a::b::c", give "".
            string[] result = SplitString(src, "::");
            // InOut [0]::X
            // Device name [1]::Port name
            if (string.IsNullOrEmpty(src))
                return "";

            switch (result.Length)
            {
                case 0:
                     return "";
                case 1:
                    return SplitString(src, "::")[0];
                case 2:
                    return SplitString(src, "::")[1];
                default:
                    return "";
            }

        }

        // Device name for oldstyle is unformatted and looks like:   
        // Alpha::MultiviewerHD3
        // 
        public static string ExtractPortName(string src)
        {
            // Returns the part before "::", or the whole string when there is none. Three or more
            // parts give "".
            string[] result = SplitString(src, "::");
            // InOut [0]::X
            // Device name [1]::Port name
            if (string.IsNullOrEmpty(src))
                return "";

            switch (result.Length)
            {
                case 0:
                    return ""; 
                case 1:
                    return SplitString(src, "::")[0];
                case 2:
                    return SplitString(src, "::")[0];
                default:
                    return "";
            }
        }

        /// <summary>
        /// Parses the next len characters as hex and removes them, so "1Fxx" with len 2 gives 31
        /// and src becomes "xx". A non-hex character throws FormatException.
        /// </summary>
        public static int ExtractHexInteger(ref string src, int len)
        {
            int value = Int32.Parse(src.Substring(0, len), NumberStyles.HexNumber);
            src = src.Substring(len);
            return value;

        }
        /// <summary>
        /// Same as ExtractHexInteger but decimal: "07xx" with len 2 gives 7. A sign is accepted by
        /// NumberStyles.Integer.
        /// </summary>
        public static int ExtractDecimalByte(ref string src, int len)
        {
            int value = Int32.Parse(src.Substring(0, len), NumberStyles.Integer);
            src = src.Substring(len);
            return value;

        }

        public static void ExtractIpaddress(ref string src, out string ipAddress, out string ipPort)
        {

            int[] ipaddress = new int[4];
            ipaddress[0] = Int32.Parse(StringParse(ref src, 2), NumberStyles.HexNumber);
            ipaddress[1] = Int32.Parse(StringParse(ref src, 2), NumberStyles.HexNumber);
            ipaddress[2] = Int32.Parse(StringParse(ref src, 2), NumberStyles.HexNumber);
            ipaddress[3] = Int32.Parse(StringParse(ref src, 2), NumberStyles.HexNumber);
            ipAddress = string.Format("{0}.{1}.{2}.{3}", ipaddress[0], ipaddress[1], ipaddress[2], ipaddress[3]);
            if (src.Substring(0, 1) != ":")
                {
                ipPort = "";
                }
            else
                {
                StringParse(ref src, 1);
                int port = Int32.Parse(StringParse(ref src, 4), NumberStyles.HexNumber);
                ipPort = port.ToString();
                }
        }

        /// <summary>
        /// Name/number pair used only to seed the lookup tables. It is a plain class, separate from
        /// the generic KeyValuePair&lt;,&gt; struct.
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
        /// Basic consume step for the Extract* readers: it returns the first len characters and
        /// removes them from src, throwing if src is shorter than len.
        /// </summary>
        public static string StringParse(ref string src, int len)
        {
            string s = src.Substring(0, len);
            src = src.Substring(len);
            return s;
        }

        /// <summary>
        /// The digits 0–9 and the hex letters A–F map to 0–15 in either case. From G on, case
        /// matters: G–Z map to 16–35 and g–z to 36–55. The names are unique, because Dictionary.Add
        /// in ExtractInterfaceId throws on a duplicate.
        /// </summary>
        static KeyValuePair[] InterfaceIdinitTable = {
            new KeyValuePair( "0", 0),
            new KeyValuePair( "1", 1),
            new KeyValuePair( "2", 2),
            new KeyValuePair( "3", 3),
            new KeyValuePair( "4", 4),
            new KeyValuePair( "5", 5),
            new KeyValuePair( "6", 6),
            new KeyValuePair( "7", 7),
            new KeyValuePair( "8", 8),
            new KeyValuePair( "9", 9),
            new KeyValuePair( "A", 10),
            new KeyValuePair( "a", 10),
            new KeyValuePair( "B", 11),
            new KeyValuePair( "b", 11),
            new KeyValuePair( "C", 12),
            new KeyValuePair( "c", 12),
            new KeyValuePair( "D", 13),
            new KeyValuePair( "d", 13),
            new KeyValuePair( "E", 14),
            new KeyValuePair( "e", 14),
            new KeyValuePair( "F", 15),
            new KeyValuePair( "f", 15),
            new KeyValuePair( "G", 16),
            new KeyValuePair( "g", 36),
            new KeyValuePair( "H", 17),
            new KeyValuePair( "h", 37),
            new KeyValuePair( "I", 18),
            new KeyValuePair( "i", 38),
            new KeyValuePair( "J", 19),
            new KeyValuePair( "j", 39),
            new KeyValuePair( "K", 20),
            new KeyValuePair( "k", 40),
            new KeyValuePair( "L", 21),
            new KeyValuePair( "l", 41),
            new KeyValuePair( "M", 22),
            new KeyValuePair( "m", 42),
            new KeyValuePair( "N", 23),
            new KeyValuePair( "n", 43),
            new KeyValuePair( "O", 24),
            new KeyValuePair( "o", 44),
            new KeyValuePair( "P", 25),
            new KeyValuePair( "p", 45),
            new KeyValuePair( "Q", 26),
            new KeyValuePair( "q", 46),
            new KeyValuePair( "R", 27),
            new KeyValuePair( "r", 47),
            new KeyValuePair( "S", 28),
            new KeyValuePair( "s", 48),
            new KeyValuePair( "T", 29),
            new KeyValuePair( "t", 49),
            new KeyValuePair( "U", 30),
            new KeyValuePair( "u", 50),
            new KeyValuePair( "V", 31),
            new KeyValuePair( "v", 51),
            new KeyValuePair( "W", 32),
            new KeyValuePair( "w", 52),
            new KeyValuePair( "X", 33),
            new KeyValuePair( "x", 53),
            new KeyValuePair( "Y", 34),
            new KeyValuePair( "y", 54),
            new KeyValuePair( "Z", 35),
            new KeyValuePair( "z", 55)
        };
        /// <summary>
        /// Consumes one character and maps it through the table: "c" and "C" both give 12, "G"
        /// gives 16, "g" gives 36, and any character not in the table, such as '#', gives -1. An
        /// empty src throws in StringParse. The cache is filled on the first call.
        /// </summary>
        public static int ExtractInterfaceId(ref string src)
        {
            if (InterfaceIdLookup == null)
            {
                InterfaceIdLookup = new Dictionary<string, int>();
                foreach (KeyValuePair kvp in InterfaceIdinitTable)
                {
                    InterfaceIdLookup.Add(kvp.name, kvp.id);
                }
            }
            string s = StringParse(ref src, 1);

            if (!InterfaceIdLookup.ContainsKey(s))
            {
                return -1;
            }
            return InterfaceIdLookup[s];
        }

        /// <summary>
        /// Uppercase only: 0–9 map to 0–9 and A–Z to 10–35.
        /// </summary>
        static KeyValuePair[] StatusDeviceTypeInitTable = {
            new KeyValuePair( "0", 0),
            new KeyValuePair( "1", 1),
            new KeyValuePair( "2", 2),
            new KeyValuePair( "3", 3),
            new KeyValuePair( "4", 4),
            new KeyValuePair( "5", 5),
            new KeyValuePair( "6", 6),
            new KeyValuePair( "7", 7),
            new KeyValuePair( "8", 8),
            new KeyValuePair( "9", 9),
            new KeyValuePair( "A", 10),
            new KeyValuePair( "B", 11),
            new KeyValuePair( "C", 12),
            new KeyValuePair( "D", 13),
            new KeyValuePair( "E", 14),
            new KeyValuePair( "F", 15),
            new KeyValuePair( "G", 16),
            new KeyValuePair( "H", 17),
            new KeyValuePair( "I", 18),
            new KeyValuePair( "J", 19),
            new KeyValuePair( "K", 20),
            new KeyValuePair( "L", 21),
            new KeyValuePair( "M", 22),
            new KeyValuePair( "N", 23),
            new KeyValuePair( "O", 24),
            new KeyValuePair( "P", 25),
            new KeyValuePair( "Q", 26),
            new KeyValuePair( "R", 27),
            new KeyValuePair( "S", 28),
            new KeyValuePair( "T", 29),
            new KeyValuePair( "U", 30),
            new KeyValuePair( "V", 31),
            new KeyValuePair( "W", 32),
            new KeyValuePair( "X", 33),
            new KeyValuePair( "Y", 34),
            new KeyValuePair( "Z", 35)
        };
        /// <summary>
        /// When type1 is "/", type2 is parsed as hex, so ("/", "1A") gives 26. Otherwise type1 is
        /// looked up among uppercase letters and digits: "K" gives 20, while "k" or "AB" gives -1.
        /// type2 is used only in the "/" case.
        /// </summary>
        public static int ExtractStatusDeviceType(string type1, string type2)
        {
            if (StatusDeviceTypeLookup == null)
            {
                StatusDeviceTypeLookup = new Dictionary<string, int>();
                foreach (KeyValuePair kvp in StatusDeviceTypeInitTable)
                {
                    StatusDeviceTypeLookup.Add(kvp.name, kvp.id);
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

            return Int32.Parse(type2, NumberStyles.HexNumber);
        }

        //Utility function to compare dotted version numbers:
        public static int CompareVersions(string v1, string v2)
        {
            // Compares numeric components left to right and returns the first difference, so
            // "1.10" against "1.9" gives 1 (10 - 9). If all shared components match, the longer
            // string is greater: "1.0" against "1.0.0" gives -1, even though the extra component
            // is zero. A non-numeric component throws FormatException.
            int result;
            string[] version1 = v1.Split('.');
            string[] version2 = v2.Split('.');

            for (int i = 0; i < Math.Min(version1.Length, version2.Length); ++i)
            {
                if ((result = Convert.ToInt32(version1[i]) - Convert.ToInt32(version2[i])) != 0)
                {
                    return result;
                }
            }
            return version1.Length - version2.Length;
        }
        /// <summary>
        /// Runs five fixed comparisons and shows a failure box for each one whose sign is wrong. It
        /// returns nothing, so a caller learns of a failure only from the boxes.
        /// </summary>
        public static void CompareVersionsTest()
        {
            if (CompareVersions("1.0", "1.0") != 0)
            {
                CompareVersionsFail();
            }
            if (CompareVersions("1.0", "1.1") >= 0)
            {
                CompareVersionsFail();
            }
            if (CompareVersions("1.1", "1.0") <= 0)
            {
                CompareVersionsFail();
            }
            if (CompareVersions("1.0", "1.0.1") >= 0)
            {
                CompareVersionsFail();
            }
            if (CompareVersions("1.0.1", "1.0") <= 0)
            {
                CompareVersionsFail();
            }
        }
        public static void CompareVersionsFail()
        {
            MessageBox.Show("ComapareVersion() Test failed", "CompareVersion() Test", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

        }
        /// <summary>
        /// Returns false by reading a field of a new instance, so callers get false from a method
        /// call rather than from a constant expression.
        /// </summary>
        public static bool False()    // Used to stop objects from being swizzled in constructor for lack of other objects
        {
            Utils alwaysFalse = new Utils();
            return alwaysFalse.alwaysFalse;
        }
        volatile bool alwaysFalse = false;

    }

}
