/*
 * Holds the parameter names and storage schema identifiers used for radiators, and the types that
 * link each radiator to a window for the heating calculation. FoundRadiatorsData takes radiators
 * through AddRadiator. For each one it first asks the persistence data for a window already stored
 * against the radiator. Failing that, it searches for windows near the radiator in the host
 * document and then in each linked document, recording nearby windows in storage as it goes. A
 * linked window, together with the radiator's size lock, decides whether the radiator is to change
 * type or only be counted in the power calculation; InserRadiatorData later reads the change-type
 * group to find the radiator belonging to a window.
 */
namespace Tallenex.Revit.LE.Extentions.Calculate.Heating {
    using Tallenex.Revit.LE.Extentions.Calculate.Heating;
    using Tallenex.Revit.LE.Extentions.Common;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class RadiatorParameters {
        /// <summary>
        /// Each group of four strings gives a schema's name, field name, documentation text and
        /// GUID; the two groups differ only in their suffix and GUID.
        /// </summary>
        public static string InsertedRadiatorData1_SchemaName = "InsertedRadiatorDataSchema1";
        public static string InsertedRadiatorData1_FieldName = "InsertedRadiatorDataField1";
        public static string InsertedRadiatorData1_Documentation = "InsertedRadiatorDataField Schema";
        public static string InsertedRadiatorData1_GUID = "30a7cf80-38a9-4c8b-87e2-ba5ae6f87d8b";
        public static string InsertedRadiatorData2_SchemaName = "InsertedRadiatorDataSchema2";
        public static string InsertedRadiatorData2_FieldName = "InsertedRadiatorDataField2";
        public static string InsertedRadiatorData2_Documentation = "InsertedRadiatorDataField Schema";
        public static string InsertedRadiatorData2_GUID = "3c66962d-c833-4e6d-9c01-be6bfd1fd4f7";

        public static string Power_ParameterName_Default = "Power";

        public static string WindowCenter_FamilyName = "Window Center";
        public static string Factor_ParameterName = "Factor";
        public static string FactorTC_ParameterName = "Factor TC";
        public static string Flow_ParameterName = "Flow";
        public static string SizeLock_ParameterName = "Size Lock";
        public static string PressureDropV_ParameterName = "Pressure Drop V";
        public static string PressureDropR_ParameterName = "Pressure Drop R";
        public static string PowerCalculated_ParameterName = "Power Calculated";

        public static string Temperature_Values_ParameterName = "Temperature-Values";
        public static string DesignHeatingLoad_ParameterName = "Design Heating Load";
        public static string Teta_it_ParameterName = "θit"; // "Поправочный коэффициент к зависимости теплового потока отопительного прибора от теплового напора, зависящий от направления теплового потока и типа прибора";


        public static string LayoutValue = "1";

        public enum RadiatorAction {
            Undefined = 0,
            ChangeType = 1,
            IncludeInPowerCalculation = 2
        }

        private static int iMechanicalEquipmentBuiltInCategory = -2001140; 

        /// <summary>
        /// Collects the radiators of one room with the action chosen for each. The window list
        /// either comes from the caller or, when initNew is true, starts empty and fills with
        /// windows found during the searches, so later radiators can match windows found for
        /// earlier ones.
        /// </summary>
        public class FoundRadiatorsData {
            // Methods
            public FoundRadiatorsData() {
                this.Radiators = new List<FoundRadiator>();
            }

            public FoundRadiatorsData(List<ElementInfoCS> windowsInRoom, List<LinkedDocumentInformation> _linkedDocumentInformationData, RadiatorParameters radiatorParameters, bool initNew = false)
                : this() {
                // With initNew the caller's windowsInRoom argument is ignored; otherwise the
                // caller's list object is referenced, not copied.
                this._initWindowsInRoom = initNew;
                this._linkedDocumentInformationData = _linkedDocumentInformationData;
                this._radiatorParameters = radiatorParameters;
                if (this._initWindowsInRoom) {
                    this._windowsInRoom = new List<ElementInfoCS>();
                } else {
                    this._windowsInRoom = windowsInRoom;
                }
            }

            public void AddRadiator(ElementInfoCS Radiator, SpatialElement spatialElement) {
                FoundRadiator radiator = new FoundRadiator(Radiator);
                // SetAction runs before the add, so every entry in Radiators already carries its
                // action and any window link.
                this.SetAction(ref radiator, spatialElement);
                this.Radiators.Add(radiator);
            }

            /// <summary>
            /// Defaults to IncludeInPowerCalculation and switches to a window link only through the
            /// five-argument SetAction. A radiator with no matching window, an element that is not
            /// a FamilyInstance, a null window list or an exception along the way keeps the
            /// default.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, SpatialElement spatialElement) {
                try {
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;

                    ElementInfoCS radiator = foundRadiator.Radiator;
                    FamilyInstance familyInstance = radiator.Element as FamilyInstance;
                    // The size lock is read once here and passed to every linking call, where it
                    // decides between IncludeInPowerCalculation and ChangeType.
                    bool fix = ElementInfoCS.GetParameterValueAsBooleanNotNullable(familyInstance, RadiatorParameters.SizeLock_ParameterName);
                    if ((familyInstance != null) && (this._windowsInRoom != null)) {
                        // Search half-width: 2.0 by default, or twice the host wall's width, so a
                        // wall 0.4 wide gives 0.8. Any failure while reading the host leaves the
                        // default.
                        double window2wallDistance = 2.0;

                        try {
                            if (radiator.HostElement != null) {
                                Wall wall = radiator.HostElement as Wall;
                                if (wall != null) {
                                    window2wallDistance = wall.Width * 2;
                                }
                            }
                        } catch { }


                        string linkedInstanceUid = null;
                        Instance instance = null;
                        Element insertedWindow = null;
                        // Stored data is tried first; when it names a window, the geometric search
                        // below is skipped and the linked instance UniqueId, if any, goes with the
                        // link.
                        this._radiatorParameters.InsertedRadiatorDataPersistenceData.GetData(familyInstance, out instance, out insertedWindow);
                        if (instance != null) {
                            linkedInstanceUid = instance.UniqueId;
                        }

                        if (insertedWindow != null) {
                            if (this._initWindowsInRoom) {
                                // In initNew mode a stored window also joins the room windows, so
                                // later radiators can match it by UniqueId.
                                RadiatorParameters.AddWindow(ref _windowsInRoom, insertedWindow);
                            }
                            SetAction(ref foundRadiator, fix, insertedWindow, familyInstance, linkedInstanceUid);
                        } else {
                            //Either, the number has not been found or the value has found, but does not correspond to the value in the storage schema. In this case use an old method and write a new value to the schema.

                            XYZ pLocationPointPoint = MyGeometry.GetLocationPointPoint(familyInstance);
                            // The two corners lie on either side of the radiator along its facing
                            // direction. For example, location (0,0,0), facing (0,1,0) and
                            // half-width 0.8 give (0,0.8,0) and (0,-0.8,0).
                            XYZ input = familyInstance.FacingOrientation.Normalize();
                            XYZ pOutlinePoint1 = pLocationPointPoint + (input * window2wallDistance);
                            XYZ pOutlinePoint2 = pLocationPointPoint + ((input * window2wallDistance) * -1.0);

                            Document document = familyInstance.Document;
                            bool found = false;
                            int linkedDocumentInformationDataIndex = -1;

                            // The first pass searches the radiator's own document. Each further
                            // pass moves to the next linked document, until a window is found or
                            // the links run out.
                            while (true) {

                                FilteredElementCollector filteredElementCollector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByOutlinePoints(document, pOutlinePoint1, pOutlinePoint2, window2wallDistance);
                                if (filteredElementCollector != null) {
                                    filteredElementCollector.OfCategory(BuiltInCategory.OST_Windows);

                                    foreach (Element window in filteredElementCollector) {
                                        bool exitForDocument = false;
                                        foreach (ElementInfoCS windowsInRoom in this._windowsInRoom) {
                                            // A window already known to be in the room links the
                                            // radiator at once and ends the search without writing
                                            // to storage.
                                            if (windowsInRoom.Element.UniqueId == window.UniqueId) {
                                                SetAction(ref foundRadiator, fix, window, familyInstance, linkedInstanceUid);
                                                exitForDocument = true;
                                                found = true;
                                                break;
                                            }
                                        }


                                        if (exitForDocument) {
                                            break;
                                        }

                                        // Any other nearby window is resolved through GetWindow
                                        // and is linked by SetAction1 only in initNew mode and
                                        // only when it lies in the radiator's room.
                                        Element windowReal = RadiatorParameters.GetWindow(window);

                                        SetAction1(ref foundRadiator, fix, windowReal, familyInstance, linkedInstanceUid);


                                        //Если номера окна не было, то записать его в схему

                                        DataRow data = null;

                                        List<string> doors = new List<string>();
                                        // The nearby window is written to storage even when
                                        // SetAction1 rejects it for being in another room; a
                                        // window SetAction1 linked sets found and ends the search.
                                        this._radiatorParameters.InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(ref data, familyInstance, windowReal, true);

                                        if (data != null) {
                                            this._radiatorParameters.InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions(data, ref doors);
                                        }

                                        if (foundRadiator.WindowsUid != null) {
                                            found = true;
                                            break;
                                        }

                                    }
                                }


                                // Without link information the search ends after the host
                                // document.
                                if (found || _linkedDocumentInformationData == null) {
                                    break;
                                }
                                ++linkedDocumentInformationDataIndex;
                                if (linkedDocumentInformationDataIndex >= _linkedDocumentInformationData.Count) {
                                    break;
                                }
                                LinkedDocumentInformation linkedDocumentInformation = _linkedDocumentInformationData[linkedDocumentInformationDataIndex];

                                // A null entry or instance stops the whole search rather than
                                // skipping to the next link.
                                if (linkedDocumentInformation == null || linkedDocumentInformation.instance == null) {
                                    break;
                                }
                                linkedInstanceUid = linkedDocumentInformation.instance.UniqueId;

                                // The inverse link transform maps the host-coordinate points into
                                // the linked document's own coordinates. From here on,
                                // linkedInstanceUid names that link for any window found there.
                                Transform transform = linkedDocumentInformation.instance.GetTransform().Inverse;

                                pOutlinePoint1 = MyGeometry.GetPointTransformed(transform, (pLocationPointPoint + (input * window2wallDistance)));
                                pOutlinePoint2 = MyGeometry.GetPointTransformed(transform, (pLocationPointPoint + ((input * window2wallDistance) * -1.0)));

                                document = linkedDocumentInformation.document;
                            }

                        }
                    }
                } catch (Exception exception) {
                    DebugUtilities.WriteLine(" Check4Windows(ref FoundRadiator radiator)  ", exception);
                }
            }


            /// <summary>
            /// Links a window only in initNew mode and only if the window and the radiator resolve
            /// to the same spatial element, compared by UniqueId; the window is added to the room
            /// list first. Otherwise foundRadiator is left unchanged, so the caller keeps
            /// searching. A null spatial element for either makes the comparison throw, which the
            /// calling SetAction logs.
            /// </summary>
            private void SetAction1(ref FoundRadiator foundRadiator, bool fix, Element window, FamilyInstance radiator, string linkedInstanceUID = null) {


                if (this._initWindowsInRoom) {
                    //Определить что окно в комнате


                    ElementInfoCS ww = new ElementInfoCS(window, null, true, _linkedDocumentInformationData);
                    SpatialElement spw = ElementInfoCS.GetSpatialElement(ww, false);
                    SpatialElement spr = ElementInfoCS.GetSpatialElement(foundRadiator.Radiator, false);

                    if (spw.UniqueId == spr.UniqueId) {
                        RadiatorParameters.AddWindow(ref _windowsInRoom, ww.Element);
                        SetAction(ref foundRadiator, fix, window, radiator, linkedInstanceUID);
                    }
                }
            }
            /// <summary>
            /// With the size lock on, the radiator is only counted in power; with it off, its type
            /// may be changed. linkedInstanceUID stays null when the window is in the host
            /// document.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, bool fix, Element el, FamilyInstance radiator, string linkedInstanceUID = null) {
                if (fix) {
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
                } else {
                    foundRadiator.Action = RadiatorAction.ChangeType;
                }

                foundRadiator.WindowsUid = el.UniqueId;
                foundRadiator.RadiatorUid = radiator.UniqueId;
                foundRadiator.LinkedInstanceUID = linkedInstanceUID;
            }

