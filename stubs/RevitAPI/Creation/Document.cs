// Stand-in for the CAD host's API type Creation.Document (the document's factory of elements).
namespace Autodesk.Revit.Creation
{
    public class Document
    {
    }
}
