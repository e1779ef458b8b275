/*
 * Builds the data table for family symbols by letting the base class build its usual table and
 * then appending two more columns, one for host type and one for insert rule. Every ref dictionary
 * is passed straight through, so the caller still gets the parameter and grouping data the base
 * class collects.
 */
using System.Collections.Generic;
using System.Data;

using Autodesk.Revit.DB;

using Tallenex;
using System.Windows;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;

using ParameterInfo = Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo;


namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
  public class ElementsToDataTable4Symbols : ElementsToDataTable
  {
    public ElementsToDataTable4Symbols(bool showProgressBar)
      : base(showProgressBar)
    {

    }

    public override DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
    {
      DataTable dtSymbols = base.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, addBidGouping,temp, ref groupingFields);
      // The two columns are added after the base table is built, so they come last. They are
      // created empty, and every existing row holds DBNull in them until someone fills them. If
      // the base table already has a column with either name, Columns.Add throws.
      dtSymbols.Columns.Add(FamilySymbolController.HostType_ParameterName);
      dtSymbols.Columns.Add(FamilySymbolController.InsertRule_ParameterName);
      
      return dtSymbols;
    }
  }
}
