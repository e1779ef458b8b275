/*
 * Adapts the generic MyListBoxCollector to lists of SMParameters. Callers assign AllParameters and
 * SelectedParameters, which are converted to list-box items. When the user adds, removes or
 * reorders entries, the base events rebuild SelectedParameters from the current SelectedItems and
 * then raise ParametersChanged or ParametersOrderChanged. Captions come from localized strings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controls
{
    public class SMParameterCollector : MyListBoxCollector
    {
        #region Declares
        public delegate void ParametersChangedEventHandler();

        /// <summary>
        /// Besides layout, this subscribes to the base ItemsChanged and ItemsOrderChanged events,
        /// which keeps SelectedParameters in step with the list box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SMParameterCollector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "SMParameterCollector";

            ItemsChanged += new ItemsChangedEventHandler(ListBoxCollectorItemsChanged);
            ItemsOrderChanged += new ItemsOrderChangedEventHandler(ListBoxCollectorItemsOrderChanged);

            this.ResumeLayout(false);
        }

        public event ParametersChangedEventHandler ParametersChanged;

        public delegate void ParametersOrderChangedEventHandler();
        public event ParametersOrderChangedEventHandler ParametersOrderChanged;

        public Boolean HaveToleration;
        #endregion Declares

        #region Constructor
        public SMParameterCollector()
        {
            InitializeComponent();
            // Localized captions are skipped in design mode, so the designer shows the default
            // texts.
            if (!DesignMode)
                SetMultiLanguage();
        }
        #endregion Constructor

        #region Properties
        private SMParameters _allParams;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SMParameters AllParameters   
        {
            get { return _allParams; }
            // Stores the collection and pushes it to the base control as AllItems, so the
            // available list shows these parameters.
            set
            {
                _allParams = value;
                AllItems = _allParams.ToMyListBoxItems();
            }
        }

        private SMParameters _selectedParams;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)] 
        public SMParameters SelectedParameters
        {
            get { return _selectedParams; }
            // SelectedParameters must be assigned before the user changes the list, because both
            // change handlers clear and refill _selectedParams.
            set
            {
                _selectedParams = value;
                SelectedItems = _selectedParams.ToMyListBoxItems();
            }
        }
        #endregion Properties
        
        #region Events
        private void SMParameterCollector_Load(object sender, EventArgs e)
        {
            SetMultiLanguage();
        }

        private void ListBoxCollectorItemsChanged()
        {
            // Clears and refills the existing SMParameters object instead of replacing it, so any
            // caller that kept the reference from SelectedParameters sees the new contents.
            _selectedParams.Clear();
            _selectedParams.AddRange(new SMParameters(SelectedItems));

            // The subscriber check avoids calling a null delegate when nobody listens.
            if (ParametersChanged != null)
                ParametersChanged();
        }

        private void ListBoxCollectorItemsOrderChanged()
        {
            // Applies the same rebuild as for added or removed items, so the order of
            // _selectedParams follows the new order of SelectedItems.
            _selectedParams.Clear();
            _selectedParams.AddRange(new SMParameters(SelectedItems));

            if (ParametersOrderChanged != null)
                ParametersOrderChanged();
        }
        #endregion Events

        #region Methods
        private void SetMultiLanguage()
        {
            // Each caption is looked up by key with no default text.
            LabelAvailableItems.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_LabelAvailableItems");
            LabelSelectedItems.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_LabelSelectedItems");
            ButtonAdd.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_ButtonAdd");
            ButtonRemove.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_ButtonRemove");
            ButtonMoveUp.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_ButtonMoveUp");
            ButtonMoveDown.Text = Tallenex.Mui.Localization.GetString("SMParameterCollector_ButtonMoveDown");
        }
        #endregion Methods
    }
}
