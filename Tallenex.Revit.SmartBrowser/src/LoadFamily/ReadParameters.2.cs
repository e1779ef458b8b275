/*
 * Builds an XML catalogue of Revit family files. For each .rfa path not already listed, it opens
 * the family, makes a PNG thumbnail and a DWFX export beside the file if they are missing, and
 * records category, folder, host type, unit system and the types' non-empty parameter values. A
 * family that has a sidecar .txt file is read differently: it is loaded into a copied template
 * project, and the loaded family is opened for editing. The catalogue is written to
 * FamilyParameters.xml after each family and again at the end, and errors are appended to a log
 * file in the roaming application data folder. A dialog handler answers two Revit task dialogs for
 * the whole run and is detached on every return path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using LoadFamily;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LoadFamily.XMLDataClases;
using Tallenex.Mui;
using System.Linq;
using Tallenex.Revit.SmartBrowser.FailuresHandling;
using Autodesk.Revit.DB.Mechanical;
using System.Windows.Media.Imaging;
using Tallenex.Revit.SmartBrowser;

namespace LoadFamily
{
	/// <summary>
	/// Reads parameter data from family files into the shared catalogue, using the static paths
	/// below.
	/// </summary>
	public class ReadParameters
	{
		public static string libraryName = "Metric Library";
		/// <summary>
		/// Library folder: the installed component's library location plus "Metric Library", where
		/// the template project is kept.
		/// </summary>
		public static string s = Path.Combine(Tallenex.Revit.SmartBrowser.CurrentComponent.InstalledComponent.LibraryLocation, libraryName);
		public static string templateName = "tmpForLoading.rvt";
		public static string rfaTemplatePath = Path.Combine(s, templateName);
		public static string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		public static string folderPath = ApplicationDataPath;
		/// <summary>
		/// Working copy of the template project. It is copied at the start, used when loading
		/// sidecar families, deleted after each such use and deleted again at the end.
		/// </summary>
		public static string fullPathTemplateToCopy = folderPath + "\\" + templateName;
		/// <summary>
		/// Appended to on every logged error. Each entry holds the catalogue's record count, a
		/// timestamp, the file path or a note, and the exception message.
		/// </summary>
		public static string logFile = folderPath + "\\" + "LOGreadParameter.txt";
		/// <summary>
		/// Walks RfaFilePaths in the HashSet's enumeration order through ElementAt(j). rootFolder
		/// is a single folder name matched against path segments. When newXml is true the existing
		/// catalogue file is not read, so no path is skipped as already known.
		/// </summary>
		public void CollectDataParameters(HashSet<string> RfaFilePaths, string rootFolder, ExternalCommandData _commandData, bool newXml)
		{
			_commandData.Application.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);

			// Overwrite is true, so a copy left over from an earlier run is replaced rather than
			// causing an exception.
			System.IO.File.Copy(rfaTemplatePath, fullPathTemplateToCopy, true);

			Families famly = new Families();
			// XmlList is a snapshot loaded once and used only to decide which paths are already
			// catalogued. famly is the working catalogue that is reloaded, extended and saved.
			Families XmlList = new Families();
			if (!newXml)
			{
				try
				{
					famly = XMLUtils.ApplicationData.DeserializeXml(famly.GetType(), "FamilyParameters.xml") as Families;
				}
				catch
				{
					famly = null;
				}
				try
				{
					XmlList = XMLUtils.ApplicationData.DeserializeXml(XmlList.GetType(), "FamilyParameters.xml") as Families;
				}
				catch
				{
					XmlList = null;
				}
			}
			if (famly == null || famly.OFamily == null)
			{
				famly = new Families();
				famly.OFamily = new List<oFamily>();
			}
			Autodesk.Revit.ApplicationServices.Application externalApp = _commandData.Application.Application;

			oFamily oFamly;

			// notCreatedCount starts at the number of paths. It drops once for each catalogue
			// match and once for each failed file, so at the end it counts the files read without
			// error.
			int createCoutn = RfaFilePaths.Count;
			int familyCount = 0;
			int notCreatedCount = RfaFilePaths.Count;

			Tallenex.Gui.Forms.Progress.Show(Localization.GetString("msgReadingData"), true);
			Tallenex.Gui.Forms.Progress.ProgressMargue();

			Tallenex.Gui.Forms.Progress.ShowCancelButton();

			for (int j = 0; j < createCoutn; j++)
			{
				bool addNewRecord = true;
				if (XmlList != null && XmlList.OFamily != null && XmlList.OFamily.Count > 0)
				{
					foreach (oFamily itow in XmlList.OFamily)
					{
						// Exact, case-sensitive string match. Each matching entry decrements the
						// counter, so a path listed twice in the snapshot lowers it by two.
						if (itow.oPath.Equals(RfaFilePaths.ElementAt(j).ToString()))
						{
							addNewRecord = false;
							notCreatedCount--;
						}
					}
				}
				else
				{
					addNewRecord = true;
					// Cancellation is checked at the top of an iteration only when the snapshot
					// has no entries. Otherwise the first check comes after a file has been
					// processed.
					if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
					{
						_commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
						Tallenex.Gui.Forms.Progress.Hide();
						try
						{
							System.IO.File.Delete(fullPathTemplateToCopy);
						}
						catch
						{
						}
						return;
					}
				}

				if (addNewRecord)
				{
					Families lastFamly = famly;
					if (!newXml)
					{
						famly = new Families();
					}
					try
					{
						// Unless a new catalogue was requested, the catalogue is reloaded from disk
						// before every new record, so each save below adds to what was last written.
						if (!newXml)
						{
							famly = XMLUtils.ApplicationData.DeserializeXml(famly.GetType(), "FamilyParameters.xml") as Families;
						}
					}
					catch (Exception s)
					{
						// If the reload fails, the catalogue held in memory is used for this file.
						famly = lastFamly;
						using (StreamWriter serializationErr = new StreamWriter(logFile, true))
						{
							serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\nFinished Reading RFA Files, serialization error\r\n" + s.Message.ToString() + "\r\n");
							serializationErr.Close();
						}
					}
					// Covers a reload that yields null without throwing, for example when the `as`
					// cast fails. A fresh, empty catalogue is then used for this record.
					if (famly == null)
					{
						famly = new Families();
						famly.OFamily = new List<oFamily>();
					}

					Document doc = null;
					Document doc1 = null;
					Document doc2 = null;
					Transaction t = null;
					Transaction t2 = null;
					try
					{
						string RFAPath = RfaFilePaths.ElementAt(j).ToString();
						Tallenex.Gui.Forms.Progress.SetComment(RFAPath);
						// Finds the index of the rootFolder segment. If it is absent, the loop
						// stops at the last index, the file name. Example:
						// "D:\Lib\Metric\Doors\Door.rfa" with rootFolder "Lib" gives part2 = 1.
						string[] strPartRFA = RFAPath.Split('\\');
						int part2 = 0;
						part2 = 0;

						for (; part2 < strPartRFA.Length - 1; part2++)
						{
							if (strPartRFA[part2].Equals(rootFolder))
							{
								break;
							}
						}

						// The last segment is the file name and the one before it is the immediate
						// folder. A path with no backslash throws here and is caught by the outer
						// handler.
						string partname = strPartRFA[strPartRFA.Length - 1];
						string foldername = strPartRFA[strPartRFA.Length - 2];

						// Removes every ".rfa" occurrence, so "Door.rfa" becomes "Door".
						string realfamilyname = partname.Replace(".rfa", String.Empty);

						// Leaves the containing folder with its trailing backslash, such as
						// "D:\Lib\Metric\Doors\". This folder is used as the DWFX export target.
						string rfafordwh = RfaFilePaths.ElementAt(j).ToString().Replace(partname, string.Empty);

						doc = externalApp.OpenDocumentFile(RfaFilePaths.ElementAt(j).ToString());

						oFamly = new oFamily();
						try
						{
							// The thumbnail sits beside the family, e.g. "Door.rfa.png". If
							// creating it throws, oPathPng stays unset and the error is only
							// logged.
							string pngThPath = RFAPath + ".png";
							if (!System.IO.File.Exists(pngThPath))
							{
								BitmapSource bmp = Tallenex.Revit.SmartBrowser.Utilities.CreateThumbnailFromRFA(RFAPath, 128);
								Tallenex.Revit.SmartBrowser.Utilities.CrearePngFile(bmp, pngThPath);
								oFamly.oPathPng = pngThPath;
							}
							oFamly.oPathPng = pngThPath;
						}
						catch (Exception r)
						{
							try
							{
								using (StreamWriter serializationErr = new StreamWriter(logFile, true))
								{
									serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + r.Message.ToString() + "\r\n");
									serializationErr.Close();
								}
							}
							catch
							{ }
						}
						// A transaction is needed because the sketch plane and model lines below
						// modify the family. The failure preprocessor handles warnings raised on
						// commit.
						t = new Transaction(doc);

						FailureHandlingOptions options = t.GetFailureHandlingOptions();
						options.SetFailuresPreprocessor(new FailureManager());
						options.SetClearAfterRollback(true);
						t.SetFailureHandlingOptions(options);

						t.Start("Read Parameters");

						oFamly.Types = new List<oType>();

						oFamly.oCategory = doc.OwnerFamily.FamilyCategory.Name;
						oFamly.oFamilyName = realfamilyname;
						oFamly.oFolderName = foldername;
						oFamly.oUnitType = doc.DisplayUnitSystem.ToString();

						// Joins the segments from the root folder down to the immediate folder.
						// With the example above, i runs 1..3 and builds "Lib\Metric\Doors". If
						// the root is not found, part2 exceeds Length-2 and the loop does not run.
						for (int i = part2; i <= strPartRFA.Length - 2; i++)
						{
							if (i == part2)
							{
								oFamly.oFolderParentName = oFamly.oFolderParentName + strPartRFA[i];
							}
							else if (i == strPartRFA.Length - 2)
							{
								oFamly.oFolderParentName = oFamly.oFolderParentName + @"\" + strPartRFA[i];
							}
							else
							{
								oFamly.oFolderParentName = oFamly.oFolderParentName + @"\" + strPartRFA[i];
							}
						}

						// get host type based parameter
						FamilyManager manager = doc.FamilyManager;
						Tallenex.Revit.SmartBrowser.ParameterUtils.HostTypeManager.HostType hstType = Tallenex.Revit.SmartBrowser.ParameterUtils.HostTypeManager.GetFamilyHostType(doc, manager);
						// The host type's enum text is followed by a localized suffix.
						oFamly.oHostType = hstType.ToString() + Localization.GetString("msgBased");

						//create 3d object for print
						Autodesk.Revit.Creation.FamilyItemFactory factory = doc.FamilyCreate;
						XYZ point1 = new XYZ(0, 0, 0);
						XYZ point2 = new XYZ(0.01, 0, 0);
						Autodesk.Revit.Creation.Application appCreate = doc.Application.Create;
						Line line = appCreate.NewLine(point1, point2, true);
						Plane plane1 = appCreate.NewPlane(XYZ.BasisZ, point1);
						SketchPlane sktPlane = null;

						bool sktPln = false;
						// If the sketch plane cannot be created, sktPln stays false and no model
						// lines are drawn. The views are still exported.
						try
						{
							sktPlane = factory.NewSketchPlane(plane1);
							sktPln = true;
						}
						catch (Exception rr)
						{
							try
							{
								using (StreamWriter serializationErr = new StreamWriter(logFile, true))
								{
									serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + rr.Message.ToString() + "\r\n");
									serializationErr.Close();
								}
							}
							catch
							{ }
						}

						ViewSet viewsetget = new ViewSet();
						FilteredElementCollector views = new FilteredElementCollector(doc);
						// OfClass narrows the collector itself. The list returned by ToElements is
						// discarded, and the loop enumerates the filtered collector.
						views.OfClass(typeof(View)).ToElements();
						foreach (Element separateView in views)
						{
							View sepView = separateView as View;
							if (sepView.CanBePrinted)
							{
								if (sepView is View3D)
								{
									//display 3d object
									if (sktPln)
									{
										// One line is added per printable 3D view. These edits are
										// committed but never saved, because the document is later
										// closed with false.
										factory.NewModelCurve(line, sktPlane);
									}
								}
								viewsetget.Insert(sepView);
							}
						}

						try
						{
							// Looks for "Door.rfa.dwfx" in the family's folder and exports only
							// when it is absent. The path is recorded even when export was
							// skipped, but not when export throws.
							string filePath = rfafordwh + partname + ".dwfx";
							if (!System.IO.File.Exists(filePath))
							{
								DWFXExportOptions options1 = new DWFXExportOptions();
								options1.MergedViews = true;
								options1.ImageQuality = DWFImageQuality.High;
								doc.Export(rfafordwh, partname, viewsetget, options1);
							}
							oFamly.oPathDWFX = filePath;
						}
						catch (Exception ww)
						{
							try
							{
								using (StreamWriter serializationErr = new StreamWriter(logFile, true))
								{
									serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + ww.Message.ToString() + "\r\n");
									serializationErr.Close();
								}
							}
							catch
							{ }
						}

						oFamly.oDateModified = System.IO.File.GetLastWriteTime(RfaFilePaths.ElementAt(j)).ToString();
						oFamly.oPath = RfaFilePaths.ElementAt(j).ToString();

						// A sidecar .txt with the family's base name, e.g. "Door.txt", selects the
						// template-project route in the else branch.
						if (!File.Exists(oFamly.oPath.Replace(".rfa", ".txt")))
						{
							FamilyTypeSet set = doc.FamilyManager.Types;
							foreach (FamilyType ft in set)
							{
								bool addThis = true;
								FamilyType ftIt = ft;
								// A blank-named type is dropped when the family has more than one
								// type. A sole blank-named type is kept and given the family name.
								if (set.Size > 1 && String.IsNullOrEmpty(ftIt.Name.Trim()))
								{
									addThis = false;
								}
								if (addThis)
								{
									oType otype = new oType();
									otype.TypeName = ftIt.Name;
									if (String.IsNullOrEmpty(otype.TypeName.Trim()))
									{
										otype.TypeName = oFamly.oFamilyName;
									}
									otype.Parameters = new List<ParameterData>();
									System.Collections.IEnumerator pars = doc.FamilyManager.Parameters.GetEnumerator();
									while (pars.MoveNext())
									{
										if (pars.Current is FamilyParameter)
										{
											FamilyParameter famPrm = pars.Current as FamilyParameter;
											string pVal = GetFamilyParameters.GetParameterValueAsString(doc, ftIt, famPrm);
											bool displayInLib = false;
											bool isInstanceParamenter = famPrm.IsInstance;

											// Only numeric (Double-stored) parameters are flagged
											// for library display. Parameters whose value string
											// is empty are left out entirely.
											if (famPrm.StorageType == StorageType.Double)
											{
												displayInLib = true;
											}
											if (!String.IsNullOrEmpty(pVal))
											{
												otype.Parameters.Add(new ParameterData(famPrm.Definition.Name, pVal, isInstanceParamenter, displayInLib));
											}
										}
									}
									oFamly.Types.Add(otype);
								}
							}
							// The transaction is committed and the document closed without saving,
							// so the .rfa on disk is unchanged.
							t.Commit();
							doc.Close(false);
						}
						else
						{
							t.Commit();
							doc.Close(false);
							try
							{
								// The copy is deleted after each successful use, so it is restored
								// here before the next sidecar family.
								if (!System.IO.File.Exists(fullPathTemplateToCopy))
								{
									System.IO.File.Copy(rfaTemplatePath, fullPathTemplateToCopy, true);
								}

								Family outFamily = null;
								doc1 = externalApp.OpenDocumentFile(fullPathTemplateToCopy);

								t2 = new Transaction(doc1);

								FailureHandlingOptions options2 = t2.GetFailureHandlingOptions();
								options2.SetFailuresPreprocessor(new FailureManager());
								options2.SetClearAfterRollback(true);
								t2.SetFailureHandlingOptions(options2);


								t2.Start("Parameters");

								// Loading runs inside t2. The dialog handler answers the
								// family-already-exists prompt that this load can raise.
								doc1.LoadFamily(oFamly.oPath, out outFamily);
								t2.Commit();

								// EditFamily opens the loaded family as its own document. It is
								// then read with the same type and parameter rules as the direct
								// route.
								doc2 = doc1.EditFamily(outFamily);

								FamilyTypeSet set = doc2.FamilyManager.Types;
								foreach (FamilyType ft in set)
								{
									bool addThis = true;
									FamilyType ftIt = ft;
									if (set.Size > 1 && String.IsNullOrEmpty(ftIt.Name.Trim()))
									{
										addThis = false;
									}
									if (addThis)
									{
										oType otype = new oType();
										otype.TypeName = ftIt.Name;
										if (String.IsNullOrEmpty(otype.TypeName.Trim()))
										{
											otype.TypeName = oFamly.oFamilyName;
										}
										otype.Parameters = new List<ParameterData>();
										System.Collections.IEnumerator pars = doc2.FamilyManager.Parameters.GetEnumerator();
										while (pars.MoveNext())
										{
											if (pars.Current is FamilyParameter)
											{
												FamilyParameter famPrm = pars.Current as FamilyParameter;
												string pVal = GetFamilyParameters.GetParameterValueAsString(doc2, ftIt, famPrm);
												bool displayInLib = false;
												bool isInstanceParamenter = famPrm.IsInstance;

												if (famPrm.StorageType == StorageType.Double)
												{
													displayInLib = true;
												}
												if (!String.IsNullOrEmpty(pVal))
												{
													otype.Parameters.Add(new ParameterData(famPrm.Definition.Name, pVal, isInstanceParamenter, displayInLib));
												}
											}
										}
										oFamly.Types.Add(otype);
									}
								}

								// The family document is closed before the project it was opened
								// from, both without saving.
								doc2.Close(false);
								doc1.Close(false);

								if (File.Exists(fullPathTemplateToCopy))
								{
									try
									{
										File.Delete(fullPathTemplateToCopy);
									}
									catch
									{
									}
								}
							}
							catch (Exception ee)
							{
								try
								{
									using (StreamWriter serializationErr = new StreamWriter(logFile, true))
									{
										serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + ee.Message.ToString() + "\r\n");
										serializationErr.Close();
									}
								}
								catch
								{ }
								// Failure cleanup for the template route. t is already committed
								// here, so its rollback check is false. When t2 is null, doc is
								// closed a second time, and that error lands in the logged catch.
								// doc2 is null if the failure came before EditFamily.
								notCreatedCount--;
								if (t != null && t.GetStatus() == TransactionStatus.Started)
								{
									t.RollBack();
								}
								if (t != null && t2 == null)
								{
									t.Dispose();
									try
									{
										doc.Close(false);
									}
									catch (Exception qq)
									{
										try
										{
											using (StreamWriter serializationErr = new StreamWriter(logFile, true))
											{
												serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + qq.Message.ToString() + "\r\n");
												serializationErr.Close();
											}
										}
										catch
										{ }
									}
								}
								if (t2 != null && t2.GetStatus() == TransactionStatus.Started)
								{
									t2.RollBack();
								}
								if (t2 != null)
								{
									t2.Dispose();
									try
									{
										doc2.Close(false);
									}
									catch (Exception errS)
									{
										try
										{
											using (StreamWriter serializationErr = new StreamWriter(logFile, true))
											{
												serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + errS.Message.ToString() + "\r\n");
												serializationErr.Close();
											}
										}
										catch
										{ }
									}
									try
									{
										doc1.Close(false);
									}
									catch (Exception asa)
									{

										try
										{
											using (StreamWriter serializationErr = new StreamWriter(logFile, true))
											{
												serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + asa.Message.ToString() + "\r\n");
												serializationErr.Close();
											}
										}
										catch
										{ }
									}
								}
								if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
								{
									_commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
									Tallenex.Gui.Forms.Progress.Hide();
									try
									{
										System.IO.File.Delete(fullPathTemplateToCopy);
									}
									catch
									{
									}
									return;
								}
								// Skips to the next path, so a family whose template-route read
								// failed is never added to the catalogue.
								continue;
							}
						}

						famly.OFamily.Add(oFamly);
						familyCount++;

						// Cancelling here returns before both the per-family save and the final
						// save, so the record just added stays only in memory.
						if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
						{
							_commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
							try
							{
								System.IO.File.Delete(fullPathTemplateToCopy);
							}
							catch
							{
							}
							Tallenex.Gui.Forms.Progress.Hide();
							return;
						}

						try
						{
							// The catalogue is saved after every family so progress survives a
							// cancel or a crash. If the save fails, the batch moves on to the next
							// file.
							XMLUtils.ApplicationData.SerializeXml(famly, "FamilyParameters.xml");
						}
						catch
						{
							// A failed save leaves the record in memory. It is written by a later
							// save or by the final save.
							continue;
						}
					}
					catch (Exception s)
					{
						try
						{
							using (StreamWriter serializationErr = new StreamWriter(logFile, true))
							{
								serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + s.Message.ToString() + "\r\n");
								serializationErr.Close();
							}
						}
						catch
						{ }
						notCreatedCount--;
						if (t != null && t.GetStatus() == TransactionStatus.Started)
						{
							t.RollBack();
						}
						if (t != null && t2 == null)
						{
							t.Dispose();
							try
							{
								doc.Close(false);
							}
							catch (Exception qq)
							{
								try
								{
									using (StreamWriter serializationErr = new StreamWriter(logFile, true))
									{
										serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + qq.Message.ToString() + "\r\n");
										serializationErr.Close();
									}
								}
								catch
								{ }
							}
						}
						if (t2 != null && t2.GetStatus() == TransactionStatus.Started)
						{
							t2.RollBack();
						}
						if (t2 != null)
						{
							t2.Dispose();
							try
							{
								doc2.Close(false);
							}
							catch (Exception errS)
							{
								try
								{
									using (StreamWriter serializationErr = new StreamWriter(logFile, true))
									{
										serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + errS.Message.ToString() + "\r\n");
										serializationErr.Close();
									}
								}
								catch
								{ }
							}
							try
							{
								doc1.Close(false);
							}
							catch (Exception asa)
							{

								try
								{
									using (StreamWriter serializationErr = new StreamWriter(logFile, true))
									{
										serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\n" + RfaFilePaths.ElementAt(j).ToString() + "\r\n" + asa.Message.ToString() + "\r\n");
										serializationErr.Close();
									}
								}
								catch
								{ }
							}
						}
						if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
						{
							_commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
							Tallenex.Gui.Forms.Progress.Hide();
							try
							{
								System.IO.File.Delete(fullPathTemplateToCopy);
							}
							catch
							{
							}
							return;
						}
					}
				}
			}
			{
				// Final save after the loop. On failure it retries once, then logs the first
				// error.
				try
				{
					XMLUtils.ApplicationData.SerializeXml(famly, "FamilyParameters.xml");
				}
				catch (Exception errSer)
				{
					try
					{
						XMLUtils.ApplicationData.SerializeXml(famly, "FamilyParameters.xml");
					}
					catch
					{ }
					try
					{
						using (StreamWriter serializationErr = new StreamWriter(logFile, true))
						{
							serializationErr.WriteLine("\r\n" + famly.OFamily.Count() + "\r\n" + DateTime.Now.ToString() + "\r\nFinished Reading RFA Files, serialization error\r\n" + errSer.Message.ToString() + "\r\n");
							serializationErr.Close();
						}
					}
					catch
					{ }
				}

				if (System.IO.File.Exists(fullPathTemplateToCopy))
				{
					try
					{
						System.IO.File.Delete(fullPathTemplateToCopy);
					}
					catch
					{
					}
				}
				_commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
				Tallenex.Gui.Forms.Progress.Hide();

				// Example: 10 paths, 3 already catalogued and 1 failing give a message of "6/6".
				// If all 10 were already catalogued, familyCount is 0 and becomes 10, so the
				// message reads "0/10".
				if (familyCount == 0)
				{
					familyCount = createCoutn;
				}
				System.Windows.Forms.MessageBox.Show(notCreatedCount + "/" + familyCount + Localization.GetString("msgElementsWereAddedSuccessfully"));
			}
		}
		/// <summary>
		/// Handles only task dialogs. Revit's print-setting prompt for shaded views is answered
		/// Yes, and the family-already-exists prompt is answered with its second command link.
		/// Other dialogs are left to the user.
		/// </summary>
		public static void Application_DialogBoxShowing(System.Object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs e)
		{
			Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs tdArgs = e as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;
			if (tdArgs != null)
			{
				bool chrdm = tdArgs.DialogId.Equals("TaskDialog_Printing_Setting_Changed_For_Shaded_Views");
				bool cfaeS = tdArgs.DialogId.Equals("TaskDialog_Family_Already_Exists");
				if (chrdm)
				{
					tdArgs.OverrideResult((int)TaskDialogResult.Yes);
				}
				if (cfaeS)
				{
					tdArgs.OverrideResult((int)TaskDialogResult.CommandLink2);
				}
			}
		}
		/// <summary>
		/// Returns the element's type element. When the type id resolves to no element, the element
		/// itself is returned.
		/// </summary>
		public static Element GetDistinctObjectType(Element element)
		{
			Element newObject = null;
			ElementId typeId = element.GetTypeId();
			Element typeObj = element.Document.GetElement(typeId);
			if (typeObj != null)
				newObject = typeObj;
			else
				newObject = element;
			return newObject;
		}
	}
}
