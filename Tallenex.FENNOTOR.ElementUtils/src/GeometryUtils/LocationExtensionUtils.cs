/*
 * Derives and edits the location lines of Revit elements. The recalculated getters raise the
 * location curve for casework and rebuild structural framing endpoint by endpoint; every other
 * curve is returned unchanged. The copy and split methods rewrite location curves and regenerate
 * the document so that later reads see the new geometry. Every method swallows exceptions and
 * returns null, false or nothing.
 */
using Tallenex.FENNOTOR.ElementUtils.ExtensionMethods;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
    public class LocationExtensionUtils
    {
        /// <summary>
        /// A null element throws on the first line and is caught, so it returns null like any other
        /// failure.
        /// </summary>
        public static Curve GetLocationCurveCurveRecalculated(Element element)
        {
            try
            {
                if (element.Category == null)
                    return null;
                var curve = element.GetLocationCurveCurve();

				// For casework, both endpoints are lifted by a parameter value read as a double.
				// For example, endpoints at Z 0 and 3 with a value of 2 become Z 2 and 5. If that
				// read or the new line fails, control falls through to the framing check.
				if (element.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Casework)
				{
					try
					{
						var depth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(element, (BuiltInParameter)(-1001364));

						XYZ point1 = CurveUtils.GetEndPoint(curve, 0);
						XYZ point2 = CurveUtils.GetEndPoint(curve, 1);

						return LineUtils.NewLineBound(point1.GetXYZWithZ(point1.Z + depth), point2.GetXYZWithZ(point2.Z + depth));
					}
					catch { }
				}

				// Only structural framing is rebuilt; every other category gets its location curve
				// exactly as read.
				if (element.Category.Id.IntOrLong() != GlobalConstantsCategories.StructuralFraming)
                    return curve;

                XYZ point = BeamUtils.RecalculateBeamPoint(element, CurveUtils.GetEndPoint(curve, 0));
                XYZ point3 = BeamUtils.RecalculateBeamPoint(element, CurveUtils.GetEndPoint(curve, 1));
                return LineUtils.NewLineBound(point, point3);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Works like GetLocationCurveCurveRecalculated, except that framing endpoints go through
        /// RecalculateBeamPointToBottomFace and a null element returns null without throwing.
        /// </summary>
        public static Curve GetLocationCurveCurveRecalculatedToBottom(Element element)
        {
            try
            {
                if (element?.Category == null)
                    return null;

				var curve = element.GetLocationCurveCurve();

				if (element.Category.Id.IntOrLong() ==  (long)BuiltInCategory.OST_Casework)
				{
					try
					{
						var depth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(element, (BuiltInParameter)(-1001364));

						XYZ point1 = CurveUtils.GetEndPoint(curve, 0);
						XYZ point2 = CurveUtils.GetEndPoint(curve, 1);

						return LineUtils.NewLineBound(point1.GetXYZWithZ(point1.Z + depth), point2.GetXYZWithZ(point2.Z + depth));
					}
					catch { }
				}

				if (element.Category.Id.IntOrLong() != GlobalConstantsCategories.StructuralFraming)
                    return curve;

                XYZ point0 = BeamUtils.RecalculateBeamPointToBottomFace(element, CurveUtils.GetEndPoint(curve, 0));
                XYZ point10 = BeamUtils.RecalculateBeamPointToBottomFace(element, CurveUtils.GetEndPoint(curve, 1));
                return LineUtils.NewLineBound(point0, point10);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

		/// <summary>
		/// Copies the element so that its location line's start lands on point1, then sets the
		/// copy's curve to run from point1 to point2. For example, a start at (0,0,0) and point1 at
		/// (5,2,0) copy the element by (5,2,0). The document is regenerated and the active view
		/// refreshed even when no copy was made.
		/// </summary>
		public static Element CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)
        {
            try
            {
                Element output = null;
                var doc = pipe.Document;
                var startPt = CurveUtils.GetEndPoint(pipe.GetLocationCurveCurve() as Line, 0);
                var vector = point1 - startPt;
                output = TransformationUtils.CopyElement(pipe, vector);

                if (output != null)
                {
                    var locationCurve = output.GetLocationCurve();
                    var line = LineUtils.NewLineBound(point1, point2);
                    locationCurve.Curve = line;
                }
                DocumentRefreshUtils.RegenerateWithRefreshActiveView(doc);
                return output;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Any failure, such as an element whose location is not a curve, leaves the element
        /// unchanged and is not reported.
        /// </summary>
        public static void ChangeLocationLine(Element element, XYZ point1, XYZ point2)
        {
            try
            {
                var line = LineUtils.NewLineBound(point1, point2);
                var locationCurve = element.Location as LocationCurve;
                locationCurve.Curve = line;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Splits a line-located element in two at point. Returns the new second piece, or null
        /// when nothing was split.
        /// </summary>
        public static Element SplitElement(Element element, XYZ point)
        {
            try
            {
                Element output = null;
                var doc = element.Document;

                // Pin split
                var curve = element.GetLocationCurveCurve();
                var startPt = CurveUtils.GetEndPoint(curve, 0);
                var endPt = CurveUtils.GetEndPoint(curve, 1);
                var midPt = ProjectionUtils.GetPointProjected(curve, point);

                // The point must lie within 0.001 of its projection on the curve, and that
                // projection must be more than 0.001 from both ends; otherwise nothing changes.
                // For example, with a line from (0,0,0) to (10,0,0) and point (4,0,0), the
                // original becomes (0,0,0)-(4,0,0) and the copy becomes (4,0,0)-(10,0,0).
                if (midPt.DistanceTo(point) < 0.001 && midPt.DistanceTo(startPt) > 0.001 && midPt.DistanceTo(endPt) > 0.001)
                {
                    // Update the element location
                    var line1 = element.GetLocationCurveCurve() as Line;
                    var locationCurve1 = element.GetLocationCurve();
                    if (line1 != null)
                    {
                        var newLine1 = LineUtils.NewLineBound(startPt, midPt);
                        locationCurve1.Curve = newLine1;

                        // Regenerating here makes the copy from the shortened element.
                        DocumentRefreshUtils.RegenerateDocument(doc);

                        //Copy the new element and create the second element...
                        var endVector = LineUtils.GetEndPoint(newLine1, 1) - LineUtils.GetEndPoint(newLine1, 0);
                        // The copy is offset by the first piece's length along the line. Its curve
                        // is set explicitly right after, so the offset only moves it before that
                        // reset.
                        output = TransformationUtils.CopyElement(element, endVector);

                        if (output != null)
                        {
                            var locationCurve = output.GetLocationCurve();
                            var newLine2 = LineUtils.NewLineBound(midPt, endPt);
                            locationCurve.Curve = newLine2;
                        }
                        else
                        {
                            // No copy was made, so the original gets its full length back.
                            locationCurve1.Curve = curve;
                        }

                        DocumentRefreshUtils.RegenerateDocument(doc);
                    }
                }
                return output;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// True only for a FamilySymbol whose family has no hosting behavior. Any other element, a
        /// missing family or an exception gives false.
        /// </summary>
        public static bool CheckIfFamilyIsPointBased(Element symbol)
        {
            bool output = false;
            try
            {
                var familySymbol = symbol as FamilySymbol;
                if (familySymbol != null)
                {
                    if (familySymbol.Family != null)
                    {
                        if (familySymbol.Family.GetFamilyHostingBehavior() == FamilyHostingBehavior.None)
                            output = true;
                    }
                }
            }
            catch { }
            return output;
        }
    }
}
