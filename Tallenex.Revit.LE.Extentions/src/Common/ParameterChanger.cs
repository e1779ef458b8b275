/*
 * Copies parameter values by name from one Revit element to another through ElementInfoCS. The
 * constructor records which parameter names to copy, taken from the columns of a grid's selected
 * cells. The Change overloads then copy either those names with type checks, an explicit name
 * list, or every target parameter in a given group, and Change_ maps target names of the form
 * "name#comment" to the source parameter "name". Every overload swallows per-parameter failures
 * and ends by regenerating the target document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
  public class ParameterChanger
  {
    private List<string> _paramNames;

    /// <summary>
    /// Names are column names, each kept once in the order SelectedCells yields them: cells in
    /// columns A, A and B give ["A", "B"].
    /// </summary>
    public ParameterChanger(DataGridView dataGridView)
    {
      _paramNames = new List<string>();
      foreach (DataGridViewCell c in dataGridView.SelectedCells)
      {
        String colname = dataGridView.Columns[c.ColumnIndex].Name;
        if (!_paramNames.Contains(colname))
          _paramNames.Add(colname);
      }//foreach(DataGridViewCell c in this.dataGrid.SelectedCells)
    }

    /// <summary>
    /// Change  all defined parameters
    /// </summary>
    /// <param name="elementFrom">Changed element owner</param>
    /// <param name="ElementTo">Changed Element</param>
    public void Change(Element elementFrom,Element ElementTo,bool addHostId)
    {
      // Copies each recorded name only when the source has a non-null value and the target
      // parameter has the same storage and parameter type, then optionally writes the source
      // element's id into the HostID parameter.
      try
      {
        foreach (string name in _paramNames)
        {
          try
          {
            Parameter p=null;
            object value=ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, name,out p);
            //note GetParameterValueInstaceOrType can return objvalue=null
            if (value!=null && p!=null)
            {
              Parameter newParameter = ElementInfoCS.GetParameter(ElementTo, name);
              // When IsActiveUIDocument is false, names stored as ElementId on either side are
              // skipped; if the target lacks the parameter, reading its StorageType here throws
              // and the catch skips the name.
              if (!DocumentManager.IsActiveUIDocument(elementFrom.Document, ElementTo.Document)
                && ((p.StorageType == Autodesk.Revit.DB.StorageType.ElementId) | (newParameter.StorageType == Autodesk.Revit.DB.StorageType.ElementId)))
              {
                continue;
              }
              //Check for compatibility
              if (newParameter!=null && p.StorageType == newParameter.StorageType && p.Definition.ParameterType==newParameter.Definition.ParameterType)
              {
                ElementInfoCS.SetParameterValue(ElementTo, name, value);
              }
            }
          }
          catch (Exception)
          {
          }
        }
        try
        {
          // The source id is written as a double: element id 4512 becomes 4512.0.
          if (addHostId)
          {
            int elementID = elementFrom.Id.IntegerValue;
            ElementInfoCS.SetParameterValue(ElementTo, Tallenex.Revit.LE.Extentions.GlobalConstantsBid.HostID, (double)elementID);
          }
        }
        catch (Exception ex)
        {
        }
      }
      catch (Exception)
      {
      }
      //When most fields changed(there is such feature in template),then Autodesk.Revit.Exceptions.ArgumentException:Could not regenerate for auto segmentation 
      //of document guid:3235e617-18c0-4e85-ae63-78c0322672b0 id: 1138187
      try
      {
        ElementTo.Document.Regenerate();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Unlike the overload above, values are set without checking storage or parameter type; a
    /// failing set skips only that name.
    /// </summary>
    public void Change(Element elementFrom, Element ElementTo, string[] names)
    {
      try
      {
        foreach (string name in names)
        {
          try
          {
            object value = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, name);
            if (value != null)
            {
              ElementInfoCS.SetParameterValue(ElementTo, name, value);
            }
          }
          catch (Exception)
          {
          }
        }
      }
      catch (Exception)
      {
      }
      //When most fields changed(there is such feature in template),then Autodesk.Revit.Exceptions.ArgumentException:Could not regenerate for auto segmentation 
      //of document guid:3235e617-18c0-4e85-ae63-78c0322672b0 id: 1138187
      try
      {
        ElementTo.Document.Regenerate();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Change all parameters of defined group (some as Electrical)
    /// </summary>
    /// <param name="elementFrom"></param>
    /// <param name="elementTo"></param>
    /// <param name="group"></param>
    public void Change(Element elementFrom, Element elementTo,BuiltInParameterGroup group)
    {
      try
      {
        // The loop runs over the target's parameters, and each one in the group takes the source
        // parameter of the same name; source parameters with no match in the target are ignored.
        foreach (Parameter p in elementTo.Parameters)
        {
          try
          {
            if (p.Definition.ParameterGroup == group)
            {
              object value = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, p.Definition.Name);
              if (value != null)
              {
                ElementInfoCS.SetParameterValue(elementTo, p.Definition.Name, value);
              }
            }
          }
          catch (Exception)
          {
          }
        }
      }
      catch (Exception)
      {
      }
      try
      {
        elementTo.Document.Regenerate();
      }
      catch (Exception)
      {
      }
    }
    public void Change_(Element elementFrom, Element elementTo, BuiltInParameterGroup group)
    {
      try
      {
        foreach (Parameter p in elementTo.Parameters)
        {
          try
          {
            if (p.Definition.ParameterGroup == group)
            {
              //Parse names like as xx#yy,where yy - only comment and xx name
              //now need only change parameter with name contains "#"
              string[] parts = p.Definition.Name.Split(new char[] { '#' });
              // "A#B#C" copies from "A"; names without "#" or starting with "#" are skipped, and
              // the value goes into the target parameter under its full name.
              if (parts.Length > 1 && !String.IsNullOrEmpty(parts[0]))
              {
                string name = parts[0];
                object value = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, name);
                if (value != null)
                {
                  ElementInfoCS.SetParameterValue(elementTo, p.Definition.Name, value);
                }
              }
            }
          }
          catch (Exception)
          {
          }
        }
      }
      catch (Exception)
      {
      }
      try
      {
        elementTo.Document.Regenerate();
      }
      catch (Exception)
      {
      }
    }
  }
}
