/*
 * Wraps a FamilySymbol so that its ToString returns the family and type name.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class FamilySymbolExt
    {
        public FamilySymbol Symbol { get; set; }

        public FamilySymbolExt()
        {
        }

        public FamilySymbolExt(FamilySymbol symbol)
        {
            Symbol = symbol;
        }

        public override string ToString()
        {
            return Symbol.GetFamilyAndTypeName();
        }

        /// <summary>
        /// Wraps each symbol in input order. A null input list ends in the catch and gives an empty
        /// list.
        /// </summary>
        public static List<FamilySymbolExt> ConvertFromList(List<FamilySymbol> familySymbols)
        {
            List<FamilySymbolExt> familySymbolsExt = new List<FamilySymbolExt>();

            try
            {
                familySymbols.ForEach(x => familySymbolsExt.Add(new FamilySymbolExt(x)));
            }
            catch
            {
            }

            return familySymbolsExt;
        }
    }
}
