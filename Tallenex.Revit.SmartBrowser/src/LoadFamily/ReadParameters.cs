/*
 * Scans a set of .rfa files and builds one library record per family, appending it to the XML
 * library at XMLFilePath. Each record holds the version, preview PNG, category, folder chain, unit
 * system, host type, an optional DWFX export and every type's parameter values. Files whose path
 * is already in the loaded library are skipped, and a file whose reading throws is logged and left
 * out. Types come from the opened family, or, when a same-named .txt sits beside it, from a copy
 * loaded into a temporary template project and reopened with EditFamily. The library is saved at
 * periodic checkpoints, on cancel and at the end, and exportDwfx is read per file, so it has to be
 * set before the call.
 */
using Tallenex.Revit.SmartBrowser.ThumbnailCreator;
#region Namespaces
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.Global;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.FailuresHandling;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
#endregion

namespace LoadFamily
{
	/// <summary>
	/// This class read parameters from rfa files
	/// </summary>
	public class ReadParameters
	{
		#region Fields
		/// <summary>
		/// Path to XML file
		/// </summary>
		private string XMLFilePath = string.Empty;

        /// <summary>
        /// Indicates if export is dwfx
        /// </summary>
        public bool exportDwfx;
		#endregion

		#region Public methods
		/// <summary>
		/// This method read parameters from loaded families and write this data to a file
		/// </summary>
		public void CollectDataParameters(HashSet<string> RfaFilePaths, string rootFolder, string rootPath, ExternalCommandData _commandData, bool newXml)
		{
			// Returning here happens before the dialog handler is attached or the template is
			// copied, so nothing needs undoing.
			if (_commandData == null)
				return;
			// Get path to xml file and start the catch of dialogs
			CommonFunctions.GetXMLFilePathWithPermissionCheck(ref XMLFilePath);
			// Attached for the whole scan so Revit dialogs raised while opening or loading
			// families go to DialogWindowsManager; the cancel exits and the normal end detach it
			// again.
			_commandData.Application.DialogBoxShowing += DialogWindowsManager.Application_DialogBoxShowing;

			// One creator is shared by the PNG step of every file; its disposal is wrapped in
			// try/catch so a failure there cannot stop an exit.
			ThumbnailCreator thumbnailCreator = new ThumbnailCreator(128, 128);
			// Overwrites any earlier copy of the template; the copy is deleted after each
			// type-catalog family and again before the method returns.
			System.IO.File.Copy(GlobalParameters.rfaTemplatePath, GlobalParameters.fullPathTemplateToCopy, true);
			
			// Set xml data
			XMLDataClases.Families data = new XMLDataClases.Families();
			// data collects the records that get written back, while dataFile is a second,
			// unchanged load used only for the skip test, so families appended during this run
			// never change which files count as already read.
			XMLDataClases.Families dataFile = new XMLDataClases.Families();
			
			// With newXml both stay empty, so no file is skipped as already read.
			if (!newXml)
			{
				data = XMLDataClases.Families.OpenFamiliesLibraryFromPath(XMLFilePath);
				dataFile = XMLDataClases.Families.OpenFamiliesLibraryFromPath(XMLFilePath);
			}

			// A load that yields null is replaced by an empty list so the later Add and Count
			// calls work.
			if (data == null)
			{
				data = new XMLDataClases.Families();
				data.OFamily = new List<XMLDataClases.oFamily>();
			}
			
			Autodesk.Revit.ApplicationServices.Application rvtApp = _commandData.Application.Application;
			
			// Count of total files
			int count1 = RfaFilePaths.Count;
			// count is the index at which the next checkpoint save happens and mod the step
			// between saves: 100 each, or the file total when fewer than 100 files are given.
			int count = 100;
			int mod = 100;
			if (count1 < 100)
			{
				count = count1;
				mod = count1;
			}
			int readed = 0;

			// Starts at the total and loses one for each file found in the XML and each file that
			// fails, so at the end it holds the number of families added in this run.
			int notReadedFromXml = RfaFilePaths.Count;

			Progress.Show(Localization.GetString("messageReadingData"), true);
			Progress.ProgressMargue();
			Progress.ShowCancelButton();
			
			for (int i = 0; i < count1; i++)
			{
				// Cancel is checked before each file; what was collected so far is saved only if
				// the list is not empty.
				if (Progress.WasTerminatedByUser)
				{
					if (Progress.IsShown)
					{
						Progress.Hide(true);
					}
                    try
                    {
                        if (data != null && data.OFamily != null && data.OFamily.Count > 0)
                        {
                            ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
                        }
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            string str = "Finished Reading RFA Files, serialization error\r\n" + e.Message;
                            LoggingUtilities.WriteToLogFile(str, string.Empty, data.OFamily.Count());
                        }
                        catch
                        {
                        }
                    }
					// This cancel exit detaches the dialog handler and removes the template copy,
					// the same cleanup the other exits perform.
					_commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
					InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
					try { thumbnailCreator.Dispose(); } catch { }
					return;
				}

				// recreateFile ends false only when dataFile lists an entry whose oPath equals
				// this file's path exactly, using an ordinal, case-sensitive comparison.
				bool recreateFile = true;
				if (dataFile != null && dataFile.OFamily.Count > 0)
				{
					IEnumerable<XMLDataClases.oFamily> families = dataFile.OFamily.Where(fam => fam.oPath.Equals(RfaFilePaths.ElementAt(i).ToString()));
				    if (families != null && families.Count() > 0)
					{
						recreateFile = false;
						notReadedFromXml -= 1;
					}
				}
				else
				{
					recreateFile = true;
				}

				if (recreateFile)
				{
					// Moves the checkpoint forward when skipped files let i pass it, then clamps
					// it to the last index. With 250 files, saves fall at i = 100, 200 and 249,
					// the last after 300 is clamped to 249; if file 100 was skipped, reaching i =
					// 101 sets count to 201.
					if (i > count)
					{
						count = i;
						count += mod;
					}
					if (count > count1 - 1)
					{
						count = count1 - 1;
					}
					
					Document rvtDoc = null;
					// _doc and _tempDoc hold the template copy and the family opened from it for
					// editing; they and both transactions are declared outside the try so the
					// catch blocks can close them.
					Document _doc = null;
					Document _tempDoc = null;
					
					Transaction rvtTransaction = null;
					Transaction _transaction = null;
					
					try
					{
						string file1 = RfaFilePaths.ElementAt(i).ToString();
						// Shows a one-based position such as 3/250 followed by the path.
						Progress.SetComment((i + 1).ToString() + "/" + count1.ToString() + " " + file1);
						// Finds the index a of the first segment equal to rootFolder; if none
						// matches, a stops at the file-name index and the parent-folder loop below
						// appends nothing.
						string[] str = file1.Split('\\');

						int a = 0;
						for (a = 0; a < str.Length - 1; a++)
						{
							if (str[a].Equals(rootFolder))
							{
							    break;
							}
						}

						// For C:\Lib\Root\Pipes\Valves\v.rfa, file is v.rfa, familyFolder is
						// Valves, m is v, and p is the path up to and including the last
						// backslash.
						string file = str[str.Length - 1];
						string familyFolder = str[str.Length - 2];
						string m = file.Replace(".rfa", string.Empty);
						string p = RfaFilePaths.ElementAt(i).ToString().Replace(file, string.Empty);

						// The preview image sits next to the family, named as the full path plus
						// .png, for example v.rfa.png.
						string str1 = file1 + ".png";

                        XMLDataClases.oFamily famData = new XMLDataClases.oFamily();
					
						bool isNew = false;
						string version = string.Empty;
						// Reads the preview from the file's OLE storage; the returned flag and the
						// version filled through ref both feed the steps below.
						isNew = CommonFunctions.CreatePngFromOleStorage(file1, str1, isNew, ref version);
	                
						// A version is kept only when it starts with 20; otherwise the year of the
						// file's last write time is used.
						if (string.IsNullOrEmpty(version) || !version.StartsWith("20"))
						{
                            DateTime lastWriteTime = File.GetLastWriteTime(file1);
						    version = lastWriteTime.Year.ToString();
						}

						if (!string.IsNullOrEmpty(version))
						{
						    famData.oVersion = version;
						}

	                    // Number of families already in data, passed to the thumbnail and DWFX
	                    // helpers.
	                    int currentReadedCount = data.OFamily.Count();

						// Runs after the OLE step and receives its isNew result.
						CommonFunctions.CreatePngWithThumbnailCreator(thumbnailCreator, file1, str1, isNew, currentReadedCount);
						famData.oPathPng = str1;

						// Opened as a family document, which OwnerFamily and FamilyManager below
						// rely on.
						rvtDoc = _commandData.Application.Application.OpenDocumentFile(RfaFilePaths.ElementAt(i).ToString());

						// The transaction gets a FailureManager preprocessor and clears failures
						// on rollback; it is started here, handed to the DWFX export, and
						// committed by both read branches before the document closes.
						rvtTransaction = new Transaction(rvtDoc);
						FailureHandlingOptions rvtFailOpts = rvtTransaction.GetFailureHandlingOptions();
						rvtFailOpts.SetFailuresPreprocessor(new FailureManager());
						rvtFailOpts.SetClearAfterRollback(true);
						rvtTransaction.SetFailureHandlingOptions(rvtFailOpts);
						rvtTransaction.Start(ConfigAppDomain.GetComponentDisplayName());
						
						famData.Types = new List<XMLDataClases.oType>();
						// Get category
						famData.oCategory = rvtDoc.OwnerFamily.FamilyCategory.Name;
						// Get other propertes
						famData.oFamilyName = m;
						famData.oFolderName = familyFolder;
						famData.oRootFolder = rootPath;
						famData.oUnitType = rvtDoc.DisplayUnitSystem.ToString();

						// Joins segments from the root folder up to the file's own folder with
						// backslashes; with rootFolder Root in the example above this gives
						// Root\Pipes\Valves, appended to whatever oFolderParentName already held.
						for (int k = a; k <= str.Length - 2; k++)
						{
							if (k == a)
							{
								famData.oFolderParentName += str[k];
							}
							else if (k == str.Length - 2)
							{
								famData.oFolderParentName += @"\" + str[k];
							}
							else
							{
								famData.oFolderParentName += @"\" + str[k];
							}
						}
						
						FamilyManager manager = rvtDoc.FamilyManager;
						
						// Get host type
						HostTypeManager.HostType hostType = HostTypeManager.GetFamilyHostType(rvtDoc, manager);
						// Host type text with a localized suffix appended.
						famData.oHostType = hostType.ToString() + Localization.GetString("messageBased");
						
						// Export as... format
						if (exportDwfx == true)
						{
							// Runs before the type-catalog check, so the export happens for both
							// read branches.
							CommonFunctions.ExportDWFXFileForFamily(famData, rvtDoc, rvtTransaction, file1, file, p, currentReadedCount, "");
						}
						
						famData.oDateModified = File.GetLastWriteTime(RfaFilePaths.ElementAt(i)).ToString();
						// Get path
						famData.oPath = RfaFilePaths.ElementAt(i).ToString();

						// Without a same-named .txt beside the family, types are read straight
						// from the opened document.
						if (!File.Exists(famData.oPath.Replace(".rfa", ".txt")))
						{
							FamilyTypeSet rvtTypes = rvtDoc.FamilyManager.Types;
							foreach (FamilyType item in rvtTypes)
							{
								bool isValid = true;
								FamilyType T = item;
								// When the family has more than one type, types with blank names
								// are skipped; a sole blank-named type is kept and takes the
								// family name.
								if (rvtTypes.Size > 1 && string.IsNullOrEmpty(T.Name.Trim())) // Added to avoid an exception
								{
									isValid = false;
								}

								if (isValid)
								{
									XMLDataClases.oType type = new XMLDataClases.oType();
									type.TypeName = T.Name;

									if (string.IsNullOrEmpty(type.TypeName.Trim()))
									{
										type.TypeName = famData.oFamilyName;
									}

									type.Parameters = new List<ParameterData>();

									// Each family parameter gives one entry per type with its
									// value for that type; string-storage parameters are flagged
									// as report, chartReaderConfiguration gets an empty value, and
									// parameters without a name are dropped.
									foreach (object obj in rvtDoc.FamilyManager.Parameters)
									{
										if (obj is FamilyParameter)
										{
											FamilyParameter p1 = obj as FamilyParameter;
											string value = GetFamilyParameters.GetParameterValueAsString(rvtDoc, T, p1);
											bool isReport = false;
											bool isInstance = p1.IsInstance;

											if (p1.StorageType == StorageType.String)
											{
												isReport = true;
											}

											if (!string.IsNullOrEmpty(p1.Definition.Name) && p1.Definition.Name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration))
											{
												value = string.Empty;
											}

											if (!string.IsNullOrEmpty(p1.Definition.Name))
											{
												type.Parameters.Add(new ParameterData(p1.Definition.Name, value, isInstance, isReport));
											}
										}
									}
									
									famData.Types.Add(type);
								}
							}
							
							// Commit transaction
							if (rvtTransaction != null)
							{
								if (rvtTransaction.GetStatus() == TransactionStatus.Started)
								{
									// Committing ends the transaction before closing; Close(false)
									// then discards the changes instead of saving the .rfa.
									rvtTransaction.Commit();
								}
							}
							
							// Close doc
							rvtDoc.Close(false);
						}
						else
						{
							// Type-catalog branch: the family document is closed first and the
							// family is read again through a host document.
							if (rvtTransaction != null)
							{
								if (rvtTransaction.GetStatus() == TransactionStatus.Started)
								{
									rvtTransaction.Commit();
								}
							}
							rvtDoc.Close(false);
							try
						    {
						        // The copy is deleted at the end of each pass through this branch,
						        // so it is recreated here for the next family that has a .txt.
						        if (!File.Exists(GlobalParameters.fullPathTemplateToCopy))
						        {
								System.IO.File.Copy(GlobalParameters.rfaTemplatePath, GlobalParameters.fullPathTemplateToCopy, true);
						        }

						        Family rvtFamily = null;
						        _doc = _commandData.Application.Application.OpenDocumentFile(GlobalParameters.fullPathTemplateToCopy);
						        _transaction = new Transaction(_doc);
						        FailureHandlingOptions _failOpts = _transaction.GetFailureHandlingOptions();
						        _failOpts.SetFailuresPreprocessor(new FailureManager());
						        _failOpts.SetClearAfterRollback(true);
						        _transaction.SetFailureHandlingOptions(_failOpts);
						        _transaction.Start(ConfigAppDomain.GetComponentDisplayName());
						        // LoadFamily needs an open transaction, and the commit has to come
						        // before EditFamily, which Revit refuses while the host document
						        // is being modified.
						        _doc.LoadFamily(famData.oPath, out rvtFamily);
						        _transaction.Commit();
						        // Types are read from the copy opened by EditFamily, using the
						        // same type and parameter rules as the other branch.
						        _tempDoc = _doc.EditFamily(rvtFamily);
						        
						        FamilyManager _manager = _tempDoc.FamilyManager;
						        FamilyTypeSet rvtTypes = _tempDoc.FamilyManager.Types;
						        
						        foreach (FamilyType item in rvtTypes)
						        {
						            bool isValid = true;
						            FamilyType T = item;
						            if (rvtTypes.Size > 1 && string.IsNullOrEmpty(T.Name.Trim())) // Added to avoid an exception
						            {
						                isValid = false;
						            }

						            if (isValid)
						            {
						                XMLDataClases.oType type = new XMLDataClases.oType();
						                type.TypeName = T.Name;

						                if (string.IsNullOrEmpty(type.TypeName.Trim()))
						                {
						                    type.TypeName = famData.oFamilyName;
						                }

						                type.Parameters = new List<ParameterData>();

						                foreach (object obj in _tempDoc.FamilyManager.Parameters)
						                {
						                    if (obj is FamilyParameter)
						                    {
						                        FamilyParameter p1 = obj as FamilyParameter;
						                        string value = GetFamilyParameters.GetParameterValueAsString(_tempDoc, T, p1);
						                        bool isReport = false;
						                        bool isInstance = p1.IsInstance;

						                        if (p1.StorageType == StorageType.String)
						                        {
						                            isReport = true;
						                        }

						                        if (!string.IsNullOrEmpty(p1.Definition.Name) && p1.Definition.Name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration))
						                        {
						                            value = string.Empty;
						                        }

						                        if (!string.IsNullOrEmpty(p1.Definition.Name))
						                        {
						                            type.Parameters.Add(new ParameterData(p1.Definition.Name, value, isInstance, isReport));
						                        }
						                    }
						                }
						                
						                famData.Types.Add(type);
						            }
						        }
						        
						        // Both documents close without saving, the edited copy first, then
						        // the host.
						        _tempDoc.Close(false);
						        _doc.Close(false);
						        
						        // Delete template
						        if (File.Exists(GlobalParameters.fullPathTemplateToCopy))
						        {
						            InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
						        }
						    }
						    catch (Exception ex)
						    {
						        try
						        {
						            string message = ex.Message;
						            LoggingUtilities.WriteToLogFile(message, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
						        }
						        catch
						        {
						        }
						        notReadedFromXml -= 1;

						        // The status check keeps RollBack from being called on a
						        // transaction that was already committed.
						        if (rvtTransaction != null)
						        {
						            if (rvtTransaction.GetStatus() == TransactionStatus.Started)
						            {
						                rvtTransaction.RollBack();
						            }
						        }
						        // If the template transaction was never created, only the family
						        // document is closed again, and a failure there is only logged.
						        if (rvtTransaction != null && _transaction == null)
						        {
						            rvtTransaction.Dispose();
						            
						            try
						            {
						                rvtDoc.Close(false);
						            }
						            catch (Exception e)
						            {
						                try
						                {
						                    string message = e.Message;
						                    LoggingUtilities.WriteToLogFile(message, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
						                }
						                catch
						                {
						                }
						            }
						        }
						        
						        if (_transaction != null)
						        {
						            if (_transaction.GetStatus() == TransactionStatus.Started)
						            {
						                _transaction.RollBack();
						            }
						        }

						        // Once the template transaction exists, the edited copy and the
						        // host are closed, each in its own try so one failure does not
						        // skip the other.
						        if (_transaction != null)
						        {
						            _transaction.Dispose();
						            try
						            {
						                _tempDoc.Close(false);
						            }
						            catch (Exception e)
						            {
						                try
						                {
						                    string message = e.Message;
						                    LoggingUtilities.WriteToLogFile(message, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
						                }
						                catch
						                {
						                }
						            }

						            try
						            {
						                _doc.Close(false);
						            }
						            catch (Exception e)
						            {
						                try
						                {
						                    string message = e.Message;
						                    LoggingUtilities.WriteToLogFile(message, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
						                }
						                catch
						                {
						                }
						            }
						        }
						        
						        // Cancel pressed while this file failed saves progress, detaches
						        // the dialog handler and removes the template copy before
						        // returning.
						        if (Progress.WasTerminatedByUser)
						        {
						            try
						            {
						                if (data != null && data.OFamily != null && data.OFamily.Count > 0)
						                {
						                    ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
						                }
						            }
						            catch (Exception er)
						            {
						                try
						                {
						                    string message = "Finished Reading RFA Files, serialization error\r\n" + er.Message;
						                    LoggingUtilities.WriteToLogFile(message, string.Empty, data.OFamily.Count());
						                }
						                catch
						                {
						                }
						            }
						            _commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
						            if (Progress.IsShown)
						            {
						                Progress.Hide(true);
						            }
						            InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
						            return;
						        }
						        // continue skips the Add below, so a failed family leaves no
						        // record.
						        continue;
						    }
						}

					    // Only families read without an exception reach the list.
					    data.OFamily.Add(famData);

					    // readed is overwritten with the file total before the final message.
					    readed++;
					    if (Progress.WasTerminatedByUser)
					    {
					        try
					        {
					            if (data != null && data.OFamily != null && data.OFamily.Count > 0)
					            {
					                ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
					            }
					        }
					        catch (Exception e)
					        {
					            try
					            {
					                string message = "Finished Reading RFA Files, serialization error\r\n" + e.Message;
					                LoggingUtilities.WriteToLogFile(message, string.Empty, data.OFamily.Count());
					            }
					            catch
					            {
					            }
					        }
					        _commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
					        InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
					        if (Progress.IsShown)
					        {
					            Progress.Hide(true);
					        }
					        return;
					    }
					    else
					    {
					        // Checkpoint: at index count the list is saved and the next checkpoint
					        // set mod files later; a failed save is not logged and the loop
					        // carries on.
					        if (i == count)
					        {
					            try
					            {
					                if (data != null && data.OFamily != null && data.OFamily.Count > 0)
					                {
					                    ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
					                }
					                count += mod;
					            }
					            catch
					            {
					                count += mod;
					                continue;
					            }
					        }
					    }
					}
					catch (Exception ex)
					{
						try
						{
							string str = ex.Message;
							LoggingUtilities.WriteToLogFile(str, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
						}
						catch
						{
						}
						notReadedFromXml -= 1;
						if (rvtTransaction != null)
						{
							if (rvtTransaction.GetStatus() == TransactionStatus.Started)
							{
								rvtTransaction.RollBack();
							}
						}
						// _transaction stays null unless the type-catalog branch got as far as
						// creating it, which decides which documents need closing.
						if (rvtTransaction != null && _transaction == null)
						{
							rvtTransaction.Dispose();
							
							try
							{
								rvtDoc.Close(false);
							}
							catch (Exception e)
							{
								try
								{
									string str = e.Message;
									LoggingUtilities.WriteToLogFile(str, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
								}
								catch
								{
								}
							}
						}
						
						if (_transaction != null)
						{
							if (_transaction.GetStatus() == TransactionStatus.Started)
							{
								_transaction.RollBack();
							}
						}

						if (_transaction != null)
						{
							_transaction.Dispose();
							
							try
							{
								_tempDoc.Close(false);
							}
							catch (Exception e)
							{
								try
								{
									string str = e.Message;
									LoggingUtilities.WriteToLogFile(str, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
								}
								catch
								{
								}
							}
						
							try
							{
								_doc.Close(false);
							}
							catch (Exception e)
							{
								try
								{
									string str = e.Message;
									LoggingUtilities.WriteToLogFile(str, RfaFilePaths.ElementAt(i).ToString(), data.OFamily.Count());
								}
								catch
								{
								}
							}
						}
						
						// Same cancel exit as in the inner handler: save, detach, hide progress,
						// remove the template copy.
						if (Progress.WasTerminatedByUser)
						{
							try
							{
								if (data != null && data.OFamily != null && data.OFamily.Count > 0)
								{
									ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
								}
							}
							catch (Exception e)
							{
								try
								{
									string str = "Finished Reading RFA Files, serialization error\r\n" + e.Message;
									LoggingUtilities.WriteToLogFile(str, string.Empty, data.OFamily.Count());
								}
								catch
								{
								}
							}
							_commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
							if (Progress.IsShown)
							{
								Progress.Hide(true);
							}
							InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
							return;
						}
					}
				}
			}

			// Final save of everything collected; when it throws, the error is logged and the save
			// is tried once more, with a second failure only logged.
			try
			{
				if (data != null && data.OFamily != null && data.OFamily.Count > 0)
				{
					ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
				}
			}
			catch (Exception e)
			{
				try
				{
					string str = "Finished Reading RFA Files, serialization error\r\n" + e.Message;
					LoggingUtilities.WriteToLogFile(str, string.Empty, data.OFamily.Count());
				}
				catch
				{
				}
				
				try
				{
					if (data != null && data.OFamily != null && data.OFamily.Count > 0)
					{
						ApplicationData.SerializeXmlWithPath(data, XMLFilePath);
					}
				}
				catch (Exception er)
				{
					try
					{
						string str = "Finished Reading RFA Files, serialization error\r\n" + er.Message;
						LoggingUtilities.WriteToLogFile(str, string.Empty, data.OFamily.Count());
					}
					catch
					{
					}
				}
			}
			
			// Delete template
			if (File.Exists(GlobalParameters.fullPathTemplateToCopy))
			{
				// Removes a template copy still left on disk, for example when no file had a type
				// catalog.
				InputOutputUtilities.DeleteFile(GlobalParameters.fullPathTemplateToCopy);
			}
			
			_commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowing;
			Progress.Hide();
			
			// After this assignment the message reads added/total, for example 12/250 when 238
			// files were skipped or failed.
			readed = count1;

			if (thumbnailCreator != null)
			{
				try
				{
					thumbnailCreator.Dispose();
				}
				catch
				{
				}
			}

			// The first number is notReadedFromXml, which by now counts only the families added in
			// this run.
			MessageBox.Show(notReadedFromXml.ToString() + "/" + readed.ToString() + Localization.GetString("messageElementsWereAddedSuccessfully"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#endregion
	}
}
