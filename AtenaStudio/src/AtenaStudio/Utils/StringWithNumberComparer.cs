/*
 * Compares two strings by walking both with separate indices. Where both positions start a run of
 * digits, the runs are compared as whole numbers; otherwise single characters are compared. The
 * first difference decides the order. Null sorts before any string.
 */
using System.Collections.Generic;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Orders texts the way people read numbers in them: runs of digits compare by value, the
    /// rest by character, so "Step 2" comes before "Step 10".
    /// </summary>
    public class StringWithNumberComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped, so "007" and "7" compare equal here. With no
                    // zeros left, a longer run is a larger number: "9" against "10" gives lengths
                    // 1 and 2, so the result is -1. Digits are never parsed, so runs of any length
                    // cannot overflow.
                    string a = x.Substring(si, i - si).TrimStart('0'), b = y.Substring(sj, j - sj).TrimStart('0');
                    if (a.Length != b.Length)
                        return a.Length.CompareTo(b.Length);
                    int c = string.CompareOrdinal(a, b);
                    if (c != 0)
                        return c;
                }
                else
                {
                    // Characters compare by UTF-16 code, so "B" sorts before "a".
                    int c = x[i].CompareTo(y[j]);
                    if (c != 0)
                        return c;
                    i++;
                    j++;
                }
            }
            // When one string runs out, the one with more left is greater. "Step" against "Step 2"
            // gives 0 against 2, so -1. "a007" against "a7" gives 0 against 0, so they compare
            // equal.
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
