/*
 * Selection filter that accepts sprinkler family instances only when the grouping helper reports a
 * group for them, meaning either the group id or the group differs from the helper's invalid
 * marker. Elements with no category, another category or a non-FamilyInstance type are rejected.
 * References are never allowed, so only whole elements can be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Grp = Tallenex.Revit.LE.Extentions.InsertElements.Grouping.RvtGroup;

namespace Tallenex.Revit.LE.Extentions.InsertElements.Sprinklers
{
    public class SprinklerHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {

            if (element != null)
            {
                if (element.Category == null)
                {
                    return false;
                }

                if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Sprinklers)
                {
                    return false;
                }

                if (element is FamilyInstance)
                {
                    var famInst = element as FamilyInstance;
                    if (famInst != null)
                    {
                        try
                        {
                            // Either check alone is enough to accept the element. If the helper
                            // throws, the catch falls through to rejection.
                            if (Grp.GetGroupID(famInst) != "--INVALID--")
                            {
                                return true;
                            }

                            if (Grp.GetGroup(famInst) != "-INVALID_GROUP-")
                            {
                                return true;
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
