/*
 * Updates heating radiators, meaning mechanical-equipment family instances that pass IsRadiator,
 * room by room, and links radiators to windows or window center fills. UpdateRadiators2 first asks
 * the persistence object to correct positions, then picks the rooms, reads each room's power
 * settings, and collects that room's radiators. It passes them through GetData4Update to
 * UpdateRadiators, which swaps family types and then writes flow and pressure-drop parameters
 * through UpdateRHeatingParameters. Width percent, power parameter name and the cached schema live
 * in instance state shared by these calls. Static helpers map a window to its center fill and
 * back, and the rest writes or reads inserted-radiator data in extensible storage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region Properties


        #endregion

        #region Update Radiators

        /// <summary>
        /// Handles each room in its own try block, so a failure in one room is logged and the loop
        /// goes on to the next room. A failure before the loop, such as during position correction,
        /// is logged by the outer catch and ends the whole update.
        /// </summary>
        public void UpdateRadiators2(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress)
        {
            try
            {

                var serializer = InsertedRadiatorDataPersistenceData as InsertedRadiatorDataPersistence2;

                if (showProgress)
                {
                    Tallenex.Revit.LE.Extentions.Utilities.ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Tallenex.Gui.Forms.Progress.ProgressMargue();
                }


                // Runs before any radiators are collected, so the collections below see the
                // corrected positions.
                serializer.CorrectRadiatorsPositions();

               FilteredElementCollector collector = new FilteredElementCollector(_document);

                List<FamilyInstance> familyInstances = null;

                // With no rooms given, the rooms are derived from the mechanical equipment itself.
                // Every equipment instance, not only radiators, is mapped to its spatial element.
                // Only rooms with a non-empty number are kept, and each number contributes one
                // spatial element, taken from the first match.
                if (roomsElements == null)
                {
                    roomsElements = new List<Autodesk.Revit.DB.Element>();
                    collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                        .WhereElementIsNotElementType();

                    var datas = collector.Select(elem => new
                    {
                        Element = elem,
                        FamilyInstance = elem as FamilyInstance
                    }).Select(temp => new
                    {
                        FamilyInstance = temp.FamilyInstance,
                        InfoCs = new Tallenex.Revit.LE.Extentions.Common.ElementInfoCS(temp.Element, false)
                    }).Select(temp => new
                    {
                        FamilyInstance = temp.FamilyInstance,
                        SpatialElement = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetSpatialElement(temp.InfoCs, false)
                    }).Select(temp => new
                    {
                        FamilyInstance = temp.FamilyInstance,
                        SpatialElement = temp.SpatialElement,
                        RoomNumber = temp.SpatialElement.Number
                    }
                    ).Where(temp => !string.IsNullOrEmpty(temp.RoomNumber));

                    var datas2 = datas.Select(dwp => new
                    {
                        FamilyInstance = dwp.FamilyInstance,
                        Element = dwp.SpatialElement,
                        RoomNumber = dwp.RoomNumber
                    });
                    var datas3 = datas2.ToList();

                    // Example: if equipment sits in rooms "101", "101" and "102", the distinct
                    // numbers are "101" and "102", so two spatial elements are added.
                    foreach (var s in datas3.Select(dwp => dwp.RoomNumber).Distinct())
                    {
                        var item = datas3.Where(dwp => dwp.RoomNumber == s).FirstOrDefault();
                        roomsElements.Add(item.Element);
                    }
                }

                if (roomsElements != null)
                {
                    foreach (var element in roomsElements)
                    {
                        try
                        {
                           
                            familyInstances = new List<FamilyInstance>();

                           ElementInfoCS elementInfoCS = new ElementInfoCS(element, true);
                            var spatialElement = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetSpatialElement(elementInfoCS, false);
                            var roomNumber = spatialElement.Number;

                            double power_DeltaValue = 0;
                            double power_Factor = 1;
                            // Returns the power parameter name for this room and fills in the
                            // delta and factor by reference. The defaults of 0 and 1 stay in
                            // effect if the call leaves them unchanged.
                            Power_ParameterName = serializer.GetPower_ParameterName(roomNumber,ref power_DeltaValue, ref power_Factor);
                            
                            

                            // An empty parameter name means the room has no power rule, so it is
                            // skipped without touching its radiators.
                            if (string.IsNullOrEmpty(Power_ParameterName))
                                continue;

                            // A negative factor marks a room without a window. Example: a factor
                            // of -1 sets the width percent to 0.75 and the delta to 0, while a
                            // factor of 0.5 with a delta of 0.1 is used as it stands.
                            bool roomWithWindow = true;
                            if (power_Factor < 0)
                            {
                                MinimalRadiatorWidthPercent = 0.75;
                                MinimalRadiatorWidthPercent_Delta = 0;
                                roomWithWindow = false;
                            }
                            else
                            {
                                MinimalRadiatorWidthPercent = power_Factor;
                                MinimalRadiatorWidthPercent_Delta = power_DeltaValue;
                            }

                            // Builds a fresh collector for each room and filters again for
                            // mechanical equipment. The filtered set is then narrowed to radiators
                            // whose spatial element has this room's number.
                            collector = new FilteredElementCollector(_document);
                            collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                                .WhereElementIsNotElementType();


                            var radiators = collector.Select(elem => new
                            {
                                InnerElement = elem,
                                InfoCs = new ElementInfoCS(elem, false)
                            }).Select(
                                temp => new
                                {
                                    InnerElement = temp.InnerElement,
                                    SpatialElement = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetSpatialElement(temp.InfoCs, false)
                                }).Select(
                                temp => new
                                {
                                    InnerElement = temp.InnerElement,
                                    RoomNumber = temp.SpatialElement.Number
                                }).Select(
                                temp => new
                                {
                                    RoomNumber = temp.RoomNumber,
                                    Element = temp.InnerElement as FamilyInstance
                                }
                                ).Where(temp => (roomNumber == temp.RoomNumber) && IsRadiator(temp.Element))
                                .Select(temp => temp.Element)
                                .ToList();

                            foreach (var radiator in radiators)
                            {
                                familyInstances.Add(radiator);
                            }

                            GC.Collect();

                            // The roomWithWindow flag is passed for both boolean arguments of
                            // GetData4Update.
                            List<InserRadiatorData> list = GetData4Update(familyInstances , roomWithWindow, roomWithWindow);
                            UpdateRadiators(list, ref changedElements);

                            GC.Collect();
                        }
                        catch (Exception exp)
                        {
                            DebugUtilities.WriteLine(" UpdateRadiators == 1 ", exp);
                        }
                    }
               }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", exp);
            }
        }
       
        
        /// <summary>
        /// Each item advances the progress bar once, whether it succeeds or fails. The marquee is
        /// restored at the end so the bar returns to its indeterminate state.
        /// </summary>
        private void UpdateRadiators(List<InserRadiatorData> list, ref ElementSet changedElements)
        {
            // Callers may pass null, and a new set is created so changed radiators can still be
            // recorded.
            if (changedElements == null)
            {
                changedElements = new ElementSet();
            }
            
            Tallenex.Gui.Forms.Progress.SetStatus(Localization.GetString("messgeUpdatingProject"));
            Tallenex.Gui.Forms.Progress.ProgressInit(list.Count);
            foreach (InserRadiatorData item in list)
            {
                try
                {
                    FamilyInstance familyInstance = null;

                    // For a room without windows, or when the related element is itself mechanical
                    // equipment, the related element is the radiator to update, so its UniqueId
                    // becomes the target. In the first case RelatedElement must be non-null, or
                    // the item is logged and skipped.
                    if (!item.RoomWithWindows || ((item.RelatedElement != null && item.RelatedElement.Category != null) && item.RelatedElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment))
                        item.FoundRadiatorUid = item.RelatedElement.UniqueId;

                    // Without a target UniqueId, no type change happens and familyInstance stays
                    // null for the parameter step.
                    if (!String.IsNullOrEmpty(item.FoundRadiatorUid))
                    {
                        familyInstance = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(_document, item.FoundRadiatorUid) as FamilyInstance;
                        if (familyInstance != null)
                        {
                            var element = (Element)familyInstance;
                            // Switches the existing instance to the item's family symbol instead
                            // of placing a new one. Regenerating afterwards lets the parameter
                            // step read values from the new type.
                            ElementInfoCS.ChangeTypeId(ref element, item.FamilySymbol.Id);
                            changedElements.Insert(familyInstance);
                        }
                        Utilities.Utilities.RegenerateDocument(_document);
                    }
                    try
                    {
                        // Items marked JustPower keep their type change but skip the flow and
                        // pressure-drop writes.
                        if (!item.JustPower)
                        {
                            UpdateRHeatingParameters(item, ref familyInstance);
                        }

                        Utilities.Utilities.RegenerateDocument(_document);
                    }
                    catch (Exception){}
                }
                catch (Exception exp)
                {
                    DebugUtilities.WriteLine(" Update(List<RadiatorParameters.InserRadiatorData> list, ref ElementSet changedElements)  ", exp);
                }

                Tallenex.Gui.Forms.Progress.ProgressNext();
            }   
          
            Tallenex.Gui.Forms.Progress.ProgressMargue();
        }

        

        /// <summary>
        /// Computes the flow from the item's recalculated power. Both pressure drops are derived
        /// from that flow, so a failed flow calculation leaves the later parameters unwritten. Each
        /// parameter write has its own try block, so one missing parameter does not block the rest.
        /// </summary>
        private void UpdateRHeatingParameters(InserRadiatorData item, ref FamilyInstance familyInstance)
        {
            try
            {
                // Wraps the radiator instance so that its own type data drives the flow and
                // pressure calculations.
                RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);

                double flow = radiatorParameters.GetFlow(item.RecalculatedPower);
             
                // расчетный расход сетевой воды
                try
                {
                    try
                    {
                        // A failure to set the TC factor is ignored, so the flow value is still
                        // written.
                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(familyInstance, FactorTC_ParameterName, item.FactorTC);
                    }
                    catch (Exception)
                    { }

                    // Regenerates after writing the flow so the document reflects the new value
                    // before the pressure-drop writes.
                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(familyInstance, Flow_ParameterName, flow);
                    Utilities.Utilities.RegenerateDocument(_document);

                }
                catch (Exception)
                {
                }

                // удельная потеря давления на трение на расчетном участке
                try
                {
                    double pressureDropR = radiatorParameters.GetPressureDropR(flow);

                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropR_ParameterName, pressureDropR);

                }
                catch (Exception)
                {
                }

                // потеря ризбыточного давления на преодоление местных сопротивлений на расчетном участке  
                try
                {
                    double pressureDropV = radiatorParameters.GetPressureDropV(flow);

                    Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropV_ParameterName, pressureDropV);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" aaaa  ", exp);
            }
        }


        #endregion
    
        #region Update Parameters

        /// <summary>
        /// Resets RadiatorsCount and then counts only instances that pass IsRadiator. Each counted
        /// radiator also gets the per-instance UpdateParameters overload.
        /// </summary>
        public void UpdateParameters()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            collector.OfCategory(BuiltInCategory.OST_MechanicalEquipment)
                .WhereElementIsNotElementType();

            RadiatorsCount = 0;

            foreach (var element in collector)
            {
                if (IsRadiator(element as FamilyInstance))
                {
                    RadiatorsCount += 1;
                    UpdateParameters(element as FamilyInstance);
                }
            }
        }


        #endregion

        // прилагаемый к радиатору геометрический элемент радиатора может
        // быть как центральной заливкой окна, так и собственно окном,если
        // центральная заливка отсутствует
        public static void AddWindow(ref List<Autodesk.Revit.DB.Element> relatedElements, Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            // Adds every subcomponent named WindowCenter_FamilyName, so a window with two center
            // fills contributes both. The window itself is added only when none is found. Each
            // subcomponent is cast directly to FamilyInstance.
            List<Autodesk.Revit.DB.Element>  windolList = SubComponentsUtilities.GetSubComponents(familyInstance);
            if ((windolList != null) && (windolList.Count > 0))
            {
                bool found = false;
                foreach (var element in windolList)
                {
                    FamilyInstance familyInstanceChild = (FamilyInstance)element;
                    if (familyInstanceChild.Name == WindowCenter_FamilyName)
                    {
                        relatedElements.Add(familyInstanceChild);
                        found = true;
                    }
                }
                if (found)
                {
                    return;
                }
            }

            relatedElements.Add(familyInstance);
        }

        /// <summary>
        /// Adds a center fill only when exactly one element comes back. A window with two center
        /// fills therefore adds nothing, and a window without any adds the window itself.
        /// </summary>
        public static void AddWindow(ref List<ElementInfoCS> _windowsInRoom, Autodesk.Revit.DB.Element element)
        {
            // вытащим из завершающего окно контейнера только центральную для заливки
            List<Autodesk.Revit.DB.Element> windowList = new List<Autodesk.Revit.DB.Element>();
            RadiatorParameters.AddWindow(ref windowList, element as Autodesk.Revit.DB.FamilyInstance);
            // в нем должно получиться ровно одно окно - наша центральная заливка
            if ((windowList != null) && (windowList.Count == 1))
            {
                _windowsInRoom.Add(new ElementInfoCS(windowList[0], true));
            }
        }

        /// <summary>
        /// Returns null when the lookup yields zero elements or more than one, for example a window
        /// with two center fills.
        /// </summary>
        public static Autodesk.Revit.DB.Element GetWindow(Autodesk.Revit.DB.Element element)
        {
            // вытащим из завершающего окно контейнера только центральную для заливки
            List<Autodesk.Revit.DB.Element> windowList = new List<Autodesk.Revit.DB.Element>();
            RadiatorParameters.AddWindow(ref windowList, element as Autodesk.Revit.DB.FamilyInstance);
            // в нем должно получиться ровно одно окно - наша центральная заливка
            if ((windowList != null) && (windowList.Count == 1))
            {
              return windowList[0];
            }
            return null;
        }

        /// <summary>
        /// Maps in the opposite direction to GetWindow. A window-category instance is returned as
        /// it is, and a center fill nested directly in a window returns that window. Anything else,
        /// including null or uncategorized elements, yields null.
        /// </summary>
        public static Autodesk.Revit.DB.Element GetWindowReal(Autodesk.Revit.DB.Element element)
        {
            var fi = element as Autodesk.Revit.DB.FamilyInstance;
            if (fi == null)
                return null;

            if(fi.Category == null)
                return null;

            if(fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows )
                return fi;

            

            if (fi.Name == WindowCenter_FamilyName && (fi.SuperComponent != null && fi.SuperComponent.Category != null && fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
                {
                return fi.SuperComponent;
                }
            
            return null;
        }

        /// <summary>
        /// Builds the inserted-radiator record from the related element's UniqueId and, when the
        /// element comes from a linked document, the link instance's UniqueId. It then regenerates
        /// the document.
        /// </summary>
        public void _old_SerializeInsertedRadiatorData(Element relatedElement, List<LinkedDocumentInformation> documentsInfo)
        {
            var schema = GetSchema(true);
            if(schema != null)
            {
                string linkedInstanceUID = null;
                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(documentsInfo, relatedElement);
                if (linkedDocumentInformation != null && linkedDocumentInformation.instance != null)
                {
                    linkedInstanceUID = linkedDocumentInformation.instance.UniqueId;
                }

                
                InsertedRadiatorData instance = new InsertedRadiatorData
                {
                    WindowUID = relatedElement.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID,
                };

                

                Serializer.SerializeXml(instance);

                DocumentManager.RegenerateDocument(_document);
            }

        }


        /// <summary>
        /// Delegates to the persistence object and always passes false for its boolean argument.
        /// </summary>
        public void AddInsertedRadiatorData(Element radiator, Element relatedElement, string ruleParametersSet_Serialized = null)
        {
            InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(radiator, relatedElement, false, ruleParametersSet_Serialized);
        }




        /// <summary>
        /// Stores the window reference as XML in the schema field on the radiator itself.
        /// LinkedInstanceUID stays null when no linked-document entry is found for the window.
        /// </summary>
        public void SerializeInsertedRadiatorData(Element radiator, Element window, List<LinkedDocumentInformation> documentsInfo)
        {
            var schema = GetSchema(true);
            if (schema != null)
            {
                string linkedInstanceUID = null;
                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(documentsInfo,window);
               
                if (linkedDocumentInformation != null && linkedDocumentInformation.instance != null)
                {
                    linkedInstanceUID = linkedDocumentInformation.instance.UniqueId;
                }


                InsertedRadiatorData instance = new InsertedRadiatorData
                {
                    WindowUID = window.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID,
                };



                MySchema.SetSchemaEntity(schema, radiator, InsertedRadiatorData1_FieldName, Serializer.SerializeXml(instance));

                DocumentManager.RegenerateDocument(_document);
            }
        }

        /// <summary>
        /// The schema is cached in _schema after the first successful call. With createIfNotExist
        /// false and nothing cached yet, null is returned without looking up the schema.
        /// </summary>
        public Schema GetSchema(bool createIfNotExist)
        {
            if (_schema != null)
                return _schema;

            if (createIfNotExist)
            {
                _schema = MySchema.GetOrCreateSchema(InsertedRadiatorData1_SchemaName, new System.Guid(InsertedRadiatorData1_GUID),
                InsertedRadiatorData1_FieldName, InsertedRadiatorData1_Documentation);
            }

            return _schema;

        }


        /// <summary>
        /// Moves each additional radiator back to the check point stored when it was inserted. If
        /// any radiator moved, windowsInRoom is cleared and the radiator data is rebuilt, so
        /// callers get positions that match the model.
        /// </summary>
        private void CorrectRadiatorsPositions1(ref FoundRadiatorsData addtitionalRadiators, ref List<ElementInfoCS> windowsInRoom, SpatialElement spatialElement)
        {
            // выровняем на позицию, запомненную при замене
            bool moved = false;
            foreach(var radiator in addtitionalRadiators.Radiators)
            {
                XYZ checkPoint = null;
                XYZ lpRadiator = null;
                GetInsertedRadiatorData(spatialElement, radiator.Radiator.Element, ref checkPoint, ref lpRadiator);
                if (lpRadiator != null)
                {
                    var shift = checkPoint.DistanceTo(lpRadiator);
                    // Shifts of 0.001 or less in Revit's internal feet count as already aligned.
                    // Example: a check point of (10, 5, 0) and a radiator at (10, 4.5, 0) give a
                    // shift of 0.5 and a move of (0, 0.5, 0).
                    if (shift > 0.001)
                    {
                        XYZ delta = checkPoint - lpRadiator;
                      
                        Tallenex.Revit.LE.Extentions.Utilities.ElementTransformUtilities.MoveElement(radiator.Radiator.Element, delta, true);
                        moved = true;
                    }
                }
            }
            if (moved)
            {
                windowsInRoom = null;
                addtitionalRadiators = GetAdditionalHeatingElements(spatialElement, ref windowsInRoom, true);
            }
        }

        /// <summary>
        /// Returns only the check point and radiator location, and discards the window and
        /// linked-instance UniqueId that the full overload also produces.
        /// </summary>
        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            FamilyInstance window = null;
            string linkedInstanceUID = null;
            GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref window, ref linkedInstanceUID);
        }

        /// <summary>
        /// Returns only the window from the full overload, or null if it leaves the window unset.
        /// </summary>
        public FamilyInstance GetInsertedRadiatorDataWindow(SpatialElement spatialElement, Element radiator)
        {
            XYZ checkPoint = null;
            XYZ lpRadiator = null;
            FamilyInstance window = null;
            string linkedInstanceUID = null;
            GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref window, ref linkedInstanceUID);
            return window;
        }

    }
}
