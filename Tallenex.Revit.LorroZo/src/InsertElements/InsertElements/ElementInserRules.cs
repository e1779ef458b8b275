/*
 * Provides placement helpers used when family instances are inserted on linear elements. Curve
 * direction decides justification and which end an extension option applies to, and a point list
 * is trimmed or extended to match that option. Family parameters decide how an instance is rotated
 * and whether it is flipped by facing, hand or work plane. Points are snapped to an element's top
 * or bottom face by line intersection, and rectangular ducts and cable trays get width and height
 * vectors from their connectors. Most methods catch their own exceptions and leave their inputs
 * unchanged on failure, so a failed step does not stop the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.UI;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.UnitUtilitiesLD;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LorroZo.MEP.Common;
using Tallenex.Revit.LorroZo.MEP.Utilities;
using Autodesk.Revit.DB.Electrical;


namespace Tallenex.Revit.LorroZo.InsertElements.InsertElements
{
    /// <summary>
    /// Groups the geometry and orientation helpers; protected members are reachable from derived
    /// classes, while the static ones can be called without an instance.
    /// </summary>
    public class ElementInserRules
    {
        public bool Modless = false;
        protected
        System.Data.DataTable _relatedElements1;

        protected
        Autodesk.Revit.UI.ExternalCommandData _commandData;

        protected
        bool _relatedElementsParametersChanged;

        /// <summary>
        /// Normalizes justification and extension option to the curve's plan direction, using a
        /// 0.001 tolerance on X and Y. Both values are passed by ref, and only the XY projection is
        /// considered.
        /// </summary>
        protected
        void CorrectJustification(Autodesk.Revit.DB.Curve oCurve, ref Justification _justification, ref SEExtensionOption optSE)
        {

            try
            {
                var startPoint = MyGeometry.GetEndPoint(oCurve, 0);
                var endPoint = MyGeometry.GetEndPoint(oCurve, 1);
                // A curve whose ends share X and Y is vertical in plan, so no direction can be
                // derived and both values stay as given.
                if (Math.Abs(startPoint.X - endPoint.X) < 0.001 && Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                {
                    return;
                }
                // For any justification other than Start or End, only the extension option is
                // mirrored when the curve runs backwards. Backwards means decreasing Y when X is
                // constant, otherwise decreasing X.
                if (_justification != Justification.End && _justification != Justification.Start)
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
                    return;
                }

                // Start or End justification is reset from direction. For example, start (5,0,0)
                // and end (1,0,0) differ in X with start.X > end.X, so the result is End and an
                // option of Start becomes End. An equal-X curve from Y=0 to Y=3 gets Start and
                // keeps its option.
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
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
        }
       






        /// <summary>
        /// Swaps Start and End. None and Both have no mirror image, so they are left unchanged.
        /// </summary>
        private
        void ChangeSEExtensionOption(ref SEExtensionOption optSE)
        {

            try
            {
                if (optSE == SEExtensionOption.Start)
                {
                    optSE = SEExtensionOption.End;
                    return;
                }

                if (optSE == SEExtensionOption.End)
                {
                    optSE = SEExtensionOption.Start;
                    return;
                }


              
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
        }





        /// <summary>
        /// Makes the point list agree with the extension option: the calculated start point is
        /// present only for Start or Both, and the calculated end point only for End or Both.
        /// Points within 0.001 of a calculated point count as that point.
        /// </summary>
        protected
        void CorrectEndPoints(ref List<XYZ> points, XYZ startCalculatedPoint, XYZ endCalculatedPoint, SEExtensionOption opt)
        {

            try
            {
                while (true)
                {
                    // correct start point
                    var ssss = (from item in points
                                where item.DistanceTo(startCalculatedPoint) < 0.001
                                select item).ToList();
                    // When the start extension is wanted and no nearby point exists, the
                    // calculated point is added. The following removal test is then false, so the
                    // loop breaks after one add.
                    if ((opt == SEExtensionOption.Start || opt == SEExtensionOption.Both)
                        && ssss.Count == 0
                        )
                    {
                        points.Add(startCalculatedPoint);
                    }
                    // When the start extension is not wanted, every nearby point is removed and
                    // the search repeats. The loop ends on the pass that finds no match. For
                    // example, with opt End, a point 0.0005 from startCalculatedPoint is dropped.
                    if (
                        (opt == SEExtensionOption.None || opt == SEExtensionOption.End)
                        && ssss.Count > 0
                        )
                    {
                        foreach (var di in ssss)
                        {
                            points.Remove(di);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                while (true)
                {
                    // Same handling for the end point, with the roles of Start and End exchanged.
                    // The list is changed in place, and any exception leaves it partly corrected.
                    var ssssE = (from item in points
                                 where item.DistanceTo(endCalculatedPoint) < 0.001
                                 select item).ToList();
                    // correct end point
                    if ((opt == SEExtensionOption.End || opt == SEExtensionOption.Both)
                        && ssssE.Count == 0
                        )
                    {
                        points.Add(endCalculatedPoint);
                    }
                    if (
                        (opt == SEExtensionOption.None || opt == SEExtensionOption.Start)
                         && ssssE.Count > 0
                         )
                    {
                        foreach (var di in ssssE)
                        {
                            points.Remove(di);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Turns the instance so its HandOrientation lines up with the plan direction of the
        /// related element's location line. Elements whose location curve is not a Line are
        /// skipped.
        /// </summary>
        protected
        void RotateFamilyInstance(Element relatedElement, FamilyInstance familyInstance,
            bool proceedFamilyRotated)
        {

            try
            {
                if (familyInstance != null)
                {
                    Line oLine1 = MyGeometry.GetLocationCurveCurve(relatedElement) as Line;
                    if (oLine1 == null)
                    {
                        return;
                    }
                    else
                    {
                        XYZ lineVector1XY = MyGeometry.GetVectorOfCurveByXY(oLine1);
                        XYZ crossProduct1 = MyGeometry.GetFamilyInstanceCrossProduct(familyInstance);
                        // The angle is measured in the plane whose normal is the instance's
                        // cross-product vector, from the line's XY vector to the hand orientation.
                        double angle = lineVector1XY.AngleOnPlaneTo(familyInstance.HandOrientation, crossProduct1);
                        try
                        {
                            // A FamilyRotated parameter that is a double angle is subtracted, so a
                            // family built with a built-in rotation keeps that offset. A failed
                            // lookup is ignored and the raw angle is used.
                            if (proceedFamilyRotated)
                            {
                                bool isType = false;
                                Parameter parameterFamilyRotated = ElementInfoCS.GetParameter_InstanceOrType(familyInstance,
                                    HangersManager.FamilyRotated_ParameterName, ref isType);
                                if (parameterFamilyRotated != null
                                    && parameterFamilyRotated.StorageType == Autodesk.Revit.DB.StorageType.Double
                                    && parameterFamilyRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle
                                    )
                                {
                                    angle -= parameterFamilyRotated.AsDouble();

                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                        var aa = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DEGREES_AND_MINUTES, angle);
                        // Angles within 0.001 radians are treated as already aligned. Otherwise
                        // the rotation axis is an unbound line through the instance's location
                        // point along the negated cross-product vector.
                        if (Math.Abs(angle) > 0.001)
                        {
                            XYZ line1rigth = crossProduct1 * -1;
                            XYZ p11 = MyGeometry.GetLocationPointPoint(familyInstance);
                            Line axisLineId = MyGeometry.NewLineUnbound(familyInstance.Document.Application.Create, p11, line1rigth);
                            ElementTransformUtilities.RotateElement(familyInstance, axisLineId, angle,
                            true);
                        }

                    }
                }

            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
        }

        /// <summary>
        /// Decides whether to flip the instance across its facing or its hand axis, based on the
        /// requested side and the ConnectionRotated angle. After a successful flip it mirrors the
        /// deck slope through AfterFlip.
        /// </summary>
        protected
        void FlipFamilyInstance(Element relatedElement, FamilyInstance familyInstance, bool proceedFamilyRotated,
            string side, XYZ connectedToRelatedDirection
            )
        {

            try
            {
                bool flag = false;

                // True means the facing axis is used. This holds whenever FamilyRotated is missing
                // or zero.
                bool flipFacing = FlipFacingOrHand(familyInstance);

                bool connectionRotatedPlus = isConnectionRotatedPlus(familyInstance);
              
                    double angleFound = GetConectionRotatedAngle(familyInstance);
                XYZ leftDirection = XYZ.Zero;
                XYZ rightDirection = XYZ.Zero;
                {
                    // Side "A" is resolved by matching the connected-to-related direction against
                    // the current left and right directions. If neither matches exactly, or both
                    // directions came back zero, side stays "A" and no flip happens.
                    if(side == "A")
                    { 
                    GetLeftRightDirection(familyInstance, angleFound, flipFacing, out leftDirection, out rightDirection);
                        if (!leftDirection.IsAlmostEqualTo(XYZ.Zero) && !rightDirection.IsAlmostEqualTo(XYZ.Zero))
                        {
                            if (leftDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                            {
                                side = "L";
                            }
                            else if(rightDirection.IsAlmostEqualTo(connectedToRelatedDirection))
                            {
                                side = "R";
                            }
                        }
                    }
                    // For "L", a negative ConnectionRotated (for example -0.5 rad) makes
                    // connectionRotatedPlus false and angleFound -0.5, so a flip is forced. In
                    // every other case flag copies the current flipped state, so an already
                    // flipped instance is flipped back and an unflipped one is left alone.
                    if (side == "L")
                    {
                        if (!connectionRotatedPlus)
                        {
                            if(angleFound < 0.0)
                            {
                                flag = true;
                            }
                           else 
                            { 

                                flag = IsFlipped(familyInstance, flipFacing);
                            }
                        }
                        else
                        {
                            flag = IsFlipped(familyInstance, flipFacing);

                        }



                    }
                    else if (side == "R")
                    {
                        if (connectionRotatedPlus)
                        {
                            if (angleFound > 0.0)
                            {
                                flag = true;
                            }
                            else
                            {
                                flag = IsFlipped(familyInstance, flipFacing);
                            }
                        }
                        else
                        {
                            flag = IsFlipped(familyInstance, flipFacing);

                        }



                    }
                    // Each flip call toggles the state and is guarded by the matching CanFlip
                    // property. AfterFlip runs only when the flip reports success, so the slope
                    // sign follows the geometry.
                    if (flag)
                    {
                        if (flipFacing)
                        {
                            if(familyInstance.CanFlipFacing)
                            { 
                                bool rr = familyInstance.flipFacing();
                                if(rr)
                                {
                                    AfterFlip(familyInstance);
                                }
                            }
                        }
                        else
                        {
                            if (familyInstance.CanFlipHand)
                            {
                                bool rr = familyInstance.flipHand();
                                if (rr)
                                {
                                    AfterFlip(familyInstance);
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
        /// Sets IsWorkPlaneFlipped to true when the family allows it and its flip-work-plane Yes/No
        /// parameter is on. This method never sets the value back to false.
        /// </summary>
        protected
       void FlipFamilyInstanceWorkPlane(Element relatedElement, FamilyInstance familyInstance)
        {

            try
            {
                if (familyInstance != null
                    && familyInstance.CanFlipWorkPlane
                    )
                {

                    if (IsFlipWorkPlaneNeeded(familyInstance))
                    { 

                    familyInstance.IsWorkPlaneFlipped = true;
                     }
                }

            }
            catch
            {

            }
        
        }

        /// <summary>
        /// Reads the flip-work-plane parameter from the instance or its type, and only an integer
        /// Yes/No value of 1 gives true. A missing parameter, a wrong type or an exception all give
        /// false.
        /// </summary>
        private bool IsFlipWorkPlaneNeeded(FamilyInstance familyInstance)
        {
            try
            {
                bool isType = false;
                Parameter parameterFamilyRotated = ElementInfoCS.GetParameter_InstanceOrType(familyInstance,
                    HangersManager.FlipWorkPlaneParameterName, ref isType);
                if (parameterFamilyRotated != null
                    && parameterFamilyRotated.StorageType == Autodesk.Revit.DB.StorageType.Integer
                    && parameterFamilyRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo
                    )
                {
                    double angle = parameterFamilyRotated.AsInteger();
                    if (angle == 1)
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
        /// Negates DeckSlope so a slope of 0.05 becomes -0.05, keeping the slope consistent with
        /// the mirrored geometry. Calling it twice restores the value, so it must run once per
        /// flip, and like the other edits it needs an open Revit transaction.
        /// </summary>
        public static void AfterFlip(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    Parameter p = ElementInfoCS.GetParameter(familyInstance, HangersManager.DeckSlope_ParameterName);
                    if (p != null)
                    {
                        double value = p.AsDouble();
                        value = -value;
                        p.Set(value);
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns false only when ConnectionRotated is a double angle below zero. Zero, a missing
        /// or mistyped parameter, and exceptions all count as plus.
        /// </summary>
        private bool isConnectionRotatedPlus(FamilyInstance familyInstance)
        {
            try
            {
                bool isType = false;
                Parameter parameterFamilyRotated = ElementInfoCS.GetParameter_InstanceOrType(familyInstance,
                   HangersManager.ConnectionRotated_ParameterName, ref isType);
                if (parameterFamilyRotated != null
                    && parameterFamilyRotated.StorageType == Autodesk.Revit.DB.StorageType.Double
                    && parameterFamilyRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle
                    )
                {
                    double aaa = parameterFamilyRotated.AsDouble();
                    if(aaa < 0)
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
        /// Gives the instance's left and right directions along the axis picked by flipFacing. Both
        /// stay XYZ.Zero on failure, which FlipFamilyInstance checks before matching.
        /// </summary>
        private void GetLeftRightDirection(FamilyInstance familyInstance, double angleFound,
            bool flipFacing, out XYZ leftDirection, out XYZ rightDirection)
        {
            leftDirection = XYZ.Zero;
            rightDirection = XYZ.Zero;
            try
            {
                bool isFlipped = IsFlipped(familyInstance, flipFacing);
                // On the facing axis the unflipped left is FacingOrientation, while on the hand
                // axis the unflipped left is the negated HandOrientation. Being flipped swaps left
                // and right in both cases.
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
        /// Reports FacingFlipped or HandFlipped according to the chosen axis, and false if reading
        /// it throws.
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
        /// Returns ConnectionRotated in Revit internal angle units, or 0 when it is absent or not a
        /// double angle. There is no try here, so lookup exceptions reach the caller.
        /// </summary>
        public static double GetConectionRotatedAngle(FamilyInstance familyInstance)
        {
            double aaa = 0;
            bool isType = false;
            Parameter parameterFamilyRotated = ElementInfoCS.GetParameter_InstanceOrType(familyInstance,
                HangersManager.ConnectionRotated_ParameterName, ref isType);
            if (parameterFamilyRotated != null
                && parameterFamilyRotated.StorageType == Autodesk.Revit.DB.StorageType.Double
                && parameterFamilyRotated.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.Angle
                )
            {
                aaa = parameterFamilyRotated.AsDouble();
            }
            return aaa;
        }

        /// <summary>
        /// Chooses the flip axis: facing when FamilyRotated is absent, not a double angle, or equal
        /// to zero by IsDoublesEqual. Any other value selects the hand axis.
        /// </summary>
        public static bool FlipFacingOrHand(FamilyInstance familyInstance)
        {
            bool flip = true;
            bool isType = false;
            Parameter parameterFamilyRotated = ElementInfoCS.GetParameter_InstanceOrType(familyInstance,
                HangersManager.FamilyRotated_ParameterName, ref isType);
            if (parameterFamilyRotated != null
                && parameterFamilyRotated.StorageType == StorageType.Double
                && parameterFamilyRotated.Definition.ParameterType == ParameterType.Angle
                )
            {
                double aaa = parameterFamilyRotated.AsDouble();
                if (!aaa.IsDoublesEqual(0))
                {
                    flip = false;
                }
            }
            return flip;
        }


        /// <summary>
        /// For a curve that is not horizontal, returns a vector that is perpendicular to the curve
        /// and lies in the vertical plane containing it. Horizontal curves and errors give null,
        /// which CorrectPoint turns into the Z axis.
        /// </summary>
        protected
        XYZ GetLineVector(Autodesk.Revit.DB.Curve curve, XYZ point)
        {

            try
            {
                if (!curve.IsHorizontal())
                {

                    var curveXYVector = curve.GetVectorOfCurve();
                    var curveRightXYVector = curveXYVector.GetCrossProduct(XYZ.BasisZ);
                    var curveUpVector = curveXYVector.GetCrossProduct(curveRightXYVector);
                    return curveUpVector;
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
            return null;
        }

        /// <summary>
        /// Moves the point by vectorOffset times offset, casts an unbound line along lineVector
        /// through it, and returns the lowest or highest intersection with the element. If the
        /// element is not hit, the original point is kept.
        /// </summary>
        protected
        XYZ CorrectPoint(XYZ point, Autodesk.Revit.DB.Element element, XYZ vectorOffset, double offset, XYZ lineVector,
            bool top)
        {

            XYZ pointOut = point;
            try
            {
                Document doc = element.Document;
                if (lineVector == null)
                {
                    lineVector = new XYZ(0, 0, 1);
                }
                XYZ f = point + vectorOffset * offset;
                Line g = MyGeometry.NewLineUnbound(doc.Application.Create, f, lineVector);
                List<PointAndElement> pp = null;
                MyGeometry.FindIntersectionsMethod(g, element, ref pp);
                // Hits are sorted by Z, so the first is the bottom and the last is the top. For
                // example, hits at z 1.0 and 1.5 with top set return the 1.5 hit.
                var ppppp = (from item in pp select new { item, z = item.Point.Z }).OrderBy(a => a.z)
                                                                                    .Select(a => new { a.z, a.item })
                                                                                    .ToList()
                                                                                    ;
                /// under is first - up is last
                var pointE = ppppp.First().item;
                if (top)
                {
                    pointE = ppppp.Last().item;
                }
                // Only a hit that carries a PlanarFace is accepted; otherwise the original point
                // is returned. A null or empty hit list makes First throw, which is logged, and
                // the original point is returned.
                PlanarFace pe = pointE.AdditionalData as PlanarFace;
                if (pe != null)
                {
                    return pointE.Point;
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" aaaa  ", exc);
            }
            return pointOut;
        }

        /// <summary>
        /// Overwrites both ref vectors with connector-based width and height directions, but only
        /// for MEP curves accepted by IfToGetWHFromConnectors. All other elements keep the vectors
        /// passed in.
        /// </summary>
        protected 
         void CorrectHeightAndOffsetVectorsForMEPCurves(Element element, ref XYZ heightVector, ref XYZ offsetVector)
        {
            try
            {
                if (element != null && element is MEPCurve)
                {
                    MEPCurve mep = element as MEPCurve;
                    if(mep != null)
                    { 
                        if (IfToGetWHFromConnectors(mep))
                        {
                           var mepCurveWHVectors = MepCurveWidthHeightVectors.GetMepCurveWHVectors(mep);
                            heightVector = mepCurveWHVectors.HeigthVector;
                            offsetVector = mepCurveWHVectors.WidthVector;

                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same selection as the method above, but returns the vectors object itself, or null for
        /// unsupported elements or on error.
        /// </summary>
        protected
        MepCurveWHVectors GetWHFromConnectors(Element element)
        {
            try
            {
                if (element != null && element is MEPCurve)
                {
                    MEPCurve mep = element as MEPCurve;
                    if (mep != null)
                    {
                        if (IfToGetWHFromConnectors(mep))
                        {
                            var mepCurveWHVectors = MepCurveWidthHeightVectors.GetMepCurveWHVectors(mep);
                            return mepCurveWHVectors;
                            

                        }
                    }
                }
            }
            catch { }

            return null;


        }

        /// <summary>
        /// Answers true for a duct whose shape is Rectangular and for any cable tray. Round and
        /// oval ducts, other MEP curves, null input and exceptions all answer false.
        /// </summary>
        public static bool IfToGetWHFromConnectors(MEPCurve mepCurve)
        {
            ConnectorProfileType headerType;
            try
            {
                if (mepCurve != null)
                {
                    if (mepCurve is Autodesk.Revit.DB.Mechanical.Duct)
                    {
                        headerType = MEPSystemUtilities.GetShape(mepCurve);
                        if (headerType == ConnectorProfileType.Rectangular)
                        {


                            return true;
                        }
                    }
                    else if (mepCurve is Autodesk.Revit.DB.Electrical.CableTray)
                    {
                        //cble tray
                        return true;

                    
                    }
                }
            }
            catch { }

            

            return false;
        }
    }
    /// <summary>
    /// Holds an ordered collection of insertion rules, each stored as a RulesListItem.
    /// </summary>
    public class RulesList
    {
        public List<RulesListItem> Rules;
    }


    /// <summary>
    /// Pairs a rule type with its mlCode string.
    /// </summary>
    public class RulesListItem
    {
        public ElementInserRulesType Rule;

        public string mlCode;
    }

}
