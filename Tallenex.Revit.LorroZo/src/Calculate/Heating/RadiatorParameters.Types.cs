/*
 * Holds the nested types that pair each radiator with a nearby window and decide what to do with
 * the radiator. FoundRadiatorsData collects FoundRadiator entries through AddRadiator. For each
 * entry, SetAction first asks the inserted-radiator persistence for a stored window. Otherwise it
 * searches for windows in a region around the radiator, first in the radiator's own document and
 * then in each linked document in turn. A matched window marks the radiator ChangeType unless its
 * Size Lock parameter is set. Results are split by action with GetIncludeInPowerCalculation and
 * GetChangeTypeCalculation, and InserRadiatorData uses the ChangeType list to find the radiator
 * paired with its window.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Each group of name, field name, documentation and GUID strings describes one
        /// extensible-storage schema, so the four values of a group belong together.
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
        public static string Teta_it_ParameterName = "θit";
        public static string LayoutValue = "1";

        private static int iMechanicalEquipmentBuiltInCategory = (int)BuiltInCategory.OST_MechanicalEquipment;

        public enum RadiatorAction
        {
            /// <summary>
            /// Undefined is the value of a new FoundRadiator's Action until SetAction assigns one.
            /// </summary>
            Undefined = 0,
            ChangeType = 1,
            IncludeInPowerCalculation = 2
        }

        /// <summary>
        /// Carries one element with the type, factor and power to use for it; RelatedElement is
        /// compared with window ids, and JustPower is not set by either constructor.
        /// </summary>
        public class InserRadiatorData
        {
            public Element RelatedElement;
            public Element FamilySymbol;
            public double FactorTC;
            public double RecalculatedPower;
            public string FoundRadiatorUid;
            public bool RoomWithWindows;
            public bool JustPower;

            public InserRadiatorData()
            {
            }

            public InserRadiatorData(Element RelatedElement,
                                     Element FamilySymbol,
                                     double FactorTC, double RecalculatedPower,
                                     FoundRadiatorsData addtitionalRadiators, bool roomWithWindows)
            {
                RoomWithWindows = roomWithWindows;

                this.RelatedElement = RelatedElement;
                this.FamilySymbol = FamilySymbol;
                this.FactorTC = FactorTC;
                this.RecalculatedPower = RecalculatedPower;

                // FoundRadiatorUid stays null when no list is given or when
                // GetChangeTypeCalculation returns null because nothing is marked ChangeType.
                if (addtitionalRadiators != null )
                {
                    var items = addtitionalRadiators.GetChangeTypeCalculation();
                    if (items != null)
                    {
                        foreach (FoundRadiator item in items)
                        {
                            // Every matching entry overwrites FoundRadiatorUid, so when several
                            // radiators point to the same window, the last one in the list wins.
                            if (RelatedElement.UniqueId == item.WindowsUid)
                                FoundRadiatorUid = item.RadiatorUid;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// WidthFactor is not set by the constructor and stays 0 until assigned.
        /// </summary>
        private class WidthDtata
        {
            public int Index;
            public double Width;
            public double WidthFactor;

            internal WidthDtata(int index, double width)
            {
                Index = index;
                Width = width;
            }
        }

        public class FoundRadiator
        {
            public ElementInfoCS Radiator;
            public RadiatorAction Action;
            /// <summary>
            /// WindowsUid, RadiatorUid and LinkedInstanceUID are set only when a window match is
            /// made; LinkedInstanceUID stays null when the window lies in the radiator's own
            /// document and no stored link was found.
            /// </summary>
            public string WindowsUid;
            public string LinkedInstanceUID;
            public string RadiatorUid;
            public bool JustPower;

            public FoundRadiator(ElementInfoCS Radiator)
            {
                this.Radiator = Radiator;
            }
        }

        public class InsertedRadiatorData
        {
            public string WindowUID;
            public string LinkedInstanceUID;
        }

        public class FoundRadiatorsData
        {
            public List<FoundRadiator> Radiators;
            /// <summary>
            /// Windows already paired in this room; with initNew the list starts empty and grows
            /// with each match, otherwise it is the caller's list and is only read here.
            /// </summary>
            private List<ElementInfoCS> _windowsInRoom;
            private bool _initWindowsInRoom;
            private List<LinkedDocumentInformation> _linkedDocumentInformationData;
            private RadiatorParameters _radiatorParameters;

            public FoundRadiatorsData()
            {
                Radiators = new List<FoundRadiator>();
            }

            public FoundRadiatorsData(List<ElementInfoCS> windowsInRoom, List<LinkedDocumentInformation> _linkedDocumentInformationData,
                                      RadiatorParameters radiatorParameters, bool initNew = false)
                : this()
            {
                // With initNew true the passed windowsInRoom is ignored and a new list is used.
                _initWindowsInRoom = initNew;
                this._linkedDocumentInformationData = _linkedDocumentInformationData;
                _radiatorParameters = radiatorParameters;

                if (_initWindowsInRoom)
                {
                    _windowsInRoom = new List<ElementInfoCS>();
                }
                else
                {
                    _windowsInRoom = windowsInRoom;
                }
            }

            /// <summary>
            /// Each radiator is classified once, when it is added. With initNew, order matters: a
            /// window matched for one radiator joins _windowsInRoom, and a later radiator near it
            /// takes the already-processed path.
            /// </summary>
            public void AddRadiator(ElementInfoCS Radiator, SpatialElement spatialElement)
            {
                var foundRadiator = new FoundRadiator(Radiator);

                SetAction(ref foundRadiator, spatialElement);
                Radiators.Add(foundRadiator);
            }

            /// <summary>
            /// Определяем какое действие необходмо выполнить с радиатором.
            /// </summary>
            /// <param name="foundRadiator"></param>
            /// <param name="spatialElement"></param>
            private void SetAction(ref FoundRadiator foundRadiator, SpatialElement spatialElement)
            {
                try
                {
                    // This default stays in place when the element is not a FamilyInstance, when
                    // there is no window list, or when no window is found.
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;

                    ElementInfoCS floor = foundRadiator.Radiator;
                    // Search radius in Revit internal units (feet), 2.0 by default; a radiator
                    // hosted by a wall uses twice the wall thickness, so a 0.5 ft wall gives 1.0.
                    double wallWidth = 2.0;
                    var fi = floor.Element as FamilyInstance;
                    var fix = ElementInfoCS.GetParameterValueAsBooleanNotNullable(fi, SizeLock_ParameterName);

                    if ((fi == null) || (_windowsInRoom == null))
                        return;

                    #region Определяем радиус поиска окна рядом с кронштейном.

                    try
                    {
                        if (floor.HostElement != null)
                        {
                            Wall wall = floor.HostElement as Wall;
                            if (wall != null)
                                wallWidth = wall.Width * 2;
                        }
                    }
                    catch
                    {
                    }

                    #endregion Определяем радиус поиска окна рядом с кронштейном.

                    #region 2014.11.20.

                    string LinkedInstanceUID_ = null;
                    Instance linkedInstance = null;

                    Element window4Test = null;
                    // A pairing stored earlier takes priority: when persistence returns a window
                    // for this radiator, that window is used (and recorded when initNew is set)
                    // and no geometric search runs.
                    _radiatorParameters.InsertedRadiatorDataPersistenceData.GetData(fi, out linkedInstance, out window4Test);

                    if (linkedInstance != null)
                        LinkedInstanceUID_ = linkedInstance.UniqueId;

                    if (window4Test != null)
                    {
                        if (_initWindowsInRoom)
                            AddWindow(ref _windowsInRoom, window4Test);

                        SetAction(ref foundRadiator, fix, window4Test, fi, LinkedInstanceUID_);
                        return;
                    }

                    #endregion 2014.11.20.
                    XYZ curentPoint = MyGeometry.GetLocationPointPoint(fi);
                    XYZ facingOrientation = fi.FacingOrientation.Normalize();

                    // The points lie one radius in front of and behind the radiator along its
                    // facing direction; for example, at the origin facing +X with radius 1.0 they
                    // are (1,0,0) and (-1,0,0).
                    XYZ near = curentPoint + facingOrientation * wallWidth;
                    XYZ far = curentPoint + facingOrientation * wallWidth * -1;

                    Document doc = fi.Document;

                    // An index of -1 stands for the radiator's own document; each later pass moves
                    // to the next entry of the linked-document list.
                    bool finded = false;
                    int index = -1;
                    while (true)
                    {
                        #region Пространство документа, окружающего кронштейн.

                        FilteredElementCollector lfc = FilteredElementCollectorUtilities.GetFilteredElementCollectorByOutlinePoints(doc, near, far, wallWidth);

                        #endregion Пространство документа, окружающего кронштейн.

                        if (lfc != null)
                        {
                            lfc.OfCategory(BuiltInCategory.OST_Windows);

                            foreach (Element el in lfc)
                            {
                                #region Окно уже обработано.

                                bool containsElement = false;
                                // A window already in _windowsInRoom is matched at once, and
                                // scanning this collector stops.
                                foreach (ElementInfoCS windowInfo in _windowsInRoom)
                                {
                                    if (windowInfo.Element.UniqueId == el.UniqueId)
                                    {
                                        SetAction(ref foundRadiator, fix, el, fi, LinkedInstanceUID_);
                                        containsElement = true;
                                        finded = true;
                                        break;
                                    }
                                }

                                if (containsElement)
                                    break;

                                #endregion Окно уже обработано.

                                #region Это первое окно в списке...

                                // A new window is accepted by SetAction1 only under its
                                // conditions, but the radiator-window pairing is still passed to
                                // persistence whether or not SetAction1 matched.
                                Element firstWindow = GetWindow(el);

                                SetAction1(ref foundRadiator, fix, firstWindow, fi, LinkedInstanceUID_);

                                #region Сериализовать.

                                #region Создаем переменную для сериализации данных.

                                DataRow insertedRadiatorData = null;
                                var insertedRadiatorsList = new List<string>();
                                _radiatorParameters.InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(ref insertedRadiatorData, fi, firstWindow, true);

                                #region Корректируем кронштейны.

                                if (insertedRadiatorData != null)
                                    _radiatorParameters.InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions(insertedRadiatorData, ref insertedRadiatorsList);

                                // Scanning stops at the first window that produced a match;
                                // without a match WindowsUid stays null and the next window is
                                // tried.
                                if (foundRadiator.WindowsUid != null)
                                {
                                    finded = true;
                                    break;
                                }

                                #endregion Корректируем кронштейны.

                                #endregion

                                #endregion

                                #endregion

                            }
                        }

                        // The search ends after a match, or after the first document when no
                        // linked-document list was given.
                        if (finded || (_linkedDocumentInformationData == null)) // Ничего не нашли или уже нашли
                            break;

                        index++;
                        if (index >= _linkedDocumentInformationData.Count) // Закончились связи.
                            break;

                        var info = _linkedDocumentInformationData[index];

                        // A null entry or one without an instance ends the whole search instead of
                        // skipping to the next link.
                        if ((info == null) || (info.instance == null))
                            break;

                        LinkedInstanceUID_ = info.instance.UniqueId;

                        // The inverse of the link instance's transform maps the host-document
                        // points into the linked document's coordinates, so the same region is
                        // searched there.
                        Transform transform = info.instance.GetTransform().Inverse;
                        near = MyGeometry.GetPointTransformed(transform, curentPoint + facingOrientation * wallWidth);
                        far = MyGeometry.GetPointTransformed(transform, curentPoint + facingOrientation * wallWidth * -1);

                        doc = info.document;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends classification with whatever Action was already set, which
                    // is IncludeInPowerCalculation unless a match was recorded.
                    DebugUtilities.WriteLine(" Check4Windows(ref FoundRadiator radiator)  ", ex);
                }
            }

            /// <summary>
            /// Ствим флаг и создаем уникальную запись.
            /// </summary>
            private void SetAction1(ref FoundRadiator foundRadiator, bool fix, Element window, FamilyInstance radiator, string linkedInstanceUID = null)
            {
                #region Должно ли помещение с этим окном обрабатывается.

                // With initNew false nothing happens, so in that mode only windows already in
                // _windowsInRoom can be matched.
                if (_initWindowsInRoom)
                {
                    var newBasseElement = new ElementInfoCS(window, null, true, _linkedDocumentInformationData);
                    // Уникальный идентификатор помещения для окна кронштейна.
                    SpatialElement spaceFoWindow = ElementInfoCS.GetSpatialElement(newBasseElement, false);
                    // Уникальный идентификатор помещения для текущего кронштейна.
                    SpatialElement spaceFromRadiator = ElementInfoCS.GetSpatialElement(foundRadiator.Radiator, false);
                    // The window is accepted only when it resolves to the same spatial element as
                    // the radiator, compared by UniqueId.
                    if (spaceFoWindow.UniqueId == spaceFromRadiator.UniqueId)
                    {
                        AddWindow(ref _windowsInRoom, newBasseElement.Element);
                        SetAction(ref foundRadiator, fix, window, radiator, linkedInstanceUID);
                    }
                }

                #endregion Должно ли помещение с этим окном обрабатывается.
            }

            /// <summary>
            /// Ствим флаг и создаем уникальную запись.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, bool fix, Element el, FamilyInstance radiator, string linkedInstanceUID = null)
            {
                // With Size Lock set, the radiator keeps its type and is only counted in the power
                // calculation; otherwise its type may be changed.
                if (fix)
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
                else
                    foundRadiator.Action = RadiatorAction.ChangeType;

                foundRadiator.WindowsUid = el.UniqueId;
                foundRadiator.RadiatorUid = radiator.UniqueId;
                foundRadiator.LinkedInstanceUID = linkedInstanceUID;
            }

            /// <summary>
            /// Both getters return null rather than an empty list when nothing matches, so callers
            /// must test for null, as the InserRadiatorData constructor does.
            /// </summary>
            public List<FoundRadiator> GetIncludeInPowerCalculation()
            {
                try
                {
                    var items = Radiators.Where(item => ((item.Action == RadiatorAction.IncludeInPowerCalculation))).ToList();
                    if (items.Count <= 0)
                        return null;
                    else
                        return items;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("   GetIncludeInPowerCalculation()  ", ex);
                }
                return null;
            }

            public List<FoundRadiator> GetChangeTypeCalculation()
            {
                try
                {
                    var items = Radiators.Where(item => (item.Action == RadiatorAction.ChangeType)).ToList();
                    if (items.Count <= 0)
                        return null;
                    else
                        return items;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("   GetChangeTypeCalculation()  ", ex);
                }
                return null;
            }

            /// <summary>
            /// Волучаем список окон, которые были обработаны. Эти данные получаем, если было общее дргла с окончательным подбором радиаторов.
            /// </summary>
            /// <param name="windowsInRoom"></param>
            public void SetWindowsInRoom(ref List<ElementInfoCS> windowsInRoom)
            {
                // Hands back the internal list by reference, not a copy, and only in initNew mode;
                // otherwise the caller's variable is left unchanged.
                if (_initWindowsInRoom)
                {
                    windowsInRoom = _windowsInRoom;
                }
            }

            /// <summary>
            /// Compares the FAMILY_CONTENT_PART_TYPE value of each radiator's family with that of
            /// the given family.
            /// </summary>
            public void CheckBehavior(Family family)
            {
                foreach (var item in Radiators)
                {
                    var fi = item.Radiator.Element as FamilyInstance;
                    if (fi != null)
                    {
                        var ginte1 = (int)ElementInfoCS.GetParameterValue(fi.Symbol.Family,
                                                                          BuiltInParameter.
                                                                       FAMILY_CONTENT_PART_TYPE);
                        var ginte2 = ((int)ElementInfoCS.GetParameterValue(family,
                                                                           BuiltInParameter.
                                                                               FAMILY_CONTENT_PART_TYPE));
                        // Radiators whose part type differs from the given family's are moved back
                        // to IncludeInPowerCalculation, so ChangeType remains only where the part
                        // types agree.
                        if (ginte1 != ginte2)
                            item.Action = RadiatorAction.IncludeInPowerCalculation;
                    }
                }
            }
        }
    }
}
