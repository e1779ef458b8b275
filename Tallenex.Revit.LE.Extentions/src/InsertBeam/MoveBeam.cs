/*
 * Moves a beam along the orientation of the wall that hosts another family instance. The distance
 * is the offset from the wall's centre line to the middle of the wall type's first structural
 * layer, plus offdist. Nothing moves when the host isn't a wall, when the wall type has no
 * compound structure, or when it has no structural layer. The first loop only checks that a
 * structural layer exists. The second loop totals the layer widths and measures up to the middle
 * of that structural layer.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
    class MoveBeam
    {
        public static void _MoveBeam(ExternalCommandData commandData, FamilyInstance element, FamilyInstance beam, double offdist)
        {


            Wall wall = element.Host as Wall;
            bool check = false;
            if (wall != null)
            {
                CompoundStructure ERcsc = wall.WallType.GetCompoundStructure();
                if (ERcsc != null)
                {
                    IList<CompoundStructureLayer> ERcsclayers = ERcsc.GetLayers();
                    if (ERcsclayers != null)
                    {
                        foreach (CompoundStructureLayer ERcscl in ERcsclayers)
                        {
                            if (ERcscl.Function == MaterialFunctionAssignment.Structure)
                            {
                                check = true; //中層があったらチェック
                            }
                        }
                        if (check)
                        {
                            double totalwidth = 0;
                            double lowestwidth = 0;
                            // checku stops the sum at the first structural layer, so any later
                            // structural layers only add to totalwidth.
                            bool checku = false;
                            foreach (CompoundStructureLayer ERcscl in ERcsclayers)
                            {
                                totalwidth = totalwidth + ERcscl.Width;

                                if (checku == false)
                                {
                                    if (ERcscl.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        lowestwidth = lowestwidth + (ERcscl.Width / 2);
                                        checku = true;//最初の中層まで足す
                                    }
                                    else
                                    {
                                        lowestwidth = lowestwidth + ERcscl.Width;
                                    }

                                }
                            }
                            // Example: layers 0.2, 0.4 (structure) and 0.1 give a totalwidth of
                            // 0.7, so the centre is at 0.35. lowestwidth is 0.2 + 0.2 = 0.4, so
                            // dist is -0.05. A centred core gives 0.
                            double dist = (totalwidth / 2) - lowestwidth;
                            ElementTransformUtilities.MoveElement(beam, wall.Orientation.Normalize() * (dist + offdist), true);
                        }
                    }
                }
            }
        }
    }
}
