/*
 * Fits a straight line through two chart points in log10-log10 space and writes the resulting
 * coefficients, plus an airflow value, into types of a Revit family document. Points P0 and P1 are
 * stored through properties that also raise matching flags, and once both are set
 * CalculateABParameters fills the public A and B fields from them. Each write method switches
 * FamilyManager.CurrentType to the held familyType, creates the target parameter if it is absent,
 * sets its value and switches back to the previous current type. The Revit document and family
 * type are left out of XML serialization, so a deserialized instance needs them assigned before
 * any Revit call.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    using System;
    using System.Collections.Generic;

    using Autodesk.Revit.DB;

    using System.Xml.Serialization;
    using Tallenex.Revit.LE.Extentions.Utilities;
 

    public class ChartFamilyType
    {
          public double LwaStart;
      public     double LwaEnd;
        /// <summary>
        /// Excluded from XML output; it must be assigned before GetDiameter or any write method
        /// does anything, since each checks it for null first.
        /// </summary>
        [XmlIgnore]
        public FamilyType familyType;
      public double A;
      public    double B;
      
        [XmlIgnore]
          public Document doc;
        public double diameter;

        private MyPoint valueP0;//задаем точку минимальный рпм
        public bool isSetvalueP0;
        private MyPoint valueP1;//задаем точку максимальный рпм
        public bool isSetvalueP1;
        private bool isAAndBCalculated;


        public MyPoint ValueP0
        {
            get
            {
                return valueP0;
            }
            set
            {
                valueP0 = value;
                isSetvalueP0 = true;
            }
        }

        public MyPoint ValueP1
        {
            get
            {
                return valueP1;
            }
            set
            {
                valueP1 = value;
                isSetvalueP1 = true;
            }
        }

        public bool IsAAndBCalculated
        {
            get
            {
                if (isSetvalueP0 && isSetvalueP1)
                    return true;
                else
                    return false;
            }
        }

        private MyPoint typePointForB; //тчка вычесленная по лог. координатам точки типа весь вентилятор, используется для вычисления B
        public bool isSettypePointForB;

        public MyPoint TypePointForB
        {
            get { return typePointForB; }
            set
            {
                typePointForB = value;
                isSettypePointForB = true;
            }
        }

        public MyPoint xyPoint; ////// логарифмы
        public MyPoint logPoint; /////// логарифмы
        public MyPoint dbPoint; /////// исходные

        [XmlIgnore]
        private ImageValueReader form;
        public string name = "";
        /// <summary>
        /// Parameterless constructor for XML deserialization; it leaves doc, familyType and form
        /// null.
        /// </summary>
        public ChartFamilyType()
        {
        }

        public ChartFamilyType(Document doc, ImageValueReader forma)
        {
            this.doc = doc;
            form = forma;
        }

        public void CalulateAllParameters()
        {
             
        }

        /// <summary>
        /// Makes familyType the manager's current type and reads the duct width parameter from it.
        /// A null AsDouble result becomes 0. Any exception, including a null doc, is logged and 0
        /// is returned. The result is also cached in the diameter field.
        /// </summary>
        public double GetDiameter()
        {
            try
            {
            if (familyType!=null&& doc.IsFamilyDocument)
            {
                FamilyManager familyMgr = doc.FamilyManager;
                familyMgr.CurrentType = familyType;
                FamilyParameter diameterParameter = familyMgr.get_Parameter(GlobalParameters.ductWidthParameterName);
                double doubleDiameterParamaterData = familyType.AsDouble(diameterParameter) ?? 0;
                diameter = doubleDiameterParamaterData;
                return doubleDiameterParamaterData;
            }
             
 
        }
 catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
            }
            return 0;
        }


        /// <summary>
        /// Overwrites each point's X and Y in place with their base-10 logarithms, so the caller's
        /// list is changed. A coordinate of 0 becomes -Infinity and a negative one becomes NaN.
        /// </summary>
        private void LogPoints(List<MyPoint> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Y = Math.Log10(points[i].Y);
                points[i].X = Math.Log10(points[i].X);
            }
        }

        /// <summary>
        /// Рассчитывает параметры A и B по двум точкам
        /// </summary>
        /// <returns></returns>
        public MyPoint CalculateABParameters()
        {//y=a*x+b
            // Slope between the two points on log-log axes. For P0 = (10, 100) and P1 = (100,
            // 1000) the logs are (1, 2) and (2, 3), so A = (3 - 2) / (2 - 1) = 1. Equal X values
            // divide by zero and give an infinite or NaN slope.
            A = (Math.Log10(valueP1.Y) - Math.Log10(valueP0.Y)) / (Math.Log10(valueP1.X) - Math.Log10(valueP0.X));
            // Intercept taken through P1: with the same example B = 3 - 2 * 1 = 1. The returned
            // point carries A as X and B as Y.
            B = Math.Log10(valueP1.Y) - Math.Log10(valueP1.X) * A;

            return new MyPoint(A, B);
        }

        /// <summary>
        /// Записывает параметр А в семейство
        /// </summary>
        /// <param name="parameterAValue"></param>
        public void WriteAParameter(double parameterAValue)
        {
            try
            {
                if (familyType != null && doc.IsFamilyDocument)
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    // FamilyManager.Set writes to the current type, so the previous current type
                    // is saved here and restored after the write.
                    FamilyType defType = familyMgr.CurrentType;
                    familyMgr.CurrentType = familyType;
                    if (familyMgr.get_Parameter(GlobalParameters.AParameterName) == null)
                        try
                        {
                            // Created as a type parameter (isInstance false) with no group. A
                            // failure is only logged, and the lookup below then decides whether
                            // Set can proceed.
                            familyMgr.AddParameter(GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID,
                                                   ParameterType.Number, false);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                        }
                    FamilyParameter AParameter = familyMgr.get_Parameter(GlobalParameters.AParameterName);
                    familyMgr.Set(AParameter, parameterAValue);
                    familyMgr.CurrentType = defType;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(ex);
            }
        }

        /// <summary>
        /// Записывает параметр B в семейство
        /// </summary>
        /// <param name="docu"></param>
        public void WriteBParameter(Document docu)
        {
            try
            {
                if (familyType != null && docu.IsFamilyDocument)
                {
                    FamilyManager familyMgr = docu.FamilyManager;
                    FamilyType defType = familyMgr.CurrentType;
                    familyMgr.CurrentType = familyType;
                    FamilyParameter famParamSpeedTxt = null;
                    if (familyMgr.get_Parameter(GlobalParameters.BParameterName) == null)
                    {
                        try
                        {
                            // The new parameter is added inside a SubTransaction, which Revit
                            // allows only while an outer transaction is open on the same document.
                            SubTransaction sub = new SubTransaction(docu);
                            sub.Start();
                            famParamSpeedTxt = familyMgr.AddParameter(GlobalParameters.BParameterName,
                                                                       BuiltInParameterGroup.INVALID,
                                                                       ParameterType.Number, false);
                             
                            sub.Commit();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                    {

                        famParamSpeedTxt = familyMgr.get_Parameter(GlobalParameters.BParameterName);
                    }


                   

                    // If adding the parameter failed, famParamSpeedTxt is still null, Set throws,
                    // and the outer catch ends the call without any logging.
                    familyMgr.Set(famParamSpeedTxt, B);

                    familyMgr.CurrentType = defType;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Записывает расход воздуха в семейство
        /// </summary>
        /// <param name="parameterValue"></param>
        internal void WriteQParameter(double parameterValue)
        {
            try
            {
                if (familyType != null && doc.IsFamilyDocument)
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    FamilyType defType = familyMgr.CurrentType;
                    familyMgr.CurrentType = familyType;
                    if (familyMgr.get_Parameter(GlobalParameters.AirFlowParameterName) == null)
                        try
                        {
                            // Unlike A and B, the airflow parameter is created as an instance
                            // parameter (isInstance true) with the HVAC airflow type in the
                            // mechanical airflow group.
                            familyMgr.AddParameter(GlobalParameters.AirFlowParameterName,
                                                   BuiltInParameterGroup.
                                                       PG_MECHANICAL_AIRFLOW,
                                                   ParameterType.HVACAirflow, true);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(ex);
                        }
                    FamilyParameter flowParameter = familyMgr.get_Parameter(GlobalParameters.AirFlowParameterName);
                    familyMgr.Set(flowParameter, parameterValue);

                    familyMgr.CurrentType = defType;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }




}
