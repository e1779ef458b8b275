/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace Tallenex.Revit.LorroZo.Regression
{
    using Tallenex.Revit.LorroZo.Resources;
    using Autodesk.Revit.DB;
    using System.Xml.Serialization;
    using Tallenex.Revit.LorroZo.Common;

    public class ReggresionType
    {
        public ReggresionType() { }
    }
}
