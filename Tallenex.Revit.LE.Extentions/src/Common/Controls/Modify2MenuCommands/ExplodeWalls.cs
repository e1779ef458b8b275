/*
 * Decides whether the explode-walls menu command fits a selection. It returns true only if every
 * element is in the active UI document and is a wall that is neither curtain nor stacked. The
 * first element that fails either check ends the loop with false.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    using System.Collections.Generic;
    
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public class ExplodeWalls
    {
        public static bool SetExplodeWallsMenu(List<Element> elements, ExternalCommandData commandData)
        {
            // This stays false for an empty list, so an empty selection returns false.
            bool isWall = false;
            foreach (Element element in elements)
            {
                // First Check if the selected Element is from the active Document
                if (false == DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                // Second Check to manage Basic Walls only
                if (element is Wall)
                {
                    Wall wall = element as Wall;
                    if (wall != null)
                    {
                        // A single curtain or stacked wall rejects the whole selection.
                        if (wall.WallType.Kind == WallKind.Curtain || wall.WallType.Kind == WallKind.Stacked)
                        {
                            return false;
                        }

                        isWall = true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            
            if (isWall)
                return true;
            return false;
        }
    }
}
