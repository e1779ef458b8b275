using System.Collections;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    /// <summary>
    ///     Compares strings chunk by chunk, comparing numeric chunks numerically
    ///     and other chunks alphabetically.
    /// </summary>
    public class AlphanumComparatorFast : IComparer
    {
        public int Compare(object x, object y)
        {
            // A non-string on either side compares as equal, so mixed or null items keep no
            // defined order.
            if (!(x is string s1)) return 0;


            if (!(y is string s2)) return 0;


            var len1 = s1.Length;
            var len2 = s2.Length;
            var marker1 = 0;
            var marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                var ch1 = s1[marker1];
                var ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                var space1 = new char[len1];
                var loc1 = 0;

                var space2 = new char[len2];
                var loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    // A chunk ends at the end of the string or when the digit/non-digit kind
                    // changes from the chunk's first character.
                    if (marker1 >= len1)
                        break;

                    ch1 = s1[marker1];
                } while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 >= len2)
                        break;

                    ch2 = s2[marker2];
                } while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                var str1 = new string(space1);
                var str2 = new string(space2);

                int result;

                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // Digit runs of any length, e.g. "99999999999", compare by significant
                    // length first, then digit by digit.
                    var thisNumericChunk = new string(space1, 0, loc1).TrimStart('0');
                    var thatNumericChunk = new string(space2, 0, loc2).TrimStart('0');
                    result = thisNumericChunk.Length != thatNumericChunk.Length
                        ? thisNumericChunk.Length.CompareTo(thatNumericChunk.Length)
                        : string.CompareOrdinal(thisNumericChunk, thatNumericChunk);
                }
                else
                {
                    // Non-numeric chunks use culture-sensitive string comparison. Example: "a2" vs
                    // "a10" gives chunks "a"="a", then 2 < 10, so "a2" sorts first.
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                    return result;
            }

            // When all compared chunks are equal, the shorter string sorts first.
            return len1 - len2;
        }
    }
}
