/*
 * Builds and refreshes an XML library of Revit family files (.rfa): it adds records for new files,
 * re-reads records already listed, and drops records whose files are gone. ReadFamilies and
 * SynchriniseFamilies each load the library through GetExistingFamilies, hook a Revit dialog
 * handler, walk the files behind a cancellable progress window, and hand each file to a
 * FamilyUtility built by InitializeFamilyUtility. While walking, both save the library at
 * checkpoint indexes set by CorrectSWhenToSerilize, then save once more at the end. When the
 * library lacks header information, the user fills it in through XmlInformationDataFill. An
 * outdated library must be synchronized before new files can be added.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
	/// <summary>
	/// One instance works on one library XML path. The checkpoint fields change during a run, so a
	/// second run on the same instance starts from the values the first run left behind.
	/// </summary>
	public class FamilyReader
	{
		#region Variables
		/// <summary>
		/// Candidate family files for ReadFamilies, visited in the set's enumeration order. Null or
		/// empty makes ReadFamilies return false.
		/// </summary>
		private System.Collections.Generic.HashSet<string> _rfaFilePaths;

		private string _rootFolder;

		private string _rootPath;

		/// <summary>
		/// Path of the library XML file that both passes load from and save to.
		/// </summary>
		private string _XML;

		/// <summary>
		/// Handed to each FamilyUtility as PngDwfxLocation.
		/// </summary>
		private string _pngDwfxFolder;
		#endregion

		/// <summary>
		/// Passed to AnalizeFamily and UpdateFamily for each family processed.
		/// </summary>
		public bool ExportDwfx { get; set; }

		public Autodesk.Revit.UI.UIApplication UIApp { get; set; }

		public string RootFolder
		{
			get
			{
				return this._rootFolder;
			}
			set
			{
				this._rootFolder = value;
			}
		}

		public string RootPath
		{
			get
			{
				return this._rootPath;
			}
			set
			{
				this._rootPath = value;
			}
		}

		public System.Collections.Generic.HashSet<string> RfaFilePath
		{
			get
			{
				return this._rfaFilePaths;
			}
			set
			{
				this._rfaFilePaths = value;
			}
		}
		
		/// <summary>
		/// Loop index at which a checkpoint save happens. CorrectSWhenToSerilize clamps it to the
		/// item count, and each checkpoint advances it by AddToWhenToSerialize.
		/// </summary>
		public int WhenToSerialize = 100;
		public int AddToWhenToSerialize = 100;

		/// <summary>
		/// Nothing is validated here; each public pass checks UIApp itself and returns false when
		/// it is null.
		/// </summary>
		public FamilyReader(Autodesk.Revit.UI.UIApplication uiApp, string XMLFilePath,
			System.Collections.Generic.HashSet<string> rfaFilePaths,
			string rootFolder, string rootPath, bool exportDwfx, string pngDwfxFolder)
		{
			this.UIApp = uiApp;
			this._XML = XMLFilePath;
			this._rfaFilePaths = rfaFilePaths;
			this._rootFolder = rootFolder;
			this._rootPath = rootPath;
			this.ExportDwfx = exportDwfx;
			this._pngDwfxFolder = pngDwfxFolder;

		}

		/// <summary>
		/// Returns true only when the user answers Yes, the XML file exists, and the
		/// synchronization both succeeds and is not cancelled. Any exception is shown to the user
		/// and counts as failure. The families argument is not read.
		/// </summary>
		private bool CheckForSynchronizationAppliance(string path, LoadFamily.XMLDataClases.Families families)
		{
			bool result = false;
			if (MessageBox.Show(string.Format(
				Tallenex.Mui.Localization.GetString("messageOldVersionSynchronize"), path, CurrentComponent.Component.DisplayName),
				CurrentComponent.Component.DisplayName,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
			{
				try
				{
					if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
					{
						// Uses a second reader on the same XML with no candidate files and empty
						// roots, so only the synchronization pass runs.
						FamilyReader reader = new FamilyReader(UIApp, path, null, "", "", false, "");
						bool wasTerminated = false;
						// No backups deleted, no remove-only mode, and showMessage false, so this
						// nested run shows no summary of its own.
						if (reader.SynchriniseFamilies(ref wasTerminated, false, false, false, false) && !wasTerminated)
						{
							result = true;
						}
					}
				}
				catch (Exception e)
				{
					MessageBox.Show(string.Format("Synchronization error:\n{0}", e.Message),
					CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			return result;
		}

		private void CallUpdate()
		{

		}


		/// <summary>
		/// Returns false when UIApp is missing, the file set is empty, the user declines an
		/// outdated library, the user cancels the header form, or the final save throws; otherwise
		/// it returns true after showing a summary.
		/// </summary>
		public bool ReadFamilies()
		{
			if (this.UIApp != null && this._rfaFilePaths != null && this._rfaFilePaths.Count > 0)
			{
				System.Collections.Generic.List<string> existingPaths = new System.Collections.Generic.List<string>();

				LoadFamily.XMLDataClases.Families families = GetExistingFamilies(this._XML, ref existingPaths);

				bool createNewXml = true;

				// An outdated library with entries must be synchronized first. If the user
				// declines or synchronization fails, nothing is added.
				if (families != null &&
					families.OFamily != null &&
					families.OFamily.Count > 0 &&
					Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(
					families.XmlInformation))
				{
					if (!CheckForSynchronizationAppliance(this._XML, families))
					{
						return false;
					}

					try
					{
						families.OFamily.Clear();
					}
					catch { }

					// Reloads what the synchronization wrote to disk. With createNewXml false, the
					// reloaded header is kept as it is.
					families = GetExistingFamilies(this._XML, ref existingPaths);
					createNewXml = false;
				}



				// Every return from here on removes this handler again before leaving.
				UIApp.DialogBoxShowing += DialogWindowsManager.Application_DialogBoxShowing;

				if (createNewXml)
				{
					Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation xmlInformation = families.XmlInformation;

					// GetExistingFamilies never returns null, so this only asks for header data
					// when the file had none. Cancelling the form ends the pass.
					if (families == null || (families != null && families.XmlInformation == null))
					{
						if (!XmlInformationDataFill(ref xmlInformation))
						{
							UIApp.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
							return false;
						}
					}

					families.XmlInformation = xmlInformation;
				}

				int count = this._rfaFilePaths.Count;
				int familiesOkCount = 0;
				int failedToOpenCount = 0;
				// Example: 250 files with the default 100 give checkpoint saves at indexes 100 and
				// 200.
				this.CorrectSWhenToSerilize(count);
				Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageReadingData"), true);
				Tallenex.Gui.Forms.Progress.ProgressMargue();
				Tallenex.Gui.Forms.Progress.ShowCancelButton();
				var familyUtility = this.InitializeFamilyUtility(count);
				familyUtility.PngDwfxLocation = _pngDwfxFolder;

				bool updateXml = false;

				for (int i = 0; i < count; i++)
				{
					string text = this._rfaFilePaths.ElementAt(i);

					try
					{
						if (!Tallenex.Gui.Forms.Progress.IsShown)
						{
							Tallenex.Gui.Forms.Progress.Show(false);
						}
					}
					catch { }

					// Missing files still count toward the total in the summary, but they are not
					// added.
					if (!System.IO.File.Exists(text))
					{
						Tallenex.Gui.Forms.Progress.SetComment((i + 1).ToString() + "/" + count.ToString() + " " + text + "\nFile not found");
						continue;
					}

					if (Tallenex.Gui.Forms.Progress.IsShown)
					{
						Tallenex.Gui.Forms.Progress.SetComment((i + 1).ToString() + "/" + count.ToString() + " " + text);
					}

					// Paths already recorded in the library are skipped, so rerunning over the
					// same set adds only new files.
					if (!existingPaths.Contains(text))
					{
						string message = Tallenex.Mui.Localization.GetString("messageOpeningFile");
						Tallenex.Revit.SmartBrowser.LoggerUtilities.LoggingUtilities.WriteToLogFileMessage(message, text);
						bool isKeynoteLoaded = false;
						LoadFamily.XMLDataClases.oFamily oFamily = familyUtility.AnalizeFamily
							(text, ref isKeynoteLoaded, this.ExportDwfx);
						if (oFamily != null)
						{
							oFamily.XMLVersion = Tallenex.Revit.SmartBrowser.Properties.Resources.XML_Version;
							families.OFamily.Add(oFamily);
							updateXml = true;
							familiesOkCount++;
						}

						// The failed-to-open count in the summary is tallied from this returned
						// flag.
						if (isKeynoteLoaded)
						{
							failedToOpenCount++;
						}
					}

					// A user cancel leaves the loop, but families read so far are still saved
					// after the loop.
					if (Tallenex.Gui.Forms.Progress.IsShown && Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
					{
						Tallenex.Gui.Forms.Progress.Hide(true);

						break;
					}

					if (i == this.WhenToSerialize)
					{
						int actionCount = 0;
						bool serialized = false;
						string errorMessage = string.Empty;
						// Tries up to three times and keeps the last exception message. Nothing is
						// written when no family has been added since the last save.
						while (updateXml && !serialized && actionCount < 3)
						{
							try
							{
								if (updateXml && families != null && families.OFamily != null && families.OFamily.Count > 0)
								{
									Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, this._XML);
									updateXml = false;
									serialized = true;
								}
							}
							catch (Exception excep)
							{
								errorMessage = excep.Message;
								actionCount++;
							}
						}

						// After three failures the user chooses whether to go on. Answering No
						// stops the whole loop and skips the final save.
						if (updateXml && actionCount > 2)
						{
							if (System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString(
								"messageSerializationError"), errorMessage), CurrentComponent.Component.DisplayName,
								System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Hand)
								!= System.Windows.Forms.DialogResult.Yes)
							{
								updateXml = false;
								break;
							}
						}


						this.WhenToSerialize += this.AddToWhenToSerialize;
					}
				}

				if (Tallenex.Gui.Forms.Progress.IsShown)
				{
					Tallenex.Gui.Forms.Progress.Hide(true);
				}

				if (familyUtility != null)
				{
					familyUtility.DisposeThumCreator();
				}

				UIApp.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;

				// The final save catches failure and reports it, unlike the checkpoint loop, which
				// retries.
				if (updateXml && families != null && families.OFamily != null && families.OFamily.Count > 0)
				{
					try
					{
						Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, this._XML);
					}
					catch (Exception exception)
					{
						MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageSaveError"), exception.Message),
							CurrentComponent.Component.DisplayName, System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Hand);
						return false;
					}
				}

				// Example: 7 of 10 files added gives "7/10" followed by the localized text.
				string message2 = familiesOkCount.ToString() + "/" + count.ToString() +
					Tallenex.Mui.Localization.GetString("messageElementsWereAddedSuccessfully");
				if (failedToOpenCount > 0)
				{
					message2 = message2 + "\n" + string.Format(Tallenex.Mui.Localization.GetString("messageFailedToOpen"),
						failedToOpenCount.ToString());
				}


				System.Windows.Forms.MessageBox.Show(message2, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(),
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Information);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false when UIApp is null, the library has no entries, or the header form is
		/// cancelled. It returns true otherwise, even after a cancel, and wasTerminated tells the
		/// caller about a cancel from the progress window.
		/// </summary>
		public bool SynchriniseFamilies(ref bool wasTerminated, bool deleteBackups,
			bool onlyRemoveFromXML, bool newFileAdditionWillbeProceedNext, bool showMessage = true)
		{
			if (this.UIApp != null)
			{
				System.Collections.Generic.List<string> existingPaths = new System.Collections.Generic.List<string>();

				LoadFamily.XMLDataClases.Families families = GetExistingFamilies(this._XML, ref existingPaths);

				if (families != null && families.OFamily.Count > 0)
				{
					bool oldXmlVersion = false;

					// Marks the library as outdated when the header is absent or its version
					// differs from the current XML_Version. The flag is passed to UpdateFamily and
					// stays set even after the header is filled in below.
					if (families.XmlInformation == null ||
						(families.XmlInformation != null && !families.XmlInformation.Version.Equals(Tallenex.Revit.SmartBrowser.Properties.Resources.XML_Version)))
					{
						oldXmlVersion = true;
					}


					if (families.XmlInformation == null)
					{
						Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation xMLInformation = families.XmlInformation;

						if (!XmlInformationDataFill(ref xMLInformation))
						{
							return false;
						}

						families.XmlInformation = xMLInformation;
					}


					UIApp.DialogBoxShowing += DialogWindowsManager.Application_DialogBoxShowing;
					int count = families.OFamily.Count;
					int updatedFamiliesCount = 0;
					var familyUtility = this.InitializeFamilyUtility(count);
					familyUtility.PngDwfxLocation = _pngDwfxFolder;

					Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageReadingData"), true);
					Tallenex.Gui.Forms.Progress.ProgressMargue();
					Tallenex.Gui.Forms.Progress.ShowCancelButton();
					this.CorrectSWhenToSerilize(count);
					bool updateXml = false;

					bool doNotShow = false;
					bool cancelSynch = false;
					wasTerminated = false;
					var pngFolders = new System.Collections.Generic.List<string>();
					var notWritable = new System.Collections.Generic.List<string>();
					int removedCount = 0;
					var familiesToRemove = new System.Collections.Generic.List<LoadFamily.XMLDataClases.oFamily>();
					// First pass: collects entries whose family file no longer exists, skipping
					// null slots.
					for (int i = 0; i < count; i++)
					{
						if (families.OFamily[i] == null)
						{
							continue;
						}

						string filePath = families.OFamily[i].oPath;

						if (!System.IO.File.Exists(filePath))
						{
							familiesToRemove.Add(families.OFamily[i]);
						}
					}

					if (familiesToRemove != null && familiesToRemove.Count > 0)
					{
						removedCount = familiesToRemove.Count;
						foreach (var notFoundFamily in familiesToRemove)
						{
							if (deleteBackups)
							{
								FamilyUtility.DeleteBackupFiles(notFoundFamily.oPath);
							}

							Tallenex.Revit.LE.Extentions.Utilities.InputOutputUtilities.DeleteFile
								(notFoundFamily.oPathPng);
							Tallenex.Revit.LE.Extentions.Utilities.InputOutputUtilities.DeleteFile
								(notFoundFamily.oPathDWFX);

							// Removes by path, so duplicate entries for the same missing file go
							// too. Thumbnail and DWFX files are deleted first.
							families.OFamily.RemoveAll(a => a.oPath == notFoundFamily.oPath);
						}

						// When every entry was missing, or only removal was requested, the library
						// is version-stamped, saved and reported without re-reading any family.
						if (removedCount == count || onlyRemoveFromXML)
						{
							if (oldXmlVersion)
							{
								if (families.XmlInformation == null)
								{
									families.XmlInformation = new Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation();
								}

								families.XmlInformation.Version = Tallenex.Revit.SmartBrowser.Properties.Resources.XML_Version;
							}

							Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, this._XML);

							if (Tallenex.Gui.Forms.Progress.IsShown)
							{
								Tallenex.Gui.Forms.Progress.Hide(true);
							}

							if (!newFileAdditionWillbeProceedNext)
							{
								System.Windows.Forms.MessageBox.Show(string.Format(
									Tallenex.Mui.Localization.GetString("messageRemovedElementsFromLibrary"),
									removedCount.ToString(), count.ToString()),
									Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(),
									System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
							}

							UIApp.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
							return true;
						}
						// The list shrank, so the second pass uses the new count. Example: 10
						// entries with 3 missing leaves 7.
						count = families.OFamily.Count;
					}

					for (int i = 0; i < count; i++)
					{
						if (families.OFamily[i] == null)
						{
							continue;
						}

						string filePath = families.OFamily[i].oPath;

						if (!doNotShow)
						{
							// Write access is checked only for entries whose PNG is absent. Each
							// folder is checked once, with writable folders cached in pngFolders
							// and refused ones in notWritable.
							if (string.IsNullOrEmpty(families.OFamily[i].oPathPng) ||
								(!string.IsNullOrEmpty(families.OFamily[i].oPathPng) &&
								!System.IO.File.Exists(families.OFamily[i].oPathPng)))
							{
								string folderPath = System.IO.Path.GetDirectoryName(families.OFamily[i].oPath);

								if (!pngFolders.Contains(folderPath))
								{
									if (!notWritable.Contains(folderPath) && 
										!Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.CheckWritePermissionsInApplicationDataFolder(folderPath))
									{
										notWritable.Add(folderPath);

										if (Tallenex.Gui.Forms.Progress.IsShown)
										{
											Tallenex.Gui.Forms.Progress.Hide(false);
										}

										var result = System.Windows.Forms.MessageBox.Show(
											string.Format(Tallenex.Mui.Localization.GetString("messageNoPermissionsForSave"), folderPath) +
											"\n" + Tallenex.Mui.Localization.GetString("messagePNGDWFWillNotBeSaved") +
											"\n" + Tallenex.Mui.Localization.GetString("messageSkipMessage"),
										CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Information);
										// Yes stops further permission checks, No asks again for
										// the next unwritable folder, and Cancel stops the pass
										// and skips the final save.
										if (result == System.Windows.Forms.DialogResult.Yes)
										{
											doNotShow = true;
										}
										else if (result == System.Windows.Forms.DialogResult.Cancel)
										{
											Tallenex.Gui.Forms.Progress.Hide(true);
											cancelSynch = true;
											break;
										}

										if (!Tallenex.Gui.Forms.Progress.IsShown)
										{
											Tallenex.Gui.Forms.Progress.Show(false);
										}
									}
									else
									{
										pngFolders.Add(folderPath);
									}
								}
							}
						}

						try
						{
							if (!Tallenex.Gui.Forms.Progress.IsShown)
							{
								Tallenex.Gui.Forms.Progress.Show(false);
							}
						}
						catch { }

						if (!System.IO.File.Exists(filePath))
						{
							Tallenex.Gui.Forms.Progress.SetComment((i + 1).ToString() + "/" + count.ToString() + " " + filePath + "\nFile not found");
							continue;
						}

						if (Tallenex.Gui.Forms.Progress.IsShown)
						{
							Tallenex.Gui.Forms.Progress.SetComment((i + 1).ToString() + "/" + count.ToString() + " " + filePath);
						}

						bool updateSingleFamily = false;
						LoadFamily.XMLDataClases.oFamily family = families.OFamily[i];

						// The entry is replaced only when UpdateFamily reports success and returns
						// a non-null family.
						if (familyUtility.UpdateFamily(ref family, this.ExportDwfx, oldXmlVersion) &&
							family != null)
						{
							families.OFamily[i] = family;
							updatedFamiliesCount++;
							updateSingleFamily = true;
							updateXml = true;
						}

						if (Tallenex.Gui.Forms.Progress.IsShown && Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
						{
							Tallenex.Gui.Forms.Progress.Hide(true);
							wasTerminated = true;
							break;
						}


						// A checkpoint saves only if the family at this exact index was just
						// updated; otherwise only the index advances.
						if (i == this.WhenToSerialize)
						{
							int actionCount = 0;
							bool serialized = false;
							string errorMessage = string.Empty;
							while (updateSingleFamily && !serialized && actionCount < 3)
							{
								try
								{
									if (updateSingleFamily && families != null && families.OFamily != null && families.OFamily.Count > 0)
									{
										Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, this._XML);
										updateSingleFamily = false;
										serialized = true;
									}
								}
								catch (Exception excep)
								{
									errorMessage = excep.Message;
									actionCount++;
								}
							}

							if (updateSingleFamily && actionCount > 2)
							{
								if (System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString(
									"messageSerializationError"), errorMessage), CurrentComponent.Component.DisplayName,
									System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Hand)
									!= System.Windows.Forms.DialogResult.Yes)
								{
									updateSingleFamily = false;
									// Answering No after three failed saves leaves the loop. The
									// final save can still run, because updateXml stays set.
									break;
								}
							}

							this.WhenToSerialize += this.AddToWhenToSerialize;
						}

						if (deleteBackups)
						{
							FamilyUtility.DeleteBackupFiles(families.OFamily[i].oPath);
						}
					}

					UIApp.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;

					// After a permission cancel, only checkpoint saves already written remain on
					// disk. An exception from this save is not caught here.
					if (!cancelSynch)
					{
						if (updateXml && families != null && families.OFamily != null && families.OFamily.Count > 0)
						{
							if (oldXmlVersion)
							{
								if (families.XmlInformation == null)
								{
									families.XmlInformation = new Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation();
								}

								families.XmlInformation.Version = Tallenex.Revit.SmartBrowser.Properties.Resources.XML_Version;
							}

							Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(families, this._XML);
						}
					}

					if (Tallenex.Gui.Forms.Progress.IsShown)
					{
						Tallenex.Gui.Forms.Progress.Hide(true);
					}

					if (!cancelSynch)
					{
						if (showMessage && !newFileAdditionWillbeProceedNext)
						{
							// The total shown is the entry count after removals.
							string message = updatedFamiliesCount.ToString() + "/" + families.OFamily.Count.ToString() + Tallenex.Mui.Localization.GetString("messageElementsWereUpdatedSuccessfully");
							if (removedCount > 0)
							{
								message = message + "\n" + string.Format(Tallenex.Mui.Localization.GetString("messageRemovedElementsFromLibrary"),
									removedCount.ToString(), families.OFamily.Count.ToString());
							}

							System.Windows.Forms.MessageBox.Show(message, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(),
								System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
						}
					}

					if (familyUtility != null)
					{
						familyUtility.DisposeThumCreator();
					}

					return true;
				}

				return false;
			}
			return false;
		}



		/// <summary>
		/// Shows the header form and writes the form's data back only when the user presses OK. An
		/// empty caption or button text keeps the form's defaults.
		/// </summary>
		public static bool XmlInformationDataFill(ref Tallenex.Revit.SmartBrowser.XMLDataClases.XMLInformation xmlInformation,
			bool modifyInformation = false, string formCaption = "", bool showEdit = false, string buttonOkText = "",
			bool disableOk = false, bool disablePersonModifiedField = false)
		{
			Tallenex.Revit.SmartBrowser.ModifyManager.FormXMLInformation frm =
				new Tallenex.Revit.SmartBrowser.ModifyManager.FormXMLInformation();

			if (!string.IsNullOrEmpty(formCaption))
			{
				frm.Text = formCaption;
			}

			if (!string.IsNullOrEmpty(buttonOkText))
			{
				frm.ButtonOK.Text = buttonOkText;
			}

			frm.ShowEdit = showEdit;

			// A null header means a new library: the creation date is pre-filled and, unless
			// editing, the person-modified box is locked.
			if (xmlInformation == null)
			{
				frm.CreatingNewXML = true;

				if (!showEdit)
					frm.TextBoxPersonModified.Enabled = false;
				frm.TextBoxDateCreated.Text = Tallenex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(System.DateTime.Now);
			}
			else
			{
				frm.CreatingNewXML = false;
				frm.XmlInformation = xmlInformation;
				frm.AssignInitialData();

				if (!showEdit)
				{
					frm.TextBoxPersonCreated.Enabled = false;
					frm.TextBoxCompanyName.Enabled = false;
				}
				// Plain use (neither modify nor edit) pre-fills the new date with the current
				// time.
				if (!modifyInformation && !showEdit)
				{
					frm.TextBoxNewDate.Text = Tallenex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(System.DateTime.Now);
				}
			}

			// Makes the form view-only: every field and the OK button are disabled, so OK cannot
			// be pressed from the form.
			if (disableOk)
			{
				frm.ButtonOK.Enabled = false;

				frm.TextBoxCompanyName.Enabled = false;
				frm.TextBoxPersonCreated.Enabled = false;
				frm.TextBoxPersonModified.Enabled = false;
				frm.TextBoxDateCreated.Enabled = false;
				frm.TextBoxDateModified.Enabled = false;
				frm.TextBoxNewDate.Enabled = false;
				frm.TextBoxShortDescription.Enabled = false;
				frm.RichTextBoxDescription.Enabled = false;
			}

			if (disablePersonModifiedField)
			{
				frm.TextBoxPersonModified.Enabled = false;
			}

			if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				xmlInformation = frm.XmlInformation;
				return true;
			}

			return false;
		}

		private FamilyUtility InitializeFamilyUtility(int count)
		{
			return new FamilyUtility(UIApp)
			{
				Count = count,
				RootFolder = RootFolder,
				RootPath = RootPath
			};
		}

		/// <summary>
		/// Clamps the checkpoint into the index range. Example: with 30 items both values become
		/// 30, then WhenToSerialize drops to 29, so the only checkpoint save falls on the last
		/// item. With 100 items the start is 99 and the step stays 100.
		/// </summary>
		private void CorrectSWhenToSerilize(int count)
		{
			if (count < this.WhenToSerialize)
			{
				this.WhenToSerialize = count;
				this.AddToWhenToSerialize = count;
			}
			if (this.WhenToSerialize > count - 1)
			{
				this.WhenToSerialize = count - 1;
			}
		}

		/// <summary>
		/// Never returns null and always leaves OFamily non-null. existingPaths receives the
		/// distinct stored paths; it is replaced by an empty list if building it throws, and is
		/// left as passed when the library has no entries.
		/// </summary>
		private LoadFamily.XMLDataClases.Families GetExistingFamilies(string XML,
			ref System.Collections.Generic.List<string> existingPaths)
		{
			LoadFamily.XMLDataClases.Families families =
				LoadFamily.XMLDataClases.Families.OpenFamiliesLibraryFromPath(XML, false);
			if (families == null)
			{
				families = new LoadFamily.XMLDataClases.Families();
			}
			if (families != null && families.OFamily != null && families.OFamily.Count > 0)
			{
				try
				{
					existingPaths = (
						from fam in families.OFamily
						select fam.oPath
						).Distinct().ToList<string>();
				}
				catch
				{
					existingPaths = new System.Collections.Generic.List<string>();
				}
			}

			if (families.OFamily == null)
			{
				families.OFamily = new System.Collections.Generic.List<LoadFamily.XMLDataClases.oFamily>();
			}
			return families;
		}


	}
}
