/*
 * A modal dialog for choosing which kinds of objects to purge and whether to purge only unused
 * items. The choices are kept in the PurgeSettingsXML settings stored in application data. On Load
 * it reads the stored settings, or creates and saves defaults if none can be read, then sets the
 * check boxes from them. OK copies the check box states back into CleanSettings, saves them, and
 * closes with DialogResult.OK. Cancel closes without saving any edits, and a help request opens
 * the shared help.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.Common;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.Forms
{
   /// <summary>
   /// Purge settings dialog
   /// </summary>
   public class CleanSettingsForm : Form, Tallenex.Revit.LE.Extentions.Utilities.F1Help
   {
      private IContainer components;
      private CheckBox checkBoxFillPatterns;
      private CheckBox checkBoxLinePatterns;
      private Button buttonOk;
      private CheckBox checkBoxMaterials;
      private CheckBox checkBoxSubCategories;
      private Button buttonCancel;
      private GroupBox groupBoxPurgeCategories;
      private TableLayoutPanel tableLayoutPanel1;
      private GroupBox groupBoxNote;
      private TextBox textBoxRemarks;
      private CheckBox checkBoxDeleteNotUsedItems;
      private GroupBox groupBoxDeleteOptions;

      /// <summary>
      /// Set during Load and updated on OK, so buttonOk_Click depends on Load having run; the field
      /// is public so the caller can read the chosen options after the dialog closes.
      /// </summary>
      public PurgeSettingsXML CleanSettings;

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         checkBoxFillPatterns = new CheckBox();
         checkBoxLinePatterns = new CheckBox();
         buttonOk = new Button();
         checkBoxMaterials = new CheckBox();
         checkBoxSubCategories = new CheckBox();
         buttonCancel = new Button();
         groupBoxPurgeCategories = new GroupBox();
         checkBoxDeleteNotUsedItems = new CheckBox();
         tableLayoutPanel1 = new TableLayoutPanel();
         groupBoxNote = new GroupBox();
         textBoxRemarks = new TextBox();
         groupBoxDeleteOptions = new GroupBox();
         groupBoxPurgeCategories.SuspendLayout();
         tableLayoutPanel1.SuspendLayout();
         groupBoxNote.SuspendLayout();
         groupBoxDeleteOptions.SuspendLayout();
         SuspendLayout();
         // 
         // checkBoxFillPatterns
         // 
         checkBoxFillPatterns.AutoSize = true;
         checkBoxFillPatterns.Location = new Point(6, 19);
         checkBoxFillPatterns.Name = "checkBoxFillPatterns";
         checkBoxFillPatterns.Size = new Size(80, 17);
         checkBoxFillPatterns.TabIndex = 0;
         checkBoxFillPatterns.Text = "Fill Patterns";
         checkBoxFillPatterns.UseVisualStyleBackColor = true;
         // 
         // checkBoxLinePatterns
         // 
         checkBoxLinePatterns.AutoSize = true;
         checkBoxLinePatterns.Location = new Point(6, 43);
         checkBoxLinePatterns.Name = "checkBoxLinePatterns";
         checkBoxLinePatterns.Size = new Size(88, 17);
         checkBoxLinePatterns.TabIndex = 1;
         checkBoxLinePatterns.Text = "Line Patterns";
         checkBoxLinePatterns.UseVisualStyleBackColor = true;
         // 
         // buttonOk
         // 
         buttonOk.AutoSize = true;
         buttonOk.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         buttonOk.Location = new Point(3, 3);
         buttonOk.MinimumSize = new Size(80, 23);
         buttonOk.Name = "buttonOk";
         buttonOk.Size = new Size(80, 23);
         buttonOk.TabIndex = 2;
         buttonOk.Text = "OK";
         buttonOk.UseVisualStyleBackColor = true;
         buttonOk.Click += new EventHandler(buttonOk_Click);
         // 
         // checkBoxMaterials
         // 
         checkBoxMaterials.AutoSize = true;
         checkBoxMaterials.Location = new Point(6, 67);
         checkBoxMaterials.Name = "checkBoxMaterials";
         checkBoxMaterials.Size = new Size(68, 17);
         checkBoxMaterials.TabIndex = 3;
         checkBoxMaterials.Text = "Materials";
         checkBoxMaterials.UseVisualStyleBackColor = true;
         // 
         // checkBoxSubCategories
         // 
         checkBoxSubCategories.AutoSize = true;
         checkBoxSubCategories.Location = new Point(6, 90);
         checkBoxSubCategories.Name = "checkBoxSubCategories";
         checkBoxSubCategories.Size = new Size(127, 17);
         checkBoxSubCategories.TabIndex = 4;
         checkBoxSubCategories.Text = "Model SubCategories";
         checkBoxSubCategories.UseVisualStyleBackColor = true;
         // 
         // buttonCancel
         // 
         buttonCancel.AutoSize = true;
         buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         buttonCancel.Location = new Point(89, 3);
         buttonCancel.MinimumSize = new Size(80, 23);
         buttonCancel.Name = "buttonCancel";
         buttonCancel.Size = new Size(80, 23);
         buttonCancel.TabIndex = 5;
         buttonCancel.Text = "Cancel";
         buttonCancel.UseVisualStyleBackColor = true;
         buttonCancel.Click += new EventHandler(buttonCancel_Click);
         // 
         // groupBoxPurgeCategories
         // 
         groupBoxPurgeCategories.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         groupBoxPurgeCategories.AutoSize = true;
         groupBoxPurgeCategories.Controls.Add(checkBoxFillPatterns);
         groupBoxPurgeCategories.Controls.Add(checkBoxLinePatterns);
         groupBoxPurgeCategories.Controls.Add(checkBoxMaterials);
         groupBoxPurgeCategories.Controls.Add(checkBoxSubCategories);
         groupBoxPurgeCategories.Location = new Point(15, 12);
         groupBoxPurgeCategories.Name = "groupBoxPurgeCategories";
         groupBoxPurgeCategories.Size = new Size(267, 126);
         groupBoxPurgeCategories.TabIndex = 7;
         groupBoxPurgeCategories.TabStop = false;
         groupBoxPurgeCategories.Text = "Select the objects to purge";
         // 
         // checkBoxDeleteNotUsedItems
         // 
         checkBoxDeleteNotUsedItems.AutoSize = true;
         checkBoxDeleteNotUsedItems.Location = new Point(6, 25);
         checkBoxDeleteNotUsedItems.Name = "checkBoxDeleteNotUsedItems";
         checkBoxDeleteNotUsedItems.Size = new Size(146, 17);
         checkBoxDeleteNotUsedItems.TabIndex = 5;
         checkBoxDeleteNotUsedItems.Text = "Purge Only Unused Items";
         checkBoxDeleteNotUsedItems.UseVisualStyleBackColor = true;
         // 
         // tableLayoutPanel1
         // 
         tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         tableLayoutPanel1.AutoSize = true;
         tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         tableLayoutPanel1.ColumnCount = 2;
         tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
         tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
         tableLayoutPanel1.Controls.Add(buttonOk, 0, 0);
         tableLayoutPanel1.Controls.Add(buttonCancel, 1, 0);
         tableLayoutPanel1.Location = new Point(110, 302);
         tableLayoutPanel1.Name = "tableLayoutPanel1";
         tableLayoutPanel1.RowCount = 1;
         tableLayoutPanel1.RowStyles.Add(new RowStyle());
         tableLayoutPanel1.Size = new Size(172, 29);
         tableLayoutPanel1.TabIndex = 8;
         // 
         // groupBoxNote
         // 
         groupBoxNote.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         groupBoxNote.AutoSize = true;
         groupBoxNote.Controls.Add(textBoxRemarks);
         groupBoxNote.Location = new Point(15, 211);
         groupBoxNote.Name = "groupBoxNote";
         groupBoxNote.Size = new Size(267, 85);
         groupBoxNote.TabIndex = 9;
         groupBoxNote.TabStop = false;
         groupBoxNote.Text = "Remarks";
         // 
         // textBoxRemarks
         // 
         textBoxRemarks.Dock = DockStyle.Fill;
         textBoxRemarks.Location = new Point(3, 16);
         textBoxRemarks.Multiline = true;
         textBoxRemarks.Name = "textBoxRemarks";
         textBoxRemarks.ReadOnly = true;
         textBoxRemarks.Size = new Size(261, 66);
         textBoxRemarks.TabIndex = 0;
         // 
         // groupBoxDeleteOptions
         // 
         groupBoxDeleteOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         groupBoxDeleteOptions.AutoSize = true;
         groupBoxDeleteOptions.Controls.Add(checkBoxDeleteNotUsedItems);
         groupBoxDeleteOptions.Location = new Point(15, 144);
         groupBoxDeleteOptions.Name = "groupBoxDeleteOptions";
         groupBoxDeleteOptions.Size = new Size(267, 61);
         groupBoxDeleteOptions.TabIndex = 10;
         groupBoxDeleteOptions.TabStop = false;
         groupBoxDeleteOptions.Text = "Delete Option";
         // 
         // CleanSettingsForm
         // 
         AutoScaleDimensions = new SizeF(96F, 96F);
         AutoScaleMode = AutoScaleMode.Dpi;
         AutoSize = true;
         AutoSizeMode = AutoSizeMode.GrowAndShrink;
         ClientSize = new Size(294, 339);
         Controls.Add(groupBoxDeleteOptions);
         Controls.Add(groupBoxNote);
         Controls.Add(tableLayoutPanel1);
         Controls.Add(groupBoxPurgeCategories);
         FormBorderStyle = FormBorderStyle.FixedSingle;
         MinimumSize = new Size(242, 227);
         Name = "CleanSettingsForm";
         ShowIcon = false;
         Text = "Family Purge Settings";
         Load += new EventHandler(CleanSettings_Load);
         HelpRequested += new HelpEventHandler(OpenHelp);
         groupBoxPurgeCategories.ResumeLayout(false);
         groupBoxPurgeCategories.PerformLayout();
         tableLayoutPanel1.ResumeLayout(false);
         tableLayoutPanel1.PerformLayout();
         groupBoxNote.ResumeLayout(false);
         groupBoxNote.PerformLayout();
         groupBoxDeleteOptions.ResumeLayout(false);
         groupBoxDeleteOptions.PerformLayout();
         ResumeLayout(false);
         PerformLayout();
      }

      /// <summary>
      /// Settings form
      /// </summary>
       public CleanSettingsForm()
      {
         InitializeComponent();
         // Runs after InitializeComponent so that the controls exist when their texts are
         // replaced.
         Localization.SetControlsText(this);
      }

       private void buttonOk_Click(object sender, EventArgs e)
       {
          CleanSettings.FillPatterns = checkBoxFillPatterns.Checked;
          CleanSettings.LinePatterns = checkBoxLinePatterns.Checked;
          CleanSettings.Materials = checkBoxMaterials.Checked;
          CleanSettings.SubCategories = checkBoxSubCategories.Checked;
          CleanSettings.DeleteUnusedItems = checkBoxDeleteNotUsedItems.Checked;

          // Saved under the same resource keys that Load reads, so the dialog shows these choices
          // the next time it opens.
          ApplicationData.SerializeXml(CleanSettings, Resources.SmartBrowser_CleanSettings, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);

          DialogResult = DialogResult.OK;
          Close();
       }

       private void CleanSettings_Load(object sender, EventArgs e)
       {
          textBoxRemarks.Text = Localization.GetString("message005");
          FormLocation.SetFormLocationByMouse(this);

          CleanSettings = new PurgeSettingsXML();
          // Any exception while reading is treated the same as having no stored settings, and the
          // code falls through to the defaults.
          try
          {
             CleanSettings = (PurgeSettingsXML)ApplicationData.DeserializeXml(typeof(PurgeSettingsXML), Resources.SmartBrowser_CleanSettings, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
          }
          catch
          {
             CleanSettings = null;
          }

          if (CleanSettings == null)
          {
             // By default no category is selected and only unused items are purged; these defaults
             // are saved at once so that later loads find stored settings.
             CleanSettings = new PurgeSettingsXML();
             CleanSettings.FillPatterns = false;
             CleanSettings.LinePatterns = false;
             CleanSettings.Materials = false;
             CleanSettings.SubCategories = false;
             CleanSettings.DeleteUnusedItems = true;
             ApplicationData.SerializeXml(CleanSettings, Resources.SmartBrowser_CleanSettings, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
          }
          
          checkBoxFillPatterns.Checked = CleanSettings.FillPatterns;
          checkBoxLinePatterns.Checked = CleanSettings.LinePatterns;
          checkBoxMaterials.Checked = CleanSettings.Materials;
          checkBoxSubCategories.Checked = CleanSettings.SubCategories;
          checkBoxDeleteNotUsedItems.Checked = CleanSettings.DeleteUnusedItems;
       }

       private void buttonCancel_Click(object sender, EventArgs e)
       {
          DialogResult = DialogResult.Cancel;
          Close();
       }

       /// <summary>
       /// Wired to HelpRequested, for example when F1 is pressed; the event arguments are not used.
       /// </summary>
       public void OpenHelp(object sender, HelpEventArgs hlpevent)
       {
          Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.ShowHelp();
       }
   }
}
