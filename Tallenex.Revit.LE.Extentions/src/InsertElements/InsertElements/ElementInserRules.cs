/*
 * Provides placement rules for family instances inserted along a related element's curve. It
 * aligns justification and extension options with the curve's plan direction, adds or removes
 * calculated end points, rotates and flips instances to line up with the curve and the connection
 * side, and projects points onto the faces of an element. The rotation and flip helpers read the
 * angle and Yes/No parameters named by HangersManager from the instance or from its type. The
 * FamilyRotated value decides whether flipping uses the facing axis or the hand axis, and each
 * successful flip is followed by AfterFlip, which negates DeckSlope. Most methods catch their own
 * exceptions, log some of them through DebugUtilities, and fall back to a default result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.IO;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Structure;
using System.Data;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.MEP.Common;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// Base class holding the shared geometry and flip rules; derived classes call the protected
    /// helpers while they insert elements.
    /// </summary>
    public class ElementInserRules
    {
        public bool Modless = false;
        protected DataTable _relatedElements1;
        protected ExternalCommandData _commandData;
        protected bool _relatedElementsParametersChanged = false;
        
        /// <summary>
        /// Makes the justification and the extension option follow the plan direction of the curve,
        /// so a curve drawn "backwards" (end X below start X, or, when X is equal, end Y below
        /// start Y) is treated as its reverse. For Start/End justifications the incoming value is
        /// discarded: a forward curve always gives Start, and a backward curve gives End with optSE
        /// swapped. Other justifications are kept, and only optSE is swapped for backward curves.
        /// </summary>
        protected void CorrectJustification(Curve oCurve,  ref Justification _justification, ref SEExtensionOption optSE)
        {
            try
            {
                XYZ startPoint = MyGeometry.GetEndPoint(oCurve, (int)SEPoint.Start);
                XYZ endPoint = MyGeometry.GetEndPoint(oCurve, (int)SEPoint.End);

                // A curve whose ends share X and Y within 0.001 is vertical, with no plan
                // direction, so both ref values stay as passed in.
                if (Math.Abs(startPoint.X - endPoint.X) < 0.001 && Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                    return;

                if (_justification == Justification.End || _justification == Justification.Start)
                {
                
                    // When X is equal the curve runs along Y, so Y decides the direction. For
                    // example, start (5,8) and end (5,2) is backward, giving End and swapping
                    // Start to End.
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {

                        if (startPoint.Y > endPoint.Y)
                        {
                           
                            _justification = Justification.End;
                            ChangeSEExtensionOption(ref optSE);
                        }
                        else
                        {
                            _justification = Justification.Start;
                        }
                    }
                    else 
                    {
                        // For any other curve, X alone decides. For example, start (10,0) and end
                        // (4,3) is backward, while start (4,3) and end (10,0) is forward.
                        if (startPoint.X > endPoint.X)
                        {
                            _justification = Justification.End;
                            ChangeSEExtensionOption(ref optSE);
                        }
                        else
                        {
                            _justification = Justification.Start;
                        }
                    
                    }
                }
                else
                {
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {
                        if (startPoint.Y > endPoint.Y)
                        {
                            ChangeSEExtensionOption(ref optSE);
                        }
                    }
                    else
                    {
                        if (startPoint.X > endPoint.X)
                        {
                            ChangeSEExtensionOption(ref optSE);
                        }

                    }
                }
          
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ",  ex);
            }
          
        }

        /// <summary>
        /// Mirrors the extension option for a reversed curve: Start and End are exchanged, while
        /// Both and None are left as they are.
        /// </summary>
        private void ChangeSEExtensionOption(ref SEExtensionOption optSE)
        {
            try
            {
                if (optSE == SEExtensionOption.Start) 
                {
                    optSE = SEExtensionOption.End;
                }
                else if (optSE == SEExtensionOption.End)
                {
                    optSE = SEExtensionOption.Start;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
         }


        /// <summary>
        /// Makes the points list agree with the extension option at each calculated end. An end
        /// that is extended is added if no point lies within 0.001 of it. An end that is not
        /// extended has every point within 0.001 of it removed. Each loop runs again after a
        /// removal and breaks once the matching list is empty or the option keeps that end.
        /// </summary>
        protected void CorrectEndPoints(ref List<XYZ> points, XYZ startCalculatedPoint, XYZ endCalculatedPoint, SEExtensionOption opt)
        {
            try 
            {

                while (true)
                {
                    // Points are matched by distance and not by reference, so near-duplicates
                    // produced by earlier geometry steps count as the same end point.
                    List<XYZ> list1 = points.Where(item => item.DistanceTo(startCalculatedPoint) < 0.001).ToList();

                    // Start or Both needs the start point, and it is added only once, so repeated
                    // calls do not duplicate it.
                    if (opt == SEExtensionOption.Start || opt == SEExtensionOption.Both)
                    {
                        if (list1.Count == 0)
                        {
                            points.Add(startCalculatedPoint);
                        }
                    }

                    // With None or End the start must be absent. Removal uses the matched
                    // instances, then the loop re-queries to confirm that none remain before it
                    // breaks.
                    if ((opt == SEExtensionOption.None || opt == SEExtensionOption.End) && list1.Count > 0)
                    {
                        foreach (XYZ pt in list1)
                            points.Remove(pt);
                    }

                    else
                        break;
                       
                }

                // Same rule for the end point: End or Both adds it, and None or Start strips every
                // point near it.
                while (true)
                {
                    List<XYZ> list2 = points.Where(item => item.DistanceTo(endCalculatedPoint) < 0.001).ToList();

                    if (opt == SEExtensionOption.End || opt == SEExtensionOption.Both)
                    {
                        if (list2.Count == 0)
                        {
                            points.Add(endCalculatedPoint);
                        }
                    }



                    if ((opt == SEExtensionOption.None || opt == SEExtensionOption.Start) && list2.Count > 0)
                    {
                        foreach (XYZ pt in list2)
                            points.Remove(pt);
                    }
                    else
                        break;
                }

            }
            catch (Exception ex)
            {

            }
         }


        /// <summary>
        /// Rotates the instance about its own location point so that its hand orientation lines up
        /// with the related element's line, in the plane whose normal comes from
        /// GetFamilyInstanceCrossProduct. Only straight location curves are handled; a null
        /// instance or a non-line curve does nothing.
        /// </summary>
        protected void RotateFamilyInstance(Element relatedElement, FamilyInstance familyInstance, bool proceedFamilyRotated)
        {
            try
            {
                if (familyInstance != null)
                {


                    Line line = MyGeometry.GetLocationCurveCurve(relatedElement) as Line;
                   

                    if (line != null)
                    {

                        XYZ vectorByXY = MyGeometry.GetVectorOfCurveByXY(line);

                        XYZ f = MyGeometry.GetFamilyInstanceCrossProduct(familyInstance);
                        
                        // AngleOnPlaneTo measures the angle from the curve vector to
                        // HandOrientation about the normal f, in radians from 0 up to 2π.
                        double angleFound = vectorByXY.AngleOnPlaneTo(familyInstance.HandOrientation, f);

                        try
                        {
                            // When requested, the family's own FamilyRotated angle (an internal
                            // radian value) is subtracted, so that built-in rotation is kept. For
                            // example, a measured π/2 with FamilyRotated π/6 leaves π/3, and the
                            // result can become negative.
                            if (proceedFamilyRotated)
                            {
                                bool isInstance = false;

                                Parameter familyRotatedParameter = familyInstance.GetParameter_InstanceOrType(HangersManager.FamilyRotated_ParameterName,
                                                                                                              ref isInstance); 

                                if (familyRotatedParameter != null && familyRotatedParameter.StorageType == StorageType.Double &&
                                    familyRotatedParameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle)
                                {
                                    angleFound = angleFound - familyRotatedParameter.AsDouble();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        double testAngle = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DEGREES_AND_MINUTES, angleFound);
                       
                        // Angles within 0.001 radians of zero are treated as already aligned, so
                        // the instance is not touched.
                        if (Math.Abs(angleFound) > 0.001)
                        {

                            // The axis runs along -f through the location point. Rotating about
                            // the reversed normal by the measured angle turns the hand orientation
                            // back onto the curve vector.
                            XYZ f1 = f * -1;
                            XYZ point = MyGeometry.GetLocationPointPoint(familyInstance);
                            Line axis = MyGeometry.NewLineUnbound(familyInstance.Document.Application.Create, point, f1);
                            
                            ElementTransformUtilities.RotateElement(familyInstance, axis, angleFound, true);


                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  ",  ex);
            }
        }

        /// <summary>
        /// Decides whether to flip the instance for the connection side ("L", "R", or "A" for
        /// automatic) and then flips it about the facing axis or the hand axis chosen by
        /// FlipFacingOrHand. Any other side value, or an "A" that cannot be resolved, leaves the
        /// instance unflipped.
        /// </summary>
        protected void FlipFamilyInstance(Element relatedElement, FamilyInstance familyInstance, bool proceedFamilyRotated, string side, XYZ connectedToRelatedDirection)
        {
            try
            {
                bool isFlipFamily = false;

                bool flipFacing = FlipFacingOrHand(familyInstance);

                bool isConectionRotatedPositive = isConnectionRotatedPlus(familyInstance);

                double conectionRotatedAngle = GetConectionRotatedAngle(familyInstance);

                // "A" is resolved by comparing the direction toward the related element with the
                // instance's current left and right directions. If neither matches, or a direction
                // came back as zero, side stays "A" and no flip follows.
                if (side == "A")
                {
                    XYZ leftDirection = XYZ.Zero;
                    XYZ rightDirection = XYZ.Zero;

                    GetLeftRightDirection(familyInstance, conectionRotatedAngle, flipFacing,
                                            out leftDirection, out rightDirection);

                    if (!leftDirection.IsAlmostEqualTo(XYZ.Zero) && !rightDirection.IsAlmostEqualTo(XYZ.Zero))
                    {
                        if (leftDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                        {
                            side = "L";
                        }
                        else if (rightDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                        {
                            side = "R";
                        }
                    }
                }

                // On the left side a negative ConnectionRotated angle forces a flip. Otherwise
                // isFlipFamily copies the current flip state, so an already flipped instance is
                // flipped back and an unflipped one stays as it is.
                if (side == "L")
                {
                    if (!isConectionRotatedPositive)
                    {
                        if (conectionRotatedAngle < 0)
                        {
                            isFlipFamily = true;
                        }
                        else
                        {
                            isFlipFamily = IsFlipped(familyInstance, flipFacing);
                        } 
                    }
                    else
                    {
                        isFlipFamily = IsFlipped(familyInstance, flipFacing); 
                    }
                }
                else if (side == "R")
                {
                    if (isConectionRotatedPositive)
                    {
                        if (conectionRotatedAngle > 0)
                        {
                            isFlipFamily = true;
                        }
                        else
                        {
                            isFlipFamily = IsFlipped(familyInstance, flipFacing);
                        } 
                    }
                    else
                    {
                        isFlipFamily = IsFlipped(familyInstance, flipFacing); 
                    }
                }

                // The flip methods return whether the flip succeeded. DeckSlope is negated only on
                // success, so the slope and the geometry change together.
                if (isFlipFamily)
                {
                    if (flipFacing)
                    {
                        if (familyInstance.CanFlipFacing)
                        {
                            bool canFlip = familyInstance.flipFacing();

                            if (canFlip)
                            {
                                AfterFlip(familyInstance);
                            }
                        }
                    }
                    else
                    {
                        if (familyInstance.CanFlipHand)
                        {
                            bool canFlip = familyInstance.flipHand();

                            if (canFlip)
                            {
                                AfterFlip(familyInstance);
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
        /// Flips the instance's work plane when the family allows it and its FlipWorkPlane Yes/No
        /// parameter is set. It only ever sets the flag to true and never clears it.
        /// </summary>
        protected void FlipFamilyInstanceWorkPlane(Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    if (familyInstance.CanFlipWorkPlane )
                    {
                        if (IsFlipWorkPlaneNeeded(familyInstance))
                        {
                            familyInstance.IsWorkPlaneFlipped  = true;
                        }

                    }
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Reads FlipWorkPlane from the instance or its type. It returns true only for an integer
        /// Yes/No parameter equal to 1; a missing or differently typed parameter, or any exception,
        /// gives false.
        /// </summary>
        private bool IsFlipWorkPlaneNeeded(FamilyInstance familyInstance)
        {
            try
            {
                bool isInstance = false;

                Parameter flipWorkPlaneParameter = familyInstance.GetParameter_InstanceOrType(HangersManager.FlipWorkPlaneParameterName, ref isInstance);

                if (flipWorkPlaneParameter != null && flipWorkPlaneParameter.StorageType == StorageType.Integer
                    && flipWorkPlaneParameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                {
                    double dblFlipped = flipWorkPlaneParameter.AsInteger();

                    if (dblFlipped == 1)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                
            }

            return false;
        }
     

        /// <summary>
        /// Negates the DeckSlope parameter after the instance has been mirrored. For example, 0.1
        /// becomes -0.1. If the parameter is missing, nothing changes.
        /// </summary>
        public static void AfterFlip(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null )
                {
                    Parameter deckSlopeParameter = familyInstance.GetParameter(HangersManager.DeckSlope_ParameterName);

                    if (deckSlopeParameter != null)
                    {
                        double deckSlopeParameterValue = deckSlopeParameter.AsDouble();

                        deckSlopeParameterValue = - deckSlopeParameterValue;

                        deckSlopeParameter.Set(deckSlopeParameterValue);
                    }
                }

            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Reports whether ConnectionRotated is non-negative. A missing parameter, one that is not
        /// an angle, or an exception all count as positive (true); only a negative angle returns
        /// false.
        /// </summary>
        private bool isConnectionRotatedPlus(FamilyInstance familyInstance)
        {
            try
            {
                bool isInstance = false;

                Parameter connectionRotatedParameter = familyInstance.GetParameter_InstanceOrType(HangersManager.ConnectionRotated_ParameterName,
                                                                                                  ref isInstance);

                if (connectionRotatedParameter != null && connectionRotatedParameter.StorageType == StorageType.Double &&
                    connectionRotatedParameter.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle)
                {
                    double connectionRotatedParameterValue = connectionRotatedParameter.AsDouble();

                    if (connectionRotatedParameterValue < 0)
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Works out which world direction is the instance's left and which is its right along the
        /// flip axis. For the facing axis, unflipped left is FacingOrientation; for the hand axis,
        /// unflipped left is -HandOrientation. A flipped instance swaps the two. Both outputs stay
        /// XYZ.Zero if an exception occurs.
        /// </summary>
        private void GetLeftRightDirection(FamilyInstance familyInstance, double angleFound, bool flipFacing,  out XYZ leftDirection, out XYZ rightDirection)
        {
            leftDirection = XYZ.Zero;
            rightDirection = XYZ.Zero;

            try
            {
                bool isFlipped = IsFlipped(familyInstance, flipFacing);

                if (flipFacing)
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.FacingOrientation.Negate();
                        rightDirection = familyInstance.FacingOrientation;
                    }
                    else
                    {
                        leftDirection = familyInstance.FacingOrientation;
                        rightDirection = familyInstance.FacingOrientation.Negate();
                    }
                }
                else
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.HandOrientation;
                        rightDirection = familyInstance.HandOrientation.Negate();
                    }
                    else
                    {
                        leftDirection = familyInstance.HandOrientation.Negate();
                        rightDirection = familyInstance.HandOrientation;
                    }
                }


            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the flip state for the axis in use: FacingFlipped when flipping by facing,
        /// HandFlipped otherwise. It returns false if reading the state throws.
        /// </summary>
        private bool IsFlipped(FamilyInstance familyInstance, bool flipFacing)
        {
            try
            {
                if (flipFacing)
                {
                    return familyInstance.FacingFlipped;
                }
                else
                {
                    return familyInstance.HandFlipped;
                }

            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the ConnectionRotated angle in internal units, or 0 when the parameter is absent
        /// or is not a double angle. It has no try block, so exceptions reach the caller.
        /// </summary>
        public static double GetConectionRotatedAngle(FamilyInstance familyInstance)
        {
            double conectionRotatedAngle = 0;

            bool isInstance = false;

            Parameter connectionRotated = familyInstance.GetParameter_InstanceOrType(HangersManager.ConnectionRotated_ParameterName, ref isInstance);

            if (connectionRotated != null && connectionRotated.StorageType == StorageType.Double && 
                connectionRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle)
            {
                conectionRotatedAngle = connectionRotated.AsDouble();

            }

            return conectionRotatedAngle;
        }


        /// <summary>
        /// Chooses the flip axis: facing (true) unless the instance or its type has a FamilyRotated
        /// angle that is not equal to zero, in which case hand (false) is used.
        /// </summary>
        public static bool FlipFacingOrHand(FamilyInstance familyInstance)
        {
            bool proceedFlipFacing = true;

            bool isInstance = false;

            Parameter attrFamilyRotated = familyInstance.GetParameter_InstanceOrType(HangersManager.FamilyRotated_ParameterName, ref isInstance);

            if (attrFamilyRotated != null &&
                attrFamilyRotated.StorageType == StorageType.Double && 
                attrFamilyRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle)
            {
                double dblValue = attrFamilyRotated.AsDouble();

                if (!dblValue.IsDoublesEqual(0))
                {

                    proceedFlipFacing = false;
                }
            }

            return proceedFlipFacing;
        }

        /// <summary>
        /// For a curve that is not horizontal, returns lineVector × (lineVector × Z), a vector
        /// perpendicular to the curve that lies in the vertical plane containing it. For a
        /// horizontal curve, or on an exception, it returns null, which makes CorrectPoint cast
        /// vertically. The point argument is not read.
        /// </summary>
        protected XYZ GetLineVector(Curve curve, XYZ point)
        {

            try 
            { 
                if (!MyGeometry.IsHorizontal(curve)) 
                {
                    XYZ lineVector = MyGeometry.GetVectorOfCurve(curve);

                    XYZ basez = MyGeometry.GetCrossProduct(lineVector, XYZ.BasisZ);
                    XYZ lineVectorKoef = MyGeometry.GetCrossProduct(lineVector, basez);

                    return lineVectorKoef;
                 }                   
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Snaps a point onto a planar face of the element. It shifts the point by
        /// vectorOffset*offset, casts an unbound line through it along lineVector, sorts the hits
        /// by Z, and takes the lowest hit (or the highest when top is set). If that hit is on a
        /// PlanarFace, the hit point is returned; otherwise the original unshifted point is
        /// returned.
        /// </summary>
        protected XYZ CorrectPoint(XYZ point, Element element, XYZ vectorOffset, double offset, XYZ lineVector, bool top) 
        {
            XYZ result = point;

            try
            {
                Autodesk.Revit.DB.Document document = element.Document;
                
                if (lineVector == null) 
                    lineVector = new XYZ(0, 0, 1);

                // For example, point (10,0,3) with vectorOffset (1,0,0) and offset 0.5 is cast
                // from (10.5,0,3). With hits at Z=1 and Z=4, top=false picks Z=1.
                XYZ pointProjection = point + (vectorOffset * offset);
                
                Line lineProjection = MyGeometry.NewLineUnbound(document.Application.Create, pointProjection, lineVector);

                List<PointAndElement> list = null;

                MyGeometry.FindIntersectionsMethod(lineProjection, element,  ref list);



                

                // If the intersection search leaves the list null or empty, this query or First()
                // throws, and the catch returns the original point.
                var hitsByHeight =  list.Select(item => new { item, 
                                                     z = item.Point.Z }).OrderBy(a => a.z).
                                                           Select(a => new { a.z, 
                                                                             a.item }).ToList();

                PointAndElement minBlock = hitsByHeight.First().item;
                if (top) 
                    minBlock = hitsByHeight.Last().item;
                


                PlanarFace pFace = minBlock.AdditionalData as PlanarFace;


                if (pFace != null)
                {
                    return minBlock.Point;
                }




            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }


            return result;
        }

        
        /// <summary>
        /// For rectangular ducts and cable trays, replaces the caller's height and offset vectors
        /// with the height and width vectors taken from the curve. For any other element the ref
        /// values are left as they are.
        /// </summary>
        protected void CorrectHeightAndOffsetVectorsForMEPCurves(Element element,  ref XYZ heightVector, ref XYZ offsetVector) 
        {
            try
            {
                if (element != null && element is MEPCurve)
                {
                    MEPCurve mepCurve = element as MEPCurve;
                    if (mepCurve != null && IfToGetWHFromConnectors(mepCurve))
                    {
                        MepCurveWHVectors mepCurveVectors = MepCurveWidthHeightVectors.GetMepCurveWHVectors(mepCurve);

                        heightVector = mepCurveVectors.HeigthVector;

                        offsetVector = mepCurveVectors.WidthVector;
                    }



                    
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns the height and width vectors for rectangular ducts and cable trays, or null for
        /// other elements, for null, or when the lookup throws.
        /// </summary>
        protected MepCurveWHVectors GetWHFromConnectors(Element element)
        {

            try
            {
                if (element != null && element is MEPCurve)
                {
                    MEPCurve mepCurve = element as MEPCurve;
                    if (mepCurve != null && IfToGetWHFromConnectors(mepCurve))
                    {
                        MepCurveWHVectors mepCurveVectors = MepCurveWidthHeightVectors.GetMepCurveWHVectors(mepCurve);

                        return mepCurveVectors;
                    }
                }

            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Gates the width/height lookup: true for a Duct with a rectangular profile and for any
        /// CableTray. Round or oval ducts, other MEP curves, null, or an exception give false.
        /// </summary>
        public static bool IfToGetWHFromConnectors(MEPCurve mepCurve)
        {
            try
            {
                if (mepCurve != null)
                {
                    if (mepCurve is Duct)
                    {
                        ConnectorProfileType shape =  mepCurve.GetShape();
                      
                        if (shape == ConnectorProfileType.Rectangular)
                        {
                            return true;
                        }
                        
                    }

                    else if (mepCurve is CableTray)
                    {
                        return true;
                    }


                }
            }
            catch
            {
            }

            return false;
        }

    }
}
