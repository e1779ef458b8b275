/*
 * Static helpers for Revit structural framing. They read a beam's section sizes from whichever
 * named or built-in parameter its instance or type carries, and turn justification and offset
 * parameters into shifted points and lines. They also create, rotate and move beams over openings
 * and curtain walls, and gather edges, faces and cut checks. Most readers walk a fixed list of
 * parameter names, instance before type or type before instance depending on the method, and
 * return 0 or null when nothing matches or an exception is caught. The opening workflow runs
 * Insert, then a symbol chooser, then _CreateBeam, a HostID write, _RotateBeam and _MoveBeam, all
 * of which edit the document and so need an open transaction.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.FENNOTOR.ElementUtils.CreateElementUtils;
using Tallenex.FENNOTOR.ElementUtils.GeometryUtils;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Comparers;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Application = Autodesk.Revit.ApplicationServices.Application;
using ElementUtilsNs = Tallenex.FENNOTOR.ElementUtils;
using Autodesk.Revit.DB.ExtensibleStorage;

using Element = Autodesk.Revit.DB.Element;
using Tallenex.FENNOTOR.ElementUtils.Properties;
using System.Diagnostics;
using Tallenex.FENNOTOR.ElementUtils;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class BeamUtils
    {
        /// <summary>
        /// Candidate names for section height, listed in the same order GetBeamH tries them on the
        /// instance; the list is public and mutable, and GetBeamHParameter passes it to the lookup
        /// helper as is.
        /// </summary>
        public static List<String> beamHParameters = new List<String>() { "h", "d", "H", "D" };
        /// <summary>
        /// Width names passed to GetBeamBParameter; GetBeamB itself tries only b and bf, so B and
        /// BF are reached only through this list.
        /// </summary>
        public static List<String> beamBParameters = new List<String>() { "b", "bf", "B", "BF" };
        #region static
        /// <summary>
        /// Настройка типа соединения в торцах
        /// </summary>
        /// <param name="fi">Балка</param>
        public static void DisallowJoins(FamilyInstance fi)
        {
            // End indices 0 and 1 are the two ends of the member; each call swallows its own
            // exceptions, so a failure at one end does not stop the other.
            try
            {
                DisallowJoin(fi, 0);
                DisallowJoin(fi, 1);
            }
            catch { }
        }

        /// <summary>
        /// Запрет соединения в указанном торце
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="end"></param>
        public static void DisallowJoin(FamilyInstance fi, int end)
        {
            try
            {
                // Checking first means DisallowJoinAtEnd is only called on an end that still
                // allows joins; any exception is dropped and leaves that end as it was.
                if (StructuralFramingUtils.IsJoinAllowedAtEnd(fi, end))
                {
                    StructuralFramingUtils.DisallowJoinAtEnd(fi, end);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the value of the parameter found by GetBeamParameter_b_true in internal units; a
        /// null beam, a missing parameter or any exception all give 0, so a caller cannot tell an
        /// absent parameter from a zero value.
        /// </summary>
        public static double GetBeam_b_true(Element oBeam)
        {
            try
            {
                if (oBeam != null)
                {
                    Parameter Beam_b_true_Parameter = GetBeamParameter_b_true(oBeam);
                    if (Beam_b_true_Parameter != null)
                    {
                        return Beam_b_true_Parameter.AsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeam_b_true. Не удалось получить параметр b_Тrue c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Looks for b_True on the instance first and only then on its type, so an instance value
        /// shadows the type value; any exception is logged and null is returned.
        /// </summary>
        public static Parameter GetBeamParameter_b_true(Element oBeam)
        {
            Parameter Beam_b_true = null;
            try
            {
                if (oBeam != null)
                {
                    Beam_b_true = ParameterUtilsAc.GetParameter(oBeam, "b_True");
                    if (Beam_b_true == null)
                    {
                        // The type is consulted only after the instance lookup came back null.
                        ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                        if (BeamType != null)
                        {
                            Beam_b_true = ParameterUtilsAc.GetParameter(BeamType, "b_True");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Beam_b_true = null;
                Debug.WriteLine("BeamUtils.GetBeamParameter_b_true. Не удалось получить параметр b_Тrue c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return Beam_b_true;
        }



        public static bool isBeam(FamilyInstance beam)
        {
            // Accepts an instance only when it has a curve location, belongs to Structural Framing
            // and is typed as beam, brace or column; each failed check returns false at once, and
            // the argument itself must not be null.
            if (beam.Location == null)
            {
                return false;
            }
            else if (!(beam.Location is LocationCurve))
            {
                return false;
            }
            else if (beam.Category == null)
            {
                return false;
            }
            else if (beam.Category.Id.IntOrLong() != (long)BuiltInCategory.OST_StructuralFraming)//для API точно будет это свойство -- -2001320L
            {
                return false;
            }
            else if (beam.StructuralType != StructuralType.Beam && beam.StructuralType != StructuralType.Brace && beam.StructuralType != StructuralType.Column)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool IsIBeam(FamilyInstance beam)
        {
            // True only when the type's Profile text is exactly IBeam, with that case, and both FM
            // tf and tw read as non-zero; any exception, including one from beam.Symbol on a null
            // beam, yields false.
            try
            {
                string profile = ParameterUtilsAc.GetParameterValueString(beam?.Symbol, "Profile");
                double tf = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(beam.Symbol, "FM tf");
                double tw = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(beam.Symbol, "tw");
                return profile == "IBeam" && !DoubleUtilities.IsDoublesEqual(tf, 0) && !DoubleUtilities.IsDoublesEqual(tw, 0);
            }
            catch { }
            return false;
        }

        public static bool IsIBeamByProfile(FamilyInstance beam)
        {
            try
            {
                // The Profile text is lower-cased before the comparison, so IBEAM or Ibeam also
                // match; no flange or web thickness is checked here, and a null result from the
                // lookup compares unequal and gives false.
                return (ParameterUtilsAc.GetParameterValueString(beam?.Symbol, "Profile"))?.ToLower() == "ibeam";
            }
            catch { }
            return false;
        }

        public static double Angle(FamilyInstance oBeam1, FamilyInstance oBeam2)
        {
            // Takes each beam's location curve and hands the pair to AngleUtils.CurveAngle; no
            // null or shape checks are made here.
            Autodesk.Revit.DB.Curve curve1 = LocationUtils.GetLocationCurveCurve(oBeam1);
            Autodesk.Revit.DB.Curve curve2 = LocationUtils.GetLocationCurveCurve(oBeam2);
            return AngleUtils.CurveAngle(curve1, curve2);
        }

        public static double GetBeamH(Element oBeam)
        {
            // Tries h, d, H, D on the instance, then the same four names on the type, and returns
            // the first hit's double value, or 0. This narrow search differs from GetH, which uses
            // the private overload with a longer name list and type-first order, so the two can
            // disagree for the same beam.
            try
            {
                Parameter H = null;
                if (oBeam != null)
                {
                    H = ParameterUtilsAc.GetParameter(oBeam, "h");
                    if (H != null)
                    {
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "d");
                    if (H != null)
                    {
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "H");
                    if (H != null)
                    {
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "D");
                    if (H != null)
                    {
                        return H.AsDouble();
                    }
                    // Type parameters are read only after all four instance names miss.
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        H = ParameterUtilsAc.GetParameter(BeamType, "h");
                        if (H != null)
                        {
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "d");
                        if (H != null)
                        {
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "H");
                        if (H != null)
                        {
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "D");
                        if (H != null)
                        {
                            return H.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamH. Не удалось получить габарит h/d/H/D c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        private static double GetBeamH(Element oBeam, out Parameter hParameter, out bool isFromTypeParameter)
        {
            // Type-first search behind GetH, GetHParameter and their flag overloads. The flag
            // starts true so every early return inside the type block reports a type source; the
            // out parameter carries the hit so a caller can later write to the same parameter it
            // read.
            isFromTypeParameter = true;
            hParameter = null;
            try
            {
                Parameter H = null;
                if (oBeam != null)
                {
                    string propNameH = "";
                    // A family may name its own height parameter in FM SC Height Parameter Name.
                    // If that value can't be read, the search goes on with an empty name, which
                    // skips the lookups guarded by IsNullOrWhiteSpace.
                    try
                    {
                        object value = ParameterUtilsAc.GetParameterValueInstaceOrType(oBeam, "FM SC Height Parameter Name");
                        if (value != null) { propNameH = value.ToString(); }
                    }
                    catch { }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        if (!string.IsNullOrWhiteSpace(propNameH))
                        {
                            H = ParameterUtilsAc.GetParameter(BeamType, propNameH);
                            if (H != null)
                            {
                                hParameter = H;
                                return H.AsDouble();
                            }
                        }
                        H = ParameterUtilsAc.GetParameter(oBeam, propNameH);
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "h");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "d");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "H");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "D");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        // The built-in common section height comes after the short names h, d, H
                        // and D, so a type carrying both gets the short name's value.
                        H = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "height");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "Height");
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                    }
                    // From here on hits are instance parameters and the flag is false, except for
                    // the built-in height read from the type just below, which sets it back to
                    // true.
                    isFromTypeParameter = false;
                    if (!string.IsNullOrWhiteSpace(propNameH))
                    {
                        H = ParameterUtilsAc.GetParameter(oBeam, propNameH);
                        if (H != null)
                        {
                            hParameter = H;
                            return H.AsDouble();
                        }
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "h");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "d");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "H");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "D");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                    if (H != null)
                    {
                        isFromTypeParameter = true;
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "height");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "Height");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    // The German spellings are tried only on the instance.
                    H = ParameterUtilsAc.GetParameter(oBeam, "höhe");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "Höhe");
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                    // Last resort: the display label of the built-in common height, looked up by
                    // name on the instance, so whether it matches depends on the language of the
                    // Revit session.
                    string nameLabel = LabelUtils.GetLabelFor(BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                    H = ParameterUtilsAc.GetParameter(oBeam, nameLabel);
                    if (H != null)
                    {
                        hParameter = H;
                        return H.AsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamH. Не удалось получить габарит h/d/H/D c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        public static double GetBeamB(Element oBeam)
        {
            // Instance b, then instance bf, then type b and bf; the first one found wins, and 0 is
            // returned if none is found or on error. Unlike GetB, it ignores B, the custom width
            // name and the built-in common width.
            try
            {
                if (oBeam != null)
                {
                    Parameter B = ParameterUtilsAc.GetParameter(oBeam, "b");
                    if (B != null)
                    {
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "bf");
                    if (B != null)
                    {
                        return B.AsDouble();
                    }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        B = ParameterUtilsAc.GetParameter(BeamType, "b");
                        if (B != null)
                        {
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "bf");
                        if (B != null)
                        {
                            return B.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamB. Не удалось получить габарит b/bf c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// вернем ширину и флаг, что параметр с типа, а при неудаче параметр с экземпляра
        /// </summary>
        /// <param name="oBeam"></param>
        /// <param name="bParameter"></param>
        /// <returns></returns>
        public static double GetBeamB(Element oBeam, out Parameter bParameter, out bool isFromTypeParameter)
        {
            // Same flag rule as the height overload: true throughout the type block, false
            // afterwards, except for the built-in common width read from the type.
            isFromTypeParameter = true;
            bParameter = null;
            try
            {
                Parameter B = null;
                if (oBeam != null)
                {
                    string propNameB = "";
                    try
                    {
                        // The optional custom width name comes from FM SC Width Parameter Name on
                        // the instance or its type; it is tried first on the type.
                        object value = ParameterUtilsAc.GetParameterValueInstaceOrType(oBeam, "FM SC Width Parameter Name");
                        if (value != null) { propNameB = value.ToString(); }
                    }
                    catch { }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        if (!string.IsNullOrWhiteSpace(propNameB))
                        {
                            B = ParameterUtilsAc.GetParameter(BeamType, propNameB);
                            if (B != null)
                            {
                                bParameter = B;
                                return B.AsDouble();
                            }
                        }
                        B = ParameterUtilsAc.GetParameter(oBeam, propNameB);
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "b");
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "bf");
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        // The type block also tries B, which the instance block further down does
                        // not.
                        B = ParameterUtilsAc.GetParameter(BeamType, "B");
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "width");
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "Width");
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                    }
                    isFromTypeParameter = false;
                    if (!string.IsNullOrWhiteSpace(propNameB))
                    {
                        B = ParameterUtilsAc.GetParameter(oBeam, propNameB);
                        if (B != null)
                        {
                            bParameter = B;
                            return B.AsDouble();
                        }
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "b");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "bf");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);
                    if (B != null)
                    {
                        isFromTypeParameter = true;
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "width");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "Width");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "breite");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "Breite");
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                    // Final fallback: the localized label of the built-in common width, matched by
                    // name on the instance.
                    string nameLabel = LabelUtils.GetLabelFor(BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);
                    B = ParameterUtilsAc.GetParameter(oBeam, nameLabel);
                    if (B != null)
                    {
                        bParameter = B;
                        return B.AsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamB. Не удалось получить габарит b/bf c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        public static double GetBeamTF(Element oBeam, out Parameter bParameter)
        {
            // Returns the first of tw, t and tf found on the type, then the same names on the
            // instance, with the hit in the out parameter. Because of this order, a family
            // carrying both tw and tf yields tw.
            bParameter = null;
            try
            {
                Parameter tf = null;
                if (oBeam != null)
                {
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        tf = ParameterUtilsAc.GetParameter(BeamType, "tw");
                        if (tf != null)
                        {
                            bParameter = tf;
                            return tf.AsDouble();
                        }
                        tf = ParameterUtilsAc.GetParameter(BeamType, "t");
                        if (tf != null)
                        {
                            bParameter = tf;
                            return tf.AsDouble();
                        }
                        tf = ParameterUtilsAc.GetParameter(BeamType, "tf");
                        if (tf != null)
                        {
                            bParameter = tf;
                            return tf.AsDouble();
                        }
                    }
                    tf = ParameterUtilsAc.GetParameter(oBeam, "tw");
                    if (tf != null)
                    {
                        bParameter = tf;
                        return tf.AsDouble();
                    }
                    tf = ParameterUtilsAc.GetParameter(oBeam, "t");
                    if (tf != null)
                    {
                        bParameter = tf;
                        return tf.AsDouble();
                    }
                    tf = ParameterUtilsAc.GetParameter(oBeam, "tf");
                    if (tf != null)
                    {
                        bParameter = tf;
                        return tf.AsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamB. Не удалось получить габарит b/bf c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Получим параметр высоты ригеля
        /// </summary>
        /// <param name="oBeam">ригель</param>
        /// <returns></returns>
        public static Parameter GetBeamHParameter(Element oBeam)
        {
            // The whole height name list goes to the helper in one call.
            return ParameterUtilsAc.GetParameter(oBeam, beamHParameters);
        }

        /// <summary>
        /// Получим параметр ширины ригеля
        /// </summary>
        /// <param name="oBeam">ригель</param>
        /// <returns></returns>
        public static Parameter GetBeamBParameter(Element oBeam)
        {
            // Uses beamBParameters, which also includes B and BF, unlike GetBeamB.
            return ParameterUtilsAc.GetParameter(oBeam, beamBParameters);
        }

        public static void SetBeamH(Element oBeam, double valueAPI)
        {
            // Writes valueAPI, in Revit internal units, to the first of h, d, H, D on the
            // instance, else on the type; only one parameter is set. Writing a type parameter
            // changes every instance of that type. If no name matches, nothing is written and
            // nothing is reported; exceptions from Set are only logged.
            try
            {
                Parameter H = null;
                if (oBeam != null)
                {
                    H = ParameterUtilsAc.GetParameter(oBeam, "h");
                    if (H != null)
                    {
                        H.Set(valueAPI);
                        return;
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "d");
                    if (H != null)
                    {
                        H.Set(valueAPI);
                        return;
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "H");
                    if (H != null)
                    {
                        H.Set(valueAPI);
                        return;
                    }
                    H = ParameterUtilsAc.GetParameter(oBeam, "D");
                    if (H != null)
                    {
                        H.Set(valueAPI);
                        return;
                    }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        H = ParameterUtilsAc.GetParameter(BeamType, "h");
                        if (H != null)
                        {
                            H.Set(valueAPI);
                            return;
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "d");
                        if (H != null)
                        {
                            H.Set(valueAPI);
                            return;
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "H");
                        if (H != null)
                        {
                            H.Set(valueAPI);
                            return;
                        }
                        H = ParameterUtilsAc.GetParameter(BeamType, "D");
                        if (H != null)
                        {
                            H.Set(valueAPI);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.SetBeamH. Не удалось получить габарит h/d/H/D c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return;
        }

        public static void SetBeamB(Element oBeam, double valueAPI)
        {
            // Same write pattern for width, but with the names b and bf only, instance first, then
            // type.
            try
            {
                Parameter B = null;
                if (oBeam != null)
                {
                    B = ParameterUtilsAc.GetParameter(oBeam, "b");
                    if (B != null)
                    {
                        B.Set(valueAPI);
                        return;
                    }
                    B = ParameterUtilsAc.GetParameter(oBeam, "bf");
                    if (B != null)
                    {
                        B.Set(valueAPI);
                        return;
                    }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        B = ParameterUtilsAc.GetParameter(BeamType, "b");
                        if (B != null)
                        {
                            B.Set(valueAPI);
                            return;
                        }
                        B = ParameterUtilsAc.GetParameter(BeamType, "bf");
                        if (B != null)
                        {
                            B.Set(valueAPI);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamB. Не удалось установить габарит b/bf. Возможная ошибка: " + ex.StackTrace);
            }
            return;
        }


        /// <summary>
        /// Функция перемещения точки с проверками на избежание проблем, например на Tee и других семействах с плоскостью нуля (не как 0, 0 на плане, а как вертикальная координата нуль, когда горизонтальные сечения лежат в минусах)
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static XYZ RecalculateBeamPoint(Element element, XYZ point)
        {
            // Moves point from the location line to the top edge of the section, using the
            // type-first GetH and GetB sizes with the top and side coefficients. A missing
            // cross-section basis or a size under 0.001 returns the point unmoved; an exception
            // returns null, so callers must handle both outcomes.
            try
            {
                XYZ vectorX = null;
                XYZ vectorY = null;
                VectorUtils.GetVectorsOfElementCrossSection(element, ref vectorX, ref vectorY);
                if (vectorX == null || vectorY == null)
                {
                    return point;
                }
                double h = GetH(element);
                double b = GetB(element);
                // Sizes that came back as 0 because no parameter matched fall under 0.001, so the
                // point passes through instead of being moved by a zero-size section.
                if (h < 0.001 || b < 0.001)
                {
                    return point;
                }
                double coeffh = GetBeamTopZDirectionMoveCoef(element);
                double coeffb = GetBeamSideMoveCoef(element);
                return RecalculatePointForBeamLocation(element, point, vectorX, vectorY, h, b, coeffh, coeffb, false);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("RecalculateBeamPoint. В ходе смещения точки для балки с экземпляра или с типоразмера возникла ошибка. Возможная ошибка: " + ex.StackTrace);
            }
            return null;
        }

        public static XYZ RecalculateBeamPointOnCenter(Element element, XYZ point)
        {
            // Same as RecalculateBeamPoint but with the centre coefficient, which is half a unit
            // below the top coefficient in every case; for h = 0.6 the shift along the section's
            // vertical axis is 0.3 smaller.
            try
            {
                XYZ vectorX = null;
                XYZ vectorY = null;
                VectorUtils.GetVectorsOfElementCrossSection(element, ref vectorX, ref vectorY);
                if (vectorX == null || vectorY == null)
                {
                    return point;
                }
                double h = GetH(element);
                double b = GetB(element);
                if (h < 0.001 || b < 0.001)
                {
                    return point;
                }
                double coeffh = GetBeamTopZDirectionMoveCoefToCenter(element);
                double coeffb = GetBeamSideMoveCoef(element);
                return RecalculatePointForBeamLocation(element, point, vectorX, vectorY, h, b, coeffh, coeffb, false);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("RecalculateBeamPoint. В ходе смещения точки для балки с экземпляра или с типоразмера возникла ошибка. Возможная ошибка: " + ex.StackTrace);
            }
            return null;
        }

        public static XYZ RecalculateBeamPoint(Element element, XYZ point, XYZ vectorX, XYZ vectorY)
        {
            // Starts from the centre point and then steps half a dimension along vectorY. The
            // centre itself is computed with vectors read from the element, not with the ones
            // passed in; the passed vectors only set the final step.
            try
            {
                if (vectorX == null || vectorY == null)
                {
                    return point;
                }
                double h = GetH(element);
                double b = GetB(element);
                if (h < 0.001 || b < 0.001)
                {
                    return point;
                }

                XYZ centerPoint = RecalculateBeamPointOnCenter(element, point);
                //центральную точку сдвинем на пол ширины профиля ригеля в напрвавление высоты, допустим до низу
                double newLen = h;
                // If vectorY lies along the facing orientation in either sense, the step uses half
                // of b, otherwise half of h. Example: h = 0.5, b = 0.3 and a unit vectorY not
                // along facing gives centre + 0.25·vectorY. vectorY is not normalized here, so its
                // length scales the step.
                if (VectorUtils.IsVectorsEqualAnySide(vectorY, VectorUtils.GetFacingOrientation(element))) //тут считаем ша ширины
                {
                    newLen = b;
                }
                return centerPoint + vectorY * newLen / 2;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RecalculateBeamPoint. В ходе смещения точки для балки с экземпляра или с типоразмера возникла ошибка. Возможная ошибка: " + ex.StackTrace);
            }
            return null;
        }

        public static XYZ RecalculateBeamPointToBottomFace(Element element, XYZ point)
        {
            // Bottom-edge variant; unlike the top and centre variants, it reads sizes with
            // GetBeamH and GetBeamB, which know only h/d/H/D and b/bf and check the instance
            // first, so a section named otherwise returns the point unmoved.
            try
            {
                XYZ vectorX = null;
                XYZ vectorY = null;
                VectorUtils.GetVectorsOfElementCrossSection(element, ref vectorX, ref vectorY);
                if (vectorX == null || vectorY == null)
                {
                    return point;
                }
                double h = GetBeamH(element);
                double b = GetBeamB(element);
                if (h < 0.001 || b < 0.001)
                {
                    return point;
                }
                // When the element has Y_JUSTIFICATION, the bottom coefficient is exactly 1 below
                // the top one for each justification value, so top and bottom results for the same
                // h differ by h along the rotated section axis.
                double coeffh = GetBeamBottomZDirectionMoveCoef(element);
                double coeffb = GetBeamSideMoveCoef(element);
                return RecalculatePointForBeamLocation(element, point, vectorX, vectorY, h, b, coeffh, coeffb, false);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("RecalculateBeamPoint. В ходе смещения точки для балки с экземпляра или с типоразмера возникла ошибка. Возможная ошибка: " + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Builds a 2D offset in the section plane and rotates it by the cross-section rotation:
        /// before rotation it is (b·coeffb − yOffset) along vectorX and h·coeffh along vectorY, and
        /// zOffset is added afterwards along the rotated vertical. Every caller in this file passes
        /// setAngleToZero as false.
        /// </summary>
        private static XYZ RecalculatePointForBeamLocation(Element element, XYZ point, XYZ vectorX, XYZ vectorY, double h, double b, double coeffh, double coeffb, bool setAngleToZero = false)
        {
            // The stored rotation is negated, so the formulas below turn the offset in the
            // opposite sense to the parameter value.
            double currentAngle = -ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
            if (setAngleToZero)
            {
                currentAngle = 0;
            }
            double zOffset = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.Z_OFFSET_VALUE);
            double yOffset = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.Y_OFFSET_VALUE);
            int justification = ParameterUtilsAc.GetParameterValueAsInteger(element, BuiltInParameter.Z_JUSTIFICATION, 0);

            // Example: angle 0, b = 0.3, coeffb = 0, yOffset = 0, h = 0.5, coeffh = 0.5 gives x =
            // 0, y = 0.25. With the parameter at −π/2, currentAngle is π/2, so x = 0.25 and y = 0,
            // and the same lift now runs along vectorX.
            double x = (b * coeffb - yOffset) * Math.Cos(currentAngle) + h * coeffh * Math.Sin(currentAngle);
            double y = h * coeffh * Math.Cos(currentAngle) - (b * coeffb - yOffset) * Math.Sin(currentAngle);

            // zOffset is spread over the rotated axes, sin onto x and cos onto y; at angle 0, a
            // zOffset of 0.1 simply adds 0.1 to y.
            if (!DoubleUtilities.IsDoublesEqual(zOffset, 0))
            {
                x = x + zOffset * Math.Sin(currentAngle);
                y = y + zOffset * Math.Cos(currentAngle);
            }
            // The vectors are normalized only here, so the offsets above are lengths in model
            // units whatever the lengths of the input vectors.
            vectorX = vectorX.Normalize();
            vectorY = vectorY.Normalize();
            return point + vectorX * x + vectorY * y;
        }

        /// <summary>
        /// принимает на вход элемент, который является балкой
        /// возвращает коэффициент смещения точки в направлении Z для центральной точки для вычисления верхнего ребра балки
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static double GetBeamTopZDirectionMoveCoef(Element e)
        {
            // Maps Z_JUSTIFICATION to the number of section heights the point moves: 1 or 2 give
            // 1/2, 0 gives 0, any other value gives 1. An element without a Y_JUSTIFICATION
            // parameter gets 0 even when Z_JUSTIFICATION exists.
            double coeffh = 0;
            if (ParameterUtilsAc.GetParameter(e, BuiltInParameter.Y_JUSTIFICATION) != null)
            {
                int justification = ParameterUtilsAc.GetParameterValueAsInteger(e, BuiltInParameter.Z_JUSTIFICATION, 0);
                if (justification == 1 || justification == 2)
                {
                    coeffh = 1.0 / 2;
                }
                else if (justification == 0)
                {
                    coeffh = 0;
                }
                else
                {
                    coeffh = 1;
                }
            }
            return coeffh;
        }

        public static double GetBeamTopZDirectionMoveCoefToCenter(Element e)
        {
            // Centre variant: each result is the top coefficient minus 1/2, so 1 or 2 give 0, 0
            // gives −1/2 and other values give 1/2, under the same Y_JUSTIFICATION gate.
            double coeffh = 0;
            if (ParameterUtilsAc.GetParameter(e, BuiltInParameter.Y_JUSTIFICATION) != null)
            {
                int justification = ParameterUtilsAc.GetParameterValueAsInteger(e, BuiltInParameter.Z_JUSTIFICATION, 0);
                if (justification == 1 || justification == 2)
                {
                    coeffh = 0;
                }
                else if (justification == 0)
                {
                    coeffh = -1.0 / 2;
                }
                else
                {
                    coeffh = 1.0 / 2;
                }
            }
            return coeffh;
        }

        /// <summary>
        /// принимает на вход элемент, который является балкой
        /// возвращает коэффициент смещения точки в направлении Z для центральной точки для вычисления нижнего ребра балки
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private static double GetBeamBottomZDirectionMoveCoef(Element e)
        {
            // Bottom variant: each result is the top coefficient minus 1, so 1 or 2 give −1/2, 0
            // gives −1 and other values give 0. There is no Y_JUSTIFICATION gate, so an element
            // without that parameter still gets a value from Z_JUSTIFICATION.
            double coeffh = 0;
            int justification = ParameterUtilsAc.GetParameterValueAsInteger(e, BuiltInParameter.Z_JUSTIFICATION, 0);
            if (justification == 1 || justification == 2)
            {
                coeffh = -1.0 / 2;
            }
            else if (justification == 0)
            {
                coeffh = -1;
            }
            else
            {
                coeffh = 0;
            }
            return coeffh;
        }

        public static double GetBeamSideMoveCoef(Element e)
        {
            // Horizontal shift in widths from Y_JUSTIFICATION: 1 or 2 give 0, 3 gives −1/2 and any
            // other value gives 1/2; no parameter gives 0. Example: b = 0.3 with value 3 moves x
            // by −0.15 before yOffset and the rotation are applied.
            double coeffb = 0;
            if (ParameterUtilsAc.GetParameter(e, BuiltInParameter.Y_JUSTIFICATION) != null)
            {
                int justification = ParameterUtilsAc.GetParameterValueAsInteger(e, BuiltInParameter.Y_JUSTIFICATION, 0);
                if (justification == 1 || justification == 2)
                {
                    coeffb = 0;
                }
                else if (justification == 3)
                {
                    coeffb = -1.0 / 2;
                }
                else
                {
                    coeffb = 1.0 / 2;
                }
            }
            return coeffb;
        }

        public static Line GetTopBoundLine(Application oApplication, FamilyInstance beam)
        {
            // Returns the straight location line raised by the vertical justification offset, or
            // null when the location is not a Line or any exception occurs; arcs and other curves
            // give null.
            try
            {
                if (beam.Location == null)
                {
                    return null;
                }
                Location location = beam.Location;
                if (!(location is LocationCurve))
                {
                    return null;
                }
                LocationCurve curve = location as LocationCurve;
                if (!(curve.Curve is Line))
                {
                    return null;
                }
                Line lineIn = curve.Curve as Line;
                XYZ p1 = LineUtils.GetEndPoint(lineIn, 0);
                XYZ p2 = LineUtils.GetEndPoint(lineIn, 1);

                double zOffset = 0;
                double H = GetBeamH(beam);
                int justification = ParameterUtilsAc.GetParameter(beam, BuiltInParameter.BEAM_V_JUSTIFICATION).AsInteger();
                // Offset by justification value: 0 adds nothing, 1 adds half of H, 2 adds the full
                // H, and 3 takes the other-justification parameter; any other value leaves 0.
                // Example: H = 0.5 with value 1 raises both ends by 0.25.
                switch (justification)
                {
                    case 0: zOffset = 0; break;
                    case 1: zOffset = H / 2; break;
                    case 2: zOffset = H; break;
                    case 3:
                        Parameter z_dist = ParameterUtilsAc.GetParameter(beam, BuiltInParameter.BEAM_V_JUSTIFICATION_OTHER_VALUE);
                        if (z_dist != null)
                        {
                            zOffset = z_dist.AsDouble();
                            double angle = AngleUtils.GetAngleWithHorizontalPlain(beam);
                            if (Math.Abs(angle) > 0.001)
                            {
                                // For an inclined beam the vertical value is divided by the cosine
                                // of its angle to the horizontal plane: 0.2 at 30° becomes about
                                // 0.231.
                                zOffset = zOffset / Math.Cos(angle);
                            }
                        }
                        break;
                }
                Line newLine = LineUtils.NewLineBound(new XYZ(p1.X, p1.Y, p1.Z + zOffset), new XYZ(p2.X, p2.Y, p2.Z + zOffset));
                // When the section is rotated, the raised line is corrected against the actual
                // solid: a vertical unbound line through its middle is intersected with the beam
                // and the nearest hit decides the shift.
                if (Math.Abs(ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE)) > 0.001)
                {
                    XYZ midPoint = LineUtils.GetLineMiddle(newLine);
                    Line lineVertical = LineUtils.NewLineUnbound(midPoint, new XYZ(0, 0, 1));
                    List<Face> faces = null;
                    // Each hit is paired with its distance to the midpoint and the closest is
                    // kept; with no hits the result is null.
                    var distAndPoint = IntersectionUtils.GetIntersections(lineVertical, beam, ref faces).Select(point => new { point = point, dist = midPoint.DistanceTo(point) }).OrderBy(b => b.dist).Select(b => new { dist = b.dist, point = b.point }).FirstOrDefault();
                    XYZ p1New = null;
                    XYZ p2New = null;
                    // A hit below the middle moves both ends down by that distance plus 0.001; a
                    // hit at or above it moves them up by the distance plus 0.001; with no hit the
                    // line only rises by 0.001. Example: the nearest hit 0.05 below gives a shift
                    // of −0.051.
                    if (distAndPoint != null && distAndPoint.point != null && midPoint.Z - distAndPoint.point.Z > 0)
                    {
                        p1New = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z - (distAndPoint.dist + 1.0 / 1000));
                        p2New = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z - (distAndPoint.dist + 1.0 / 1000));
                    }
                    else if (distAndPoint != null)
                    {
                        p1New = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z + (distAndPoint.dist + 1.0 / 1000));
                        p2New = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z + (distAndPoint.dist + 1.0 / 1000));
                    }
                    else
                    {
                        p1New = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z + 1.0 / 1000);
                        p2New = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z + 1.0 / 1000);
                    }
                    newLine = LineUtils.NewLineBound(p1New, p2New);
                }
                return newLine;
            }
            catch (Exception ex) 
            {
                Debug.WriteLine("GetTopBoundLine. Не удалось получить линию оси. Возможная ошибка: " + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Функция определения ширины и высоты поперечного сечения для базовых девальвированных правилом конкретных семейств
        /// </summary>
        /// <param name="oFamilyInstance"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double Width, ref double Height)
        {
            // Fills Width and Height from the instance's rough width and height, falling back to
            // plain width and height when the rough one is missing or 0. It then repeats both
            // steps on the type when a result is still below 0.001. Parameters that are not
            // double-typed are ignored, so the ref values keep what was passed in.
            Parameter userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
            Parameter userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
            if (userWidth == null || (userWidth != null && DoubleUtilities.IsDoublesEqual(userWidth.AsDouble(), 0)))
            {
                userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_WIDTH_PARAM);
            }
            if (userHeight == null || (userHeight != null && DoubleUtilities.IsDoublesEqual(userHeight.AsDouble(), 0)))
            {
                userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_HEIGHT_PARAM);
            }
            if (userWidth != null && userWidth.StorageType == StorageType.Double)
            {
                Width = userWidth.AsDouble();
            }
            if (userHeight != null && userHeight.StorageType == StorageType.Double)
            {
                Height = userHeight.AsDouble();
            }

            if (oFamilyInstance.Symbol != null)
            {
                if (Math.Abs(Width) < 0.001)
                {
                    userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
                    if (userWidth == null || (userWidth != null && DoubleUtilities.IsDoublesEqual(userWidth.AsDouble(), 0)))
                    {
                        userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_WIDTH_PARAM);
                    }
                    if (userWidth != null && userWidth.StorageType == StorageType.Double)
                    {
                        Width = userWidth.AsDouble();
                    }
                }
                if (Math.Abs(Height) < 0.001)
                {
                    userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
                    if (userHeight == null || (userHeight != null && DoubleUtilities.IsDoublesEqual(userHeight.AsDouble(), 0)))
                    {
                        userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                    }
                    if (userHeight != null && userHeight.StorageType == StorageType.Double)
                    {
                        Height = userHeight.AsDouble();
                    }
                }
            }
            // The name search runs only when the last parameter tried is null, not when it exists
            // with value 0; it then overwrites Width or Height, with 0 if no name matches.
            if (userWidth == null) { Width = GetWidthByName(oFamilyInstance); }
            if (userHeight == null) { Height = GetHeightByName(oFamilyInstance); }
        }

        public static double GetWidthByName(FamilyInstance oFamilyInstance)
        {
            // Candidate names come from the semicolon-separated mlWidth resource; every name is
            // tried on the instance before any is tried on the type, and only double-typed hits
            // count.
            string[] sTitles = Resources.mlWidth.Split(';');
            Parameter userWidth = null;
            //сначала проверяем, что у экземпляра есть параметры
            foreach (var sTitle in sTitles)
            {
                userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance, sTitle);
                if (userWidth != null && userWidth.StorageType == StorageType.Double)
                {
                    return userWidth.AsDouble();
                }
            }
            //если ничего не нашли у экземпляра, проверяем типоразмер
            foreach (var sTitle in sTitles)
            {
                userWidth = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, sTitle);
                if (userWidth != null && userWidth.StorageType == StorageType.Double)
                {
                    return userWidth.AsDouble();
                }
            }
            return 0;
        }

        public static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            // Same two-pass search for height, using the mlHeight resource.
            string[] sTitles = Resources.mlHeight.Split(';');
            Parameter userHeight = null;
            //сначала проверяем, что у экземпляра есть параметры
            foreach (var sTitle in sTitles)
            {
                userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance, sTitle);
                if (userHeight != null && userHeight.StorageType == StorageType.Double)
                {
                    return userHeight.AsDouble();
                }
            }
            //если ничего не нашли у экземпляра, проверяем типоразмер
            foreach (var sTitle in sTitles)
            {
                userHeight = ParameterUtilsAc.GetParameter(oFamilyInstance.Symbol, sTitle);
                if (userHeight != null && userHeight.StorageType == StorageType.Double)
                {
                    return userHeight.AsDouble();
                }
            }
            return 0;
        }

        public static double GetBeamBTransformed(Element oBeam)
        {
            double resultValue = 0;
            // Returns GetBeamB when the flag from GetBeamTransformedWay is true and GetBeamH
            // otherwise; for an ordinary beam rotated by 90°, the width therefore comes from the
            // height parameters.
            bool isWayTransformed = GetBeamTransformedWay(oBeam);
            try
            {
                if (isWayTransformed)
                {
                    resultValue = GetBeamB(oBeam);
                }
                else
                {
                    resultValue = GetBeamH(oBeam);
                }
            }
            catch
            {
            }
            return resultValue;
        }

        public static double GetBeamHTransformed(Element oBeam)
        {
            double resultValue = 0;
            // Mirror of GetBeamBTransformed: H when the flag is true, B otherwise.
            bool isWayTransformed = GetBeamTransformedWay(oBeam);
            try
            {
                if (isWayTransformed)
                {
                    resultValue = GetBeamH(oBeam);
                }
                else
                {
                    resultValue = GetBeamB(oBeam);
                }
            }
            catch
            {
            }
            return resultValue;
        }

        /// <summary>
        /// Все так запутано тут лишь за тем, что с ригелями были непонятные ошибки (возможно были только у 2016)
        /// Нет полного понимания что с ними было не так для дебага (введемо неочевидно, но для работы дабы отключить запутанную логику выше, то нужно проверить StructuralUsage на 11 или на 12
        /// С колоннами не проверил, но если по ошибке будет брать взамен ширину - высоту, то нужно будет так же добавить проверку на них
        /// </summary>
        /// <param name="oBeam"></param>
        /// <returns></returns>
        public static bool GetBeamTransformedWay(Element oBeam)
        {
            // Starts at true and toggles once for truss chord or web usage, and once more when the
            // cross-section rotation is more than π/12 (15°) away from both 0 and π. Example: an
            // ordinary beam at π/2 gives false, while a truss chord at π/2 toggles twice and gives
            // true. A non-FamilyInstance keeps true, and an exception leaves whatever value was
            // reached before it.
            bool isWayTransformed = true;
            try
            {
                FamilyInstance fiBeam = oBeam as FamilyInstance;
                if (fiBeam != null)
                {
                    if (fiBeam.StructuralUsage == StructuralInstanceUsage.TrussChord || fiBeam.StructuralUsage == StructuralInstanceUsage.TrussWeb)
                    {
                        isWayTransformed = !isWayTransformed;
                    }
                    double currentAngle = (double)ParameterUtilsAc.GetParameterValue(fiBeam, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                    if (!(Math.Abs(currentAngle) <= Math.PI / 12 || Math.Abs(Math.PI - currentAngle) <= Math.PI / 12))
                    {
                        isWayTransformed = !isWayTransformed;
                    }
                }
                
            }
            catch { }
            return isWayTransformed;
        }

        public static bool CheckLocationLineColinearityWithBeamLocationLine(Line oLine, Element beam)
        {
            // True when CurveUtils.IsCollinearCurves accepts oLine and the beam's line. A beam
            // with no usable location line counts as collinear, while an exception in the
            // comparison leaves false.
            bool isColinear = false;
            try
            {
                Line beamToPoleLocationLine = GetLocationCurveForBeam(beam);
                if (beamToPoleLocationLine != null)
                {
                    isColinear = CurveUtils.IsCollinearCurves(oLine, beamToPoleLocationLine);
                }
                else
                {
                    isColinear = true;
                }
            }
            catch { }
            return isColinear;
        }

        public static Line GetLocationCurveForBeam(Element beam)
        {
            // A curve location yields its curve only if it is a Line, so an arc gives null. A
            // point-located family instance gets a bound line from its point 3 units along the
            // transform's BasisZ; that length is fixed and is not the member's length.
            Line beamToPoleLocationLine = null;
            try
            {
                if (beam.Location != null)
                {
                    if (beam.Location is LocationCurve)
                    {
                        beamToPoleLocationLine = (((beam.Location as LocationCurve)).Curve as Line);
                    }
                    else if (beam is FamilyInstance && beam.Location is LocationPoint)
                    {
                        FamilyInstance fi = beam as FamilyInstance;
                        if (fi != null)
                        {
                            Transform t = fi.GetTransform();
                            if (t != null)
                            {
                                XYZ pt = (beam.Location as LocationPoint).Point;
                                XYZ bZ = t.BasisZ * 3 + pt;
                                beamToPoleLocationLine = LineUtils.NewLineBound(pt, bZ);
                            }
                        }
                    }
                }
            }
            catch { }
            return beamToPoleLocationLine;
        }

        public static XYZ GetBeamLocationLineVector(Element beam)
        {
            return VectorUtils.GetVectorOfCurve(GetLocationCurveForBeam(beam));
        }

        public static XYZ GetBeamLocationLineVectorPositive(Element beam)
        {
            return VectorUtils.GetVectorOfCurveByToPositiveDirection(GetLocationCurveForBeam(beam));
        }

        public static void GetOuterIntersectionDataFromBeam(UIApplication _uiApp, Element beam, Line oLine, ref List<XYZ> outerIntersectionPoints, ref List<Tuple<Face, Transform>> outerFaces)
        {
            // Appends to the caller's lists the two faces chosen by
            // FaceUtils.FindNearestFacesToLineEndPoints, index for index with their intersection
            // points; both lists must be non-null and keep their earlier entries. The first
            // attempt records the transform returned by FindIntersectionsMethodEPP with each face.
            // The fallback intersects every face of the beam and records a null transform.
            // Exceptions end the method silently.
            try
            {
                Transform tf = null;
                List<Face> lsFaces = null;
                List<XYZ> intersetionPoints = IntersectionUtils.FindIntersectionsMethodEPP(oLine, beam, ref lsFaces, _uiApp.ActiveUIDocument.Document.Application, ref tf);
                // At least two points are required; with one or none, the all-faces fallback below
                // runs.
                if (intersetionPoints != null && intersetionPoints.Count > 1)
                {
                    List<Tuple<Face, XYZ>> faces = new List<Tuple<Face, XYZ>>();
                    // Faces and points are paired by index, so lsFaces must hold at least as many
                    // entries as the point list.
                    for (int i = 0; i < intersetionPoints.Count; i++)
                    {
                        faces.Add(new Tuple<Face, XYZ>(lsFaces[i], intersetionPoints[i]));
                    }
                    faces = FaceUtils.FindNearestFacesToLineEndPoints(oLine, faces);
                    // Only an exact pair of faces is accepted; any other count falls through to
                    // the all-faces attempt.
                    if (faces != null && faces.Count == 2)
                    {
                        outerFaces.Add(new Tuple<Face, Transform>(faces[0].Item1, tf));
                        outerIntersectionPoints.Add(faces[0].Item2);
                        outerFaces.Add(new Tuple<Face, Transform>(faces[1].Item1, tf));
                        outerIntersectionPoints.Add(faces[1].Item2);
                        return;
                    }
                }
                List<Face> faces2 = FaceUtils.GetFacesAll(beam);
                if (faces2 != null && faces2.Count > 1)
                {
                    List<Tuple<Face, XYZ>> facesAndIntersectionPoint = IntersectionUtils.GetIntersectingFaces(oLine, faces2);
                    if (facesAndIntersectionPoint != null && facesAndIntersectionPoint.Count > 1)
                    {
                        facesAndIntersectionPoint = FaceUtils.FindNearestFacesToLineEndPoints(oLine, facesAndIntersectionPoint);
                        if (facesAndIntersectionPoint != null && facesAndIntersectionPoint.Count == 2)
                        {
                            outerFaces.Add(new Tuple<Face, Transform>(facesAndIntersectionPoint[0].Item1, null));
                            outerIntersectionPoints.Add(facesAndIntersectionPoint[0].Item2);
                            outerFaces.Add(new Tuple<Face, Transform>(facesAndIntersectionPoint[1].Item1, null));
                            outerIntersectionPoints.Add(facesAndIntersectionPoint[1].Item2);
                        }
                    }
                }
            }
            catch { }
        }

        public static double GetTF(Element beam)
        {
            // Null-safe wrapper returning GetBeamTF's value and dropping the parameter it found.
            if (beam != null)
            {
                Parameter p = null;
                return GetBeamTF(beam, out p);
            }
            return 0;
        }

        public static double GetB(Element beam)
        {
            // Null-safe entry into the full width search (custom name, type first, built-in and
            // localized fallbacks); the parameter and the source flag are dropped.
            if (beam != null)
            {
                Parameter p = null;
                bool isFromTypeParameter;

                return GetBeamB(beam, out p, out isFromTypeParameter);
            }
            return 0;
        }
        public static double GetB(Element beam, out bool isFromTypeParameter)
        {
            // Same search, but it reports whether the value came from the type; a null beam
            // returns 0 with the flag true.
            isFromTypeParameter = true;
            if (beam != null)
            {
                Parameter p = null;
                return GetBeamB(beam, out p, out isFromTypeParameter);
            }
            return 0;
        }
        public static double GetH(Element beam)
        {
            // Height counterpart of GetB; it goes through the private type-first GetBeamH
            // overload, not the public instance-first one.
            if (beam != null)
            {
                Parameter p = null;
                bool isFromTypeParameter;
                return GetBeamH(beam, out p, out isFromTypeParameter);
            }
            return 0;
        }
        public static double GetH(Element beam, out bool isFromTypeParameter)
        {
            isFromTypeParameter = true;
            if (beam != null)
            {
                Parameter p = null;
                return GetBeamH(beam, out p, out isFromTypeParameter);
            }
            return 0;
        }
        public static Parameter GetBParameter(Element beam)
        {
            // Returns the Parameter the full width search settled on, so a caller can write to the
            // same parameter it read; null when nothing matched or the beam is null.
            Parameter p = null;
            if (beam != null)
            {
                bool isFromTypeParameter;
                GetBeamB(beam, out p, out isFromTypeParameter);
            }
            return p;
        }
        public static Parameter GetHParameter(Element beam)
        {
            // Height counterpart of GetBParameter.
            Parameter p = null;
            if (beam != null)
            {
                bool isFromTypeParameter;
                GetBeamH(beam, out p, out isFromTypeParameter);
            }
            return p;
        }
        public static bool FlipFacingIfNeeded(FamilyInstance beam, XYZ rightDir = null)
        {
            bool isSucceed = false;
            // Makes sure FacingFlipped ends up true: an instance already flipped reports success
            // without change, otherwise it is flipped once. The result is false when the instance
            // is null, cannot flip, or the flip throws.
            try
            {
                if (beam != null && beam.CanFlipFacing)
                {
                    isSucceed = true;
                    if (!beam.FacingFlipped)
                    {
                        isSucceed = beam.flipFacing();
                    }
                }
            }
            catch { }
            return isSucceed;
        }

        public static bool UnFlipFacingIfNeeded(FamilyInstance beam)
        {
            // Opposite of FlipFacingIfNeeded, but it returns true only when a flip actually
            // happened; an instance that is not flipped gives false.
            bool isSucceed = false;
            try
            {
                if (beam != null && beam.CanFlipFacing &&
                    beam.FacingFlipped)
                {
                    isSucceed = beam.flipFacing();
                }
            }
            catch { }
            return isSucceed;
        }

        public static bool FlipFacing(FamilyInstance beam)
        {
            // Flips whenever flipping is allowed, with no state check, so two calls restore the
            // starting state.
            bool isSucceed = false;
            try
            {
                if (beam != null && beam.CanFlipFacing)
                {
                    isSucceed = beam.flipFacing();
                }
            }
            catch { }
            return isSucceed;
        }

        public static FamilyInstance _CreateBeam(UIApplication uiApp, FamilyInstance element, FamilySymbol optimalBeam)
        {
            // Places the beam symbol above a point-located opening at Z = opening point Z +
            // opening height + beam height − level elevation. Example: point Z 10.0, opening
            // height 7.0, beam h 0.5 and level at 10.0 give 7.5. The element must have a
            // LocationPoint and a level.
            double Width = 0, Height = 0;
            BeamUtils.GetWidthAndHeight(element, ref Width, ref Height);
            LocationPoint lp = element.Location as LocationPoint;
            Level level = LevelUtils.Level(element);
            XYZ xyzPoint = new XYZ(lp.Point.X,
                lp.Point.Y,
                lp.Point.Z + Height + BeamUtils.GetBeamH(optimalBeam) - level.Elevation);
            return Tallenex.FENNOTOR.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document, xyzPoint, optimalBeam, level, StructuralType.Beam);
        }

        public static FamilyInstance CreateCurtainBeam(UIApplication uiApp, Wall curtainWall, FamilySymbol optimalCurtainBeam)
        {
            // Places the beam over the middle of the curtain wall's straight location line, at
            // middle Z + Unconnected Height + beam height + base offset − level elevation. Length
            // and Unconnected Height are looked up by those English names.
            double zdist = 0, width = curtainWall.Width;
            double length = ParameterUtilsAc.GetParameter(curtainWall, "Length").AsDouble();
            zdist = ParameterUtilsAc.GetParameter(curtainWall, "Unconnected Height").AsDouble();
            double beamoffset = ParameterUtilsAc.GetParameter(curtainWall, BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            XYZ xyzPoint = LineUtils.GetLineMiddle((curtainWall.Location as LocationCurve).Curve as Line);
            Level level = LevelUtils.Level(curtainWall);
            xyzPoint = new XYZ(xyzPoint.X,
                xyzPoint.Y,
                xyzPoint.Z + zdist + BeamUtils.GetBeamH(optimalCurtainBeam) + beamoffset - level.Elevation);
            return Tallenex.FENNOTOR.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(uiApp.ActiveUIDocument.Document, xyzPoint, optimalCurtainBeam, level, StructuralType.Beam);
        }

        public static void RotateBeamByVector(FamilyInstance fi, XYZ direction)
        {
            // Turns the instance so its facing matches direction, using the angle about Z from
            // AngleOnPlaneTo, which lies in [0, 2π). Angles at or under 0.001, or equal to 2π,
            // count as already aligned.
            if (fi != null)
            {
                // Regeneration makes FacingOrientation reflect earlier edits before it is
                // measured; the same is done after each rotation before measuring again.
                DocumentRefreshUtils.RegenerateDocument(fi.Document);
                double angle2 = fi.FacingOrientation.AngleOnPlaneTo(direction, XYZ.BasisZ);
                if (angle2 > 0.001 && !DoubleUtilities.IsDoublesEqual(angle2, 2 * Math.PI))
                {
                    // The first rotation is about the beam's own location line; the cast to Line
                    // gives null for a curved location, so this path needs a straight beam.
                    Line axis = LocationUtils.GetLocationCurveCurve(fi) as Line;
                    ElementTransformUtils.RotateElement(fi.Document, fi.Id, axis, angle2);
                    DocumentRefreshUtils.RegenerateDocument(fi.Document);
                    angle2 = fi.FacingOrientation.AngleOnPlaneTo(direction, XYZ.BasisZ);//вдруг это балка с 2 сторонами правой Х и левой -X
                    if (angle2 > 0.001 && !DoubleUtilities.IsDoublesEqual(angle2, 2 * Math.PI))
                    {
                        // If the facing still differs, a second rotation about a vertical axis
                        // through the start point finishes the turn.
                        axis = LineUtils.NewLineUnbound(CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(fi), 0), XYZ.BasisZ);
                        ElementTransformUtils.RotateElement(fi.Document, fi.Id, axis, angle2);
                        DocumentRefreshUtils.RegenerateDocument(fi.Document);
                    }
                }
            }
        }


        public static void _RotateBeam(UIApplication uiApp, FamilyInstance element, FamilyInstance beam)
        {
            // Turns the new beam about a vertical axis through the opening's point, using AngleTo,
            // which is unsigned and lies in [0, π]. Example: opening and beam both facing +X gives
            // 0 + π, a half turn. An opening facing −X with the beam facing −X compares −X with −X
            // and gives 0.
            LocationPoint lp = element.Location as LocationPoint;
            Location curveBeam = beam.Location;
            double angle = 0;
            if (element.FacingOrientation.X > 0)
            {
                angle = beam.FacingOrientation.AngleTo(element.FacingOrientation);
                angle += Math.PI;
            }
            else
            {
                XYZ m_revXDirection = new XYZ(-element.FacingOrientation.X, element.FacingOrientation.Y, 0);
                angle = beam.FacingOrientation.AngleTo(-m_revXDirection);
            }
            // The axis runs from the point to one unit below it, which fixes the sense in which
            // RotateElement applies the angle.
            Line axis = LineUtils.NewLineBound(lp.Point, lp.Point - new XYZ(0, 0, 1));
            TransformationUtils.RotateElement(uiApp.ActiveUIDocument.Document, beam.Id, axis, angle, true);

        }

        public static void _MoveBeam(UIApplication uiApp, FamilyInstance element, FamilyInstance beam, double offdist)
        {
            // Shifts the beam along the host wall's orientation from the wall centre to the centre
            // of its first structural layer, plus offdist. Nothing moves unless the opening is
            // hosted by a wall whose compound structure has a Structure layer.
            Wall host = element.Host as Wall;
            bool isHaveWithStruct = false;
            if (host != null)
            {
                var compStr = host.WallType.GetCompoundStructure();
                if (compStr != null)
                {
                    var layers = compStr.GetLayers();
                    if (layers != null)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                isHaveWithStruct = true;
                            }
                        }
                        if (isHaveWithStruct)
                        {
                            double wallWidth = 0;//толщина стены
                            double wallCenterlineCord = 0;
                            bool isStructsching = false;
                            // Layers are summed in GetLayers order: before the first structural
                            // layer full widths count, and that layer counts half. Example: widths
                            // 0.2, 0.4 (structure), 0.1 give wallWidth 0.7 and 0.4 to the layer
                            // centre, so the move is 0.35 − 0.4 = −0.05 plus offdist.
                            foreach (var layer in layers)
                            {
                                wallWidth += layer.Width;
                                if (!isStructsching)
                                {
                                    if (layer.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        wallCenterlineCord += layer.Width / 2;
                                        isStructsching = true;
                                    }
                                    else
                                    {
                                        wallCenterlineCord += layer.Width;
                                    }
                                }
                            }
                            double dX_wallCenterline_to_structline = (wallWidth / 2 - wallCenterlineCord);
                            // host.Orientation is normalized, so the move length equals the
                            // computed distance.
                            XYZ mov = (host.Orientation.Normalize()) * (dX_wallCenterline_to_structline + offdist);
                            TransformationUtils.MoveElement(beam, mov, true);
                        }
                    }
                }
            }
        }

        public static void RotateCurtainBeam(UIApplication uiApp, Wall curtainWall, FamilyInstance beam)
        {
            // Same angle rule as _RotateBeam, but with the curtain wall's orientation and a
            // vertical axis through the middle of its location line.
            Location curveBeam = beam.Location;
            XYZ pm = LineUtils.GetLineMiddle((curtainWall.Location as LocationCurve).Curve as Line);
            double angle = 0;
            if (curtainWall.Orientation.X > 0)
            {
                angle = beam.FacingOrientation.AngleTo(curtainWall.Orientation);
                angle += Math.PI;
            }
            else
            {
                XYZ m_revXDirection = new XYZ(-curtainWall.Orientation.X, curtainWall.Orientation.Y, 0);
                angle = beam.FacingOrientation.AngleTo(-m_revXDirection);
            }
            Line axis = LineUtils.NewLineBound(pm, pm - new XYZ(0, 0, 1));
            TransformationUtils.RotateElement(uiApp.ActiveUIDocument.Document, beam.Id, axis, angle, true);
        }

        public static void Insert(UIApplication uiApp, HashSet<Element> relatedElements, HashSet<FamilySymbol> family, string quantity, string SortOptimization, bool fixType)
        {
            // Places beams over each related element. quantity goes through Convert.ToInt16, so
            // text that is not a number throws; for windows, doors and generic models, values
            // other than 1 and 2 place nothing. SortOptimization is passed to the symbol choosers,
            // which act only on W and L.
            List<FamilySymbol> allFamilies = new List<FamilySymbol>();
            int quantityNumber = Convert.ToInt16(quantity);
            if (fixType)// если выбран конкретный типоразмер, то добавляем его и больше не ищем
            {
                foreach (var button in family)
                {
                    allFamilies.Add(button);
                }
            }
            else
            {
                // Without fixType, every symbol of each given symbol's family becomes a candidate,
                // so the choice runs over whole families.
                foreach (var button in family)
                {
                    var symbols = ElementInfoUtils.Symbols(button.Family);
                    if (!CollectionUtils.IsNullOrEmptyIList(symbols))
                    {
                        allFamilies.AddRange(symbols);
                    }
                }
            }
            foreach (Element rE in relatedElements)
            {
                // Only windows, doors and generic models that are family instances get opening
                // beams; everything else goes to the curtain-wall branch. The element's Category
                // must be non-null here.
                if ((rE.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Windows ||
                    rE.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Doors ||
                    rE.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_GenericModel) && rE is FamilyInstance)
                {
                    FamilyInstance wall = rE as FamilyInstance;
                    FamilySymbol optimalBeam = null;
                    FamilySymbol[] optimalBeamSet = new FamilySymbol[2];
                    if (quantityNumber == 1)
                    {
                        optimalBeam = _FindOptimalBeam(uiApp, wall, allFamilies, SortOptimization);
                    }
                    else if (quantityNumber == 2)
                    {
                        optimalBeamSet = FindOptimalBeamSet(uiApp, wall, allFamilies, SortOptimization);
                    }

                    if (quantityNumber == 1)
                    {
                        if (optimalBeam == null)
                        {
                            continue;
                        }
                        FamilyInstance beam = _CreateBeam(uiApp, wall, optimalBeam);
                        // When the beam family has a HostID parameter, it receives the opening's
                        // element id as an integer.
                        long hostId = wall.Id.IntOrLong();
                        Parameter paramHostID = ParameterUtilsAc.GetParameter(beam, "HostID");
                        if (paramHostID != null)
                        {
                            paramHostID.Set(hostId);
                        }
                        // Create, tag, rotate, then move; offdist 0 centres the beam on the
                        // structural layer of the host wall.
                        _RotateBeam(uiApp, wall, beam);
                        _MoveBeam(uiApp, wall, beam, 0);
                    }
                    else if (quantityNumber == 2)
                    {
                        // A set with only slot 0 filled comes from the single-beam fallback of
                        // FindOptimalBeamSet and is placed as for quantity 1; an empty set skips
                        // the opening.
                        if (optimalBeamSet[1] == null)
                        {
                            if (optimalBeamSet[0] == null)
                            {
                                continue;
                            }
                            FamilyInstance beam = _CreateBeam(uiApp, wall, optimalBeamSet[0]);
                            long hostId = wall.Id.IntOrLong();
                            Parameter paramHostID = ParameterUtilsAc.GetParameter(beam, "HostID");
                            if (paramHostID != null)
                            {
                                paramHostID.Set(hostId);
                            }
                            _RotateBeam(uiApp, wall, beam);
                            _MoveBeam(uiApp, wall, beam, 0);
                        }
                        else
                        {
                            // Placing a pair requires the host wall's compound structure and
                            // layers; without them the opening is skipped.
                            Wall host = wall.Host as Wall;
                            double wallWidth = 0;//толщина стены
                            if (host == null)
                            {
                                continue;
                            }
                            var compStr = host.WallType.GetCompoundStructure();
                            if (compStr == null)
                            {
                                continue;
                            }
                            var layers = compStr.GetLayers();
                            if (layers == null)
                            {
                                continue;
                            }
                            foreach (var layer in layers)
                            {
                                if (layer.Function == MaterialFunctionAssignment.Structure)
                                {
                                    wallWidth = layer.Width;
                                    break;
                                }
                            }
                            FamilyInstance beam1 = _CreateBeam(uiApp, wall, optimalBeamSet[0]);
                            FamilyInstance beam2 = _CreateBeam(uiApp, wall, optimalBeamSet[1]);
                            long hostId = wall.Id.IntOrLong();
                            Parameter paramHostID1 = ParameterUtilsAc.GetParameter(beam1, "HostID");
                            Parameter paramHostID2 = ParameterUtilsAc.GetParameter(beam2, "HostID");
                            if (paramHostID1 != null)
                            {
                                paramHostID1.Set(hostId);
                            }
                            if (paramHostID2 != null)
                            {
                                paramHostID2.Set(hostId);
                            }
                            _RotateBeam(uiApp, wall, beam1);
                            _RotateBeam(uiApp, wall, beam2);

                            // Widths come from the symbols' b parameters. All three branches move
                            // beam1 by +b2/2 and beam2 by −b1/2, which puts the pair side by side,
                            // meeting at (b2 − b1)/2 and centred as a whole on the structural
                            // layer. Example: b1 = 0.2 and b2 = 0.3 give +0.15 and −0.1, so beam1
                            // spans 0.05 to 0.25 and beam2 spans −0.25 to 0.05.
                            double set1beamsWidth = ParameterUtilsAc.GetParameter(optimalBeamSet[0], "b").AsDouble();
                            double set2beamsWidth = ParameterUtilsAc.GetParameter(optimalBeamSet[1], "b").AsDouble();
                            double set12beamsWidth = set1beamsWidth + set2beamsWidth;
                            double dist = wallWidth - set12beamsWidth;
                            if (set1beamsWidth == set2beamsWidth)
                            {
                                _MoveBeam(uiApp, wall, beam1, set1beamsWidth / 2);
                                _MoveBeam(uiApp, wall, beam2, -set1beamsWidth / 2);
                            }
                            else if (set1beamsWidth < set2beamsWidth)
                            {
                                _MoveBeam(uiApp, wall, beam1, set2beamsWidth / 2);
                                _MoveBeam(uiApp, wall, beam2, -set1beamsWidth / 2);
                            }
                            else if (set1beamsWidth > set2beamsWidth)
                            {
                                _MoveBeam(uiApp, wall, beam1, set2beamsWidth / 2);
                                _MoveBeam(uiApp, wall, beam2, -set1beamsWidth / 2);
                            }
                        }
                    }
                }
                else
                {
                    FamilySymbol optimalCurtainBeam = null;
                    // Curtain walls get one beam chosen by length alone, whatever quantity says;
                    // walls of other kinds and other elements are skipped.
                    if (rE is Wall)
                    {
                        Wall wall = rE as Wall;
                        wall.WallType.Kind.ToString();
                        if (wall.WallType.Kind == WallKind.Curtain)
                        {
                            optimalCurtainBeam = FindCurtainOptimalBeam(uiApp, wall, allFamilies, SortOptimization);
                            if (optimalCurtainBeam == null)
                            {
                                continue;
                            }
                            FamilyInstance beam = CreateCurtainBeam(uiApp, wall, optimalCurtainBeam);
                            RotateCurtainBeam(uiApp, wall, beam);
                        }
                    }
                }
            }
        }

        public static FamilyInstance Insert(Document doc, Curve curve, FamilySymbol BeamType, bool NonStructural = false)
        {
            // The level is chosen from the curve's end heights; if none is found, the overload
            // below returns null.
            Level oBeamLevel = FindLevelByLc(doc, curve);
            return Insert(doc, curve, BeamType, oBeamLevel, NonStructural);
        }

        public static Level FindLevelByLc(Document doc, Curve lc)
        {
            // Walks the levels in the order LevelUtils returns them and keeps the last one before
            // the first level whose elevation, rounded to 5 decimals, is above the curve's lower
            // end. The first level is always taken, so with ascending levels the result is the
            // highest level at or below the curve, or the lowest level when all are above.
            // Example: levels at 0, 3 and 6 with ends at Z 4 and 5 give the level at 3; an empty
            // list gives null.
            Level level = null;
            List<Level> levelsInModel = LevelUtils.GetDocumentLevels(doc);
            double MaxCoordPoint = Math.Max(CurveUtils.GetEndPoint(lc, 0).Z, CurveUtils.GetEndPoint(lc, 1).Z);
            double MinCoordPoint = Math.Min(CurveUtils.GetEndPoint(lc, 0).Z, CurveUtils.GetEndPoint(lc, 1).Z);
            foreach (Level lev in levelsInModel)
            {
                if (Math.Round(lev.ProjectElevation, 5) > Math.Round(MinCoordPoint, 5) && level != null)
                {
                    break;
                }
                level = lev;
            }
            return level;
        }

        public static FamilyInstance Insert(Document doc, Curve curve, FamilySymbol beamSymbol, Level oBeamLevel, bool NonStructural = false)
        {
            if (oBeamLevel == null) { return null; }
            FamilyInstance oBeam = null;
            // Three creation paths: vertical structural curves, other structural curves, and
            // non-structural placement. In each, the reference level is set to oBeamLevel when
            // that parameter is writable and holds a different id.
            if (!NonStructural)
            {
                if (CurveUtils.IsCurveVertical(curve))
                {
                    // A vertical curve is placed at its start point and then given the full curve
                    // as its location; the two end elevations restate each end's Z relative to the
                    // level's project elevation.
                    oBeam = Tallenex.FENNOTOR.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(doc, CurveUtils.GetEndPoint(curve, 0), beamSymbol, oBeamLevel, Autodesk.Revit.DB.Structure.StructuralType.Beam);
                    if (oBeam == null) { return null; }
                    Parameter levelParameter = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                    if (!levelParameter.IsReadOnly)
                    {
                        if (levelParameter.AsElementId().IntOrLong() != oBeamLevel.Id.IntOrLong())
                        {
                            ParameterUtilsAc.SetParameterValue(levelParameter, oBeamLevel.Id);
                        }
                    }
                    var locationCurv = LocationUtils.GetLocationCurve(oBeam);
                    if (locationCurv != null)
                    { locationCurv.Curve = curve; }                    
                    Parameter zdist_p1 = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                    Parameter zdist_p2 = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
                    zdist_p1.Set(CurveUtils.GetEndPoint(curve, 0).Z - oBeamLevel.ProjectElevation);
                    zdist_p2.Set(CurveUtils.GetEndPoint(curve, 1).Z - oBeamLevel.ProjectElevation);
                }
                else
                {
                    // The location becomes the curve flattened to the level's elevation, and the
                    // two end elevation parameters lift each end back to its original Z. Example:
                    // a level at 3.0 and a curve from Z 4.0 to Z 5.0 give end offsets 1.0 and 2.0.
                    XYZ xyzBottom = new XYZ(CurveUtils.GetEndPoint(curve, 0).X, CurveUtils.GetEndPoint(curve, 0).Y, oBeamLevel.ProjectElevation);
                    XYZ xyzTop = new XYZ(CurveUtils.GetEndPoint(curve, 1).X, CurveUtils.GetEndPoint(curve, 1).Y, oBeamLevel.ProjectElevation);
                    Line oLineUniversal = LineUtils.NewLine(xyzBottom, xyzTop, true);
                    oBeam = Tallenex.FENNOTOR.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(doc, CurveUtils.GetEndPoint(curve, 0), beamSymbol, oBeamLevel, Autodesk.Revit.DB.Structure.StructuralType.Beam);
                    if (oBeam == null) { return null; }
                    Parameter levelParameter = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                    if (!levelParameter.IsReadOnly)
                    {
                        if (levelParameter.AsElementId().IntOrLong() != oBeamLevel.Id.IntOrLong())
                        {
                            ParameterUtilsAc.SetParameterValue(levelParameter, oBeamLevel.Id);
                        }
                    }
                    var locationCurv = LocationUtils.GetLocationCurve(oBeam);
                    if (locationCurv != null)
                    { 
                        locationCurv.Curve = oLineUniversal; 
                    }                   
                    Parameter zdist_p1 = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                    Parameter zdist_p2 = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
                    zdist_p1?.Set(CurveUtils.GetEndPoint(curve, 0).Z - oBeamLevel.ProjectElevation);
                    zdist_p2?.Set(CurveUtils.GetEndPoint(curve, 1).Z - oBeamLevel.ProjectElevation);
                }
            }
            else
            {
                // Non-structural placement creates the instance on the given curve, replaces its
                // location with the flattened line and sets a single elevation from the start
                // point's Z, so the end point's Z is not used.
                XYZ xyzBottom = new XYZ(CurveUtils.GetEndPoint(curve, 0).X, CurveUtils.GetEndPoint(curve, 0).Y, oBeamLevel.ProjectElevation);
                XYZ xyzTop = new XYZ(CurveUtils.GetEndPoint(curve, 1).X, CurveUtils.GetEndPoint(curve, 1).Y, oBeamLevel.ProjectElevation);
                Line oLineUniversal = LineUtils.NewLine(xyzBottom, xyzTop, true);
                oBeam = Tallenex.FENNOTOR.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(doc, curve, beamSymbol, oBeamLevel, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (oBeam == null) { return null; }
                Parameter levelParameter = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                if (!levelParameter.IsReadOnly)
                {
                    if (levelParameter.AsElementId().IntOrLong() != oBeamLevel.Id.IntOrLong())
                    {
                        ParameterUtilsAc.SetParameterValue(levelParameter, oBeamLevel.Id);
                    }
                }
                var locationCurv = LocationUtils.GetLocationCurve(oBeam);
                if (locationCurv != null)
                {
                    locationCurv.Curve = oLineUniversal;
                }
                Parameter zdist_p1 = ParameterUtilsAc.GetParameter(oBeam, BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                zdist_p1.Set(CurveUtils.GetEndPoint(curve, 0).Z - oBeamLevel.ProjectElevation);
            }
            return oBeam;

        }

        public static FamilySymbol FindCurtainOptimalBeam(UIApplication uiApp, Wall curtainWall, List<FamilySymbol> list, string SortOptimization)
        {
            // Picks the symbol whose Length exceeds the wall's Length plus two MinSupport values
            // by the smallest non-negative margin. Example: for a wall of 3.0, symbol A at 3.6
            // with MinSupport 0.25 leaves 0.1 and symbol B at 4.0 leaves 0.5, so A wins. Ties keep
            // the earlier symbol, and if none is long enough the result is null.
            FamilySymbol optimalBeam = null;
            double width = curtainWall.Width;
            double length = ParameterUtilsAc.GetParameter(curtainWall, "Length").AsDouble();
            double deltaL = double.MaxValue;
            foreach (FamilySymbol symbol in list)
            {
                double symWidth = ParameterUtilsAc.GetParameter(symbol, "Length").AsDouble();
                double dist3 = ParameterUtilsAc.GetParameter(symbol, "MinSupport").AsDouble();
                double raz = symWidth - length - 2 * dist3;
                if (raz >= 0 && raz < deltaL)
                {
                    deltaL = raz;
                    optimalBeam = symbol;
                }
            }
            return optimalBeam;
        }

        public static FamilySymbol _FindOptimalBeam(UIApplication uiApp, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            // The width of the first Structure layer of the host wall is the target for b; with no
            // host wall or no structural layer it stays 0, so each symbol's width gap is then −b
            // and its absolute value is b.
            Wall host = element.Host as Wall;
            double wallWidth = 0;//толщина стены
            if (host != null)
            {
                var compStr = host.WallType.GetCompoundStructure();
                if (compStr != null)
                {
                    var layers = compStr.GetLayers();
                    if (layers != null)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                wallWidth = layer.Width;
                                break;
                            }
                        }
                    }
                }
            }
            // The opening width from GetWidthAndHeight sets the span: a symbol fits only when
            // Length − Width − 2·MinSupport ≥ 0.
            double Width = 0, Height = 0;
            BeamUtils.GetWidthAndHeight(element, ref Width, ref Height);
            double deltaW = double.MaxValue;
            double deltaL = double.MaxValue;
            FamilySymbol optimalBeam = null;
            foreach (FamilySymbol symbol in list)
            {
                double symWidth = ParameterUtilsAc.GetParameter(symbol, "b").AsDouble();
                double symLength = ParameterUtilsAc.GetParameter(symbol, "Length").AsDouble();
                double minSupport = ParameterUtilsAc.GetParameter(symbol, "MinSupport").AsDouble();
                double allowedRaz = symLength - Width - 2 * minSupport;
                double allowedRazW = wallWidth - symWidth;
                // In "W" mode only symbols long enough count; the width mismatch decides first,
                // and the length surplus breaks ties. The "L" mode reverses the two tests. Any
                // other mode string returns null.
                if (SortOptimization == "W")
                {
                    // Example in W mode: layer 0.4, opening 1.2. Symbol A (b 0.4, Length 2.0,
                    // MinSupport 0.25) leaves 0.3; symbol B (b 0.4, Length 1.8, MinSupport 0.25)
                    // has the same width gap of 0 and leaves 0.1, so B replaces A. A later symbol
                    // with an equal width gap and a larger surplus does not replace the pick.
                    if (allowedRaz >= 0 && Math.Abs(allowedRazW) <= deltaW)
                    {
                        if (Math.Abs(allowedRazW) < deltaW || allowedRaz < deltaL)
                        {
                            deltaW = Math.Abs(allowedRazW);
                            deltaL = allowedRaz;
                            optimalBeam = symbol;
                        }
                    }
                }
                else if (SortOptimization == "L")
                {
                    // In L mode a fitting symbol with a smaller surplus always replaces the pick;
                    // one with an equal surplus replaces it only if its width gap is not larger,
                    // so of two equal candidates the later one wins.
                    if (allowedRaz >= 0 && allowedRaz <= deltaL)
                    {
                        if (allowedRaz < deltaL || Math.Abs(allowedRazW) <= deltaW)
                        {
                            deltaL = allowedRaz;
                            deltaW = Math.Abs(allowedRazW);
                            optimalBeam = symbol;
                        }
                    }
                }
            }
            return optimalBeam;
        }

        public static FamilySymbol[] FindOptimalBeamSet(UIApplication uiApp, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            // Chooses two symbols to set side by side over the opening. Nothing is computed unless
            // the host is a wall with a compound structure and a layer list; otherwise both slots
            // stay null and Insert skips the opening. The layer width comes from the first
            // Structure layer and is 0 when there is none.
            Wall host = element.Host as Wall;
            double wallWidth = 0;//толщина стены
            FamilySymbol[] optimalBeamSet = new FamilySymbol[2];
            if (host != null)
            {
                var compStr = host.WallType.GetCompoundStructure();
                if (compStr != null)
                {
                    var layers = compStr.GetLayers();
                    if (layers != null)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                wallWidth = layer.Width;
                                break;
                            }
                        }
                        double Width = 0, Height = 0;
                        BeamUtils.GetWidthAndHeight(element, ref Width, ref Height);
                        FamilySymbol optimalBeam1 = null;
                        FamilySymbol optimalBeam2 = null;
                        HashSet<double> setAllowedRazWidthForSet = new HashSet<double>();
                        HashSet<double> setAllowedRazWidthForSetProtect = new HashSet<double>();
                        HashSet<double> setAllowedRazWidthAbs = new HashSet<double>();
                        double deltaL = double.MaxValue;
                        double optLength = 0;
                        double optWidth = 0;
                        // L mode, first step: take the Length of the symbol with the smallest
                        // non-negative surplus over the opening width plus two MinSupport; only
                        // symbols with that Length are paired later.
                        if (SortOptimization == "L")
                        {
                            foreach (FamilySymbol symbol in list)
                            {
                                double symLength = ParameterUtilsAc.GetParameter(symbol, "Length").AsDouble();
                                double minSupport = ParameterUtilsAc.GetParameter(symbol, "MinSupport").AsDouble();
                                double dlina = symLength - Width - 2 * minSupport;
                                if (dlina >= 0 && dlina < deltaL)
                                {
                                    deltaL = dlina;
                                    optLength = symLength;
                                }
                            }
                        }
                        else if (SortOptimization == "W")
                        {
                            // W mode, first step: find the summed width optWidth that best fills
                            // the layer. Example: a layer of 0.5 with widths 0.2 and 0.25 tries
                            // gaps 0.1, 0.05, 0.05 and 0 and ends with optWidth 0.5.
                            for (int i = 0; i < list.Count; i++)
                            {
                                double symWidth = ParameterUtilsAc.GetParameter(list.ElementAt(i), "b").AsDouble();
                                for (int j = 0; j < list.Count; j++)
                                {
                                    double symWidth1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "b").AsDouble();
                                    // Every ordered pair is tried, including a symbol paired with
                                    // itself. The summed width is kept when its gap is not larger
                                    // than the smallest absolute gap seen so far. A pair wider
                                    // than the layer, with a negative gap, is skipped.
                                    double raz = wallWidth - symWidth - symWidth1;
                                    if (raz < 0)
                                    {
                                        continue;
                                    }
                                    setAllowedRazWidthAbs.Add(Math.Abs(raz));
                                    if (setAllowedRazWidthAbs.Min() >= raz)
                                    {
                                        optWidth = symWidth + symWidth1;
                                    }
                                }
                            }
                        }
                        // L mode, second step: over ordered pairs of symbols both at optLength
                        // whose widths fit the layer, keep the last pair with equal MinSupport and
                        // equal d whose gap is not above the smallest gap seen so far. Gaps from
                        // pairs that fail the MinSupport or d test also enter that minimum.
                        if (SortOptimization == "L")
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                double symWidth = ParameterUtilsAc.GetParameter(list.ElementAt(i), "b").AsDouble();
                                double symDeep = ParameterUtilsAc.GetParameter(list.ElementAt(i), "d").AsDouble();
                                double symLength = ParameterUtilsAc.GetParameter(list.ElementAt(i), "Length").AsDouble();
                                double minSupport = ParameterUtilsAc.GetParameter(list.ElementAt(i), "MinSupport").AsDouble();
                                // Exact equality works here because optLength was copied from one
                                // of these same parameter values.
                                if (symLength == optLength)
                                {
                                    for (int j = 0; j < list.Count; j++)
                                    {
                                        double symWidth1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "b").AsDouble();
                                        double symDeep1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "d").AsDouble();
                                        double symLength1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "Length").AsDouble();
                                        double minSupport1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "MinSupport").AsDouble();
                                        if (symLength1 == optLength)
                                        {
                                            double raz = wallWidth - symWidth - symWidth1;
                                            if (raz >= 0)
                                            {
                                                setAllowedRazWidthAbs.Add(Math.Abs(raz));
                                                if ((minSupport == minSupport1) && (symDeep == symDeep1) && (setAllowedRazWidthAbs.Min() >= raz))
                                                {
                                                    optimalBeam1 = list.ElementAt(i);
                                                    optimalBeam2 = list.ElementAt(j);
                                                    optimalBeamSet[0] = optimalBeam1;
                                                    optimalBeamSet[1] = optimalBeam2;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (SortOptimization == "W")
                        {
                            // W mode, second step: among pairs whose widths add up exactly to
                            // optWidth and which share Length, MinSupport and d, the pair with the
                            // smallest non-negative length surplus is kept; a pair may be one
                            // symbol used twice.
                            for (int i = 0; i < list.Count; i++)
                            {
                                double symWidth = ParameterUtilsAc.GetParameter(list.ElementAt(i), "b").AsDouble();
                                double symDeep = ParameterUtilsAc.GetParameter(list.ElementAt(i), "d").AsDouble();
                                double symLength = ParameterUtilsAc.GetParameter(list.ElementAt(i), "Length").AsDouble();
                                double minSupport1 = ParameterUtilsAc.GetParameter(list.ElementAt(i), "MinSupport").AsDouble();
                                for (int j = 0; j < list.Count; j++)
                                {
                                    double symWidth1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "b").AsDouble();
                                    double symDeep1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "d").AsDouble();
                                    double symLength1 = ParameterUtilsAc.GetParameter(list.ElementAt(j), "Length").AsDouble();
                                    double minSupport = ParameterUtilsAc.GetParameter(list.ElementAt(j), "MinSupport").AsDouble();
                                    if ((symWidth + symWidth1 == optWidth) && (symLength == symLength1) && (minSupport1 == minSupport) && (symDeep == symDeep1))
                                    {
                                        double dlina = symLength - Width - 2 * minSupport1;
                                        // deltaL is lowered on each pick, so the pair with
                                        // the smallest surplus is kept.
                                        if (dlina >= 0 && dlina < deltaL)
                                        {
                                            deltaL = dlina;
                                            optimalBeam1 = list.ElementAt(i);
                                            optimalBeam2 = list.ElementAt(j);
                                            optimalBeamSet[0] = optimalBeam1;
                                            optimalBeamSet[1] = optimalBeam2;
                                        }
                                    }
                                }
                            }
                        }
                        // If no pair qualified, the single-beam chooser fills slot 0 and slot 1
                        // stays null, which Insert places as one beam.
                        if (optimalBeam1 == null && optimalBeam2 == null)
                        {
                            optimalBeam1 = _FindOptimalBeam(uiApp, element, list, SortOptimization);
                            optimalBeamSet[0] = optimalBeam1;
                        }
                    }
                }
            }
            return optimalBeamSet;
        }

        public static List<Line> GetBeamEdges(Autodesk.Revit.Creation.Application appCreate, FamilyInstance oMainBeam)
        {
            // Edges of the main beam plus, through recursion, those of each subcomponent that is a
            // family instance; the lists are concatenated without removing duplicates.
            List<Line> lsLine = GetBeamEdgesSingleElement(appCreate, oMainBeam);
            List<Element> subComponents = new List<Element>();
            SubComponentsUtils.GetAllSubcomonents(oMainBeam, ref subComponents);
            foreach (Element sc in subComponents)
            {
                if (sc is FamilyInstance)
                {
                    lsLine.AddRange(GetBeamEdges(appCreate, sc as FamilyInstance));
                }
            }
            return lsLine;
        }

        public static List<Line> GetBeamEdgesSingleElement(Autodesk.Revit.Creation.Application appCreate, FamilyInstance oMainBeam)
        {
            // Reads fine-detail geometry and turns each solid edge into a straight bound line
            // between its first two tessellation points, so a curved edge contributes only its
            // first chord. Solids inside a geometry instance are read from its instance geometry,
            // one level deep.
            List<Line> lsLine = new List<Line>();
            GeometryElement oGeometryElement = GeometryObjectUtils.GetGeometryElement(oMainBeam, appCreate, null, true, false, ViewDetailLevel.Fine, null);
            if (oGeometryElement != null)
            {
                foreach (GeometryObject oGeometryObject in oGeometryElement)
                {
                    if (oGeometryObject != null && oGeometryObject is Solid)
                    {
                        Solid oSolid = oGeometryObject as Solid;
                        if (oSolid != null && oSolid.Edges != null)
                        {
                            EdgeArrayIterator oEdgeArrayIterator = oSolid.Edges.ForwardIterator();
                            while (oEdgeArrayIterator.MoveNext())
                            {
                                if (oEdgeArrayIterator.Current is Edge)
                                {
                                    var vertices = (oEdgeArrayIterator.Current as Edge).Tessellate();
                                    Line oLine = null;
                                    try
                                    {
                                        // When the line can't be created, the edge is skipped and
                                        // the loop goes on with the next one.
                                        oLine = LineUtils.NewLine(vertices[0], vertices[1], true);
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                    lsLine.Add(oLine);
                                }
                            }
                        }
                    }
                    if (oGeometryObject != null && oGeometryObject is GeometryInstance)
                    {
                        GeometryElement oGeometryElementNew = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(oGeometryObject);
                        if (oGeometryElementNew != null)
                        {
                            foreach (GeometryObject oGeometryObjectNew in oGeometryElementNew)
                            {
                                if (oGeometryObjectNew != null && oGeometryObjectNew is Solid)
                                {
                                    Solid oSolid = oGeometryObjectNew as Solid;
                                    if (oSolid != null && oSolid.Edges != null)
                                    {
                                        EdgeArrayIterator oEdgeArrayIterator = oSolid.Edges.ForwardIterator();
                                        while (oEdgeArrayIterator.MoveNext())
                                        {
                                            if (oEdgeArrayIterator.Current is Edge)
                                            {
                                                var vertices = (oEdgeArrayIterator.Current as Edge).Tessellate();
                                                Line oLine = null;
                                                try
                                                {
                                                    oLine = LineUtils.NewLine(vertices[0], vertices[1], true);
                                                }
                                                catch (Exception)
                                                {
                                                    continue;
                                                }
                                                lsLine.Add(oLine);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lsLine;
        }

        public static bool FindIntersection(Autodesk.Revit.Creation.Application appCreate, Line oMainLine, FamilyInstance oBeam)
        {
            // True as soon as any face of any solid, direct or inside a geometry instance, returns
            // Overlap from Face.Intersect with the line; any other result keeps searching. A null
            // argument or no geometry gives false.
            if (oMainLine != null && oBeam != null && appCreate != null)
            {
                GeometryElement oGeometryElement = GeometryObjectUtils.GetGeometryElement(oBeam, appCreate, null, true, false, ViewDetailLevel.Fine, null);
                if (oGeometryElement != null)
                {
                    foreach (GeometryObject oGeometryObject in oGeometryElement)
                    {
                        if (oGeometryObject != null && oGeometryObject is Solid)
                        {
                            Solid oSolid = oGeometryObject as Solid;
                            if (oSolid != null && oSolid.Faces != null)
                            {
                                FaceArrayIterator oEdgeArrayIterator = oSolid.Faces.ForwardIterator();
                                while (oEdgeArrayIterator.MoveNext())
                                {
                                    if (oEdgeArrayIterator.Current is Face)
                                    {
                                        SetComparisonResult result = (oEdgeArrayIterator.Current as Face).Intersect(oMainLine);
                                        if (result == SetComparisonResult.Overlap)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        if (oGeometryObject != null && oGeometryObject is GeometryInstance)
                        {
                            GeometryElement oGeometryElementNew = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(oGeometryObject);
                            if (oGeometryElementNew != null)
                            {
                                foreach (GeometryObject oGeometryObjectNew in oGeometryElementNew)
                                {
                                    if (oGeometryObjectNew != null && oGeometryObjectNew is Solid)
                                    {
                                        Solid oSolid = oGeometryObjectNew as Solid;
                                        if (oSolid != null && oSolid.Faces != null)
                                        {
                                            FaceArrayIterator oEdgeArrayIterator = oSolid.Faces.ForwardIterator();
                                            while (oEdgeArrayIterator.MoveNext())
                                            {
                                                if (oEdgeArrayIterator.Current is Face)
                                                {
                                                    SetComparisonResult result = (oEdgeArrayIterator.Current as Face).Intersect(oMainLine);
                                                    if (result == SetComparisonResult.Overlap)
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static List<FamilySymbol> GetValidBeamTypes(Document doc, bool allowGenericModel, bool onlyLineBased = true, bool orderByName = true)
        {
            // Collects family symbols usable as beams. With onlyLineBased, only Structural Framing
            // types with curve-based placement are kept; otherwise framing and structural
            // connection types are collected, but only work-plane-based ones are kept.
            // allowGenericModel adds Generic Model types under the same placement rule, and an
            // exception stops collection with what was gathered so far.
            List<FamilySymbol> list = new List<FamilySymbol>();
            try
            {
                if (doc != null)
                {
                    FilteredElementCollector fWall = new FilteredElementCollector(doc);
                    ElementMulticategoryFilter categoryFilter = null;
                    if (onlyLineBased)
                    {
                        categoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_StructuralFraming,                        
                    });
                    }
                    else
                    {
                        categoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructConnections,
                    });
                    }
                    foreach (Element item in fWall.WherePasses(categoryFilter).WhereElementIsElementType())
                    {
                        FamilySymbol s2 = item as FamilySymbol;
                        if (s2 != null)
                        {
                            FamilyPlacementType placementType = s2.Family.FamilyPlacementType;
                            if (onlyLineBased)
                            {
                                if (placementType == FamilyPlacementType.CurveBased || placementType == FamilyPlacementType.CurveBasedDetail || placementType == FamilyPlacementType.CurveDrivenStructural)
                                {
                                    list.Add(s2);
                                }
                            }
                            else
                            {
                                if (placementType == FamilyPlacementType.WorkPlaneBased) { list.Add(s2); }
                            }
                        }
                    }
                    if (allowGenericModel)
                    {
                        FilteredElementCollector fParents = new FilteredElementCollector(doc);
                        foreach (Element item in fParents.OfCategory(BuiltInCategory.OST_GenericModel).WhereElementIsElementType())
                        {
                            FamilySymbol symbol = item as FamilySymbol;
                            if (symbol != null)
                            {
                                FamilyPlacementType placementType = symbol.Family.FamilyPlacementType;
                                if (onlyLineBased)
                                {
                                    if (placementType == FamilyPlacementType.CurveBased || placementType == FamilyPlacementType.CurveBasedDetail || placementType == FamilyPlacementType.CurveDrivenStructural)
                                    {
                                        list.Add(symbol);
                                    }
                                }
                                else
                                {
                                    if (placementType == FamilyPlacementType.WorkPlaneBased) { list.Add(symbol); }
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            if (!CollectionUtils.IsNullOrEmpty(list) & orderByName)
            {
                // Sorted by family name, then type name, with AlphanumComparatorFast; with
                // orderByName false the collector order is kept.
                list = list.OrderBy(x => x.Family.Name, new AlphanumComparatorFast<string>(false)).ThenBy(x => x.Name, new AlphanumComparatorFast<string>(false)).ToList();
            }
            return list;
        }

        public static void SetExtended(FamilyInstance chord, int endPoint, bool extendced)
        {
            // End index 0 or 1 selects the end; instances without an ExtensionUtility are left
            // unchanged and errors are dropped.
            try
            {
                if (chord != null && chord.ExtensionUtility != null)
                {
                    chord.ExtensionUtility.set_Extended(endPoint, extendced);
                }
            }
            catch { }
        }

        public static void LockMitter(FamilyInstance chord, int endPoint, bool lockMiter)
        {
            // Sets the miter lock at the given end through ExtensionUtility under the same rules
            // as SetExtended.
            try
            {
                if (chord != null && chord.ExtensionUtility != null)
                {
                    chord.ExtensionUtility.set_IsMiterLocked(endPoint, lockMiter);
                }
            }
            catch { }
        }

        public static void GetSideVectors(Element beam, ref XYZ wV, ref XYZ hV)
        {
            // Sets wV to the facing orientation and hV to the cross product of the positive
            // location direction with it, normalizing both when the product exists. If either
            // input vector is missing, the refs keep their incoming values. Example: a beam along
            // +X facing +Y gives hV = +X × +Y = +Z.
            try
            {
                if (beam != null)
                {
                    XYZ bV = GetBeamLocationLineVectorPositive(beam);
                    XYZ nV = VectorUtils.GetFacingOrientation(beam);
                    if (bV != null && nV != null)
                    {
                        wV = nV;
                        hV = VectorUtils.GetCrossProduct(bV, nV);
                        if (hV != null)
                        {
                            wV = wV.Normalize();
                            hV = hV.Normalize();
                        }
                    }
                }
            }
            catch { }
        }

        public static bool CantCutSolids(Element elementToBeCut, Element cuttingElement)
        {
            // True when both elements exist, SolidSolidCutUtils says the cutting element can cut
            // the other, and the cutting element is allowed for solid cuts; the failure reason is
            // discarded and exceptions give false.
            try
            {
                CutFailureReason failureReason;
                return elementToBeCut != null && cuttingElement != null && 
                SolidSolidCutUtils.CanElementCutElement(cuttingElement, elementToBeCut, out failureReason) && 
                SolidSolidCutUtils.IsAllowedForSolidCut(cuttingElement);
            }
            catch { }
            return false;
        }

        public static bool CantCutVoids(Element elementToBeCut, Element cuttingElement)
        {
            // Void-cut counterpart: true when the target can be cut with a void and the cutting
            // element is a void instance cutting element; exceptions give false.
            try
            {
                return elementToBeCut != null && cuttingElement != null &&
                InstanceVoidCutUtils.CanBeCutWithVoid(elementToBeCut) &&
                InstanceVoidCutUtils.IsVoidInstanceCuttingElement(cuttingElement);
            }
            catch { }
            return false;
        }

        public static string GetFMSortMarkOrMark(Element element)
        {
            // Prefers the FM SortMark text and falls back to the built-in Mark when that text is
            // null, empty or whitespace.
            string result = GetFMSortMark(element);
            if (String.IsNullOrWhiteSpace(result))
            {
                result = GetMark(element);
            }
            return result;
        }

        public static string GetFMSortMark(Element element)
        {
            return ParameterUtilsAc.GetParameterValueString(element, "FM SortMark");
        }

        public static string GetMark(Element element)
        {
            return ParameterUtilsAc.GetParameterValueString(element, BuiltInParameter.ALL_MODEL_MARK);
        }

        public static double GetBeamD(Element oBeam)
        {
            // Depth lookup in type-then-instance order like GetH, but d comes before h, there is
            // no source flag and there are no German or label fallbacks. The custom name from FM
            // SC Height Parameter Name is tried after d and h here, whereas GetH tries it first.
            // Nothing found or an exception gives 0.
            try
            {
                Parameter D = null;
                if (oBeam != null)
                { 
                    string propNameD = "";
                    try
                    {
                        object value = ParameterUtilsAc.GetParameterValueInstaceOrType(oBeam, "FM SC Height Parameter Name");
                        if (value != null) { propNameD = value.ToString(); }
                    }
                    catch { }
                    ElementType BeamType = CollectorUtils.GetObjectType(oBeam);
                    if (BeamType != null)
                    {
                        D = ParameterUtilsAc.GetParameter(BeamType, "d");
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(BeamType, "h");
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(BeamType, propNameD);
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(oBeam, propNameD);
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(BeamType, "height");
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                        D = ParameterUtilsAc.GetParameter(BeamType, "Height");
                        if (D != null)
                        {
                            return D.AsDouble();
                        }
                    }
                    D = ParameterUtilsAc.GetParameter(oBeam, "d");
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                    D = ParameterUtilsAc.GetParameter(oBeam, "h");
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                    D = ParameterUtilsAc.GetParameter(oBeam, propNameD);
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                    D = ParameterUtilsAc.GetParameter(BeamType, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                    D = ParameterUtilsAc.GetParameter(oBeam, "height");
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                    D = ParameterUtilsAc.GetParameter(oBeam, "Height");
                    if (D != null)
                    {
                        return D.AsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BeamUtils.GetBeamD. Не удалось получить габарит d/h c экземпляра или с типоразмера. Возможная ошибка: " + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Осевая линия по центру сечения балки, при необходимости удлинённая на выпуски в торцах
        /// </summary>
        /// <returns></returns>
        public static Curve GetCenterline(Element e, bool evaluateExtensionsParameter)
        {
            try
            {
                // Builds a line parallel to the recalculated location curve, starting from its
                // start shifted by half the section height along GetVectorByZ and running the same
                // length along its direction. Only straight locations work: a curved one makes the
                // Line cast null, and the method returns null through the catch.
                XYZ angelVectors = LocationUtils.GetVectorOfElementLocationLine(e);
                Curve c = LocationExtensionUtils.GetLocationCurveCurveRecalculated(e); //c тут досчитан с учетом Extension                
                double H = BeamUtils.GetH(e) / 2;
                double len = CurveUtils.GetLength(c);
                XYZ dir = (c as Line).Direction;
                XYZ p0 = c.GetEndPoint(0);
                XYZ v1 = BeamUtils.GetVectorByZ(e);
                XYZ p01 = p0 + v1 * H;
                XYZ p1 = p01 + dir * len;
                Line lineTmp = LineUtils.NewLineBound(p01, p1);

                // The line is lengthened at its start and end by START_EXTENSION and END_EXTENSION
                // only when both parameters are visible; if either is hidden, neither is applied.
                if (evaluateExtensionsParameter)
                {
                    Parameter p1BeamExt = ParameterUtilsAc.GetParameter(e, BuiltInParameter.START_EXTENSION);
                    Parameter p2BeamExt = ParameterUtilsAc.GetParameter(e, BuiltInParameter.END_EXTENSION);
                    if (ParameterUtilsAc.IsVisible(p1BeamExt) && ParameterUtilsAc.IsVisible(p2BeamExt))
                    {
                        lineTmp = LineUtils.LengthenLine(lineTmp, ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(e, BuiltInParameter.START_EXTENSION),
                                                       ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(e, BuiltInParameter.END_EXTENSION));
                    }
                }


                return lineTmp;
            }
            catch { }
            return null;
        }

        public static XYZ GetVectorByZ(Element element)
        {
            XYZ result = null;
            // Facing × hand when both or neither are flipped, hand × facing when exactly one is; a
            // single flip reverses one of the two vectors, and swapping the order cancels that
            // sign change. A null element or one that is not a FamilyInstance gets BasisZ.
            if (element is FamilyInstance)
            {
                FamilyInstance fi = element as FamilyInstance;
                if (fi.FacingFlipped && fi.HandFlipped)
                {
                    result = fi.FacingOrientation.CrossProduct(fi.HandOrientation);
                }
                else if ((!fi.HandFlipped) && (!fi.FacingFlipped))
                {
                    result = fi.FacingOrientation.CrossProduct(fi.HandOrientation);
                }
                else
                {
                    result = fi.HandOrientation.CrossProduct(fi.FacingOrientation);
                }
            }
            else
            {
                result = XYZ.BasisZ;//У наклонных балок/раскосов Orientation - вектор проецрованнный на ось Z. То есть для сложения вектора смещения - не подходит
            }
            return result;
        }

        public static bool IsStructuralFramingAndSloped(Element mainElement, bool checkFacinig = true)
        {
            // Only Structural Framing with a straight location line counts, and a line that is
            // neither horizontal nor vertical is sloped. A horizontal or vertical one is still
            // reported as sloped when checkFacinig is true and its facing orientation is not
            // horizontal; other categories or curved locations give false.
            if (CategoryUtils.IsElementOfCategory(mainElement, BuiltInCategory.OST_StructuralFraming))
            {
                Line curve = LocationUtils.GetLocationCurveLine(mainElement);
                if (curve != null)//исключим чисто вертикальные ригели, типа хомутов или тех что крепят не к поверхности
                {
                    bool isSloped = !(CurveUtils.IsHorizontal(curve) || CurveUtils.IsCurveVertical(curve));
                    if (!isSloped && !(VectorUtils.IsHorizontal((mainElement as FamilyInstance).FacingOrientation)) && checkFacinig)
                    {
                        isSloped = true;
                    }
                    return isSloped;
                }
            }
            return false;
        }


        #region
        public static double GetCutOffset(Element joinsTo)
        {
            // Uses the Cut Offset value from the instance or its type; when that is zero, the
            // offset falls back to half the width from GetB. Example: no offset and b = 0.3 give
            // 0.15.
            double cutofset = ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(joinsTo, "Cut Offset");

            if (DoubleUtilities.IsZero(cutofset))
            {
                cutofset = BeamUtils.GetB(joinsTo) / 2;
            }
            return cutofset;
        }

        private static double GetVy(Element joinsTo)
        {
            return ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(joinsTo, "vy");
        }

        public static double GetCutLength(Element beam)
        {
            return ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH);
        }
        #endregion
        #endregion
    }
}
