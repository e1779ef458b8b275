/*
 * Lets a coordinate menu action run only when every element belongs to the active UI document. It
 * then writes a coordinate string, built by CalculateCoordinates for the chosen point type, into a
 * named text parameter on each element.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class CalculateCoordinatesCommand
    {
        

        /// <summary>
        /// Returns false at the first element whose document is not the active one, and an empty
        /// list gives true.
        /// </summary>
        public static bool SetCalculateCoordinatesMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (Element elementA  in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, elementA.Document)) return false;
            }
            return true;
        }
        
        public static void   CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType, String parameterName, List<Element> elements, ExternalCommandData commandData)
        {
            // One calculator is built once and reused for every element in the list.
            CalculateCoordinates calcCoors = new CalculateCoordinates(commandData, true);
            foreach (Element elementA in elements)
            {
                Parameter parameterA = elementA.get_Parameter(parameterName);
                // Elements without the parameter, or whose parameter is not of text type, are
                // skipped without notice, because the computed value is a string.
                if (parameterA != null)
                    if (parameterA.Definition.ParameterType == ParameterType.Text)
                    {
                        String coorValue = calcCoors.CalculateCoordinatess(elementA, pointType);
                        parameterA.Set(coorValue);
                    }
            }
        }
    }
}
