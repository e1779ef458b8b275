/*
 * Reads and writes the cross-section width and height of Revit structural framing elements.
 * GetWidthAndHeight tries the built-in section parameters on the instance, then on its family
 * type, then falls back to parameter names taken from resources. GetBeamH, GetBeamB and their
 * setters search fixed short names on the element and then on its type. They use the first
 * parameter found, and they swallow exceptions. GetBeamBTransformed and GetBeamHTransformed first
 * decide from the beam's structural usage and bend angle whether b and h swap roles, then delegate
 * to GetBeamB or GetBeamH. Angle and Location work on the beam's location curve.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
    public static class Util
    {     
       /// <summary>
        /// Получить высоты и ширину семейств
        /// </summary>        
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double Width, ref double Height)
        {
            // Width and Height are ref parameters, so each keeps its caller-supplied value when
            // the matching parameter is missing or not stored as a double.
            Parameter oParW = oFamilyInstance.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);
            Parameter oParH = oFamilyInstance.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);

            if (oParW != null && (oParW.StorageType == StorageType.Double))
                Width = oParW.AsDouble();
            if (oParH != null && (oParH.StorageType == StorageType.Double))
                Height = oParH.AsDouble();

            if (oFamilyInstance.Symbol != null)
            {

                // A value within 0.001 internal units of zero counts as unset, and only then is
                // the family type (Symbol) consulted; a non-zero value read from the instance is
                // kept.
                if (Math.Abs(Width) < 0.001)
                {
                    oParW = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);
                    if (oParW != null && (oParW.StorageType == StorageType.Double))
                        Width = oParW.AsDouble();
                }
                if (Math.Abs(Height) < 0.001)
                {
                    oParH = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);
                    if (oParH != null && (oParH.StorageType == StorageType.Double))
                        Height = oParH.AsDouble();
                }
            }
            // The name-based lookup runs whenever the last built-in lookup for that dimension
            // returned no parameter, and its result, possibly 0, replaces the current value,
            // including one supplied by the caller.
            if (oParW == null) { Width = GetWidthByName(oFamilyInstance); }
            if (oParH == null) { Height = GetHeightByName(oFamilyInstance); }
        }

       /// <summary>
        /// Получить ширину по имени параметра
        /// </summary>
        public static double GetWidthByName(FamilyInstance oFamilyInstance)
        {
            // The resource holds candidate parameter names separated by ';'. Every name is tried
            // on the instance before any is tried on its type, and the first double-valued match
            // wins. Example: with names "A;B" and only B on the instance, B is returned from the
            // instance and the type is never checked.
            string mlWidth = Tallenex.Revit.LE.Extentions.Properties.Resources.mlWidth;
            string[] ParamNamesRU = mlWidth.Split(';');
            foreach (string ParamName in ParamNamesRU)
            {
                Parameter oParHRu = oFamilyInstance.get_Parameter(ParamName);
                if (oParHRu != null && (oParHRu.StorageType == StorageType.Double))
                    return oParHRu.AsDouble();
            }
            foreach (string ParamName in ParamNamesRU)
            {
                Parameter oParHRu = oFamilyInstance.Symbol.get_Parameter(ParamName);
                if (oParHRu != null && (oParHRu.StorageType == StorageType.Double))
                    return oParHRu.AsDouble();
            }
            // 0 also means "not found", so a caller cannot tell a missing parameter from a
            // zero-sized one.
            return 0;
        }

        public static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            // Same two-pass search as GetWidthByName, over the height name list instead.
            string mlHeight = Tallenex.Revit.LE.Extentions.Properties.Resources.mlHeight;
            string[] ParamNamesRU = mlHeight.Split(';');
            foreach (string ParamName in ParamNamesRU)
            {
                Parameter oParHRu = oFamilyInstance.get_Parameter(ParamName);
                if (oParHRu != null && (oParHRu.StorageType == StorageType.Double))
                    return oParHRu.AsDouble();
            }
            foreach (string ParamName in ParamNamesRU)
            {
                Parameter oParHRu = oFamilyInstance.Symbol.get_Parameter(ParamName);
                if (oParHRu != null && (oParHRu.StorageType == StorageType.Double))
                    return oParHRu.AsDouble();
            }

            return 0;
        }

        /// <summary>
        /// Tries the names h, d, H and D, in that order, on the element, then on its type from
        /// ElementUtil.GetObjectType, and returns the first parameter found via AsDouble. A null
        /// element, no match or any exception gives 0.
        /// </summary>
        public static double GetBeamH(Element oBeam)
        {
            try
            {
                Parameter oPar = null;
                if (oBeam != null)
                {
                    oPar = oBeam.get_Parameter("h"); if (oPar != null) { return oPar.AsDouble(); }
                    oPar = oBeam.get_Parameter("d"); if (oPar != null) { return oPar.AsDouble(); }
                    oPar = oBeam.get_Parameter("H"); if (oPar != null) { return oPar.AsDouble(); }
                    oPar = oBeam.get_Parameter("D"); if (oPar != null) { return oPar.AsDouble(); }

                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oPar = oElementType.get_Parameter("h"); if (oPar != null) { return oPar.AsDouble(); }
                        oPar = oElementType.get_Parameter("d"); if (oPar != null) { return oPar.AsDouble(); }
                        oPar = oElementType.get_Parameter("H"); if (oPar != null) { return oPar.AsDouble(); }
                        oPar = oElementType.get_Parameter("D"); if (oPar != null) { return oPar.AsDouble(); }
                    }   
                 }
            }
            catch (Exception){}

            return 0;
        }

        /// <summary>
        /// Writes valueAPI to the first parameter found in the same order GetBeamH reads, so reads
        /// and writes target the same parameter. A match on the type changes every instance of that
        /// type. The call needs an open Revit transaction, and any exception from Set is swallowed,
        /// so the caller gets no sign that nothing was written.
        /// </summary>
        public static void SetBeamH(Element oBeam , double valueAPI)
        {
            try
            {
                Parameter oPar = null;
                if (oBeam != null)
                {
                    oPar = oBeam.get_Parameter("h"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                    oPar = oBeam.get_Parameter("d"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                    oPar = oBeam.get_Parameter("H"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                    oPar = oBeam.get_Parameter("D"); if (oPar != null) { oPar.Set(valueAPI); return ; }

                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oPar = oElementType.get_Parameter("h"); if (oPar != null) { oPar.Set(valueAPI); return; }
                        oPar = oElementType.get_Parameter("d"); if (oPar != null) { oPar.Set(valueAPI); return; }
                        oPar = oElementType.get_Parameter("H"); if (oPar != null) { oPar.Set(valueAPI); return; }
                        oPar = oElementType.get_Parameter("D"); if (oPar != null) { oPar.Set(valueAPI); return; }
                    }
                }
            }
            catch (Exception) { }

            return ;
        }

        /// <summary>
        /// Получить ширину с учетом поворота
        /// </summary>
        public static double GetBeamBTransformed(Element oBeam)
        {
            double b = 0;
            // GetBeamTransformedWay catches its own exceptions and then returns its current value,
            // true by default, and true means b is read as the width.
            bool bTransformedWay = GetBeamTransformedWay(oBeam);
            try
            {
                if (bTransformedWay) { b = GetBeamB(oBeam); }
                else { b = GetBeamH(oBeam); }
            }
            catch (Exception Err) { DebugUtilities.WriteLine(" GetBeamBTransformed(Autodesk.Revit.DB.Element oBeam) ", Err); }

            return b;
        }

        /// <summary>
        /// Mirrors GetBeamBTransformed: without a swap it returns h, with a swap it returns b, so
        /// the two methods always return the two dimensions in opposite roles.
        /// </summary>
        public static double GetBeamHTransformed(Element oBeam)
        {
            double b = 0;
            bool bTransformedWay = GetBeamTransformedWay(oBeam);
            try
            {
                if (bTransformedWay) { b = GetBeamH(oBeam); }
                else { b = GetBeamB(oBeam); }
            }
            catch (Exception Err) { DebugUtilities.WriteLine(" GetBeamHTransformed(Autodesk.Revit.DB.Element oBeam) ", Err); }

            return b;
        }

        /// <summary>
        /// Получить будет ли поворот b,h
        /// </summary>
        private static bool GetBeamTransformedWay(Element oBeam)
        {
            // Starts as "no swap", and each of the two conditions below toggles it, so when both
            // hold they cancel. Example: a Girder with a 90 degree bend angle toggles twice and
            // ends true, while a beam with neither Girder nor Joist usage at 90 degrees ends
            // false.
            bool bTransformedWay = true;
            try
            {
                FamilyInstance oFamilyInstance = oBeam as FamilyInstance;
                if (oFamilyInstance != null)
                {
                    if (oFamilyInstance.StructuralUsage == StructuralInstanceUsage.Girder ||
                        oFamilyInstance.StructuralUsage == StructuralInstanceUsage.Joist)
                    { bTransformedWay = !bTransformedWay; }

                    // The angle counts as unrotated when it is within 15 degrees of 0 or of pi.
                    // Example: 170 degrees gives |pi - rotation| of 10 degrees and counts as
                    // unrotated, while 45 degrees passes neither test and toggles the flag. If the
                    // cast or the lookup throws, the toggle from the usage check is kept.
                    double Rotation = (double)ElementInfoCS.GetParameterValue(oFamilyInstance, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                    if (!(Math.Abs(Rotation) <= 15 * Math.PI / 180 || Math.Abs(Math.PI - Rotation) <= 15 * Math.PI / 180))
                    { bTransformedWay = !bTransformedWay; }
                }
            }
            catch (Exception Err) { DebugUtilities.WriteLine(" GetBeamTransformedWay(Autodesk.Revit.DB.Element oBeam) ", Err); }

            return bTransformedWay;
        }

        /// <summary>
        /// Width lookup over the names b and then bf, first on the element and then on its type. A
        /// null element, no match or any exception returns 0.
        /// </summary>
        public static double GetBeamB(Element oBeam)
        {
            try
            {
                Parameter oPar = null;
                if (oBeam != null)
                {
                    oPar = oBeam.get_Parameter("b"); if (oPar != null) { return oPar.AsDouble(); }
                    oPar = oBeam.get_Parameter("bf"); if (oPar != null) { return oPar.AsDouble(); }

                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oPar = oElementType.get_Parameter("b"); if (oPar != null) { return oPar.AsDouble(); }
                        oPar = oElementType.get_Parameter("bf"); if (oPar != null) { return oPar.AsDouble(); }
                    }
                }
            }
            catch (Exception){}

            return 0;
        }

        /// <summary>
        /// Writes to the first of b or bf found, in the same order GetBeamB reads. A match on the
        /// type changes all instances of that type, and exceptions are swallowed.
        /// </summary>
        public static void SetBeamB(Element oBeam, double valueAPI)
        {
            try
            {
                Parameter oPar = null;
                if (oBeam != null)
                {
                    oPar = oBeam.get_Parameter("b"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                    oPar = oBeam.get_Parameter("bf"); if (oPar != null) { oPar.Set(valueAPI); return ; }

                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oPar = oElementType.get_Parameter("b"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                        oPar = oElementType.get_Parameter("bf"); if (oPar != null) { oPar.Set(valueAPI); return ; }
                    }
                }
            }
            catch (Exception) { }

            return ;
        }

        /// <summary>
        /// Delegates to MyGeometry.CurveAngle on the two location curves, so both beams must be
        /// curve-located.
        /// </summary>
        public static double Angle(FamilyInstance oBeam1, FamilyInstance oBeam2)
        {
            Curve location1 = Location(oBeam1);
            Curve location2 = Location(oBeam2);
            return MyGeometry.CurveAngle(location1, location2);
        }

        public static Curve Location(FamilyInstance oBeam)
        {
            // An instance placed by a point has no LocationCurve, so the cast yields null and the
            // next line throws NullReferenceException.
            LocationCurve locationCurve =oBeam.Location as LocationCurve;
            return locationCurve.Curve; 
        }
     }
}
