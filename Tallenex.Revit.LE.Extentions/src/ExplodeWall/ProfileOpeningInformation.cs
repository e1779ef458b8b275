/*
 * Holds an opening described by an outline and a loop of profile curves, and exposes the outline's
 * centre; the edge array is filled only through its setter.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class ProfileOpeningInformation
    {
        private Outline _openingOutline;


        private EdgeArray _profileEdges;

        private CurveArray _profileCurves;

        public EdgeArray ProfileEdges
        {
            get { return _profileEdges; }
            set { _profileEdges = value; }
        }

        public CurveArray ProfileCurves
        {
            get { return _profileCurves; }
            set { _profileCurves = value; }
        }


        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        /// <summary>
        /// The profileEdges argument is stored as ProfileCurves, so ProfileEdges stays null until
        /// it is assigned.
        /// </summary>
        public ProfileOpeningInformation(Outline profileOpeningOutline, CurveArray  profileEdges)
        {
            _openingOutline = profileOpeningOutline;
            _profileCurves = profileEdges;
        }


        /// <summary>
        /// Averages the corners: min (0,0,0) and max (2,4,6) give (1,2,3); a null outline makes
        /// this throw.
        /// </summary>
        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint) / 2;
        }



    }
}
