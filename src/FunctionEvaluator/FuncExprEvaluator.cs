using System;
using System.Collections.Generic;
using System.Linq;


namespace FunctionEvaluator
{
    /// <summary>
    /// Provides method to evaluate functional expressions 
    /// and a class to hold the evaluation results.
    /// </summary>
    public class FuncExprEvaluator
    {
        // Find the brace matches corresponding to the brace position
        public static List<BraceMatchResult> LocateBraceMatches(List<BraceMatchResult> braceMatchResults, int positionOfBrace)
        {
            // Returns null for a null list. Otherwise it returns the pairs whose '(' is at the
            // position or whose ')' is just before it, so pair (3,9) matches 3 and 10.
            List<BraceMatchResult> bm = null;
            if (braceMatchResults != null)
            {
                bm =
                       (from p in braceMatchResults
                        where
                            p.OpenBraceIdx == positionOfBrace ||
                            p.CloseBraceIdx + 1 == positionOfBrace
                        select p).ToList();
            }
            return bm;
        }



        /// <summary>
        /// Parses from position 0 with a fresh result as the root parent. cursorPos is a character
        /// offset into expression, and brace pairs found are appended to braceMatchResults when it
        /// is not null.
        /// </summary>
        public static FuncExprResult Evaluate(string expression, int cursorPos, List<BraceMatchResult> braceMatchResults)
        {
            int charIdx = 0;
            FuncExprResult result = new FuncExprResult();
            return Evaluate(true, cursorPos, expression, ref charIdx, "", result, braceMatchResults);
        }




