/*
 * Keeps three layout direction vectors as XYZPoint values, and the constructor wraps each Revit
 * XYZ it receives.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class LayoutVectorsS
    {
        public XYZPoint LRV { get; set; } //LeftToRightVector

        public XYZPoint BTV { get; set; } //BottomToTopVector

        public XYZPoint NV { get; set; } //NormalVector

        public LayoutVectorsS()
        {
        }

        public LayoutVectorsS(XYZ lr, XYZ bt, XYZ n)
        {
            LRV = new XYZPoint(lr);
            BTV = new XYZPoint(bt);
            NV = new XYZPoint(n);
        }
    }
}
