/*
 * Defines the abstract, XML-serializable table of marks and display names keyed by an integer enum
 * value; the two XmlInclude attributes let XmlSerializer handle either derived type through a base
 * reference.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using System;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    [Serializable]
    [XmlInclude(typeof(SMEnumStructuralUsage))]
    [XmlInclude(typeof(SMEnumStructuralMaterialType))]
    public abstract class SMEnum
    {
        /// <summary>
        /// Mark of the specified value
        /// </summary>
        public abstract SerializableDictionary<int, string> Marks { get; set; }

        /// <summary>
        /// Name of the specified value
        /// </summary>
        public abstract SerializableDictionary<int, string> Names { get; }

        public SMEnum Clone()
        {
            // MemberwiseClone is shallow, so the copy holds the same dictionary references as the
            // original.
            return (SMEnum)MemberwiseClone();
        }
    }    
}
