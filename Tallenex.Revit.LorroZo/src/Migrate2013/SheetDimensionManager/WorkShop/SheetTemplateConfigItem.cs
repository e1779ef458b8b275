/*
 * Stores which sheet to use as a template and persists that choice as XML in SheetTemplate.xml.
 * GetConfig loads the saved item or builds a default, then calls Init, which stores the document
 * and lists the sheets that AssemblyViewConfigItem classifies as plain sheets, plus a "no
 * template" entry. Unlike the schedule variant, the display name combines sheet number and name,
 * and GetTemplate falls back to matching by sheet number when the saved id does not resolve to a
 * sheet.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop.VM;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop
{
    public class SheetTemplateConfigItem
    {
        Document _doc;

        public void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, "SheetTemplate.xml");
            }
            catch { }
        }

        public static SheetTemplateConfigItem GetConfig(Document doc)
        {
            try
            {
                // A missing or unreadable file falls through to a default item; Init runs on both
                // paths.
                SheetTemplateConfigItem rv = ApplicationData.DeserializeXml(typeof(SheetTemplateConfigItem),"SheetTemplate.xml") as SheetTemplateConfigItem;
                if (rv != null)
                {
                    rv.Init(doc);
                    return rv;
                }
            }
            catch { }
            SheetTemplateConfigItem d = new SheetTemplateConfigItem();
            d.InitDefault();
            d.Init(doc);
            return d;
        }

        public void InitDefault()
        {
            // Only the display name is set; SheetNumber stays empty and the id stays -1, so
            // GetTemplate's number fallback searches for an empty number.
            SheetTemplateName = "Framing Assembly  -  extended schedule";
        }

        /// <summary>
        /// Saved alongside the id; it is the key GetTemplate uses when the id no longer resolves to
        /// a sheet.
        /// </summary>
        string _sheetNumber = "";

        public string SheetNumber
        {
            get { return _sheetNumber; }
            set { _sheetNumber = value; }
        }

        string _sheetTemplateUID = "";

        public string SheetTemplateUID
        {
            get { return _sheetTemplateUID; }
            set { _sheetTemplateUID = value; }
        }

        int _sheetTemplateID = -1;

        public int SheetTemplateID
        {
            get { return _sheetTemplateID; }
            set { _sheetTemplateID = value; }
        }

        [XmlIgnore]
        public ElementId SheetTemplateId
        {
            get { return new ElementId(SheetTemplateID); }
            set
            {
                // Null is ignored; otherwise the id is stored and number, UID and name are
                // refreshed from the document stored by Init.
                if (value != null)
                {
                    SheetTemplateID = value.IntegerValue;
                    UpdateTypeInfo(_doc);
                }
            }
        }

        string _sheetTemplateName = "";

        public string SheetTemplateName
        {
            get { return _sheetTemplateName; }
            set { _sheetTemplateName = value; }
        }

        public SheetTemplateConfigItem()
        { 
        }

        public SheetTemplateConfigItem(
            ElementId sheetTemplateTypeId
            )
        {
            SheetTemplateId = sheetTemplateTypeId;
        }

        public void UpdateTypeInfo(Document doc)
        {
            try
            {
                ViewSheet dt = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSheet;
                if (dt != null)
                {
                    SheetTemplateUID = dt.UniqueId;
                    SheetNumber = dt.SheetNumber;
                    // Display name is built as number, " - ", name; a sheet A101 named Plan
                    // becomes "A101 - Plan".
                    SheetTemplateName = dt.SheetNumber + " - " + dt.Name;
                }
            }
            catch { }
        }

        List<ElementIdAndNameAndNumber> _allTeplates;

        [XmlIgnore]
        public List<ElementIdAndNameAndNumber> AllTemplates
        {
            get { return _allTeplates; }
            set { _allTeplates = value; }
        }

        internal ViewSheet GetTemplate(Document doc)
        {
            try
            {
                ViewSheet rv = ElementInfoCS.GetElement(doc, SheetTemplateId) as ViewSheet;
                if (rv != null)
                {
                    return rv;
                }
                // The fallback matches SheetNumber, not the combined display name; a null list or
                // no match throws inside the try and ends as null.
                return ElementInfoCS.GetElement(doc, 
                    AllTemplates.Find(x => x.Number == SheetNumber).ElementID) as ViewSheet;
            }
            catch
            { }
            return null;
        }

        public void Init(Document doc)
        {
            _doc = doc;

            var viewSheets = FilteredElementCollectorUtilities.GetElementsOfClass(
                doc
                , typeof(ViewSheet)
                );

            var viewSheetList
                = new List<ViewSheet>(); // ViewSheet List

            if (viewSheets != null
                && viewSheets.Count > 0
                )
            {
                try
                {
                    // A non-ViewSheet element makes the cast throw, leaving the list empty.
                    viewSheetList = viewSheets.Cast<ViewSheet>().ToList();
                }
                catch
                {
                }
            }

            AllTemplates
                = new List<ElementIdAndNameAndNumber>();

            if (viewSheetList != null && viewSheetList.Count > 0)
            {
                foreach (var v in viewSheetList)
                {
                    // Only sheets that AssemblyViewConfigItem.GetViewType classifies as
                    // AssemblyViewType.Sheet are offered.
                    if (AssemblyViewConfigItem.GetViewType(v) == AssemblyViewType.Sheet)
                    {
                        AllTemplates.Add(
                            new ElementIdAndNameAndNumber(v)
                            );
                    }
                }
            }

            AllTemplates.Add(new ElementIdAndNameAndNumber(ElementId.InvalidElementId,"-- No Template --"));

            // The list is rebuilt sorted by Name, with the "no template" entry included in the
            // sort.
            AllTemplates = AllTemplates.OrderBy(x => x.Name).ToList();
        }
    }
}
