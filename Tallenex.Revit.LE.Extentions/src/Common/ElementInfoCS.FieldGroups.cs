/*
 * Fills an ElementInfoCS's field groups from its element and collects the inserts of a host
 * element. InitalizeFieldsByGroups stores the element and its id, then runs one initializer for
 * each flag set in the group mask, in a fixed order: common, mechanical, architectural, cost,
 * host, assembly. Later steps can therefore overwrite room, space and level data that earlier
 * steps left. InitializeGroups repeats that sequence, minus the assembly step, for an element
 * already stored. The architectural step shares _room and _space with the mechanical step and with
 * SetSpaceByRoom. A host object's inserts are found with FindInserts and returned as elements, as
 * full ElementInfoCS objects, or as child records in the childs list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.Common
{
    // The members only 021's copy of ElementInfoCS has (its ElementInfoCS.cs and ElementInfoCS.HelpersAndFieldInitialization.cs).
    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        #region Element properties.
        /// <summary>
        /// Provides level object for a hosted element from common Revit host properties.
        /// </summary>
        public Autodesk.Revit.DB.Level LevelObject { get { return _levelObject; } }

        /// <summary>
        /// Can be set from outside, unlike Element, which only InitalizeFieldsByGroups sets.
        /// </summary>
        public Autodesk.Revit.DB.Element HostElement
        {
            get { return _HostElement; }
            set { _HostElement = value; }
        }
        /// <summary>
        /// Null for an instance made with the protected constructor, or from a null element, until
        /// InitalizeFieldsByGroups runs with an element.
        /// </summary>
        public Autodesk.Revit.DB.Element Element
        {
            get { return _Element; }
        }
        /// <summary>
        /// A flag kept for callers; none of the field initializers here read or change it.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
        /// <summary>
        /// Set by the public constructor only; Equals compares it together with Id.
        /// </summary>
        public Autodesk.Revit.DB.Document ElementDocument
        {
            get { return elementDocument; }
        }
        #endregion // Element properties.

        /// <summary>
        /// Each flag is tested on its own, so a mask of Common | Host runs only the common step and
        /// then the host step. The public constructor passes null linkedDocuments, so its room
        /// search stays in the element's own document. GetCategoryPartialElementInfoCS passes every
        /// document it reads.
        /// </summary>
        public void InitalizeFieldsByGroups(Element element, List<Document> linkedDocuments, bool initFull, ElementFieldGroups agregatedFieldGroup)
        {


            // A null element leaves every field as it was.
            if (element != null)
            {
                // Stored first because each initializer below reads _Element.
                _Element = element;
                Id = element.Id.IntegerValue;
                if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common)
                {
                    InitalizeCommonFields();
                }

                if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical)
                {
                    InitializeMechanicalFields();
                }

                if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural)
                {
                    InitializeArchitecturalFields(linkedDocuments);
                }



                // Cost comes before host and assembly here, so steps that follow may read the BID
                // fields but not the other way round.
                if ((agregatedFieldGroup & ElementFieldGroups.Cost) == ElementFieldGroups.Cost)
                {
                    InitializeBIDFields();
                }
                if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host)
                {
                    InitializeHostFields();
                }

                if ((agregatedFieldGroup & ElementFieldGroups.Assembly) == ElementFieldGroups.Assembly)
                {
                    InitializeAssemblyFields();
                }

                // For an assembly, the common step's Level is replaced by the level of its members
                // whose category is the assembly's naming category.
                if (element is AssemblyInstance)
                {
                    AssemblyInstance ai = element as AssemblyInstance;
                    ICollection<ElementId> ids = new List<ElementId>();
                    ids=ai.GetMemberIds();

                    ElementId catId = ai.NamingCategoryId;
                    // The naming category id is cast to a built-in category to look the category
                    // up in the document's settings.
                    Category cat = element.Document.Settings.Categories.get_Item((BuiltInCategory)catId.IntegerValue);
                    foreach (ElementId id in ids)
                    {
                        Element e = GetElement(element.Document, id);
                        // Only members of the naming category count; when several match, the last
                        // one in the member id list sets Level.
                        if (e != null && e.Category != null && e.Category.Id.IntegerValue==cat.Id.IntegerValue)
                        {
                            // Builds the member's common fields, but only its level name is used.
                            ElementInfoCS cs = new ElementInfoCS(e,false);
                            Level = cs.GetLevelName(e);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Finds the assembly instance whose name equals the element's ASSEMBLY_NAME value and
        /// copies its category, id, type name and mark. It also copies the column family of the
        /// element that the assembly's HOST_ID_PARAM points to. Every assembly with that name
        /// overwrites the fields in turn, and any exception ends the search with the fields already
        /// set kept.
        /// </summary>
        private void InitializeAssemblyFields()
        {
            Parameter p = _Element.get_Parameter(BuiltInParameter.ASSEMBLY_NAME);
            if (p != null)
                try {
                    string assemblyName = p.AsString();
                    FilteredElementCollector fc = new FilteredElementCollector(_Element.Document);
                    // Collects the assemblies category without type elements; the loop below then
                    // keeps only AssemblyInstance objects whose Name matches.
                    IList<Element> assemblies = fc.OfCategory(BuiltInCategory.OST_Assemblies).WhereElementIsNotElementType().ToElements();
                      
                      
                    fc = new FilteredElementCollector(_Element.Document);
                    IList<Element>  assemblyInstances = fc.OfClass(typeof(AssemblyInstance)).ToElements();


                    foreach (Element e in assemblies)
                    {
                        if (e.Name == assemblyName && e is AssemblyInstance)
                        {
                            AssemblyInstance ai = e as AssemblyInstance;
                            ElementId aiCategoryId = ai.NamingCategoryId;
                            if (aiCategoryId != null)
                            {
                                 Category cat = _Element.Document.Settings.Categories.get_Item((BuiltInCategory)aiCategoryId.IntegerValue);
                                 AssemblyCategory = cat.Name;
                                 AssemblyID = ai.Id.ToString();
                                 AssemblyType = ai.AssemblyTypeName;
                                // The mark is copied only when the parameter has a value, so a
                                // missing mark leaves AssemblyMark null.
                                object oTempValue= GetParameterValue(ai, BuiltInParameter.ALL_MODEL_MARK);
                                if (oTempValue != null)
                                {
                                    AssemblyMark = Convert.ToString(oTempValue);
                                }

                                Parameter aiParam = ai.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                                if (aiParam != null)
                                {
                                    Parameter fParam = null;
                                    ElementId fColId = aiParam.AsElementId();
                                    Element col = ai.Document.GetElement(fColId);
                                    if (col != null)
                                    {
                                        // AssemblyFamily is read from the column family parameter
                                        // of that host element, and stays null for a host without
                                        // it.
                                        fParam = col.get_Parameter(BuiltInParameter.COLUMN_FAMILY_PARAM);
                                        if (fParam != null)
                                        {
                                            AssemblyFamily = fParam.AsString();
                                        }
                                        
                                    }
                                }
                            }
                        }
                    }
                    
                }
                catch 
                {
                }
        }

        /// <summary>
        /// Replaces childs with one record per insert of a host object; for any other element the
        /// list is left as it was.
        /// </summary>
        private void InitializeHostChild()
        {
            if (_Element is HostObject)
            {
                childs = new List<ElementInfo.Child>();
                HostObject oHostObject = _Element as HostObject;
                IList<ElementId> oInsertIds = new List<ElementId>();
                // All four FindInserts flags are true, so rectangular openings, shadows, embedded
                // walls and shared embedded inserts are all returned.
                oInsertIds = oHostObject.FindInserts(true, true, true, true);
                foreach (ElementId oId in oInsertIds)
                {
                    Element oInsertElement = GetElement(oHostObject.Document, oId);
                    if (oInsertElement != null)
                    {
                        SetChildData(oInsertElement);
                    }
                }
            }
        }

        /// <summary>
        /// The local list is new on each call, and the instance's childs field is not touched.
        /// </summary>
        public List<ElementInfoCS> GetInsertsAsElementInfo()
        {
            List<ElementInfoCS> childs = new List<ElementInfoCS>();
            if (_Element is HostObject)
            {
                
                HostObject oHostObject = _Element as HostObject;
                IList<ElementId> oInsertIds = new List<ElementId>();
                oInsertIds = oHostObject.FindInserts(true, true, true, true);
                foreach (ElementId oId in oInsertIds)
                {
                    Element oInsertElement = GetElement(oHostObject.Document, oId);
                    if (oInsertElement != null)
                    {
                        // Each insert is read with every field group, so every insert costs a full
                        // set of lookups.
                        ElementInfoCS e = new ElementInfoCS(oInsertElement, true);
                        childs.Add(e);
                    }
                }
            }
            return childs;
        }


        public List<Element> GetInserts()
        {
            List<Element> childs = new List<Element>();
            if (_Element is HostObject)
            {
                
                HostObject oHostObject = _Element as HostObject;
                IList<ElementId> oInsertIds = new List<ElementId>();
                oInsertIds = oHostObject.FindInserts(true, true, true, true);
                foreach (ElementId oId in oInsertIds)
                {
                    Element oInsertElement = GetElement(oHostObject.Document, oId);
                    if (oInsertElement != null)
                    {
                        childs.Add(oInsertElement);
                    }
                }
            }
            return childs;
        }
        
        /// <summary>
        /// Works like the instance GetInserts, for any element passed in; a non-host element gives
        /// an empty list.
        /// </summary>
        public static List<Element> GetInserts(Element hostElement)
        {

            List<Element> childs = new List<Element>();
            if (hostElement is HostObject)
            {

                HostObject oHostObject =hostElement as HostObject;
                IList<ElementId> oInsertIds = new List<ElementId>();
                oInsertIds = oHostObject.FindInserts(true, true, true, true);
                foreach (ElementId oId in oInsertIds)
                {
                    Element oInsertElement = GetElement(oHostObject.Document, oId);
                    if (oInsertElement != null)
                    {
                        childs.Add(oInsertElement);
                    }
                }
            }
            return childs;
        }




        /// <summary>
        /// Appends one record to childs, so InitializeHostChild must clear the list first to avoid
        /// duplicate children.
        /// </summary>
        private void SetChildData(Element child)
        {
            
            ElementInfo.Child oInsertorBaseData = new ElementInfo.Child();
            

            if (child.Category != null)
            {
                oInsertorBaseData.ChildCategory = child.Category.Name;
            }
            oInsertorBaseData.ChildID = child.Id.IntegerValue;

            string status = string.Empty;
            Space space = null;


            // status and space are ref values required by the call, and they are discarded here.
            GetFamilyAndTypeInfo(child, ref oInsertorBaseData.ChildFamily, ref oInsertorBaseData.ChildType, ref status, ref space);

            // The mark is converted to text only when the parameter exists and has a value;
            // otherwise ChildMark keeps its default.
            object oTempParameterValue = GetParameterValue(child, BuiltInParameter.ALL_MODEL_MARK);
            if (oTempParameterValue != null)
            {
                oInsertorBaseData.ChildMark = Convert.ToString(oTempParameterValue);
            }


            
            childs.Add(oInsertorBaseData);
        }

        /// <summary>
        /// Same order as InitalizeFieldsByGroups, minus the assembly step and the assembly level
        /// override. It needs _Element already stored, because the common step reads it without a
        /// null check.
        /// </summary>
        public void InitializeGroups(List<Document> linkedDocuments, ElementFieldGroups agregatedFieldGroup)
        {
            if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common)
            {
                InitalizeCommonFields();
            }

            if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical)
            {
                InitializeMechanicalFields();
            }

            if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural)
            {
                InitializeArchitecturalFields(linkedDocuments);
            }



            if ((agregatedFieldGroup & ElementFieldGroups.Cost) == ElementFieldGroups.Cost)
            {
                InitializeBIDFields();
            }
            if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host)
            {
                InitializeHostFields();
            }
        }

        /// <summary>
        /// Looks the two parameters up by name on the element only, not on its type. A missing
        /// parameter, or one without a value, leaves the field unchanged.
        /// </summary>
        public void InitializeBIDFields()
        {

            object oParameterValue = ElementInfoCS.GetParameterValue(_Element, BID_Phase_ParameterName);
            if (oParameterValue != null) this.BID_Phase = Convert.ToString(oParameterValue);

            oParameterValue = ElementInfoCS.GetParameterValue(_Element, BID_Keynote_ParameterName);
            if (oParameterValue != null) this.BID_Keynote = Convert.ToString(oParameterValue);

        }

        /// <summary>
        /// Falls back to the type's function value when the element has none, through
        /// GetExternalValue.
        /// </summary>
        public void InitializeEnergyFields()
        {
            Element oElement = _Element;
            Functionality = GetExternalValue(oElement);
        }




        /// <summary>
        /// The room comes from the element, or from the first linked document that has a room at
        /// the element's location point. A space candidate comes from the element itself if it is a
        /// space, from a family instance's Space, or from the space at an area's point. Room data
        /// is then read from the room, or from that space when no room was found.
        /// </summary>
        public void InitializeArchitecturalFields(List<Document> linkedDocuments)
        {
            Element oElement = _Element;
            Parameter oParameter = null;

            _room = ElementInfoCS.GetRoom(oElement, linkedDocuments);

            Space oSpace = null;


            if (oElement is Space)
            {
                oSpace = oElement as Space;
            }


            if (oElement is FamilyInstance)
            {
                FamilyInstance oFamilyInstance = (FamilyInstance)oElement;

                // An exception while reading the instance's space is ignored, and the candidate
                // stays as it was.
                try
                {
                    if (oFamilyInstance.Space != null)
                    {
                        oSpace = oFamilyInstance.Space;
                    }
                }
                catch (Exception e) { }

            }


            if (oElement is Area && oElement.Location is LocationPoint)
            {
                // For an area, the space is looked up in the phase the area was created in, when
                // it has one.
                if (oElement.PhaseCreated != null)
                    oSpace = oElement.Document.GetSpaceAtPoint(((LocationPoint)oElement.Location).Point, oElement.PhaseCreated);
                else
                    oSpace = oElement.Document.GetSpaceAtPoint(((LocationPoint)oElement.Location).Point);
            }

            // Without a room, the space's own room is taken; a space without a room gives its own
            // number and name as RoomNumber and RoomName.
            if (Room == null && oSpace != null)
            {
                if (oSpace.Room != null)
                {
                    _room = oSpace.Room;
                }
                else
                {
                    oParameter = oSpace.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                    if (oParameter != null)
                    {
                        RoomNumber = oParameter.AsString();

                    }
                    oParameter = oSpace.get_Parameter(BuiltInParameter.ROOM_NAME);
                    if (oParameter != null)
                    {
                        this.RoomName = oParameter.AsString();
                    }
                }
            }

            // The room's values are written even when they are null, overwriting what the space
            // step set.
            if (Room != null)
            {
                oParameter = Room.get_Parameter(BuiltInParameter.ROOM_DEPARTMENT);
                if (oParameter != null) this.Department = oParameter.AsString();
                oParameter = Room.get_Parameter(BuiltInParameter.ROOM_NAME);
                if (oParameter != null) this.RoomName = oParameter.AsString();
                oParameter = Room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                if (oParameter != null) this.RoomNumber = oParameter.AsString();

            }

            try
            {
                // GetSpace falls back to the space at the element's location point; errors here
                // leave the candidate null.
                if (oSpace == null)
                {
                    oSpace = ElementInfoCS.GetSpace(oElement, null);
                }
            }
            catch { }


            // A found space replaces the one the mechanical step stored; when none is found, that
            // space is kept.
            if (oSpace != null)
            {
                _space = oSpace;
            }






            // For a room element, and when no space was found for a roomed element, the space is
            // taken at the room's location point. A room lying in a space can therefore run
            // SetSpaceByRoom twice, and the second call gives the same result.
            if (Room != null && oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
            {
                SetSpaceByRoom();
            }
            if (oSpace == null && Room != null)
            {
                SetSpaceByRoom();
            }
        }
    }
}
