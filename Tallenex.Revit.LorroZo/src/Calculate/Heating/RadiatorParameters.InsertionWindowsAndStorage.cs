/*
 * Rewrites radiator family instances room by room and records which window each inserted radiator
 * belongs to. UpdateRadiators2 picks the rooms, either as given or derived from placed
 * window-center equipment. For each room it reads the power parameter name and width settings from
 * the InsertedRadiatorDataPersistence2 store into shared instance fields, then collects that
 * room's window-center instances. GetData4Update turns these into update records, and
 * UpdateRadiators swaps family types and, through UpdateRHeatingParameters, writes flow and
 * pressure-drop values. Static helpers map between windows and their window-center subcomponents,
 * and the remaining methods store or read the radiator-to-window link as XML in an
 * extensible-storage entity whose schema is cached in _schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ElementA = Autodesk.Revit.DB.Element;
using FilteredElementCollector = Autodesk.Revit.DB.FilteredElementCollector;
using BuiltInCategory = Autodesk.Revit.DB.BuiltInCategory;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;
using ElementType = Autodesk.Revit.DB.ElementType;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;
using XYZ = Autodesk.Revit.DB.XYZ;
using Level = Autodesk.Revit.DB.Level;
using Parameter = Autodesk.Revit.DB.Parameter;
using StorageType = Autodesk.Revit.DB.StorageType;
using DisplayUnitType = Autodesk.Revit.DB.DisplayUnitType;
using ElementId = Autodesk.Revit.DB.ElementId;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
	public partial class RadiatorParameters
	{

        /// <summary>
        /// Each room is processed inside its own try, so a failure in one room is logged and the
        /// loop moves on to the next. changedElements is passed by ref so that UpdateRadiators can
        /// create the set when the caller passes null.
        /// </summary>
        public void UpdateRadiators2(ref ElementSet changedElements,  List<ElementA> roomsElements, bool showProgress)
        {
            try
            {
                // The "as" cast yields null if the store is of another type; the call on irdp
                // below then throws and is logged by the outer handler.
                InsertedRadiatorDataPersistence2 irdp = InsertedRadiatorDataPersistenceData as InsertedRadiatorDataPersistence2;

                if (showProgress)
                {
                    Utilities.ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Gui.Forms.Progress.ProgressMargue();
                }

                irdp.CorrectRadiatorsPositions();
             
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(_document);

                List<FamilyInstance> additionalFamilyInstances0 = null;

                // Rooms are derived from every mechanical equipment instance named
                // WindowCenter_FamilyName, one entry per distinct room UniqueId, using the first
                // instance's spatial element. Example: three window centers, two in room "a" and
                // one in room "b", give roomUids {a, b} and two rooms. Instances outside any room
                // share a null uid and add one null entry, which fails in the per-room try and is
                // logged.
                if(roomsElements==null)
                {
                    roomsElements = new List<ElementA>();
                    filteredElementCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                    var data = filteredElementCollector.
                        Select(e => new { e, fi = e as FamilyInstance }).
                        Select(a => new { er = a, ec = new Common.ElementInfoCS(a.e, true) }).
                        Select(b => new { ee = b, spatialElement = Common.ElementInfoCS.GetSpatialElement(b.ec, false) }).
                        Select(c => new { e = c, name = c.ee.ec.Element.Name }).Where(f => f.name == WindowCenter_FamilyName).
                        Select(g => new { fi = g.e.ee.er.fi, se = g.e.spatialElement, uid = g.e.spatialElement != null ? g.e.spatialElement.UniqueId : null }).
                        ToList();

                    var roomUids = data.Select(a => a.uid).Distinct();

                    foreach (string nam in roomUids)
                    {
                        roomsElements.Add(data.Where(a => a.uid == nam).FirstOrDefault().se);
                    }
                }

                if(roomsElements!=null)
                {
                    foreach (ElementA roomElement in roomsElements)
                    {
                        try
                        {
                            additionalFamilyInstances0 = new List<FamilyInstance>();
                            Common.ElementInfoCS elementInfo = new Common.ElementInfoCS(roomElement, true);

                            SpatialElement spatialElement2 = Common.ElementInfoCS.GetSpatialElement(elementInfo, false);

                            string roomNumber = spatialElement2.Number;
                            double delta = 0;
                            double delta0 = 1;

                            // Returns the power parameter name for this room number and fills
                            // delta and delta0; an empty name skips the room entirely.
                            Power_ParameterName = irdp.GetPower_ParameterName(roomNumber, ref delta, ref delta0);


                            if (string.IsNullOrEmpty(Power_ParameterName))
                            {
                                continue;
                            }

                            bool updateHeatingParameters = true;

                            // A negative delta0 works as a flag: the width percent falls back to
                            // 0.75 with zero delta, and both GetData4Update flags become false.
                            // Otherwise delta0 itself is used, e.g. delta0 = 0.6 and delta = 0.1
                            // set the fields to 0.6 and 0.1.
                            if (delta0 < 0)
                            {
                                MinimalRadiatorWidthPercent = 0.75;
                                MinimalRadiatorWidthPercent_Delta = 0;
                                updateHeatingParameters = false;
                            }
                            else
                            {
                                MinimalRadiatorWidthPercent = delta0;
                                MinimalRadiatorWidthPercent_Delta = delta;
                            }

                            // A new collector is built per room so that the category filter is not
                            // stacked onto the one already used above.
                            filteredElementCollector = new FilteredElementCollector(_document);

                            filteredElementCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                            // Rooms are matched by Number rather than UniqueId, so window centers
                            // in any spatial element carrying the same number are included.
                            List<FamilyInstance> data = filteredElementCollector
                                .Select(e => new { e, elementInfo = new Common.ElementInfoCS(e, true) }).
                                Select(b => new { b, spatialElement = Common.ElementInfoCS.GetSpatialElement(b.elementInfo, false) }).
                                Select(c => new { c, name = c.b.elementInfo.Element.Name }).
                                Select(d => new { d, fi = d.c.b.e as FamilyInstance }).
                                Where(f => f.fi != null && f.d.name == WindowCenter_FamilyName && f.d.c.spatialElement != null && f.d.c.spatialElement.Number == roomNumber).
                                Select(f => f.fi).
                                ToList();

                            foreach (FamilyInstance familyInstance in data)
                            {
                                additionalFamilyInstances0.Add(familyInstance);
                            }

                            System.GC.Collect();
                            // The same flag is passed for both boolean arguments, so a negative
                            // delta0 turns both off together.
                            List<InserRadiatorData> data4Update = GetData4Update(additionalFamilyInstances0,updateHeatingParameters,updateHeatingParameters);

                            UpdateRadiators(data4Update, ref changedElements);

                            System.GC.Collect();
                        }
                        catch (Exception ex)
                        {
                            Utilities.DebugUtilities.WriteLine(" UpdateRadiators == 1 ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
            }
        }

        /// <summary>
        /// Updates the radiators.
        /// </summary>
        /// <param name="list">The list.</param>
        private void UpdateRadiators(List<InserRadiatorData> list, ref ElementSet changedElements)
        {
            // Creates the set when the caller passed null, so the inserts below always have a
            // target.
            if (changedElements == null)
            {
                changedElements = new ElementSet();
            }

            Gui.Forms.Progress.SetStatus(Mui.Localization.GetString("messgeUpdatingProject"));

            Gui.Forms.Progress.ProgressInit(list.Count);

            foreach (InserRadiatorData item in list)
            {
                try
                {
                    FamilyInstance tradiator = null;

                    // For rooms without windows, or when the related element is itself mechanical
                    // equipment, that element is the radiator to update. Its UniqueId overrides
                    // any FoundRadiatorUid already on the item.
                    if ((item.RoomWithWindows == false) || (item.RelatedElement != null && item.RelatedElement.Category != null && item.RelatedElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment))
                    {
                        item.FoundRadiatorUid = item.RelatedElement.UniqueId;
                    }

                    if (string.IsNullOrEmpty(item.FoundRadiatorUid) == false)
                    {
                        // If the uid no longer resolves to a FamilyInstance, tradiator stays null,
                        // no type change is made, and the regeneration still runs.
                        tradiator = Common.ElementInfoCS.GetElement(_document, item.FoundRadiatorUid) as FamilyInstance;

                        if (tradiator != null)
                        {
                            ElementA el1 = (ElementA)tradiator;
                            // Switches the instance to item.FamilySymbol; only instances changed
                            // here are added to changedElements.
                            Common.ElementInfoCS.ChangeTypeId(ref el1, item.FamilySymbol.Id);

                            changedElements.Insert(tradiator);
                        }


                        Utilities.Utilities.RegenerateDocument(_document);
                    }

                    {
                        try
                        {
                            // Items marked JustPower keep their parameters; the others get flow
                            // and pressure drops recalculated on tradiator.
                            if (item.JustPower == false)
                            {
                                UpdateRHeatingParameters(item, ref tradiator);
                            }

                            Utilities.Utilities.RegenerateDocument(_document);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" Update(List<RadiatorParameters.InserRadiatorData> list, ref ElementSet changedElements)  ", ex);
                }

                // Progress advances outside the try, so the bar reaches list.Count even when items
                // fail.
                Gui.Forms.Progress.ProgressNext();
            }

            Gui.Forms.Progress.ProgressMargue();
        }

		private void UpdateRHeatingParameters(InserRadiatorData item, ref FamilyInstance familyInstance)
		{
			try
			{
				// A calculator bound to this instance derives flow from item.RecalculatedPower,
				// and both pressure drops are then computed from that flow.
				RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);

				double flow = radiatorParameters.GetFlow(item.RecalculatedPower);
					
				// Each parameter is written in its own try, so a parameter missing on the family
				// does not stop the remaining writes.
				try
				{
					Common.ElementInfoCS.SetParameterValue(familyInstance,   FactorTC_ParameterName, item.FactorTC);
				}
				catch (Exception ex)
				{
				}

				try
				{
					Common.ElementInfoCS.SetParameterValue(familyInstance, Flow_ParameterName, flow);

					// The document is regenerated after the flow is written and before the
					// pressure drops are computed and written.
					Utilities.Utilities.RegenerateDocument(_document);
				}
				catch (Exception ex)
				{
				}

				try
				{
					double hRd = radiatorParameters.GetPressureDropR(flow);

					Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropR_ParameterName,   hRd);
				}
				catch (Exception ex)
				{
				}

				try
				{
					double hVd = radiatorParameters.GetPressureDropV(flow);

					Common.ElementInfoCS.SetParameterValue(familyInstance, PressureDropV_ParameterName, hVd);
				}
				catch (Exception ex)
				{
				}
				
			}
			catch (Exception ex)
			{
				Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		public void UpdateParameters()
		{
			FilteredElementCollector filteredElementCollector = new FilteredElementCollector(_document);

			filteredElementCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

			// The count is reset on every call and counts only the instances IsRadiator accepts;
			// elements that are not FamilyInstances reach IsRadiator as null.
			RadiatorsCount = 0;

			foreach (Element elementInline in filteredElementCollector)
			{
				if (IsRadiator(elementInline as FamilyInstance))
				{
					RadiatorsCount++;
					UpdateParameters(elementInline as FamilyInstance);
				}
			}
		}



		/// <summary>
		/// Adds every subcomponent named WindowCenter_FamilyName; the instance itself is added only
		/// when it has no such subcomponent. Example: a window with two center subcomponents adds
		/// two elements, while a window with none adds itself. familyInstance must not be null,
		/// because SubComponents is read first.
		/// </summary>
		public static void AddWindow(ref List<Element> relatedElements, FamilyInstance familyInstance)
		{
			if (familyInstance.SubComponents != null && familyInstance.SubComponents.Size > 0)
			{
				bool found = false;

				foreach (FamilyInstance fi in familyInstance.SubComponents)
				{
					if (fi.Name == RadiatorParameters.WindowCenter_FamilyName)
					{
						relatedElements.Add(fi);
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
        /// Adds to _windowsInRoom only when exactly one element results, which is the single center
        /// subcomponent or the element itself. Windows with two or more centers are left out.
        /// </summary>
        public static void AddWindow( ref List<Common.ElementInfoCS> _windowsInRoom, Element element)
        {
            List<Element> rel = new List<Element>();
            RadiatorParameters.AddWindow(ref rel, element as FamilyInstance);

            if (rel != null && rel.Count == 1)
            {
                _windowsInRoom.Add(new Common.ElementInfoCS(rel[0], true));
            }
        }

        /// <summary>
        /// Uses the same exactly-one rule as the list overload and returns null in every other
        /// case.
        /// </summary>
        public static Element GetWindow(Element element)
        {
            List<Element> rel = new List<Element>();
            RadiatorParameters.AddWindow(ref rel, element as FamilyInstance);

            if (rel != null && rel.Count == 1)
            {
                return rel[0];
            }

            return null;
        }

        /// <summary>
        /// Maps in the reverse direction: a window returns itself, a window-center instance whose
        /// super component is a window returns that window, and anything else returns null.
        /// </summary>
        public static Element GetWindowReal(Element element)
        {
            FamilyInstance windowFinInstance = element as FamilyInstance;
            if (windowFinInstance == null)
            {
                return null;
            }

            if (windowFinInstance.Category == null)
            {
                return null;
            }

            if (windowFinInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                return windowFinInstance;
            }
            else
                if (windowFinInstance.Name == RadiatorParameters.WindowCenter_FamilyName && windowFinInstance.SuperComponent != null &&
                            windowFinInstance.SuperComponent.Category != null && windowFinInstance.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                return windowFinInstance.SuperComponent;
            }

            return null;
        }

		public void _old_SerializeInsertedRadiatorData(Element relatedElement, List<Common.LinkedDocumentInformation> documentsInfo)
		{
			Schema schema = GetSchema(true);

			if (schema != null)
			{
				string uidLinkedInstance = null;
				// LinkedInstanceUID is filled only when the related element resolves to a linked
				// document with an instance; otherwise it stays null.
				Common.LinkedDocumentInformation lainstance1 = Common.DocumentManager.GetLinkedDocument(documentsInfo, relatedElement);


				if (lainstance1 != null && lainstance1.instance != null)
				{
					uidLinkedInstance = lainstance1.instance.UniqueId;
				}


				InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData
				{
					WindowUID = relatedElement.UniqueId,
					LinkedInstanceUID = uidLinkedInstance
				};

				Utilities.Serializer.SerializeXml(insertedRadiatorData);

				Common.DocumentManager.RegenerateDocument(_document); // regenerate
			}

		}


		/// <summary>
		/// Delegates to the persistence store, passing false for its third argument.
		/// </summary>
		public void AddInsertedRadiatorData(ElementA radiator, ElementA relatedElement, string ruleParametersSet_Serialized = null)
		{
			InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(radiator, relatedElement, false, ruleParametersSet_Serialized);
		}

		/// <summary>
		/// Stores the window's UniqueId, plus the link instance uid when the window comes from a
		/// linked document, as an XML string in the radiator's schema entity. Nothing is written
		/// when the schema cannot be obtained.
		/// </summary>
		public void SerializeInsertedRadiatorData(ElementA radiator, ElementA window, List<Common.LinkedDocumentInformation> documentsInfo)
		{

			Schema schema = GetSchema(true);

			if (schema != null)
			{
				string uidLinkedInstance = null;
				Common.LinkedDocumentInformation lainstance = Common.DocumentManager.GetLinkedDocument(documentsInfo, window);


				if (lainstance != null && lainstance.instance != null)
				{
					uidLinkedInstance = lainstance.instance.UniqueId;
				}


				InsertedRadiatorData insertedRadiatorData = new InsertedRadiatorData
				{
					WindowUID = window.UniqueId,
					LinkedInstanceUID = uidLinkedInstance
				};

				Entity entity = new Entity(schema);
				entity.Set<string>(InsertedRadiatorData1_FieldName, Utilities.Serializer.SerializeXml(insertedRadiatorData));
				// Revit keeps one entity per schema on an element, so this replaces any link
				// stored earlier on the radiator.
				radiator.SetEntity(entity);

				Common.DocumentManager.RegenerateDocument(_document);
			}

		}
		/// <summary>
		/// The schema is cached after the first successful lookup. With createIfNotExist false,
		/// only the cached value is returned, which is null before any creating call.
		/// </summary>
		public Schema GetSchema(bool createIfNotExist)
		{
			if (_schema != null)
			{
				return _schema;
			}

			if (createIfNotExist)
			{
				_schema = Common.MySchema.GetOrCreateSchema(InsertedRadiatorData1_SchemaName, new Guid(InsertedRadiatorData1_GUID), InsertedRadiatorData1_FieldName, InsertedRadiatorData1_Documentation);
			}

			return _schema;
		}

		/// <summary>
		/// Moves each additional radiator so that its location lp lands on its stored check point
		/// cp, by translating it by cp - lp. Example: cp (10, 5, 0) and lp (9.5, 5, 0) are 0.5
		/// apart, so the radiator moves by (0.5, 0, 0). Radiators without stored data (lp null) are
		/// not moved.
		/// </summary>
		private void CorrectRadiatorsPositions1(ref FoundRadiatorsData addtitionalRadiators, ref List<Common.ElementInfoCS> windowsInRoom, SpatialElement spatialElement)
		{
			bool corrected = false;
			foreach (FoundRadiator fr in addtitionalRadiators.Radiators)
			{
				XYZ cp = null;
				XYZ lp = null;

				GetInsertedRadiatorData(spatialElement, fr.Radiator.Element,   ref cp, ref lp);

				if (lp != null)
				{
					double distance = cp.DistanceTo(lp);
					// Offsets of 0.001 or less, in Revit internal length units (feet), count as
					// already aligned and are left alone.
					if (distance > 0.001)
					{
						XYZ directionToRadiator = cp - lp;

						Utilities.ElementTransformUtilities.MoveElement(fr.Radiator.Element,  directionToRadiator, true);
						corrected = true;
					}
				}
			}

			if (corrected)
			{
				// After any move, the window list and the radiator data are stale, so both are
				// rebuilt from the new coordinates and returned through the ref parameters.
				windowsInRoom = null; // reset due to changed coordinates
				addtitionalRadiators = GetAdditionalHeatingElements(spatialElement, ref windowsInRoom, true); // recalculate due to changed coordinates
			}
		}

		/// <summary>
		/// Convenience overload that discards the window and link instance outputs and returns only
		/// the two points.
		/// </summary>
		public void GetInsertedRadiatorData(SpatialElement spatialElement,ElementA radiator,ref XYZ checkPoint, ref XYZ lpRadiator)
		{
			FamilyInstance uidWindow = null;
			string uidLinkedInstance = null;
			GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref uidWindow, ref uidLinkedInstance);
		}

		/// <summary>
		/// Returns only the window output; checkPoint, lpRadiator and the link instance uid are
		/// discarded.
		/// </summary>
		public Autodesk.Revit.DB.FamilyInstance GetInsertedRadiatorDataWindow(SpatialElement spatialElement, ElementA radiator)
		{
			XYZ checkPoint=null;
			XYZ lpRadiator=null;
			Autodesk.Revit.DB.FamilyInstance uidWindow = null;
			string uidLinkedInstance=null;

			GetInsertedRadiatorData(spatialElement, radiator,  ref checkPoint,  ref lpRadiator,
			   ref uidWindow,  ref uidLinkedInstance);

			return uidWindow;
		}
	}
}