            // Properties
            public List<FoundRadiator> Radiators;
            private List<ElementInfoCS> _windowsInRoom;
            private bool _initWindowsInRoom;
            private List<LinkedDocumentInformation> _linkedDocumentInformationData;
            private RadiatorParameters _radiatorParameters;

            /// <summary>
            /// Returns null, never an empty list, when no radiator has this action or the query
            /// fails, so callers must test for null.
            /// </summary>
            public List<FoundRadiator> GetIncludeInPowerCalculation() {
                try {
                    var k = this.Radiators.Where(item => item.Action == RadiatorAction.IncludeInPowerCalculation).ToList();
                    if (0 < k.Count) {
                        return k;
                    }
                } catch (Exception exception) {
                    DebugUtilities.WriteLine("   GetIncludeInPowerCalculation()  ", exception);
                }
                return null;
            }

            /// <summary>
            /// Same contract as GetIncludeInPowerCalculation: null when nothing matches.
            /// </summary>
            public List<FoundRadiator> GetChangeTypeCalculation() {
                try {
                    var k = this.Radiators.Where(item => item.Action == RadiatorAction.ChangeType).ToList();
                    if (0 < k.Count) {
                        return k;
                    }
                } catch (Exception exception) {
                    DebugUtilities.WriteLine("   GetChangeTypeCalculation()  ", exception);
                }
                return null;
            }

