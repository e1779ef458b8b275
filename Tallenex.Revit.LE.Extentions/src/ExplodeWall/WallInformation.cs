/*
 * Gathers data about one wall so that its layers can be handled one by one. It keeps a copy of the
 * location curve rebuilt as a new arc or line, the level, the user height, the normalized
 * orientation, the hosted openings and one new wall type for each non-membrane layer. The
 * constructor does all the work through the CommandRunner's document and application, so that
 * runner must have an open document. It first collects the windows, doors and generic models
 * hosted by the wall. It then walks the compound structure, sums the layer widths and asks
 * CommandRunner.GetNewWallType for a type named after each layer's material and width. If a layer
 * has no material, or no type is returned, newWallTypeFound becomes false and the walk stops,
 * leaving NewWallTypeList only partly filled.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class WallInformation
    {
        //- is basic or 1 layer wall
        public bool OneLayerWall = false;

        /// <summary>
        /// Integer form of the wall's element id, compared with each candidate's host id in
        /// CollectFamilyInstances.
        /// </summary>
        private int wallId;
        private Wall wall;
        /// <summary>
        /// Stays null, with isArc and isLine both false, when the location curve is neither an arc
        /// nor a line.
        /// </summary>
        private Curve curve;
        private Level level;

        private double height;
        private XYZ orientation;
        /// <summary>
        /// Sum of the widths of the non-membrane layers visited before the loop ended; it stays
        /// zero when the type has no compound structure.
        /// </summary>
        private double totalThickness;
        private List<WallType> newWallTypeList;

        private bool isArc;
        private bool isLine;
        /// <summary>
        /// Starts true and is set to false only when a layer cannot be given a new wall type.
        /// </summary>
        private bool newWallTypeFound;

        private CommandRunner commandRunner;
        private List<FamilyInstanceInformation> familyInstances;

        private WallType wallType;

        public int WallId
        {
            get { return wallId; }
        }

        public Wall Wall
        {
            get { return wall; }
        }

        public Curve Curve
        {
            get { return curve; }
        }

        public Level Level
        {
            get { return level; }
        }

        public double Height
        {
            get { return height; }
        }

        public XYZ Orientation
        {
            get { return orientation; }
        }

        public double TotalThickness
        {
            get { return totalThickness; }
        }

        public List<WallType> NewWallTypeList
        {
            get { return newWallTypeList; }
        }

        public bool IsArc
        {
            get { return isArc; }
        }

        public bool IsLine
        {
            get { return isLine; }
        }

        public bool NewWallTypeFound
        {
            get { return newWallTypeFound; }
        }

        public List<FamilyInstanceInformation> FamilyInstances
        {
            get { return familyInstances; }
        }

        public WallType WallType
        {
            get { return wallType; }
            set { wallType = value; }
        }

        public WallInformation(CommandRunner commandRunner, Wall wall)
        {
            this.commandRunner = commandRunner;
            this.wall = wall;
            wallId = wall.Id.IntegerValue;
            // Must run after wallId is assigned, because the collection keeps only instances whose
            // host id equals wallId.
            CollectFamilyInstances();
            //- Get bound of the wall location curve
            Autodesk.Revit.DB.LocationCurve locationCurve = (Autodesk.Revit.DB.LocationCurve)wall.Location;
            Autodesk.Revit.DB.Curve curve1 = locationCurve.Curve;

            if (curve1 is Autodesk.Revit.DB.Arc)
            {
                isArc = true;
                // get mid point of the arc
                XYZ midPoint = ((Autodesk.Revit.DB.Arc)curve1).Evaluate(0.5, true);
                this.curve = MyGeometry.NewArc(
                  this.commandRunner.CommandData.Application.Application.Create,
                  MyGeometry.GetEndPoint(curve1, 0),
                  MyGeometry.GetEndPoint(curve1, 1),
                  midPoint);
            }

            if (curve1 is Autodesk.Revit.DB.Line)
            {
                isLine = true;
                this.curve = MyGeometry.NewLineBound(
                  this.commandRunner.CommandData.Application.Application.Create,
                  MyGeometry.GetEndPoint(curve1, 0),
                  MyGeometry.GetEndPoint(curve1, 1));
            }
            level = wall.Level;
            height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            orientation = wall.Orientation.Normalize();
            wallType = wall.WallType;
            newWallTypeList = new List<WallType>();
            newWallTypeFound = true;
            //- wall
            Parameter param = wall.WallType.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
            string paramValue = param.AsValueString();
            //- compoundStructure
            CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
            if (compoundStructure != null)
            {
                IList<CompoundStructureLayer> compoundStructureLayers = compoundStructure.GetLayers();
                if (compoundStructureLayers != null)
                {
                    // A single-layer structure only sets the OneLayerWall flag; the layer loop
                    // below still runs for it.
                    if (compoundStructureLayers.Count == 1)
                    {
                        this.OneLayerWall = true;
                    }
                    foreach (CompoundStructureLayer compoundStructureLayer in compoundStructureLayers)
                    {
                        // Membrane layers are skipped: they add nothing to totalThickness and get
                        // no wall type.
                        if (compoundStructureLayer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            totalThickness += compoundStructureLayer.Width;
                            //- element find by id
                            Material material = ElementInfoCS.GetElement(wall.Document, compoundStructureLayer.MaterialId) as Material;
                            if (material != null)
                            {
                                Units documentUnits = this.commandRunner.Document.GetUnits();
                                UnitType unitType = UnitType.UT_Length;
                                FormatOptions formatOptions = documentUnits.GetFormatOptions(unitType);

                                // The type name is the material name, the layer width converted by
                                // MyUnit.CovertFromAPI into document length units, and " mm"; for
                                // example, a "Concrete" layer for which the conversion returns 200
                                // gives "Concrete 200 mm".
                                string layerWidthString = string.Concat(material.Name, " ", MyUnit.CovertFromAPI(this.commandRunner.Document, unitType, compoundStructureLayer.Width), " mm");
                                WallType newWallType = this.commandRunner.GetNewWallType(compoundStructureLayer, layerWidthString);
                                if (newWallType != null)
                                {
                                    newWallTypeList.Add(newWallType);
                                }
                                else
                                {
                                    // Stops at the first layer without a type, so later layers are
                                    // neither added to totalThickness nor to the list.
                                    newWallTypeFound = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A missing material shows the wall type name in the caption, and
                                // the loop then ends, whatever the user clicks.
                                newWallTypeFound = false;
                                string messageBoxText = Localization.GetString("messageExplodeWallMaterialNotFound");
                                string messageBoxCaption = Localization.GetString("messageBoxCaptionExplodeWallMaterialNotFound");
                                messageBoxCaption = string.Format(messageBoxCaption, wall.WallType.Name);
                                DialogResult dialogResult = MessageBox.Show(messageBoxText, messageBoxCaption, MessageBoxButtons.OK);
                                if (dialogResult == DialogResult.OK)
                                {
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Narrows candidates to elements whose bounding boxes meet the wall's box and that are
        /// windows, doors or generic models. It then keeps only the FamilyInstance elements whose
        /// host id parameter equals wallId. The list is created anew on each call.
        /// </summary>
        private void CollectFamilyInstances()
        {
            FilteredElementCollector collector = new FilteredElementCollector(commandRunner.Document);

            // The box is taken in the active view, or from the model when that view does not show
            // the wall.
            BoundingBoxXYZ boxXYZ = wall.get_BoundingBox(commandRunner.Document.ActiveView) ?? wall.get_BoundingBox(null);
            Outline outline = new Outline(boxXYZ.Min, boxXYZ.Max);
            BoundingBoxIntersectsFilter bBoxFilter = new BoundingBoxIntersectsFilter(outline);

            ElementFilter windowsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            ElementFilter doorsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
            ElementFilter genericModelFilter = new ElementCategoryFilter(BuiltInCategory.OST_GenericModel);
            // The OR filter passes an element in any one of the three categories.
            LogicalOrFilter componentCategoryFilter = new LogicalOrFilter(new List<ElementFilter> { windowsFilter, doorsFilter, genericModelFilter });

            // Successive WherePasses calls combine, so an element has to pass both the box filter
            // and the category filter.
            collector.WherePasses(bBoxFilter);
            collector.WherePasses(componentCategoryFilter);

            familyInstances = new List<FamilyInstanceInformation>();
            foreach (Element element in collector)
            {
                FamilyInstance fi = element as FamilyInstance;
                if (fi == null)
                {
                    continue;
                }
                Parameter hostParameter = fi.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                // The box test only finds nearby candidates; this host check drops, for example, a
                // door hosted by an adjoining wall whose box overlaps this one.
                if (hostParameter != null && hostParameter.AsElementId().IntegerValue == wallId)
                {
                    FamilyInstanceInformation newFamilyInstance = new FamilyInstanceInformation(fi);
                    this.familyInstances.Add(newFamilyInstance);
                }
            }
        }
    }
}
