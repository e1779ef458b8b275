/*
 * Selection filter that accepts only duct terminal family instances whose Grouping.RvtGroup
 * lookups return something other than their invalid markers; references are never accepted.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.InsertElements.Diffusers
{
  public class DiffuserHiddenGroupElementSelectionFilter : ISelectionFilter
  {
    public bool AllowElement(Element element)
    {
      if (element != null)
      {
        if(element.Category==null)
        {
          return false;
        }
        // Comparing category ids rejects every element outside the duct terminal category before
        // any group lookup runs.
        if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_DuctTerminal)
        {
          return false;
        }
        if (element is FamilyInstance)
        {
          FamilyInstance fInstance = element as FamilyInstance;
          if (fInstance != null)
          {
            try
            {
              // One lookup returning a value other than its invalid marker is enough; an exception
              // from either lands in the catch, and the element is refused.
              if (Grouping.RvtGroup.GetGroupID(fInstance) != "--INVALID--")
              {
                return true;
              }
              if (Grouping.RvtGroup.GetGroup(fInstance) != "-INVALID_GROUP-")
              {
                return true;
              }
            }
            catch
            {
              ;
            }
            return false;
          }
        }
        return false;
      }
      return false;
    }
    public bool AllowReference(Reference refer, XYZ point)
    {
      return false;
    }
  }
}