            /// <summary>
            /// Replaces the caller's reference only in initNew mode, handing back the windows
            /// collected during the searches; otherwise the argument is left as it was.
            /// </summary>
            public void SetWindowsInRoom(ref List<ElementInfoCS> windowsInRoom) {
                if (this._initWindowsInRoom) {
                    windowsInRoom = this._windowsInRoom;
                }
            }

            /// <summary>
            /// A radiator whose family behavior value differs from the given family's is set back
            /// to IncludeInPowerCalculation, and its window link fields are kept. Elements that are
            /// not FamilyInstances are skipped.
            /// </summary>
            public void CheckBehavior(Family family) {
                foreach (FoundRadiator radiator in this.Radiators) {
                    FamilyInstance element = radiator.Radiator.Element as FamilyInstance;
                    if (element != null) {
                        int radiatorFamilyBehaviorValue =
                            (int)ElementInfoCS.GetParameterValue(element.Symbol.Family, BuiltInParameter.FAMILY_BEHAVIOR);
                        int wrapupsFamilyBehaviorValue =
                            (int)ElementInfoCS.GetParameterValue(family, BuiltInParameter.FAMILY_BEHAVIOR);

                        if (radiatorFamilyBehaviorValue != wrapupsFamilyBehaviorValue) {
                            radiator.Action = RadiatorAction.IncludeInPowerCalculation;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries the data for one window-related insertion: the element, family symbol, TC factor
        /// and recalculated power. It also holds the UniqueId of the change-type radiator already
        /// linked to this element, if there is one.
        /// </summary>
        public class InserRadiatorData {
            // Methods
            public InserRadiatorData() { }

            public InserRadiatorData(Element RelatedElement, Element FamilySymbol, double FactorTC, double RecalculatedPower, RadiatorParameters.FoundRadiatorsData addtitionalRadiators, bool roomWithWindows) {
                this.RoomWithWindows = roomWithWindows;
                this.RelatedElement = RelatedElement;
                this.FamilySymbol = FamilySymbol;
                this.FactorTC = FactorTC;
                this.RecalculatedPower = RecalculatedPower;

                if (addtitionalRadiators != null) {
                    var  ff = addtitionalRadiators.GetChangeTypeCalculation();
                    if(ff != null)
                    {
                        foreach (var f in ff)
                        {
                            // Matches the element's UniqueId against each change-type radiator's
                            // window. With several matches the last one wins; with none,
                            // FoundRadiatorUid stays null.
                            if(this.RelatedElement.UniqueId == f.WindowsUid)
                            {
                                this.FoundRadiatorUid = f.RadiatorUid;
                            }
                        }
                    }
                }
            }

            // Properties
            public Element RelatedElement;
            public Element FamilySymbol;
            public double FactorTC;
            public double RecalculatedPower;
            public string FoundRadiatorUid;
            public bool RoomWithWindows;
            public bool JustPower;
        }
        /// <summary>
        /// WidthFactor is not set by the constructor and starts at 0.
        /// </summary>
        private class WidthDtata {
            public int Index;
            public double Width;
            public double WidthFactor;

            internal WidthDtata(int index, double width) {
                this.Index = index;
                this.Width = width;
            }
        }
        /// <summary>
        /// Result record for one radiator: its Action and, once a window is linked, the window,
        /// radiator and optional link instance UniqueIds. WindowsUid stays null until a window is
        /// linked, which SetAction checks to detect success.
        /// </summary>
        public class FoundRadiator {
            // Methods
            public FoundRadiator(ElementInfoCS Radiator) {
                this.Radiator = Radiator;
            }

            // Properties
            public ElementInfoCS Radiator;
            public RadiatorAction Action;
            public string WindowsUid;
            public string LinkedInstanceUID;
            public string RadiatorUid;
            public bool JustPower;
        }

        /// <summary>
        /// Pairs a window UniqueId with the UniqueId of the link instance that contains it.
        /// </summary>
        public class InsertedRadiatorData {
            public string WindowUID;
            public string LinkedInstanceUID;
        }
    }
}
