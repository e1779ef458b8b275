/*
 * Adds a checkbox to a TableLayoutPanel and passes each change of its state to the callback given
 * to the constructor, remembering the last state for the next checkbox.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
    /// <summary>
    /// Класс для раскраски ячеек "Характеристики спецификации", в зависимости от его типа (свойство Schedulable)
    /// </summary>
    public class SchedulableFieldColorController
    {
        /// <summary>
        /// Static, so the last checked state is shared by every instance and restored on each new
        /// checkbox.
        /// </summary>
        private static bool _isChecked;
        private CheckBox _cbColorSchedulableFields;
        private Action<bool> _onCheckChenged;

        public SchedulableFieldColorController(Action<bool> onCheckChenged)
        {
            this._onCheckChenged = onCheckChenged;
        }

        public void RefreshControls(TableLayoutPanel hostControl)
        {
            // The checkbox is placed in the last column of row 0.
            hostControl.Controls.Add(InitCheckBox(), hostControl.ColumnCount - 1, 0);
        }

        public CheckBox InitCheckBox()
        {
            _cbColorSchedulableFields = new CheckBox();
            _cbColorSchedulableFields.Name = "checkBoxScheduleColors";
            _cbColorSchedulableFields.Text = Localization.GetString("checkBoxScheduleColors");
            _cbColorSchedulableFields.AutoSize = true;
            _cbColorSchedulableFields.Anchor = AnchorStyles.Left;
            // The handler is attached before Checked is set, so restoring a true state raises
            // OnCheckChanged and calls the callback at once.
            _cbColorSchedulableFields.CheckedChanged +=new EventHandler(OnCheckChanged);
            _cbColorSchedulableFields.Checked = _isChecked;
            return _cbColorSchedulableFields;
        }

        public void OnCheckChanged(object sender, EventArgs e)
        {
            // Without a callback the state is neither remembered nor reported.
            if (_onCheckChenged != null)
            {
                _isChecked = _cbColorSchedulableFields.Checked;
                _onCheckChenged(_cbColorSchedulableFields.Checked);
            }
        }

        
    }
}
