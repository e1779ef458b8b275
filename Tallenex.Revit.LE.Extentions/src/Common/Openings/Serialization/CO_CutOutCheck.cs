/*
 * Pairs two lists: Old holds existing PelreLia_CutOut records and New holds PelreLiaElementPair
 * entries. The add methods only append, with no check for null or repeated items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

using System.Windows;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Openings.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class CO_CutOutCheck
    {
        public List<PelreLia_CutOut> Old;
        public List<PelreLiaElementPair> New;

        /// <summary>
        /// Both lists start empty, so callers can add without first checking for null.
        /// </summary>
        public CO_CutOutCheck()
        {
            Old = new List<PelreLia_CutOut>();
            New = new List<PelreLiaElementPair>();
        }

        public void AddOld(PelreLia_CutOut o)
        {
            Old.Add(o);

        }

        public void AddNew(PelreLiaElementPair o)
        {
            New.Add(o);
        }
    }
}
