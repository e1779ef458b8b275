/*
 * ElementInfoAnalysis extends ElementInfoCS and adds only an empty public constructor.
 */
namespace Tallenex.Revit.LorroZo.Common
{
    public class ElementInfoAnalysis : ElementInfoCS
    {
        public ElementInfoAnalysis() {}
    }
}
