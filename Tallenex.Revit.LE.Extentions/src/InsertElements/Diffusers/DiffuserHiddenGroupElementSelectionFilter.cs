/*
 * Selection filter that admits only duct terminal family instances that belong to a hidden group.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;

namespace Tallenex.Revit.LE.Extentions.InsertElements.Diffusers
{
    /// <summary>
    /// It is the filter for the selection with RvtSelection
    /// </summary>
    public class DiffuserHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (element.Category == null)
                    return false;

                // Only elements in the duct terminal category can pass; other categories fall
                // through and return false.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                {
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fs = element as FamilyInstance;
                        if (fs != null)
                        {
                            try
                            {
                                // A terminal passes when RvtGroup returns a group id other than
                                // the exact string "--INVALID--". Otherwise it passes only when
                                // the group name differs from "-INVALID_GROUP-".
                                var groupId = RvtGroup.GetGroupID(fs);
                                if (groupId != "--INVALID--")
                                    return true;
                                else
                                {
                                    var group = RvtGroup.GetGroup(fs);
                                    if (group != "-INVALID_GROUP-")
                                        return true;
                                }
                            }
                            catch (Exception)
                            {

                            }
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
