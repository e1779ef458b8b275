using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.Mui;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.MELVOTOR.CollectionExtensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]

	public class BeamSelection
	{
		/// <summary>
		/// Will check if the given element is selected and return it or propmpt the User to select one
		/// </summary>
		/// <param name="doc">current document</param>
		/// <param name="promptMessage">the message you want to dsiplay to the user</param>
		/// <param name="checkCondition">additionalCondition</param>
		/// <param name="allowedCategories">categories filter(namely OST_StructuralTraming, OST_Beams); </param>
		/// <param name = "beamFamilyMaterialType" > material type</ param >
		public static Element GetOrPromptToSelectStructuralFramingBeam(
			Document doc,
			string promptMessage,
			Func<Element, bool> checkCondition,
			List<BuiltInCategory> allowedCategories = null,
			StructuralMaterialType beamFamilyMaterialType = StructuralMaterialType.Wood)
		{

			// With no categories given, only structural framing is accepted.
			bool noAllowedCat = CollectionUtils.IsNullOrEmptyIList(allowedCategories);
			if (noAllowedCat)
			{
				allowedCategories = new List<BuiltInCategory>() { BuiltInCategory.OST_StructuralFraming };
			}

			ISelectionFilter selFilter = new BeamSelectionFilter(allowedCategories, beamFamilyMaterialType, checkCondition);

			return SelectionUtils.GetElementFromSelectionOrPrompt(doc, selFilter, promptMessage, true);
		}

		public static List<Element> GetOrPromptToSelectStructuralFramingBeams(
			UIDocument uIDoc,
			string promptMessage,
			StructuralMaterialType beamFamilyMaterialType = StructuralMaterialType.Wood)
		{
			ISelectionFilter beamSelectionFilter = new BeamSelectionFilter(
				new List<BuiltInCategory> { BuiltInCategory.OST_StructuralFraming },
				beamFamilyMaterialType,
				VolumeUtils.IsNonZeroVolume);

			return SelectionUtils.GetSelectedElementsOrPrompt(uIDoc, beamSelectionFilter, promptMessage);
		}

		/// <summary>
		/// ISelectionFilter that will aloow non-empty s-beams only
		/// </summary>
		/// <param name="materialType"></param>
		/// <returns></returns>
		public static ISelectionFilter NonEmptyBeamSelectionFilter(StructuralMaterialType materialType)
		{
			ISelectionFilter beamSelectionFilter = new BeamSelectionFilter(
				new List<BuiltInCategory> { BuiltInCategory.OST_StructuralFraming },
				materialType,
				VolumeUtils.IsNonZeroVolume);

			return beamSelectionFilter;
		}

	}

	public class BeamSelectionFilter : ISelectionFilter
	{
		private List<BuiltInCategory> _predefinedCategories;

		private StructuralMaterialType _materialType;

		private Func<Element, bool> CheckCondition;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="prededinedCategories"></param>
		public BeamSelectionFilter(List<BuiltInCategory> prededinedCategories, StructuralMaterialType materialType, Func<Element, bool> checkCondition)
		{
			this._predefinedCategories = prededinedCategories;
			this._materialType = materialType;
			this.CheckCondition = checkCondition;
		}

		public bool AllowElement(Element element)
		{
			if (element != null)
			{
				// Any exception while testing the element, such as a missing symbol or family,
				// makes the filter reject it instead of ending the selection.
				try
				{
					bool condition = true;
					if (CheckCondition != null)
					{
						condition = CheckCondition(element);
					}

					// Category ids are compared as numbers, and an element with no category is
					// compared as -1.
					bool allowedCategory = _predefinedCategories.Any(x => (int)x == (element.Category?.Id.IntOrLong() ?? -1L));

					bool materialAllowed = true;

					// Undefined turns the material check off, and elements that are not family
					// instances pass the material check whatever the setting.
					if (_materialType != StructuralMaterialType.Undefined)
					{
						if (element is FamilyInstance)
						{
							materialAllowed = (element as FamilyInstance).Symbol.Family.StructuralMaterialType == _materialType;
						}
					}
					return condition && allowedCategory && materialAllowed;
				}
				catch { }
			}

			return false;
		}

		public bool AllowReference(Autodesk.Revit.DB.Reference r, XYZ point)
		{
			// References are never filtered, so only whole elements are tested.
			return true;
		}
	}

	public class BeamSystemSelectionFilter : ISelectionFilter
	{
		private StructuralMaterialType _materialType;

		public BeamSystemSelectionFilter(StructuralMaterialType materialType)
		{
			this._materialType = materialType;
		}

		public bool AllowElement(Element element)
		{
			if (element != null && element is BeamSystem)
			{
				try
				{
					bool allowedMaterial = (element as BeamSystem).BeamType != null &&
						(element as BeamSystem).BeamType.Family.StructuralMaterialType == _materialType;

					// A beam system is offered only when it has a beam type of the wanted material
					// and also carries a "Rafter_CONFIG" parameter.
					bool notForbidden = ParameterUtilsAc.GetParameter(element, "Rafter_CONFIG") != null;

					return allowedMaterial && notForbidden;
				}
				catch { }
			}

			return false;
		}

		public bool AllowReference(Autodesk.Revit.DB.Reference r, XYZ point)
		{
			return true;
		}
	}

	public class BeamSystemUtils
	{
		public static List<FamilyInstance> GetAllBeams(BeamSystem beamSystem)
		{
			ElementSet beams = GetAllBeamsAsElementSet(beamSystem);

			// Null comes back instead of an empty list when the system has no readable beams, so
			// callers have to check for null.
			if (beams != null && beams.Size > 0)
			{
				//Cast to List<FamilyInstance> - cast all elements to familyInstance won't be a problem, because we know that all elements in the beamsSystem are FamiliInstaces!
				return GeneralUtils.ConvertToList(beams).Cast<FamilyInstance>().ToList();
			}

			return null;
		}

		public static ElementSet GetAllBeamsAsElementSet(BeamSystem beamSystem)
		{
			// The set stays null until the first beam is found, so a system without beams, or a
			// failure while reading them, gives null instead of an empty set.
			ElementSet allBeamsSet = null;

			try
			{
				var beams = beamSystem.GetBeamIds();
				if (beams != null && beams.Count > 0)
				{
					foreach (var beamId in beams)
					{
						if (beamId != null)
						{
							Element currBeam = CollectorUtils.GetElement(beamSystem.Document, beamId);
							if (currBeam != null)
							{
								if (allBeamsSet == null) allBeamsSet = new ElementSet();
								allBeamsSet.Insert(currBeam);
							}
						}
					}
				}
			}
			catch { }

			return allBeamsSet;
		}

		public static List<Element> FilterBeamSystemsList(List<Element> beamSystems, string desiredBeamsFamilyNameStart)
		{
			try
			{
				// A null or empty list or a blank prefix gives an empty list, never null, and
				// entries that are not beam systems are dropped.
				if (!CollectionUtils.IsNullOrEmpty(beamSystems) && !string.IsNullOrWhiteSpace(desiredBeamsFamilyNameStart))
				{
					return beamSystems.FindAll(x => x != null && x is BeamSystem && (x as BeamSystem).BeamType != null && (x as BeamSystem).BeamType.Family != null &&
						StringUtils.CompareByLeft((x as BeamSystem).BeamType.Family.Name, desiredBeamsFamilyNameStart));
				}
			}
			catch { }

			return new List<Element>();
		}

		/// <summary>
		/// Calculates normal vector and origin of 2D planes of non-rectangular shape
		/// </summary>
		public static void GetPlaneInfo(BeamSystem objBeamSystem, ref XYZ normal, ref XYZ origin)
		{
			CurveArray sketch = objBeamSystem.Profile;
			// The first profile edge sets the reference direction. The loop then takes the first
			// edge whose direction differs from it, or the last edge if none differs.
			XYZ checkVector = CurveUtils.GetEndPoint(sketch[0], 1) - CurveUtils.GetEndPoint(sketch[0], 0);
			checkVector = checkVector.Normalize();
			XYZ curveVector = new();
			XYZ localnormal;

			foreach (Curve curveSegment in sketch)
			{
				curveVector = VectorUtils.GetVectorOfCurve(curveSegment);
				if (!(checkVector.IsAlmostEqualTo(curveVector)))
				{
					break;
				}
			}

			// The cross product of two in-plane directions is normal to the profile plane. It is
			// flipped to point upward (Z >= 0) so the slope is the same whichever way the profile
			// runs.
			localnormal = checkVector.CrossProduct(curveVector);

			if (localnormal.Z < 0) localnormal *= -1;

			localnormal = localnormal.Normalize();

			// The origin is always the start point of the first profile edge.
			XYZ localorigin = CurveUtils.GetEndPoint(sketch[0], 0);

			normal = localnormal;
			origin = localorigin;
		}

		/// <summary>
		/// Calcultes the slopeAngle of the beamSystem formed 2d profile
		/// </summary>
		/// <returns></returns>
		public static double SlopeAngle(BeamSystem oBeamSystem)
		{
			XYZ normal = null;
			XYZ origin = null;

			GetPlaneInfo(oBeamSystem, ref normal, ref origin);

			return SlopeAngle(normal);
		}

		/// <summary>
		/// Calcultes the slopeAngle of the normal vector,determines and corrects the angle to be between 0 and 90°
		/// </summary>
		/// <returns></returns>
		public static double SlopeAngle(XYZ normal)
		{
			double anglbtwn = AngleUtils.SlopeAngle(normal);

			//Correct my calculation to get what Revit gives us
			double result = Math.PI / 2 - anglbtwn;

			return result;
		}

		/// <summary>
		/// Will return a collection of BeamSystem that are part of the current selection. if the selection is empty it will prompt the User to select one
		/// </summary>
		/// <param name="uiApp"></param>
		/// <returns></returns>
		public static List<Element> GetOrPromptToSelectRafterSystem(UIApplication uiApp, StructuralMaterialType beamsMaterialType)
		{
			List<Element> currentSelection =
				SelectionUtils.GetElementsFromSelection(uiApp.ActiveUIDocument, new List<long>() { (long)BuiltInCategory.OST_StructuralFramingSystem });

			// Pre-selected systems are kept only if they pass the same tests as
			// BeamSystemSelectionFilter. If none remain, the user is prompted for one.
			if (!currentSelection.IsNullOrEmptyIList())
			{
				// select only valid rafter systems: BeamType != null && BeamType.Family.StructuralMaterialType == materialType && Rafter_CONFIG present

				currentSelection.RemoveAll(x =>
					(x as BeamSystem).BeamType == null ||
					(x as BeamSystem).BeamType.Family.StructuralMaterialType != beamsMaterialType ||
					ParameterUtilsAc.GetParameter(x, "Rafter_CONFIG") == null);
			}

			if (currentSelection.Count == 0)
			{
				ISelectionFilter selFilter =  new BeamSystemSelectionFilter(beamsMaterialType);
				// When prompting, the list holds at most one system, and it stays empty if nothing
				// is picked.
				Element curBeamSystem = SelectionUtils.PromptUserToSelectInModel(uiApp.ActiveUIDocument, ObjectType.Element, selFilter, Localization.GetString("messagePleaseSelectRafterSystem"), true);

				if (curBeamSystem != null)
				{
					currentSelection.Add(curBeamSystem);
				}
			}

			return currentSelection;
		}

		/// <summary>
		/// Disallow Joints for elements of a beamSystem
		/// </summary>
		/// <param name="beamSystem"></param>
		public static void DissalowJoinForBeamSystemMembers(BeamSystem beamSystem)
		{
			try
			{
				List<FamilyInstance> beams = GetAllBeams(beamSystem);

				// Beams are unpinned before their joins are changed and pinned again afterward, so
				// every beam ends up pinned, even those that were not pinned before.
				beams.ForEach(x => x.Pinned = false);
				beams.ForEach(x => BeamUtils.DisallowJoins(x));
				beams.ForEach(x => x.Pinned = true);
			}
			catch { }
		}
	}

}
