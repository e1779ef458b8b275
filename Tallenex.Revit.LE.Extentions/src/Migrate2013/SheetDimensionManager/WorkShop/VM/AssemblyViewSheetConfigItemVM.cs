/*
 * Builds a view model around an AssemblyViewSheetConfigItem that pairs it with a name-sorted list
 * of the document's title block types. An extra entry keyed by InvalidElementId stands for "no
 * title block". ElementIdAndName and ElementIdAndNameAndNumber hold an element id and its name for
 * such lists; the second also keeps a sheet number and shows "number - name".
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM
{
    public class AssemblyViewSheetConfigItemVM
    {
        private AssemblyViewSheetConfigItem _config = null;
        public AssemblyViewSheetConfigItem Config { get { return _config; } set { _config = value; } }

        private List<ElementIdAndName> _allTitleBlocks = new List<ElementIdAndName>();
        public List<ElementIdAndName> AllTitleBlocks { get { return _allTitleBlocks; } set { _allTitleBlocks = value; } }
        public AssemblyViewSheetConfigItemVM(Document doc, AssemblyViewSheetConfigItem config)
        {
            _config = config;

            config.GetTitleBlockId(doc);

            // If the document or its title block set is null, AllTitleBlocks stays empty and gets
            // no "no titleblock" entry either.
            if (doc != null && doc.TitleBlocks != null)
            {
                foreach (FamilySymbol fs in doc.TitleBlocks)
                    AllTitleBlocks.Add(new ElementIdAndName(fs));

                // The placeholder is sorted along with the real title blocks rather than pinned at
                // a fixed position.
                AllTitleBlocks.Add(new ElementIdAndName(ElementId.InvalidElementId, "-- No Titleblock --"));

                AllTitleBlocks = AllTitleBlocks
                     .OrderBy(x => x.Name)
                     .ToList();
            }
        }
    }

    public class ElementIdAndName
    {
        private ElementId _elementID = null;
        private string _name = null;

        public ElementId ElementID { get { return _elementID; } set { _elementID = value; } }
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// With a null type, both ElementID and Name stay null.
        /// </summary>
        public ElementIdAndName(ElementType fs)
        {
            if (fs != null)
            {
                ElementID = fs.Id;
                Name = fs.Name;
            }
        }

        public ElementIdAndName(ElementId elementId, string name)
        {
            ElementID = elementId;
            Name = name;
        }
    }

    //=================================================
    public class ElementIdAndNameAndNumber
    {
        private ElementId _elementID = null;
        private string _name = null;
        private string _number = null;
        private string _displayName = null;

        public string Number
        {
            get { return _number; }
            set { _number = value; }
        }
        /// <summary>
        /// For example, sheet number "A101" and name "Plan" give "A101 - Plan"; after the
        /// id-and-name constructor Number is null, so the text starts with " - ".
        /// </summary>
        public string DisplayName { get { return Number + " - " + Name; } }
        public ElementId ElementID { get { return _elementID; } set { _elementID = value; } }
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Takes the id, name and sheet number from the sheet; a null sheet leaves all three null.
        /// </summary>
        public ElementIdAndNameAndNumber(ViewSheet fs)
        {
            if (fs != null)
            {
                ElementID = fs.Id;
                Name = fs.Name;
                Number = fs.SheetNumber;
            }
        }

        public ElementIdAndNameAndNumber(ElementId elementId, string name)
        {
            ElementID = elementId;
            Name = name;
        }
    }
}
