/*
 * Pairs a Revit Document with the Instance that places it in a host model, and converts points and
 * vectors between the main document's coordinates and that instance's own coordinates. The forward
 * direction applies the instance transform and the reverse direction applies its inverse. A null
 * instance is treated as identity, so coordinates come back unchanged. Any exception during
 * conversion is logged and turns into a null result, so callers must be ready for null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common
{
    public class LinkedDocumentInformation
    {
        public string documentTitle { get; set; }
        public Document document { get; set; }
        public Instance instance { get; set; }


        public LinkedDocumentInformation(Document document, Instance instance)
        {
            this.document = document;
            this.instance = instance;
            // The title is read once here, so the property holds the value the document had at
            // construction.
            documentTitle = document.Title;
        }

        public static List<LinkedDocumentInformation> GetAllDocumentsInformation(Document document)
        {
           return DocumentManager.GetAllDocumentsInformation(document);
        }

        public XYZ OfPointInInstance(XYZ point)
        {
            try
            {
                if (this.instance == null)
                {
                    return point;
                }

                // The inverse maps main-document coordinates into the linked document. For
                // example, if the transform translates by (10,0,0), the point (12,0,0) becomes
                // (2,0,0).
                return this.instance.GetTransform().Inverse.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public XYZ OfVectorInInstance(XYZ vector)
        {
            try
            {
                if (this.instance == null)
                {
                    return vector;
                }

                // OfVector applies only the rotational and scaling part of the transform, so a
                // pure translation leaves a vector unchanged.
                return this.instance.GetTransform().Inverse.OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        public XYZ OfPointInMainDocument(XYZ point)
        {
            try
            {
                if (this.instance == null)
                {
                    return point;
                }

                return this.instance.GetTransform().OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            // This is reached only when the transform call threw; null signals the failure to the
            // caller.
            return null;
        }

        public XYZ OfVectorInMainDocument(XYZ vector)
        {
            try
            {
                if (this.instance == null)
                {
                    return vector;
                }

                return this.instance.GetTransform().OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}
