/*
 * Holds one resource line of a job as filled by JobReader. The constants give names to three Type
 * codes.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Export
{
    public class Resource
    {
        public const int HUMAN = 1;
        public const int MATERIALS = 20;
        public const int MACHINERY = 70;

        public int Type;
        public double Norm;
        public double Price;
        public string Name;
        public string Code;
        public string Unit;
    }
}
