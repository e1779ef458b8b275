/*
 * Derives width and height directions for an MEP curve from the coordinate system of its first
 * connector that has one. It returns them as a MepCurveWHVectors, with BasisX as the width and
 * BasisY as the height. Any failure gives null, including a curve with no connectors or no
 * connector with a coordinate system, so callers must check for null.
 * CorrectHeightAndOffsetVectors later copies the two stored vectors into the caller's height and
 * offset variables.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.InsertElements.InsertElements
{
    public static class MepCurveWidthHeightVectors
    {
        /// <summary>
        /// Read a actual MEPCurve and Align the offsetVector and heightVector for
        /// generation a topology for ceiling, wall or floor.
        /// </summary>
        /// <param name="mepCurve">MEPCurve from Revit MEP</param>
        /// <returns>WidthHeightVectors.</returns>
        public static MepCurveWHVectors GetMepCurveWHVectors(MEPCurve mepCurve)
        {
            try
            {
                List<Connector> cetList = Tallenex.Revit.LE.Extentions.MEP.Utilities.MEPSystemUtilities.GetConnectors(mepCurve);
                if (cetList != null && cetList.Count > 0)
                {
                    // First throws when no connector qualifies, and the catch below turns that
                    // into a null result.
                    Connector cet = cetList.First(x => (x != null && x.CoordinateSystem != null));
                    if (cet != null)
                    {
                        XYZ beamDirection = XYZ.BasisZ.Negate();
                        cet.CoordinateSystem.OfVector(beamDirection);
                        cet.CoordinateSystem.Inverse.OfVector(beamDirection);
                        // The connector system's BasisZ is not taken into the result.
                        MepCurveWHVectors whVectors = new MepCurveWHVectors(
                            cet.CoordinateSystem.BasisX, cet.CoordinateSystem.BasisY);

                        return whVectors;
                    }

                }
            }
            catch
            {
            }
            return null;
        }
    }
    

    /// <summary>
    /// Holds the two directions produced by GetMepCurveWHVectors; either one can be replaced
    /// through its setter.
    /// </summary>
    public class MepCurveWHVectors
    {
        private XYZ _widthVector;
        private XYZ _heigthVector;
        public XYZ HeigthVector
        {
            get
            {
                return _heigthVector;
            }
            set
            {
                _heigthVector = value;
            }
        }
        public XYZ WidthVector
        {
            get
            {
                return _widthVector;
            }
            set
            {
                _widthVector = value;
            }
        }
        public MepCurveWHVectors(XYZ widthVector
            , XYZ heigthVector)
        {
            _widthVector = widthVector;
            _heigthVector = heigthVector;
        }

        /// <summary>
        /// Both ref arguments are overwritten, the height from HeigthVector and the offset from
        /// WidthVector. The values the caller passed in are discarded, even when a stored vector is
        /// null.
        /// </summary>
        public void CorrectHeightAndOffsetVectors(ref XYZ heightVector, ref XYZ offsetVector)
        {
            try
            {
                heightVector = HeigthVector;
                offsetVector = WidthVector;
            }
            catch
            {

            }

        }
    }
}
