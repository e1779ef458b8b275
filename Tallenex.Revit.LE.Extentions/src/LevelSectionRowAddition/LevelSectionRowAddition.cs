/*
 * Adds rows to an element table so that an element spanning several levels appears once for each
 * level it reaches, with LevelSection set to that level's name. It collects all levels in the
 * order of LevelListSorter and picks a non-template 3D view. Then, for each row present at the
 * start, it reads the element's bounding box in that view and tests the box's Z range against each
 * level band. A copy of the row is appended for each matching level whose name differs from the
 * row's own LevelSection. The table is changed in place, and each row must hold its element in the
 * ElementObject column.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Data;
using Tallenex.Revit.LE.Extentions.Common;		

namespace Tallenex.Revit.LE.Extentions.LevelSectionRowAddition
{
    public class LevelSectionRowAddition
    {
        public static void AddLevelSelectionRows(ref DataTable dsData, ExternalCommandData commandData)
        {
            // resultData refers to the same DataTable as dsData, so the rows added below are added
            // to the caller's table.
            DataTable resultData = dsData;

            Document doc = commandData.Application.ActiveUIDocument.Document;

            FilteredElementCollector elementCollector = new FilteredElementCollector(doc);

            // Получаем все уровни в проекте
            IList<Element> levelElements =
                elementCollector.OfClass(typeof(Level)).ToElements();
            List<Level> levelList = new List<Level>();

            foreach (Element levelElement in levelElements)
            {
                levelList.Add(levelElement as Level);
            }

            // The band tests below treat levelList[j] as the level below levelList[j + 1], so they
            // rely on this sort order.
            levelList.Sort(new Tallenex.FENNOTOR.ElementUtils.LevelListSorter());

            // Получаем 3-д вид
            View3D view3D = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> elements = collector.OfClass(typeof(View3D)).ToElements();
            // The last non-template 3D view found is kept. If there is none, view3D stays null
            // when the bounding boxes are read.
            foreach (Element element in elements)
            {
                View3D temp3dView = element as View3D;
                if (!temp3dView.IsTemplate) view3D = temp3dView;
            }

            // The count is read once, so rows appended inside the loop are never examined
            // themselves.
            int rowsCount = resultData.Rows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                Element element = resultData.Rows[i]["ElementObject"] as Element;
                // A blank LevelSection is first filled with the element's own level name, so the
                // name checks below skip that level.
                if (String.IsNullOrEmpty(resultData.Rows[i]["LevelSection"].ToString()))
                    resultData.Rows[i]["LevelSection"] = element.Level.Name;

                XYZ minPoint = null;
                XYZ maxPoint = null;
                BoundingBoxXYZ bbxyz = element.get_BoundingBox(view3D);
                minPoint = bbxyz.Min;
                maxPoint = bbxyz.Max;

                int levelsCount = levelElements.Count;
                for (int j = 0; j < levelsCount; j++)
                {
                    Level level1 = null;
                    Level level2 = null;
                    double level1Elevation = 0;
                    double level2Elevation = 0;
                    // The top level has no upper neighbour, so level2 and its elevation stay null
                    // and 0.
                    if (j != levelsCount - 1)
                    {
                        level1 = levelList[j];
                        level2 = levelList[j + 1];
                        level1Elevation = level1.Elevation;
                        level2Elevation = level2.Elevation;
                    }
                    else
                    {
                        level1 = levelList[j];
                        level1Elevation = level1.Elevation;
                    }
                    // The bottom level matches when the box's bottom is at least 0.1 above it and
                    // more than 0.1 below the next level. Example: levels at 0 and 10 with a
                    // minimum Z of 5 give 0.1 <= 5 and 9.9 > 5, so a copy is made for the bottom
                    // level.
                    if (j == 0)
                    {
                        if (level1Elevation + 0.1 <= minPoint.Z &&
                             level2Elevation - 0.1 > minPoint.Z)
                        {
                            // The copy takes every column value from the source row before
                            // LevelSection is overwritten.
                            DataRow row = resultData.NewRow();
                            foreach (DataColumn column in resultData.Columns)
                            {
                                row[column.ColumnName] = resultData.Rows[i][column.ColumnName];
                            }
                            row["LevelSection"] = levelList[j].Name;
                            // The copy is added only when this level differs from the source row's
                            // own LevelSection, so the original level is not duplicated.
                            if (resultData.Rows[i]["LevelSection"].ToString() !=
                                row["LevelSection"].ToString()) resultData.Rows.Add(row);
                        }
                    }
                    else if (j == levelsCount - 1)
                    {

                        // The top level matches as soon as the box's top reaches 0.1 above it.
                        // Example: a top level at 30 with a maximum Z of 25 fails, because 30.1 >
                        // 25.
                        if (level1Elevation + 0.1 <= maxPoint.Z)
                        {
                            DataRow row = resultData.NewRow();
                            foreach (DataColumn column in resultData.Columns)
                            {
                                row[column.ColumnName] = resultData.Rows[i][column.ColumnName];
                            }
                            row["LevelSection"] = levelList[j].Name;
                            if (resultData.Rows[i]["LevelSection"].ToString() !=
                               row["LevelSection"].ToString())
                                resultData.Rows.Add(row);
                        }
                    }
                    else
                    {
                        // A middle band matches in three cases. The box may start inside the band
                        // and rise at least 0.1 past the next level. It may start at or below the
                        // band and rise past the next level. Or its top may end within the band.
                        // Example: levels 0, 10, 20 and 30 with Z from 5 to 25 give the 10 band by
                        // the second test and the 20 band by the third.
                        if (level1Elevation <= minPoint.Z &&
                            level2Elevation - 0.1 > minPoint.Z && level2Elevation <= maxPoint.Z - 0.1)
                        {

                            DataRow row = resultData.NewRow();
                            foreach (DataColumn column in resultData.Columns)
                            {
                                row[column.ColumnName] = resultData.Rows[i][column.ColumnName];
                            }
                            row["LevelSection"] = levelList[j].Name;
                            if (resultData.Rows[i]["LevelSection"].ToString() !=
                               row["LevelSection"].ToString())
                                resultData.Rows.Add(row);

                        }
                        else if (level1Elevation >= minPoint.Z && level2Elevation <= maxPoint.Z - 0.1)
                        {

                            DataRow row = resultData.NewRow();
                            foreach (DataColumn column in resultData.Columns)
                            {
                                row[column.ColumnName] = resultData.Rows[i][column.ColumnName];
                            }
                            row["LevelSection"] = levelList[j].Name;
                            if (resultData.Rows[i]["LevelSection"].ToString() !=
                              row["LevelSection"].ToString())
                                resultData.Rows.Add(row);

                        }
                        else if (level1Elevation < maxPoint.Z - 0.1 && level2Elevation >= maxPoint.Z - 0.1)
                        {

                            DataRow row = resultData.NewRow();
                            foreach (DataColumn column in resultData.Columns)
                            {
                                row[column.ColumnName] = resultData.Rows[i][column.ColumnName];
                            }
                            row["LevelSection"] = levelList[j].Name;
                            if (resultData.Rows[i]["LevelSection"].ToString() !=
                               row["LevelSection"].ToString())
                                resultData.Rows.Add(row);

                        }
                    }
                }
            }
        }
    }
}
