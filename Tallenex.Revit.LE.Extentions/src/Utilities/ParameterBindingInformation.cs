using System.Windows;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Информация о привязке параметра.
    /// </summary>
    public class ParameterBindingInformation
    {
        /// <summary>
        /// Тип привязки параметра.
        /// </summary>
        public Binding BindingType { get; set; }

        /// <summary>
        /// Информация об определении параметра.
        /// </summary>
        public Definition DefinitionInfo { get; set; }

        /// <summary>
        /// Leaves BindingType and DefinitionInfo null until set through the properties.
        /// </summary>
        public ParameterBindingInformation()
        {
            
        }

        /// <summary>
        /// Both arguments are stored as given without null checks, so a null binding or definition
        /// reaches callers unchanged.
        /// </summary>
        public ParameterBindingInformation(Binding bindingType, Definition definitionInfo)
        {
            BindingType = bindingType;
            DefinitionInfo = definitionInfo;
        }
    }
}
