/*
 * Plain public-field holder pairing a material name with two separate identifiers.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class PelreLiaOpeningMaterial
    {
        public string Name;
        public Int32 Id;
        public string uId;
    }
}
