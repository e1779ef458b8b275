/*
 * Pairs a resource key with a ResourceManager and looks up an image by that key. The manager's
 * base name is kept in a plain field, while the manager itself is marked to be skipped by XML
 * serialization.
 */
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing.Imaging;


namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterSetResourceManager
    {

        public RuleParameterSetResourceManager() { }
        public RuleParameterSetResourceManager(string Value, ResourceManager Resource)
        {
            this.Value = Value;
            this.BaseName = Resource.BaseName;
            this.Resource = Resource;
        }

        /// <summary>
        /// Because of XmlIgnore, a deserialized instance has a null Resource. GetImageDefault then
        /// throws inside its try and returns null until a manager is assigned.
        /// </summary>
        [XmlIgnore]
        public ResourceManager Resource;
        public string Value;

        public string BaseName;
        /// <summary>
        /// Get default image from resource based on Value
        /// </summary>
        /// <returns></returns>
        public Image GetImageDefault()
        {
             
            try
            {
                // Gets the current-culture set, creating it if needed and falling back to parent
                // cultures, then compares each key with Value; a matching entry that is not an
                // Image is passed over.
                ResourceSet rs = Resource.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                foreach (DictionaryEntry d in rs)
                {
                    if (d.Key.ToString() == Value)
                    {
                        var image = d.Value as Image;
                        if (image != null)
                        {
                            return image;
                        }
                    }
                }

                
            }
            catch (Exception ex) { 
                Utilities.DebugUtilities.WriteLine(" aaaa  ",ex); }
            // Null means either no Image under that key or a failure during the lookup, which is
            // only logged.
            return null;
        }
    }
}
