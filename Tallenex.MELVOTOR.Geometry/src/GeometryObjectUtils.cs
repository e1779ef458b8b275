using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class GeometryObjectUtils
    {
        /// <summary>
        /// The element's geometry, with the options given or with ones made of the settings
        /// (the view, when given, instead of the detail level).
        /// </summary>
        public static GeometryElement GetGeometryElement(Element element, Autodesk.Revit.Creation.Application appCreate, Options options, bool computeReferences, bool includeNonVisibleObjects, ViewDetailLevel detailLevel, View view)
        {
            if (options == null)
            {
                options = new Options { ComputeReferences = computeReferences, IncludeNonVisibleObjects = includeNonVisibleObjects };
                if (view != null)
                {
                    options.View = view;
                }
                else
                {
                    options.DetailLevel = detailLevel;
                }
            }
            return element.get_Geometry(options);
        }

        /// <summary>
        /// The instance's geometry placed in the model; null for other objects.
        /// </summary>
        public static GeometryElement GetInstanceGeometryElementFromGeometryInstance(GeometryObject geometryObject)
        {
            return (geometryObject as GeometryInstance)?.GetInstanceGeometry();
        }

        /// <summary>
        /// The family's own geometry, with the transform that places it; null for other objects.
        /// </summary>
        public static GeometryElement GetSymbolGeometryElementFromGeometryInstance(GeometryObject geometryObject, ref Transform transform)
        {
            if (geometryObject is GeometryInstance instance)
            {
                transform = instance.Transform;
                return instance.GetSymbolGeometry();
            }
            return null;
        }
    }
}
