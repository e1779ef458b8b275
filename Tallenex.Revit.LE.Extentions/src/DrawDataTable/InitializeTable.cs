/*
 * Draws a tabular data set into a Revit view as detail lines and text notes, then wraps everything
 * drawn into one group. The rows are split into several tables placed side by side, and row 0
 * repeats as the header of each table. The method first chains horizontal lines and records each
 * table's total height. Those heights then size the vertical lines and place the footer text.
 * Every created element goes into one ElementSet, which becomes the group. On an update run, the
 * old group with the view's name is deleted first, and the new group is moved to where the old one
 * stood.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{

    /// <summary>
    /// Static helper with a single entry point; it keeps no state between calls, so every call
    /// redraws from the arguments alone.
    /// </summary>
    class InitializeTable
    {

        /// <summary>
        /// Init draw table procedure
        /// </summary>
        /// <param name="_commandData">ExternalCommandData</param>
        /// <param name="update">Update settings</param>
        /// <param name="view">Current activeView view</param>
        /// <param name="draftingName">Drafting name</param>
        /// <param name="data">Data for table</param>
        /// <param name="alignmentSet">Alignment header</param>
        /// <param name="alignmentTextSet">Alignment text</param>
        /// <param name="tableTextTypes">Data structure about text types</param>
        /// <param name="wrap">If is wraped in header</param>
        /// <param name="rowHeightFactor">Factor for table height</param>
        /// <param name="numberOfRowsPerTable">Numer of row per table</param>
        /// <param name="tableDimensions">Data structure about table dimension</param>
        /// <param name="formatingData">Structure DataFormattingSettings</param>
        /// <param name="initTransaction4Modless">[Fix]-Задание-2951</param>
        public static void DrawDataTable(ExternalCommandData _commandData, 
            bool update, 
            Autodesk.Revit.DB.View view, 
            string draftingName, 
            List<List<string>> data, 
            List<int> alignmentSet, 
            List<int> alignmentTextSet, 
            TableTextTypes tableTextTypes, 
            bool wrap, 
            double rowHeightFactor, 
            int numberOfRowsPerTable, 
            TableDimensions tableDimensions, 
            List<DataFormattingSettings> formatingData, bool initTransaction4Modless = false)
        {
            // Задание-2951-Начало
            Autodesk.Revit.DB.Transaction MODELESS_TRANS = null;
            // When the caller asks for it, the method runs inside a transaction of its own on the
            // active document. If starting that transaction throws, the error is swallowed and
            // MODELESS_TRANS stays null. Drawing then goes ahead without a local commit or
            // rollback.
            if(initTransaction4Modless)
            {
                try
                {
                    MODELESS_TRANS = new Transaction(_commandData.Application.ActiveUIDocument.Document, "Drawing table");
                    MODELESS_TRANS.Start();
                }
                catch { }
            }
            // Задание-2951-Конец
            try
            {
                // The progress window is opened before any work, so both the success path and the
                // catch block close it with Finish.
                FormProgressThread.Start("Drawing table");
                FormProgressThread.ProgressStatus("Processing data...");
                ElementSet models = new ElementSet();


                TextNoteType textType = null;
                
                
                Document doc = _commandData.Application.ActiveUIDocument.Document;
                // Every text note below is created through this UIDocument's application, on the
                // active document.
                UIDocument activeDocument = new UIDocument(doc);

                //get view scale
                var viewScale = view.Scale;

                //if update view check existing group and delete it
                var offset = new XYZ();
                // On update, each group owned by the view whose name equals the view's name is
                // deleted. Its location is kept in offset so the new group can be moved back to
                // the same place. If no group matches, offset stays at the origin.
                if (update)
                {
                    FilteredElementCollector groupCollector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                    IList<Element> groupCollection = groupCollector.OfClass(typeof(Group)).OwnedByView(view.Id).ToElements();
                    foreach (Element elem in groupCollection)
                    {
                        Group existingGroup = elem as Group;

                        if (existingGroup.Name == view.Name)
                        {
                            LocationPoint groupLocation = existingGroup.Location as LocationPoint;
                            offset = groupLocation.Point;
                            ElementInfoCS.DeleteElement(view.Document, existingGroup);

                        }
                    }

                }

                
                //processing bar init
                int betweenRowsStep = 0;
                // Progress maximum is rows plus (rows + 1) plus (columns + 1). For example, 11
                // rows of 5 columns gives 11 + 12 + 6 = 29. Row 0 is the header, so the table
                // count below divides only the remaining rows. With 11 rows and
                // numberOfRowsPerTable = 4 that is ceil(10 / 4) = 3 tables.
                betweenRowsStep = data.Count + 1;
                int betweenColumnsStep = 0;
                betweenColumnsStep = data[0].Count + 1;
                FormProgressThread.ProgressInit(data.Count + betweenRowsStep + betweenColumnsStep);   // maximum value
                //counter for tables
                int numberOfTables = (int)Math.Ceiling((double)(data.Count - 1) / (double)numberOfRowsPerTable);
                //current row count
                int realRowIndex = 0;
                //row index for each table
                int tableRowIndex = 1;
                //draw horizontal lines per table
                List<double> collofVerticalOffsetForTable = new List<double>();

                //draw table
                for (int i = 0; i < numberOfTables; i++)//for each table
                {
                    // tableRowIndex is stepped back by one at the start of each table, which
                    // cancels the step taken for the repeated header row. After the header it
                    // therefore points at the next data row. Table 0 uses data rows 1 to 4, and
                    // table 1 resumes at data row 5.
                    tableRowIndex = tableRowIndex - 1;
                    double heightOfTable = 0;
                    // Tables are spaced horizontally by their total cell width plus a gap equal to
                    // the header row height, all multiplied by the view scale. Table i starts at X
                    // = i times that spacing, at Y = 0.
                    XYZ startPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,0,0);
                    XYZ endPoint = new XYZ(startPoint.X + tableDimensions.cellsWidthArray.Sum() * viewScale,0,0);
                    Line ln = MyGeometry.NewLineBound(doc.Application.Create,startPoint,endPoint);
                    Curve ln_nurb = ln;
                    // This first detail curve is the top border of the table. Every other
                    // horizontal line is a copy chained downward from it.
                    DetailCurve detailCurve = doc.Create.NewDetailCurve(view, ln_nurb);
                    models.Insert(detailCurve);

                    ElementSet horLineTable = null;
                    DetailCurve modelLine = null;

                    XYZ horLineVectorStep = new XYZ(0, 0, 0);
                    for (int j = 0; j < numberOfRowsPerTable + 1; j++)//for each row
                    {
                        // realRowIndex counts drawn rows across all tables, including each
                        // repeated header. The total is therefore data.Count + numberOfTables - 1.
                        // With 11 rows and 3 tables that is 13 rows, split 5 + 5 + 3, so the last
                        // table stops early.
                        if (realRowIndex >= data.Count + (numberOfTables - 1))
                            break;
                        if (j == 0)
                        {
                            // The header row is always drawn with tableHeightArray[0], and
                            // heightOfTable builds up the table's total height for later use.
                            horLineVectorStep = new XYZ(0, -tableDimensions.tableHeightArray[0] * viewScale, 0);
                            heightOfTable = heightOfTable + tableDimensions.tableHeightArray[0] * viewScale;

                        }
                        else if (j != 0 && realRowIndex != data.Count + numberOfTables - 2)
                        {
                            // tableHeightArray is indexed by data row, with entry 0 for the
                            // header. Any data row other than the very last one in the whole data
                            // set takes its own height.
                            horLineVectorStep = new XYZ(0, -tableDimensions.tableHeightArray[tableRowIndex] * viewScale, 0);
                            heightOfTable = heightOfTable + tableDimensions.tableHeightArray[tableRowIndex] * viewScale;

                        }
                        else if (realRowIndex == data.Count + numberOfTables - 2)
                        {
                            // The last row overall is the footer and uses the last height in the
                            // array, whatever its data index is.
                            horLineVectorStep = new XYZ(0, -tableDimensions.tableHeightArray.Last() * viewScale, 0);
                            heightOfTable = heightOfTable + tableDimensions.tableHeightArray.Last() * viewScale;
                        }

                        if (horLineTable == null)
                        {
                            if (detailCurve != null && doc != null && view != null && horLineVectorStep != null)
                            {
                                // The first row copies the top border downward by one row height.
                                // Each later row copies the newest line instead, so the step
                                // always starts from the line just above.
                                horLineTable = ElementUtil.ArrayWithoutAssociate(detailCurve, doc, view, true, horLineVectorStep, 2);
                            }
                        }
                        else
                        {

                            // The newest line is taken as the last element the set returns. That
                            // line is the source for the next copy.
                            foreach (DetailCurve element in horLineTable)
                            {
                                modelLine = element;
                            }
                            models.Insert(modelLine);

                            if (modelLine != null && doc != null && view != null && horLineVectorStep != null)
                            {
                                horLineTable = ElementUtil.ArrayWithoutAssociate(modelLine, doc, view, true, horLineVectorStep, 2);
                            }
                        }

                        // Both counters move together. realRowIndex finds the footer and the stop
                        // point, while tableRowIndex picks the row height.
                        realRowIndex = realRowIndex + 1;
                        tableRowIndex = tableRowIndex + 1;

                        foreach (DetailCurve element in horLineTable)
                        {
                            modelLine = element;
                        }
                        models.Insert(modelLine);
                        FormProgressThread.ProgressNext();
                    }
                    // The total height of each table is kept by table index. The vertical lines
                    // use it for their length, and the footer text uses it to find the bottom row.
                    collofVerticalOffsetForTable.Add(heightOfTable);
                }

                //draw vertical lines
                    int columnCount = tableDimensions.cellsWidthArray.Count;
                    // Each table gets a left border from Y = 0 down to its recorded height. Copies
                    // of that border are then chained rightward, one step per column width, which
                    // gives one line per column boundary.
                    for (int i = 0; i < numberOfTables; i++)
                    {
                        XYZ startPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i, 0 , 0);
                        XYZ endPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i, -collofVerticalOffsetForTable[i], 0);
                        Line ln = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
                        Curve ln_nurb = ln;
                        DetailCurve detailCurve = doc.Create.NewDetailCurve(view, ln_nurb);
                        models.Insert(detailCurve);

                        ElementSet verrLineTable = null;
                        DetailCurve modelLine = null;

                        for (int j = 0; j < columnCount; j++)
                        {
                            // The step for column j is that column's width times the view scale,
                            // so every copy lands on the right edge of column j.
                            XYZ verrLineVectorStep = new XYZ(tableDimensions.cellsWidthArray[j] * viewScale, 0, 0);
                            if (verrLineTable == null)
                            {
                                if (detailCurve != null && doc != null && view != null && verrLineVectorStep != null)
                                {
                                    verrLineTable = ElementUtil.ArrayWithoutAssociate(detailCurve, doc, view, true, verrLineVectorStep, 2);

                                }
                            }
                            else
                            {
                                foreach (DetailCurve element in verrLineTable)
                                {
                                    modelLine = element;
                                }
                                models.Insert(modelLine);

                                if (modelLine != null && doc != null && view != null && verrLineVectorStep != null)
                                {
                                    verrLineTable = ElementUtil.ArrayWithoutAssociate(modelLine, doc, view, true, verrLineVectorStep, 2);
                                }
                            }

                        }
                        // The last copy made for the final column is the right border. It is added
                        // here because the loop only adds the copies made before the current one.
                        foreach (DetailCurve element in verrLineTable)
                        {
                            modelLine = element;
                        }
                        models.Insert(modelLine);

                        FormProgressThread.ProgressNext();
                    }

                //text placement
                int currentRow = 0;
                // currentRow and textVertRowIndex follow the same pattern as realRowIndex and
                // tableRowIndex in the line pass. Text rows therefore line up with the drawn rows.
                int textVertRowIndex = 1;
                // Base direction along X for every text note. The header notes use the downward
                // up-vector, and body notes use the upward one.
                XYZ boardCurveTempEnd = new XYZ(1, 0, 0);
                XYZ boardNormalTempStart = new XYZ(0, -1, 0);
                XYZ boardNormalTempEnd = new XYZ(0, 1, 0);

                //text placement
                for (int i = 0; i < numberOfTables; i++)
                {
                    // Each table's text starts at its left edge, and X is reset per row, before
                    // the column loop adds half-column offsets.
                    textVertRowIndex = textVertRowIndex - 1;
                    XYZ textStart = new XYZ(0, 0, 0);

                    for (int j = 0; j < numberOfRowsPerTable + 1; j++)
                    {
                        if (currentRow >= data.Count + (numberOfTables - 1))
                        {
                            break;
                        }
                        if (j == 0)
                        {
                            if (wrap == true)
                            {
                                // The header counts as two lines if any header cell contains a
                                // line break after its first character. In that case the text
                                // baseline drops by twice the header font size instead of once.
                                bool wrapDetect = false;
                                for (int ino = 0; ino < columnCount; ino++)
                                {
                                    if (data[0][ino].IndexOf('\n') > 0)
                                    {
                                        wrapDetect = true;
                                    }
                                }

                                if (wrapDetect == true)
                                {
                                    // Header Y is the number of lines times headerSize, plus half
                                    // the spare height (headerHeight - headerSize), plus
                                    // headerPadding, all scaled and taken as negative. For
                                    // example, height 10, size 3, padding 0.5 and scale 1 give -3
                                    // - 3.5 - 0.5 = -7 for one line and -10 for two.
                                    textStart = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,
                                    -(2 * tableDimensions.fontParameters.headerSize * viewScale) - ((tableDimensions.tableHeightArray[0] * viewScale - tableDimensions.fontParameters.headerSize * viewScale) / 2) -
                                    tableDimensions.fontParameters.headerPadding * viewScale, 0);

                                }
                                else
                                {
                                    textStart = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,
                                    -(1 * tableDimensions.fontParameters.headerSize * viewScale) - ((tableDimensions.tableHeightArray[0] * viewScale - tableDimensions.fontParameters.headerSize * viewScale) / 2) -
                                    tableDimensions.fontParameters.headerPadding * viewScale, 0);
                                }
                            }
                            else
                            {
                                textStart = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,
                                -(1 * tableDimensions.fontParameters.headerSize * viewScale) - ((tableDimensions.tableHeightArray[0] * viewScale - tableDimensions.fontParameters.headerSize * viewScale) / 2) -
                                tableDimensions.fontParameters.headerPadding * viewScale, 0);
                            }
                            textType = tableTextTypes.headerType;

                        }
                        else if (j == 1)
                        {
                            // The first body row sits just under the header row. It is offset by
                            // half of the extra space that rowHeightFactor adds above the text
                            // size, plus the border height, and then moved back up by the padding.
                            textStart = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,
                                -(tableDimensions.tableHeightArray[0] * viewScale) - ((tableDimensions.fontParameters.textSize * rowHeightFactor * viewScale - tableDimensions.fontParameters.textSize * viewScale) / 2) -
                                tableDimensions.fontParameters.textBorderHeight * viewScale + tableDimensions.fontParameters.textPadding * viewScale, 0);
                            textType = tableTextTypes.textType;
                        }
                        else
                        {
                            // Each later body row moves down from the previous row's Y by the
                            // height of the previous data row. That row is indexed by
                            // textVertRowIndex - 1.
                            textStart = new XYZ((tableDimensions.cellsWidthArray.Sum() * viewScale + tableDimensions.tableHeightArray[0] * viewScale) * i,
                                 textStart.Y - tableDimensions.tableHeightArray[textVertRowIndex - 1] * viewScale, 0);
                            textType = tableTextTypes.textType;
                        }

                        for (int k = 0; k < columnCount; k++)
                        {

                            if (k == 0)
                            {
                                if (currentRow == data.Count + numberOfTables - 2)
                                {
                                    // For the footer row the running Y is replaced. It is measured
                                    // from the table's bottom edge, its recorded height minus the
                                    // footer row height, using the footer font, border and padding
                                    // values.
                                    textStart = new XYZ(textStart.X + tableDimensions.cellsWidthArray[k] * viewScale / 2, -(collofVerticalOffsetForTable[i] - tableDimensions.tableHeightArray.Last() * viewScale) 
                                        - ((tableDimensions.fontParameters.footerSize * rowHeightFactor * viewScale - tableDimensions.fontParameters.footerSize * viewScale) / 2) -
                                        tableDimensions.fontParameters.footerBorderHeight * viewScale + tableDimensions.fontParameters.footerPadding * viewScale, 0);
                                    FormProgressThread.ProgressNext();
                                }
                                else
                                {
                                    // Moving by half the first column width puts the note's origin
                                    // in the middle of column 0.
                                    textStart = new XYZ(textStart.X + tableDimensions.cellsWidthArray[k] * viewScale / 2, textStart.Y, 0);
                                    FormProgressThread.ProgressNext();

                                }
                                // A blank or whitespace-only cell gets no text note. The header
                                // row reads row 0, and body rows read their own data row.
                                if (!String.IsNullOrEmpty(data[j == 0 ? 0 : textVertRowIndex][k]) && data[j == 0 ? 0 : textVertRowIndex][k].Trim() != "")
                                {
                                    TextNote text = null;

                                    if (j == 0)
                                    {
                                        // The line width of the note comes from
                                        // dimensionsWidthArray for this column. The view scale is
                                        // multiplied in and divided out again, so it has no net
                                        // effect.
                                        text = activeDocument.Application.ActiveUIDocument.Document.Create.NewTextNote(view, textStart, boardCurveTempEnd, boardNormalTempStart,
                                                    tableDimensions.dimensionsWidthArray[k] * viewScale / viewScale, TextAlignFlags.TEF_ALIGN_CENTER, data[0][k]);
                                    }
                                    else
                                    {                                    
                                        text = activeDocument.Application.ActiveUIDocument.Document.Create.NewTextNote(view, textStart, boardCurveTempEnd, boardNormalTempEnd,
                                                    tableDimensions.dimensionsWidthArray[k] * viewScale / viewScale, TextAlignFlags.TEF_ALIGN_CENTER, data[textVertRowIndex][k]);
                                    }

                                    
                                    // The footer row always takes the footer text type. Other rows
                                    // take the header or body type chosen for the current row.
                                    if (currentRow == data.Count + numberOfTables - 2)
                                    {
                                        text.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        text.TextNoteType = textType;
                                    }


                                    // Horizontal alignment is set from the header list for the
                                    // header row and from the body list otherwise. Both lists need
                                    // an entry for every column index.
                                    Parameter para = text.get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ);

                                        if (j == 0)
                                        {
                                            para.Set(alignmentSet[k]);
                                        }
                                        else
                                        {
                                            para.Set(alignmentTextSet[k]);
                                        }

                                    models.Insert(text);

                                }

                            }
                            else
                            {

                                if (currentRow == data.Count + numberOfTables - 2)
                                {
                                    // Column k's centre is found by moving half of column k-1 plus
                                    // half of column k from the previous centre. With widths 20
                                    // and 30 at scale 1, column 0 sits at X = 10 and column 1 at X
                                    // = 35.
                                    textStart = new XYZ(textStart.X + tableDimensions.cellsWidthArray[k] * viewScale / 2 + tableDimensions.cellsWidthArray[k - 1] * viewScale / 2, -(collofVerticalOffsetForTable[i] - tableDimensions.tableHeightArray.Last() * viewScale) -
                                        ((tableDimensions.fontParameters.footerSize * rowHeightFactor * viewScale - tableDimensions.fontParameters.footerSize * viewScale) / 2) - tableDimensions.fontParameters.footerBorderHeight *
                                        viewScale + tableDimensions.fontParameters.footerPadding * viewScale, 0);
                                }
                                else
                                {
                                    textStart = new XYZ(textStart.X + tableDimensions.cellsWidthArray[k] * viewScale / 2 + tableDimensions.cellsWidthArray[k - 1] * viewScale / 2, textStart.Y, 0);
                                }

                                // In the header row of every column after the first, a note is
                                // created even for a blank cell. Body cells are still skipped when
                                // blank.
                                if ((!String.IsNullOrEmpty(data[textVertRowIndex][k]) && data[textVertRowIndex][k].Trim() != "") || (j == 0))
                                {
                                    TextNote text = null;
                                    if (j == 0)
                                    {
                                        text = activeDocument.Application.ActiveUIDocument.Document.Create.NewTextNote(view, textStart, boardCurveTempEnd, boardNormalTempStart,
                                                    tableDimensions.dimensionsWidthArray[k] * viewScale / viewScale, TextAlignFlags.TEF_ALIGN_CENTER, data[0][k]);
                                        FormProgressThread.ProgressNext();
                                    }
                                    else
                                    {
                                        
                                        text = activeDocument.Application.ActiveUIDocument.Document.Create.NewTextNote(view, textStart, boardCurveTempEnd, boardNormalTempEnd,
                                                    tableDimensions.dimensionsWidthArray[k] * viewScale / viewScale, TextAlignFlags.TEF_ALIGN_CENTER, data[textVertRowIndex][k]);
                                        FormProgressThread.ProgressNext();
                                    }

                                    if (currentRow == data.Count + numberOfTables - 2)
                                    {
                                        text.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        text.TextNoteType = textType;
                                    }

                                    Parameter para = text.get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ);
                                        if (j == 0)
                                        {
                                            para.Set(alignmentSet[k]);
                                        }
                                        else
                                        {
                                            para.Set(alignmentTextSet[k]);
                                        }

                                    models.Insert(text);

                                }

                            }
                        }
                        // These counters advance once per row and are never reset between tables,
                        // which matches the line pass so the footer check fires on the same row.
                        currentRow = currentRow + 1;
                        textVertRowIndex = textVertRowIndex + 1;
                    }
                }

                // Every line and note collected in models becomes one group. The update path then
                // moves and renames that group.
                Group group = ElementUtil.NewGroup(doc, models);

                if (update == true)
                {
                    // On update, the group is moved by the old group's location minus its own, so
                    // it lands where the deleted group stood. With no matching old group, offset
                    // is the origin and the group moves to it.
                    LocationPoint groupLocation = group.Location as LocationPoint;
                    XYZ originalOffset = groupLocation.Point;
                    if (group != null && group.Id != null)
                    {
                        ElementTransformUtils.MoveElement(_commandData.Application.ActiveUIDocument.Document, group.Id, offset - originalOffset);
                    }
                }
                //group name create

                if (update == false)
                {
                    // On a first draw with a non-empty name, the view and the group type both take
                    // that name. A later update can then find the group by comparing its name with
                    // view.Name.
                    if (draftingName != "")
                    {
                        view.ViewName = draftingName;
                        group.GroupType.Name = draftingName;
                    }
                }
                else
                {
                    // On update, the group type is named after the view again, so the next update
                    // finds and replaces this group the same way.
                    group.GroupType.Name = view.Name;
                }
                FormProgressThread.Finish();
                // The success message is shown before the method's own transaction is committed. A
                // commit failure is swallowed, so it produces no error message.
                MessageBox.Show(Localization.GetString("messageTableSuccess"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Задание-2951-Начало

                if(MODELESS_TRANS != null)
                {
                    try
                    {
                        MODELESS_TRANS.Commit();
                    }
                    catch { }
                }

                // Задание-2951-Конец


            }
            catch (Exception ex)
            {
                try
                {
                    // Closing the progress window is wrapped separately so that a failure there
                    // cannot stop the rollback and the error message that follow.
                    FormProgressThread.Finish();
                }
                catch { }
                // Задание-2951-Начало

               try
               {
                    // Any failure while drawing rolls back the transaction this method opened.
                    // The error is then shown.
                    if (MODELESS_TRANS != null)
                        MODELESS_TRANS.RollBack();
                }
                catch { }

                // Задание-2951-Конец
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }
    
       
    }
}
