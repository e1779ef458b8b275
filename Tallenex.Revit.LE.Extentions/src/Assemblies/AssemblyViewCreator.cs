/*
 * Creates a standard set of assembly views and one sheet for each assembly id in a list, and
 * returns how many assemblies got through the whole set. Both public methods run the same steps
 * for each assembly: a 3D orthographic view, three or four detail sections, a part list and a
 * material takeoff through AssemblyViewUtils, view scales set through ViewUtilities, then a sheet
 * built on the document's first title block. They differ only in which section orientations they
 * request. Each assembly has its own try block, so one that throws does not stop the rest of the
 * list.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Assemblies
{
    public static class AssemblyViewCreator
    {
        /// <summary>
        /// The result counts only assemblies where every step returned without throwing. An
        /// assembly that throws part way is not counted, even if some of its views were already
        /// made. Example: with three ids where the second throws in CreatePartList, the result is
        /// 2.
        /// </summary>
        public static int CreateAllAssemblyViews(Document doc, List<ElementId> assemblyIds)
        {
            int count = 0;

            try
            {
                // The inner try covers one assembly, so an exception skips the rest of that
                // assembly's steps and the loop moves on to the next id.
                foreach (ElementId id in assemblyIds)
                {
                    // Create necessary views
                    try
                    {
                        var v3 = AssemblyViewUtils.Create3DOrthographic(doc, id);
                        var v1_1 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationTop);
                        var v1_2 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationBottom);
                        var v1_3 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationLeft);
                        var v2 = AssemblyViewUtils.CreatePartList(doc, id);
                        var v2_1 = AssemblyViewUtils.CreateMaterialTakeoff(doc, id);

                        // The same value 100 is passed for each view named here and for the sheet
                        // made below.
                        ViewUtilities.SetViewScale(v3, 100);
                        ViewUtilities.SetViewScale(v1_1, 100);
                        ViewUtilities.SetViewScale(v1_2, 100);
                        ViewUtilities.SetViewScale(v2, 100);
                        ViewUtilities.SetViewScale(v2_1, 100);

                        // Only the first title block the collection yields is used, because the
                        // loop breaks after one sheet. With no title blocks, the sheet is made
                        // with InvalidElementId and its scale is not set.
                        var titleBlocks = doc.TitleBlocks;
                        if (titleBlocks.Size != 0)
                        {
                            foreach (FamilySymbol titleBlock in titleBlocks)
                            {
                                var s1 = AssemblyViewUtils.CreateSheet(doc, id, titleBlock.Id);
                                ViewUtilities.SetViewScale(s1, 100);

                                break;
                            }
                        }
                        else
                            AssemblyViewUtils.CreateSheet(doc, id, ElementId.InvalidElementId);

                        // This is reached only when all the calls above have returned without an
                        // exception.
                        count++;
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch
            {
            }

            // A null assemblyIds makes the foreach throw. The outer catch absorbs that, and the
            // method returns 0.
            return count;
        }

        /// <summary>
        /// Same sequence and counting as CreateAllAssemblyViews, but it requests ElevationTop,
        /// ElevationLeft, DetailSectionB and ElevationRight sections instead of top, bottom and
        /// left.
        /// </summary>
        public static int CreateAllAssemblyViewsSmartWalls(Document doc, List<ElementId> assemblyIds)
        {
            int count = 0;

            try
            {
                foreach (ElementId id in assemblyIds)
                {
                    // Create necessary views
                    try
                    {
                        var v3 = AssemblyViewUtils.Create3DOrthographic(doc, id);
                        var v1_1 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationTop);
                        var v1_2_2 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationLeft);

                        var v1_2_3 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.DetailSectionB);
                        var v1_3 = AssemblyViewUtils.CreateDetailSection(doc, id,
                                                                         Autodesk.Revit.DB
                                                                             .AssemblyDetailViewOrientation.ElevationRight);
                        var v2 = AssemblyViewUtils.CreatePartList(doc, id);
                        var v2_1 = AssemblyViewUtils.CreateMaterialTakeoff(doc, id);

                        ViewUtilities.SetViewScale(v3, 100);
                        ViewUtilities.SetViewScale(v1_1, 100);
                        ViewUtilities.SetViewScale(v1_2_3, 100);
                        ViewUtilities.SetViewScale(v1_3, 100);
                        ViewUtilities.SetViewScale(v2, 100);
                        ViewUtilities.SetViewScale(v2_1, 100);

                        // As above, the first title block yields one sheet. Without any, the sheet
                        // uses InvalidElementId and gets no scale.
                        var titleBlocks = doc.TitleBlocks;
                        if (titleBlocks.Size != 0)
                        {
                            foreach (FamilySymbol titleBlock in titleBlocks)
                            {
                                var s1 = AssemblyViewUtils.CreateSheet(doc, id, titleBlock.Id);
                                ViewUtilities.SetViewScale(s1, 100);

                                break;
                            }
                        }
                        else
                            AssemblyViewUtils.CreateSheet(doc, id, ElementId.InvalidElementId);

                        count++;
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch
            {
            }

            return count;
        }
    }
}
