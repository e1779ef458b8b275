/*
 * Builds a fixed panel of images, a translated description and a Read More button, with click
 * handlers that open web pages through HttpLinkLauncher.OpenLink. The constructor first creates
 * and lays out the controls. It then replaces their texts with translated ones. Last, it resizes
 * the Read More button to fit its translated text. After construction the control only reacts to
 * clicks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Gui.Controls;

namespace Tallenex.Revit.SmartBrowser.Forms
{
	public class UserControlSmartBrowserPro : UserControl
	{
		public UserControlSmartBrowserPro()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the translated texts replace the designer ones
			// before the button width is measured below.
			SetTranslation();

			// If measuring fails, the button keeps its designer width of 143.
			try
			{
				// Example: if a space measures 4 px and the text 120 px, the width becomes 2 * 4 +
				// 120 = 128 px, while the height stays at the designer's 40.
				Graphics g = this.CreateGraphics();
				// Width is the translated text plus one space's width on each side, so longer
				// translations widen the button instead of clipping.
				cButtonReadMore.Width = 2 * FormsUtilities.GetWidthForText(" ", cButtonReadMore.Font, g, 10, 10) + FormsUtilities.GetWidthForText(cButtonReadMore.Text, cButtonReadMore.Font, g, cButtonReadMore.MinimumSize.Width, 10);
				g.Dispose();
			}
			catch
			{ ; }
		}
		private void CreateFeaturesTable()
		{
		}

		private void SetTranslation()
		{
			Localization.SetControlsText(this);

			// Set after SetControlsText so these two keys win over whatever it assigned to the
			// same controls.
			this.richTextBoxSBProDescription.Text = Localization.GetString("richTextBoxSBProDescription");
			this.cButtonReadMore.Text = Localization.GetString("buttonReadMore");
		}

		/// <summary>
		/// ClickButtonArea is the CButton event wired to this handler in InitializeComponent.
		/// </summary>
		private void cButtonReadMore_ClickButtonArea(Object Sender, MouseEventArgs e)
		{
			HttpLinkLauncher.OpenLink("http://www.vendor.example/what-is-smart-browser-pro/information/what-is-smart-browser-pro.html");
		}

		private void linkLabelSBProYouTube_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HttpLinkLauncher.OpenLink("http://www.youtube.com/watch?v=TDrM9uLOIIQ&feature=youtu.be");
		}
		/// <summary>
		/// Opens the same page as Read More, so clicking the description acts as that button.
		/// </summary>
		private void richTextBoxSBProDescription_Click(object sender, EventArgs e)
		{
			HttpLinkLauncher.OpenLink("http://www.vendor.example/what-is-smart-browser-pro/information/what-is-smart-browser-pro.html");
		}
		private void cButtonUpgradeToPro_ClickButtonArea(Object Sender, MouseEventArgs e)
		{
			// Price, currency and item name are fixed in this query string.
			HttpLinkLauncher.OpenLink("https://www.paypal.com/cgi-bin/webscr?cmd%20=_xclick&business=info%40store.example&amount=1240&item_name=Smart%20Browser%20PRO%20and%201%20year%20Subscription&currency_code=USD&bn=paywiz0105xx-bx");
		}
		private void linkLabelVideoTutorial_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HttpLinkLauncher.OpenLink("http://www.productsite.example/Free-Extension_for_Revit-Family-Searches/Smart-Browser/Tutorial.html");
		}
		private void linkLabelFreeTrainingWeninar_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HttpLinkLauncher.OpenLink("http://www.productsite.example/free-on-line-training/information/on-line-training.html");
		}

		#region controls


		/// <summary>
		/// Releases the designer container created in InitializeComponent, then lets the base class
		/// dispose the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		/// <summary>
		/// Properties are set between BeginInit/SuspendLayout and EndInit/ResumeLayout, so layout
		/// runs once at the end. Controls added earlier sit higher in z-order, so the pack image
		/// added last lies beneath the others.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlSmartBrowserPro));
			this.richTextBoxSBProDescription = new System.Windows.Forms.Label();
			this.pictureBoxSBProWindow = new System.Windows.Forms.PictureBox();
			this.pictureBoxSBProMenu = new System.Windows.Forms.PictureBox();
			this.cButtonReadMore = new CButtonLib.CButton();
			this.pictureBoxSBPack = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBProWindow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBProMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBPack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// richTextBoxSBProDescription
			// 
			this.richTextBoxSBProDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.richTextBoxSBProDescription.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.richTextBoxSBProDescription.Location = new System.Drawing.Point(212, 34);
			this.richTextBoxSBProDescription.Name = "richTextBoxSBProDescription";
			this.richTextBoxSBProDescription.Size = new System.Drawing.Size(533, 72);
			this.richTextBoxSBProDescription.TabIndex = 10;
			this.richTextBoxSBProDescription.Text = "Smart Browser PRO - Powerful BIM solution for Revit family search & management tha" +
	"t includes powerful parameter (incl. shared) adding and editing.";
			this.richTextBoxSBProDescription.Click += new System.EventHandler(this.richTextBoxSBProDescription_Click);
			// 
			// pictureBoxSBProWindow
			// 
			this.pictureBoxSBProWindow.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSBProWindow.Image")));
			this.pictureBoxSBProWindow.Location = new System.Drawing.Point(257, 87);
			this.pictureBoxSBProWindow.Name = "pictureBoxSBProWindow";
			this.pictureBoxSBProWindow.Size = new System.Drawing.Size(241, 190);
			this.pictureBoxSBProWindow.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxSBProWindow.TabIndex = 8;
			this.pictureBoxSBProWindow.TabStop = false;
			// 
			// pictureBoxSBProMenu
			// 
			this.pictureBoxSBProMenu.Image = Resources.SBProMenuNew;
			this.pictureBoxSBProMenu.Location = new System.Drawing.Point(33, 239);
			this.pictureBoxSBProMenu.Name = "pictureBoxSBProMenu";
			this.pictureBoxSBProMenu.Size = new System.Drawing.Size(202, 300);
			this.pictureBoxSBProMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxSBProMenu.TabIndex = 7;
			this.pictureBoxSBProMenu.TabStop = false;
			// 
			// cButtonReadMore
			// 
			this.cButtonReadMore.BackColor = System.Drawing.Color.Transparent;
			this.cButtonReadMore.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(106)))), ((int)(((byte)(159)))));
			this.cButtonReadMore.CenterPtTracker.IsActive = false;
			this.cButtonReadMore.CenterPtTracker.TrackerRectangle = ((System.Drawing.RectangleF)(resources.GetObject("designerRectTracker1.TrackerRectangle")));
			this.cButtonReadMore.ColorFillBlend = new CButtonLib.cBlendItems(new System.Drawing.Color[] {
            System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(106)))), ((int)(((byte)(159))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(61)))), ((int)(((byte)(97)))))}, new float[] {
            0F,
            1F});
			this.cButtonReadMore.ColorFillSolid = System.Drawing.SystemColors.Control;
			this.cButtonReadMore.Corners.All = ((short)(6));
			this.cButtonReadMore.Corners.LowerLeft = ((short)(6));
			this.cButtonReadMore.Corners.LowerRight = ((short)(6));
			this.cButtonReadMore.Corners.UpperLeft = ((short)(6));
			this.cButtonReadMore.Corners.UpperRight = ((short)(6));
			this.cButtonReadMore.FillType = CButtonLib.CButton.eFillType.Linear;
			this.cButtonReadMore.FillTypeLinear = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.cButtonReadMore.FocalPoints.CenterPtX = 0.6222222F;
			this.cButtonReadMore.FocalPoints.CenterPtY = 0.6521739F;
			this.cButtonReadMore.FocalPoints.FocusPtX = 0F;
			this.cButtonReadMore.FocalPoints.FocusPtY = 0F;
			this.cButtonReadMore.FocusPtTracker.IsActive = false;
			this.cButtonReadMore.FocusPtTracker.TrackerRectangle = ((System.Drawing.RectangleF)(resources.GetObject("designerRectTracker2.TrackerRectangle")));
			this.cButtonReadMore.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
			this.cButtonReadMore.ForeColor = System.Drawing.Color.White;
			this.cButtonReadMore.Image = null;
			this.cButtonReadMore.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.cButtonReadMore.ImageIndex = 0;
			this.cButtonReadMore.ImageSize = new System.Drawing.Size(16, 16);
			this.cButtonReadMore.Location = new System.Drawing.Point(681, 488);
			this.cButtonReadMore.MinimumSize = new System.Drawing.Size(90, 23);
			this.cButtonReadMore.Name = "cButtonReadMore";
			this.cButtonReadMore.Shape = CButtonLib.CButton.eShape.Rounded;
			this.cButtonReadMore.SideImage = null;
			this.cButtonReadMore.SideImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cButtonReadMore.SideImageSize = new System.Drawing.Size(48, 48);
			this.cButtonReadMore.Size = new System.Drawing.Size(143, 40);
			this.cButtonReadMore.TabIndex = 39;
			this.cButtonReadMore.Text = "Read More";
			this.cButtonReadMore.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.cButtonReadMore.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
			this.cButtonReadMore.TextMargin = new System.Windows.Forms.Padding(2);
			this.cButtonReadMore.TextShadowShow = false;
			this.cButtonReadMore.TextSmoothingMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			this.cButtonReadMore.UseMnemonic = true;
			this.cButtonReadMore.ClickButtonArea += new CButtonLib.CButton.ClickButtonAreaEventHandler(this.cButtonReadMore_ClickButtonArea);
			// 
			// pictureBoxSBPack
			// 
			this.pictureBoxSBPack.Image = Resources.SBProPack250;
			this.pictureBoxSBPack.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxSBPack.Name = "pictureBoxSBPack";
			this.pictureBoxSBPack.Size = new System.Drawing.Size(235, 277);
			this.pictureBoxSBPack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxSBPack.TabIndex = 45;
			this.pictureBoxSBPack.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Resources.SBProModify1;
			this.pictureBox1.Location = new System.Drawing.Point(401, 176);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(390, 250);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 46;
			this.pictureBox1.TabStop = false;
			// 
			// UserControlSmartBrowserPro
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.pictureBoxSBProMenu);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pictureBoxSBProWindow);
			this.Controls.Add(this.cButtonReadMore);
			this.Controls.Add(this.richTextBoxSBProDescription);
			this.Controls.Add(this.pictureBoxSBPack);
			this.Name = "UserControlSmartBrowserPro";
			this.Size = new System.Drawing.Size(834, 613);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBProWindow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBProMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSBPack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label richTextBoxSBProDescription;
		private System.Windows.Forms.PictureBox pictureBoxSBProWindow;
		private System.Windows.Forms.PictureBox pictureBoxSBProMenu;
		/// <summary>
		/// Internal, so other classes in this assembly can reach the button.
		/// </summary>
		internal CButtonLib.CButton cButtonReadMore;
		private System.Windows.Forms.PictureBox pictureBoxSBPack;
		private System.Windows.Forms.PictureBox pictureBox1;
		#endregion
	}
}
