/*
 * Holds a curve together with an offset that starts at zero; the class has no behaviour of its
 * own.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class ConcreteCantilever
    {
        public Curve Line { get; set; }
        public double Offset { get; set; } = 0.0;      
    }
}
