/*
 * Wraps one Revit wall and lazily computes and caches geometry for it: the profile loops, the
 * profile with openings, a plane and a reference curve. The two profiles come from
 * WallProfileManager, while the plane and curve come from the virtual GetProfilePlane and
 * GetCoreLayerCurve. The static GetCoreLayerCurve overloads walk the compound structure's layers,
 * summing their widths to shift the location line sideways onto the centre of the first core
 * layer. WallProfileSplitWalls swaps in a split-wall openings calculation, uses the plain location
 * curve, and turns the plane normal according to the wall's flip state.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows;

using System.ServiceModel;
using System.IO;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Libraries;
namespace Tallenex.Revit.LorroZo.Calculate.Profile
{
    public class WallProfile
    {
        protected Wall _wall;
        protected CurveArray _profile;
        protected CurveArray _profileWithOpenings;
        private Plane _profilePlane;
        private Curve _profileCurve;
        /// <summary>
        /// The cache is tested against null, so when GetCoreLayerCurve returns null the calculation
        /// runs again on every read; ProfilePlane behaves the same way.
        /// </summary>
        public Curve ProfileCurve 
        { 
            get
            {
                if (_profileCurve == null)
                {
                    _profileCurve = GetCoreLayerCurve(); 
                }
                return _profileCurve;
            }
        }

        /// <summary>
        /// Replacing the wall does not clear the cached profiles, plane or curve, so values
        /// computed for the previous wall are still returned.
        /// </summary>
        public Wall WallElement
        {
            get { return _wall; }
            set { _wall = value; }
        }
      public WallProfile(Wall wall)
      {
            _wall = wall;
      }
      public CurveArray Profile
      {
          get 
          {
              if (_profile == null)
              {
                  _profile = WallProfileManager.GetProfile(_wall);
              }
              return _profile; 
          }
      }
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
            // Assigning null makes the next read recompute the profile through WallProfileManager.
            set
            {
                _profileWithOpenings = value;
            }
        }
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
        /// The plane normal is the wall Orientation and its origin is the start of the core layer
        /// curve; if that curve is null or any step throws, null is returned.
        /// </summary>
        public virtual Plane GetProfilePlane()
        {
            Plane plane = null;
            try
            {
                plane = new Plane(_wall.Orientation, MyGeometry.GetEndPoint(GetCoreLayerCurve(), 0));
            }
            catch (Exception)
            {
            }
            return plane;
        }
        public virtual Curve GetCoreLayerCurve()
        {
            double width = 0;
            return GetCoreLayerCurve(_wall, out width);
        }
        public static Curve GetCoreLayerCurve(Wall wall)
        {
            double width = 0;
            return GetCoreLayerCurve(wall, out width);
        }
        /// <summary>
        /// Returns the first core layer in GetLayers order, offset from the location line, along
        /// with that layer's width, and sets isCoreStructure when its function is Structure.
        /// Example: wall width 0.8 with layers 0.2, 0.4 (core), 0.2; the first gives layerPos 0.3
        /// and cum becomes 0.2, the second gives -0.2 - 0.2 + 0.4 = 0, so the curve lies on the
        /// location line. Null, with width 0, comes back when there is no compound structure, no
        /// core layer, or an exception.
        /// </summary>
        public static Curve GetCoreLayerCurve(Wall wall, out double width, out bool isCoreStructure)
        {
            isCoreStructure = false; 
            width = 0;
            try
            {
                CompoundStructure cs = wall.WallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        double cum = 0;
                        if (layers != null)
                        {
                            foreach (CompoundStructureLayer structureLayer in layers)
                            {
                                double layerWidth = structureLayer.Width;
                                // layerPos is the distance from the wall's centre line to this
                                // layer's centre along Orientation: half the wall width, minus the
                                // widths already passed, minus half this layer.
                                double layerPos = -0.5 * layerWidth - cum + wall.Width / 2;

                                if ((cs.IsCoreLayer(structureLayer.LayerId)))
                                {
                                    XYZ vec = wall.Orientation * layerPos;
                                    Curve locCurve = MyGeometry.GetLocationCurveCurve(wall);
                                    // Built only from the two shifted endpoints of the location
                                    // curve, not from the curve's own shape.
                                    Curve rightLeftProfile = MyGeometry.NewLineBound(wall.Document.Application.Create, MyGeometry.GetEndPoint(locCurve, 0) + vec, MyGeometry.GetEndPoint(locCurve, 1) + vec);

                                    width = structureLayer.Width;
                                    isCoreStructure = structureLayer.Function == MaterialFunctionAssignment.Structure;

                                    return rightLeftProfile;
                                }
                                cum = cum + layerWidth;
                            }
                        }
                    }
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Same walk as the three-argument overload without the structure flag; the two bodies must
        /// be changed together to stay consistent.
        /// </summary>
        public static Curve GetCoreLayerCurve(Wall wall, out double width)
        {
            width = 0;
            try
            {
                CompoundStructure cs = wall.WallType.GetCompoundStructure();
                if (cs != null)
                {
                    IList<CompoundStructureLayer> layers = cs.GetLayers();
                    double cum = 0;
                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer structureLayer in layers)
                        {
                            double layerWidth = structureLayer.Width;
                            double layerPos = -0.5 * layerWidth - cum + wall.Width / 2;

                            if ((cs.IsCoreLayer(structureLayer.LayerId)))
                            {
                                XYZ vec = wall.Orientation * layerPos;
                                Curve locCurve = MyGeometry.GetLocationCurveCurve(wall);
                                Curve rightLeftProfile = MyGeometry.NewLineBound(wall.Document.Application.Create, MyGeometry.GetEndPoint(locCurve, 0) + vec, MyGeometry.GetEndPoint(locCurve, 1) + vec);

                                width = structureLayer.Width;

                                return rightLeftProfile;
                            }
                            cum = cum + layerWidth;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }
    }

    public class WallProfileSplitWalls : WallProfile
    {
        public WallProfileSplitWalls(Wall wall)
            : base(wall)
        { }
        /// <summary>
        /// Because this hides the base property with new rather than overriding it, only references
        /// typed as WallProfileSplitWalls use the split-wall calculation. Both getters share
        /// _profileWithOpenings, so whichever runs first fills the cache for the other.
        /// </summary>
        public new CurveArray ProfileWithOpenings
        {
            get
            {
                if (_profileWithOpenings == null)
                {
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
            Plane plane = null;
            try
            {
                // A flipped wall gets the negated Orientation as its normal; the origin is the
                // start of the location curve in both branches.
                if (!WallElement.Flipped)
                {
                    plane = new Plane(WallElement.Orientation, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(WallElement), 0));
                }
                else
                {
                    plane = new Plane(WallElement.Orientation.Negate(), MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(WallElement), 0));
                }
            }
            catch (Exception)
            {
            }
            return plane;
        }

        /// <summary>
        /// The split-wall variant uses the location curve as is, so ProfileCurve carries no
        /// core-layer offset here.
        /// </summary>
        public override Curve GetCoreLayerCurve()
        {
            return MyGeometry.GetLocationCurveCurve(_wall);
        }
    }
}
