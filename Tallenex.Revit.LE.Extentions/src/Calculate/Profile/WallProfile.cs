/*
 * Computes and caches geometry for a Revit wall: the outer profile and the profile with openings
 * (both delegated to WallProfileManager), the middle line of the wall type's core layer, and a
 * plane through that line's start. Each property computes its value on first read and keeps it, so
 * later reads return the same object. The core line is found by summing layer widths of the
 * compound structure up to the first core layer and offsetting the location curve by the result.
 * WallProfileSplitWalls instead uses the bare location curve, flips the plane normal for flipped
 * walls and takes openings from the split-wall calculation; because ProfileCurve and ProfilePlane
 * call virtual methods, those overrides also apply through a WallProfile reference, while the
 * hidden ProfileWithOpenings applies only through the subclass type.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Calculate.Profile
{
    /// <summary>
    /// Профиль стены
    /// </summary>
    public class WallProfile
    {
        /// <summary>
        /// Стена
        /// </summary>
        protected Wall _wall;
        /// <summary>
        /// Кривые, охватывающие ВНЕШНИЙ контур стены
        /// </summary>
        protected CurveArray _profile;
        /// <summary>
        /// Контур стены с учётом отверстий.
        /// </summary>
        protected CurveArray _profileWithOpenings;
        /// <summary>
        /// Cache behind ProfilePlane; stays null until first read or while the plane cannot be
        /// built.
        /// </summary>
        Plane _profilePlane;
        /// <summary>
        /// Cache behind ProfileCurve, filled by the virtual GetCoreLayerCurve.
        /// </summary>
        private Curve _profileCurve;
        /// <summary>
        /// Серединная линия несущего слоя стены. 
        /// </summary>
        public Curve ProfileCurve
        {
            get
            {
                // Null means either not yet computed or computation failed; a failed (null) result
                // is not remembered, so the calculation runs again on every read until it
                // succeeds.
                if (_profileCurve == null)
                {
                    _profileCurve = GetCoreLayerCurve();
                }
                return _profileCurve;
            }
        }

        /// <summary>
        /// Ссылка на стену
        /// </summary>
        public Wall WallElement
        {
            get { return _wall; }
            // Replacing the wall does not reset the cached profiles, curve or plane, so values
            // already read keep describing the previous wall.
            set { _wall = value; }
        }

        /// <summary>
        /// Создать профиль для стены
        /// </summary>
        /// <param name="wall"></param>
        public WallProfile(Wall wall)
        {
            _wall = wall;
        }
        /// <summary>
        /// Профиль стены, только внешний контур
        /// </summary>
        public CurveArray Profile
        {
            get
            {
                if (_profile == null)
                {
                    // There is no setter, so once computed the outer profile stays for the life of
                    // this object.
                    _profile = WallProfileManager.GetProfile(_wall);
                }
                return _profile;
            }
        }
        /// <summary>
        /// Профиль стены с учётом отверстий. 
        /// </summary>
        public CurveArray ProfileWithOpenings
        {
            get
            {
                if (_profileWithOpenings == null)
                {
                    _profileWithOpenings = WallProfileManager.GetProfileWithOpenings(_wall);
                }
                return _profileWithOpenings;
            }
            // Lets a caller supply a ready contour; assigning null makes the next read recalculate
            // it.
            set
            {
                _profileWithOpenings = value;
            }
        }
        /// <summary>
        /// Плоскость профиля 
        /// </summary>
        public Plane ProfilePlane
        {
            get
            {
                if (_profilePlane == null)
                {
                    _profilePlane = GetProfilePlane();
                }
                return _profilePlane;
            }
        }
        /// <summary>
        /// Плоскость профиля с нормалью по ориентации стены, проходящая через начало серединной линии несущего слоя.
        /// </summary>
        public virtual Plane GetProfilePlane()
        {
            // This local shadows the field: the method builds a new plane each call and leaves
            // caching to the ProfilePlane property.
            Plane _profilePlane = null;
            try
            {
                // Normal is the wall's Orientation and the origin is the start (end index 0) of
                // the core-layer middle line; any exception here leaves the result null.
                _profilePlane = new Plane(_wall.Orientation, MyGeometry.GetEndPoint(GetCoreLayerCurve(), 0));

                return _profilePlane;
            }
            catch
            {
            }
            return _profilePlane;
        }

        /// <summary>
        /// Серединная линия несущего слоя стены. 
        /// </summary>
        /// <returns></returns>
        public virtual Curve GetCoreLayerCurve()
        {
            double d = 0;
            // The layer width is computed but discarded; only the curve is returned.
            return GetCoreLayerCurve(_wall, out d);
        }
        /// <summary>
        /// Серединная линия несущего слоя стены. 
        /// </summary>
        /// <returns></returns>
        public static Curve GetCoreLayerCurve(Wall wall)
        {
            double d = 0;
            return GetCoreLayerCurve(wall, out d);
        }

        /// <summary>
        /// Серединная линия несущего слоя стены. 
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="width"></param>
        /// <param name="isCoreStructure"></param>
        /// <returns></returns>
        public static Curve GetCoreLayerCurve(Wall wall, out double width, out bool isCoreStructure)
        {
            // Outputs start at 0 and false and keep these values whenever no core curve is
            // returned.
            isCoreStructure = false;
            width = 0;
            try
            {
                CompoundStructure cps = wall.WallType.GetCompoundStructure();
                if (cps != null)
                {
                    IList<CompoundStructureLayer> layers = cps.GetLayers();
                    if (layers != null)
                    {
                        double widthLayersSummary = 0;
                        // By the formula below, the first listed layer lies on the side
                        // Orientation points to, and each later layer is pushed further toward the
                        // opposite face.
                        foreach (CompoundStructureLayer l in layers)
                        {
                            double w = l.Width;
                            // Signed distance from the wall's mid-plane to the middle of this
                            // layer along Orientation. Example: wall 0.5 wide, layers 0.1, 0.3
                            // (core), 0.1; at the core sum is 0.1, so -0.15 - 0.1 + 0.25 = 0 and
                            // the core is centred. A 0.2 core listed first in the same wall gives
                            // -0.1 + 0.25 = 0.15.
                            double distanceToCoreLineMiddle = -0.5f * w - widthLayersSummary + wall.Width / 2;
                            // Only the first core layer encountered is used; the method returns as
                            // soon as it is found.
                            if (cps.IsCoreLayer(l.LayerId))
                            {
                                XYZ temp = wall.Orientation * distanceToCoreLineMiddle;
                                Curve ct = MyGeometry.GetLocationCurveCurve(wall);
                                // A straight location line is shifted along Orientation; an arc is
                                // offset radially, keeping its centre.
                                var c = OffsetCoreCurve(wall, ct, temp);
                                width = l.Width;
                                // True only when that core layer's function is Structure, not
                                // merely because it lies in the core.
                                isCoreStructure = l.Function == MaterialFunctionAssignment.Structure;
                                return c;
                            }
                            widthLayersSummary += w;
                        }
                    }
                }
            }
            catch 
            {
            }
            // Reached when the type has no compound structure or layers, no layer is a core layer,
            // or any step threw.
            return null;
        }
        /// <summary>
        /// Серединная линия несущего слоя стены. 
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Curve GetCoreLayerCurve(Wall wall, out double width)
        {
            width = 0;
            try
            {
                CompoundStructure cps = wall.WallType.GetCompoundStructure();
                if (cps != null)
                {
                    IList<CompoundStructureLayer> layers = cps.GetLayers();
                    if (layers != null)
                    {
                        double widthLayersSummary = 0;
                        foreach (CompoundStructureLayer l in layers)
                        {
                            double w = l.Width;
                            // Same offset rule as the three-output overload, without reporting the
                            // layer function.
                            double distanceToCoreLineMiddle = -0.5f * w - widthLayersSummary + wall.Width / 2;
                            if (cps.IsCoreLayer(l.LayerId))
                            {
                                XYZ temp = wall.Orientation * distanceToCoreLineMiddle;
                                Curve ct = MyGeometry.GetLocationCurveCurve(wall);
                                var c = OffsetCoreCurve(wall, ct, temp);
                                width = l.Width;
                                return c;
                            }
                            widthLayersSummary += w;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Moves the location curve by the offset vector: a line keeps its direction with both ends
        /// shifted, an arc keeps its centre and only its radius changes.
        /// </summary>
        private static Curve OffsetCoreCurve(Wall wall, Curve ct, XYZ temp)
        {
            Arc arc = ct as Arc;
            if (arc == null)
            {
                // Non-arc curves are treated as straight: only the two end points are shifted and
                // a bound line is built between them.
                return MyGeometry.NewLineBound(wall.Document.Application.Create, MyGeometry.GetEndPoint(ct, 0) + temp, MyGeometry.GetEndPoint(ct, 1) + temp);
            }
            XYZ p0 = MyGeometry.GetEndPoint(arc, 0);
            XYZ p1 = MyGeometry.GetEndPoint(arc, 1);
            XYZ mid = arc.Evaluate(0.5, true);
            // Radial share of the offset, measured at the arc midpoint. Example: centre at the
            // origin, midpoint (0,5,0), offset (0,0.15,0) gives r = 0.15, so the new arc has
            // radius 5.15.
            double r = temp.DotProduct((mid - arc.Center).Normalize());
            // Each of the three points moves r along its own radius, and Arc.Create passes a new
            // arc through start, end and midpoint.
            return Arc.Create(p0 + (p0 - arc.Center).Normalize() * r,
                p1 + (p1 - arc.Center).Normalize() * r,
                mid + (mid - arc.Center).Normalize() * r);
        }

    }
    /// <summary>
    /// Профиль стены
    /// </summary>
    public class WallProfileSplitWalls : WallProfile
    {
        /// <summary>
        /// Создать профиль для стены
        /// </summary>
        /// <param name="wall"></param>
        public WallProfileSplitWalls(Wall wall)
            : base(wall)
        {
        }

        /// <summary>
        /// Профиль стены с учётом отверстий. 
        /// </summary>
        public new CurveArray ProfileWithOpenings
        {
            get
            {
                if (_profileWithOpenings == null)
                {
                    // Computed through the split-wall routine instead of the base
                    // GetProfileWithOpenings; shares the same backing field as the base property.
                    _profileWithOpenings = WallProfileManager.CalculateProfileWithOpeningsWallSplit(WallElement);
                }
                return _profileWithOpenings;
            }
            set
            {
                _profileWithOpenings = value;
            }
        }
        public override Plane GetProfilePlane()
        {
            Plane _profilePlane = null;
            try
            {
                // Unlike the base plane, the origin is the start of the location curve itself and
                // the normal is reversed for a flipped wall.
                if (!WallElement.Flipped)
                {
                    _profilePlane = new Plane(WallElement.Orientation, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(WallElement), 0));
                }
                else
                {
                    _profilePlane = new Plane(WallElement.Orientation.Negate(), MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(WallElement), 0));

                }

                return _profilePlane;
            }
            catch
            {
            }
            return _profilePlane;
        }

        public override Curve GetCoreLayerCurve()
        {
            // No core offset is applied: the location curve is returned as is, so ProfileCurve and
            // the plane origin both follow the location line.
            return  MyGeometry.GetLocationCurveCurve(_wall);
        }
    }
}
