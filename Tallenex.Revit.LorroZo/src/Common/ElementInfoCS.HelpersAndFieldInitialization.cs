/*
 * Static helpers read beam section sizes, part types, categories, unique ids and inserts from
 * Revit elements, and most of them swallow exceptions and return a fallback such as 0.0, -1, an
 * empty string, false or null. The instance methods fill an ElementInfoCS from a wrapped element.
 * InitalizeFieldsByGroups stores the element and its integer id, then runs one initializer for
 * each flag set in the ElementFieldGroups mask, in the order Common, Mechanical, Architectural,
 * Cost, Host, Assembly. InitializeGroups repeats that selection, minus Assembly, on the element
 * already stored. Host code walks the inserts from FindInserts, turning them into Child records,
 * new ElementInfoCS objects or plain elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LorroZo.Utilities;
using Form = Autodesk.Revit.DB.Form;
using View = Autodesk.Revit.DB.View;

namespace Tallenex.Revit.LorroZo.Common
{
    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        /// <summary>
        /// Looks for a beam depth in the parameters "h", "d", "H" and "D" on the instance, then in
        /// the same four on its type from ElementUtil.GetObjectType, and returns the first one
        /// found as AsDouble. For example, an instance without these parameters whose type has "d"
        /// and "H" returns the type's "d". A null beam, no match or any exception gives 0.0, so a
        /// result of 0.0 cannot be told apart from a real zero depth.
        /// </summary>
        public static double GetBeamH(Element oBeam)
        {
            Parameter p = null;
            try
            {
                if (oBeam != null)
                {

                    // Instance parameters are checked first, so an instance value wins over a type
                    // value of the same name.
                    p = oBeam.get_Parameter("h");
                    if (p != null) return p.AsDouble();

                    p = oBeam.get_Parameter("d");
                    if (p != null) return p.AsDouble();

                    p = oBeam.get_Parameter("H");
                    if (p != null) return p.AsDouble();

                    p = oBeam.get_Parameter("D");
                    if (p != null) return p.AsDouble();

                    ElementType fSymbol = ElementUtil.GetObjectType(oBeam);
                    if (fSymbol != null)
                    {
                        p = fSymbol.get_Parameter("h");
                        if (p != null) return p.AsDouble();

                        p = fSymbol.get_Parameter("d");
                        if (p != null) return p.AsDouble();

                        p = fSymbol.get_Parameter("H");
                        if (p != null) return p.AsDouble();

                        p = fSymbol.get_Parameter("D");
                        if (p != null) return p.AsDouble();
                    }
                }

            }
            catch (Exception)
            {

            }
            return 0.0;
        }

        /// <summary>
        /// Uses the same lookup as GetBeamH to find a width, trying only "b" and then "bf", first
        /// on the instance and then on its type. A null beam, no match or an exception gives 0.0.
        /// </summary>
        public static double GetBeamB(Element oBeam)
        {
            Parameter p = null;
            try
            {
                if (oBeam != null)
                {

                    p = oBeam.get_Parameter("b");
                    if (p != null) return p.AsDouble();
                    p = oBeam.get_Parameter("bf");
                    if (p != null) return p.AsDouble();

                    ElementType fSymbol = ElementUtil.GetObjectType(oBeam);

                    if (fSymbol != null)
                    {
                        p = fSymbol.get_Parameter("b");
                        if (p != null) return p.AsDouble();
                        p = fSymbol.get_Parameter("bf");
                        if (p != null) return p.AsDouble();
                    }
                }

            }
            catch (Exception)
            {

            }
            return 0.0;
        }

        /// <summary>
        /// Matches by UniqueId string rather than by reference, so two Element objects fetched
        /// separately for the same model element count as a match. A null element or list throws
        /// inside the try, is logged through DebugUtilities and yields false.
        /// </summary>
        public static bool ContainsElementByUniqueId(List<Element> elements, Element element)
        {
            try
            {
                var elementId = element.UniqueId;
                foreach(var e in elements)
                {
                    if (e.UniqueId == elementId)
                        return true;
                    
                }
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" ContainsElementByUniqueId(List<Element> elements, Element element)  ", e); }
            return false;

        }

        /// <summary>
        /// Collects each distinct category in selection order, comparing integer category ids so
        /// that each category appears once. For elements in Walls, Doors and Walls the result is
        /// [Walls, Doors]. The inner loop only sets the flag and keeps scanning after a match.
        /// </summary>
        public static List<Category> GetSelectedCategories(SelElementSet selElementSet)
        {
            List<Category> list = new List<Category>();


            foreach (Autodesk.Revit.DB.Element element in selElementSet)
            {
                bool flag = false;
                foreach (Category category in list)
                {
                    if (category.Id.IntegerValue == element.Category.Id.IntegerValue)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    string Name = element.Category.Name;
                    list.Add(element.Category);
                }
            }
            return list;
        }

        /// <summary>
        /// Takes a semicolon-separated list of alternative parameter names, trims each one, and
        /// returns the first parameter the element has. With "Width; Breite" it tries "Width" and
        /// then "Breite". If no name matches, the loop ends with null. A null element or null list
        /// throws, is caught and also gives null.
        /// </summary>
        public static Parameter GetMultiLanguageParameter(Element element, string parameterTranslations)
        {
            try
            {
                string[] translations = parameterTranslations.Split(';');
                Parameter parameter = null;
                foreach (var parameterName in translations)
                {
                    parameter = element.get_Parameter(parameterName.Trim());
                    if (parameter != null) return parameter;
                }
                return parameter;
            }
            catch
            {
                return null;
            }

        }

        
        /// <summary>
        /// Returns true only for a FamilyInstance whose family's FAMILY_CONTENT_PART_TYPE integer
        /// equals PartType.Cap. A missing value falls back to -1. Non-instances return false
        /// without entering the try, and exceptions are logged and give false.
        /// </summary>
        public static bool IsCap(Autodesk.Revit.DB.Element element)
        {
            FamilyInstance Instance = element as FamilyInstance;
            if (Instance == null) return false;
            try
            {
                int partType = ElementInfoCS.GetParameterValueAsInteger(Instance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                if (partType == (int)PartType.Cap) return true;
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" IsCap(Element element)  ", e); }
            return false;

        }

        /// <summary>
        /// Unlike IsCap, reads the part type from the instance's MEPModel. It counts only when that
        /// model is a MechanicalFitting whose PartType is Elbow. A null instance or any other MEP
        /// model gives false.
        /// </summary>
        public static bool IsElbow(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    if ((fi.MEPModel is MechanicalFitting && ((MechanicalFitting)fi.MEPModel).PartType == PartType.Elbow))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" aaaa  ", e); }
            return false;
        }

        /// <summary>
        /// Returns (PartType)(-1) as a sentinel for null input, for elements that are not a
        /// FamilyInstance, and on exceptions. Otherwise it hands off to the GetPartType overload
        /// that takes the instance's family.
        /// </summary>
        public static PartType GetPartType(Element element)
        {
            try
            { 
                if (element == null) return (PartType)(-1);
                FamilyInstance oFamilyInstance = element as FamilyInstance;
                if (oFamilyInstance == null) return (PartType)(-1);
                return GetPartType(oFamilyInstance.Symbol.Family);
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" GetPartType(Autodesk.Revit.DB.Element element)  ", e); }
            return (PartType)(-1);

        }

        /// <summary>
        /// Searches family.Symbols in order for an exact, case-sensitive name match and returns the
        /// first match or null. There is no try block, so a null family throws to the caller.
        /// </summary>
        public static Autodesk.Revit.DB.FamilySymbol GetSymbol(Autodesk.Revit.DB.Family family, string symbolName)
        {
            foreach (Autodesk.Revit.DB.FamilySymbol symbol in family.Symbols)
            {
                if (symbol.Name == symbolName) return symbol;
            }
            return null;
        }

        /// <summary>
        /// Accepts only instances with a curve location in the Structural Framing category whose
        /// StructuralType is Beam, Brace or Column. Point-based instances and other categories
        /// return false. The checks run in order, so Category is tested for null before its Id is
        /// read.
        /// </summary>
        public static bool isBeam(Autodesk.Revit.DB.FamilyInstance beam)
        {
            if (beam.Location == null) return false;
            if (!(beam.Location is LocationCurve)) return false;
            if (beam.Category == null) return false;
            if (beam.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming) return false;
            if (beam.StructuralType != StructuralType.Beam && beam.StructuralType != StructuralType.Brace && beam.StructuralType != StructuralType.Column) return false;
            return true;
        }

        /// <summary>
        /// A null element or a missing category throws inside the try; the error is logged and -1
        /// is returned.
        /// </summary>
        public static int GetCategoryId(Element element)
        {
            try
            {
                return element.Category.Id.IntegerValue;
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" GetCategoryId(Element element)  ", e); }
            return -1;

        }

        /// <summary>
        /// Returns the empty string when UniqueId cannot be read, for example for a null element.
        /// </summary>
        public static string GetUniqueId(Element element)
        {
            try
            {
                return element.UniqueId;
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(@" GetUniqueId(Element element)  ", e); }
            return "";

        }

        /// <summary>
        /// Filters element.Parameters by Definition.ParameterType. It returns an empty list when
        /// nothing matches but null when an exception occurs, so callers have to handle both
        /// results.
        /// </summary>
        public static List<Parameter> GetElementParameters(Element element, ParameterType parameterType)
        {
            try
            {
                List<Parameter> lparameters = new List<Parameter>();
                foreach (Parameter param in element.Parameters)
                {
                    if (param.Definition.ParameterType == parameterType) lparameters.Add(param);
                }
                return lparameters;
            }
            catch (Exception e)
            { DebugUtilities.WriteLine("  GetElementParameters(Element element, ParameterType parameterType)  ", e); }
            return null;
        }

        /// <summary>
        /// Probes the element by reading UniqueId. If that read throws, the error is logged and
        /// null comes back; otherwise the same element is returned unchanged.
        /// </summary>
        public static Element CheckElementDestruction(Element element)
        {
            try
            {
                // The value is discarded; only a possible exception from reading it matters.
                var pId = element.UniqueId;
                return element;
            }
            catch(Exception ecxption)
            {
                DebugUtilities.WriteLine(" CheckElementDestruction(Element element)  ", ecxption);
            }
            return null;
        }

        /// <summary>
        /// Compares by UniqueId with null handling: two nulls are equal, one null against a
        /// non-null is false, and two elements are equal when their UniqueIds match.
        /// </summary>
        public static bool Compare(Autodesk.Revit.DB.Element oElement1, Autodesk.Revit.DB.Element oElement2)
        {
            if ((oElement1 == null && oElement2 != null) || (oElement1 != null && oElement2 == null))
            {
                return false;
            }
            else if (oElement1 != null && oElement2 != null && oElement1.UniqueId != oElement2.UniqueId)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a new ElementArray holding the first array's elements followed by the second's.
        /// The inputs are not modified and duplicates are kept.
        /// </summary>
        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2)
        {
            ElementArray oMergeArray = new ElementArray();
            foreach (Element oElement in oElementArray1)
            {
                oMergeArray.Append(oElement);
            }
            foreach (Element oElement in oElementArray2)
            {
                oMergeArray.Append(oElement);
            }

            return oMergeArray;
        }

        /// <summary>
        /// Merges from the right: [a], [b], [c] first becomes [b, c] and then [a, b, c], so the
        /// order of the arguments is kept.
        /// </summary>
        public static ElementArray MergeElementArrays(Autodesk.Revit.DB.ElementArray oElementArray1, Autodesk.Revit.DB.ElementArray oElementArray2, Autodesk.Revit.DB.ElementArray oElementArray3)
        {
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, oElementArray3));
        }

        /// <summary>
        /// Uses the same nesting over four arrays, so [a], [b], [c], [d] gives [a, b, c, d].
        /// </summary>
        public static ElementArray MergeElementArrays(Autodesk.Revit.DB.ElementArray oElementArray1, Autodesk.Revit.DB.ElementArray oElementArray2, Autodesk.Revit.DB.ElementArray oElementArray3, Autodesk.Revit.DB.ElementArray oElementArray4)
        {
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, MergeElementArrays(oElementArray3, oElementArray4)));
        }

        /// <summary>
        /// Does nothing for a null element. Each ElementFieldGroups flag is tested with a bitwise
        /// AND. For example, a mask of Common | Host runs InitalizeCommonFields and then
        /// InitializeHostFields and skips the others.
        /// </summary>
        public void InitalizeFieldsByGroups(Element element, List<Document> linkedDocuments, bool initFull, ElementFieldGroups agregatedFieldGroup)
        {


            if (element != null)
            {
                // The group initializers below read _Element, so this assignment has to come
                // before them.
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

                // For an assembly, the level comes from its members. Each member whose category
                // matches the assembly's naming category is wrapped in a new ElementInfoCS, and
                // its level name is written to Level, so the last matching member decides the
                // value.
                if (element is AssemblyInstance)
                {
                    AssemblyInstance ai = element as AssemblyInstance;
                    ICollection<ElementId> ids = new List<ElementId>();
                    ids=ai.GetMemberIds();

                    ElementId catId = ai.NamingCategoryId;
                    // The naming category's integer id is cast to BuiltInCategory to look up the
                    // Category. Each member's category id is then compared with that category's
                    // id.
                    Category cat = element.Document.Settings.Categories.get_Item((BuiltInCategory)catId.IntegerValue);
                    foreach (ElementId id in ids)
                    {
                        Element e = GetElement(element.Document, id);
                        if (e != null && e.Category != null && e.Category.Id.IntegerValue==cat.Id.IntegerValue)
                        {
                            ElementInfoCS cs = new ElementInfoCS(e,false);
                            Level = cs.GetLevelName(e);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reads the element's ASSEMBLY_NAME and scans the non-type elements in the Assemblies
        /// category of the same document for an AssemblyInstance with that name. A match fills
        /// AssemblyCategory, AssemblyID, AssemblyType and AssemblyMark, and fills AssemblyFamily
        /// through the host. If several elements match, later ones overwrite earlier values. Any
        /// exception ends the scan silently, and fields already set stay set.
        /// </summary>
        private void InitializeAssemblyFields()
        {
            Parameter p = _Element.get_Parameter(BuiltInParameter.ASSEMBLY_NAME);
            if (p != null)
                try {
                    string assemblyName = p.AsString();
                    FilteredElementCollector fc = new FilteredElementCollector(_Element.Document);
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
                                object oTempValue= GetParameterValue(ai, BuiltInParameter.ALL_MODEL_MARK);
                                if (oTempValue != null)
                                {
                                    AssemblyMark = Convert.ToString(oTempValue);
                                }

                                // The HOST_ID_PARAM element id is resolved in the assembly's
                                // document. That element's COLUMN_FAMILY_PARAM string becomes
                                // AssemblyFamily when present.
                                Parameter aiParam = ai.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                                if (aiParam != null)
                                {
                                    Parameter fParam = null;
                                    ElementId fColId = aiParam.AsElementId();
                                    Element col = ai.Document.GetElement(fColId);
                                    if (col != null)
                                    {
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
        /// Replaces the childs field with a new list and appends one Child record per insert
        /// through SetChildData, so repeated calls do not pile up entries. Elements that are not
        /// hosts leave childs unchanged.
        /// </summary>
        private void InitializeHostChild()
        {
            if (_Element is HostObject)
            {
                childs = new List<ElementInfo.Child>();
                HostObject oHostObject = _Element as HostObject;
                IList<ElementId> oInsertIds = new List<ElementId>();
                // All four flags are true, so rectangular openings, shadows, embedded walls and
                // shared embedded inserts are all returned.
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
        /// Wraps each insert of a host in a new ElementInfoCS built with true as its second
        /// argument. The local list hides the childs field, which this method leaves untouched. An
        /// element that is not a host gives an empty list.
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
                        ElementInfoCS e = new ElementInfoCS(oInsertElement, true);
                        childs.Add(e);
                    }
                }
            }
            return childs;
        }


        /// <summary>
        /// Walks the inserts the same way as GetInsertsAsElementInfo but returns the raw elements.
        /// Ids that GetElement does not resolve to an element are skipped.
        /// </summary>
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
        /// Static form of GetInserts that takes any element. A null or non-host argument fails the
        /// is test and yields an empty list.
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
        /// Appends one Child record to the childs field, which InitializeHostChild has to create
        /// first. The category name stays unset when the child has no category. Family and type
        /// names come from GetFamilyAndTypeInfo, whose status and space outputs are discarded here,
        /// and the mark is read from ALL_MODEL_MARK when it has a value.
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


            GetFamilyAndTypeInfo(child, out oInsertorBaseData.ChildFamily, out oInsertorBaseData.ChildType, out status, out space);

            object oTempParameterValue = GetParameterValue(child, BuiltInParameter.ALL_MODEL_MARK);
            if (oTempParameterValue != null)
            {
                oInsertorBaseData.ChildMark = Convert.ToString(oTempParameterValue);
            }


            
            childs.Add(oInsertorBaseData);
        }

        /// <summary>
        /// Reapplies the group initializers to the element already in _Element, in the same order
        /// as InitalizeFieldsByGroups. It does not reassign _Element or Id, and it handles neither
        /// the Assembly flag nor the assembly member levels.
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
        /// Copies the values of the parameters named by BID_Phase_ParameterName and
        /// BID_Keynote_ParameterName into BID_Phase and BID_Keynote through Convert.ToString. A
        /// null value leaves the field as it was.
        /// </summary>
        public void InitializeBIDFields()
        {

            object oParameterValue = ElementInfoCS.GetParameterValue(_Element, BID_Phase_ParameterName);
            if (oParameterValue != null) this.BID_Phase = Convert.ToString(oParameterValue);

            oParameterValue = ElementInfoCS.GetParameterValue(_Element, BID_Keynote_ParameterName);
            if (oParameterValue != null) this.BID_Keynote = Convert.ToString(oParameterValue);

        }

        /// <summary>
        /// Stores the result of GetExternalValue for the wrapped element in Functionality.
        /// </summary>
        public void InitializeEnergyFields()
        {
            Element oElement = (Element)_Element;
            Functionality = GetExternalValue(oElement);
        }




        /// <summary>
        /// Resolves a room and a space for the element and copies the room's department, name and
        /// number into fields. The space comes from the element itself when it is a Space, from
        /// FamilyInstance.Space, or from the space at an Area's location point, with later sources
        /// overwriting earlier ones. Room values take priority: number and name are taken from the
        /// space only when neither the room lookup nor the space provides a room.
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

                try
                {
                    // Reading Space can throw for some instances. The exception is swallowed and
                    // oSpace keeps its current value.
                    if (oFamilyInstance.Space != null)
                    {
                        oSpace = oFamilyInstance.Space;
                    }
                }
                catch (Exception e) { }

            }


            if (oElement is Area && oElement.Location is LocationPoint)
            {
                // The lookup uses the area's creation phase when it has one and the overload
                // without a phase otherwise.
                if (oElement.PhaseCreated != null)
                    oSpace = oElement.Document.GetSpaceAtPoint(((LocationPoint)oElement.Location).Point, oElement.PhaseCreated);
                else
                    oSpace = oElement.Document.GetSpaceAtPoint(((LocationPoint)oElement.Location).Point);
            }

            // When the Room property is still null, the space's own room is adopted. Only if that
            // is also missing are the space's number and name copied directly.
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

            // This block runs after the space step, so a room adopted from the space also supplies
            // department, name and number.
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
                // As a last resort GetSpace is called with a null second argument, and any
                // exception is ignored.
                if (oSpace == null)
                {
                    oSpace = ElementInfoCS.GetSpace(oElement, null);
                }
            }
            catch { }


            // _space is overwritten only when a space was found, so an earlier value survives a
            // miss.
            if (oSpace != null)
            {
                _space = oSpace;
            }






            // SetSpaceByRoom runs when the element is itself a room, and again when no space was
            // found but a room exists. For a room element without a space both conditions hold,
            // and it is called twice.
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
