/*
 * Extends the base element-to-DataTable builder so the table it returns also carries two columns,
 * named by FamilySymbolController constants, after every column the base produces.
 */
namespace Tallenex.Revit.LorroZo.InsertElements.ByCategory
{
    using Tallenex.Revit.LorroZo.Common;
    using Tallenex.Revit.LorroZo.Common.Controls;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using System.Data;
    
    
    public class ElementsToDataTable4Symbols : ElementsToDataTable
    {
        
        public ElementsToDataTable4Symbols(bool showProgressBar) : 
                base(showProgressBar)
        {
        }
        
        public override DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // The base call fills the rows and the ref parameter dictionaries. Columns added to a
            // table that already has rows hold DBNull in those rows, so nothing here fills the two
            // new columns.
            DataTable table = base.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, addBidGouping, temp, ref groupingFields);
            // DataColumnCollection.Add(string) creates a string column. It throws
            // DuplicateNameException if the base table already has a column with that name.
            table.Columns.Add(FamilySymbolController.HostType_ParameterName);
            table.Columns.Add(FamilySymbolController.InsertRule_ParameterName);
            return table;
        }
    }
}