        /// <summary>
        /// Recursive step. Each '(' recurses on the rest of the string. curPos is shared by ref
        /// across levels and always holds the absolute index in the full expression. charIdx is
        /// local to subExpr.
        /// </summary>
        private static FuncExprResult Evaluate(bool root, int controlCursorPos, string subExpr, ref int curPos, string parentFn, FuncExprResult parentResult,
            List<BraceMatchResult> braceMatchList)
        {
            FuncExprResult result = new FuncExprResult();
            int charIdx = 0;

            int localOpenBraceCharIdx = -1;

            FuncExprResult tmpResult = null;
            bool stopFlag = false, quoteOpen = false;

            // recorded whether or not non-whitespace character has been encountered 
            // since the last open brace character was encountered
            bool nonWhitespaceCharFound = false;

            result.ParentFunctionName = parentFn;

            // The parent function at the cursor is set only while parsing has not passed the
            // cursor.
            if (curPos > controlCursorPos)
            {
                // already past control cursor position, 
                // so unknown parent fn expression at cursor
            }
            else if (root)
            {
                result.ParentFunctionNameAtCursor = "";
            }
            else
            {
                result.ParentFunctionNameAtCursor = parentFn;
            }

            while (charIdx < subExpr.Length && !stopFlag)
            {
                result.CharactersProcessed++;
                switch (subExpr[charIdx])
                {
                    case '(':
                        nonWhitespaceCharFound = true;
                        if (quoteOpen)
                        {
                            // Inside quotes, braces and commas are kept as text instead of
                            // changing structure.
                            result.FunctionName += subExpr[charIdx];
                            break;
                        }
                        // open brace found, assume char position found so far indicate the function name
                        if (curPos < controlCursorPos)
                        {
                            result.FunctionNameAtCursorPrefix = "";
                            result.FunctionClosedAtCursor = false;
                        }

                        result.FunctionClosed = false;

                        result.LocalOpenBraceCharIdx = curPos;

                        localOpenBraceCharIdx = curPos;
                        tmpResult = null;
                        // A '(' as the last character does not recurse; its position is resolved
                        // after the loop as an unmatched open brace.
                        if (charIdx + 1 < subExpr.Length)
                        {
                            curPos++;

                            // A call passes its own name down as the parent. A bare '(' passes the
                            // enclosing parent on instead.
                            if (!String.IsNullOrEmpty(result.FunctionName))
                            {
                                tmpResult = Evaluate(false, controlCursorPos, subExpr.Substring(charIdx + 1),
                                    ref curPos, result.FunctionName, result, braceMatchList);
                            }
                            else
                            {
                                tmpResult = Evaluate(false, controlCursorPos, subExpr.Substring(charIdx + 1),
                                    ref curPos, result.ParentFunctionName, result, braceMatchList);
                            }

                            // Only a child's ')' sets FunctionClosed back to true on this level,
                            // through parentResult. If it is still false, the call was never
                            // closed and every level unwinds, returning the innermost result.
                            if (!result.FunctionClosed)
                            {
                                tmpResult.StopFlag = true;
                            }
                            if (tmpResult.StopFlag == true)
                            {
                                // The closed flags were written to this level as the child's
                                // parentResult, so they are copied onto the result being returned.
                                tmpResult.FunctionClosed = result.FunctionClosed;
                                tmpResult.FunctionClosedAtCursor = result.FunctionClosedAtCursor;

                                return tmpResult;
                            }

                            // The child's count includes its ')', so charIdx now points at that
                            // ')' and the increment below moves past it. For "f(a)", '(' is at 1,
                            // the child "a)" counts 2, and charIdx goes to 3, then 4.
                            charIdx += tmpResult.CharactersProcessed;
                            result.CharactersProcessed += tmpResult.CharactersProcessed;
                            // The child ended at ')', so this level's current function reverts to
                            // its parent's name.
                            if (tmpResult.CloseBraceCharIdx > -1)
                            {
                                if (result.ParentFunctionName != "")
                                {
                                    result.FunctionName = result.ParentFunctionName;
                                }
                                else
                                {
                                    result.FunctionName = "";
                                }
                                if (!String.IsNullOrEmpty(tmpResult.FunctionNameAtCursorPrefix))
                                {
                                    result.FunctionNameAtCursorPrefix = tmpResult.FunctionNameAtCursorPrefix;
                                }
                                // The cursor lies at or before that ')', so the child's at-cursor
                                // details describe the call being edited.
                                if (!String.IsNullOrEmpty(tmpResult.ParentFunctionNameAtCursor) && curPos >= controlCursorPos)
                                {
                                    result.ParentFunctionNameAtCursor = tmpResult.ParentFunctionNameAtCursor;
                                    result.FunctionClosedAtCursor = false;
                                    result.CurrentParameterIdx = tmpResult.CurrentParameterIdx;                                    
                                }
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(tmpResult.FunctionName))
                                {
                                    result.ParentFunctionName = "";
                                    result.FunctionName = tmpResult.FunctionName;
                                }
                                result.CurrentParameterIdx = tmpResult.CurrentParameterIdx;
                                if (!String.IsNullOrEmpty(tmpResult.FunctionNameAtCursorPrefix))
                                {
                                    result.FunctionNameAtCursorPrefix = tmpResult.FunctionNameAtCursorPrefix;
                                }
                                // The child ended without a ')', so its function and parameter
                                // index are taken and this level stops scanning.
                                stopFlag = true;
                                result.StopFlag = true;
                            }
                        }
                        break;
                    case ')':
                        nonWhitespaceCharFound = true;
                        // closing brace found, end of the argument list, return to the parent function call
                        // this then becomes the parent function call for the current level
                        if (quoteOpen)
                        {
                            result.FunctionName += subExpr[charIdx];
                            break;
                        }
                        if (curPos < controlCursorPos)
                        {
                            // cursor is after the closing brace pos, 
                            // so ignore FunctionNameAtCursorPrefix field
                            result.FunctionNameAtCursorPrefix = "";
                            // cursor is after the closing brace pos, 
                            // so mark function being worked out at cursor as closed
                            parentResult.FunctionClosedAtCursor = true;
                        }
                        // The caller checks this flag to decide whether to keep scanning or
                        // unwind.
                        parentResult.FunctionClosed = true;
                        // At the root a ')' has no '(' to pair with; it only clears the current
                        // name, and parsing continues.
                        if (root == true)
                        {
                            result.FunctionName = "";
                            result.FunctionNameAtCursorPrefix = "";
                            tmpResult = null;
                        }
                        else
                        {
                            result.CloseBraceCharIdx = curPos;

                            if (parentResult.LocalOpenBraceCharIdx > -1 && result.CloseBraceCharIdx > -1 && braceMatchList != null)
                            {
                                // Records absolute positions: the open brace comes from the parent
                                // level and the close brace is here. For "f(a)" the pair is (1,3).
                                braceMatchList.Add(new BraceMatchResult(parentResult.LocalOpenBraceCharIdx, result.CloseBraceCharIdx));
                            }
                            // can return immediately since the close brace must always mark the end of the current function call
                            return result;
                        }
                        break;

                    case ',':
                        nonWhitespaceCharFound = true;
                        if (quoteOpen)
                        {
                            result.FunctionName += subExpr[charIdx];
                            break;
                        }
                        if (curPos < controlCursorPos)
                        {
                            // cursor is after the separator pos, 
                            // so ignore FunctionNameAtCursorPrefix field
                            result.FunctionNameAtCursorPrefix = "";

                            // parameter separator found, so update current parameter index field
                            if (!root)
                            {
                                // Counts only commas before the cursor, and only inside a call.
                                // For "f(a,b" with the cursor at 5, the comma at 3 gives index 1.
                                result.CurrentParameterIdx++;
                            }
                        }
                        tmpResult = null;
                        result.FunctionName = "";
                        result.FunctionNameAtCursorPrefix = "";
                        // A comma starts a new argument, so the name and brace positions gathered
                        // so far are dropped.
                        result.OpenBraceCharIdx = result.CloseBraceCharIdx = localOpenBraceCharIdx = -1;
                        break;

                    case '"':
                        nonWhitespaceCharFound = true;
                        quoteOpen = !quoteOpen; //toggle open quote

                        if (curPos < controlCursorPos)
                        {
                            result.FunctionNameAtCursorPrefix = "";
                        }

                        break;
                    default:

                        tmpResult = null;

                        // Every other character is appended, spaces included, so "f (" yields the
                        // name "f ". Appending to a null name starts it with this character.
                        result.FunctionName += subExpr[charIdx];

                        localOpenBraceCharIdx = -1;

                        // Characters before the cursor build the prefix. Characters from the
                        // cursor on build the suffix until a brace, comma or quote is met. For
                        // "SUM(" with the cursor at 2, the prefix is "SU" and the suffix is "M".
                        if (curPos < controlCursorPos)
                        {
                            result.FunctionNameAtCursorPrefix += subExpr[charIdx];
                            nonWhitespaceCharFound = false;
                        }
                        else if (!nonWhitespaceCharFound)
                        {
                            result.FunctionNameAtCursorSuffix += subExpr[charIdx];
                        }


                        break;
                }

                charIdx++;
                curPos++;
            }

