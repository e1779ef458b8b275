/*
 * Holds a width and a height as public int fields; the two-argument constructor takes the width
 * first.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations
{
    public class SizeAc
    {

        public int Height;
        public int Width;
               public SizeAc() { }
        public SizeAc(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
