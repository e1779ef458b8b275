/*
 * Pairs an element of any Revit Element subtype with an integer end index, keeping both in public
 * fields.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class EndPointAndElement<T> where T : Element
    {
        public int EndPoint;
        public T Element;

        public EndPointAndElement(int endPoint, T element)
        {
            EndPoint = endPoint;
            Element = element;
        }
    }
}
