/*
 * Holds a parameter's definition as public fields, such as name, group, type, instance flag,
 * visibility, categories and a value with its display unit. It can also tell, by looking at
 * instances in a document, whether the parameter is shared or a plain project parameter.
 */
using System;
using System.Collections.Generic;

using Tallenex;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.ParameterDefinitions
{
  public class ParameterDefinition
  {
    public bool IsReadOnly;
    public string Name;
    public BuiltInParameterGroup ParameterGroup;
    public ParameterType ParameterType;
    public bool InstanceParameter;

    public Boolean Visible;
    public List<Category> Categories;
    public DisplayUnitType ValueDUT;
    public string Value;
    public bool CheckValue;

    /// <summary>
    /// The lookup goes by the Name field. It walks the categories in order and stops at the first
    /// non-type element that carries the parameter: a shared parameter gives False and a non-shared
    /// one gives True. If no element in any listed category has it, or Categories is empty, the
    /// result is UseDefault. A null Categories list throws.
    /// </summary>
    public TriState IsProjectParameter(Autodesk.Revit.DB.Document document, string name)
    {
      foreach (Category category in Categories)
      {
        FilteredElementCollector collector = new FilteredElementCollector(document);
        collector.OfCategory(category.Id).WhereElementIsNotElementType();
        foreach (var element in collector)
        {
          Parameter parameter = ElementInfoCS.GetParameter(element, Name);
          if (parameter != null)
          {
            if (parameter.IsShared)
            {
              return TriState.False;
            }
            else
            {
              return TriState.True;
            }
          }
        }
      }
      return TriState.UseDefault;


    }

  }


}
