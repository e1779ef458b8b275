/*
 * An edit dialog for one XMLInformation record. The constructor builds label and text box pairs, a
 * description box, a hidden list of earlier entries and OK/Cancel buttons. A caller sets
 * XmlInformation and calls AssignInitialData to fill the fields. OK runs ReadFields, which copies
 * the fields back into XmlInformation or into a new record. InitializeHistoryControl shows the
 * list, and picking an entry swaps that dictionary value into XmlInformation and refills the
 * fields, so OK then writes into the picked entry's own object.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The author details of a library file or a job: company, who made and who changed it and
    /// when, and a description; a list of the earlier entries when shown as a history.
    /// </summary>
    public class FormXMLInformation : Form
    {
        public Button ButtonOK;
        public Button ButtonCancel;
        public TextBox TextBoxCompanyName;
        public TextBox TextBoxPersonCreated;
        public TextBox TextBoxPersonModified;
        public TextBox TextBoxDateCreated;
        public TextBox TextBoxDateModified;
        public TextBox TextBoxNewDate;
        public TextBox TextBoxShortDescription;
        public RichTextBox RichTextBoxDescription;
        private ListBox listBoxHistory;
        /// <summary>
        /// Set only by InitializeHistoryControl; the list's selection handler looks keys up here,
        /// so the list must be filled through that method.
        /// </summary>
        private Dictionary<string, XMLInformation> _history;

        /// <summary>The details; on OK they are read from the fields.</summary>
        public XMLInformation XmlInformation;
        /// <summary>
        /// When true, OK always builds a fresh record and takes its modified date from
        /// TextBoxDateModified, never from TextBoxNewDate.
        /// </summary>
        public bool CreatingNewXML;
        public bool ShowEdit;

        public FormXMLInformation()
        {
            Name = "FormXMLInformation";
            Text = Tallenex.Mui.Localization.GetString("formXMLInformation");
            ClientSize = new Size(420, 380);
            StartPosition = FormStartPosition.CenterParent;
            // Each AddField call puts a label in one column and its text box in the next, so each
            // field takes one row.
            TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 200 };
            TextBoxCompanyName = AddField(fields, "labelCompanyName", "Company");
            TextBoxPersonCreated = AddField(fields, "labelPersonCreated", "Created by");
            TextBoxPersonModified = AddField(fields, "labelPersonModified", "Modified by");
            TextBoxDateCreated = AddField(fields, "labelDateCreated", "Created");
            TextBoxDateModified = AddField(fields, "labelDateModified", "Modified");
            TextBoxNewDate = AddField(fields, "labelNewDate", "New date");
            TextBoxShortDescription = AddField(fields, "labelShortDescription", "Short description");
            RichTextBoxDescription = new RichTextBox { Name = "RichTextBoxDescription", Dock = DockStyle.Fill };
            listBoxHistory = new ListBox { Name = "listBoxHistory", Dock = DockStyle.Left, Width = 120, Visible = false };
            listBoxHistory.SelectedIndexChanged += (s, e) =>
            {
                if (listBoxHistory.SelectedItem != null)
                {
                    // List items are the dictionary's keys, so the lookup always finds the entry;
                    // the old XmlInformation is replaced, not edited.
                    XmlInformation = _history[(string)listBoxHistory.SelectedItem];
                    AssignInitialData();
                }
            };
            ButtonOK = new Button { Name = "ButtonOK", Text = "OK", DialogResult = DialogResult.OK };
            // Runs before ShowDialog returns, so on OK the caller finds the field values in
            // XmlInformation; Cancel leaves the record untouched.
            ButtonOK.Click += (s, e) => ReadFields();
            ButtonCancel = new Button { Name = "ButtonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            buttons.Controls.AddRange(new Control[] { ButtonCancel, ButtonOK });
            AcceptButton = ButtonOK;
            CancelButton = ButtonCancel;
            // The fill control is added first so that the docked panels added after it are laid
            // out first and the description takes the space that is left.
            Controls.Add(RichTextBoxDescription);
            Controls.Add(listBoxHistory);
            Controls.Add(fields);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Makes one label and text box row; the box name swaps "label" for "TextBox", for example
        /// "labelCompanyName" gives "TextBoxCompanyName", matching the public field it is stored
        /// in.
        /// </summary>
        private static TextBox AddField(TableLayoutPanel panel, string labelName, string text)
        {
            panel.Controls.Add(new Label { Name = labelName, Text = text, AutoSize = true });
            TextBox box = new TextBox { Name = labelName.Replace("label", "TextBox"), Dock = DockStyle.Fill };
            panel.Controls.Add(box);
            return box;
        }

        /// <summary>Shows the details in the fields.</summary>
        public void AssignInitialData()
        {
            // XmlInformation must be set first. TextBoxNewDate is not filled here, so it keeps
            // whatever was typed.
            TextBoxCompanyName.Text = XmlInformation.CompanyName;
            TextBoxPersonCreated.Text = XmlInformation.PersonCreated;
            TextBoxPersonModified.Text = XmlInformation.PersonModified;
            TextBoxDateCreated.Text = XmlInformation.DateCreated;
            TextBoxDateModified.Text = XmlInformation.DateModified;
            TextBoxShortDescription.Text = XmlInformation.ShortDescription;
            RichTextBoxDescription.Text = XmlInformation.ModificationDescription;
        }

        /// <summary>Shows the job's earlier entries, by their keys, the first one selected.</summary>
        public void InitializeHistoryControl(string jobName, Dictionary<string, XMLInformation> history)
        {
            Text = jobName;
            // Stored before any item is added, because selecting index 0 below raises the
            // selection handler, which reads this dictionary and loads the first entry into the
            // fields. An empty dictionary shows an empty list and leaves the fields as they are.
            _history = history;
            listBoxHistory.Visible = true;
            foreach (string key in history.Keys)
                listBoxHistory.Items.Add(key);
            if (listBoxHistory.Items.Count > 0)
                listBoxHistory.SelectedIndex = 0;
        }

        /// <summary>
        /// A new file is dated by its creation; a changed one keeps its creation and gets the new
        /// date as its modification.
        /// </summary>
        private void ReadFields()
        {
            // An existing record is edited in place, so any other holder of the same object, such
            // as the history dictionary, sees the changes.
            if (XmlInformation == null || CreatingNewXML)
                XmlInformation = new XMLInformation();
            XmlInformation.CompanyName = TextBoxCompanyName.Text;
            XmlInformation.PersonCreated = TextBoxPersonCreated.Text;
            XmlInformation.PersonModified = TextBoxPersonModified.Text;
            XmlInformation.DateCreated = TextBoxDateCreated.Text;
            // Editing with New date "x" stores "x"; editing with New date empty keeps the Modified
            // box text; creating always uses the Modified box.
            XmlInformation.DateModified = CreatingNewXML || string.IsNullOrEmpty(TextBoxNewDate.Text) ? TextBoxDateModified.Text : TextBoxNewDate.Text;
            XmlInformation.ShortDescription = TextBoxShortDescription.Text;
            XmlInformation.ModificationDescription = RichTextBoxDescription.Text;
        }
    }
}
