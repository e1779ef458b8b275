/*
 * Finds the group an element belongs to and lists a group's members, either as they are or with
 * nested groups flattened into their members. Each method swallows exceptions and returns what it
 * has so far. The member lists are null, not empty, when nothing is found.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace Tallenex.MELVOTOR.ElementUtils {
    public class GroupUtils {

        public static Group GetGroup(Element element) {
            Group group = null;
            try {
                // An element that is itself a Group yields null here, not its parent group.
                if (element is Group) {
                    return group;
                }
                // Any id that does not resolve to a Group leaves the result null.
                if (element != null && element.Document != null && element.GroupId != null) {
                    group = CollectorUtils.GetElement(element.Document, element.GroupId) as Group;
                }

            } catch {
            }

            return group;
        }

        public static List<Element> GetGroupElements(Group group) {
            // Stays null until the first member resolves, so a group with no resolvable members
            // returns null.
            List<Element> elements = null;
            try {
                if (group != null && group.Document != null) {
                    IList<ElementId> idList = group.GetMemberIds();
                    if (idList != null && idList.Count > 0) {
                        for (int i = 0; i < idList.Count; i++) {
                            // Members that no longer resolve are skipped.
                            Element el = CollectorUtils.GetElement(group.Document, idList[i]);
                            if (el != null) {
                                if (elements == null) {
                                    elements = new List<Element>();
                                }
                                elements.Add(el);
                            }
                        }
                    }
                }

            } catch {
            }
            return elements;
        }

        public static List<Element> GetGroupElementsWithRecursion(Group group) {
            // Follows the same null-until-first-member rule as GetGroupElements.
            List<Element> elements = null;
            try {
                if (group != null && group.Document != null) {
                    IList<ElementId> idList = group.GetMemberIds();
                    if (idList != null && idList.Count > 0) {
                        for (int i = 0; i < idList.Count; i++) {
                            Element el = CollectorUtils.GetElement(group.Document, idList[i]);
                            if (el != null) {
                                if (elements == null) {
                                    elements = new List<Element>();
                                }
                                // A nested group contributes its own members, recursively, instead
                                // of itself, so the result holds no Group elements at any depth.
                                if (el is Group) {
                                    elements.AddRange(GetGroupElementsWithRecursion(el as Group));
                                } else {
                                    elements.Add(el);
                                }
                            }
                        }
                    }
                }

            } catch {
            }
            // Any exception ends the walk and returns the members gathered so far.
            return elements;
        }
    }
}
