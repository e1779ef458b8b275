using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.ExplodeWall {
    /// <summary>
    /// Builds the distinct orderings of an array by swapping elements, each time into a fresh copy.
    /// It is used when splitting walls.
    /// </summary>
    public class CombinationGenerator<T> {
        /// <summary>
        /// Adds the array as given, then recurses on swapped copies with a smaller pos. Arrays
        /// already in the list are never changed, so the caller may keep them.
        /// </summary>
        public static void Generate(List<T[]> combinations, T[] a, int pos) {
            combinations.Add(a);
            // The index of leftmost element that can be swapped is pos-1.
            // We also need to make sure that we don't add existing permutations.
            // For that, we need to make sure that all values from the current
            // pos (included) are different.
            // A simple way to do that is to look for existing element starting
            // from the right of the array
            int start = -1;
            // The loop keeps the last non-null index up to pos, not the first. Null entries count
            // as "no element" and are never swapped as a start.
            for (int i = 0; i <= pos; i++) {
                if (a[i] != null) {
                    start = i;
                }
            }

            // if the pos element is the only different one, quit as all other
            // options have already been tired
            if (start == pos || start == -1) {
                return;
            }
            // here we only want to swap anything from start to pos. anything left
            // shouldn't move (otherwise we'd get something like "caba" from 
            // "aabc", if we swap "a" and "c" at position 0, which is a duplicate
            // of "cbaa" we've already seen
            for (int i = start + 1; i <= pos; i++) {
                // Each swap is done on a copy, because a was already added to the list.
                T[] b = Duplicate(a);
                T t = b[start];   //swap
                b[start] = b[i];
                b[i] = t;
                // At start 0 nothing further left can move, so the copy is added directly instead
                // of recursing.
                if (start > 0) {
                    Generate(combinations, b, i - 1);
                } else {
                    combinations.Add(b);
                    // add elements at pos-1 positions without calling generate
                    //can't swap any further into the array as can't leave elements
                    //at pos-1 or after unpermutated. In prior examples i would be
                    //an index that isn't reduced by a recursive call, so only index
                    //1 would evern be like this
                }
            }
        }
        public static T[] Duplicate(T[] a) {
            T[] b = new T[a.Length];
            for (int i = 0; i < a.Length; i++) {
                b[i] = a[i];
            }
            return b;
        }
    }


}
