/*
 * Two static helpers for a coordinate menu command: one reports whether every given element
 * belongs to the active UI document, and the other writes a computed coordinate value into a named
 * text parameter of each element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2MenuCommands
{
    public class CalculateCoordinatesCommand
    {
        /// <summary>
        /// Stops at the first element from another document; an empty list returns true.
        /// </summary>
        public static bool SetCalculateCoordinatesMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (var item in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, item.Document))
                {
                    return false;                   
                }
            }
            return true;
        }

        public static void CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType,string parameterName, List<Element> elements, ExternalCommandData commandData)
        {
            // One calculator is built and reused for every element.
            CalculateCoordinates calculateCoordinates = new CalculateCoordinates(commandData, true);

            //Получаем все выбранные элементы          
            foreach (var item in elements)
            {
                Parameter pointXparameter = item.get_Parameter(parameterName);
                if (pointXparameter != null)
                {
                    // Elements without the named parameter, or whose parameter is not text, are
                    // skipped with no error.
                    if (pointXparameter.Definition.ParameterType == ParameterType.Text)
                    {
                        var pointsXC = calculateCoordinates.CalculateCoordinatess(item, pointType);
                        pointXparameter.Set(pointsXC);
                    }
                }
            }
        }
    }
}
