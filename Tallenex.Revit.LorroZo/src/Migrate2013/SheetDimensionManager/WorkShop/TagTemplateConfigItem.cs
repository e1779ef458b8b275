/*
 * Holds the chosen tag type setting, saves it to TagTemplate.xml as an integer id, unique id and
 * name, and resolves it against the open document. GetConfig reads the file, or builds a default,
 * then calls Init, which stores the document and fills AllTemplates with each tag type it collects
 * plus a no-template entry, sorted by name. The id setter and SetAllTemplates look types up
 * through that stored document, so they depend on Init having run first. GetTemplate tries the id
 * first and falls back to the stored name. Lookup failures are swallowed, which leaves fields
 * unchanged or yields null.
 */
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Autodesk.Revit.DB;

using System.Xml.Serialization;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{

    public class TagTemplateConfigItem
    {
        private string _tagTemplateUID = "";
        private int _tagTemplateID = -1;
        private string _tagTemplateName = "";
        /// <summary>
        /// Set only by Init, and null until then. The TagTemplateId setter, SetAllTemplates and
        /// GetTemplate calls made from it use this document.
        /// </summary>
        private Document _doc;

        public TagTemplateConfigItem() { }
        /// <summary>
        /// Runs the TagTemplateId setter before Init has supplied a document.
        /// </summary>
        public TagTemplateConfigItem(ElementId tagTemplateTypeId)
        {
            this.TagTemplateId = tagTemplateTypeId;
        }

        public void UpdateTypeInfo(Document doc)
        {
            try
            {
                // Any failure in this lookup is caught, and the unique id and name keep their old
                // values.
                FamilySymbol typeElement = Common.ElementInfoCS.GetElement(doc, this.TagTemplateId as ElementId) as FamilySymbol;
                if (typeElement != null)
                {
                    this.TagTemplateUID = typeElement.UniqueId;
                    this.TagTemplateName = typeElement.Name;
                }
            }
            catch
            {
            }
        }

        public string TagTemplateUID { get { return _tagTemplateUID; } set { _tagTemplateUID = value; } }
        public int TagTemplateID { get { return _tagTemplateID; } set { _tagTemplateID = value; } }

        /// <summary>
        /// Not serialized. It is rebuilt from the integer TagTemplateID on every read, so the
        /// default of -1 reads back as the invalid id.
        /// </summary>
        [XmlIgnore]
        public ElementId TagTemplateId
        {
            get
            {
                return new ElementId(this.TagTemplateID);
            }
            set
            {
                // Null is ignored, so assigning null keeps the previous id. The no-template entry
                // clears the unique id and name.
                if (value != null)
                {
                    this.TagTemplateID = value.IntegerValue;
                    if (value.Equals(ElementId.InvalidElementId))
                    {
                        this.TagTemplateUID = "";
                        this.TagTemplateName = "";
                    }
                    // Looks the new id up in the stored document to refresh the unique id and
                    // name. If no FamilySymbol is found, both keep their current values.
                    this.UpdateTypeInfo(_doc);
                }
            }
        }

        public string TagTemplateName { get { return _tagTemplateName; } set { _tagTemplateName = value; } }

        private List<ElementIdAndName> _allTeplates;
        [XmlIgnore]
        public List<ElementIdAndName> AllTemplates { get { return _allTeplates; } set { _allTeplates = value; } }

        public void SetAllTemplates(List<ElementIdAndName> allTemplates)
        {
            this._allTeplates = allTemplates;
            try
            {
                // Writes the backing fields directly, so the setter's lookup does not run again,
                // and the name stays as it is.
                FamilySymbol type = this.GetTemplate(_doc);
                if (type != null)
                {

                    this._tagTemplateID = type.Id.IntegerValue;
                    this._tagTemplateUID = type.UniqueId;
                }
                else
                {
                    // Neither the id nor the name matched, so the id becomes invalid. The unique
                    // id and name are left untouched.
                    this._tagTemplateID = ElementId.InvalidElementId.IntegerValue;
                }
            }
            catch
            {


            }
        }

        /// <summary>
        /// 按 模板 ID 或 名称 查找
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        internal FamilySymbol GetTemplate(Document doc)
        {
            try
            {
                FamilySymbol type = Common.ElementInfoCS.GetElement(doc, this.TagTemplateId as ElementId) as FamilySymbol;
                // An id match counts only if no list is loaded or the list contains that id. For
                // example, a stored id that is not in AllTemplates falls through to the name
                // search.
                if (type != null && (AllTemplates == null || AllTemplates.Exists(x => type.Id.Equals(x.ElementID))))
                {
                    return type;
                }
                // Takes the first entry whose display name equals TagTemplateName. If no entry
                // matches, the resulting failure is caught and null is returned.
                return Common.ElementInfoCS.GetElement(doc, AllTemplates.Find(x => x.Name == this.TagTemplateName).ElementID as ElementId) as FamilySymbol;
            }
            catch
            {

            }
            return null;
        }

        public void Persist()
        {
            try
            {
                // Only TagTemplateUID, TagTemplateID and TagTemplateName are written, because the
                // other properties are marked XmlIgnore.
                Utilities.ApplicationData.SerializeXml(this, "TagTemplate.xml");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="doc"></param>
        public void Init(Document doc)
        {
            _doc = doc;
            List<FamilySymbol> templates = this.GetTagSymbol(doc);
            this.AllTemplates = new List<ElementIdAndName>();
            if (templates != null && templates.Count > 0)
            {
                foreach (var item in templates)
                {
                    this.AllTemplates.Add(new ElementIdAndName(item.Id, Common.ElementInfoCS.GetFamilyAndTypeName(item)));
                }
            }

            // Gives the user an invalid-id choice that means no template, and it is sorted in with
            // the real types.
            this.AllTemplates.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"));
            this.AllTemplates = this.AllTemplates.OrderBy(x => x.Name).ToList();
        }

        public static TagTemplateConfigItem GetConfig(Document doc)
        {
            try
            {
                // A missing or unreadable file, or a null result, falls through to the default
                // configuration below.
                var config = Utilities.ApplicationData.DeserializeXml(typeof(TagTemplateConfigItem), "TagTemplate.xml") as TagTemplateConfigItem;
                if (config != null)
                {
                    config.Init(doc);
                    return config;
                }
            }
            catch { }

            var defaultConfig= new TagTemplateConfigItem();
            defaultConfig.InitDefault();
            defaultConfig.Init(doc);
            return defaultConfig;
        }

        public void InitDefault()
        {
            this.TagTemplateName = "";
        }

        /// <summary>
        /// 获得文字特征类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public List<FamilySymbol> GetTagSymbol(Document doc)
        {
            List<FamilySymbol> tagTemplates = new List<FamilySymbol>();
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                // Collects element types, not placed instances, in the category given by this
                // numeric value.
                IList<Element> tagTemplateList = collector.OfCategory((BuiltInCategory)(-2005015)).WhereElementIsElementType().ToElements();

                // The foreach casts each element to FamilySymbol. A failed cast escapes to the
                // outer catch, and the types gathered so far are returned.
                foreach (FamilySymbol tpSumbol in tagTemplateList)
                {
                    try
                    {
                        if (tpSumbol != null)
                        {
                            tagTemplates.Add(tpSumbol);
                        }
                    }
                    catch (System.Exception) { }
                }
            }
            catch 
            {
            }
            return tagTemplates;
        }

    }
}
