/*
 * Lists the ways an array's non-null items can shift rightward into null slots while keeping their
 * order, and adds each arrangement to a caller-supplied list; Duplicate gives every swap its own
 * copy.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class CombinationGenerator<T>
    { 
        public static void Generate(List<T[]> combinations, T[] a, int pos)
        {
            combinations.Add(a);
 
            // startQ becomes the last non-null index up to pos; -1 or pos means nothing can move
            // right, so only a itself is kept.
            int startQ = -1;
            for (int i = 0; i <= pos; i++)
            {
                if (a[i] != null)
                    startQ = i;

            }
 
            if (startQ == pos || startQ == -1)
            {
                return;
            }
 
            // Example: [x, y, null] adds itself, then [x, null, y], whose recursion up to index 1
            // adds [null, x, y].
            for (int i = startQ + 1; i <= pos;i++ )
            {
                T[] temp = Duplicate(a);
 
                T swapTemp = temp[startQ];
                temp[startQ] = temp[i];
                temp[i] = swapTemp;
                if (startQ > 0)
                {
                    Generate(combinations, temp, i-1);
                }
                else
                {
                    combinations.Add(temp);
                }
 
            }
        }



 
        public static T[] Duplicate(T[] a)
        {
            T[] b = new T[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                b[i] = a[i];
            }
            return b;
        }
    }
}
