/*
 * Restricts interactive picking to MEP curves and to elements whose instance or type carries the
 * hangers' connection-rotated angle parameter, for use as an ISelectionFilter.
 */
using System;

using Tallenex.Revit.LorroZo.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.MEP.Hangers;


namespace Tallenex.Revit.LorroZo.MEP.Common
{
    public class ConnectionRotatedFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {

        protected BuiltInCategory[] _allowedCategories;

        protected bool _checkIfElementIsInstance;

        public ConnectionRotatedFilter()
        { }

        /// <summary>
        /// Allows or disallows the element to be selected.
        /// </summary>
        /// <param name="element">the subject element</param>
        /// <returns>true if allowed</returns>
        public virtual bool AllowElement(Element element)
        {
            try
            {
                // Any MEPCurve, such as a duct or pipe, is accepted before the parameter lookup.
                if (element as MEPCurve != null)
                    return true;

                bool typeInstance = false;

                // Other elements pass only when the parameter named by
                // HangersManager.ConnectionRotated_ParameterName exists, stores a double and is
                // defined as an angle. A missing parameter, any other storage or parameter type,
                // or an exception all give false.
                Parameter parameter = ElementInfoCS.GetParameter_InstanceOrType(element, HangersManager.ConnectionRotated_ParameterName, ref typeInstance);

                if (parameter != null)
                    if (parameter.StorageType == StorageType.Double)
                        if (parameter.Definition.ParameterType == ParameterType.Angle)
                        {
                            return true;
                        }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AllowElement(Element element)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="refer"></param>
        /// <param name="point"></param>
        /// <returns>false</returns>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
