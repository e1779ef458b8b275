/*
 * Three overloads pass straight to doc.Create.NewFamilyInstance: a point or a curve with a level
 * and structural type, or a point in a view for an annotation symbol.
 */
using Autodesk.Revit.DB.Structure;

namespace Tallenex.FENNOTOR.ElementUtils.CreateElementUtils
{
    /// <summary>
    /// Places family instances through the document's factory.
    /// </summary>
    public static class CreateFamilyInstanceUtils
    {
        public static FamilyInstance NewFamilyInstance(Document doc, XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return doc.Create.NewFamilyInstance(location, symbol, level, structuralType);
        }

        public static FamilyInstance NewFamilyInstance(Document doc, Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return doc.Create.NewFamilyInstance(curve, symbol, level, structuralType);
        }

        /// <summary>
        /// Places the annotation in the given view rather than on a level.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(Document doc, XYZ location, AnnotationSymbolType symbol, View view)
        {
            return doc.Create.NewFamilyInstance(location, symbol, view);
        }
    }
}
