using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Text;

using Tallenex.Gui.Controls;
using Tallenex.Gui.Forms.Utils;
using Tallenex.Products;
using Tallenex.Products.Licence.Forms;

using Tallenex.Mui;

namespace Tallenex.Products.Licence.Forms
{
	///<summary>The about form.</summary>
	public partial class FormAbout : System.Windows.Forms.Form
	{   
        #region " Definitions "

        /// <summary>
        /// Tells the caller how the dialog ended. None covers closing with OK, Escape (ButtonOK is
        /// the CancelButton) or the window frame; ShowLicenceInformation is set only by the licence
        /// button.
        /// </summary>
        public enum FormResultOperation
        {
            None,
            ShowLicenceInformation   
        }
        
        #endregion

        private Package _package = null;
        private Component _component = null;
        private string _cid = null;

        /// <summary>
        /// Reset on every Load, so a form shown again starts from None.
        /// </summary>
        private FormResultOperation _resultOperation = FormResultOperation.None;

        #region " Public "
        
		///<summary>Form constructor.</summary>
		public FormAbout(InstalledPackageBase InstalledPackage, Package package, string cid, string defaultAboutText, bool showLicenceButton = true)
		{            
			// This call is required by the Windows Form Designer.
            InitializeComponent();
            // These two calls act on the controls created by InitializeComponent, so they must
            // follow it. They run before the assignments below, which therefore write the labels
            // last.
            Tallenex.Gui.Forms.Utils.TextRendering.Set(this);

            Tallenex.Mui.Localization.SetControlsText(this);

            if (!showLicenceButton)
            {
                this.ButtonLicenceInformation.Visible = false;
            }

            this.Icon = Tallenex.Products.Licence.Properties.Resources.IconAbout;
            _package = package;
            _cid = cid;
            // The component whose display name, version and AboutText parameter fill the top rows
            // and the caption.
            _component = _package.Components.GetComponent(_cid);

            this.Text = Tallenex.Mui.Localization.GetString("globalCaptionAbout") + " " + _component.DisplayName;

            // Label treats a single & as a mnemonic prefix by default, so it is doubled to show
            // literally: "A&B" becomes "A&&B" and displays as A&B.
            LabelComponentName.Text = _component.DisplayName.Replace("&", "&&");
            LabelComponentVersion.Text = _component.DisplayVersion.Replace("&", "&&");

            LabelPackageName.Text = _package.DisplayName.Replace("&", "&&");
            LabelPackageVersion.Text = _package.DisplayVersion.Replace("&", "&&");

            LabelSolution.Text = _package.Definition.Solution.Replace("&", "&&");         

            // The caller's text is the fallback. A non-null AboutText parameter replaces it, even
            // an empty one.
            LabelDescription.Text = defaultAboutText;
            if (_component.Parameters.GetValue("AboutText") != null)
            {
                LabelDescription.Text = _component.Parameters.GetValue("AboutText");   
            }

            // The file name is taken relative to the installed program location. Any exception
            // while loading it is swallowed, and the designer image stays.
            if (_package.Parameters.GetValue("LogoFileName") != null)
            {
                try
                {
                    string LogoPath = Path.Combine(InstalledPackage.ProgramLocation, _package.Parameters.GetValue("LogoFileName"));
                    Bitmap Logo = new Bitmap(LogoPath);
                    if (Logo != null)
                    {
                        this.PictureBoxLogo.Image = Logo;
                    }
                }
                catch
                {
                }
            }

            // Same loading rule as the main logo, applied to the second picture box.
            if (_package.Parameters.GetValue("AdditionalLogoFileName") != null)
            {
                try
                {
                    string LogoPath = Path.Combine(InstalledPackage.ProgramLocation, _package.Parameters.GetValue("AdditionalLogoFileName"));
                    Bitmap Logo = new Bitmap(LogoPath);
                    if (Logo != null)
                    {
                        this.pictureBoxAdditionalLogo.Image = Logo;
                    }
                }
                catch
                {
                }
            }
	        // Each contact parameter has three cases. Null keeps the designer text and visibility,
	        // empty hides both the caption and its link, and any other value replaces the link
	        // text. The resellers pair starts hidden in the designer, and this code never sets
	        // Visible to true, so a value there only changes the text.
	        if (_package.Parameters.GetValue("ContactWebUrl") != null)
	        {	
		        if (_package.Parameters.GetValue("ContactWebUrl") != "")
		        {	
			        this.LabelWebUrl.Text = _package.Parameters.GetValue("ContactWebUrl");
		        }
                else
                {	
			        this.LabelWeb.Visible = false;
			        this.LabelWebUrl.Visible = false;
		        }   
	        }
	        if (_package.Parameters.GetValue("ContactResellersUrl") != null)
	        {	
		        if (_package.Parameters.GetValue("ContactResellersUrl") != "")
		        {
			        this.LabelResellersUrl.Text = _package.Parameters.GetValue("ContactResellersUrl");
		        }
                else
                {	
			        this.LabelResellers.Visible = false;
			        this.LabelResellersUrl.Visible = false;
		        }   
	        }
	        if (_package.Parameters.GetValue("ContactEmail") != null)
	        {	
		        if (_package.Parameters.GetValue("ContactEmail") != "")
		        {
			        this.LabelEmailUrl.Text = _package.Parameters.GetValue("ContactEmail");
		        }
                else
                {	
			        this.LabelEmail.Visible = false;
			        this.LabelEmailUrl.Visible = false;
		        }   
	        }
	        if (_package.Parameters.GetValue("ContactSupportEmail") != null)
	        {	
		        if (_package.Parameters.GetValue("ContactSupportEmail") != "")
		        {
			        this.LabelSupportUrl.Text = _package.Parameters.GetValue("ContactSupportEmail");
		        }
                else
                {	
			        this.LabelSupport.Visible = false;
			        this.LabelSupportUrl.Visible = false;
		        }   
	        }

            // Copied as is, without the & doubling used for the names above.
            if (_package.Parameters.GetValue("CopyrightLabel") != null)
            {
                LabelCopyright.Text = _package.Parameters.GetValue("CopyrightLabel");
            }  			
	
	        // bool.TryParse ignores case, so "True" and "false" both parse. A value that does not
	        // parse leaves the logo's visibility unchanged.
	        if (_package.Parameters.GetValue("OwnerLogoVisible") != null)
	        {
		        try
		        {			
                    string OwnerLogoVisible =_package.Parameters.GetValue("OwnerLogoVisible");
			        bool OwnerLogoVisibleBool = true;
			        if (bool.TryParse(OwnerLogoVisible, out OwnerLogoVisibleBool))
			        {
                        this.PictureBoxLogo.Visible = OwnerLogoVisibleBool;
			        }
		        }
		        catch
		        {
		        }
	        }
	
	        // Same parsing rule as OwnerLogoVisible, applied to the additional logo.
	        if (_package.Parameters.GetValue("evbeVikLogo") != null)
	        {
		        try
		        {			
                    string evbeVikLogo =_package.Parameters.GetValue("evbeVikLogo");
			        bool evbeVikLogoBool = true;
			        if (bool.TryParse(evbeVikLogo, out evbeVikLogoBool))
			        {
                        this.pictureBoxAdditionalLogo.Visible = evbeVikLogoBool;
			        }
		        }
		        catch
		        {
		        }
	        }
		}

