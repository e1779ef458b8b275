using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    /// <summary>
    /// What a hosted instance needs to be made again on another host: its type, point, flips and
    /// writable parameter values.
    /// </summary>
    public class FamilyInstanceInformation
    {
        public FamilySymbol familySymbol;
        private readonly List<ParameterInformation> parameters = new List<ParameterInformation>();

        public XYZ Location { get; }
        public bool FacingFlipped { get; }
        public bool HandFlipped { get; }
        public XYZ FacingOrientation { get; }

        public FamilyInstanceInformation(FamilyInstance fi)
        {
            familySymbol = fi.Symbol;
            Location = MyGeometry.GetLocationPointPoint(fi);
            FacingFlipped = fi.FacingFlipped;
            HandFlipped = fi.HandFlipped;
            FacingOrientation = fi.FacingOrientation;
            foreach (Parameter p in fi.Parameters)
            {
                if (!p.IsReadOnly)
                    parameters.Add(new ParameterInformation(p));
            }
        }

        /// <summary>
        /// Writes the kept values on the new instance, by name (its parameters are other objects).
        /// </summary>
        public void RestoreParameters(FamilyInstance fi)
        {
            foreach (ParameterInformation pi in parameters)
                pi.RestoreParameterByName(fi);
        }
    }
}
