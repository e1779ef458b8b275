/*
 * Shows an ElementFilterControl in a form placed at the mouse cursor, set up from the filter
 * objects passed in. The form reopens at the size it had when last closed. The size fields are
 * static, so all instances share that size for the life of the process.
 */
using System;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using System.Drawing;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    
    public partial class FormConfgirueFilter : Form
    {
        public FormConfgirueFilter()
        {
            InitializeComponent();
        }

        public FormConfgirueFilter(
            ElementFilter filter, ElementFilterSelected filterSelected)
            : this()
        {
            this.elementFilter.Init(filter, filterSelected);
        }
        /// <summary>
        /// The caption replaces the title set in the designer.
        /// </summary>
        public FormConfgirueFilter(
            ElementFilter filter, ElementFilterSelected filterSelected, string caption)
            : this(filter, filterSelected)
        {
            this.Text = caption;
        }

        private void FormConfgirueFilter_Load(object sender, EventArgs e)
        {
            MyGUI.SetFormLocationByMouse(this);            
            SetSize();
        }
        private static int formHeight;
        private static int formWidth;
        /// <summary>
        /// A zero width means no instance has closed yet, so the designer size is kept.
        /// </summary>
        void SetSize()
        {
            
            if (formWidth != 0)
            {
                this.Size = new Size(formWidth, formHeight);
            }
        }

        /// <summary>
        /// The size is stored on closing so that the next Load can restore it.
        /// </summary>
        private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            formHeight  = this.Height;
            formWidth = this.Width;
        }

    }
}
