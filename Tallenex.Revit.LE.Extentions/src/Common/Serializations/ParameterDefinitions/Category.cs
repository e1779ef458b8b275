/*
 * Holds one BuiltInCategory, used as an entry of ParameterDefinition.Categories.
 */
using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.Common.Serializations.ParameterDefinitions
{
  public class Category
  {
    public BuiltInCategory Id;

  }
}
