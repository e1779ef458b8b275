/*
 * Shows a dialog where the user picks one entry from a space-function classification. The data is
 * a tree of classes, subclasses and synonyms, read either from an XML file in a library folder or
 * from a web service. When the form is shown, the XML is deserialized into generated classes,
 * turned into a CCSSEntry tree held in UniformatEntries, flattened into a DataTable, and handed to
 * the embedded bidBrowser together with the search box. The web path falls back to a cached
 * library copy when the download or parsing fails, and refreshes that copy when it succeeds. OK
 * stores the chosen grid row in selectedRow. The last closed size is kept in static fields and
 * reapplied to the next instance.
 */
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.UniformatClasificationReader.BidBrowserController;
using Tallenex.Revit.LorroZo.UniformatClasificationReader.CCSSpaceFunctionClassification;
using Tallenex.Revit.LorroZo.UniformatClasificationReader.Controls;
using Tallenex.Revit.LorroZo.UniformatClasificationReader.CunecoCCSSpaceFunctionClassification;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace Tallenex.Revit.LorroZo.UniformatClasificationReader.Forms
{
    public partial class FormCCSSpaceFunctionClassification : Form
    {

        /// <summary>
        /// Passed on to bidBrowser.Init. The Shown handler also requires it to be non-null before
        /// it reads a library file.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData _commandData;
        /// <summary>
        /// Folder that holds the classification files. It is used both for the local file and for
        /// the cached web copy.
        /// </summary>
        private string _libraryLocationPath;
        private string _fileName;
        /// <summary>
        /// Flat table that InitializeData builds from UniformatEntries and gives to the browser.
        /// </summary>
        private DataTable _dt;
        /// <summary>
        /// Root level of the tree: each item is a class, its Childs are subclasses, and their
        /// Childs are synonyms.
        /// </summary>
        private List<CCSSEntry> uniformatEntries = new List<CCSSEntry>();
        /// <summary>
        /// Chooses the source in the Shown handler: true downloads from the web service, false
        /// reads _fileName from the library folder. It has to be set before the form is shown.
        /// </summary>
        public bool FromWeb { get; set; }
        private bool _isLoaded = false;
        /// <summary>
        /// Result for the caller: the grid row picked when OK sets DialogResult.OK. It stays null
        /// after a cancel.
        /// </summary>
        public DataGridViewRow selectedRow;
        /// <summary>
        /// When false, InitializeData still builds _dt but leaves bidBrowser uninitialized.
        /// </summary>
        public bool InitBidBrowser = true;

        public List<CCSSEntry> UniformatEntries
        {
            get
            {
                return uniformatEntries;
            }

            set
            {
                uniformatEntries = value;
            }
        }

        public FormCCSSpaceFunctionClassification()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs the parameterless constructor first so the controls exist, then stores the values
        /// the Shown handler needs.
        /// </summary>
        public FormCCSSpaceFunctionClassification(ExternalCommandData commandData, string libraryLocationPath, string fileName) : this()
        {
            this._commandData = commandData;
            this._libraryLocationPath = libraryLocationPath;
            this._fileName = fileName;
        }

        private void FormCCSSpaceFunctionClassification_Load(object sender, EventArgs e)
        {
            // Hides the change-value and delete-rows commands and their separators, so the browser
            // only offers selection in this dialog.
            bidBrowser.menuItemChangeValue.Visible = false;
            bidBrowser.menuItemDeleteRows.Visible = false;
            bidBrowser.toolStripSeparator1.Visible = false;
            bidBrowser.toolStripSeparator3.Visible = false;
            // The location comes from the mouse first; SetPosition then only changes the size, so
            // both settings take effect.
            MyGUI.SetFormLocationByMouse(this);
            Tallenex.Mui.Localization.SetControlsText(this);
            SetPosition();
        }

        private void FormCCSSpaceFunctionClassification_Shown(object sender, EventArgs e)
        {
            // Data is loaded here, after the form is visible; a failed local load closes the form
            // again.
            if (!FromWeb)
            {
                // Local path: both command data and a library folder are needed. If only
                // _commandData is null, nothing is loaded and the form stays open with an empty
                // browser.
                if (_commandData != null && !string.IsNullOrEmpty(_libraryLocationPath))
                {
                    var file = Path.Combine(_libraryLocationPath, this._fileName);
                    if (File.Exists(file))
                    {
                        // ReadFile fills UniformatEntries; InitializeData does nothing if that
                        // left the list empty.
                        ReadFile(file);
                        InitializeData();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(
                            string.Format(Tallenex.Mui.Localization.GetString("messageFileNotFoud"), file),
                            ConfigAppDomain.GetComponentName(),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                        Close();
                    }
                }
                // A separate check from the one above: an empty library folder warns with the bare
                // file name and closes, whatever _commandData is.
                if (string.IsNullOrEmpty(_libraryLocationPath))
                {
                    System.Windows.Forms.MessageBox.Show(
                       string.Format(Tallenex.Mui.Localization.GetString("messageFileNotFoud"), this._fileName),
                       ConfigAppDomain.GetComponentName(),
                   System.Windows.Forms.MessageBoxButtons.OK,
                   System.Windows.Forms.MessageBoxIcon.Warning);
                    Close();
                }
            }
            else
            {
                // RetrieveDataFromWeb fills UniformatEntries as a side effect; the browser is set
                // up only if at least one entry resulted.
                RetrieveDataFromWeb();
                if (UniformatEntries != null && UniformatEntries.Count > 0)
                {
                    InitializeData();
                }
            }
        }

        /// <summary>
        /// Tries the download first and the cached library copy second. Whichever source
        /// deserializes is converted into UniformatEntries. If neither does, the list is left as it
        /// was.
        /// </summary>
        public void RetrieveDataFromWeb()
        {
            CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
            // Cache location in the library folder: it is rewritten after a good download and read
            // when the download fails.
            var path = Path.Combine(_libraryLocationPath, GlobalParameters.File_CunecoClassificationFileName);
            // The downloaded XML is written here first so it can be deserialized with the same
            // path-based helper as the cache. The file is deleted at the end of the method.
            string tempPath = Tallenex.Revit.LorroZo.Utilities.ApplicationData.GetFileName(GlobalParameters.File_CunecoClassificationFileNameTMP, ApplicationData.FileExistsAction.Delete);
            // Set only when the downloaded XML deserializes; it decides whether the cached copy is
            // read instead.
            bool gotData = false;
            try
            {
                var url = "http://cunecoclassification.dk/getData.asp?TableName=Rumklasser&SystemName=Revit&UserName=YOUR_USERNAME&Pwd=YOUR_PASSWORD&ClassSearch=";
                var request = (HttpWebRequest)WebRequest.Create(url);
                // Requests a compressed response; AutomaticDecompression inflates it before
                // XmlReader sees the stream.
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Method = "GET";
                request.ContentType = "text/html";

                var response = (HttpWebResponse)request.GetResponse();
                var receiveStream = response.GetResponseStream();

                XmlReader reader = XmlReader.Create(receiveStream);
                // The document is loaded into memory so it can be saved twice: to the temp file
                // now and to the library cache on success.
                XDocument doc = XDocument.Load(reader);
                doc.Save(tempPath);
                classification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
                // A deserialization failure is swallowed here. classification becomes null,
                // gotData stays false, and the fallback below runs without the connection message.
                try
                {
                    classification = (CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath(
                        classification.GetType(), tempPath);
                }
                catch
                {
                    classification = null;
                }
                response.Close();
                if (classification != null)
                {
                    gotData = true;
                    try
                    {
                        // A failed cache write is ignored; the downloaded data is still used.
                        doc.Save(path);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached on any network or XML loading exception. The message announces the
                // fallback below; processing then continues.
                MessageBox.Show(
                    string.Format("Connection to Cuneco web service failed.\n{0}\n. File from library will be opened.", ex.Message),
                    ConfigAppDomain.GetComponentName(),
                 MessageBoxButtons.OK,
                 MessageBoxIcon.Information);

            }

            // Fallback: the library copy left by an earlier successful download, or one placed
            // there by other means.
            if (!gotData)
            {
                if (File.Exists(path))
                {
                    classification = new CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
                    try
                    {
                        classification = (CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath(
                            classification.GetType(), path);
                    }
                    catch
                    {
                        classification = null;
                    }
                }
                else
                {
                    // With no usable source, UniformatEntries stays unchanged and the Shown
                    // handler finds nothing new to show.
                    MessageBox.Show(
                        string.Format("Cuneco classification file '{0}' was not found", path),
                        ConfigAppDomain.GetComponentName(),
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Information);
                }
            }
            if (classification != null)
            {
                InvokeDataReading(classification);
            }
            // Runs on every path that gets here, because the exceptions above are caught.
            InputOutputUtilities.DeleteFile(tempPath);
        }

        private void InvokeDataReading(CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification cunecoCssClassification)
        {
            if (cunecoCssClassification != null)
            {
                FillUniformatEntries(cunecoCssClassification);
            }
        }

        /// <summary>
        /// Web-format converter: ClassPrimary items become CLASS roots, ObjectClass items become
        /// SUBCLASS children, and Synonym items become SYNONIM grandchildren. Descriptions come
        /// from DescriptionDK. Each node gets a fresh GUID string, so a GUID identifies a row only
        /// within one load. The list is replaced only when at least one ClassPrimary exists, and
        /// null items are skipped.
        /// </summary>
        private void FillUniformatEntries(CunecoCCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification)
        {
            if (classification != null && classification.ClassPrimary != null && classification.ClassPrimary.Count() > 0)
            {
                UniformatEntries = new List<CCSSEntry>();
                CCSSEntry entry;
                CCSSpaceFunctionClassificationClassPrimary[] classArray = classification.ClassPrimary;
                foreach (var item in classArray)
                {
                    entry = null;
                    if (item != null)
                    {
                        entry = new CCSSEntry(System.Guid.NewGuid().ToString(), item.ID, item.Code, item.DescriptionDK, Definition.CLASS, null);
                        if (item.IFDGUID != null)
                        {
                            entry.IFDGUID = item.IFDGUID;
                        }
                        if (item.ObjectClass != null && item.ObjectClass.Count() > 0)
                        {
                            // Childs must exist before the call because FillSubClasses adds to it
                            // directly.
                            entry.Childs = new List<CCSSEntry>();
                            FillSubClasses(ref entry, item.ObjectClass);
                        }
                        UniformatEntries.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Each subclass records classEntry as its parent and copies its own IFDGUID when present.
        /// </summary>
        private void FillSubClasses(ref CCSSEntry classEntry, CCSSpaceFunctionClassificationClassPrimaryObjectClass[] cCSSpaceFunctionClassificationClassSubclass)
        {
            CCSSEntry Entry;
            foreach (var item in cCSSpaceFunctionClassificationClassSubclass)
            {
                Entry = null;
                if (item != null)
                {
                    Entry = new CCSSEntry(System.Guid.NewGuid().ToString(), item.ID, item.Code, item.DescriptionDK, Definition.SUBCLASS, classEntry);
                    if (item.IFDGUID != null)
                    {
                        Entry.IFDGUID = item.IFDGUID;
                    }
                    if (item.Synonym != null && item.Synonym.Count() > 0)
                    {
                        // Created first for the same reason: FillSynonimsAsChildOfSubClass adds
                        // straight into it.
                        Entry.Childs = new List<CCSSEntry>();
                        FillSynonimsAsChildOfSubClass(ref Entry, item.Code, item.Synonym);
                    }
                    classEntry.Childs.Add(Entry);
                }
            }
        }

        /// <summary>
        /// Synonyms get an empty ID and code and only a description. They copy the subclass IFDGUID
        /// when the subclass has one.
        /// </summary>
        private void FillSynonimsAsChildOfSubClass(ref CCSSEntry subEntry, string code, CCSSpaceFunctionClassificationClassPrimaryObjectClassSynonymConcept[] cCSSpaceFunctionClassificationClassSubclassSynonym)
        {
            CCSSEntry Entry;
            foreach (var item in cCSSpaceFunctionClassificationClassSubclassSynonym)
            {
                Entry = null;
                if (item != null)
                {
                    Entry = new CCSSEntry(System.Guid.NewGuid().ToString(), "", "", item.Description, Definition.SYNONIM, subEntry);
                    if (subEntry.IFDGUID != null)
                    {
                        Entry.IFDGUID = subEntry.IFDGUID;
                    }
                    subEntry.Childs.Add(Entry);
                }
            }
        }

        /// <summary>
        /// Takes a single fully selected row, or else the owning row of a single selected cell. For
        /// example, two cells selected in one row give SelectedCells.Count of 2, so the prompt
        /// appears.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            selectedRow = null;
            if (bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                selectedRow = bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (bidBrowser.dataGridView.SelectedCells.Count == 1)
            {
                selectedRow = bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            else
            {
                var dialogResult = MessageBox.Show(Tallenex.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"),
                   ConfigAppDomain.GetComponentName(),
                  MessageBoxButtons.OKCancel,
                  MessageBoxIcon.Information);
                // OK on the prompt returns and keeps the dialog open so the user can reselect.
                // Cancel closes it with DialogResult.Cancel and selectedRow left null.
                if (dialogResult == DialogResult.OK)
                {
                    return;
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
            if (selectedRow != null)
            {
                // Assigning DialogResult closes a modally shown form; the caller then reads
                // selectedRow.
                this.DialogResult = DialogResult.OK;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// File-format reader. A deserialization failure is swallowed and leaves UniformatEntries
        /// as it was.
        /// </summary>
        private void ReadFile(string s)
        {
            CCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification = new CCSSpaceFunctionClassification.CCSSpaceFunctionClassification();
            try
            {
                classification = (CCSSpaceFunctionClassification.CCSSpaceFunctionClassification)ApplicationData.DeserializeXmlFromPath
                        (classification.GetType(), s);
            }
            catch
            {
                classification = null;
            }
            if (classification != null)
            {
                FillUniformatEntries(classification);
            }
        }

        /// <summary>
        /// Builds the table, then wires the browser. CCSSEntries, the search box, the reader flag
        /// and Column_Code are all set before Init. Column_Code receives the GUID column name.
        /// </summary>
        public void InitializeData()
        {

            if (UniformatEntries != null && UniformatEntries.Count > 0)
            {
                _dt = FormDataTableFromEntries(uniformatEntries);
                if (_dt != null && InitBidBrowser)
                {
                    bidBrowser.CCSSEntries = this.uniformatEntries;
                    bidBrowser.treeSearch = this.treeSearch;
                    bidBrowser.UniformatReader = true;
                    bidBrowser.Column_Code = GlobalParameters.column_GUID;
                    bidBrowser.Init(_commandData, _dt, new Tallenex.Revit.LorroZo.Common.Controls.BidBrowserControler());
                }
            }
        }

        /// <summary>
        /// Flattens the tree into eight string columns with one row per class, subclass and
        /// synonym, in depth-first order. Example: class A "X" with subclass A1 "Y" and synonym "Z"
        /// gives three rows whose combined columns are "A - X"/"A - X", "A - X"/"A1 - Y" and "A -
        /// X"/"A1 - Z". Any exception returns null, and InitializeData then skips the browser.
        /// </summary>
        public DataTable FormDataTableFromEntries(List<CCSSEntry> uniformatEntries)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable.Columns.Add(GlobalParameters.column_CCSMainClassCode, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_CCSSpaceClassCode, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_CCSSpaceMainClassDescription, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_CCSSpaceClassDescription, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_CCSClassCodeAndDescription, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_CCSSubClassCodeAndDescription, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_ID, typeof(string));
                dataTable.Columns.Add(GlobalParameters.column_GUID, typeof(string));
                foreach (var c in UniformatEntries)
                {
                    if (c != null)
                    {
                        // A class row repeats its own code and description in the subclass columns
                        // as well, so every column is filled.
                        dataTable.Rows.Add(c.Code, c.Code, c.Description, c.Description, c.Code + " - " + c.Description, c.Code + " - " + c.Description, c.ID, c.GUID);
                        if (c.Childs != null && c.Childs.Count > 0)
                        {
                            AddSubClasesData(ref dataTable, c.Childs, c);
                        }
                    }
                }
            }
            catch
            {
                dataTable = null;
            }

            return dataTable;
        }

        private void AddSubClasesData(ref DataTable dt, List<CCSSEntry> subclasses, CCSSEntry c)
        {
            foreach (var sub in subclasses)
            {
                if (sub != null)
                {
                    // Parent columns come from class c; the subclass columns, ID and GUID come
                    // from sub.
                    dt.Rows.Add(c.Code, sub.Code, c.Description, sub.Description, c.Code + " - " + c.Description, sub.Code + " - " + sub.Description, sub.ID, sub.GUID);
                    if (sub.Childs != null && sub.Childs.Count > 0)
                    {
                        AddSynonimData(ref dt, sub.Childs, sub, c);
                    }
                }
            }
        }

        private void AddSynonimData(ref DataTable dt, List<CCSSEntry> synonimes, CCSSEntry sub, CCSSEntry c)
        {
            foreach (var syn in synonimes)
            {
                if (syn != null)
                {
                    // Synonyms have empty code and ID, so these come from the subclass. Only the
                    // description and GUID are the synonym's own.
                    dt.Rows.Add(c.Code, sub.Code, c.Description, syn.Description, c.Code + " - " + c.Description, sub.Code + " - " + syn.Description, sub.ID, syn.GUID);
                }

            }
        }

        /// <summary>
        /// File-format counterpart of the web converter: it uses Class, Subclass and Synonym with
        /// plain Description, and sets no IFDGUID.
        /// </summary>
        private void FillUniformatEntries(CCSSpaceFunctionClassification.CCSSpaceFunctionClassification classification)
        {
            if (classification != null && classification.Class != null && classification.Class.Count() > 0)
            {
                UniformatEntries = new List<CCSSEntry>();
                CCSSEntry entry;
                foreach (var item in classification.Class)
                {
                    entry = null;
                    if (item != null)
                    {
                        entry = new CCSSEntry(System.Guid.NewGuid().ToString(), item.ID, item.Code, item.Description, Definition.CLASS, null);
                        if (item.Subclass != null && item.Subclass.Count() > 0)
                        {
                            entry.Childs = new List<CCSSEntry>();
                            FillSubClasses(ref entry, item.Subclass);
                        }
                        UniformatEntries.Add(entry);
                    }

                }
            }
        }

        private void FillSubClasses(ref CCSSEntry classEntry, CCSSpaceFunctionClassificationClassSubclass[] cCSSpaceFunctionClassificationClassSubclass)
        {
            CCSSEntry Entry;
            foreach (var item in cCSSpaceFunctionClassificationClassSubclass)
            {

                Entry = null;
                if (item != null)
                {
                    Entry = new CCSSEntry(System.Guid.NewGuid().ToString(), item.ID, item.Code, item.Description, Definition.SUBCLASS, classEntry);
                    if (item.Synonym != null && item.Synonym.Count() > 0)
                    {
                        Entry.Childs = new List<CCSSEntry>();
                        FillSynonimsAsChildOfSubClass(ref Entry, item.Code, item.Synonym);
                    }
                    classEntry.Childs.Add(Entry);
                }
            }
        }

        /// <summary>
        /// The synonym text is taken from Concept here, whereas the web format uses Description.
        /// </summary>
        private void FillSynonimsAsChildOfSubClass(ref CCSSEntry subEntry, string code, CCSSpaceFunctionClassificationClassSubclassSynonym[] cCSSpaceFunctionClassificationClassSubclassSynonym)
        {
            CCSSEntry Entry;
            foreach (var item in cCSSpaceFunctionClassificationClassSubclassSynonym)
            {
                Entry = null;
                if (item != null)
                {
                    Entry = new CCSSEntry(System.Guid.NewGuid().ToString(), "", "", item.Concept, Definition.SYNONIM, subEntry);
                    subEntry.Childs.Add(Entry);
                }
            }
        }

        /// <summary>
        /// Static, so the last size carries over to later instances in the same process. Zero means
        /// no instance has closed yet.
        /// </summary>
        private static int height = 0;
        private static int width = 0;
        
        /// <summary>
        /// Saved on every close, including Cancel and closing through the close box.
        /// </summary>
        private void FormCCSSpaceFunctionClassification_FormClosing(object sender, FormClosingEventArgs e)
        {
            height = this.Height;
            width = this.Width;
        }

        private void SetPosition()
        {
            // The saved size is applied only after an earlier instance has closed; until then the
            // designer size stays.
            if (width != 0 && height != 0)
            {
                this.Size = new Size(width, height);
            }
        }
    }
}
