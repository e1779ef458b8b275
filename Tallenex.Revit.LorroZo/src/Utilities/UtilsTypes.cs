/*
 * Gathers Revit elements from nesting hierarchies: the parents above a family instance, the leaf
 * sub-components below it, and the members of trusses, groups, assemblies and curtain grids. The
 * recursive single-element GetAllLowestLevelSubcomonents is the core. The list, assembly and truss
 * overloads and GetAllAssemblyElements call it and skip duplicates by checking element Id with Any
 * over the result list. GetSuperComponentFromElement walks upward so that GetAllAssemblyElements
 * can expand a member from its topmost parent. Most methods catch exceptions and return what they
 * had gathered, null or false; ParameterBindingInformation is a separate holder pairing a binding
 * with its definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Reflection;
using System.Windows.Forms;
using Tallenex.Revit.NetworkLicenseLD;
using Tallenex.Revit.LorroZo.Common;
using Autodesk.Revit.DB.Structure;
namespace Tallenex.Revit.LorroZo.Utilities
{
    /// <summary>
    /// Pairs a Binding with the Definition it applies to; the parameterless constructor leaves both
    /// properties null until they are set.
    /// </summary>
    public class ParameterBindingInformation
    {
        public Autodesk.Revit.DB.Binding BindingType { get; set; }

        public Autodesk.Revit.DB.Definition DefinitionInfo { get; set; }

        public ParameterBindingInformation()
        {

        }

        public ParameterBindingInformation(Autodesk.Revit.DB.Binding bindingType, Autodesk.Revit.DB.Definition definitionInfo)
        {
            BindingType = bindingType;
            DefinitionInfo = definitionInfo;
        }

    }

    public static class SubComponentsUtilities
    {
        /// <summary>
        /// Adds the element, then recurses on its SuperComponent, so the list runs from the given
        /// element up to the topmost parent: for A nested in B nested in C, starting at A gives [A,
        /// B, C]. A null list is replaced by a new one that the caller sees through ref. An
        /// exception is passed to DebugUtilities.WriteLine and stops the walk, keeping what was
        /// already added.
        /// </summary>
        public static void GetAllSuperComponents(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> foundElements)
        {
            try
            {
                if (foundElements == null)
                {
                    foundElements = new List<Autodesk.Revit.DB.Element>();
                }

                foundElements.Add(element);
                // An element that is not a FamilyInstance ends the upward walk right after being
                // added.
                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance != null && familyInstance.SuperComponent != null)
                {
                    SubComponentsUtilities.GetAllSuperComponents(familyInstance.SuperComponent, ref foundElements);
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns the topmost FamilyInstance above the given one, or the instance itself when it
        /// has no parent. It returns null when some parent is not a FamilyInstance, and on any
        /// exception, including one from a null argument.
        /// </summary>
        public static FamilyInstance GetSuperComponentFromElement(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance.SuperComponent != null)
                {
                    FamilyInstance super = familyInstance.SuperComponent as FamilyInstance;
                    if (super != null)
                        return GetSuperComponentFromElement(super);
                    else
                        return null;
                }
                else
                    return familyInstance;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Collects the leaves below the element. A sub-component with sub-components of its own is
        /// recursed into; one without is added unless its Id is already listed. An instance with no
        /// sub-components adds itself without an Id check, and a non-FamilyInstance adds nothing.
        /// An exception ends the walk silently, leaving a partial result.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(Element superComponentElement, ref List<Element> result)
        {
            try
            {
                FamilyInstance fi = superComponentElement as FamilyInstance;

                if (fi != null)
                {
                    if (fi.SubComponents != null && fi.SubComponents.Size > 0)
                    {
                        foreach (Element el in fi.SubComponents)
                        {
                            if (el != null)
                            {
                                // This Id check guards both branches, so a sub-component reached a
                                // second time is neither recursed into nor added again.
                                if (!result.Any(x => x.Id == el.Id))
                                {
                                    if (el is FamilyInstance)
                                    {
                                        FamilyInstance subFI = el as FamilyInstance;
                                        if (subFI != null)
                                        {
                                            if (subFI.SubComponents != null && subFI.SubComponents.Size > 0)
                                                GetAllLowestLevelSubcomonents(subFI, ref result);
                                            else
                                            {

                                                result.Add(el);

                                            }
                                        }
                                    }

                                    else
                                    {
                                        result.Add(el);

                                    }
                                }
                            }
                        }

                    }
                    else
                    {

                        result.Add(fi);
                    }


                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// True only when SubComponents is non-null and non-empty; a null argument or an exception
        /// gives false.
        /// </summary>
        public static bool HasSubComponents(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    if (fi.SubComponents != null)
                    {
                        if (fi.SubComponents.Size > 0)
                            return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Any element that is not a FamilyInstance gives false, and so does null, since the is
        /// test fails for it.
        /// </summary>
        public static bool HasSubComponents(Element el)
        {
            try
            {
                if (el is FamilyInstance)
                    return HasSubComponents(el as FamilyInstance);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Adds each assembly member to the caller's list, or the member's leaves when it has
        /// sub-components, and skips Ids already present. A null assembly leaves the list
        /// untouched. There is no try block here, so an exception from GetMembers reaches the
        /// caller.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> elementsForTag)
        {
            if (assembly != null)
            {
                List<Element> members = assembly.GetMembers();
                if (members != null && members.Count > 0)
                {
                    foreach (Element member in members)
                    {
                        if (member is FamilyInstance)
                        {
                            FamilyInstance fi = member as FamilyInstance;
                            if (fi != null)
                            {
                                if (fi.SubComponents != null && fi.SubComponents.Size > 0)
                                    GetAllLowestLevelSubcomonents(fi, ref elementsForTag);
                                else
                                    if (!elementsForTag.Any(x => x.Id == member.Id))
                                        elementsForTag.Add(member);
                            }

                        }
                        else
                            if (!elementsForTag.Any(x => x.Id == member.Id))
                                elementsForTag.Add(member);

                    }

                }

            }

        }

        /// <summary>
        /// The instance with no sub-components is already added by the recursive call, so the
        /// second add here is skipped when its id is already listed.
        /// </summary>
        public static List<Element> GetAllLowestLevelSubcomonents(List<FamilyInstance> superComponents)
        {
            List<Element> result = new List<Element>();
            try
            {
                foreach (FamilyInstance fi in superComponents)
                {

                    SubComponentsUtilities.GetAllLowestLevelSubcomonents(fi, ref result);

                    if (!SubComponentsUtilities.HasSubComponents(fi) && !result.Any(x => x.Id == fi.Id))
                        result.Add(fi);

                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Only FamilyInstance elements are expanded; any other element in the input is skipped and
        /// does not appear in the result. An exception stops the loop and returns what was
        /// gathered.
        /// </summary>
        public static List<Element> GetAllLowestLevelSubcomonents(List<Element> superComponents)
        {
            List<Element> result = new List<Element>();
            try
            {
                foreach (Element el in superComponents)
                {
                    if (el is FamilyInstance)
                    {
                        SubComponentsUtilities.GetAllLowestLevelSubcomonents(el, ref result);

                        if (!SubComponentsUtilities.HasSubComponents(el) && !result.Any(x => x.Id == el.Id))
                            result.Add(el);

                    }
                }

            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Assigns a new list to the ref parameter before anything else, so whatever the caller
        /// passed in is discarded. Each member id is looked up with ElementInfoCS.GetElement in the
        /// truss's document. Members with sub-components contribute their leaves; others are added
        /// once by Id, and an exception ends the loop silently.
        /// </summary>
        public static void GetAllTrussMembers(Truss superComponent, ref List<Element> subComponents)
        {

            subComponents = new List<Element>();

            try
            {
                if (superComponent != null)
                {
                    foreach (ElementId id in superComponent.Members)
                    {
                        Element member = ElementInfoCS.GetElement(((Element)superComponent).Document, id);

                        if (member != null)
                        {
                            FamilyInstance fi = (member as FamilyInstance);
                            if (fi != null && fi.SubComponents != null && fi.SubComponents.Size > 0)
                                SubComponentsUtilities.GetAllLowestLevelSubcomonents(fi, ref subComponents);
                            else

                                if (!subComponents.Any(x => x.Id == member.Id))
                                    subComponents.Add(member);

                        }


                    }

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns null rather than an empty list when the group has no members, and on any
        /// exception, such as one from a null group. Otherwise it returns the non-null members in
        /// collection order.
        /// </summary>
        public static List<Element> GetAllGroupElements(Group groupElement)
        {

            List<Element> result = null;

            try
            {
                if (groupElement.Members != null && groupElement.Members.Size > 0)
                {
                    result = new List<Element>();
                    foreach (Element el in groupElement.Members)
                    {
                        if (el != null)
                            result.Add(el);

                    }

                }
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the assembly, its document or its member ids are missing. A nested
        /// member is traced to its topmost parent and replaced by every leaf of that parent;
        /// leaves whose id is already listed are not added again.
        /// </summary>
        public static List<Element> GetAllAssemblyElements(AssemblyInstance assemblyInstance)
        {

            List<Element> result = null;

            if (assemblyInstance != null)
            {
                if (assemblyInstance.Document != null)
                {
                    List<Element> assemblyMembers = new List<Element>(); ;

                    ICollection<ElementId> memberIds = assemblyInstance.GetMemberIds();

                    if (memberIds != null && memberIds.Count > 0)
                    {
                        foreach (ElementId id in memberIds)
                        {
                            Element assemblyEl = ElementInfoCS.GetElement(assemblyInstance.Document, id);
                            if (assemblyEl != null)
                            {
                                assemblyMembers.Add(assemblyEl);
                            }
                        }

                        // result becomes a list only when at least one id resolved to an element;
                        // otherwise the method returns null.
                        if (assemblyMembers != null && assemblyMembers.Count > 0)
                        {
                            result = new List<Element>();
                            foreach (Element member in assemblyMembers)
                            {
                                if (member != null)
                                {
                                    if (member is FamilyInstance)
                                    {
                                        // A member in a nesting chain is replaced by all the
                                        // leaves of its topmost parent. Example: members L1 and L2
                                        // are leaves of P, which also has a leaf L3. L1 adds L1,
                                        // L2 and L3; then L2 adds nothing new, so L3 appears even
                                        // though it is not itself a member.
                                        if ((member as FamilyInstance).SubComponents != null || (member as FamilyInstance).SuperComponent != null)
                                        {
                                            FamilyInstance superComponent = GetSuperComponentFromElement(member as FamilyInstance);
                                            // When the upward walk reaches a parent that is not a
                                            // FamilyInstance, the member is left out of the result
                                            // entirely.
                                            if (superComponent == null)
                                                continue;
                                            List<Element> lowestLevel = new List<Element>();

                                            SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponent, ref lowestLevel);
                                            if (lowestLevel != null && lowestLevel.Count > 0)
                                            {
                                                foreach (Element el in lowestLevel)
                                                {
                                                    if (el != null && !result.Any(x => x.Id == el.Id))
                                                    {
                                                        result.Add(el);
                                                    }
                                                }
                                            }
                                            continue;
                                        }
                                    }
                                    // A member outside any nesting chain is added as it is, with
                                    // no Id check.
                                    result.Add(member);
                                }
                            }

                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns panels first, then mullions, skipping null entries. An exception, including one
        /// from a null grid, ends the gathering and returns the partial list, so the result is
        /// never null.
        /// </summary>
        internal static List<Element> GetAllCurtainGridPanelsAndMullions(CurtainGrid curtainGrid)
        {
            List<Element> result = new List<Element>();

            try
            {
                if (curtainGrid.Panels != null && curtainGrid.Panels.Size > 0)
                {
                    foreach (Element el in curtainGrid.Panels)
                    {
                        if (el != null)
                            result.Add(el);
                    }
                }
                if (curtainGrid.Mullions != null && curtainGrid.Mullions.Size > 0)
                {
                    foreach (Element el in curtainGrid.Mullions)
                    {
                        if (el != null)
                            result.Add(el);
                    }
                }
            }
            catch
            {
            }
            return result;

        }





    }

}
