/*
 * Warns the user that a grace period is running, shows when it ends and offers to start trial
 * registration. The constructor localizes the form and stores the package, the installed package
 * and the all-users flag. It then applies optional package parameters: a logo file and visibility
 * switches for the two logo boxes. On Load, RefreshLicenceInfo sends the package and component ids
 * to Activation.PIA. When PIA reports the grace state, it fills the label's {0} and {1}
 * placeholders with the display name and an end date. The trial button closes the form and calls
 * Manager.Register, and F10 opens the memory log.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Tallenex.Logging;
using Tallenex.Mui;
using Tallenex.Products.Licence.Properties;
using Tallenex.Gui.Forms.Utils;

namespace Tallenex.Products.Licence.Forms
{
	public class FormGracePeriodWarning : Form
	{
		//
		// Privates
		//

		private	Package			_package;
		private InstalledPackageBase	_installedPackage;
		private	bool				_allUsers;

		//
		// Components
		//

		private Button ButtonActivateTrial;
		private TableLayoutPanel tableLayoutPanel2;
		private Button ButtonOK;
		internal Label LabelGracePeriodWarningText;
		private TableLayoutPanel tableLayoutPanel3;
		internal PictureBox PictureBoxLogo;
		private PictureBox PictureBoxEvbeVikLogo;

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;

		public FormGracePeriodWarning(	Package package,
										InstalledPackageBase	installedPackage,
										bool allUsers )
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			TextRendering.Set(this);
			Localization.SetControlsText(this);

			this.Icon = Resources.IconLicence;

			// The log line is written before the fields are set; the null-conditional calls turn a
			// null argument into empty text instead of throwing.
			CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
				".FormGracePeriodWarning('" + package?.ToString() + "', '" + installedPackage?.ToString() + "', '" + allUsers.ToString() + "').");

			//
			// Set privates
			//

			_package		= package;
			_installedPackage	= installedPackage;
			_allUsers		= allUsers;

			//
			// Temporary overrides
			//

			if (_package.Parameters.GetValue("LogoFileName") != null )
			{
				// Path.Combine returns the parameter unchanged when it is a rooted path, so an
				// absolute logo path also works; a missing or unreadable file lands in the catch
				// and the designer logo stays.
				try
				{
					// Get logo file (prefered in the same foldes as program executable)
					string f = System.IO.Path.Combine( _installedPackage.ProgramLocation, _package.Parameters.GetValue("LogoFileName") );
					Bitmap	b = new Bitmap( f );
					if( b != null )
					{
						PictureBoxLogo.Image = b;
					}
				}
				catch
				{
				}
			}

			if (_package.Parameters.GetValue("OwnerLogoVisible") != null )
			{
				try
				{
					// Set logo visiblity on/off (true by default, false by switching)
					var ls = _package.Parameters.GetValue("OwnerLogoVisible");
					// The initial true is overwritten by TryParse; only "true" or "false", in any
					// letter case, changes visibility, and other text leaves the designer setting.
					bool lb = true;
					if( bool.TryParse(ls, out lb) )
					{
						PictureBoxLogo.Visible = lb;
					}

				}
				catch
				{
				}

			}

			// Same parse rule as above, applied to the second logo box.
			if (_package.Parameters.GetValue("evbeVikLogo") != null)
			{ 
				try
				{
					var rs = _package.Parameters.GetValue("evbeVikLogo");
					bool ls = true;
					if( bool.TryParse(rs, out ls) )
					{
						PictureBoxEvbeVikLogo.Visible = ls;
					}

				}
				catch
				{
				}
				
			}


		}

		private void FormGracePeriodWarning_Load(object sender, EventArgs e)
		{
			//
			// Refresh licence state to the UI
			//

			RefreshLicenceInfo();
		}

		private void ButtonActivateTrial_Click(object sender, EventArgs e)
		{
			Close();

			CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() + ".ButtonActivateTrial_Click()");
			// Close comes first, so the form is already closing when registration starts; the
			// all-users flag is passed for both of Register's last two arguments.
			Manager.Register( _package, _installedPackage, _allUsers, _allUsers );
		}

		private void RefreshLicenceInfo()
		{
			
			CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() + ".RefreshLicenceInfo()");

			if( _package != null )
			{
				//
				// Get stuff
				//

				Activation.PCIDS pCIDS = new Activation.PCIDS();
				// There is only one PCID entry; every component id goes into its Cids, so a
				// package with components A and B yields one entry holding [A, B].
				pCIDS.Add( new Activation.PCID( _package.Definition.Id ) );
				foreach( Component component in _package.Components )
				{
					pCIDS[0].Cids.Add( component.Definition.Id );
				}
				bool gpl = false;
				// A missing or unparsable GracePeriodEnabled value leaves gpl false.
				Boolean.TryParse(
					_package.Parameters.GetValue("GracePeriodEnabled"),
					out gpl );
				Activation.RAI	rai;
				bool g, ex;
				// Of PIA's results, only rai and g decide what the label shows; a and ex are only
				// logged.
				bool a = Activation.PIA( pCIDS, gpl, out rai, out g, out ex,
					Activation.GET_GPVD( _package ),
					Activation.GET_GPPT( _package ) );
				CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
					".RefreshLicenceInfo() called PIA('" + pCIDS?.ToString() +
					"', '" + rai?.ToString() + "', '" + ex.ToString() + "').");

				CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
					".RefreshLicenceInfo() a = '" + a.ToString() +
					"', ex = '" + ex.ToString() + "'.");

				//
				// Update
				//

				if( rai != null )
				{
					// The label's current text is the format template, so a localized text must
					// keep the {0} and {1} placeholders.
					if( g )
					{
						string t = rai.GPEDT;
						string tt_t = Activation.GTT( t );
						CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
							".RefreshLicenceInfo() called GTT() tt_t=" + tt_t );
						
						long tt_tl;
						// The value is read as DateTime ticks, which count 100-nanosecond steps
						// since 1 January of year 1; non-numeric text leaves the template shown
						// with its placeholders.
						if( Int64.TryParse( tt_t, out tt_tl ) )
						{
							DateTime tt_td = new DateTime(tt_tl);

							LabelGracePeriodWarningText.Text = String.Format(
							LabelGracePeriodWarningText.Text,
							_installedPackage.DisplayName, tt_td.ToShortDateString() );
						}
					}
					else
					{
						CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
							".RefreshLicenceInfo() gpl is false!");
					}
				}
				else
				{
					CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
						".RefreshLicenceInfo() RAI is null!");
				}

			}
			else
			{
				CommonMemLog.WriteLine(typeof(FormGracePeriodWarning).ToString() +
					".RefreshLicenceInfo() Package is null!");
			}
			
		}

		private void FormGracePeriodWarning_KeyUp(object sender, KeyEventArgs e)
		{
			// KeyPreview is set, so the form sees F10 even while a button has focus.
			if( e.KeyCode == Keys.F10 )
			{
				CommonMemLog.Show();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// ButtonOK is both AcceptButton and CancelButton and returns DialogResult.Cancel, so
		/// Enter, Esc and the button all close the dialog; the Load and KeyUp handlers are wired
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGracePeriodWarning));
			this.ButtonActivateTrial = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.LabelGracePeriodWarningText = new System.Windows.Forms.Label();
			this.ButtonOK = new System.Windows.Forms.Button();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.PictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.PictureBoxEvbeVikLogo = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxEvbeVikLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// ButtonActivateTrial
			// 
			this.ButtonActivateTrial.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ButtonActivateTrial.AutoSize = true;
			this.ButtonActivateTrial.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ButtonActivateTrial.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonActivateTrial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ButtonActivateTrial.Location = new System.Drawing.Point(3, 119);
			this.ButtonActivateTrial.Name = "ButtonActivateTrial";
			this.ButtonActivateTrial.Size = new System.Drawing.Size(146, 23);
			this.ButtonActivateTrial.TabIndex = 10;
			this.ButtonActivateTrial.Text = "Activate trial version...";
			this.ButtonActivateTrial.UseVisualStyleBackColor = false;
			this.ButtonActivateTrial.Click += new System.EventHandler(this.ButtonActivateTrial_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.LabelGracePeriodWarningText, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.ButtonOK, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.ButtonActivateTrial, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 1, 0);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(8, 8);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(525, 145);
			this.tableLayoutPanel2.TabIndex = 8;
			// 
			// LabelGracePeriodWarningText
			// 
			this.LabelGracePeriodWarningText.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.LabelGracePeriodWarningText.AutoSize = true;
			this.LabelGracePeriodWarningText.Location = new System.Drawing.Point(3, 40);
			this.LabelGracePeriodWarningText.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
			this.LabelGracePeriodWarningText.MaximumSize = new System.Drawing.Size(400, 100);
			this.LabelGracePeriodWarningText.MinimumSize = new System.Drawing.Size(400, 13);
			this.LabelGracePeriodWarningText.Name = "LabelGracePeriodWarningText";
			this.LabelGracePeriodWarningText.Size = new System.Drawing.Size(400, 26);
			this.LabelGracePeriodWarningText.TabIndex = 39;
			this.LabelGracePeriodWarningText.Text = "You are on grace period of {0} which will end at {1}.\r\nPlease activate free trial" +
    " version.";
			// 
			// ButtonOK
			// 
			this.ButtonOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ButtonOK.AutoSize = true;
			this.ButtonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ButtonOK.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonOK.Location = new System.Drawing.Point(452, 119);
			this.ButtonOK.MinimumSize = new System.Drawing.Size(70, 0);
			this.ButtonOK.Name = "ButtonOK";
			this.ButtonOK.Size = new System.Drawing.Size(70, 23);
			this.ButtonOK.TabIndex = 0;
			this.ButtonOK.Text = "OK";
			this.ButtonOK.UseVisualStyleBackColor = false;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel3.ColumnCount = 1;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.Controls.Add(this.PictureBoxLogo, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.PictureBoxEvbeVikLogo, 0, 1);
			this.tableLayoutPanel3.Location = new System.Drawing.Point(409, 3);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 2;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.Size = new System.Drawing.Size(113, 100);
			this.tableLayoutPanel3.TabIndex = 40;
			// 
			// PictureBoxLogo
			// 
			this.PictureBoxLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.PictureBoxLogo.Image = global::Tallenex.Products.Licence.Properties.Resources.FormLogoPelreLia;
			this.PictureBoxLogo.Location = new System.Drawing.Point(10, 3);
			this.PictureBoxLogo.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.PictureBoxLogo.Name = "PictureBoxLogo";
			this.PictureBoxLogo.Size = new System.Drawing.Size(100, 72);
			this.PictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.PictureBoxLogo.TabIndex = 30;
			this.PictureBoxLogo.TabStop = false;
			// 
			// PictureBoxEvbeVikLogo
			// 
			this.PictureBoxEvbeVikLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.PictureBoxEvbeVikLogo.Image = ((System.Drawing.Image)(resources.GetObject("PictureBoxEvbeVikLogo.Image")));
			this.PictureBoxEvbeVikLogo.Location = new System.Drawing.Point(10, 81);
			this.PictureBoxEvbeVikLogo.Name = "PictureBoxEvbeVikLogo";
			this.PictureBoxEvbeVikLogo.Size = new System.Drawing.Size(100, 19);
			this.PictureBoxEvbeVikLogo.TabIndex = 38;
			this.PictureBoxEvbeVikLogo.TabStop = false;
			// 
			// FormGracePeriodWarning
			// 
			this.AcceptButton = this.ButtonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.ButtonOK;
			this.ClientSize = new System.Drawing.Size(542, 162);
			this.Controls.Add(this.tableLayoutPanel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormGracePeriodWarning";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Grace period warning";
			this.Load += new System.EventHandler(this.FormGracePeriodWarning_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormGracePeriodWarning_KeyUp);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxEvbeVikLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
