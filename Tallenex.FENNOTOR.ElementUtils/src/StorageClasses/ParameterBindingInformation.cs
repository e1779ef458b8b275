/*
 * Holds a Revit parameter Binding together with its Definition. They can be filled through the
 * two-argument constructor, or through the properties after using the empty constructor.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ParameterBindingInformation
    {
        public Autodesk.Revit.DB.Binding BindingType { get; set; }
        public Autodesk.Revit.DB.Definition DefinitionInfo { get; set; }

        public ParameterBindingInformation()
        {
        }

        public ParameterBindingInformation(Autodesk.Revit.DB.Binding bindingType, Autodesk.Revit.DB.Definition definitionInfo)
        {
            BindingType = bindingType;
            DefinitionInfo = definitionInfo;
        }
    }
}
