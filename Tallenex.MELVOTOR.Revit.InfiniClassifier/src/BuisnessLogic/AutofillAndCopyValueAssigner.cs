/*
 * Fills Revit element parameters from autofill rules. Assign walks the entries. Each entry either
 * writes a computed value to its target parameter on every listed element, or copies each
 * element's own value over from a source parameter. The computed value can be custom text, the
 * selected classifier or table id or title, or a coordinate of the element's center. Parameters
 * are matched by GUID against the instance and copy-from header lists, and each element is reached
 * by its GUID string through the header indexer. Exceptions are swallowed at each level, so one
 * bad entry or element skips only itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.Models.Enums;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.BuisnessLogic;

public class AutofillAndCopyValueAssigner
{
	/// <summary>
	/// Used only to find elements by GUID and to read document units when computing center
	/// coordinates.
	/// </summary>
	private DocumentContainer _docH;

	public AutofillAndCopyValueAssigner(DocumentContainer docH)
	{
		_docH = docH;
	}

	public void Assign(List<AutofillAndCopyEntry> autofillItems, ClassifierDto selectedClassifier, TableDto selectedTable, List<string> elementGuids, IEnumerable<IParamHeader> instanceParameters, IEnumerable<IParamHeader> copyFromParameters)
	{
		try
		{
			// A null or empty list does nothing, and entries with an assignment type other than
			// the two handled here are skipped.
			if (!autofillItems.IsNullOrEmptyIList())
			{
				foreach (AutofillAndCopyEntry autofillItem in autofillItems)
				{
					try
					{
						switch (autofillItem.AssignmentType)
						{
							case PropertyAssignmentType.CustomValue:
								SetCustomValue(elementGuids, instanceParameters, autofillItem, selectedClassifier, selectedTable);
								break;

							case PropertyAssignmentType.CopyFrom:
								CopyFromProperty(elementGuids, autofillItem, instanceParameters, copyFromParameters);
								break;
						}
					}
					catch
					{
					}
				}
			}
		}
		catch
		{
		}
	}

	private void SetCustomValue(List<string> elementGuids, IEnumerable<IParamHeader> instanceParameters, AutofillAndCopyEntry entry, ClassifierDto selectedClassifier, TableDto selectedTable)
	{
		try
		{
			// The target header is found once per entry; if no instance parameter has the entry's
			// GUID, nothing is written.
			IParamHeader paramHeader = instanceParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.PropertyId);

			if (paramHeader != null)
			{
				foreach (string elementGuid in elementGuids)
				{
					try
					{
						object value = null;

						// The source id picks the value. One id takes the entry's own stored
						// value, four take the classifier or table id or title, and three take a
						// center coordinate. Any other id yields null.
						switch (entry.CopyFromPropertyId)
						{
							case "91EA9034-CA8E-4C54-98B8-46C3037D5D93":
								value = entry.CopyFromPropertyValue;
								break;

							case "AA0460CF-8A20-4653-A1D9-BCCEFE590A0B":
								value = selectedClassifier.Id;
								break;

							case "C9D48D5A-75AB-4331-AF42-283E0D4B9FF5":
								value = selectedClassifier.Title;
								break;

							case "290A376B-9467-443A-ADAE-B1310FCFADEC":
								value = selectedTable.Id;
								break;

							case "9FFF6526-EB93-4BDC-A995-1346B22CB522":
								value = selectedTable.Title;
								break;

							case "0CD1D854-FFD5-43DB-96D5-F3BD42ADF2B7":
							case "DEA37D84-2E46-43BE-AFE7-6FF865208B4A":
							case "965F5D6A-4E50-4602-A91D-25B0B280EDAC":
								value = GetMiddlePointValue(elementGuid, paramHeader, entry.CopyFromPropertyId);
								break;

							default:
								value = null;
								break;
						}

						// Null is assigned too, so an unrecognised source id or a failed
						// coordinate lookup still writes to the parameter.
						paramHeader[elementGuid].Value = value;
					}
					catch
					{
					}
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Returns the element's center on one axis, or null if the element is not found, has no
	/// center, the id is not one of the three axis ids, or anything throws.
	/// </summary>
	private object GetMiddlePointValue(string guid, IParamHeader param, string entryCopyFromPropertyId)
	{
		try
		{
			Element element = _docH.GetElement(guid);

			if (element != null)
			{
				XYZ xYzMiddlePoint = element.GelLocationMiddlePoint();

				// Passing null asks for the model bounding box; when one exists its center
				// replaces the location middle point, e.g. Min (0,0,0) and Max (4,2,6) give
				// (2,1,3).
				BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);

				if (boundingBoxXYZ != null)
				{
					xYzMiddlePoint = (boundingBoxXYZ.Min + boundingBoxXYZ.Max) / 2.0;
				}

				if (xYzMiddlePoint != null)
				{
					switch (entryCopyFromPropertyId)
					{
						case "0CD1D854-FFD5-43DB-96D5-F3BD42ADF2B7":
							// A plain number parameter stored as a double gets the coordinate
							// converted to meters with rounding; any other parameter gets the
							// string from ConvertFromApiToVisibleStringValue using the Length
							// spec.
							if (param.Units == SpecTypeId.Number.TypeId)
							{
								if (param.DataType == StorageType.Double.ToString())
								{
									return xYzMiddlePoint.X.ConvertFromApiWithRounding(UnitTypeId.Meters, _docH.Doc);
								}
							}

							return xYzMiddlePoint.X.ConvertFromApiToVisibleStringValue(_docH.Doc, SpecTypeId.Length);

						case "DEA37D84-2E46-43BE-AFE7-6FF865208B4A":
							if (param.Units == SpecTypeId.Number.TypeId)
							{
								if (param.DataType == StorageType.Double.ToString())
								{
									return xYzMiddlePoint.Y.ConvertFromApiWithRounding(UnitTypeId.Meters, _docH.Doc);
								}
							}

							return xYzMiddlePoint.Y.ConvertFromApiToVisibleStringValue(_docH.Doc, SpecTypeId.Length);

						case "965F5D6A-4E50-4602-A91D-25B0B280EDAC":
							if (param.Units == SpecTypeId.Number.TypeId)
							{
								if (param.DataType == StorageType.Double.ToString())
								{
									return xYzMiddlePoint.Z.ConvertFromApiWithRounding(UnitTypeId.Meters, _docH.Doc);
								}
							}

							return xYzMiddlePoint.Z.ConvertFromApiToVisibleStringValue(_docH.Doc, SpecTypeId.Length);
					}
				}
			}
		}
		catch
		{
		}

		return null;
	}

	private void CopyFromProperty(List<string> elementGuids, AutofillAndCopyEntry entry, IEnumerable<IParamHeader> instanceParameters, IEnumerable<IParamHeader> copyFromParameters)
	{
		try
		{
			// Both the target and the source must be found by GUID; if either is missing the entry
			// does nothing, otherwise each element's source value goes to that same element's
			// target.
			IParamHeader paramHeader = instanceParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.PropertyId);

			IParamHeader copyFrom = copyFromParameters.FirstOrDefault((IParamHeader x) => x.GUID == entry.CopyFromPropertyId);

			if (paramHeader != null && copyFrom != null)
			{
				foreach (string elementGuid in elementGuids)
				{
					try
					{
						paramHeader[elementGuid].Value = copyFrom[elementGuid].Value;
					}
					catch
					{
					}
				}
			}
		}
		catch
		{
		}
	}
}
