/*
 * Lays out one row: a label, a combo box preloaded with three configuration names, and four
 * buttons, sized to fit their content. It keeps no state beyond these child controls, so reading
 * the selection and handling clicks are left to the owner.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// Picker row for named configurations. The buttons are public and have no handlers here, so
    /// the owner wires them.
    /// </summary>
    public class SMConfigurationControl : UserControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelConfiguration;
        /// <summary>
        /// Public so the owner can read the selected configuration name and change the list.
        /// </summary>
        public ComboBox comboBoxConfigurations;
        public Button buttonSaveAs;
        public Button buttonSave;
        public Button buttonRename;
        public Button buttonDelete;

        public SMConfigurationControl()
        {
            InitializeComponent();
        }

        private void SMConfigurationControl_Load(object sender, System.EventArgs e)
        {
        }

        private void groupBoxConfigurations_Enter(object sender, System.EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path releases the container. The finalizer path skips it and goes
            // straight to the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 1 is fixed at 280 pixels for the combo box. DropDownList allows only listed
        /// names.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            labelConfiguration = new Label();
            buttonSaveAs = new Button();
            buttonSave = new Button();
            buttonRename = new Button();
            buttonDelete = new Button();
            comboBoxConfigurations = new ComboBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 6;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 280F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(labelConfiguration, 0, 0);
            tableLayoutPanel1.Controls.Add(buttonSaveAs, 2, 0);
            tableLayoutPanel1.Controls.Add(buttonSave, 3, 0);
            tableLayoutPanel1.Controls.Add(buttonRename, 4, 0);
            tableLayoutPanel1.Controls.Add(buttonDelete, 5, 0);
            tableLayoutPanel1.Controls.Add(comboBoxConfigurations, 1, 0);
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(524, 27);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelConfiguration
            // 
            labelConfiguration.Anchor = AnchorStyles.Left;
            labelConfiguration.AutoSize = true;
            labelConfiguration.Location = new Point(0, 7);
            labelConfiguration.Margin = new Padding(0);
            labelConfiguration.Name = "labelConfiguration";
            labelConfiguration.Size = new Size(0, 13);
            labelConfiguration.TabIndex = 0;
            // 
            // buttonSaveAs
            // 
            buttonSaveAs.Anchor = AnchorStyles.Bottom;
            buttonSaveAs.AutoSize = true;
            buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonSaveAs.Location = new Point(282, 2);
            buttonSaveAs.Margin = new Padding(2);
            buttonSaveAs.MinimumSize = new Size(57, 21);
            buttonSaveAs.Name = "buttonSaveAs";
            buttonSaveAs.Size = new Size(57, 23);
            buttonSaveAs.TabIndex = 2;
            buttonSaveAs.Text = "Save As";
            buttonSaveAs.UseVisualStyleBackColor = true;
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Left;
            buttonSave.Location = new Point(343, 2);
            buttonSave.Margin = new Padding(2);
            buttonSave.MinimumSize = new Size(57, 21);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new Size(57, 23);
            buttonSave.TabIndex = 2;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            // 
            // buttonRename
            // 
            buttonRename.Anchor = AnchorStyles.Left;
            buttonRename.Location = new Point(404, 2);
            buttonRename.Margin = new Padding(2);
            buttonRename.MinimumSize = new Size(57, 21);
            buttonRename.Name = "buttonRename";
            buttonRename.Size = new Size(57, 23);
            buttonRename.TabIndex = 2;
            buttonRename.Text = "Rename";
            buttonRename.UseVisualStyleBackColor = true;
            // 
            // buttonDelete
            // 
            buttonDelete.Anchor = AnchorStyles.Left;
            buttonDelete.Location = new Point(465, 2);
            buttonDelete.Margin = new Padding(2);
            buttonDelete.MinimumSize = new Size(57, 21);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new Size(57, 23);
            buttonDelete.TabIndex = 2;
            buttonDelete.Text = "Delete";
            buttonDelete.UseVisualStyleBackColor = true;
            // 
            // comboBoxConfigurations
            // 
            comboBoxConfigurations.Anchor = AnchorStyles.Bottom;
            comboBoxConfigurations.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxConfigurations.FormattingEnabled = true;
            comboBoxConfigurations.Items.AddRange(new object[]
                {
                    "Doors Configuration",
                    "Windows Configuration",
                    "Walls Configuration"
                });
            comboBoxConfigurations.Location = new Point(2, 3);
            comboBoxConfigurations.Margin = new Padding(2, 2, 2, 3);
            comboBoxConfigurations.Name = "comboBoxConfigurations";
            comboBoxConfigurations.Size = new Size(276, 21);
            comboBoxConfigurations.TabIndex = 1;
            // 
            // SMConfigurationControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(0);
            Name = "SMConfigurationControl";
            Size = new Size(524, 27);
            Load += SMConfigurationControl_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
