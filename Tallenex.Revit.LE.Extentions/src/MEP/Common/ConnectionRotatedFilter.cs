using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.MEP.Common
{
    /// <summary>
    /// Selection filter that accepts duct or pipe runs outright, and other elements only when they
    /// carry the connection-rotated parameter as an angle stored as a double.
    /// </summary>
    public class ConnectionRotatedFilter : ISelectionFilter
    {
        /// <summary>
        /// BuiltIn categories we allow to pick
        /// </summary>
        protected BuiltInCategory[] _allowedCategories;

        /// <summary>
        /// Check if element is instance (not type)
        /// </summary>
        protected bool _checkIfElementIsInstance;

        public ConnectionRotatedFilter()
        {

        }

        /// <summary>
        /// Implementation of the AllowElement method of the SelectionFilter
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public virtual bool AllowElement(Element element)
        {
            try
            {
                // Any MEPCurve passes without a parameter check, so runs are always pickable.
                if (element is MEPCurve)
                    return true;

                bool isTypeParameter = false;
                // The parameter may sit on the instance or on its type; isTypeParameter reports
                // which one, though only the parameter itself is used here.
                Parameter param = ElementInfoCS.GetParameter_InstanceOrType(element, HangersManager.ConnectionRotated_ParameterName, ref isTypeParameter);

                // Both storage and unit type must match, so a same-named parameter holding text or
                // a length is rejected.
                if (param != null)
                    if (
                        (param.StorageType == StorageType.Double) &&
                        (param.Definition.ParameterType == ParameterType.Angle)
                        )
                    {
                        return true;
                    }
            }
            catch (System.Exception ex)
            {
                // Any exception while reading parameters is logged and the element is rejected
                // rather than breaking the pick operation.
                DebugUtilities.WriteLine(" AllowElement(Element element)  ", ex);
            }

            //You shouldn't really be here
            return false;
        }

        /// <summary>
        /// Implementation os the AllowReference of the ISelectionFilter IF
        /// </summary>
        /// <param name="refer"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            // Sub-element references such as faces or edges are never accepted; only whole
            // elements can be picked.
            return false;
        }
    }
}
