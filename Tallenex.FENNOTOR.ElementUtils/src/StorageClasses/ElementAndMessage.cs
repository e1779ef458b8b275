/*
 * Pairs a text message with the Revit element it concerns. Both are set through the constructor
 * and can be changed afterwards.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ElementAndMessage
    {
        public string Message
        {
            get;
            set;
        }

        public Element oElement
        {
            get;
            set;
        }

        public ElementAndMessage(string message, Element element)
        {
            this.Message = message;
            this.oElement = element;
        }
    }
}
