/*
 * Wraps a family instance as an opening and records its bounding box as an Outline whose centre
 * can be queried later.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class OpeningInformation : FamilyInstanceInformation
    {

        private Outline _openingOutline;

        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        public OpeningInformation(FamilyInstance fi)
            : base(fi)
        {
            // With a null view the model bounding box is requested; when none exists the outline
            // stays null.
            BoundingBoxXYZ bbInstance = fi.get_BoundingBox(null);
            if (bbInstance != null)
            {
                _openingOutline = new Outline(bbInstance.Min, bbInstance.Max);
            }
        }

        /// <summary>
        /// Averages the outline's corners, so it needs OpeningOutline to be set.
        /// </summary>
        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint) / 2;
        }

    }
}
