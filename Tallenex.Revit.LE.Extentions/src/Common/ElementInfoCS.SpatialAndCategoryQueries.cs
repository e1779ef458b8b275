/*
 * Static helpers on ElementInfoCS for Revit model queries. They map display parameter names to
 * property names, find rooms and spaces at a point or for an element, and collect elements by
 * class and category. They also read location geometry, beam depth and width, fitting part types
 * and category ids, and build DataTables of elements for list controls. The room-versus-space
 * methods share one preference rule: with roomFirst a room wins if present, otherwise a space
 * wins, and a room is the last fallback. Most methods catch exceptions, log through DebugUtilities
 * and return a neutral value (null, empty string, 0.0, false, -1 or INVALID) instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
	public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
	{
		/// <summary>
		/// Matching is exact and case-sensitive, and any name not listed passes through unchanged.
		/// "Host Keynote" maps to "HostTypeKeyNote" rather than to its name with spaces removed,
		/// and "Host ID" maps to the HostID_ParameterName member rather than to a literal. A null
		/// name falls to the default branch and is returned as null.
		/// </summary>
		private static string GetPropertyName(string parameterName)
		{
			string result;
			try
			{
				switch (parameterName)
				{
					case "Type Mark":
						result = "TypeMark";
						break;
					case "Room Name":
						result = "RoomName";
						break;
					case "Room Number":
						result = "RoomNumber";
						break;
					case "Host Category":
						result = "HostCategory";
						break;
					case "Host Family":
						result = "HostFamily";
						break;
					case "Host Type":
						result = "HostType";
						break;
					case "Host Mark":
						result = "HostMark";
						break;
					case "Host Type Mark":
						result = "HostTypeMark";
						break;
					case "Host Keynote":
						result = "HostTypeKeyNote";
						break;
					case "Host Comments":
						result = "HostComments";
						break;
					case "Host ID":
						result = HostID_ParameterName;
						break;
					case "System Name":
						result = "SystemName";
						break;
					case "System Type":
						result = "SystemType";
						break;
					case "Space Name":
						result = "SpaceName";
						break;
					case "Space Number":
						result = "SpaceNumber";
						break;
					case "Zone Name":
						result = "ZoneName";
						break;
					case "Assembly Category":
						result = "AssemblyCategory";
						break;
					case "Assembly ID":
						result = "AssemblyID";
						break;
					case "Assembly Mark":
						result = "AssemblyMark";
						break;
					case "Assembly Family":
						result = "AssemblyFamily";
						break;
					case "Assembly Type":
						result = "AssemblyType";
						break;
					default:
						result = parameterName;
						break;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetPropertyName(string parameterName)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Keeps each distinct Category string once, in first-seen order, so a null category string
		/// appears at most once. A null list is caught and yields null rather than an empty list.
		/// </summary>
		public static List<string> GetCategories(List<ElementInfoCS> list)
		{
			List<string> result;
			try
			{
				List<string> categories = new List<string>();
				foreach (ElementInfoCS elementInfoCS in list)
				{
					if (!categories.Contains(elementInfoCS.Category))
					{
						categories.Add(elementInfoCS.Category);
					}
				}
				result = categories;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetCategories(List<ElementInfoCS> list)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// The enum value is the category id's integer cast to BuiltInCategory. A null category
		/// throws inside the try and leaves the INVALID default.
		/// </summary>
		public static BuiltInCategory GetBuiltInCategory(Category category)
		{
			BuiltInCategory result = BuiltInCategory.INVALID;
			try
			{
				result = (BuiltInCategory)category.Id.IntegerValue;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// distanceUp is passed to the point-based collector helper. The collector's OfClass and
		/// WhereElementIsNotElementType narrow that same collector in place, so their return values
		/// need not be kept. Failures are logged and whatever was gathered so far is returned.
		/// </summary>
		public static List<SpatialElement> GetSpatialElementsAtPoint(Document document, XYZ point, double distanceUp = 2.0)
		{
			List<SpatialElement> result = new List<SpatialElement>();
			try
			{
				FilteredElementCollector filteredElementCollectorByPoint = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(document, point, distanceUp);
				filteredElementCollectorByPoint.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
				using (IEnumerator<Element> enumerator = filteredElementCollectorByPoint.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Element element = enumerator.Current;
						SpatialElement spatialElement = element as SpatialElement;
						if (spatialElement != null)
						{
							result.Add(spatialElement);
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSpatialElementsAtPoint(Document document, XYZ point, double distanceUp = 2.0)  ", ex);
			}
			return result;
		}

		/// <summary>
		/// Answers only when the point hits one or two spatial elements. Zero or three or more
		/// candidates give null.
		/// </summary>
		public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2.0)
		{
			Room room = null;
			Space space = null;
			SpatialElement result;
			try
			{
				List<SpatialElement> spatialElementsAtPoint = ElementInfoCS.GetSpatialElementsAtPoint(document, point, distanceUp);
				if (spatialElementsAtPoint.Count == 0)
				{
					result = null;
				}
				else if (spatialElementsAtPoint.Count > 2)
				{
					result = null;
				}
				else
				{
					// A room or space is chosen only when exactly one of its kind was found. For
					// example, two spaces leave space null, so with no single room the result is
					// null.
					List<Space> spaces = (from se in spatialElementsAtPoint
					let sp = se as Space
					where sp != null
					select sp).ToList<Space>();
					if (spaces.Count == 1)
					{
						space = spaces.FirstOrDefault<Space>();
					}
					List<Room> rooms = (from se in spatialElementsAtPoint
					let rm = se as Room
					where rm != null
					select rm).ToList<Room>();
					if (rooms.Count == 1)
					{
						room = rooms.FirstOrDefault<Room>();
					}
					// Example: one Room and one Space found; roomFirst true returns the room,
					// roomFirst false returns the space.
					if (roomFirst && room != null)
					{
						result = room;
					}
					else if (space != null)
					{
						result = space;
					}
					else
					{
						result = room;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2.0)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Applies the shared preference to the Room and Space already stored on ei. Null is
		/// returned when both are null.
		/// </summary>
		public static SpatialElement GetSpatialElement(ElementInfoCS ei, bool roomFirst)
		{
			SpatialElement result;
			try
			{
				if (roomFirst && ei.Room != null)
				{
					result = ei.Room;
				}
				else
				{
					if (ei.Space != null)
					{
						result = ei.Space;
					}
					else
					{
						if (ei.Room != null)
						{
							result = ei.Room;
						}
						else
						{
							result = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Same preference as above, but for the room and space passed in. The final branch returns
		/// room even when it is null, so null comes back when neither was given.
		/// </summary>
		public static SpatialElement GetSpatialElement(ElementInfoCS ei, Room room, Space space, bool roomFirst)
		{
			SpatialElement result;
			try
			{
				if (roomFirst && room != null)
				{
					result = room;
				}
				else if (space != null)
				{
					result = space;
				}
				else
				{
					result = room;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds a temporary ElementInfoCS only to carry the Space from GetSpace(element, null)
		/// and the Room from GetRoom. It then applies the ei-based overload. There is no try here,
		/// so exceptions from the constructor or lookups reach the caller.
		/// </summary>
		public static SpatialElement GetSpatialElement(Element element, bool roomFirst)
		{
			ElementInfoCS elementInfoCS = new ElementInfoCS(element, false);
			elementInfoCS.Space = ElementInfoCS.GetSpace(element, null);
			elementInfoCS.Room = ElementInfoCS.GetRoom(element);
			return ElementInfoCS.GetSpatialElement(elementInfoCS, roomFirst);
		}

		/// <summary>
		/// Uses the Document room and space lookups for the given phase rather than the collector
		/// search, so overlapping candidates never make it return null.
		/// </summary>
		public static SpatialElement GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)
		{
			SpatialElement result;
			try
			{
				Room roomAtPoint = doc.GetRoomAtPoint(checkPoint, phase);
				Space spaceAtPoint = doc.GetSpaceAtPoint(checkPoint, phase);
				if (roomAtPoint != null && roomFirst)
				{
					result = roomAtPoint;
				}
				else if (spaceAtPoint != null)
				{
					result = spaceAtPoint;
				}
				else
				{
					if (roomAtPoint != null)
					{
						result = roomAtPoint;
					}
					else
					{
						result = null;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)  ", ex);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Keeps only elements passing both the class filter and the category filter through a
		/// LogicalAndFilter. The HashSet drops repeated elements by their equality.
		/// </summary>
		public static HashSet<Element> GetElementsByTypeAndCategory(Document document, Type oType, BuiltInCategory oBuiltInCategory)
		{
			HashSet<Element> hashSet = new HashSet<Element>();
			ElementClassFilter filterA = new ElementClassFilter(oType);
			ElementCategoryFilter filterB = new ElementCategoryFilter(oBuiltInCategory);
			LogicalAndFilter filter = new LogicalAndFilter(filterA, filterB);
			foreach (object obj in new FilteredElementCollector(document).WherePasses(filter))
			{
				Element item = obj as Element;
				hashSet.Add(item);
			}
			return hashSet;
		}

		/// <summary>
		/// Reads the document from the active UI document, so a document must be open.
		/// </summary>
		public static HashSet<Element> GetElementsByType(ExternalCommandData commandData, Type oType)
		{
			return ElementInfoCS.GetElementsByType(commandData.Application.ActiveUIDocument.Document, oType);
		}

		/// <summary>
		/// Collects every element of the given class in the whole document, with no category or
		/// element-type restriction.
		/// </summary>
		public static HashSet<Element> GetElementsByType(Document document, Type oType)
		{
			HashSet<Element> hashSet = new HashSet<Element>();
			ElementClassFilter filter = new ElementClassFilter(oType);
			foreach (object obj in new FilteredElementCollector(document).WherePasses(filter))
			{
				Element item = obj as Element;
				hashSet.Add(item);
			}
			return hashSet;
		}

		/// <summary>
		/// Returns the curve only for elements placed by a LocationCurve. Point-located or
		/// unlocated elements, and any exception, give null.
		/// </summary>
		public static Curve GetLocationCurveCurve(Element element)
		{
			Curve result;
			try
			{
				if (element.Location != null && element.Location is LocationCurve)
				{
					LocationCurve locationCurve = element.Location as LocationCurve;
					if (locationCurve.Curve != null)
					{
						result = locationCurve.Curve;
						return result;
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Counterpart of GetLocationCurveCurve for LocationPoint elements. It returns null when
		/// the location is not a point.
		/// </summary>
		public static XYZ GetLocationPointPoint(Element element)
		{
			XYZ result;
			try
			{
				if (element.Location != null && element.Location is LocationPoint)
				{
					LocationPoint locationPoint = element.Location as LocationPoint;
					if (locationPoint.Point != null)
					{
						result = locationPoint.Point;
						return result;
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Works only on Grid elements; anything else, or a null curve, returns null.
		/// </summary>
		public static Curve GetGridCurve(Element element)
		{
			Curve result;
			try
			{
				if (element is Grid)
				{
					Grid grid = element as Grid;
					if (grid.Curve != null)
					{
						result = grid.Curve;
						return result;
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Column schema used by GetElementsData. Columns added by name alone are string columns,
		/// and only "Element" is typed as Element.
		/// </summary>
		public static DataTable GetElementsDataStructure()
		{
			return new DataTable
			{
				Columns = 
				{
					"Index",
					{
						"Element",
						typeof(Element)
					},
					"FamilyName",
					"TypeName",
					"FamilyTypeName"
				}
			};
		}

		/// <summary>
		/// Same schema, but the "Element" column holds ParameterInfo objects instead of Element.
		/// </summary>
		public static DataTable GetElementsDataStructure4ParameterInfo()
		{
			return new DataTable
			{
				Columns = 
				{
					"Index",
					{
						"Element",
						typeof(ParameterInfo)
					},
					"FamilyName",
					"TypeName",
					"FamilyTypeName"
				}
			};
		}

		/// <summary>
		/// Rows follow the order of the input list. Index starts at -1 and is incremented before
		/// use, so the first row gets "0", and it is stored as text.
		/// </summary>
		public static DataTable GetElementsData(List<Element> elements, bool useElementNameInstead = false)
		{
			DataTable elementsDataStructure = ElementInfoCS.GetElementsDataStructure();
			int index = -1;
			foreach (Element element in elements)
			{
				index++;
				// With useElementNameInstead every name column holds element.Name, skipping the
				// family and type lookup.
				if (useElementNameInstead)
				{
					string name = element.Name;
					elementsDataStructure.Rows.Add(new object[]
					{
						index.ToString(),
						element,
						name,
						name,
						name
					});
				}
				else
				{
					string familyName = null;
					string typeName = null;
					string familyTypeName = null;
					Space space = null;
					// GetFamilyAndTypeInfo fills the three names through ref arguments. The space
					// it can also fill is not used here.
					ElementInfoCS.GetFamilyAndTypeInfo(element, ref familyName, ref typeName, ref familyTypeName, ref space);
					elementsDataStructure.Rows.Add(new object[]
					{
						index.ToString(),
						element,
						familyName,
						typeName,
						familyTypeName
					});
				}
			}
			return elementsDataStructure;
		}

		/// <summary>
		/// Resolves the face's material id to an element and returns its name. An empty string
		/// comes back when no element is found or a call throws.
		/// </summary>
		public static string GetFaceMaterialName(Document _document, Face face)
		{
			string result;
			try
			{
				Element element = ElementInfoCS.GetElement(_document, face.MaterialElementId);
				if (element == null)
				{
					result = "";
				}
				else
				{
					result = element.Name;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Searches for a depth value in a fixed order: "h", "d", "H", "D" on the instance first,
		/// then the same four on its type from ElementUtil.GetObjectType. The first parameter found
		/// wins. A null beam, no match or any exception returns 0.0.
		/// </summary>
		public static double GetBeamH(Element oBeam)
		{
			try
			{
				Parameter parameter = null;
				if (oBeam != null)
				{
					parameter = oBeam.get_Parameter("h");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					parameter = oBeam.get_Parameter("d");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					parameter = oBeam.get_Parameter("H");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					parameter = oBeam.get_Parameter("D");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					ElementType objectType = ElementUtil.GetObjectType(oBeam);
					if (objectType != null)
					{
						parameter = objectType.get_Parameter("h");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
						parameter = objectType.get_Parameter("d");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
						parameter = objectType.get_Parameter("H");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
						parameter = objectType.get_Parameter("D");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return 0.0;
		}

		/// <summary>
		/// Same search as GetBeamH for width, trying "b" then "bf" on the instance and then on its
		/// type. It returns 0.0 if none is found.
		/// </summary>
		public static double GetBeamB(Element oBeam)
		{
			try
			{
				Parameter parameter = null;
				if (oBeam != null)
				{
					parameter = oBeam.get_Parameter("b");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					parameter = oBeam.get_Parameter("bf");
					if (parameter != null)
					{
						return parameter.AsDouble();
					}
					ElementType objectType = ElementUtil.GetObjectType(oBeam);
					if (objectType != null)
					{
						parameter = objectType.get_Parameter("b");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
						parameter = objectType.get_Parameter("bf");
						if (parameter != null)
						{
							return parameter.AsDouble();
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return 0.0;
		}

		/// <summary>
		/// Compares UniqueId strings with a linear scan, so a different Element object for the same
		/// model element still matches. A null argument is caught and gives false.
		/// </summary>
		public static bool ContainsElementByUniqueId(List<Element> elements, Element element)
		{
			bool result;
			try
			{
				string uniqueId = element.UniqueId;
				foreach (Element element2 in elements)
				{
					if (element2.UniqueId == uniqueId)
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" ContainsElementByUniqueId(List<Element> elements, Element element)  ", ex);
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Deduplicates by category id integer, keeping the first Category object seen for each id,
		/// in selection order.
		/// </summary>
		public static List<Category> GetSelectedCategories(SelElementSet selElementSet)
		{
			List<Category> categories = new List<Category>();
			foreach (object obj in selElementSet)
			{
				Element element = (Element)obj;
				bool alreadyListed = false;
				foreach (Category category in categories)
				{
					if (category.Id.IntegerValue == element.Category.Id.IntegerValue)
					{
						alreadyListed = true;
					}
				}
				if (!alreadyListed)
				{
					_ = element.Category.Name;
					categories.Add(element.Category);
				}
			}
			return categories;
		}

		/// <summary>
		/// parameterTranslations is a ';'-separated list of alternative parameter names, each
		/// trimmed before lookup. Example: "Width; Breite" tries "Width", then "Breite". The first
		/// parameter found is returned, and null if none matches or an exception occurs.
		/// </summary>
		public static Parameter GetMultiLanguageParameter(Element element, string parameterTranslations)
		{
			Parameter result;
			try
			{
				string[] array = parameterTranslations.Split(new char[]
				{
					';'
				});
				Parameter parameter = null;
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string text = array2[i];
					parameter = element.get_Parameter(text.Trim());
					if (parameter != null)
					{
						result = parameter;
						return result;
					}
				}
				result = parameter;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Only family instances can be caps. The check reads FAMILY_CONTENT_PART_TYPE from the
		/// instance's family as an integer and compares it with PartType.Cap.
		/// </summary>
		public static bool IsCap(Element element)
		{
			FamilyInstance familyInstance = element as FamilyInstance;
			if (familyInstance == null)
			{
				return false;
			}
			try
			{
				int parameterValueAsInteger = ElementInfoCS.GetParameterValueAsInteger(familyInstance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
				if (parameterValueAsInteger == (int)PartType.Cap)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" IsCap(Element element)  ", ex);
			}
			return false;
		}

		/// <summary>
		/// True only when the instance's MEPModel is a MechanicalFitting whose PartType is Elbow.
		/// Null input, other MEP models or exceptions give false.
		/// </summary>
		public static bool IsElbow(FamilyInstance fi)
		{
			bool result;
			try
			{
				if (fi != null)
				{
					MechanicalFitting mechanicalFitting = fi.MEPModel as MechanicalFitting;
					if (mechanicalFitting != null && mechanicalFitting.PartType == PartType.Elbow)
					{
						result = true;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
			return false;
		}

		/// <summary>
		/// For family instances the part type is taken from the instance's family through the
		/// Family overload. Null input, non-family-instance elements and exceptions all return -1
		/// cast to PartType, which callers must check for.
		/// </summary>
		public static PartType GetPartType(Element element)
		{
			PartType result;
			try
			{
				if (element == null)
				{
					result = (PartType)(-1);
				}
				else
				{
					FamilyInstance familyInstance = element as FamilyInstance;
					if (familyInstance == null)
					{
						result = (PartType)(-1);
					}
					else
					{
						result = ElementInfoCS.GetPartType(familyInstance.Symbol.Family);
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetPartType(Autodesk.Revit.DB.Element element)  ", ex);
				result = (PartType)(-1);
			}
			return result;
		}

		/// <summary>
		/// Returns the first symbol of the family whose name matches exactly, or null if none does.
		/// </summary>
		public static FamilySymbol GetSymbol(Family family, string symbolName)
		{
			foreach (object obj in family.Symbols)
			{
				FamilySymbol familySymbol = (FamilySymbol)obj;
				if (familySymbol.Name == symbolName)
				{
					return familySymbol;
				}
			}
			return null;
		}

		/// <summary>
		/// Every check must pass for true: the element has a LocationCurve, it has a category, its
		/// category id equals the fixed value -2001320, and its StructuralType is Beam, Brace or
		/// Column. There is no try, so beam itself must not be null.
		/// </summary>
		public static bool isBeam(FamilyInstance beam)
		{
			if (beam.Location == null)
			{
				return false;
			}
			if (!(beam.Location is LocationCurve))
			{
				return false;
			}
			if (beam.Category == null)
			{
				return false;
			}
			if (beam.Category.Id.IntegerValue != -2001320)
			{
				return false;
			}
			if (beam.StructuralType != StructuralType.Beam && beam.StructuralType != StructuralType.Brace && beam.StructuralType != StructuralType.Column)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the category id as an integer. An element without a category throws inside the
		/// try and yields -1.
		/// </summary>
		public static int GetCategoryId(Element element)
		{
			int result;
			try
			{
				result = element.Category.Id.IntegerValue;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetCategoryId(Element element)  ", ex);
				result = -1;
			}
			return result;
		}
	}
}
