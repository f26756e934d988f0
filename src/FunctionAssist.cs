using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using FunctionEvaluator;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Helpers of the expression editors (Function Assistant dialog and the expression cells of
    /// DynamicTableGridView): usage text of a function with one parameter highlighted, brace
    /// match highlighting in a rich text box, and switching a rich text box's repaint and
    /// change notifications off and on while it is being recoloured.
    /// </summary>
    public static class FunctionAssist
    {
        /// <summary>
        /// How the caret will move when the key being handled takes effect (the brace match is
        /// drawn for the position the caret is going to).
        /// </summary>
        public enum CursorPreprocess
        {
            NONE,
            LEFT,
            RIGHT,
            HOME,
            END
        }

        private const int WM_SETREDRAW = 0x000B;
        private const int WM_USER = 0x400;
        private const int EM_GETEVENTMASK = (WM_USER + 59);
        private const int EM_SETEVENTMASK = (WM_USER + 69);

        private static readonly Color BraceMatchColor = Color.FromArgb(65, 162, 225);
        private static readonly Color BraceUnmatchedColor = Color.Red;

        /// <summary>
        /// Event mask saved by the last StopRTFEditBoxRepaint.
        /// </summary>
        private static IntPtr _savedEventMask = IntPtr.Zero;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Stops painting and change notifications (TextChanged etc.) of the box; the event mask
        /// is kept for StartRTFEditBoxRepaint.
        /// </summary>
        public static void StopRTFEditBoxRepaint(RichTextBox box)
        {
            if (box == null || !box.IsHandleCreated)
                return;
            SendMessage(box.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            IntPtr mask = SendMessage(box.Handle, EM_GETEVENTMASK, IntPtr.Zero, IntPtr.Zero);
            if (mask != IntPtr.Zero)
                _savedEventMask = mask;
            SendMessage(box.Handle, EM_SETEVENTMASK, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Turns painting back on and restores the event mask: the given one, or else the one
        /// saved by StopRTFEditBoxRepaint (none saved leaves the mask as it is).
        /// </summary>
        public static void StartRTFEditBoxRepaint(RichTextBox box, IntPtr eventMask = default(IntPtr))
        {
            if (box == null || !box.IsHandleCreated)
                return;
            IntPtr mask = eventMask != IntPtr.Zero ? eventMask : _savedEventMask;
            if (mask != IntPtr.Zero)
                SendMessage(box.Handle, EM_SETEVENTMASK, IntPtr.Zero, mask);
            SendMessage(box.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
        }

        /// <summary>
        /// RTF of the function's call form, e.g. "NAME(a, b)", with parameter highlightIdx
        /// (0-based) in bold and colour; -1 (or an index past the last parameter) highlights none.
        /// </summary>
        public static string BuildRTFForFunction(FunctionDefEntry entry, int highlightIdx)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Tahoma;}}");
            sb.Append(@"{\colortbl ;\red" + BraceMatchColor.R + @"\green" + BraceMatchColor.G + @"\blue" + BraceMatchColor.B + ";}");
            sb.Append(@"\f0 ");
            if (entry != null)
            {
                sb.Append(EscapeRTF(entry.FunctionName)).Append("(");
                for (int i = 0; i < entry.Parameters.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    if (i == highlightIdx)
                        sb.Append(@"{\b\cf1 ").Append(EscapeRTF(entry.Parameters[i])).Append("}");
                    else
                        sb.Append(EscapeRTF(entry.Parameters[i]));
                }
                sb.Append(")");
            }
            sb.Append("}");
            return sb.ToString();
        }

        private static string EscapeRTF(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c == '\n')
                    sb.Append(@"\line ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    sb.Append(@"\u").Append((int)(short)c).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Caret position the brace match is drawn for.
        /// </summary>
        private static int CursorPosition(RichTextBox box, CursorPreprocess cursorPreprocess)
        {
            int pos = box.SelectionStart;
            switch (cursorPreprocess)
            {
                case CursorPreprocess.LEFT:
                    pos = Math.Max(0, pos - 1);
                    break;
                case CursorPreprocess.RIGHT:
                    pos = Math.Min(box.TextLength, pos + 1);
                    break;
                case CursorPreprocess.HOME:
                    pos = 0;
                    break;
                case CursorPreprocess.END:
                    pos = box.TextLength;
                    break;
            }
            return pos;
        }

        /// <summary>
        /// Evaluates the box's expression at the caret (moved as cursorPreprocess says) and
        /// recolours it: all text in the box's fore colour (the grid cell's colour when the box
        /// is a grid's editing control), the brace pair next to the caret in the match colour and
        /// bold, an unmatched brace next to the caret in red. The selection is kept, and repaint
        /// and change notifications are off while colouring. Returns the evaluation (function
        /// and parameter at the caret, brace closure).
        /// </summary>
        public static FuncExprEvaluator.FuncExprResult UpdateRTFExpressionBraceMatch(RichTextBox box, CursorPreprocess cursorPreprocess, DynamicTableGridView gridView = null)
        {
            if (box == null)
                return null;

            string text = box.Text;
            int cursorPos = CursorPosition(box, cursorPreprocess);
            List<FuncExprEvaluator.BraceMatchResult> braceMatches = new List<FuncExprEvaluator.BraceMatchResult>();
            FuncExprEvaluator.FuncExprResult result = FuncExprEvaluator.Evaluate(text, cursorPos, braceMatches);

            Color textColor = box.ForeColor;
            if (gridView != null && gridView.CurrentCell != null && gridView.EditingControl == box)
                textColor = gridView.CurrentCell.InheritedStyle.ForeColor;

            int selectionStart = box.SelectionStart;
            int selectionLength = box.SelectionLength;

            StopRTFEditBoxRepaint(box);
            try
            {
                // Not disposed: Mono's RichTextBox keeps the Font objects it is given.
                Font regular = new Font(box.Font, FontStyle.Regular);
                Font bold = new Font(box.Font, FontStyle.Bold);
                {
                    box.SelectAll();
                    box.SelectionColor = textColor;
                    box.SelectionFont = regular;

                    List<FuncExprEvaluator.BraceMatchResult> atCursor = FuncExprEvaluator.LocateBraceMatches(braceMatches, cursorPos);
                    if (atCursor != null && atCursor.Count > 0)
                    {
                        foreach (FuncExprEvaluator.BraceMatchResult bm in atCursor)
                        {
                            ColourChar(box, bm.OpenBraceIdx, BraceMatchColor, bold);
                            ColourChar(box, bm.CloseBraceIdx, BraceMatchColor, bold);
                        }
                    }
                    else
                    {
                        // A brace right at or before the caret that belongs to no pair.
                        foreach (int idx in new int[] { cursorPos, cursorPos - 1 })
                        {
                            if (idx >= 0 && idx < text.Length && (text[idx] == '(' || text[idx] == ')') && !InPair(braceMatches, idx))
                            {
                                ColourChar(box, idx, BraceUnmatchedColor, bold);
                                break;
                            }
                        }
                    }
                }
                box.Select(selectionStart, selectionLength);
            }
            finally
            {
                StartRTFEditBoxRepaint(box);
            }
            return result;
        }

        private static bool InPair(List<FuncExprEvaluator.BraceMatchResult> braceMatches, int idx)
        {
            foreach (FuncExprEvaluator.BraceMatchResult bm in braceMatches)
            {
                if (bm.OpenBraceIdx == idx || bm.CloseBraceIdx == idx)
                    return true;
            }
            return false;
        }

        private static void ColourChar(RichTextBox box, int idx, Color color, Font font)
        {
            if (idx < 0 || idx >= box.TextLength)
                return;
            box.Select(idx, 1);
            box.SelectionColor = color;
            box.SelectionFont = font;
        }

        /// <summary>
        /// With the caret just before an opening brace (or just after a closing one) that has a
        /// match, moves the caret to the other end of the pair: after its ')' or before its '('.
        /// Returns whether the caret moved.
        /// </summary>
        public static bool MoveCursorToMatchingBracePair(RichTextBox box)
        {
            if (box == null)
                return false;

            int pos = box.SelectionStart;
            List<FuncExprEvaluator.BraceMatchResult> braceMatches = new List<FuncExprEvaluator.BraceMatchResult>();
            FuncExprEvaluator.Evaluate(box.Text, pos, braceMatches);

            foreach (FuncExprEvaluator.BraceMatchResult bm in braceMatches)
            {
                if (bm.OpenBraceIdx == pos)
                {
                    box.Select(bm.CloseBraceIdx + 1, 0);
                    return true;
                }
                if (bm.CloseBraceIdx + 1 == pos)
                {
                    box.Select(bm.OpenBraceIdx, 0);
                    return true;
                }
            }
            return false;
        }
    }
}
