/*
 * Stores a mark as an ordered list of parts, each holding either text or a parameter, plus one
 * separate Parameter field. ToControls copies the parts into a list of form controls by position,
 * pairing control i with part i. Text parts go only to TextBoxes and parameter parts only to
 * ComboBoxes. When a part's type does not match its control's type, that control keeps its current
 * value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    #region SMConfigMark class 
    /// <summary>
    /// List of ConfigMarkParts.
	/// Each part can be either SMParameter or string ( text)
    /// </summary>
	/// 
    [ Serializable]
    public class SMConfigMark : List< SMConfigMarkPart>
    {
        #region constructors
        /// <summary>
        /// Empty constructor ... parameter is empty
        /// </summary>
        public SMConfigMark()
        {
            // no parameter
        }

        /// <summary>
        /// Sets only the Parameter field; the list of parts starts empty.
        /// </summary>
        public SMConfigMark( SMParameter param) : this()
        {
            Parameter = param;
        }
		#endregion
		
		//*********************************************
		// public methods 
		//*********************************************
		#region ToControls ( List< Control>)
		public void ToControls( List< Control> controls)
		{
			// Walks every control, but only those with a matching part index are touched: with 3
			// parts and 5 controls, the last 2 controls keep their current contents.
			for( int ind = 0; ind <= controls.Count - 1; ind++)
			{
				Control control = controls[ ind];
				if( ind < Count)
				{
					SMConfigMarkPart cmp = this[ ind];
					if( control is TextBox)
					{
						if( cmp.Type == SMConfigMarkPart.PartType.Text)
						{
							TextBox textBox = control as TextBox;
							if( cmp.Text != null && !String.IsNullOrEmpty( cmp.Text))
							{
								textBox.Text = cmp.Text;
							}
							else
							{
								textBox.Text = cmp.Text;
							}
						}
					}
					else if( control is ComboBox)
					{
						if( cmp.Type == SMConfigMarkPart.PartType.Parameter)
						{
							ComboBox comboBox = control as ComboBox;
							if( cmp.Parameter != null)
							{
								// The combo box looks up the item that ToListBoxItem returns among
								// its own items by equality, so the match depends on how that item
								// compares; a null Parameter clears the selection instead.
								comboBox.SelectedItem = cmp.Parameter.ToListBoxItem();
							}
							else
							{
								comboBox.SelectedItem = null;
							}
						}
					}
				}
			}
		}
		#endregion
		//*********************************************
		// public fields
		//*********************************************
		#region SMParameter Parameter
		public SMParameter Parameter;
		#endregion
	}
	#endregion
}
