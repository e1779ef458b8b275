/*
 * Bundles a Revit point with a Revit element and an optional extra object; the two-argument
 * constructor leaves AdditionalData null.
 */
namespace Tallenex.Revit.LorroZo.Common.StorageClasses
{
    public class PointAndElement
    {
        public Autodesk.Revit.DB.XYZ Point;
        public Autodesk.Revit.DB.Element Element;
        /// <summary>
        /// Untyped, so readers must cast it back to whatever was stored.
        /// </summary>
        public object AdditionalData;

        public PointAndElement()
        {

        }

        public PointAndElement(Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.Element element)
        {
            this.Point = point;
            this.Element = element;
        }

        public PointAndElement(Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.Element element, object additionalData)
        {
            this.Point = point;
            this.Element = element;
            AdditionalData = additionalData;
        }

       

    }
}
