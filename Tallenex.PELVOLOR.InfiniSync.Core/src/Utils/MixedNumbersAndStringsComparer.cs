using System.Collections.Generic;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    /// <summary>
    /// Orders systems by ProductID: numbers by value and before text, text by ordinal order.
    /// </summary>
    public class MixedNumbersAndStringsComparer : IComparer<SysElementModel>
    {
        public int Compare(SysElementModel x, SysElementModel y)
        {
            bool xIsNumber = decimal.TryParse(x.ProductID, out decimal xNumber);
            bool yIsNumber = decimal.TryParse(y.ProductID, out decimal yNumber);
            if (xIsNumber && yIsNumber) return xNumber.CompareTo(yNumber);
            if (xIsNumber != yIsNumber) return xIsNumber ? -1 : 1;
            return string.CompareOrdinal(x.ProductID, y.ProductID);
        }
    }
}
