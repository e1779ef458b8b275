/*
 * Walks Revit element hierarchies (nested family instances, assemblies, groups, trusses, curtain
 * grids and beam systems) and flattens them into lists of elements resolved from their ids.
 * GetSubComponents is the shared primitive. It returns null rather than an empty list when nothing
 * resolves, so callers test for null or Count > 0 and treat both as a leaf. The lowest-level
 * overloads recurse through it and accumulate into a caller-owned list passed by ref, checking ids
 * already present before most additions. Most methods catch exceptions and return whatever was
 * gathered, null, or an empty list, so a failure shows up only as a shorter or missing result.
 */
namespace Tallenex.Revit.LE.Extentions.Utilities
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Structure;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public static class SubComponentsUtilities
	{
		/// <summary>
		/// Appends element, then its SuperComponent, then that one's, so the list runs from
		/// innermost to outermost; for C nested in B nested in A it ends as [C, B, A]. A super
		/// component that is not a FamilyInstance is still added but ends the climb. A null list is
		/// replaced by a new one, which the ref hands back, and failures are logged, leaving what
		/// was added so far.
		/// </summary>
		public static void GetAllSuperComponents(Element element, ref List<Element> foundElements)
		{
			try
			{
				if (foundElements == null)
					foundElements = new List<Element>();
				foundElements.Add(element);
				if (element is FamilyInstance)
				{
					var familyInstance = element as FamilyInstance;
					if (familyInstance != null && familyInstance.SuperComponent != null)
						GetAllSuperComponents(familyInstance.SuperComponent, ref foundElements);
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Get Highest SuperComponent from input element
		/// </summary>
		/// <param name="familyInstance"></param>
		/// <returns></returns>
		public static FamilyInstance GetSuperComponentFromElement(FamilyInstance familyInstance)
		{
			// Recurses upward until an instance has no SuperComponent and returns that top
			// instance; for C inside B inside A it returns A, and an instance with no parent
			// returns itself. Returns null when a parent in the chain is not a FamilyInstance or
			// when an exception occurs, including for a null argument.
			try
			{
				if (familyInstance.SuperComponent != null)
				{
					FamilyInstance result = familyInstance.SuperComponent as FamilyInstance;

					if (result != null)
					{
						return GetSuperComponentFromElement(result);
					}
					else
					{
						return null;
					}
				}
				else
				{
					return familyInstance;
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Depth-first descent in which each sub-component that has its own sub-components is
		/// recursed into and only leaves are added, so intermediate nested families never appear in
		/// result. result must be non-null because the id check calls Any on it; any exception ends
		/// the walk silently with a partial list.
		/// </summary>
		public static void GetAllLowestLevelSubcomonents(FamilyInstance superComponent, ref List<Element> result)
		{
			try
			{
				if (superComponent != null)
				{
					List<Element> subComponents = GetSubComponents(superComponent);
					if (subComponents != null && subComponents.Count > 0)
					{
						foreach (Element e in subComponents)
						{
							// An element already listed is skipped together with its whole
							// subtree, which keeps repeated ids from being added twice.
							if (e != null && !result.Any(x => x.Id == e.Id))
							{
								if (e is FamilyInstance)
								{
									var fi = e as FamilyInstance;
									if (fi != null)
									{
										List<Element> subFis = GetSubComponents(fi);

										// GetSubComponents returns null for a leaf, so both null
										// and empty go to the add branch.
										if (subFis != null && subFis.Count > 0)
											GetAllLowestLevelSubcomonents(fi, ref result);
										else
											result.Add(e);
									}
								}
								else
								{
									result.Add(e);
								}
							}
						}
					}
					else
					{
						// due to method get component ids miss stuffs, we added it manually
						result.Add(superComponent);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// True only when GetSubComponents resolves at least one element; a null input or an
		/// exception yields false.
		/// </summary>
		public static bool HasSubComponents(FamilyInstance fi)
		{
			try
			{
				if (fi != null)
				{
					List<Element> result = GetSubComponents(fi);
					if (result != null && result.Count > 0)
						return true;
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Assembly members come from AssemblyInstanceUtilities.GetMembers; members with nested
		/// sub-components are flattened through the FamilyInstance overload, and the others are
		/// added once by id. This overload has no catch, so exceptions propagate, and
		/// elementsForTag must be non-null for the Any checks.
		/// </summary>
		public static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> elementsForTag)
		{
			if (assembly != null)
			{
				List<Element> members = AssemblyInstanceUtilities.GetMembers(assembly);
				if (members != null && members.Count > 0)
				{
					foreach (Element member in members)
					{
						if (member is FamilyInstance)
						{
							FamilyInstance fi = member as FamilyInstance;
							if (fi != null)
							{
								List<Element> subFis = GetSubComponents(fi);
								if (subFis != null && subFis.Count > 0)
									GetAllLowestLevelSubcomonents(fi, ref elementsForTag);
								else if (!elementsForTag.Any(x => x.Id == member.Id))
									elementsForTag.Add(member);
							}
						}
						else
						{
							if (!elementsForTag.Any(x => x.Id == member.Id))
								elementsForTag.Add(member);
						}
					}
				}
			}
		}

		/// <summary>
		/// A super component with no sub-components is added after the call only when the
		/// single-instance overload has not already added it, so it appears once.
		/// </summary>
		public static List<Element> GetAllLowestLevelSubcomonents(List<FamilyInstance> superComponents)
		{
			List<Element> result = new List<Element>();
			// A null superComponents list or any failure stops the loop and returns the elements
			// gathered so far, possibly an empty list.
			try
			{
				foreach (FamilyInstance superComponent in superComponents)
				{
					// Every super component shares one result list, so leaves of later ones are
					// checked against leaves already collected from earlier ones.
					GetAllLowestLevelSubcomonents(superComponent, ref result);
					// Skipped when the recursive call already listed its id.
					if (!HasSubComponents(superComponent) && !result.Any(x => x.Id == superComponent.Id))
						result.Add(superComponent);
				}
			}
			catch { }
			return result;
		}

		public static void GetAllTrussMembers(Truss superComponent, ref List<Element> subComponents)
		{
			// The ref list is always replaced before anything else, so elements the caller passed
			// in are discarded and the result holds only this truss's members.
			subComponents = new List<Element>();
			try
			{
				if (superComponent != null)
				{
					foreach (var idMember in superComponent.Members)
					{
						Autodesk.Revit.DB.Element member = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(superComponent.Document, idMember);
						if (member != null)
						{
							var fi = member as FamilyInstance;
							// For a member that is not a FamilyInstance, fi is null and
							// GetSubComponents returns null, so the member falls through to the
							// id-checked add.
							List<Element> subFis = GetSubComponents(fi);
							if (fi != null && subFis != null && subFis.Count > 0)
							{
								GetAllLowestLevelSubcomonents(fi, ref subComponents);
							}
							else if (!subComponents.Any(x => x.Id == member.Id))
							{
								subComponents.Add(member);
							}
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Get All Group Elements: Group Elements includes Group Members to Group Sub-members
		/// </summary>
		/// <param name="groupElement"></param>
		/// <returns></returns>
		public static List<Element> GetAllGroupElements(Group groupElement)
		{
			// Holds only the direct members resolved by GetGroupElements, and returns null rather
			// than an empty list when the group is null, has no resolvable members or the lookup
			// fails.
			List<Element> elementList = null;
			try
			{
				List<Element> groupMembers = GetGroupElements(groupElement);
				if (groupMembers != null && groupMembers.Count > 0)
				{
					elementList = new List<Element>();
					foreach (var groupMember in groupMembers)
					{
						if (groupMember != null)
						{
							elementList.Add(groupMember);
						}
					}
				}
			}
			catch { elementList = null; }
			return elementList;
		}

		/// <summary>
		/// Get All Assembly Elements: Assembly Elements includes Assembly's Members to their sub-members
		/// </summary>
		/// <param name="assemblyInstance"></param>
		/// <returns></returns>
		public static List<Element> GetAllAssemblyElements(AssemblyInstance assemblyInstance)
		{
			// Stays null when the assembly or its document is null or when no member id resolves.
			List<Element> elementList = null;
			if (assemblyInstance != null && assemblyInstance.Document != null)
			{
				List<Element> members = new List<Element>();
				ICollection<ElementId> memberIds = assemblyInstance.GetMemberIds();
				if (memberIds != null && memberIds.Count > 0)
				{
					foreach (var memberId in memberIds)
					{
						Element member = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(assemblyInstance.Document, memberId);
						if (member != null)
							members.Add(member);
					}
				}
				// A part reached through two members of the same family tree is listed once.
				if (members != null && members.Count > 0)
				{
					elementList = new List<Element>();
					foreach (var member in members)
					{
						if (member != null)
						{
							if (member is FamilyInstance)
							{
								// for mech equipment get super component, then its subcomponent
								var familyInstance = member as FamilyInstance;
								// GetSubComponents yields null or a non-empty list, so this branch
								// runs for any instance that has children or a parent, and the
								// whole family tree is then expanded from its top instance. A
								// member whose upward climb returns null is dropped entirely.
								if (GetSubComponents(familyInstance) != null || familyInstance.SuperComponent != null)
								{
									var fi = GetSuperComponentFromElement(member as FamilyInstance);
									if (fi != null)
									{
										List<Element> subMembers = new List<Element>();
										GetAllLowestLevelSubcomonents(fi, ref subMembers);
										if (subMembers != null && subMembers.Count > 0)
										{
											foreach (Element e in subMembers)
											{
												if (e != null && !elementList.Any(x => x.Id == e.Id))
													elementList.Add(e);
											}
										}
									}
								}
								else
								{
									// Standalone instances here and non-family members below are
									// added without the id check used for tree leaves.
									elementList.Add(member);
								}
							}
							else
							{
								elementList.Add(member);
							}
						}
					}
				}
			}
			return elementList;
		}

		/// <summary>
		/// Get All curtain grid Elements: Get Panels and all Mullions
		/// </summary>
		/// <param name="document"></param>
		/// <param name="curtainGrid"></param>
		/// <returns></returns>
		public static List<Element> GetAllCurtainGridPanelsAndMullions(Document document, CurtainGrid curtainGrid)
		{
			// Panels are added before mullions, and the result is an empty list rather than null
			// when the grid yields neither or a lookup fails.
			List<Element> allMembers = new List<Element>();
			try
			{
				List<Element> panels = GetPanels(document, curtainGrid);
				if (panels != null && panels.Count > 0)
				{
					foreach (var panel in panels)
					{
						if (panel != null)
							allMembers.Add(panel);
					}
				}
				List<Element> mullions = GetMullions(document, curtainGrid);
				if (mullions != null && mullions.Count > 0)
				{
					foreach (var mull in mullions)
					{
						if (mull != null)
							allMembers.Add(mull);
					}
				}
			}
			catch { }
			return allMembers;
		}

		/// <summary>
		/// Get All Group's Members
		/// </summary>
		/// <param name="group"></param>
		/// <returns></returns>
		public static List<Element> GetGroupElements(Group group)
		{
			// result stays null until the first member resolves, so an empty or unresolvable group
			// returns null rather than an empty list.
			List<Element> result = null;
			try
			{
				if (group != null && group.Document != null)
				{
					var temp = group.GetMemberIds();
					if (temp != null && temp.Count > 0)
					{
						for (int i = 0; i < temp.Count; i++)
						{
							Autodesk.Revit.DB.Element member = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(group.Document, temp[i]);
							if (member != null)
							{
								if (result == null)
									result = new List<Element>();
								result.Add(member);
							}
						}
					}
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Get Sub Components  as ElementSet
		/// </summary>
		/// <param name="fi"></param>
		/// <returns></returns>
		public static ElementSet GetSubComponentsAsElementSet(this FamilyInstance fi)
		{
			// Extension form of GetSubComponents; the possibly null list is handed straight to
			// ConvertToElementSet.
			List<Element> subComponents = GetSubComponents(fi);
			return Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.ConvertToElementSet(subComponents);
		}

		/// <summary>
		/// Get Sub Components  as generic List
		/// </summary>
		/// <param name="fi"></param>
		/// <returns></returns>
		public static List<Element> GetSubComponents(FamilyInstance fi)
		{
			// Ids that do not resolve to an element are skipped. The list is created only on the
			// first resolved element, so a leaf returns null and never an empty list.
			List<Element> subComponents = null;
			if (fi != null && fi.Document != null)
			{
				var temp = fi.GetSubComponentIds();
				if (temp != null)
				{
					foreach (var id in temp)
					{
						if (id != null)
						{
							Autodesk.Revit.DB.Element element = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(fi.Document, id);
							if (element != null)
							{
								if (subComponents == null)
									subComponents = new List<Element>();
								subComponents.Add(element);
							}
						}
					}
				}
			}
			return subComponents;
		}

		/// <summary>
		/// Get Panels
		/// </summary>
		/// <param name="document"></param>
		/// <param name="curtainGrid"></param>
		/// <returns></returns>
		public static List<Element> GetPanels(Document document, CurtainGrid curtainGrid)
		{
			// Follows the same null-until-first-hit pattern as GetSubComponents, applied to the
			// grid's panel ids and resolved in the given document.
			List<Element> subComponents = null;
			if (curtainGrid != null && document != null)
			{
				var temp = curtainGrid.GetPanelIds();
				if (temp != null)
				{
					foreach (var id in temp)
					{
						if (id != null)
						{
							Autodesk.Revit.DB.Element element = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(document, id);
							if (element != null)
							{
								if (subComponents == null)
									subComponents = new List<Element>();
								subComponents.Add(element);
							}
						}
					}
				}
			}
			return subComponents;
		}

		/// <summary>
		/// Get Mullions
		/// </summary>
		/// <param name="document"></param>
		/// <param name="curtainGrid"></param>
		/// <returns></returns>
		public static List<Element> GetMullions(Document document, CurtainGrid curtainGrid)
		{
			// Mirrors GetPanels for mullion ids and returns null when none resolve.
			List<Element> subComponents = null;
			if (curtainGrid != null && document != null)
			{
				var temp = curtainGrid.GetMullionIds();
				if (temp != null)
				{
					foreach (var id in temp)
					{
						if (id != null)
						{
							Autodesk.Revit.DB.Element element = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(document, id);
							if (element != null)
							{
								if (subComponents == null)
									subComponents = new List<Element>();
								subComponents.Add(element);
							}
						}
					}
				}
			}
			return subComponents;
		}

		/// <summary>
		/// Get All Beams As Element Set
		/// </summary>
		/// <param name="beamSystem"></param>
		/// <returns></returns>
		public static ElementSet GetAllBeamsAsElementSet(BeamSystem beamSystem)
		{
			// Returns null when the beam system is null, has no beams or the lookup fails;
			// otherwise the ElementSet is created on the first resolved beam.
			ElementSet elementSet = null;
			try
			{
				ICollection<ElementId> temp = beamSystem.GetBeamIds();
				if (temp != null && temp.Count > 0)
				{
					foreach (var id in temp)
					{
						if (id != null)
						{
							Autodesk.Revit.DB.Element element = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(beamSystem.Document, id);
							if (element != null)
							{
								if (elementSet == null)
									elementSet = new ElementSet();
								elementSet.Insert(element);
							}
						}
					}
				}
			}
			catch { }
			return elementSet;
		}
	}
}