            // This level ended with an open brace still current. The child's full pair is
            // preferred, then the child's open brace, otherwise this '(' with no close (-1).
            if (localOpenBraceCharIdx > -1)
            {
                if (tmpResult != null)
                {
                    if (tmpResult.OpenBraceCharIdx > -1 && tmpResult.CloseBraceCharIdx > -1)
                    {
                        // inbetween brace pairs so shouldn't affect current brace positions
                        result.OpenBraceCharIdx = tmpResult.OpenBraceCharIdx;
                        result.CloseBraceCharIdx = tmpResult.CloseBraceCharIdx;
                    }
                    else if (tmpResult.CloseBraceCharIdx == -1)
                    {
                        // close brace not found for function named inside the current fn,
                        // so inside-fn row highlight is not processed
                        if (tmpResult.OpenBraceCharIdx > -1)
                        {
                            result.OpenBraceCharIdx = tmpResult.OpenBraceCharIdx;
                        }
                        result.CloseBraceCharIdx = -1;
                    }
                    else if (tmpResult.OpenBraceCharIdx == -1)
                    {
                        if (tmpResult.CloseBraceCharIdx > -1)
                        {
                            result.CloseBraceCharIdx = tmpResult.CloseBraceCharIdx;
                        }
                        result.OpenBraceCharIdx = localOpenBraceCharIdx;
                    }
                    else
                    {
                        result.OpenBraceCharIdx = localOpenBraceCharIdx;
                        result.CloseBraceCharIdx = -1;
                    }
                }
                else
                {
                    result.OpenBraceCharIdx = localOpenBraceCharIdx;
                    result.CloseBraceCharIdx = -1;
                }
            }


