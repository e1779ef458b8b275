using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader.CCSSpaceFunctionClassification
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class CCSSpaceFunctionClassificationClassSubclassSynonym
    {
        private string conceptField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Concept
        {
            get
            {
                return this.conceptField;
            }
            set
            {
                this.conceptField = value;
            }
        }
    }
}