        private void FormAbout_Load(System.Object sender, System.EventArgs e)
        {
	        _resultOperation = FormResultOperation.None;
  
            // If either check is true, the educational picture is moved into column 2, row 5 of
            // the outer table. That is the cell the hidden licence button used.
            if (Activation.CEDU(_package, null) || Manager.IsEDU(_package))
            {
                ButtonLicenceInformation.Visible = false;
                pictureBoxEducational.Visible = true;
                TableLayoutPanel2.Controls.Add(pictureBoxEducational, 2, 5);
            }

        }

        public FormResultOperation ResultOperation
	    {
		    get 
		    {
			    return _resultOperation;
		    }
	    }
        #endregion    

        #region " Event functions "

        /// <summary>
        /// Records the choice before closing, so the caller can read it through ResultOperation
        /// once ShowDialog returns.
        /// </summary>
        private void ButtonLicenceInformation_Click(object sender, System.EventArgs e)
        {
	        _resultOperation = FormResultOperation.ShowLicenceInformation;
	        this.Close();	
        }

        private void LabelWebUrl_Click(System.Object sender, System.EventArgs e)
        {
            HttpLinkLauncher.OpenLink("http://" + this.LabelWebUrl.Text + "/");
        }

        private void LabelResellersUrl_Click(System.Object sender, System.EventArgs e)
        {
            HttpLinkLauncher.OpenLink("http://" + this.LabelResellersUrl.Text + "/");
        }

        /// <summary>
        /// The label holds a bare address, so it is opened as a mailto link.
        /// </summary>
        private void LabelEmailUrl_Click(System.Object sender, System.EventArgs e)
        {
            HttpLinkLauncher.OpenLink("mailto:" + this.LabelEmailUrl.Text);
        }

        private void LabelSupportUrl_Click(System.Object sender, System.EventArgs e)
        {
            HttpLinkLauncher.OpenLink("mailto:" + LabelSupportUrl.Text);
        }

        /// <summary>
        /// Handles F1 on the form.
        /// </summary>
        private void FormAbout_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp();
        }

        #endregion

        private void TableLayoutPanel2_Paint(object sender, PaintEventArgs e)
        {
        }

        private void tableLayoutPanel3_Paint(object sender, PaintEventArgs e)
        {

        }

    }
}
