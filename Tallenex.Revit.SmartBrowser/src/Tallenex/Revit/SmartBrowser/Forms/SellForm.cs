/*
 * Collects an email, a cost and a description for listing a family for sale. The Sell button
 * validates them and then builds a one-family sale XML document from FamilyForSale. Its
 * description is an HTML table of parameter values by type, and its file and image entries join
 * serverPath with local file names. The result is serialized under a unique file name.
 * FamilyForSale must be set, normally through the one-argument constructor, before Sell is
 * clicked, because CreateSalesXml reads it throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tallenex.Mui;
using LoadFamily;
using LoadFamily.XMLDataSellClases;
using File = LoadFamily.XMLDataSellClases.File;
using Image = LoadFamily.XMLDataSellClases.Image;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.HtmlControls;
namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class SellForm : Form
    {
        public LoadFamily.XMLDataClases.oFamily FamilyForSale { get; set; }


        /// <summary>
        /// Prefix joined to the bare file names of the family file and its preview image to form
        /// their entries in the sale XML.
        /// </summary>
        public string  serverPath = "http://files.example/failai/";

        /// <summary>
        /// Default form
        /// </summary>
        public SellForm()
        {
            InitializeComponent();

            // Runs after InitializeComponent so the controls exist when their texts are localized.
            Tallenex.Mui.Localization.SetControlsText(this);
        }
        /// <summary>
        /// Useful form 
        /// </summary>
        /// <param name="family"></param>
        public  SellForm(LoadFamily.XMLDataClases.oFamily family)
            : this()
        {
            FamilyForSale = family;
        }

        private void buttonSell_Click(object sender, EventArgs e)
        {
            // Checks run in this order: empty fields (msg001), email format (msg003), then cost
            // (msg004); the first failure shows its message and leaves the form open.
            if (textBoxCost.Text.Length > 0 && textBoxDescription.Text.Length > 0 && textBoxEmail.Text.Length > 0)
            {
                if (!UserInputValidation.IsEmail(textBoxEmail.Text))
                {
                    System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("msg003"));
                    return;

                }
                if (!IsNumber(textBoxCost.Text))
                {
                    System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("msg004"));
                    return;

                }

                // create xml file for sale
                CreateSalesXml();


                // Reached only after the XML was written; an exception from CreateSalesXml
                // propagates before this, so the form stays open.
                Close();
            }
            else
                System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("msg001"));
        }

        private void CreateSalesXml()
        {
            Families families = new Families();
            

            families.OFamily = new List<oFamily>();
            oFamily family = new oFamily();

            // description
            family.Description = CreateSalesHTML();

            // category
            Category category = new Category();
            category.oCategory = FamilyForSale.oCategory;
            category.Oxidid = "empty";
            family.category = category;

            // email
            family.EMail = textBoxEmail.Text;

            // cost
            family.oCost = textBoxCost.Text;

            // ofamilyname
            family.oFamilyName = FamilyForSale.oFamilyName;

            // params
            family.OParams = new Params();
            family.OParams.HostType = FamilyForSale.oHostType;
            // The break exits only the parameter loop, so each later type with a non-empty
            // "manufacturer" value overwrites the earlier one; the last such type wins.
            foreach(LoadFamily.XMLDataClases.oType aType in FamilyForSale.Types)
                foreach(ParameterData aPar in aType.Parameters)
                    if (aPar.ParameterName.ToLower().Equals("manufacturer") &&
                        !string.IsNullOrEmpty(aPar.ParameterValue))
                    {
                        family.OParams.Manufacturer = aPar.ParameterValue;
                        break;
                    }


            // file
            Files filess = new Files();
            File file = new File();
            // Keeps the text after the last backslash, e.g. "C:\lib\Door.rfa" gives "Door.rfa",
            // which becomes serverPath + "Door.rfa"; a path with no backslash is used whole.
            string[] path = FamilyForSale.oPath.Split('\\');
            string fileName = path[path.Length - 1];
            file.oFile = serverPath+fileName;
            filess.oFiles = new List<File>();
            filess.oFiles.Add(file);
            family.Files = filess;
            // Image
            Images images = new Images();
            Image image = new Image();
            string[] path1 = FamilyForSale.oPathPng.Split('\\');
            string fileName1 = path1[path1.Length - 1];
            image.oImage = serverPath + fileName1;
            images.oImages = new List<Image>();
            images.oImages.Add(image);
            family.Images = images;

            families.OFamily.Add(family);
            // A new GUID in the name gives each sale its own file, so repeated sales of the same
            // family don't overwrite each other.
            XMLUtils.ApplicationData.SerializeXml(families, FamilyForSale.oFamilyName + "_FamilyForSell" + Guid.NewGuid().ToString() + ".xml");

        }

        /// <summary>
        /// Returns an empty description when the family has no types; otherwise it returns the
        /// rendered table markup.
        /// </summary>
        private string CreateSalesHTML()
        {
            if (FamilyForSale.Types != null && FamilyForSale.Types.Count > 0)
            {
                string htmlSell = ReadParameters.folderPath + "\\" + FamilyForSale.oFamilyName + "_" + Guid.NewGuid().ToString() + ".html";

                StringWriter stringWriter = new StringWriter();
                HtmlTextWriter writer = new HtmlTextWriter(stringWriter);

                HtmlTable table = new HtmlTable();
                HtmlTableRow row = null;
                HtmlTableCell cell = null;

                row = new HtmlTableRow();

                // Builds the header row. It runs Count + 1 times: i = 1 gives "Parameter", and
                // each later i gives Types[i - 2]. With two types, the headers are Parameter, T0,
                // T1.
                for (int i = 1; i < FamilyForSale.Types.Count + 2; i++)
                {
                    if (i - 1 == 0)
                    {
                        cell = new HtmlTableCell("th");
                        cell.InnerText = "Parameter";
                        row.Cells.Add(cell);
                    }
                    else
                    {
                        cell = new HtmlTableCell("th");
                        cell.InnerText = FamilyForSale.Types[i - 2].TypeName;
                        row.Cells.Add(cell);

                    }

                }

                table.Rows.Add(row);


                // Collects parameter names across all types, exact-case distinct, and refills the
                // set in sorted order to give one row per name.
                HashSet<string> parameteres = new HashSet<string>();

                for (int i = 0; i < FamilyForSale.Types.Count; i++)
                {
                    for (int ix = 0; ix < FamilyForSale.Types[i].Parameters.Count; ix++)
                        if (!parameteres.Contains(FamilyForSale.Types[i].Parameters[ix].ParameterName))
                            parameteres.Add(FamilyForSale.Types[i].Parameters[ix].ParameterName);
                }
                List<string> sortedParamList =
                    parameteres.OrderBy(kv => kv).ToList();

                parameteres.Clear();

                foreach (string a in sortedParamList)
                {
                    parameteres.Add(a);
                }

                for (int i = 0; i < parameteres.Count; i++)
                {

                    row = new HtmlTableRow();
                    cell = new HtmlTableCell("th");
                    cell.InnerText = parameteres.ElementAt(i);
                    row.Cells.Add(cell);

                    // One cell per type, matched by case-insensitive name; a type lacking the
                    // parameter leaves an empty cell, and if several parameters match, the last
                    // value is kept.
                    for (int ix = 0; ix < FamilyForSale.Types.Count; ix++)
                    {
                        cell = new HtmlTableCell();
                        for (int a = 0; a < FamilyForSale.Types[ix].Parameters.Count; a++)
                        {

                            if (FamilyForSale.Types[ix].Parameters[a].ParameterName.ToLower().Equals(parameteres.ElementAt(i).ToLower()))
                            {
                                cell.InnerText = FamilyForSale.Types[ix].Parameters[a].ParameterValue;
                            }

                        }
                        row.Cells.Add(cell);
                    }

                    table.Rows.Add(row);

                }

                // Renders the whole table into the StringWriter, whose text becomes the family
                // Description.
                table.RenderControl(writer);

                return stringWriter.ToString();
            }


            return string.Empty;

        }

        /// <summary>
        /// True when double.TryParse, which uses the current culture, accepts the text.
        /// </summary>
        private bool IsNumber(string number)
        {
            string numberString = number;
            numberString.Replace(',', '.');
            double aNumber = 0;
            if (double.TryParse(numberString, out aNumber))
                return true;
            else
                return false;
        }

        private void SellForm_Load(object sender, EventArgs e)
        {
            
        }
    }
}
