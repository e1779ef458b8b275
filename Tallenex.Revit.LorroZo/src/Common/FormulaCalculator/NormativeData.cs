/*
 * Wraps a public list of NormativeDataItem entries with no further logic.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Common.FormulaCalculator
{
    public class NormativeData
    {
        public List<NormativeDataItem> NormativeDataItems;
    }

}
