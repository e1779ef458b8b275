/*
 * A fixed-size dialog with three text boxes for the name, separator and suffix of new types.
 * Initialize fills them from the stored door or window naming, putting the name passed in place of
 * the stored one when it is not empty. Pressing OK or Enter builds a NewTypeNaming from the
 * current text into ntnReturn before the dialog closes; Cancel, Esc or the close box leave it
 * null. Nothing is written back to the naming files here.
 */
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Forms;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The naming of new types: name, separator and suffix, starting from the category's stored
    /// naming (windows or doors) and the proposed name; on OK ntnReturn holds them, else null.
    /// </summary>
    public class NamingConfigurationForm : Form
    {
        public TextBox textBoxName;
        public TextBox textBoxSeparator;
        public TextBox textBoxSuffix;
        public Button buttonOK;
        public Button buttonCancel;

        /// <summary>
        /// Null until OK is pressed; a form shown again keeps the value from its earlier OK.
        /// </summary>
        public NewTypeNaming ntnReturn;

        public NamingConfigurationForm()
        {
            textBoxName = new TextBox { Name = "textBoxName", Location = new Point(12, 12), Width = 260 };
            textBoxSeparator = new TextBox { Name = "textBoxSeparator", Location = new Point(12, 40), Width = 260 };
            textBoxSuffix = new TextBox { Name = "textBoxSuffix", Location = new Point(12, 68), Width = 260 };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Location = new Point(116, 100) };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(197, 100) };
            // The click handler runs before the DialogResult closes the form, so ntnReturn is set
            // when ShowDialog returns OK.
            buttonOK.Click += (s, e) => ntnReturn = new NewTypeNaming(textBoxName.Text, textBoxSeparator.Text, textBoxSuffix.Text);
            Name = "NamingConfigurationForm";
            ClientSize = new Size(284, 135);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { textBoxName, textBoxSeparator, textBoxSuffix, buttonOK, buttonCancel });
        }

        public void Initialize(string name, FamilySymbol fs, int categoryId)
        {
            // Only the doors category id selects the doors file; every other id falls back to the
            // windows file.
            string file = categoryId == (int)BuiltInCategory.OST_Doors ? TypeNamingXML.DoorsTypeNamingFile : TypeNamingXML.WindowsTypeNamingFile;
            // When deserializing gives no NewTypeNaming, all three boxes start from the default
            // string.
            NewTypeNaming naming = ApplicationData.DeserializeXml(typeof(NewTypeNaming), file, true) as NewTypeNaming
                ?? new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
            // The caption is the type's name, so fs must not be null.
            Text = fs.Name;
            // An empty or null name shows the stored name; a name such as "W1" is shown as given.
            textBoxName.Text = string.IsNullOrEmpty(name) ? naming.Name : name;
            textBoxSeparator.Text = naming.Separator;
            textBoxSuffix.Text = naming.Suffix;
        }
    }
}
