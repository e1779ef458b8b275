// Stand-in for the CAD host's API type Location.
namespace Autodesk.Revit.DB
{
    public class Location
    {
        /// <summary>Stand-in only: the element placed here.</summary>
        internal Element owner;

        /// <summary>Moves a point or a curve by the vector.</summary>
        public bool Move(XYZ translation)
        {
            ElementTransformUtils.MoveElement(owner.Document, owner.Id, translation);
            return true;
        }
    }
}
