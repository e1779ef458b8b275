using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Comparers
{
    /// <summary>
    /// Compares texts chunk by chunk: runs of digits by their numeric value, other runs as text
    /// (ignoring case when asked), so "Beam 9" comes before "Beam 10".
    /// </summary>
    public class AlphanumComparatorFast<T> : IComparer<T>
    {
        private readonly bool _ignoreCase;

        public AlphanumComparatorFast(bool ignoreCase)
        {
            _ignoreCase = ignoreCase;
        }

        public int Compare(T x, T y)
        {
            string[] a = Regex.Split(Convert.ToString(x) ?? "", "([0-9]+)");
            string[] b = Regex.Split(Convert.ToString(y) ?? "", "([0-9]+)");
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                // Split puts the digit runs at the odd places.
                int result = i % 2 == 1
                    ? a[i].TrimStart('0').Length != b[i].TrimStart('0').Length
                        ? a[i].TrimStart('0').Length.CompareTo(b[i].TrimStart('0').Length)
                        : string.CompareOrdinal(a[i].TrimStart('0'), b[i].TrimStart('0'))
                    : string.Compare(a[i], b[i], _ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
                if (result != 0)
                {
                    return result;
                }
            }
            return a.Length.CompareTo(b.Length);
        }
    }
}