            return result;
        }


        /// <summary>
        /// -1 brace indexes mean no brace. FunctionClosed stays true until a '(' is seen at that
        /// level.
        /// </summary>
        public class FuncExprResult
        {
            private string _funcName;
            private string _funcNameAtCursorPrefix;
            private string _funcNameAtCursorSuffix;

            private string _parentFunction;
            private string _parentFunctionAtCursor;
            private int _localOpenBraceCharIdx = -1;

            private int _openBraceCharIdx = -1;

            private int _closeBraceCharIdx = -1;

            private int _curParamIdx = 0;

            private int _charProcessed = 0;

            private bool _stopFlag = false;

            private bool _funcClosed = true;

            private bool _funcClosedAtCursor = true;

            public string ParentFunctionName
            {
                get { return _parentFunction; }
                set { _parentFunction = value; }
            }

            public string ParentFunctionNameAtCursor
            {
                get { return _parentFunctionAtCursor; }
                set { _parentFunctionAtCursor = value; }
            }

            public string FunctionName
            {
                get { return _funcName; }
                set { _funcName = value; }
            }

            public string FunctionNameAtCursorPrefix
            {
                get { return _funcNameAtCursorPrefix; }
                set { _funcNameAtCursorPrefix = value; }
            }

            public string FunctionNameAtCursorSuffix
            {
                get { return _funcNameAtCursorSuffix; }
                set { _funcNameAtCursorSuffix = value; }
            }

            public bool FunctionClosed
            {
                get { return _funcClosed; }
                set { _funcClosed = value; }
            }

            public bool FunctionClosedAtCursor
            {
                get { return _funcClosedAtCursor; }
                set { _funcClosedAtCursor = value; }
            }

            public int CurrentParameterIdx
            {
                get { return _curParamIdx; }
                set { _curParamIdx = value; }
            }

            public int LocalOpenBraceCharIdx
            {
                get { return _localOpenBraceCharIdx; }
                set { _localOpenBraceCharIdx = value; }
            }

            public int OpenBraceCharIdx
            {
                get { return _openBraceCharIdx; }
                set { _openBraceCharIdx = value; }
            }

            public int CloseBraceCharIdx
            {
                get { return _closeBraceCharIdx; }
                set { _closeBraceCharIdx = value; }
            }

            public int CharactersProcessed
            {
                get { return _charProcessed; }
                set { _charProcessed = value; }
            }

            public bool StopFlag
            {
                get { return _stopFlag; }
                set { _stopFlag = value; }
            }
        }


        /// <summary>
        /// Absolute indexes of a '(' and its matching ')' within the whole expression.
        /// </summary>
        public class BraceMatchResult
        {
            private int _openBraceIdx = 0;
            public int OpenBraceIdx
            {
                get { return _openBraceIdx; }
            }
            private int _closeBraceIdx = 0;
            public int CloseBraceIdx
            {
                get { return _closeBraceIdx; }
            }
            public BraceMatchResult(int openIdx, int closeIdx)
            {
                _openBraceIdx = openIdx;
                _closeBraceIdx = closeIdx;
            }
        }
    }

}
