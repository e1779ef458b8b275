using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// The creation helpers change the model, so Revit requires an open transaction. Without one
    /// the call throws, and most helpers here turn that into a null result.
    /// </summary>
    public class ElementUtil
    {

        /// <summary>
        /// Returns an element that corresponds to the type of a given element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementType GetObjectType(Element element)
        {
            // Any failure gives null, including a null element or a type element that is not an
            // ElementType.
            try
            {
                var material = element.GetTypeId();
                return (ElementType)ElementInfoCS.GetElement(element.Document, material);
            }
            catch
            {
                return null;
            }
        }




        /// <summary>
        /// Returns volume of element
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static double GetVolume(Autodesk.Revit.DB.Element e)
        {
            double value = 0;
            // The computed volume parameter is preferred; its value is in Revit internal units,
            // cubic feet.
            var parameter = e.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);

            if (parameter != null)
            {
                value = parameter.AsDouble();
            }
            else
            {
                // Fallback for elements without that parameter: sums solid volumes from the
                // element's geometry at Fine detail.
                Autodesk.Revit.DB.Options opt = e.Document.Application.Create.NewGeometryOptions();
                opt.ComputeReferences = true;
                opt.DetailLevel = ViewDetailLevel.Fine;
                Autodesk.Revit.DB.GeometryElement geometryElement = e.get_Geometry(opt);

                if (geometryElement != null)
                {
                    // No geometry, or an empty geometry element, leaves the result at 0.
                    if (geometryElement.Count<GeometryObject>() > 0)
                    {

                        foreach (Autodesk.Revit.DB.GeometryObject geometryObject in geometryElement)
                        {
                            Solid solid = geometryObject as Solid;
                            if (solid != null)
                            {
                                value += solid.Volume;
                            }
                        }

                        // Solids inside a GeometryInstance are counted from its symbol geometry.
                        // Only one level is opened, so solids of further nested instances are not
                        // added.
                        foreach (Autodesk.Revit.DB.GeometryObject obj in geometryElement)
                        {
                            GeometryInstance geometryInstance = obj as GeometryInstance;
                            if (geometryInstance != null && geometryInstance.SymbolGeometry != null && geometryInstance.SymbolGeometry != null)
                            {

                                foreach (Autodesk.Revit.DB.GeometryObject geometryObject in geometryInstance.SymbolGeometry)
                                {
                                    Solid solid = geometryObject as Solid;
                                    if (solid != null)
                                    {
                                        value += solid.Volume;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return value;
        }


        /// <summary>
        /// Create an array without associate of the element.
        /// </summary>
        /// <param name="document">document of element</param>
        /// <param name="elements">elements</param>
        /// <param name="number">total number of each array element</param>
        /// <param name="moveToLast"> false: to define that it is the first 
        ///                             elementis at the same position as the original element, 
        ///                           true: to define that it is the last element  
        ///                             is at the same position as the original element</param>
        /// <param name="moveVec">Mxvoe vector for each array element</param>
        /// <param name="view">current view</param>
        /// <returns>A collection of the id's of the efficient array elements.</returns>
        public static ElementSet ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)
        {
            // Returns null when the array call throws and an empty set when nothing was created,
            // so callers can tell the two apart.
            try
            {
                ElementSet addedElements = ArrayWithoutAssociate(elements, document, view, moveToLast, moveVec, number);
                return addedElements;
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Create an array without associate of the element.
        /// </summary>
        /// <param name="view">current view</param>
        /// <param name="elements">elements</param>
        /// <param name="number">total number of each array element</param>
        /// <param name="moveToLast"> false: to define that it is the first 
        ///                             elementis at the same position as the original element, 
        ///                           true: to define that it is the last element  
        ///                             is at the same position as the original element</param>
        /// <param name="moveVec">  Mxvoe vector for each array element</param>
        /// <returns>A collection of the id's of the efficient array elements.</returns>
        public static ElementSet ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)
        {
            try
            {
                // A null view throws here and, like any other failure, comes back as null.
                ElementSet addedElements = ArrayWithoutAssociate(elements, view.Document, view, moveToLast, moveVec, number);
                return addedElements;
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)  ", e);
            }
            
            return null;
        }

        /// <summary>
        /// Create an array without associate of the element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="document">document of element</param>
        /// <param name="view">current view</param>
        /// <param name="moveToLast"> false: to define that it is the first 
        ///                             elementis at the same position as the original element, 
        ///                           true: to define that it is the last element  
        ///                             is at the same position as the original element</param>
        /// <param name="moveVector">Mxvoe vector for each array element</param>
        /// <param name="number">total number of each array element</param>
        /// <returns>ElementSet</returns>

        public static ElementSet ArrayWithoutAssociate(Element element, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            // There is no try/catch here, so errors from the array call reach the caller. The
            // result holds only IDs that resolve to elements.
            ElementSet addEelements = new ElementSet();
            List<ElementId> tmpElementid = new List<ElementId>();

            //Method "ArrayElementWithoutAssociation that is used to create array without asscociate. 
            //1. 'DbDocument': current file
            //2. 'view': current view
            //3. 'element.Id': element ID.
            //4. 'number': total number of elements, include origin element.
            //5. 'moveVector': move vector for each element.
            //6. '1': MoveToLast. It means that the last element in the array range will be same as the orginal element.
            //        '0': MoveToFirst. It means that the first element in the array range will be same as the orginal element
            if (moveToLast)
            {
                tmpElementid = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, Autodesk.Revit.DB.ArrayAnchorMember.Last).ToList<ElementId>();
            }
            else
            {
                tmpElementid = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, Autodesk.Revit.DB.ArrayAnchorMember.First).ToList<ElementId>();
            }

            foreach (ElementId eid in tmpElementid)
            {
                Element e = ElementInfoCS.GetElement(document, eid);

                if (e != null)
                    addEelements.Insert(e);

            }

            return addEelements;
        }

        public static ElementSet ArrayWithoutAssociate(ElementSet elementSet, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            ElementSet addEelements = new ElementSet();

            List<ElementId> eids = new List<ElementId>();

            // Each entry is cast to Element; anything else throws to the caller.
            foreach (System.Object obj in elementSet)
            {
                Element item = (Element)obj;
                // Entries with a null ID are skipped.
                if(item.Id != null)
                {
                    eids.Add(item.Id);
                }
            }

            List<Autodesk.Revit.DB.ElementId> tmpElementid = new List<Autodesk.Revit.DB.ElementId>();


            // With no usable IDs, Revit is not called and an empty set is returned.
            if (eids != null && eids.Count > 0)
            {
                if (moveToLast)
                {
                    tmpElementid = LinearArray.ArrayElementsWithoutAssociation(document, view, eids, number, moveVector, Autodesk.Revit.DB.ArrayAnchorMember.Last).ToList<ElementId>();
                }
                else
                {
                    tmpElementid = LinearArray.ArrayElementsWithoutAssociation(document, view, eids, number, moveVector, Autodesk.Revit.DB.ArrayAnchorMember.First).ToList<ElementId>();
                }
                
                foreach (ElementId eid in tmpElementid)
                {
                    Element e = ElementInfoCS.GetElement(document, eid);

                    if (e != null)
                        addEelements.Insert(e);

                }
            }

            return addEelements;
        }

        /// <summary>
        /// This method creates a new wall element
        /// </summary>
        /// <param name="document"></param>
        /// <param name="curveArray"></param>
        /// <param name="wallType"></param>
        /// <param name="level"></param>
        /// <param name="structural"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static Wall NewWall(Document document, CurveArray curveArray, WallType wallType, Level level, bool structural, XYZ normal)
        {
            Wall wall = null;
            try
            {
                // The curve array is converted to a list for Wall.Create. Any failure returns
                // null, including a null wall type or level.
                wall = Wall.Create(document, ElementInfoCS.ConvertToList(curveArray), wallType.Id, level.Id, structural, normal);
            }
            catch
            {
            }
            return wall;
        }

        /// <summary>
        /// This method creates a new wall element
        /// </summary>
        /// <param name="document"></param>
        /// <param name="curve"></param>
        /// <param name="wallType"></param>
        /// <param name="level"></param>
        /// <param name="height"></param>
        /// <param name="offset"></param>
        /// <param name="flip"></param>
        /// <param name="structural"></param>
        /// <returns></returns>
        public static Wall NewWall(Document document, Curve curve, WallType wallType, Level level, double height, double offset,
                bool flip, bool structural)
        {
            Wall wall = null;
            try
            {
                // Height and offset are in Revit internal units (feet). Any failure returns null.
                wall = Wall.Create(document, curve, wallType.Id, level.Id, height, offset, flip, structural);
            }
            catch
            {
            }

            return wall;
        }

        /// <summary>
        /// This method creates a new group out of a list of element IDs
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elementSet"></param>
        /// <returns></returns>
        public static Group NewGroup(Document document, ElementSet elementSet)
        {
            Group group = null;
            try
            {
                var ids = ElementInfoCS.GetElementIds(elementSet);

                // Any failure returns null.
                group = document.Create.NewGroup(ids);
            }
            catch
            {
            }

            return group;
        }


        public static ElementSet NewInstances(Document familyDocument,
                                        List<Autodesk.Revit.Creation.FamilyInstanceCreationData> familyInstanceCreationData)
        {
            // Stays null unless at least one created element resolves. Callers therefore get null,
            // not an empty set, when nothing was made or an error occurred.
            ElementSet retVal = null;


            try
            {
                ICollection<ElementId> eleIds = familyDocument.FamilyCreate.NewFamilyInstances2(familyInstanceCreationData);
                if (eleIds != null && eleIds.Count > 0)
                {
                    foreach (ElementId id in eleIds)
                    {
                        // IDs that do not resolve to an element are left out of the result.
                        Element wantedElement = ElementInfoCS.GetElement(familyDocument, id);
                        if (wantedElement != null)
                        {
                            if (retVal == null)
                            {
                                retVal = new ElementSet();
                            }

                            retVal.Insert(wantedElement);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" NewInstances(Document familyDocument, List<Autodesk.Revit.Creation.FamilyInstanceCreationData> familyInstanceCreationData)  ", e);
            }

            return retVal;


        }

        /// <summary>
        /// This method creates a new Annotation, and return the Annotation object
        /// </summary>
        /// <param name="document"></param>
        /// <param name="xyz"></param>
        /// <param name="annotationSymbolType"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static AnnotationSymbol NewAnnotationSymbol(Document document, XYZ xyz, AnnotationSymbolType annotationSymbolType, View view)
        {


            AnnotationSymbol retValue = null;
            try
            {
                // Null when creation fails or the new instance is not an AnnotationSymbol; the
                // error is only logged.
                retValue = document.Create.NewFamilyInstance(xyz, annotationSymbolType, view) as AnnotationSymbol;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" NewAnnotationSymbol(Document DbDocument, XYZ xYZ, AnnotationSymbolType annotationSymbolType, View view)  ", e);
            }

            return retValue;
        }
    }
}
