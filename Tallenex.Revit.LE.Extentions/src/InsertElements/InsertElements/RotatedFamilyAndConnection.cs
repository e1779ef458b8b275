/*
 * Keeps a family instance and picks its facing or hand vector, or that vector negated, as the
 * direction of its connection. It can then flip the instance so the connection points a requested
 * way. The constructor asks ElementInserRules once which vector to use and for a signed connection
 * angle, and caches both results, so later changes to the instance are not re-read. Both public
 * methods use the same sign rules, so their results stay consistent with each other.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertElements.InsertElements
{
    public class RotatedFamilyAndConnection
    {
        private FamilyInstance _fi;
        private double _connectionRotatedAngle;
        /// <summary>
        /// Stays true, and the angle stays 0, when the constructor gets null, so the facing branch
        /// is taken.
        /// </summary>
        private bool _flipFacing = true;

        public RotatedFamilyAndConnection(FamilyInstance fi)
        {
            _fi = fi;
            if (fi != null)
            {
                _flipFacing = ElementInserRules.FlipFacingOrHand(fi);
                _connectionRotatedAngle = ElementInserRules.GetConectionRotatedAngle(fi);
            }
        }

        public XYZ GetConnectionOrientation()
        {
            try
            {
                // In the facing branch an angle of 0 or more gives FacingOrientation and a
                // negative angle gives its negation. The hand branch instead treats 0 or less as
                // the positive side. A NaN angle matches no comparison and falls through to
                // FacingOrientation.
                if (_flipFacing)
                {
                    if (_connectionRotatedAngle >= 0) return _fi.FacingOrientation;
                    if (_connectionRotatedAngle < 0) return _fi.FacingOrientation.Negate();
                }
                else
                {
                    if (_connectionRotatedAngle <= 0) return _fi.HandOrientation;
                    if (_connectionRotatedAngle > 0) return _fi.HandOrientation.Negate();
                }
            }
            catch
            { }
            return _fi.FacingOrientation;
        }

        public void PointConnectorToDirection(XYZ direction)
        {
            try
            {
                if (_flipFacing)
                {
                    if (_connectionRotatedAngle >= 0)
                    {
                        // Flips only when direction is opposite to the current connection
                        // direction. For example, with facing (0,1,0) and angle 0.5, a direction
                        // of (0,-1,0) flips the instance, while (1,0,0) or (0,1,0) leaves it
                        // alone. AfterFlip runs only when the flip call reports success.
                        if (!direction.IsAlmostEqualTo(_fi.FacingOrientation) && direction.Negate().IsAlmostEqualTo(_fi.FacingOrientation))
                        {
                            bool flipped = _fi.flipFacing();
                            if (flipped) ElementInserRules.AfterFlip(_fi);
                        }
                    }
                    else if (_connectionRotatedAngle < 0)
                    {
                        if (!direction.IsAlmostEqualTo(_fi.FacingOrientation.Negate()) && direction.IsAlmostEqualTo(_fi.FacingOrientation))
                        {
                            bool flipped = _fi.flipFacing();
                            if (flipped) ElementInserRules.AfterFlip(_fi);
                        }
                    }
                }
                else
                {
                    if (_connectionRotatedAngle <= 0)
                    {
                        if (!direction.IsAlmostEqualTo(_fi.HandOrientation) && direction.Negate().IsAlmostEqualTo(_fi.HandOrientation))
                        {
                            bool flipped = _fi.flipHand();
                            if (flipped) ElementInserRules.AfterFlip(_fi);
                        }
                    }
                    else if (_connectionRotatedAngle > 0)
                    {
                        if (!direction.IsAlmostEqualTo(_fi.HandOrientation.Negate()) && direction.IsAlmostEqualTo(_fi.HandOrientation))
                        {
                            bool flipped = _fi.flipHand();
                            if (flipped) ElementInserRules.AfterFlip(_fi);
                        }
                    }
                }
            }
            catch
            { }
        }


    }
}
