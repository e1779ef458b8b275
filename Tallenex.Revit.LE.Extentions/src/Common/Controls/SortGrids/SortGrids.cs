/*
 * Builds a table of every grid in the document with its name, coordinate extents, curve type and
 * orientation. It shows the table in a sorting dialog and writes the names chosen there back to
 * the grids. SetSetSortGridsMenu decides whether the command appears for a selection. When the
 * user confirms, Sort may register or unregister the grid updater. UpdateDocument then renames in
 * two passes: first to apostrophe-suffixed names, then to the final names, so grids can exchange
 * names.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Localization = Tallenex.Mui.Localization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{
  /// <summary>
  /// Сортировка осей
  /// </summary>
  public class SortGrids
  {
    /// <summary>
    /// Определение необходимости подключить команду в контекстное меню
    /// </summary>
    /// <param name="elements"></param>
    /// <param name="commandData"></param>
    /// <returns></returns>
    public static bool SetSetSortGridsMenu(List<Element> elements, ExternalCommandData commandData)
    {
      // Returns true at the first grid in the list. If an element from a document other than the
      // active one, or an element with no category, comes before any grid, the answer is false; an
      // empty list also gives false.
      foreach (Element element in elements)
      {

        if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
          return false;

        if (element.Category == null)
          return false;

        if (element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Grids)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Reads the grids, lets the user choose new names in FormSortGrids and applies them. When
    /// hideTriger is true, the auto-sort checkbox is unchecked and hidden and the updater
    /// registration is left as it is. A caption that is not null or empty replaces the form's
    /// caption.
    /// </summary>
    public static void Sort(Document doc, bool hideTriger, string caption = null)
    {
      // получим информацию о всех осях в виде DataSet

      DataTable dtGridData = new DataTable("dtGridData");
      // NewName stays DBNull until the form fills it; UpdateDocument renames only rows where it is
      // set.
      dtGridData.Columns.Add("Id", typeof(Int32));
      dtGridData.Columns.Add("NewName", typeof(string));
      dtGridData.Columns.Add("Name", typeof(string));
      dtGridData.Columns.Add("X0", typeof(double));
      dtGridData.Columns.Add("Y0", typeof(double));
      dtGridData.Columns.Add("X1", typeof(double));
      dtGridData.Columns.Add("Y1", typeof(double));
      dtGridData.Columns.Add("CurveType", typeof(string));
      dtGridData.Columns.Add("Orientation", typeof(string));

      DataSet ds = new DataSet("dsData");
      ds.Tables.Add(dtGridData);

      FilteredElementCollector col = new FilteredElementCollector(doc);
      col = col.OfClass(typeof(Grid));

      List<Element> grids = col.ToElements().ToList();

      double x0, x1;

      foreach (Grid grid in grids)
      {

        Curve curve = grid.Curve;

        DataRow dataRow = dtGridData.NewRow();
        // Curves that are neither lines nor arcs keep CurveType as DBNull and so get no
        // Orientation below.
        if (curve is Line)
          dataRow["CurveType"] = "Line";
        else if (curve is Arc)
          dataRow["CurveType"] = "Arc";

        dataRow["Id"] = grid.Id.IntegerValue;
        dataRow["Name"] = grid.Name;

        // For open curves the endpoint X and Y values are stored in ascending order, so X0 <= X1
        // and Y0 <= Y1. For example, a line from (10, 5) to (2, 5) stores X0 = 2, X1 = 10 and Y0 =
        // Y1 = 5.
        if (!curve.IsCyclic)
        {
          x0 = MyGeometry.GetEndPoint(curve, 0).X;
          x1 = MyGeometry.GetEndPoint(curve, 1).X;
          if (x0 < x1)
          {
            dataRow["X0"] = x0;
            dataRow["X1"] = x1;
          }
          else
          {
            dataRow["X0"] = x1;
            dataRow["X1"] = x0;
          }

          x0 = MyGeometry.GetEndPoint(curve, 0).Y;
          x1 = MyGeometry.GetEndPoint(curve, 1).Y;
          if (x0 < x1)
          {
            dataRow["Y0"] = x0;
            dataRow["Y1"] = x1;
          }
          else
          {
            dataRow["Y0"] = x1;
            dataRow["Y1"] = x0;
          }
        }
        else
        {
          // Cyclic curves are stored as a single point, the arc centre, in both coordinate pairs.
          Arc arc = curve as Arc;
          dataRow["X0"] = arc.Center.X;
          dataRow["X1"] = arc.Center.X;

          dataRow["Y0"] = arc.Center.Y;
          dataRow["Y1"] = arc.Center.Y;


        }

        dtGridData.Rows.Add(dataRow);

      }

      // With no grids the dialog is never shown.
      if (dtGridData.Rows.Count == 0)
        return;

      //Определение ориентации оси

      foreach (DataRow dataRow in dtGridData.Rows)
      {

        if (dataRow["CurveType"].ToString() == "Line")
        {
          // A line is Vertical when its X extent is under 0.001 internal units, otherwise
          // Horizontal when its Y extent is, otherwise Diagonal. The example line above has equal
          // Y values and so becomes Horizontal.
          if (Math.Abs((double)dataRow["X0"] - (double)dataRow["X1"]) < 0.001)
            dataRow["Orientation"] = "Vertical";
          else if (Math.Abs((double)dataRow["Y0"] - (double)dataRow["Y1"]) < 0.001)
            dataRow["Orientation"] = "Horizontal";
          else
            dataRow["Orientation"] = "Diagonal";
        }
        else if (dataRow["CurveType"].ToString() == "Arc")
        {
          dataRow["Orientation"] = "Arc";
        }

      }

      FormProgressThread.Finish();

      FormSortGrids sortGridsForm = new FormSortGrids(ds);
      if (!String.IsNullOrEmpty(caption))
        sortGridsForm.Caption = caption;

      if (hideTriger)
      {
        sortGridsForm.checkBoxAutoSortGrids.Checked = false;
        sortGridsForm.checkBoxAutoSortGrids.Visible = false;
        sortGridsForm.HideTriger = hideTriger;
      }
      sortGridsForm.ShowDialog();

      // Nothing is renamed unless the form sets MarkNeed.
      if (sortGridsForm.MarkNeed)
      {
        if (!hideTriger)
        {
          // The form's triggerEnabled choice registers or unregisters GridUpdater under the active
          // add-in id.
          if (sortGridsForm.triggerEnabled)
          {
            GridUpdater.RegisterUpdater(doc.Application.ActiveAddInId);
          }
          else
          {
            GridUpdater.UnregisterUpdater(doc.Application.ActiveAddInId);
          }
        }

        ProgressUtilities.Show(Localization.GetString("messageSortingGrids"));
        UpdateDocument(doc, sortGridsForm.dtGridData);
        Tallenex.Gui.Forms.Progress.Hide();
      }
    }

    /// <summary>
    /// Renames in two passes so grids can exchange names. The first pass gives every marked grid
    /// its new name plus at least one apostrophe, which frees the target names; the second pass
    /// sets the plain new names. When swapping grids 1 and 2, grid 1 first becomes 2' and grid 2
    /// becomes 1', then they become 2 and 1.
    /// </summary>
    private static void UpdateDocument(Document doc, DataTable dtGridData)
    {
      // Commits the form's pending row edits before the rows are read.
      dtGridData.AcceptChanges();
      string up;
      string message;
      foreach (DataRow dataRow in dtGridData.Rows)
      {
        if (!object.ReferenceEquals(dataRow["NewName"], DBNull.Value))
        {
          ElementId gridId = new ElementId(Convert.ToInt32(dataRow["id"]));
          Element el = ElementInfoCS.GetElement(doc, gridId);
          Grid grid = el as Grid;

          bool success = true;
          string up1 = "'";
          // Each rename that fails on a name held by another grid adds one more apostrophe: A', then
          // A'', until a free name is found; any other failure leaves the grid as it is.
          while (success)
          {
            try
            {
              grid.Name = (string)dataRow["NewName"] + up1;
              success = false;
            }
            catch (Exception e)
            {
              string tried = (string)dataRow["NewName"] + up1;
              if (new FilteredElementCollector(doc).OfClass(typeof(Grid)).Any(g => g.Name == tried))
                up1 = up1 + "'";
              else
                success = false;
            }
          }
        }
      }

      bool showMessage = false;
      foreach (DataRow dataRow in dtGridData.Rows)
      {
        if (!object.ReferenceEquals(dataRow["NewName"], DBNull.Value))
        {
          ElementId gridId = new ElementId(Convert.ToInt32(dataRow["id"]));
          Element el = ElementInfoCS.GetElement(doc, gridId);
          Grid grid = el as Grid;
          // Setting the plain name fails here if a grid outside the marked set still holds it.
          // That grid keeps its apostrophe name, and one warning covers all such failures.
          try
          {
            grid.Name = (string)dataRow["NewName"];
          }
          catch (Exception e)
          {
            if (!showMessage)
            {

              up = Localization.GetString("messageUnableChangeGridNames");
              message = Localization.GetString("messageNamesUseOtherGrids");
              up += "\r\n";
              message += "\r\n";
              up += message;

              message = Localization.GetString("messagePseudoMarks");
              up += message;

              string caption = Localization.GetString("messageBoxCaptionMessage");

              MessageBoxUtilities.ShowMessage1(up, MessageBoxIcon.Warning);

              showMessage = true;
            }
          }

        }
      }

    }
  }

}
