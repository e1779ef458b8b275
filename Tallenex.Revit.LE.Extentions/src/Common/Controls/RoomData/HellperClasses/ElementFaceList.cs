/*
 * Pairs a Revit element with one of its faces, a material name and an optional point on that face,
 * and gathers these pairings in a public list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    public class ElementFaceList
    {
        public List<ElementFace> ElementFaces;
        public ElementFaceList()
        {
            ElementFaces = new List<ElementFace>();
        }
        public void Add(ElementFace ef)
        {
            ElementFaces.Add(ef);
        }
        /// <summary>
        /// This overload leaves pointOnFace null; pass a built ElementFace to the other overload to
        /// supply a point.
        /// </summary>
        public void Add(Element element, Face face, string materialName)
        {
            ElementFaces.Add(new ElementFace(element, face, materialName, null));
        }
    }
    public class ElementFace
    {
        public Face face;
        public Element element;
        public string materialName;
        /// <summary>
        /// Null when no point was given.
        /// </summary>
        public XYZ pointOnFace;
        public ElementFace(Element element, Face face, string materialName, XYZ pointOnFace = null)
        {
            this.element = element;
            this.face = face;
            this.materialName = materialName;
            this.pointOnFace = pointOnFace;
        }
    }
}
