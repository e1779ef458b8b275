/*
 * Chooses and runs an insertion rule for a family symbol. It also provides static helpers that
 * place a symbol on a window's host wall, turned toward the side where a room or space lies.
 * RulesMain is built from an ElementInfoCS whose additional properties carry the selected rule;
 * GetRuleObject maps that rule to an IRule, and InsertElements runs it.
 * InsetUnderWindow2SpatialElement finds the wall and probes both sides of it with
 * HaveSingleSpatialElementOnLocationPoint. It then creates the instance, copies the phase and
 * elevation, and settles the facing, using NeedFlip4SpatialElement when needed.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.Rules
{
    public class RulesMain
    {
        private ElementInfoCS _elementInfo4Symbol;
        private RulesConfigurationItem _rulesConfigurationItem;
        private List<ElementInfoCS> _relatedElements;


        FamilySymbol _familySymbol;



        public RulesMain(ElementInfoCS elementInfo, List<ElementInfoCS> relatedElements)
        {
            _elementInfo4Symbol = elementInfo;
            // The selected rule comes from the element's additional properties; the as-cast leaves
            // the field null when the value is missing or has another type.
            var obj = elementInfo.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName);
            RulesConfigurationItem rc = obj as RulesConfigurationItem;
            _rulesConfigurationItem = rc;
            // Null when the wrapped element is not a FamilySymbol.
            _familySymbol = elementInfo.Element as FamilySymbol;
            _relatedElements = relatedElements;
        }


        /// <summary>
        /// Only UnderWindowsPower maps to a rule object, initialised with the symbol's element info
        /// and the related elements; any other rule value returns null.
        /// </summary>
        public IRule GetRuleObject()
        {
            ElementInserRulesType elementInserRulesType = _rulesConfigurationItem.Rule;

            if(elementInserRulesType==ElementInserRulesType.UnderWindowsPower)
            {
                UnderWindowsPower uwp = new UnderWindowsPower();
                return uwp.Init(_elementInfo4Symbol, _relatedElements);
            }

            return null;
        }

        public bool InsertElements()
        {
            try
            {
                IRule ruleObject = GetRuleObject();
                // The rule's Execute result is the method's result; any exception, including one
                // from a null rule object, is logged and the method returns false.
                return ruleObject.Execute();
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" aaaa  ", ex); }
            return false;
        }

        /// <summary>
        /// The new instance is handed back through the ref parameter, which is left untouched when
        /// the method returns early because no wall host or room is found.
        /// </summary>
        public static void InsetUnderWindow2SpatialElement(FamilySymbol symbol, FamilyInstance oWindows, RuleParameterSet oRuleParameterSet, ref FamilyInstance familyInstance)
        {
            try //wasted effort if it's not a window
            {
                Document doc = symbol.Document;

                Autodesk.Revit.DB.Wall hostWall = null;


                if (oWindows.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel && oWindows.SuperComponent != null)  // nested generic models take the wall of their parent instance
                {
                    FamilyInstance oSuperComponent = oWindows.SuperComponent as FamilyInstance;
                    if (oSuperComponent != null)
                    {
                        hostWall = oSuperComponent.Host as Autodesk.Revit.DB.Wall;
                    }
                }
                if (oWindows.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)    // windows are hosted in walls
                {
                    hostWall = oWindows.Host as Autodesk.Revit.DB.Wall;
                }


                if (hostWall == null)  // ok, then we couldn't find a wall host
                {
                    return;
                }

                // now okay we know that the hostWall is the wall, where the window was sitting on            

                // check which side of the wall has a spatial element
                bool shouldFlip = false;
                List<SpatialElement> foundSE = null;

                // Probes one wall width along the wall orientation on both sides. With rooms on
                // both sides the instance is flipped; if no room is found on either side,
                // nothing is placed.
                if (!HaveSingleSpatialElementOnLocationPoint(oWindows, hostWall.Orientation.Normalize(), hostWall.Width, ref foundSE))
                {
                    // A count of 1 means a room was found only on the side along the wall
                    // orientation; it falls through with shouldFlip false, and the facing is
                    // settled after placement.
                    if (foundSE.Count == 2)
                    { shouldFlip = true; }
                    else if (foundSE.Count == 0)
                        return;
                }


                // The window's location point is the insertion point, and the instance is hosted
                // on the same wall at the window's level.
                XYZ fgPoint = MyGeometry.GetLocationPointPoint(oWindows);

                familyInstance = doc.Create.NewFamilyInstance(fgPoint, symbol, hostWall, oWindows.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                DocumentManager.RegenerateDocument(doc);

                try
                {
                    // The new instance takes the window's created phase; a failure here is ignored
                    // so that placement still goes ahead.
                    familyInstance.get_Parameter(BuiltInParameter.PHASE_CREATED).Set(ElementInfoCS.GetPhase(oWindows).Id);
                }
                catch (Exception) { }

                DocumentManager.RegenerateDocument(doc);

                Parameter elevationParameter = familyInstance.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                if (elevationParameter != null && elevationParameter.StorageType == StorageType.Double)
                {
                    // The rule parameter set's "Elevation" value is written only when the instance
                    // has a double elevation parameter, with 0 passed as the fallback.
                    double elevation = oRuleParameterSet.GetValueDouble("Elevation", 0d);
                    elevationParameter.Set(elevation);
                }

                if (shouldFlip)
                {
                    familyInstance.flipFacing();
                    familyInstance.flipHand();
                }
                else if (NeedFlip4SpatialElement(familyInstance, familyInstance.FacingOrientation.Normalize(), hostWall.Width))
                {
                    familyInstance.flipFacing();
                    familyInstance.flipHand();
                }

            }

            catch (Exception) { }// i don't care here about any wall trouble//
        }

        /// <summary>
        /// Probes one delta ahead of the instance along the vector, then one delta behind it. It
        /// returns false when a spatial element is found ahead, true when one is found only behind,
        /// and false when none is found or an exception occurs.
        /// </summary>
        public static bool NeedFlip4SpatialElement(FamilyInstance familyInstance, XYZ vector, double delta)
        {
            try
            {
                XYZ point = MyGeometry.GetLocationPointPoint(familyInstance);
                Document doc = familyInstance.Document;


                XYZ checkPoint = point + vector * delta;
                Phase phase = ElementInfoCS.GetPhase(familyInstance);
                SpatialElement seFound = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                if (seFound != null)
                    return false;

                checkPoint = point + vector * delta * -1;
                seFound = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                if (seFound != null)
                    return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Probes point + vector*delta first and point - vector*delta second, adding each spatial
        /// element found to foundSE. It returns true only when the second probe alone finds one.
        /// Example: with orientation (0,1,0), width 0.5 and a window at (10,0,0), it probes
        /// (10,0.5,0) and then (10,-0.5,0). A room at both points gives false with a count of 2,
        /// and a room only at (10,-0.5,0) gives true with a count of 1.
        /// </summary>
        public static bool HaveSingleSpatialElementOnLocationPoint(Element element, XYZ vector, double delta, ref List<SpatialElement> foundSE)
        {
            SpatialElement seFound = null;
            foundSE = new List<SpatialElement>();
            bool seFoundAlready = false;

            try
            {
                XYZ point = MyGeometry.GetLocationPointPoint(element);
                Document doc = element.Document;


                XYZ checkPoint = point + vector * delta;
                Phase phase = ElementInfoCS.GetPhase(element);
                seFound = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                if (seFound != null)
                {
                    seFoundAlready = true;
                    var se = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                    foundSE.Add(se);
                }

                checkPoint = point + vector * delta * -1;
                seFound = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                if (seFound != null)
                {

                    var se = ElementInfoCS.GetSpatialElementAtPoint(doc, phase, checkPoint, true);
                    foundSE.Add(se);
                    if (!seFoundAlready)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }
    }
}
