/*
 * Holds a snapshot of control states (the selected indexes of several combo boxes, a text value
 * and a checkbox state) as plain public fields. They can be set one by one after the empty
 * constructor, or all at once through the full constructor.
 */
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class FormAddParametersPersistance
    {
        public int comboBoxSelecItemIndex;

        public string textBoxNameValue;

        public int comboBoxNameIndex;

        public int comboBoxParameterGroupIndex;

        public int comboBoxParameterTypeIndex;

        public bool checkBoxInstanseState;

        /// <summary>
        /// Leaves every field at its default: each index is 0, the text is null and the checkbox
        /// state is false.
        /// </summary>
        public FormAddParametersPersistance()
        {

        }
        public FormAddParametersPersistance
            (
            int comboBoxSelecItemIndex,
            string textBoxNameValue,
            int comboBoxNameIndex,
            int comboBoxParameterGroupIndex,
            int comboBoxParameterTypeIndex,
            bool checkBoxInstanseState
            )
        {
            this.comboBoxSelecItemIndex = comboBoxSelecItemIndex;
            this.textBoxNameValue = textBoxNameValue;
            this.comboBoxNameIndex = comboBoxNameIndex;
            this.comboBoxParameterGroupIndex = comboBoxParameterGroupIndex;
            this.comboBoxParameterTypeIndex = comboBoxParameterTypeIndex;
            this.checkBoxInstanseState = checkBoxInstanseState;
        }

    }
}
