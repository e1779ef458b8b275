/*
 * Handles the click that computes a value for one target parameter from other parameters of the
 * elements in the browser grid and writes it back. A shared grid helper supplies the elements, the
 * category and the target parameter name, and the user is asked for a text parameter when the
 * helper reports that none is fixed yet. The handler builds a matrix of current values, one list
 * per candidate parameter with one entry per bound row, and passes it to the CalculateValue
 * dialog. On OK it writes the dialog's results by position to the elements' Revit parameters and
 * to the selected grid cells, then refreshes the grid for the target parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Kalkuliere den Wert aus anderen Parametern und schreibe ihn in den gewählten Parameter
        /// </summary>
        private void miCalculateValue_Click(object sender, EventArgs e)
        {
            string sortnr = null;
            List<Element> elements = null;
            DataGridView dTemp = bidBrowser.DataGridView;
            bool ischange = false;
            Category elementscategory = null;
            // The helper reports back through its out and ref arguments: the category, the target
            // parameter name, the elements, and whether a target still has to be picked. A false
            // return ends the handler without doing anything.
            bool getdata = Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out ischange, ref elementscategory, ref sortnr, ref elements, ref dTemp, wrapedCommandData.commandData.Application.ActiveUIDocument.Document, true);

            if (getdata)
            {
                if (ischange)
                {
                    String tofilter = Tallenex.Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
                    // When the helper leaves the target open, the user picks a visible, writable
                    // text parameter of the category. An empty or whitespace answer counts as a
                    // cancel and is rejected on the next check.
                    sortnr = Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, elementscategory, "", ParameterType.Text, Tallenex.Mui.Localization.GetString("globalCaptionSelectWhereToCopy"));
                }
                if (String.IsNullOrWhiteSpace(sortnr))
                    return;
                List<DataGridViewRow> rows = GetSelectedRows();
                // Keeps only selected rows whose grid is bound through a BindingSource whose
                // underlying source is the same table as the row's bound record from GetBoundRow.
                // This cast runs outside the try below, so a grid with another kind of DataSource
                // throws here.
                var boundRows = rows.Where(x => ((BindingSource)x.Cells["AGAElementHid"].OwningColumn.DataGridView.DataSource).DataSource == GetBoundRow(x).Table).ToList();
                // The first selected row decides which column receives the results and which
                // element supplies the parameter definitions. Without a selection, nothing is
                // calculated.
                DataGridViewRow focusedRow = GetSelectedRows().FirstOrDefault();
                // With a single element, the calculation is widened to every element and every
                // bound row in the browser. The focused row still comes from the selection.
                if (elements.Count == 1)
                {
                    elements = GetAllElementsAsElements();
                    var allRows = GetAllRows();
                    boundRows = allRows.Where(x => ((BindingSource)x.Cells["AGAElementHid"].OwningColumn.DataGridView.DataSource).DataSource == GetBoundRow(x).Table).ToList();
                }

                if (focusedRow != null)
                {
                    try
                    {
                        //Liste für die Werte
                        List<DataGridViewCell> toUpdate = new List<DataGridViewCell>();
                        // Only the first column, in column order, whose cell is selected in the
                        // focused row is used, and it contributes one cell per bound row. Example:
                        // if cells 2 and 3 are selected and there are three bound rows, the index
                        // becomes 2 and column 2's three cells are added. Column 3 is skipped
                        // because the index is already set. The resulting order matches boundRows,
                        // which is the order the grid results are written back in.
                        int selectedColumnIndex = -1;
                        foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
                        {
                            foreach (var row in boundRows)
                            {
                                if (selectedColumnIndex == -1 && focusedRow.Cells[column.Index].Selected)
                                    selectedColumnIndex = column.Index;
                                if (selectedColumnIndex == column.Index && focusedRow.Cells[column.Index].Selected)
                                    toUpdate.Add(row.Cells[column.Index]);
                            }
                        }

                        // The focused row's element decides whether the target parameter exists.
                        // Its category is the fallback when the helper returned none.
                        Element element = (GetBoundRow(focusedRow)["AGAElementHid"] as ElementInfoCS).Element;
                        Parameter selectedParameter = ElementInfoCS.GetParameter(element, sortnr);

                        var selectedParameterOriginal = ElementInfoCS.GetParameter(element, sortnr);

                        //rufe den Typen des Bauteils ab
                        Element elementType = ElementInfoCS.GetObjectTypeAsElement(element);

                        //eventuell hat der Parameter einen Wert im Typen
                        if (elementType != null)
                        {
                            try
                            {
                                var selectedParameterFromType = ElementInfoCS.GetParameter(elementType, sortnr);

                                if (selectedParameterFromType != null)
                                {
                                    var val = ElementInfoCS.GetParameter(elementType, sortnr).StorageType;

                                    var originalVal = ElementInfoCS.GetParameter(elementType, sortnr).StorageType;
                                }
                            }
                            catch
                            {
                            }
                        }

                        // If the focused element lacks the target parameter, the handler ends
                        // silently, with no dialog and no message.
                        if (selectedParameter != null)
                        {
                            // Filled as values[parameter][row]: the outer index follows
                            // modifiedParameters and the inner index follows boundRows.
                            var values = new List<List<object>>();

                            var modifiedParameters = new List<KeyValuePair<string, object>>();
                            var modifiedParametersCollected = new List<KeyValuePair<string, object>>();
                            try
                            {
                                modifiedParametersCollected = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>().Where(x => x.Visible).
                                    Select(x => new { name = x.Name, attr = ElementInfoCS.GetParameter(element, x.Name) }).
                                    Where(x => x.attr != null).
                                    Where(x => x.attr.IsReadOnly == false && (x.attr.StorageType == StorageType.Integer || x.attr.StorageType == StorageType.Double) == true).
                                    Where(x => x.attr.StorageType != StorageType.ElementId && x.attr.Definition.UnitType > 0).
                                    Select(x => new KeyValuePair<string, object>(x.attr.Definition.Name, x.attr)).ToList();
                                modifiedParameters = modifiedParametersCollected;
                            }
                            catch
                            {
                                modifiedParameters = new List<KeyValuePair<string, object>>();
                                modifiedParameters.Add(new KeyValuePair<string, object>(selectedParameterOriginal.Definition.Name, selectedParameterOriginal));
                            }

                            // The candidate parameters offered in the dialog come from the
                            // category and are filtered by the target's storage type. Each pair
                            // holds a parameter name as its key, and that key is used for the
                            // lookups below.
                            if (elementscategory != null)
                            {
                                modifiedParameters = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, elementscategory, selectedParameterOriginal.StorageType, false);
                            }
                            else
                            {
                                modifiedParameters = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, element.Category, selectedParameterOriginal.StorageType, false);
                            }


                            object datanull = null;
                            for (int y = 0; y <= modifiedParameters.Count - 1; y++)
                            {
                                var value = new List<object>();
                                foreach (var selectedRow in boundRows)
                                {
                                    Element boundElement = (GetBoundRow(selectedRow)["AGAElementHid"] as ElementInfoCS).Element;
                                    // The instance parameter is tried first and the type parameter
                                    // second. This lets type-level values take part in the
                                    // calculation.
                                    selectedParameter = ElementInfoCS.GetParameter(boundElement, modifiedParameters[y].Key);
                                    if (selectedParameter == null)
                                    {
                                        Element boundElementType = ElementInfoCS.GetObjectTypeAsElement(boundElement);
                                        selectedParameter = ElementInfoCS.GetParameter(boundElementType, modifiedParameters[y].Key);
                                    }
                                    // The displayed grid value is preferred. It is read from the
                                    // column named after the parameter definition.
                                    try
                                    {
                                        value.Add(selectedRow.Cells[selectedParameter.Definition.Name].Value);
                                    }
                                    catch
                                    {
                                        // When the grid has no such column, or no parameter was
                                        // found, the value is read from the model instead. A
                                        // missing value becomes DBNull.Value so that every row
                                        // still gets an entry.
                                        datanull = ElementInfoCS.GetParameterValue(selectedParameter);
                                        if (datanull == null)
                                        {
                                            datanull = System.DBNull.Value;
                                        }

                                        value.Add(datanull);
                                    }
                                }
                                values.Add(value);
                            }



                            // The dialog gets the candidates, the value matrix and the target
                            // storage type. A result is applied only on OK; cancelling leaves both
                            // the model and the grid untouched.
                            Tallenex.Revit.LE.Extentions.CalculateValue.CalculateValue calculate = new Tallenex.Revit.LE.Extentions.CalculateValue.CalculateValue(modifiedParameters, values, selectedParameterOriginal.StorageType);
                            if (calculate.ShowDialog() == DialogResult.OK)
                            {
                                var setsortnr = sortnr;
                                var allelements = new List<Element>();
                                // Registers the target parameter by using the first bound row's
                                // element. An empty boundRows throws here and lands in the outer
                                // catch.
                                allelements.Add((GetBoundRow(boundRows[0])["AGAElementHid"] as ElementInfoCS).Element);
                                AddToAllParametersIfNeeded(setsortnr, allelements);
                                AddToSelectedParameters(sortnr);

                                // The results are read by position twice: by varr for each element
                                // in elements, and by i for each cell in toUpdate.
                                var calculatedValues = calculate.SelectedCalculatedValues;

                                int varr = 0;

                                foreach (var item in elements)
                                {
                                    var currpara = ElementInfoCS.GetParameter(item, sortnr);
                                    // An element without the target parameter throws here, and the
                                    // outer catch reports it. StorageType.None leaves the element
                                    // unchanged, but the element still uses up a result index.
                                    switch (currpara.StorageType)
                                    {
                                        case StorageType.None:
                                            break;
                                        case StorageType.Integer:
                                            try
                                            {
                                                double outDa = 0;
                                                string convalue = calculatedValues[varr].ToString();
                                                // Group separators are stripped before parsing in
                                                // the current culture. Example: in a culture with a
                                                // comma separator, "1,234.5" becomes "1234.5" and
                                                // parses to 1234.5. Cultures with another separator
                                                // keep their string as is.
                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                    convalue = convalue.Replace(",", "");
                                                if (double.TryParse(convalue, out outDa))
                                                {
                                                    // Math.Round rounds half to even by default, so
                                                    // 1234.5 becomes 1234 and 2.5 becomes 2 before the
                                                    // cast to int.
                                                    outDa = Math.Round(outDa, 0);
                                                    int otDaInt = (int)outDa;
                                                    // Unparsable text is skipped without a message, and
                                                    // so is a missing index. The try swallows these
                                                    // failures for the Integer and Double branches only.
                                                    currpara.Set(otDaInt);
                                                }
                                            }
                                            catch
                                            {

                                            }
                                            break;
                                        case StorageType.Double:
                                            try
                                            {
                                                double outDa = 0;
                                                string convalue = calculatedValues[varr].ToString();

                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                    convalue = convalue.Replace(",", "");

                                                if (double.TryParse(convalue, out outDa))
                                                {
                                                    currpara.Set(outDa);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            break;
                                        case StorageType.String:
                                            // A result that is not a string is passed as null.
                                            // Unlike the numeric branches, a failure here is not
                                            // caught locally, so it reaches the outer message box.
                                            currpara.Set(calculatedValues[varr] as string);
                                            break;
                                        case StorageType.ElementId:
                                            // A result that is not an ElementId is passed as null,
                                            // and a failure here also reaches the outer message
                                            // box.
                                            currpara.Set(calculatedValues[varr] as ElementId);
                                            break;
                                        default:
                                            break;
                                    }
                                    varr++;
                                }

                                // The grid cells get the same results as the model, matched to
                                // toUpdate by position. Integer and Double targets receive the
                                // parsed number, and other targets receive the raw result.
                                for (int i = 0; i < toUpdate.Count; i++)
                                {
                                    // At this point selectedParameter holds whatever the
                                    // value-collection loop assigned last: the last candidate
                                    // parameter of the last bound row. Its storage type, not the
                                    // target's, decides the conversion.
                                    if (selectedParameter != null)
                                    {
                                        var pt = selectedParameter.StorageType;
                                        if (selectedParameter.StorageType == StorageType.Integer)
                                        {
                                            try
                                            {
                                                double outDa = 0;
                                                string convalue = calculatedValues[i].ToString();
                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                    convalue = convalue.Replace(",", "");
                                                if (double.TryParse(convalue, out outDa))
                                                {
                                                    outDa = Math.Round(outDa, 0);
                                                    int otDaInt = (int)outDa;
                                                    toUpdate[i].Value = otDaInt;
                                                }
                                                else
                                                    toUpdate[i].Value = calculatedValues[i];
                                            }
                                            catch
                                            {
                                                toUpdate[i].Value = calculatedValues[i];
                                            }
                                        }
                                        else if (selectedParameter.StorageType == StorageType.Double)
                                        {
                                            try
                                            {
                                                double outDa = 0;
                                                string convalue = calculatedValues[i].ToString();
                                                if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                    convalue = convalue.Replace(",", "");

                                                if (double.TryParse(convalue, out outDa))
                                                {
                                                    toUpdate[i].Value = outDa;
                                                }
                                                else
                                                {
                                                    toUpdate[i].Value = calculatedValues[i];
                                                }
                                            }
                                            catch
                                            {
                                                toUpdate[i].Value = calculatedValues[i];
                                            }
                                        }
                                        else
                                        {
                                            toUpdate[i].Value = calculatedValues[i];
                                        }
                                    }
                                    else
                                    {
                                        toUpdate[i].Value = calculatedValues[i];
                                    }
                                }

                                // Runs only after both the model and the grid cells have been
                                // written, with the target parameter name.
                                RefreshDataLIGHT(sortnr);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown inside the outer try is shown with its message
                        // under a localized caption. Parse failures in the numeric branches are
                        // swallowed earlier and never reach this point.
                        System.Windows.Forms.MessageBox.Show(ex.Message, Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

            }
        }
    }
}
