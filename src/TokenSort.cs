using System;
using System.Collections.Generic;
using System.Text;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Table sorting on text split into tokens of digits and non-digits, so numbers inside names
    /// compare by value ("CAM2" before "CAM10"). Two methods (Config.TableSortMethod):
    /// - ordered sequence: the tokens are compared one after another from the left;
    /// - ordered group: names with the same text around their numbers are grouped together
    ///   first (text compared with every number as a placeholder), then ordered by their numbers
    ///   from the left, so "A10B" sorts before "A2C".
    /// Text compares without case; fully equal keys fall back to an ordinal comparison.
    /// </summary>
    public static class TokenSort
    {
        public static int Compare(string lhs, string rhs)
        {
            if (Config.TableSortMethod == TableSortMethods.BY_ORDERED_GROUP)
                return TokenSortCoreByOrderedGroup(lhs, rhs);
            return TokenSortCoreByOrderedSequence(lhs, rhs);
        }

        public static int TokenSortCoreByOrderedGroup(object lhs, object rhs)
        {
            int result;
            if (CompareNonText(lhs, rhs, out result))
                return result;

            List<string> lTokens = Tokenize(lhs.ToString());
            List<string> rTokens = Tokenize(rhs.ToString());

            result = string.Compare(TextPattern(lTokens), TextPattern(rTokens), StringComparison.OrdinalIgnoreCase);
            if (result != 0)
                return result;

            List<string> lNumbers = lTokens.FindAll(IsNumber);
            List<string> rNumbers = rTokens.FindAll(IsNumber);
            for (int i = 0; i < lNumbers.Count && i < rNumbers.Count; i++)
            {
                result = CompareNumbers(lNumbers[i], rNumbers[i]);
                if (result != 0)
                    return result;
            }
            result = lNumbers.Count.CompareTo(rNumbers.Count);
            if (result != 0)
                return result;

            return string.CompareOrdinal(lhs.ToString(), rhs.ToString());
        }

        public static int TokenSortCoreByOrderedSequence(object lhs, object rhs)
        {
            int result;
            if (CompareNonText(lhs, rhs, out result))
                return result;

            List<string> lTokens = Tokenize(lhs.ToString());
            List<string> rTokens = Tokenize(rhs.ToString());

            for (int i = 0; i < lTokens.Count && i < rTokens.Count; i++)
            {
                result = CompareTokens(lTokens[i], rTokens[i]);
                if (result != 0)
                    return result;
            }
            result = lTokens.Count.CompareTo(rTokens.Count);
            if (result != 0)
                return result;

            return string.CompareOrdinal(lhs.ToString(), rhs.ToString());
        }

        /// <summary>
        /// Nulls order first. Two values of the same comparable non-string type (numbers, bools,
        /// enums, dates) compare by their own CompareTo; everything else is compared as text.
        /// </summary>
        private static bool CompareNonText(object lhs, object rhs, out int result)
        {
            result = 0;
            if (lhs == null || rhs == null)
            {
                result = (lhs == null ? 0 : 1) - (rhs == null ? 0 : 1);
                return true;
            }
            if (!(lhs is string) && lhs is IComparable && lhs.GetType() == rhs.GetType())
            {
                result = ((IComparable)lhs).CompareTo(rhs);
                return true;
            }
            return false;
        }

        private static List<string> Tokenize(string s)
        {
            List<string> tokens = new List<string>();
            int start = 0;
            for (int i = 1; i <= s.Length; i++)
            {
                if (i == s.Length || char.IsDigit(s[i]) != char.IsDigit(s[start]))
                {
                    tokens.Add(s.Substring(start, i - start));
                    start = i;
                }
            }
            return tokens;
        }

        private static bool IsNumber(string token)
        {
            return token.Length > 0 && char.IsDigit(token[0]);
        }

        private static string TextPattern(List<string> tokens)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string token in tokens)
                sb.Append(IsNumber(token) ? "\u0001" : token);
            return sb.ToString();
        }

        /// <summary>
        /// A number sorts before text.
        /// </summary>
        private static int CompareTokens(string lhs, string rhs)
        {
            bool lNum = IsNumber(lhs);
            bool rNum = IsNumber(rhs);
            if (lNum && rNum)
                return CompareNumbers(lhs, rhs);
            if (lNum != rNum)
                return lNum ? -1 : 1;
            return string.Compare(lhs, rhs, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares digit strings by value without size limits ("007" equals "7" here).
        /// </summary>
        private static int CompareNumbers(string lhs, string rhs)
        {
            string l = lhs.TrimStart('0');
            string r = rhs.TrimStart('0');
            if (l.Length != r.Length)
                return l.Length.CompareTo(r.Length);
            return string.CompareOrdinal(l, r);
        }
    }
}
