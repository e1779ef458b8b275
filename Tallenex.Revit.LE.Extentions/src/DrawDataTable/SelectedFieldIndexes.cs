/*
 * Groups seven public, mutable integer indexes that the constructor fills from its arguments. No
 * range is checked, so any int, including a negative one, is stored as given.
 */
namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    internal class SelectedFieldIndexes
    {
        public int selectedIndexHeader;
        public int selectedIndexText;
        public int selectedIndexFooter;
        public int selectedIndex;
        public int selectedAlignmentIndex;
        public int selectedTextAlignmentIndex;
        public int selectedDraftingViewIndex;

        /// <summary>
        /// Arguments map by position to the field of the same name. Because every parameter is an
        /// int, swapping two arguments still compiles but puts values into the wrong fields.
        /// </summary>
        public SelectedFieldIndexes(int selectedIndexHeader, int selectedIndexText, int selectedIndexFooter, int selectedIndex, int selectedAlignmentIndex, int selectedTextAlignmentIndex, int selectedDraftingViewIndex)
        {
            this.selectedIndexHeader = selectedIndexHeader;
            this.selectedIndexText = selectedIndexText;
            this.selectedIndexFooter = selectedIndexFooter;
            this.selectedIndex = selectedIndex;
            this.selectedAlignmentIndex = selectedAlignmentIndex;
            this.selectedTextAlignmentIndex = selectedTextAlignmentIndex;
            this.selectedDraftingViewIndex = selectedDraftingViewIndex;
        }


    }
}
