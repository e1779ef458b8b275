/*
 * Shows the licence state of one package in a read-only dialog. The constructor stores the
 * package, the installed package and the all-users flag. Both the Load handler and the update
 * button call RefreshLicenceInfo, which collects the package and component ids, passes them to
 * Activation.PIA and writes the results into the text boxes. The update button runs
 * Manager.Register first, so the refresh shows the state after registering. Pressing F10 shows the
 * in-memory log.
 */
using System;
using System.Windows.Forms;

using Tallenex.Gui.Forms.Utils;
using Tallenex.Logging;
using Tallenex.Mui;

using Tallenex.Products.Licence.Properties;

namespace Tallenex.Products.Licence.Forms
{
	public partial class FormLicenceInfo : Form
	{
		/// <summary>
		/// When null, RefreshLicenceInfo only logs, and the boxes keep whatever text they already
		/// hold.
		/// </summary>
		Package _package;

		InstalledPackageBase _installedPackage;
		/// <summary>
		/// Passed to Manager.Register twice, as both of its two flag arguments.
		/// </summary>
		bool _allUsers;

		public FormLicenceInfo(Package package, InstalledPackageBase installedPackage, bool allUsers)
		{
			InitializeComponent();

			TextRendering.Set(this);
			Localization.SetControlsText(this);

			Icon = Resources.IconLicence;

			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".FormLicenceInfo('" + package + "', '" + installedPackage + "', '" + allUsers.ToString() + "').");

			// These fields are read by RefreshLicenceInfo, which runs on Load. Load fires after
			// the constructor returns, so the fields are already set by then.
			_package = package;
			_installedPackage = installedPackage;
			_allUsers = allUsers;
		}

		private void FormLicenceInfo_Load(object sender, EventArgs e)
		{
			RefreshLicenceInfo();
		}

		private void ButtonUpdateLicence_Click(object sender, EventArgs e)
		{
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".ButtonUpdateLicence_Click()");

			// The refresh afterwards rereads the activation state, so the boxes reflect any change
			// the registration made.
			Manager.Register(_package, _installedPackage, _allUsers, _allUsers);

			RefreshLicenceInfo();
		}

		private void RefreshLicenceInfo()
		{
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo()");

			if (_package != null)
			{
				// Create a new package id (pcid) and add to it all the component ids (cids) it contains...
				Activation.PCIDS pcids = new Activation.PCIDS();
				// Only this one PCID is added, and the loop below appends every component id to
				// pcids[0] on that basis.
				pcids.Add(new Activation.PCID(_package.Definition.Id));
				foreach (Component component in _package.Components)
				{
					pcids[0].Cids.Add(component.Definition.Id);
				}

				// Pass the pcid list to the Activation module to validate... 
				bool gracePeriodEnabled = false;
				// TryParse leaves false for a missing or unparsable value. For example, "True" and
				// "true" enable the grace period, while "yes" does not.
				Boolean.TryParse(_package.Parameters.GetValue("GracePeriodEnabled"), out gracePeriodEnabled);

				Activation.RAI rai;
				bool gracePeriod;
				bool expired;
				bool ok = Activation.PIA(pcids, gracePeriodEnabled, out rai, out gracePeriod, out expired, Activation.GET_GPVD(_package), Activation.GET_GPPT(_package));

				CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() called PIA('" + pcids + "', '" + rai?.ToString() + "', '" + expired.ToString() + "').");
				CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() a = '" + ok.ToString() + "', ex = '" + expired.ToString() + "'.");

				TextBoxSolution.Text = _package.Definition.Solution;
				TextBoxPackage.Text = _package.DisplayName;

				// Joins the display names with separators. Components A, B and C give "A, B, C",
				// and a package with no components gives an empty string.
				string s = "";
				foreach (Component component in _package.Components)
				{
					if (s != "")
					{
						s += ", ";
					}

					s += component.DisplayName;
				}

				TextBoxComponents.Text = s;
				TextBoxVersion.Text = _package.DisplayVersion;

				// A grace period wins over the serial check. If rai is null or its SN is empty,
				// the type is left blank.
				if (gracePeriod == true)
				{
					TextBoxLicenceType.Text = Localization.GetString("globalCaptionGracePeriod");
				}
				else if (rai != null && rai.SN != "")
				{
					if (Activation.ITSNF(rai.SN) == true)
					{
						TextBoxLicenceType.Text = Localization.GetString("globalCaptionTrial");
					}
					else
					{
						TextBoxLicenceType.Text = Localization.GetString("globalCaptionFull");
					}
				}
				else
				{
					TextBoxLicenceType.Text = "";
				}

				// A successful PIA result shows Active even if expired is also true. Expired only
				// decides between the two failure captions.
				if (ok == true)
				{
					TextBoxStatus.Text = Localization.GetString("globalCaptionActive");
				}
				else
				{
					if (expired == true)
					{
						TextBoxStatus.Text = Localization.GetString("globalCaptionExpired");
					}
					else
					{
						TextBoxStatus.Text = Localization.GetString("globalCaptionNotActivated");
					}
				}

				DateTime? expiryDateTime = null;

				if (rai != null)
				{
					string expiryDate;
					// The grace-period case reads GPEDT and every other case reads TT. Either
					// string goes through Activation.GTT and is then parsed as a DateTime tick
					// count. If parsing fails, the Expires box is left empty.
					if (gracePeriod == true)
					{
						expiryDate = rai.GPEDT;
					}
					else
					{
						expiryDate = rai.TT;
					}

					string tt_t = Activation.GTT(expiryDate);

					CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() called GTT() tt_t=" + tt_t);

					Int64 itt_t;
					if (Int64.TryParse(tt_t, out itt_t) == true)
					{
						expiryDateTime = new DateTime(itt_t);
					}
				}

				if (expiryDateTime != null)
				{
					// ToShortDateString formats the date with the current culture, so the text
					// differs between locales.
					string datetime = ((DateTime)expiryDateTime).ToShortDateString();
					TextBoxExpires.Text = datetime;
				}
				else
				{
					TextBoxExpires.Text = "";
				}

				if (rai != null)
				{
					TextBoxSerialNumber.Text = rai.SN;
					TextBoxRequestCode.Text = rai.RC;
					TextBoxActivationCode.Text = rai.AC;
				}
				else
				{
					TextBoxSerialNumber.Text = "";
					TextBoxRequestCode.Text = "";
					TextBoxActivationCode.Text = "";
				}
			}
			else
			{
				CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() Package is null!");
			}

			// These log lines also run when _package is null, recording whatever the boxes
			// currently show.
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxSolution.Text = " + TextBoxSolution.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxPackage.Text = " + TextBoxPackage.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxComponents.Text = " + TextBoxComponents.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxLicenceType.Text = " + TextBoxLicenceType.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxStatus.Text = " + TextBoxStatus.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxExpires.Text = " + TextBoxExpires.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxSerialNumber.Text = " + TextBoxSerialNumber.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxRequestCode.Text = " + TextBoxRequestCode.Text);
			CommonMemLog.WriteLine(typeof(FormLicenceInfo).ToString() + ".RefreshLicenceInfo() TextBoxActivationCode.Text = " + TextBoxActivationCode.Text);
		}

		private void FormLicenceInfo_KeyUp(object sender, KeyEventArgs e)
		{
			// Press F10 on this screen to pop-up the logfile...
			if (e.KeyCode == Keys.F10)
			{
				// KeyPreview is set on the form, so F10 reaches this handler even while a child
				// control has focus.
				CommonMemLog.Show();
			}
		}
	}
}
