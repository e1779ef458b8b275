/*
 * Checks whether a family type or placed instance counts as a radiator by testing for a set of
 * named parameters. It also refreshes radiator data, either for every mechanical-equipment
 * instance in the document or only for those in given rooms. To test a family type, a temporary
 * instance is placed, checked with the instance overload, then deleted, and the document is
 * regenerated after each change. UpdateRadiators sets the layout flags and
 * MinimalRadiatorWidthPercent from LayoutValue, corrects stored radiator positions and collects
 * the qualifying radiators. It then passes them through GetData4Update to the UpdateRadiators
 * overload that takes that data. Exceptions are logged and end in false or a plain return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LE.Extentions.Calculate;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Plane = Autodesk.Revit.DB.Plane;
using Transaction = Autodesk.Revit.DB.Transaction;
 
namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Placing and deleting a temporary instance changes the model, so Revit needs a
        /// transaction to be open on fs.Document when this is called.
        /// </summary>
        public bool IsRadiator(FamilySymbol fs, FamilyInstance relatedElemnt)
        {
            try
            {          
                FamilyHostingBehavior familyHostingBehavior = ElementInfoCS.GetFamilyHostingBehavior(fs);
                FamilyInstance newInsertElement = null;
                // Only None and Wall hosting are handled; any other behavior leaves
                // newInsertElement null, which the instance overload reports as false.
                switch (familyHostingBehavior)
                {
                    case  FamilyHostingBehavior.None:
                        newInsertElement = fs.Document.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, StructuralType.NonStructural);
                        DocumentManager.RegenerateDocument(fs.Document);
                        break;
                    case FamilyHostingBehavior.Wall:
                        // For a nested instance with no direct host, the wall is taken from the
                        // host of its SuperComponent; if that is not a FamilyInstance, the
                        // exception is caught below and false is returned.
                        var location = relatedElemnt.GetLocationPointPoint();
                        Wall wall = null;
                        if (relatedElemnt.Host == null)
                        {
                          wall = (relatedElemnt.SuperComponent as FamilyInstance).Host as Wall;
                        }
                        else
                        {
                          wall = relatedElemnt.Host as Wall;
                        }
                        // The temporary instance goes on the same wall, 0.1 internal length units
                        // below the related instance's location point.
                        newInsertElement = fs.Document.Create.NewFamilyInstance(new XYZ(location.X, location.Y, location.Z - 0.1), fs, wall, StructuralType.NonStructural);
                        DocumentManager.RegenerateDocument(fs.Document);
                        break;
                        
                }
                // The instance is tested first, then removed and the document regenerated, so the
                // only lasting effect on the model is the check itself.
                bool rez = IsRadiator(newInsertElement);
                ElementInfoCS.DeleteElement(newInsertElement);
                DocumentManager.RegenerateDocument(fs.Document);
                return rez;
        
            }
            catch (Exception ex)
           {
               DebugUtilities.WriteLine(" aaaa  ", ex);
           }
            return false;
        }

         /// <summary>
         /// Only checks that the parameters exist, not their values. Power must be on the element
         /// type. Unless JustPower is set, Factor and Temperature_Values must also be on the type,
         /// and FactorTC, SizeLock, Flow, PressureDropR and PressureDropV on the instance.
         /// </summary>
         public bool IsRadiator(FamilyInstance radiator)
        {
            try
            {               
                // Null input counts as "not a radiator"; the family-type overload relies on this
                // when no instance could be placed.
                if (radiator == null) return false;
                
               var elementType = radiator.GetObjectTypeAsElementType();
                //Power

                var parameter = elementType.GetParameter(Power_ParameterName);
                if (parameter == null) return false;

                // Factor
                if (!JustPower)
                {
                    parameter = elementType.GetParameter(Factor_ParameterName);
                    if (parameter == null) return false;

                    parameter = elementType.GetParameter(Temperature_Values_ParameterName);
                    if (parameter == null) return false;
                    
                    parameter = radiator.GetParameter(FactorTC_ParameterName);
                    if (parameter == null) return false;
                    
                    parameter = radiator.GetParameter(SizeLock_ParameterName);
                    if (parameter == null) return false;

                    parameter = radiator.GetParameter(Flow_ParameterName);
                    if (parameter == null) return false;

                    parameter = radiator.GetParameter(PowerCalculated_ParameterName);
                    if (parameter == null)
                    {
                        // PowerCalculated may be an instance or a type parameter; the instance is
                        // checked first, and the type is used as a fallback.
                        parameter = radiator.GetObjectTypeAsElement().GetParameter(PowerCalculated_ParameterName);
                        if (parameter == null) return false;
                    }
                   
                    parameter = radiator.GetParameter(PressureDropR_ParameterName);
                    if (parameter == null) return false;
                   
                    parameter = radiator.GetParameter(PressureDropV_ParameterName);
                    if (parameter == null) return false;
                }
                
                return true;
            }
            catch (Exception ex)
           {
               DebugUtilities.WriteLine(" IsRadiator(FamilyInstance radiator)  ", ex);
           }
            return false;
        }

        /// <summary>
        /// Processes every radiator in the document and shows progress.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements)
        {
            UpdateRadiators(ref changedElements, null, true);
        }

        /// <summary>
        /// A null roomsElements means the whole document is scanned; otherwise only radiators whose
        /// spatial element number matches one of the given rooms are used.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements , List<Element> roomsElements, bool showProgress)
        {
            try
            {
               bool usejustonlyradiatoronwallforlayout = false;
               bool usejustonlyleftradiatoronwallforlayout = false;

               // Layout "2" uses width 0.75 on-wall, "3" uses 0.75 on-wall left, "4" uses 0.65
               // on-wall left, and "5" uses 0.65 on-wall. Any other value leaves
               // MinimalRadiatorWidthPercent unchanged and both flags false.
               if (LayoutValue == "2")
               {
                   MinimalRadiatorWidthPercent = 0.75;
                   usejustonlyradiatoronwallforlayout = true;
               }
               else if (LayoutValue == "3")
               {
                   MinimalRadiatorWidthPercent = 0.75;
                   usejustonlyradiatoronwallforlayout = true;
                   usejustonlyleftradiatoronwallforlayout = true;
               }
               else if (LayoutValue ==  "4" )
               {
                   MinimalRadiatorWidthPercent = 0.65;
                   usejustonlyradiatoronwallforlayout = true;
                   usejustonlyleftradiatoronwallforlayout = true;
               }
               else if (LayoutValue == "5")
               {
                   MinimalRadiatorWidthPercent = 0.65;
                   usejustonlyradiatoronwallforlayout = true;
               }
                if (showProgress)
                {
                    ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Progress.ProgressMargue();
                }


                // Stored positions are corrected before radiators are collected, so the later
                // update works from the corrected data.
                this.InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions();
                var flt = new FilteredElementCollector(_document);

                List<FamilyInstance> rooomRadiators = null;

                if (roomsElements == null)
                {
                    // Every mechanical-equipment instance is cast to FamilyInstance and kept only
                    // if it passes IsRadiator.
                    rooomRadiators =
                        flt.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType().Select(i => new { Item = i, Symbol = (FamilyInstance)i }).Where(i => IsRadiator(i.Symbol)).
                            Select(i => i.Symbol).ToList();
                }
                else
                {
                    rooomRadiators = new List<FamilyInstance>();
                    foreach (var roomsElement in roomsElements)
                    {
                        // A failure for one room is logged and skipped, so the remaining rooms are
                        // still collected.
                        try
                        {
                            var  roomElementInfoCs = new ElementInfoCS(roomsElement, true);
                            var spatialElement = roomElementInfoCs.GetSpatialElement(false);
                            var roomNumber = spatialElement.Number;
                            flt = new FilteredElementCollector(_document);
                             // For each mechanical-equipment element, its spatial element is
                             // resolved and its Number is compared as a string with the room's
                             // number. If two listed rooms share a number, or a room is listed
                             // twice, the same radiators are added once for each.
                             var results =
                            flt.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType().Select(i => new { arg = new ElementInfoCS(i, true), item = i })
                                .Select(i => new { arg = new { spatialElement = i.arg.GetSpatialElement(false), item = i.item}, item = i}).Where(i => i.arg.spatialElement.Number  == roomNumber)
                                .Select(i => new { arg = i.arg.item, symbol = (FamilyInstance)i.arg.item}).Where(i => IsRadiator(i.symbol)).
                                Select(i => i.symbol).ToList();

                            foreach (var familyInstance in results)
                            {
                                rooomRadiators.Add(familyInstance);
                            }

                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" UpdateRadiators == 1 ", ex);
                        }
                    }

                }

                GC.Collect();

               // The two layout flags chosen above are handed to GetData4Update, which builds the
               // data that the overload applies and records in changedElements.
               var data = GetData4Update(rooomRadiators, usejustonlyradiatoronwallforlayout, usejustonlyleftradiatoronwallforlayout);
                this.UpdateRadiators(data, ref changedElements);

                GC.Collect();
            }
            catch (Exception ex)
           {
               DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
           }
        }

    }
}
