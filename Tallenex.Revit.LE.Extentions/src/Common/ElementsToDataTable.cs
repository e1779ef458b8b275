/*
 * Turns ElementInfoCS objects into one DataTable for the element grids, and later refreshes that
 * table from the model. Every BuildTable overload, BuildTableOpenings2 and the Specific subclass
 * go through Build, which first adds the bookkeeping columns, then a text column for each public
 * string field of ElementInfoCS, then a typed column for each parameter name met while walking the
 * elements. Each row carries its ElementInfoCS in the AGAElementHid column, and UpdateData,
 * RefillColumn and RefillDataTable find a row's element through that cell, so rows without it are
 * skipped. The parameter dictionaries are filled in place rather than replaced, so the caller's
 * own instances collect the results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using ParameterInfo = Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// Builds the element browsers' table: one row per element, with the element's data in the
    /// hidden column AGAElementHid (and in AGAElementHIDParameters the names of its instance parameters that can be edited), a column for each field of ElementInfoCS (the grouping fields)
    /// and a column for each parameter of the elements (instance first, then type). Values are
    /// typed as the grids edit them: doubles in display units, integers (Yes/No as bool), text.
    /// </summary>
    public class ElementsToDataTable
    {
        /// <summary>
        /// The bookkeeping columns: the row's element, its unique id, and the row flags.
        /// </summary>
        public static readonly string UniqueIdColumn = "UNIQUE_ID";
        public static readonly string ElementColumn = "ELEMENT";

        protected bool _showProgressBar;

        public ElementsToDataTable(bool showProgressBar)
        {
            _showProgressBar = showProgressBar;
        }

        /// <summary>
        /// The public text fields of ElementInfoCS, each shown as a column of that name.
        /// </summary>
        public static IEnumerable<FieldInfo> ElementFields
        {
            // Reflection runs on every read, and only public instance fields typed string qualify,
            // so properties such as FullId never get a column; columns follow the order reflection
            // returns.
            get { return typeof(ElementInfoCS).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)); }
        }

        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments)
        {
            // Same as the longer overload with addBidGouping false.
            return BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false);
        }

        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping)
        {
            Dictionary<string, ParameterInfo> groupingFields = new Dictionary<string, ParameterInfo>();
            // A fresh groupingFields dictionary is used here, so the field descriptions Build
            // writes stay local to this call.
            return BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, addBidGouping, false, ref groupingFields);
        }

        /// <summary>
        /// As the other overloads; parameters named in hiddenParameters get no column.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping)
        {
            Dictionary<string, ParameterInfo> groupingFields = new Dictionary<string, ParameterInfo>();
            // Each element is paired with a null row, so Build copies no values from another
            // table; only here are the names in hiddenParameters kept out of the table.
            return Build(new DataTable(), elements.Select(e => Tuple.Create(e, (DataRow)null)), hiddenColumns, hiddenParameters, allParameters, commonParameters, groupingFields);
        }

        /// <summary>
        /// allParameters gets every parameter found, commonParameters those all elements have,
        /// groupingFields the element fields; the bookkeeping columns are added to hiddenColumns.
        /// </summary>
        public virtual DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // The empty set hides no parameter, so every parameter name found on an element gets a
            // column; groupingFields is the caller's dictionary and receives one entry per element
            // field.
            return Build(new DataTable(), elements.Select(e => Tuple.Create(e, (DataRow)null)), hiddenColumns, new HashSet<string>(), allParameters, commonParameters, groupingFields);
        }

        /// <summary>
        /// The openings' table: each element's row also takes the values of its paired row (of
        /// another table) for the columns that table has.
        /// </summary>
        public DataTable BuildTableOpenings2(List<Tuple<ElementInfoCS, DataRow>> dTuples, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // Unlike the other overloads, each tuple's DataRow is merged into the element's new
            // row, and its columns are added to this table.
            return Build(new DataTable(), dTuples, hiddenColumns, hiddenParameters, allParameters, commonParameters, groupingFields);
        }

        /// <summary>
        /// Reads the field groups newGroup asks for into the elements and rewrites the field
        /// columns of the table's rows.
        /// </summary>
        public DataTable RefillDataTable(List<ElementInfoCS> elements, HashSet<string> newSharedParameters, ref Dictionary<string, ParameterInfo> allSharedParameters,
            ref Dictionary<string, ParameterInfo> oldSharedParameters, List<Document> allDocuments, bool refreshFields, DataTable dataTable,
            ElementInfoCS.ElementFieldGroups newGroup, List<Document> linkedDocuments)
        {
            // Fields are read with linkedDocuments, not allDocuments; with refreshFields false
            // only the ElementInfoCS objects change and the table is returned untouched.
            foreach (ElementInfoCS element in elements)
                element.InitializeGroups(linkedDocuments, newGroup);
            if (refreshFields)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Rows whose hidden cell holds no ElementInfoCS (for example DBNull) are left
                    // as they are; only the field columns are rewritten, parameter columns keep
                    // their old values.
                    ElementInfoCS element = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                    if (element != null)
                        WriteFields(element, row);
                }
            }
            return dataTable;
        }

        protected DataTable Build(DataTable table, IEnumerable<Tuple<ElementInfoCS, DataRow>> rows, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, Dictionary<string, ParameterInfo> groupingFields)
        {
            // AddColumn keeps any column the table already has, so a caller-supplied table keeps
            // its own column types for these names.
            AddColumn(table, GlobalConstantsBid.BidBrowserField_AGAElementHid, typeof(ElementInfoCS));
            AddColumn(table, GlobalConstantsBid.AGAElementHIDParameters_ParameterName, typeof(HashSet<string>));
            AddColumn(table, UniqueIdColumn, typeof(string));
            AddColumn(table, ElementColumn, typeof(Element));
            AddColumn(table, GlobalConstantsBid.VIRTUAL_ROW, typeof(bool));
            AddColumn(table, GlobalConstantsBid.AGARowVisible_ParameterName, typeof(bool));
            // hiddenColumns may be null; the set is only added to, never cleared.
            foreach (string name in new[] { GlobalConstantsBid.BidBrowserField_AGAElementHid, GlobalConstantsBid.AGAElementHIDParameters_ParameterName, UniqueIdColumn, ElementColumn, GlobalConstantsBid.VIRTUAL_ROW, GlobalConstantsBid.AGARowVisible_ParameterName })
                hiddenColumns?.Add(name);
            foreach (FieldInfo field in ElementFields)
            {
                AddColumn(table, field.Name, typeof(string));
                // The caption is "globalCaption" followed by the field name; an existing entry of
                // the same name is replaced.
                groupingFields[field.Name] = new ParameterInfo(field.Name, StorageType.String, "globalCaption" + field.Name);
            }

            // Null means no element has been seen yet, which keeps an empty input apart from
            // elements that share no parameter.
            HashSet<string> common = null;
            foreach (Tuple<ElementInfoCS, DataRow> pair in rows)
            {
                ElementInfoCS element = pair.Item1;
                // Skipped entries get no row and do not narrow the common set.
                if (element == null || element.Element == null)
                    continue;
                Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
                // A new dictionary per element, so one element's parameters never fill another's
                // cells.
                List<string> names = GetParameterNamesAndValuesTEMP(hiddenParameters, parameters, element);
                foreach (string name in names)
                {
                    Parameter parameter = parameters[name];
                    // The first element that has a name fixes both its ParameterInfo and its
                    // column type; later elements reuse them.
                    if (!allParameters.ContainsKey(name))
                        allParameters[name] = GetParameterInfo(parameter);
                    if (!table.Columns.Contains(name))
                        AddColumn(table, name, GetColumnType(parameter));
                }
                // Example: first element {Mark, Length}, second {Mark, Width}; common becomes
                // {Mark}, so only Mark lands in commonParameters.
                common = common == null ? new HashSet<string>(names) : new HashSet<string>(common.Intersect(names));

                DataRow row = table.NewRow();
                NewMethodOpeningsRow(true, parameters, element, names, row);
                if (pair.Item2 != null)
                {
                    // Runs after the element's own values are written, so when both tables share a
                    // column name the paired row's value wins.
                    foreach (DataColumn column in pair.Item2.Table.Columns)
                    {
                        if (!table.Columns.Contains(column.ColumnName))
                            AddColumn(table, column.ColumnName, column.DataType);
                        row[column.ColumnName] = pair.Item2[column];
                    }
                }
                table.Rows.Add(row);
            }
            // With no usable element nothing is added; entries already in commonParameters stay.
            foreach (string name in common ?? new HashSet<string>())
                commonParameters[name] = allParameters[name];
            return table;
        }

        /// <summary>
        /// The element's parameters by name (instance parameters, then the type's that the
        /// instance lacks), without those in hiddenParameters; returns their names.
        /// </summary>
        public static List<string> GetParameterNamesAndValuesTEMP(HashSet<string> hiddenParameters, Dictionary<string, Parameter> keynameElements, ElementInfoCS element)
        {
            List<string> names = new List<string>();
            // Instance parameters come first in the sequence, so when the type has a parameter of
            // the same name the instance one is kept.
            Element type = ElementInfoCS.GetObjectTypeAsElement(element.Element);
            IEnumerable<Parameter> parameters = element.Element.Parameters.Cast<Parameter>();
            if (type != null)
                parameters = parameters.Concat(type.Parameters.Cast<Parameter>());
            foreach (Parameter parameter in parameters)
            {
                string name = parameter.Definition.Name;
                // A name already in keynameElements, including one the caller put there before the
                // call, is skipped, so the first parameter of a name wins; nameless parameters are
                // dropped.
                if (string.IsNullOrEmpty(name) || keynameElements.ContainsKey(name) || (hiddenParameters != null && hiddenParameters.Contains(name)))
                    continue;
                keynameElements[name] = parameter;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Fills the row: the element, its flags, its fields when withFields is set, and the
        /// values of the named parameters the table has columns for.
        /// </summary>
        public static void NewMethodOpeningsRow(bool withFields, Dictionary<string, Parameter> keynameElements, ElementInfoCS element, List<string> parameterNames, DataRow row)
        {
            row[GlobalConstantsBid.BidBrowserField_AGAElementHid] = element;
            // Only the instance's writable parameters are listed here; type parameters are never
            // in this set.
            SetIfColumn(row, GlobalConstantsBid.AGAElementHIDParameters_ParameterName,
                new HashSet<string>(element.Element.Parameters.Cast<Parameter>().Where(p => !p.IsReadOnly).Select(p => p.Definition.Name)));
            SetIfColumn(row, UniqueIdColumn, element.Element.UniqueId);
            SetIfColumn(row, ElementColumn, element.Element);
            SetIfColumn(row, GlobalConstantsBid.VIRTUAL_ROW, false);
            SetIfColumn(row, GlobalConstantsBid.AGARowVisible_ParameterName, true);
            foreach (string name in parameterNames)
            {
                // A parameter named like an ElementInfoCS string field is not written, so it
                // cannot overwrite the field column; each name must be a key of keynameElements,
                // which holds when both come from GetParameterNamesAndValuesTEMP.
                if (row.Table.Columns.Contains(name) && !IsField(name))
                    row[name] = GetCellValue(keynameElements[name], row.Table.Columns[name].DataType);
            }
            // Fields are written last, after the bookkeeping cells and parameter values.
            if (withFields)
                WriteFields(element, row);
        }

        /// <summary>
        /// Reads the element's row of the table again from the model.
        /// </summary>
        public static void UpdateData(ElementInfoCS element, ref DataTable dataTable)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                ElementInfoCS rowElement = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                // Every row holding an equal element is rewritten, not just the first.
                if (rowElement == null || !rowElement.Equals(element))
                    continue;
                Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
                // Null hides nothing, but NewMethodOpeningsRow writes only names the table already
                // has columns for, so no column is added here.
                List<string> names = GetParameterNamesAndValuesTEMP(null, parameters, element);
                NewMethodOpeningsRow(true, parameters, element, names, row);
            }
        }

        /// <summary>
        /// Reads the rows of the model element again from the model.
        /// </summary>
        public static void UpdateData(Element element, ref DataTable dataTable)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                ElementInfoCS rowElement = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                // Matches on integer id and on the very same Document object, so the same id in a
                // linked document does not match.
                if (rowElement != null && rowElement.Element != null && rowElement.Element.Id.IntegerValue == element.Id.IntegerValue && rowElement.Element.Document == element.Document)
                    UpdateData(rowElement, ref dataTable);
            }
        }

        /// <summary>
        /// Reads the column's values again from each row's element.
        /// </summary>
        public static void RefillColumn(ref DataTable dataTable, string parameterName)
        {
            // An unknown column name leaves the table unchanged.
            if (!dataTable.Columns.Contains(parameterName))
                return;
            DataColumn column = dataTable.Columns[parameterName];
            foreach (DataRow row in dataTable.Rows)
            {
                ElementInfoCS element = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (element == null || element.Element == null)
                    continue;
                FieldInfo field = typeof(ElementInfoCS).GetField(parameterName);
                if (field != null && field.FieldType == typeof(string))
                {
                    // A string field of ElementInfoCS takes priority over a parameter of the same
                    // name; a null field becomes DBNull.
                    row[column] = field.GetValue(element) ?? DBNull.Value;
                    continue;
                }
                Parameter parameter;
                // The parameter is looked up by name through GetParameterValueInstaceOrType; only
                // its out argument is used.
                ElementInfoCS.GetParameterValueInstaceOrType(element.Element, parameterName, out parameter);
                bool readOnly = column.ReadOnly;
                // ReadOnly is lifted only for this write so a column the grid has locked can still
                // be refreshed, then it is set back to its earlier value.
                column.ReadOnly = false;
                row[column] = parameter == null ? DBNull.Value : GetCellValue(parameter, column.DataType);
                column.ReadOnly = readOnly;
            }
        }

        /// <summary>
        /// The parameter's description as a column of the grids.
        /// </summary>
        public static ParameterInfo GetParameterInfo(Parameter parameter)
        {
            InternalDefinition definition = parameter.Definition as InternalDefinition;
            // A definition that is not an InternalDefinition counts as INVALID, so
            // IsBuiltinParameter is false for it.
            BuiltInParameter builtIn = definition == null ? BuiltInParameter.INVALID : definition.BuiltInParameter;
            return new ParameterInfo(parameter.Definition.Name, parameter.StorageType, null)
            {
                ParameterId = parameter.Id.IntegerValue,
                BuiltinParam = builtIn,
                IsBuiltinParameter = builtIn != BuiltInParameter.INVALID,
                Instance = !(parameter.Element is ElementType),
                IsShared = parameter.IsShared,
                SharedGUID = parameter.IsShared ? parameter.GUID : System.Guid.Empty,
                Guid = parameter.IsShared ? parameter.GUID.ToString() : null
            };
        }

        private static bool IsField(string name)
        {
            // Same test as ElementFields, but for one name, so it agrees with the columns
            // WriteFields fills.
            FieldInfo field = typeof(ElementInfoCS).GetField(name);
            return field != null && field.FieldType == typeof(string);
        }

        private static void WriteFields(ElementInfoCS element, DataRow row)
        {
            // Null field values become DBNull, since the field columns are typed string.
            foreach (FieldInfo field in ElementFields)
                SetIfColumn(row, field.Name, field.GetValue(element) ?? DBNull.Value);
        }

        private static void SetIfColumn(DataRow row, string column, object value)
        {
            // A missing column is skipped silently, so the row helpers also work on tables built
            // without the bookkeeping columns.
            if (row.Table.Columns.Contains(column))
                row[column] = value;
        }

        private static void AddColumn(DataTable table, string name, Type type)
        {
            // A name that already exists keeps its first type; the new type is ignored.
            if (!table.Columns.Contains(name))
                table.Columns.Add(name, type);
        }

        private static Type GetColumnType(Parameter parameter)
        {
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    return typeof(double);
                case StorageType.Integer:
                    // Yes/No parameters are stored as integers but shown as check boxes, hence
                    // bool.
                    return parameter.Definition.ParameterType == ParameterType.YesNo ? typeof(bool) : typeof(int);
                default:
                    // String and ElementId parameters both become text columns.
                    return typeof(string);
            }
        }

        /// <summary>
        /// The parameter's value as the grid shows it; a column of another type takes the value's
        /// text.
        /// </summary>
        private static object GetCellValue(Parameter parameter, Type columnType)
        {
            // A parameter without a value gives an empty cell rather than zero or false.
            if (!parameter.HasValue)
                return DBNull.Value;
            object value;
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    // The internal API value is converted to the parameter's display unit, so the
                    // grid shows the number the user sees in the model.
                    value = MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble());
                    break;
                case StorageType.Integer:
                    value = parameter.Definition.ParameterType == ParameterType.YesNo ? (object)(parameter.AsInteger() != 0) : parameter.AsInteger();
                    break;
                case StorageType.ElementId:
                    // An element id is shown as its display text, not its number.
                    value = parameter.AsValueString();
                    break;
                default:
                    value = parameter.AsString();
                    break;
            }
            if (value == null)
                return DBNull.Value;
            // When the column type differs, the value is written as text in the current culture;
            // for example 1.5 into a string column gives "1.5", or "1,5" under a culture with a
            // decimal comma.
            return columnType == value.GetType() ? value : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Builds the browsers' table into a table the caller has begun (its own columns are kept),
    /// and adds the named extra columns for the user to fill.
    /// </summary>
    public class ElementsToDataTableSpecific : ElementsToDataTable
    {
        public ElementsToDataTableSpecific(bool showProgressBar)
            : base(showProgressBar)
        {
        }

        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, Dictionary<string, ParameterInfo> allParameters,
            Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, DataTable dataTable, HashSet<string> specificParameters)
        {
            // A null table starts empty; otherwise the caller's columns are kept and Build adds
            // only the missing ones. No parameter is hidden, and the field descriptions go to a
            // throwaway dictionary.
            DataTable table = Build(dataTable ?? new DataTable(), elements.Select(e => Tuple.Create(e, (DataRow)null)), hiddenColumns,
                new HashSet<string>(), allParameters, commonParameters, new Dictionary<string, ParameterInfo>());
            if (specificParameters != null)
            {
                // These columns are added after all rows exist, so every row starts with DBNull in
                // them; a name already present keeps its column and type.
                foreach (string name in specificParameters)
                {
                    if (!table.Columns.Contains(name))
                        table.Columns.Add(name, typeof(string));
                }
            }
            return table;
        }
    }
}
