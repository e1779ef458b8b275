/*
 * Works out whether family symbols and instances count as radiators, and refreshes radiator data
 * across the document. A symbol is tested by placing a temporary instance, either free-standing or
 * on the wall that hosts a related element. The instance overload then checks its parameters, and
 * the instance is deleted and the document regenerated. UpdateRadiators reads LayoutValue to set
 * the minimal width percentage and layout flags. It gathers radiator duct terminals, from the
 * whole document or only from the given rooms, and hands them through GetData4Update to the
 * list-based overload. Exceptions are logged and swallowed, so a failure yields false or skips the
 * update.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using ac = Tallenex.Revit.LorroZo.Common.DocumentManager;
using aci = Tallenex.Revit.LorroZo.Common.ElementInfoCS;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Structs;
using source = Tallenex.Revit.LorroZo.Revit.Sources.Resources;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Structs.Heating;
using Tallenex.Revit.LorroZo.Structs.Common;

#endregion Using Directives

namespace Tallenex.Revit.LorroZo.Calculate.Heating {
  public partial class RadiatorParameters {

    /// <summary>
    /// Instance parameters such as flow or pressure drop exist only on placed elements, so the
    /// symbol is judged through a temporary instance that is removed afterwards.
    /// </summary>
    public bool IsRadiator(FamilySymbol fs, FamilyInstance relatedElemnt) {
      try {
        FamilyHostingBehavior type_of_Host = aci.GetFamilyHostingBehavior(fs);
        FamilyInstance fi = null;

        // For any other hosting behavior fi stays null, and the result ends up false.
        switch (type_of_Host) {
          case FamilyHostingBehavior.NotDefined:
            fi = fs.Document.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, StructuralType.NonStructural);

            ac.RegenerateDocument(fs.Document);
            break;
          case FamilyHostingBehavior.Hosted:
            XYZ point = MyGeometry.GetLocationPointPoint(relatedElemnt);
            Wall wall = null;
            // With no direct host, the related element is treated as nested, and the wall is taken
            // from its super component's host; if that is not a FamilyInstance, the exception
            // handler returns false.
            if (relatedElemnt.Host == null   ) {
              wall = (relatedElemnt.SuperComponent as FamilyInstance).Host as Wall;
            } else {
              wall = relatedElemnt.Host as Wall;
            }
            // The temporary instance is placed 0.1 below the related element's location point, in
            // Revit internal units.
            fi = fs.Document.Create.NewFamilyInstance(new XYZ(point.X, point.Y, point.Z - 0.1), fs, wall, StructuralType.NonStructural);

            ac.RegenerateDocument(fs.Document);
            break;
        }

        // The result is captured before deletion, and the document is regenerated so the removal
        // takes effect.
        bool isr = IsRadiator(fi);
        aci.DeleteElement(fi);
        ac.RegenerateDocument(fs.Document);

        return isr;
      } catch (Exception ex) {
        DebugUtilities.WriteLine(" aaaa  ", ex);
      }
      return false;
    }

    /// <summary>
    /// The power parameter must exist on the element type in every case.
    /// </summary>
    public bool IsRadiator(FamilyInstance radiator) {
      try {

        if (radiator == null)
          return false;

        ElementType elemType = aci.GetObjectTypeAsElementType(radiator);
        Parameter parameter = aci.GetParameter(elemType, Power_ParameterName);
        if (parameter == null)
          return false;
        // Unless JustPower is set, all the other parameters must also be present: factor and
        // temperature values on the type, the rest on the instance.
        if (!JustPower) {

          parameter = aci.GetParameter(elemType, Factor_ParameterName);
          if (parameter == null)
            return false;

          parameter = aci.GetParameter(elemType, Temperature_Values_ParameterName);
          if (parameter == null)
            return false;

          parameter = aci.GetParameter(radiator, FactorTC_ParameterName);
          if (parameter == null)
            return false;

          parameter = aci.GetParameter(radiator, SizeLock_ParameterName);
          if (parameter == null)
            return false;

          parameter = aci.GetParameter(radiator, Flow_ParameterName);
          if (parameter == null)
            return false;

          // Calculated power is accepted from either the instance or its type; only when both lack
          // it does the check fail.
          parameter = aci.GetParameter(radiator, PowerCalculated_ParameterName);
          if (parameter == null) {
            parameter = aci.GetParameter(
              aci.GetObjectTypeAsElement(radiator, null),
              PowerCalculated_ParameterName
            );
            if (parameter == null)
            return false;
          }

          parameter = aci.GetParameter(radiator, PressureDropR_ParameterName);
          if (parameter == null)
            return false;

          parameter = aci.GetParameter(radiator, PressureDropV_ParameterName);
          if (parameter == null)
            return false;

        }
        return true;
      } catch (Exception ex) {
        DebugUtilities.WriteLine(" IsRadiator(FamilyInstance radiator)  ", ex);
      }

      return false;
    }

    /// <summary>
    /// Covers every radiator in the document and shows progress.
    /// </summary>
    public void UpdateRadiators(ref ElementSet changedElements) {
      UpdateRadiators(ref changedElements, null, true);
    }

    public void UpdateRadiators(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress) {
      try {
        bool isAsimProject = false;
        bool isPereborka = false;
        // Layouts "2"/"3" use 0.75 and "4"/"5" use 0.65; "3" and "4" also set isPereborka. Any
        // other value leaves MinimalRadiatorWidthPercent unchanged and both flags false.
        if (LayoutValue == "2" ) {
          MinimalRadiatorWidthPercent = 0.75;
          isAsimProject = true;
        } else if (LayoutValue == "3") {
          MinimalRadiatorWidthPercent = 0.75;
          isAsimProject = true;
          isPereborka = true;
        } else if (LayoutValue == "4") {
          MinimalRadiatorWidthPercent = 0.65;
          isAsimProject = true;
          isPereborka = true;
        }
        else if(LayoutValue == "5") {
          MinimalRadiatorWidthPercent = 0.65;
          isAsimProject = true;
        }

        if (showProgress) {
          ProgressUtilities.ShowByCode("globalCaptionProceedingData");
          Tallenex.Gui.Forms.Progress.ProgressMargue();
        }
        // Stored radiator positions are corrected before any instances are collected.
        InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions();
        FilteredElementCollector collector = new FilteredElementCollector(_document)
         .OfCategory(BuiltInCategory.OST_DuctTerminal)
         .WhereElementIsNotElementType();
        List<FamilyInstance> fis = null;

        // Elements that are not FamilyInstance become null here, and IsRadiator(null) returns
        // false, so they are dropped.
        if (roomsElements == null)
          fis = (
            from el in collector
            let fi = el as FamilyInstance
            where IsRadiator(fi) != false
            select fi
          ).ToList<FamilyInstance>();
        else {
          fis = new List<FamilyInstance>();
          // For each room, the document's duct terminals are collected again and matched by
          // spatial element number. Radiators with no spatial element get a null number. A room
          // whose spatial element is null throws at Number and is skipped by the inner handler.
          foreach (Element el in roomsElements) {
            try {
              ElementInfoCS cur_pInfo = new ElementInfoCS(el, true);
              SpatialElement roomHeat = ElementInfoCS.GetSpatialElement(cur_pInfo, false);
              string curRoomNumber = roomHeat.Number;
              collector = new FilteredElementCollector(_document);
              collector.OfCategory(BuiltInCategory.OST_DuctTerminal).WhereElementIsNotElementType();
              List<FamilyInstance> tfis = (
              from element in collector
              let info = new ElementInfoCS(element, true)
              let spaceHeat = ElementInfoCS.GetSpatialElement(info, false)
              let roomNumber = spaceHeat != null ? spaceHeat.Number : null
              let fi = element as FamilyInstance
              where IsRadiator(fi) != false && roomNumber == curRoomNumber
              select fi
            ).ToList<FamilyInstance>();
              foreach (FamilyInstance fi in tfis) {
                fis.Add(fi);
              }

            } catch (Exception ex) {
              DebugUtilities.WriteLine(" UpdateRadiators == 1 ", ex);
            }
          }
        }
        GC.Collect();
        // The layout flags shape the gathered data, and the list overload applies it, reporting
        // touched elements through changedElements.
        List<InserRadiatorData> lis = GetData4Update(fis, isAsimProject, isPereborka);
        UpdateRadiators(lis, ref changedElements);
        GC.Collect();
      } catch (Exception ex) {
        DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
      }

    }

  }
}
