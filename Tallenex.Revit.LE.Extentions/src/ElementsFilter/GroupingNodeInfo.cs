/*
 * Each node holds a string and an optional next node, forming a linked chain.
 */
namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
  public class GroupingNodeInfo
  {
    public string filterTypeString{get;set;}
    public GroupingNodeInfo NextLevelInfo { get; set; }
  }
}
