/*
 * Looks up the name and integer id of one material layer in a wall type's compound structure. The
 * interior lookup keeps the last layer that resolves to a Material, and the exterior lookup stops
 * at the first one. When neither finds a material, both return an empty string and leave id
 * unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
	class WallMaterials
	{
		public static string GetWallInteriorMaterial(ref Autodesk.Revit.DB.Wall oWall, ref int id)
		{
			Autodesk.Revit.DB.Material oMaterial = null;

			if (oWall.WallType != null)
			{
				Autodesk.Revit.DB.CompoundStructure oCompStructure = oWall.WallType.GetCompoundStructure();

				if (oCompStructure != null)
				{
					IList<CompoundStructureLayer> oLayers = oCompStructure.GetLayers();

					if (oLayers != null)
					{
						// Each layer that resolves to a Material overwrites the earlier ones, so
						// the result comes from the last such layer in the list.
						foreach (object oObj in oLayers)
						{
							Autodesk.Revit.DB.CompoundStructureLayer oLayer = oObj as Autodesk.Revit.DB.CompoundStructureLayer;

							Autodesk.Revit.DB.ElementId oElementId = new Autodesk.Revit.DB.ElementId(id);
							// Each layer's material id is resolved through
							// ElementInfoCS.GetElement, and any result that is not a Material is
							// ignored.
							Autodesk.Revit.DB.Element oElement = ElementInfoCS.GetElement(oWall.Document, oLayer.MaterialId.IntegerValue);

							if (oElement is Autodesk.Revit.DB.Material) oMaterial = oElement as Autodesk.Revit.DB.Material;
						}
					}
				}

			}

			// Reached when the wall type is null, it has no compound structure, or no layer
			// resolves to a Material; id keeps the value the caller passed in.
			if (oMaterial == null) return "";

			id = oMaterial.Id.IntegerValue;
			return oMaterial.Name;
		}

		public static string GetWallExteriorMaterial(ref Autodesk.Revit.DB.Wall oWall, ref int id)
		{
			Autodesk.Revit.DB.Material oMaterial = null;

			if (oWall.WallType != null)
			{
				Autodesk.Revit.DB.CompoundStructure oCompStructure = oWall.WallType.GetCompoundStructure();

				if (oCompStructure != null)
				{
					IList<CompoundStructureLayer> oLayers = oCompStructure.GetLayers();

					if (oLayers != null)
					{
						foreach (object oObj in oLayers)
						{
							Autodesk.Revit.DB.CompoundStructureLayer oLayer = oObj as Autodesk.Revit.DB.CompoundStructureLayer;

							Autodesk.Revit.DB.ElementId oElementId = new Autodesk.Revit.DB.ElementId(id);
							Autodesk.Revit.DB.Element oElement = ElementInfoCS.GetElement(oWall.Document, oLayer.MaterialId.IntegerValue);

							if (oElement is Autodesk.Revit.DB.Material)
							{
								oMaterial = oElement as Autodesk.Revit.DB.Material;
								// Breaking here makes the first material layer in the list the
								// result.
								break; ;
							}
						}
					}
				}

			}

			if (oMaterial == null) return "";

			id = oMaterial.Id.IntegerValue;
			return oMaterial.Name;
		}
	}
}
