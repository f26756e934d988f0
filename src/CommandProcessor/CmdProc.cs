/*
 * Expands a cell-naming command into a list of names. A bare name yields itself. A prefix followed
 * by a start-end range, such as CAM1-16 or CAMA-D, yields one name per step. An optional [level]
 * after the range is appended to every generated name, and a comma list yields each piece with the
 * shared prefix put in front. ParseCommand walks the string once as a small state machine,
 * collecting a prefix, a start value, an end value and a level, then hands them to ValidateRange
 * and to one of the two GenerateNames overloads. Double-quoted text is taken literally, so spaces
 * or digits can sit inside the prefix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication.CommandProcessor
{
    public class CmdProc
    {
        /// <summary>
        /// RANGE is the starting state and covers prefix, range and level; the first comma moves
        /// parsing to SEPARATE, which it never leaves.
        /// </summary>
        enum ParseState { RANGE, SEPARATE };
        /// <summary>
        /// Stays NONE until the first character outside a leading quoted literal is read; a digit
        /// makes it NUMERIC and anything else ALPHA. Before the dash, a letter after digits or a
        /// digit after letters switches it and moves what was read into the prefix.
        /// </summary>
        enum RangeType { NONE, ALPHA, NUMERIC };

        // if not IsUpper and !IsLower, then it is numeric
        private bool IsUpper(char c)
        {
            // Only the ASCII letters A to Z count; accented or other Unicode capitals return
            // false.
            if (c >= 'A' && c <= 'Z') return true;
            return false;
        }

        /// <summary>
        /// ASCII a to z only, matching IsUpper, so the two together tell an ASCII letter from
        /// anything else.
        /// </summary>
        private bool IsLower(char c)
        {
            if (c >= 'a' && c <= 'z') return true;
            return false;
        }

        /// <summary>
        /// Returns true only when both ends are present and, for ALPHA, both are single letters
        /// with the start not after the end, ignoring case. Mixed-case pairs are compared by
        /// shifting the lowercase one by 32, the ASCII distance between a and A: for a-D, 'a' - 32
        /// is 'A', which is not after 'D', so it passes, while z-A fails. An end of more than one
        /// character, or a non-letter on either end, returns false.
        /// </summary>
        private bool ValidateRange(string minRange, string maxRange, RangeType rtype)
        {
            if(String.IsNullOrEmpty(minRange) || String.IsNullOrEmpty(maxRange))
                return false;

            if (rtype == RangeType.NUMERIC)
                return true;                // currently not checking ranges for numeric because one cell can be 001-16 but another cell can be 1-16

            if (rtype == RangeType.ALPHA && (minRange.Length == 1) && (maxRange.Length == 1))
            {
                if (IsLower(minRange[0]) && IsUpper(maxRange[0]))
                {
                    if ((minRange[0] - 32) <= maxRange[0]) // convert min upper and compare
                        return true;
                }
                else if (IsUpper(minRange[0]) && IsLower(maxRange[0]))
                {
                    if ((maxRange[0] - 32) >= minRange[0])  // convert max upper and compare
                        return true;
                }
                else if(IsUpper(minRange[0]) || IsLower(minRange[0]))
                {
                    // Reached only when the two ends share a case, so plain character order
                    // decides; a non-letter on the end side falls through to false.
                    if (IsUpper(maxRange[0]) || IsLower(maxRange[0]))
                    {
                        if (minRange[0] <= maxRange[0])
                            return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// On success returns true with cmdResult filled; on a syntax or range error returns false
        /// with errorMsg set and cmdResult left null. A null command gives an empty array, while an
        /// empty string gives one empty name, because the loop never runs and prefix plus minRange
        /// is returned. Example: CAM1-16 is read as prefix CAM, minRange 1 and maxRange 16, and
        /// expands to CAM1 through CAM16.
        /// </summary>
        public bool ParseCommand(string cmd, ref string[] cmdResult, ref string errorMsg)
        {
            int index = 0;
            List<String> separatedNames = new List<string>();
            string minRange = "";
            string maxRange = "";
            // Collects everything read before the character that last decided the range type;
            // minRange is moved into it each time the type is decided again.
            string prefix = "";
            // Text between [ and ], appended in brackets to every generated range name.
            string level = "";

            char nextChar;
            ParseState ps;
            RangeType rtype;
            // Set when a '-' is read; from then on, characters go to maxRange or level instead of
            // minRange.
            bool bHavePrefix;
            bool bSeparate;
            bool bLevel;
            // True only between [ and ]; bLevel stays true after ], so a second [ or trailing text
            // can be rejected.
            bool bLevelStarted;
            bool bLiteralString;

            cmdResult = null;
            errorMsg = null;

            ps = ParseState.RANGE;
            rtype = RangeType.NONE;

            bHavePrefix = false;
            bSeparate = false;          // true if comma also specified for separation
            bLevel = false;
            bLevelStarted = false;
            bLiteralString = false;

            if (cmd == null)
            {
                cmdResult = new string[0];
                return true;
            }

            for (index = 0; index < cmd.Length; index++)
            {
                nextChar = cmd[index];
                switch (ps)
                {
                case ParseState.RANGE:      // specifying a range
                    // A quote before any type is decided toggles literal mode. The closing quote
                    // lands here too, since rtype is still NONE, so quoted text stays in minRange
                    // and joins the prefix on the next character. Example: "Cam "1-3 gives Cam 1,
                    // Cam 2 and Cam 3.
                    if (rtype == RangeType.NONE && nextChar == '"')     // first char after range state is a quote
                    {
                        bLiteralString = !bLiteralString;               // enter literal string state
                        continue;
                    }
                    if (rtype == RangeType.NONE && !bLiteralString)    // first char after range state
                    {
                        if (nextChar >= '0' && nextChar <= '9')
                            rtype = RangeType.NUMERIC;
                        else
                            rtype = RangeType.ALPHA;

                        prefix += minRange;             // we found the alpha/num type after a prefix
                        minRange = nextChar.ToString();
                        continue;
                    }
                    
                    if (rtype != RangeType.NONE)         // we already have alpha or numeric determined
                    {
                        // Quoted text after the type is known goes straight into minRange, and the
                        // type is not re-decided, so digits or letters inside the quotes move
                        // nothing into the prefix.
                        if (bLiteralString)                 // we are in literal string state
                        {
                            if (nextChar == '"') // exit literal string state
                            {
                                bLiteralString = false;
                                continue;
                            }
                            minRange += nextChar.ToString();
                            continue;                       // continue while literal state
                        }
                        else
                        {
                            if (!bHavePrefix)      // we are not in literal string
                            {
                                if (nextChar >= '0' && nextChar <= '9')           // what we have is alpha followed by numeric or vice versa
                                {
                                    if (rtype == RangeType.ALPHA)
                                    {
                                        // we were in alpha mode, now transition to numeric mode
                                        // this could be the prefix + alpha_range followed by a numeric_range.  We make an assumption that its prefix + alpha_range
                                        prefix += minRange;
                                        minRange = nextChar.ToString();
                                        rtype = RangeType.NUMERIC;
                                        continue;
                                    }
                                    else
                                    {
                                        // Consecutive digits build the start number, so 1 then 6
                                        // gives 16.
                                        minRange += nextChar.ToString();
                                        continue;
                                    }
                                }
                                else if (nextChar == '-')  // this range sets the range type and is the only valid range type
                                {
                                    // The dash itself is not stored; it only switches later
                                    // characters to maxRange and level. The type is fixed from
                                    // here, so the end value must match it.
                                    bHavePrefix = true;
                                    continue;
                                }
                                else if (nextChar == ',')       // ending of first range
                                {
                                    // The first comma abandons range parsing: the prefix is kept
                                    // and each comma-separated piece that does not already start
                                    // with it is appended to it.
                                    separatedNames.Add(minRange);        // add to known range list
                                    minRange = "";
                                    bSeparate = true;                           // remember that we are using comma separated style
                                    ps = ParseState.SEPARATE;                   // go to comma separated parse state
                                    continue;
                                }
                                else if(nextChar == '"')    // start of literal string continuing a range
                                {
                                    bLiteralString = true;
                                    continue;
                                }
                                else if (nextChar == '[' || nextChar == ']')
                                {
                                    // Brackets before the dash are refused because a level only
                                    // applies to a range.
                                    errorMsg = "Level has been specified without a range";
                                    return false;
                                }
                                else
                                {
                                    // A non-digit after digits: the digits join the prefix and
                                    // this letter starts an ALPHA range. For example, CAM1A-D
                                    // gives prefix CAM1 and names CAM1A to CAM1D.
                                    if (rtype == RangeType.NUMERIC)         // known to not be alpha type.  Only other option is numeric
                                    {
                                        prefix += minRange;             // we found the alpha/num type after a prefix
                                        minRange = nextChar.ToString();
                                        rtype = RangeType.ALPHA;
                                    }
                                    else
                                    {
                                        // Each new letter pushes the previous one into the prefix,
                                        // so only the last letter before '-' is the range start:
                                        // in CAMA-D, C, A and M move into the prefix and A starts
                                        // the range.
                                        prefix += minRange;
                                        minRange = nextChar.ToString();
                                    }

                                    continue;
                                }
                            }
                            else
                            {
                                // After the dash, brackets are checked first: one [ ] pair is
                                // allowed, it must hold at least one character, and nothing may
                                // follow the closing ].
                                if (nextChar == '[')    // level specifier
                                {
                                    if (!bLevel)
                                    {
                                        bLevel = true;
                                        bLevelStarted = true;
                                        continue;
                                    }
                                    else
                                    {
                                        errorMsg = "Level has already been specified";
                                        return false;
                                    }
                                }
                                else if(nextChar == ']')
                                {
                                    if (bLevel && bLevelStarted)
                                    {
                                        bLevelStarted = false;
                                        if (level != "")
                                            continue;
                                        else
                                        {
                                            errorMsg = "No level was specified between [ and ]";
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        errorMsg = "Error while parsing closing ']' for level specifier";
                                        return false;
                                    }
                                }
                                else if(bLevel)
                                {
                                    // Inside brackets any character, including digits, letters or
                                    // '-', goes into the level.
                                    if (bLevelStarted)
                                    {
                                        level += nextChar.ToString();
                                        continue;
                                    }
                                    else
                                    {
                                        errorMsg = "Invalid characters after closing ']'";
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Characters after the dash and outside a level form the end
                                    // value and must keep the start's type. For ALPHA, any
                                    // non-digit, even a second '-', is appended, and
                                    // ValidateRange's single-letter check then rejects it.
                                    if (rtype == RangeType.ALPHA)   // first state was alpha and the rest must be alpha except the range step character (-)
                                    {
                                        if (nextChar >= '0' && nextChar <= '9')     // this is an error
                                        {
                                            errorMsg = "Mismatch of alpha/numeric types for starting and ending range";
                                            return false;
                                        }
                                        else
                                        {
                                            maxRange += nextChar.ToString();
                                            continue;
                                        }
                                    }
                                    else      // first state was numeric.  The rest must be numeric, except the range step character
                                    {
                                        if (nextChar >= '0' && nextChar <= '9')
                                        {
                                            maxRange += nextChar.ToString();
                                            continue;
                                        }
                                        else
                                        {
                                            errorMsg = "Mismatch of alpha/numeric types for starting and ending range";
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else        
                    {
                        // Reached only inside a leading quote, before any type is decided.
                        minRange += nextChar.ToString();        // literal string before the range type is known
                        continue;
                    }


                // comma separate state
                case ParseState.SEPARATE:

                    // In comma mode every character other than ',' is kept as is, including
                    // quotes, brackets and '-', so no ranges or levels are expanded here. An empty
                    // piece between two commas is added as an empty string.
                    if (nextChar != ',')
                        minRange += nextChar.ToString();
                    else
                    {
                        separatedNames.Add(minRange);
                        minRange = "";
                    }
                    continue;
                }
            }

            // Checked after the loop, so an unclosed quote in either state fails the whole
            // command.
            if (bLiteralString)
            {
                errorMsg = "Literal string \" \" not closed properly";      // Missing closing quote
                return false;
            }

            // The last piece has no trailing comma, so it is added here; an empty tail, as in 1,2,
            // is dropped.
            if (bSeparate && minRange != "")
                separatedNames.Add(minRange);

            if(bLevel && bLevelStarted)
            {
                errorMsg = "Level specifier not closed with ']'";
                return false;
            }

            if (!bSeparate)
            {                   
                // No dash was seen, so the whole input is one name; CAM gives just CAM.
                if (!bHavePrefix)       // this is no range type at all, not even comma
                {
                    cmdResult = new string[] { prefix + minRange };
                    return true;

                }
                else
                {
                    if (ValidateRange(minRange, maxRange, rtype))
                    {
                        cmdResult = GenerateNames(prefix, minRange, maxRange, rtype, level);
                        return true;
                    }
                    else
                    {
                        errorMsg = "Range validation failed.  An invalid range was specified";
                        return false;
                    }
                }
            }
            else
            {
                cmdResult = GenerateNames(prefix, separatedNames);
                return true;
            }
        }

        // given prefix and list return that list
        private string[] GenerateNames(string prefix, List<string> separatedNames)
        {
            string[] cmdResult = new string[separatedNames.Count];
            for (int index = 0; index < separatedNames.Count; index++)
            {
                string name = separatedNames[index].Trim();           // get rid of spaces before and after first and last outputs
                // Pieces are trimmed before the prefix test. With prefix CAM, the piece CAM2 is
                // kept as is while 3 becomes CAM3.
                cmdResult[index] = name.StartsWith(prefix) ? name : prefix + name;
            }
            return cmdResult;
        }

        /// <summary>
        /// Builds a composite format label from the prefix, a zero-padding width and the optional
        /// level, then fills one entry per step. Padding is taken from the start only when it
        /// begins with 0: 001-016 uses width 3 and gives 001 to 016, while 1-16 uses width 0 and
        /// adds no padding. Alpha ranges step through character codes in the case of the start
        /// letter.
        /// </summary>
        private string[] GenerateNames(string prefix, string startRange, string endRange, RangeType rtype, string level)
        {
            string[] cmdResult;
            int index;
            string label;

            int numCharsEachNum = 0;                    // the number of the digit placeholders {00}, {000}

            if (rtype == RangeType.NUMERIC)
            {
                int minNum, maxNum;
                minNum = Convert.ToInt32(startRange);
                maxNum = Convert.ToInt32(endRange);

                if (startRange[0] == '0')
                    numCharsEachNum = startRange.Length;


                label = prefix + "{0:d" + numCharsEachNum.ToString() + "}";
                if (level != "")
                {
                    label += "[" + level + "]";
                }

                // An end not above the start is read as the low digits of the start. As many
                // trailing digits of the start as the end has are split off, and numbers run from
                // them up to the end with the leading part kept. Example: 0301-10 gives leading
                // part 03, start 1, and names 0301 to 0310, while 5-5 gives the single name 5.
                if (maxNum <= minNum)
                {
                    int numCharsEachNumMaxModulo = maxNum.ToString().Length;
                    string range = startRange.Substring(startRange.Length - numCharsEachNumMaxModulo);
                    int modulo = Convert.ToInt32(range);
                    if (modulo <= maxNum)
                    {
                        cmdResult = new string[(maxNum - modulo) + 1];
                        string prefixValue = startRange.Substring(0, startRange.Length - range.Length);        // get the prefix.  Same as for prefix = startRange, e.g. 101 or MC01
                        string modularFormat = "{0}{1:d" + numCharsEachNumMaxModulo.ToString() + "}";            // eg, "{0}{1:d2}" for 0301 -> main prefix 03, modulo count is 2
                        for (int i = modulo; i <= maxNum; i++)
                        {
                            string modularValue = string.Format(modularFormat, prefixValue, i);                 // should give us eg 0301, 0302 for formatted string 03010302
                            // modularValue is already a string, so the d width in label does not
                            // pad it again; only the prefix and level are applied.
                            cmdResult[i - modulo] = string.Format(label, modularValue);
                        }
                    }
                    else
                    {
                        // When the start's low digits already exceed the end, the whole start
                        // becomes the leading part and 0 up to the end are appended unpadded. For
                        // example, 19-5 gives 190 through 195.
                        cmdResult = new string[maxNum + 1];
                        string prefixValue = startRange;            // start with eg 101, 102, 103 up to 120, or MC01 ... MC20
                        string modularFormat = "{0}{1}";
                        for (int i = 0; i <= maxNum; i++)
                        {
                            string modularValue = string.Format(modularFormat, prefixValue, i);             // eg 101, 102, 103 ... MC01, MC02, ... etc.
                            cmdResult[i] = string.Format(label, modularValue);
                        }
                    }
                }
                else
                {
                    // Ascending case: one entry per number, with the index shifted so the first
                    // name lands at position 0.
                    cmdResult = new string[maxNum - minNum + 1];
                    for (index = minNum; index <= maxNum; index++)
                    {
                        cmdResult[index - minNum] = string.Format(label, index);
                    }
                }
            }
            else        // alpha
            {
                int startIdx, finalIdx;

                // The size comes from the uppercase distance, so a mixed-case pair such as a-D
                // gives 4 entries. The loop below walks in the start letter's case, so a-D gives
                // a, b, c and d.
                cmdResult = new string[endRange.ToUpper()[0] - startRange.ToUpper()[0] + 1];

                if (IsUpper(startRange[0]))
                {
                    startIdx = startRange.ToUpper()[0];
                    finalIdx = endRange.ToUpper()[0];
                }
                else
                {
                    startIdx = startRange.ToLower()[0];
                    finalIdx = endRange.ToLower()[0];
                }
                label = prefix + "{0}";
                if (level != "")
                {
                    label += "[" + level + "]";
                }

                for (index = startIdx; index <= finalIdx; index++)
                {
                    cmdResult[index - startIdx] = string.Format(label, (char)(index));
                }
            }

            return cmdResult;
        }


    }
}
