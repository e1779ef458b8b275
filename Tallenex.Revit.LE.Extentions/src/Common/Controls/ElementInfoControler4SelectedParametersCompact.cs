/*
 * Turns a table of Revit elements into a display table with one typed column for each selected
 * parameter, for an element browser. The static factories create the two-column source schema: an
 * element plus a set of editable parameter names. BuildTable reads each source row's element and
 * its type. It records every parameter name in the browser's allParameters and the names shared by
 * all rows in commonParameters, adds typed columns for selected parameters, then fills one output
 * row per element. The browser's selectedParameters and hiddenColumns are read and extended along
 * the way, so they must exist before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using Tallenex.Gui.Forms;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class ElementInfoControler4SelectedParametersCompact : ElementInfoControler4SelectedParameters
    {
        /// <summary>
        /// When true, BuildTable shows a marquee progress window with a cancel button and returns
        /// null if the user cancels.
        /// </summary>
        private bool showProgressBar = false;
      
        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName)
            : base(ParametersFileName, GroupingsFileName)
        {

        }
        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName,
           BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, List<ElementInfoCS> allElements) :
           base(ParametersFileName, GroupingsFileName, defaultParameters, defaultGrouping, allElements) { }
        public ElementInfoControler4SelectedParametersCompact(string ParametersFileName, string GroupingsFileName,
           BuiltInParameter[] defaultParameters, BuiltInParameter[] defaultGrouping, DataTable dataTable, string elementColumnName) :
           base(ParametersFileName, GroupingsFileName, defaultParameters, defaultGrouping, dataTable, elementColumnName) { }
        /// <summary>
        /// Creates an empty source table whose element column holds ElementInfoCS objects, next to
        /// a column for a set of parameter names.
        /// </summary>
        public static DataTable CreateDataTableElementInfoCS()
        {
            DataTable allElements = new DataTable();


            allElements.Columns.Add(GlobalConstantsBid.BidBrowserField_AGAElementHid, typeof(ElementInfoCS));
            allElements.Columns.Add("AGAElementHIDParameters", typeof(HashSet<string>));

            return allElements;
        }
        /// <summary>
        /// Creates the same two-column schema, but with the element column typed as Element, which
        /// is the type BuildTable reads back from that column.
        /// </summary>
        public static DataTable CreateDataTable()
        {

            DataTable allElements = new DataTable();

            allElements.Columns.Add(GlobalConstantsBid.BidBrowserField_AGAElementHid, typeof(Element));
            allElements.Columns.Add("AGAElementHIDParameters", typeof(HashSet<string>));

            return allElements;
        }

        /// <summary>
        /// Returns a new table with every column of data plus one column for each selected
        /// parameter found on the elements or their types, or null if the user cancels. fields2copy
        /// names source columns whose values are copied unchanged into each output row, so each
        /// name must exist in data. When disposeDataAfterProceed is true the source table is
        /// disposed, and the caller must not use it afterwards even though the caller's own
        /// reference is not cleared.
        /// </summary>
        public DataTable BuildTable(DataTable data, ElementBrowserCompact elementBrowser, string[] fields2copy,
            bool disposeDataAfterProceed)
        {

            bool firstTime = false;
            // Both dictionaries are replaced on every call, so they describe only this data.
            // selectedParameters and hiddenColumns are not reset and keep entries from earlier
            // calls.
            elementBrowser.allParameters = new Dictionary<string, ParameterInfo>();

            elementBrowser.commonParameters = new Dictionary<string, ParameterInfo>();
            DataTable newData = new DataTable();

            // Source columns keep their types, are hidden, and are marked selected, so the column
            // step below skips them. A parameter whose name matches a source column therefore
            // keeps the source column's type.
            foreach (DataColumn column in data.Columns)
            {
                newData.Columns.Add(column.ColumnName, column.DataType);

                elementBrowser.hiddenColumns.Add(column.ColumnName);

                if (!elementBrowser.selectedParameters.Contains(column.ColumnName))
                {
                    elementBrowser.selectedParameters.Add(column.ColumnName);
                }
            }

            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();

            }

            HashSet<string> parameters2Track = new HashSet<string>();
            // The body ends with an unconditional break, so it runs one pass; the cancel checks
            // inside leave it early.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                foreach (DataRow row in data.Rows)
                {

                    Element element = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as Element;

                    parameters2Track.Clear();
                    // Instance parameters are recorded before type parameters, so a name present
                    // on both keeps the ParameterInfo built from the instance (flag true).
                    // Type-only names get flag false, and each name is registered once.
                    foreach (Parameter p in element.Parameters)
                    {
                        if (!(elementBrowser.allParameters.ContainsKey(p.Definition.Name)))
                        {
                            elementBrowser.allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                        }
                        parameters2Track.Add(p.Definition.Name);
                    }

                    ElementId typeId = element.GetTypeId();

                    if (typeId != null)
                    {
                        Element elementType = ElementInfoCS.GetElement(element.Document, typeId);
                        if (elementType != null)
                        {
                            foreach (Parameter p in elementType.Parameters)
                            {
                                if (!(elementBrowser.allParameters.ContainsKey(p.Definition.Name)))
                                {
                                    elementBrowser.allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                }
                                parameters2Track.Add(p.Definition.Name);
                            }
                        }
                    }

                    // The first row seeds commonParameters with its own names, since allParameters
                    // holds only that row's names at that point. Each later row removes the names
                    // it lacks on both instance and type. Example: rows with {A,B,C}, {A,C} and
                    // {C,D} leave only C. With no rows the dictionary stays empty.
                    if (!firstTime)
                    {
                        foreach (string pk in elementBrowser.allParameters.Keys.ToList())
                        {
                            elementBrowser.commonParameters.Add(pk, elementBrowser.allParameters[pk]);
                        }
                        firstTime = true;
                    }
                    else
                    {

                        // Iterating a copied key list lets entries be removed inside the loop.
                        foreach (string pk in elementBrowser.commonParameters.Keys.ToList())
                        {
                            if ((!parameters2Track.Contains(pk)))
                            {
                                elementBrowser.commonParameters.Remove(pk);
                            }
                        }
                    }

                    if (showProgressBar && Progress.WasTerminatedByUser) break;


                }
                if (showProgressBar && Progress.WasTerminatedByUser) break;

                // Adds a column for each selected parameter not yet present, typed by storage.
                // Yes/No integers become bool, other integers int, doubles double, and strings
                // string. Element ids become string because the cell holds the referenced
                // element's name. Other storage types get no column.
                foreach (ParameterInfo pi in elementBrowser.allParameters.Values)
                {
                    if (elementBrowser.selectedParameters.Contains(pi.Name) && !newData.Columns.Contains(pi.Name))
                    {
                        switch (pi.StorageType)
                        {
                            case StorageType.Integer:

                                if (pi.ParameterType == ParameterType.YesNo)
                                {
                                    newData.Columns.Add(pi.Name, typeof(Boolean));
                                }
                                else
                                {
                                    newData.Columns.Add(pi.Name, typeof(int));

                                }
                                break;
                            case StorageType.Double:

                                newData.Columns.Add(pi.Name, typeof(double));
                                break;
                            case StorageType.String:

                                newData.Columns.Add(pi.Name, typeof(string));
                                break;

                            case StorageType.ElementId:

                                newData.Columns.Add(pi.Name, typeof(string));
                                break;
                        }
                    }
                }
                // Maps each parameter name to the parameter whose value fills this row's cell; it
                // is cleared for each row.
                Dictionary<string, Parameter> propets = new Dictionary<string, Parameter>();

                foreach (DataRow row in data.Rows)
                {
                    Element element = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as Element;
                    // Starts as the names of the element's own parameters that are not read-only.
                    // Type parameters are never added. Element-id parameters and any parameter
                    // whose value fails to be read or stored are removed below.
                    HashSet<string> editableParameters = new HashSet<string>();
                    propets.Clear();
                    foreach (Parameter p in element.Parameters)
                    {
                        if (!(propets.ContainsKey(p.Definition.Name)))
                        {
                            propets.Add(p.Definition.Name, p);
                            if (!(p.IsReadOnly))
                            {
                                editableParameters.Add(p.Definition.Name);
                            }
                        }
                    }
                    ElementId typeId = element.GetTypeId();

                    if (typeId != null)
                    {
                        Element elementType = ElementInfoCS.GetElement(element.Document, typeId);
                        if (elementType != null)
                        {
                            // Type parameters only fill names the instance lacks, so instance
                            // values win on a name clash.
                            foreach (Parameter p in elementType.Parameters)
                            {
                                if (!(propets.ContainsKey(p.Definition.Name)))
                                {
                                    propets.Add(p.Definition.Name, p);
                                }
                            }
                        }
                    }

                    DataRow newRow = newData.NewRow();

                    newRow["AGAElementHid"] = element;


                    // The set object itself goes into the row, so removals made while filling
                    // values below still show in this cell.
                    newRow["AGAElementHIDParameters"] = editableParameters;
                    foreach (string column in fields2copy)
                    {
                        newRow[column] = row[column];
                    }
                    // Cells for selected parameters that neither the element nor its type has stay
                    // DBNull.
                    foreach (Parameter p in propets.Values)
                    {
                        try
                        {
                            if (elementBrowser.selectedParameters.Contains(p.Definition.Name))
                            {
                                switch (p.StorageType)
                                {
                                    case StorageType.Integer:

                                        if (p.Definition.ParameterType == ParameterType.YesNo)
                                        {
                                            // Any positive integer reads as true; zero and
                                            // negatives read as false.
                                            newRow[p.Definition.Name] = (p.AsInteger() > 0) ? true : false;
                                        }
                                        else
                                        {
                                            newRow[p.Definition.Name] = p.AsInteger();

                                        }
                                        break;
                                    case StorageType.Double:
                                        // Converts to the parameter's display unit, then rounds by
                                        // size: 12.345 gives 12.3, 3.14159 gives 3.14, 0.123456
                                        // gives 0.1235, and 0.0012345678 gives 0.001235. Values at
                                        // or below 0.01, including every negative value, get six
                                        // decimals.
                                        double iii = MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble());
                                        if (iii > 10.0)
                                        {
                                            iii = Math.Round(iii, 1);
                                        }
                                        else if (iii > 1.0)
                                        {
                                            iii = Math.Round(iii, 2);
                                        }
                                        else if (iii > 0.01)
                                        {
                                            iii = Math.Round(iii, 4);
                                        }
                                        else
                                        {
                                            iii = Math.Round(iii, 6);
                                        }
                                        newRow[p.Definition.Name] = iii;
                                        break;
                                    case StorageType.String:

                                        newRow[p.Definition.Name] = p.AsString();
                                        break;

                                    case StorageType.ElementId:
                                        ElementId id = p.AsElementId();

                                        // Ids below zero, including the invalid id -1, give an
                                        // empty string instead of a lookup.
                                        if ((id != null) && (id.IntegerValue >= 0))
                                        {
                                            Element linkedElement = ElementInfoCS.GetElement(element.Document, id);
                                            newRow[p.Definition.Name] = linkedElement.Name;
                                        }
                                        else
                                        {
                                            newRow[p.Definition.Name] = "";
                                        }
                                        // Element-id parameters are removed from the editable set
                                        // whatever their read-only state.
                                        editableParameters.Remove(p.Definition.Name);
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one value only drops that name from the editable set;
                            // the rest of the row is still filled.
                            editableParameters.Remove(p.Definition.Name);
                        }
                    }

                    newData.Rows.Add(newRow);
                    if (Progress.WasTerminatedByUser) break;
                }
                break;
            }

            if (showProgressBar)
            {
                Progress.Hide();
            }
            if (showProgressBar && Progress.WasTerminatedByUser)
            {
                return null;
            }
            // Setting data to null clears only this method's parameter; GC.Collect then forces a
            // full collection.
            if (disposeDataAfterProceed)
            {
                data.Dispose();
                data = null;
                GC.Collect();
            }
            return newData;
        }

    }
}
