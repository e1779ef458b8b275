/*
 * Holds a mutable copy of a Revit XYZ in three public fields that XmlSerializer can write and
 * read. GetXYZ and GetXYZWithZ turn the stored values back into Revit points.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Serialization
{
    /// <summary>
    /// Serialization Wrapper for XYZ class from Revit API.
    /// </summary>
    [Serializable]
    public class XYZ
    {
        public double X;

        public double Y;

        public double Z;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances during reading.
        /// </summary>
        public XYZ()
        {

        }

        public XYZ(Autodesk.Revit.DB.XYZ xyz)
        {
            this.X = xyz.X;
            this.Y = xyz.Y;
            this.Z = xyz.Z;
        }

        public XYZ(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public Autodesk.Revit.DB.XYZ GetXYZ()
        {
            return new Autodesk.Revit.DB.XYZ(this.X, this.Y, this.Z);
        }

        /// <summary>
        /// X and Y are kept and Z is replaced. For example, (1,2,3) with z=0 gives (1,2,0).
        /// </summary>
        public Autodesk.Revit.DB.XYZ GetXYZWithZ(double z)
        {
            return new Autodesk.Revit.DB.XYZ(this.X, this.Y, z);
        }

        /// <summary>
        /// This method changes the instance in place and ignores a null argument. For example,
        /// (1,2,3) plus (1,0,-3) becomes (2,2,0).
        /// </summary>
        public void AddTranslationVec(XYZ transaltionVec)
        {
            if(transaltionVec != null)
            {
                this.X = this.X + transaltionVec.X;
                this.Y = this.Y + transaltionVec.Y;
                this.Z = this.Z + transaltionVec.Z;
            }
            
        }


    }



}
