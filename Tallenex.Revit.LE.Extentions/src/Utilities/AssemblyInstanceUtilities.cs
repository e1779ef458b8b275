/*
 * Wraps Revit AssemblyInstance membership: it adds or removes members by turning elements into
 * ElementId lists, resolves the assembly that a view belongs to, and lists the member elements. No
 * transaction is started here, so callers that change membership must already have one open, as
 * the Revit API requires. Every method catches its exceptions: the change methods log them through
 * DebugUtilities, GetAssemblyInstance returns null, and GetMembers returns whatever it has
 * collected. The ref parameters are never reassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class AssemblyInstanceUtilities
    {
        /// <summary>
        /// A null assembly or member makes the call return silently without logging. The single
        /// element is wrapped in a one-item list because AddMemberIds takes a collection.
        /// </summary>
        public static void AddMember(ref AssemblyInstance assemblyInstance, Element member)
        {
            try
            {
                if (assemblyInstance == null || member == null)
                {
                    return;
                }

                List<ElementId> ids = new List<ElementId>();
                ids.Add(member.Id);
                assemblyInstance.AddMemberIds(ids);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" AddMember(ref AssemblyInstance assemblyInstance, Element member)  ", ex);
            }
        }

        public static void AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)
        {
            try
            {
                if (assemblyInstance == null || membersToAdd == null)
                {
                    return;
                }

                // A null entry in the list throws inside Select, and that exception is caught and
                // logged, so none of the elements are added.
                List<ElementId> ids = membersToAdd.Select(x => x.Id).ToList();
                assemblyInstance.AddMemberIds(ids);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" AddMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToAdd)  ", ex);
            }
        }

        /// <summary>
        /// Removal follows the same rules as AddMembers, and the same null handling applies.
        /// </summary>
        public static void RemoveMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)
        {
            try
            {
                if (assemblyInstance == null || membersToDelete == null)
                {
                    return;
                }

                List<ElementId> ids = membersToDelete.Select(x => x.Id).ToList();
                assemblyInstance.RemoveMemberIds(ids);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteMembers(ref AssemblyInstance assemblyInstance, List<Element> membersToDelete)  ", ex);
            }
        }

        /// <summary>
        /// Makes the destination view a member of the source view's assembly. Nothing happens when
        /// the source has no associated assembly, or when either the resolved assembly or the
        /// destination is null. A null source throws, and the exception is logged.
        /// </summary>
        public static void CopyAssemblyInstanceId(View source, ref View destination)
        {
            try
            {
                if (source.AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
                {
                    AssemblyInstance ai = AssemblyInstanceUtilities.GetAssemblyInstance(source);
                    AssemblyInstanceUtilities.AddMember(ref ai, destination);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns null for a null view, for a view with no associated assembly, or when the id
        /// resolves to something that is not an AssemblyInstance.
        /// </summary>
        public static AssemblyInstance GetAssemblyInstance(View view)
        {
            try
            {
                if (view == null)
                {
                    return null;
                }

                if (view.AssociatedAssemblyInstanceId == ElementId.InvalidElementId)
                {
                    return null;
                }

                return ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId) as AssemblyInstance;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Always returns a new list, never null. Each id is resolved in its own try block, so one
        /// id that fails or resolves to null is skipped without losing the other members.
        /// </summary>
        public static List<Element> GetMembers(AssemblyInstance assemblyInstance)
        {
            List<Element> result = new List<Element>();
            try
            {
                if (assemblyInstance != null)
                {
                    List<ElementId> memberIds = assemblyInstance.GetMemberIds().ToList();
                    foreach (ElementId id in memberIds)
                    {
                        try
                        {
                            Element element = ElementInfoCS.GetElement(assemblyInstance.Document, id);
                            if (element != null)
                            {
                                result.Add(element);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return result;
        }
    }
}
