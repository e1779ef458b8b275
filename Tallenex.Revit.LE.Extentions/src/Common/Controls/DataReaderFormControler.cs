/*
 * Builds the column filter and its remembered selection for a data reader form, taking the offered
 * fields from a list of names given at construction. GetFilter first assembles the ElementFilter
 * and then loads the saved selection through it. Only when no selection can be loaded does it
 * write a default selection back, so a stored choice takes precedence over the defaults.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    internal class DataReaderFormControler : BidBrowserControler
    {
        /// <summary>
        /// Field names offered in the filter, each used as both the display name and the mlCode;
        /// when null or empty, GetFilter falls back to a single Type column.
        /// </summary>
        private List<string> _controlerFields = null;
        /// <summary>
        /// Number of trailing names in _controlerFields to leave out, where zero or negative means
        /// none; for example, five names and 2 keep the first three.
        /// </summary>
        private int _fieldsNumberNotInGroup = 0;

        /// <summary>
        /// Only when true does _fieldsNumberNotInGroup trim the offered fields; the default
        /// selection is trimmed whether or not this is set.
        /// </summary>
        public bool InsertToConfigureOnlyYellowFields { get; set; }

        public DataReaderFormControler() { }
        public DataReaderFormControler(List<string> controlerFields) 
        {
            _controlerFields = controlerFields;
        }

        public DataReaderFormControler(List<string> controlerFields, int fieldsNumberNotInGroup)
        {
            _controlerFields = controlerFields;
            _fieldsNumberNotInGroup = fieldsNumberNotInGroup;
        }

        /// <summary>
        /// Both outputs start as null and can stay null, since exceptions in each branch are caught
        /// and dropped.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;

            if (_controlerFields != null && _controlerFields.Count > 0)
            {
                try
                {
                    ElementFilter filter_1 = new ElementFilter();
                    filter_1.Fields = new List<Field>();
                    filter_1.Groups = new List<Group>();
                    // SerializationName ties the filter to the stored data read and written by
                    // DeserializeSelected and SerializeSelected below.
                    filter_1.SerializationName = GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;

                    if (!InsertToConfigureOnlyYellowFields)
                    {
                        foreach (string item in _controlerFields)
                        {
                            Field field = new Field();
                            field.Name = item;
                            field.mlCode = item;
                            filter_1.Fields.Add(field);
                        }
                    }
                    else
                    {
                        // Zero or negative behaves the same as the unflagged branch above, so
                        // every name is offered.
                        if(_fieldsNumberNotInGroup == 0 || _fieldsNumberNotInGroup < 0)
                        {
                            foreach (string item in _controlerFields)
                            {
                                Field field = new Field();
                                field.Name = item;
                                field.mlCode = item;
                                filter_1.Fields.Add(field);
                            }
                        }
                        else
                        {
                            // The bound is Count minus the trailing count; if the trailing count
                            // is at least Count, the bound is zero or less and no fields are
                            // added.
                            for (int i = 0; i < (_controlerFields.Count - _fieldsNumberNotInGroup); i++)
                            {
                                Field field = new Field();
                                field.Name = _controlerFields[i];
                                field.mlCode = _controlerFields[i];
                                filter_1.Fields.Add(field);
                            }
                        }
                    }

                    filter = filter_1;

                    // A failed read is treated the same as a missing one, so the defaults below
                    // are used.
                    try
                    {
                        filterSelected = filter.DeserializeSelected();
                    }
                    catch
                    {
                        filterSelected = null;
                    }

                    if (filterSelected == null)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();

                        // Without trimming only the first name is preselected, and index 0 is
                        // valid because the list was checked to be non-empty; with trimming every
                        // kept name is preselected, so five names and 2 give the first three.
                        if (_fieldsNumberNotInGroup == 0 || _fieldsNumberNotInGroup < 0)
                        {
                            filterSelected.Fields.Add(_controlerFields[0]);
                        }
                        else
                        {
                            for (int i = 0; i < (_controlerFields.Count - _fieldsNumberNotInGroup); i++)
                            {
                                filterSelected.Fields.Add(_controlerFields[i]);
                            }
                        }

                        // Storing the default means the next call finds a saved selection and
                        // skips this block.
                        filter.SerializeSelected(filterSelected);
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    ElementFilter filter_1 = new ElementFilter();
                    filter_1.Fields = new List<Field>();
                    filter_1.Groups = new List<Group>();
                    filter_1.SerializationName = GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;

                    {
                        // The fallback offers one field, the Type column, with a fixed mlCode in
                        // place of the column name.
                        Field field = new Field();
                        field.Name = DataReaderGlobalParameters.columnName_Type;
                        field.mlCode = "globalCaptionType";
                        filter_1.Fields.Add(field);
                    }

                    filter = filter_1;

                    try
                    {
                        filterSelected = filter.DeserializeSelected();
                    }
                    catch
                    {
                        filterSelected = null;
                    }

                    if (filterSelected == null)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        // The Type column is also the default selection and is stored the same way
                        // as in the main branch.
                        filterSelected.Fields.Add(DataReaderGlobalParameters.columnName_Type);

                        filter.SerializeSelected(filterSelected);
                    }

                }
                catch { }
            }
        }
    }
}
