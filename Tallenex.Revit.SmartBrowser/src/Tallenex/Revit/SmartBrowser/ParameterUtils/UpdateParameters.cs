/*
 * Refreshes the family catalogue stored in FamilyParameters.xml. It compares each listed family's
 * file write time, as text, with the stored date. Unchanged entries are carried over as they are,
 * and changed ones are opened in Revit to rebuild their thumbnail, DWFX export and per-type
 * parameter values. Families whose file is gone, or whose reading throws outside the guarded
 * thumbnail and DWFX steps, are left out of the new collection, which then replaces the old file.
 * A dialog handler is attached for the run and removed before each return. A copy of the
 * ReadParameters template serves families that have a .txt beside them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LoadFamily;
using LoadFamily.XMLUtils;
using LoadFamily.XMLDataClases;
using System.Xml.Serialization;
using System.IO;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.Revit.SmartBrowser.GetObjectsUtils;
using Tallenex.Revit.SmartBrowser.FailuresHandling;
using System.Windows.Media.Imaging;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    public class UpdateParameters
    {
        public static void UpdateExistingEntries(ExternalCommandData commandData)
        {
            // The handler answers two task dialogs that opening, exporting and loading families
            // can raise. Each later -= builds a new delegate to the same static method, and that
            // removes this subscription because such delegates compare equal.
            commandData.Application.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);

            Families originalFamilyCollection = new Families();
            Families newFamilyCollection = new Families();
            newFamilyCollection.OFamily = new List<oFamily>();

            try
            {
                // A missing or unreadable file becomes null here, which leads to the "no data"
                // message below.
                originalFamilyCollection = (Families)ApplicationData.DeserializeXml(originalFamilyCollection.GetType(), "FamilyParameters.xml");
            }
            catch
            {
                originalFamilyCollection = null;
            }

            // Both a null result and an empty family list end in the msgNoData branch.
            if (originalFamilyCollection != null && originalFamilyCollection.OFamily.Count > 0)
            {

                // number is the total entry count, and j counts only families that were re-read
                // and added. With 10 entries of which 3 changed and were read, the final message
                // starts "3/10"; unchanged, missing and failed entries are not counted.
                int number = originalFamilyCollection.OFamily.Count;
                int j = 0;

                // Overwriting replaces any copy left from an earlier run.
                System.IO.File.Copy(ReadParameters.rfaTemplatePath, ReadParameters.fullPathTemplateToCopy, true);

                // The progress bar runs as a marquee with a cancel button. Cancellation is only
                // checked after each family, so the family in progress is finished first.
                Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("msgReadingData"), true);
                Tallenex.Gui.Forms.Progress.ProgressMargue();
                Tallenex.Gui.Forms.Progress.ShowCancelButton();
                for (int i = 0; i < number; i++)
                {

                    // An entry whose file no longer exists falls to the continue at the bottom and
                    // is dropped from the new catalogue.
                    if (System.IO.File.Exists(originalFamilyCollection.OFamily[i].oPath))
                    {
                        // DateTime.ToString uses the current culture's general format with
                        // one-second precision. A change within the same second, or a culture
                        // different from the one that wrote the stored text, changes the outcome
                        // of this comparison.
                        DateTime oModifiedDate = System.IO.File.GetLastWriteTime(originalFamilyCollection.OFamily[i].oPath);
                        string stringModifiedDate = oModifiedDate.ToString();

                        // Only a mismatch triggers a re-read; equal text carries the original
                        // entry over untouched.
                        if (!stringModifiedDate.Equals(originalFamilyCollection.OFamily[i].oDateModified))
                        {
                            oFamily newFamily = null;
                            Document rvtDoc = null;
                            Document rfaDoc = null;
                            Document rfaDocFamilyEdit = null;

                            Transaction t1 = null;
                            Transaction t2 = null;

                            try
                            {
                                // Opening the .rfa gives a family document, whose FamilyManager
                                // supplies types and parameters.
                                rvtDoc = commandData.Application.Application.OpenDocumentFile(originalFamilyCollection.OFamily[i].oPath);

                                // t1 holds the edits made while reading (sketch plane and model
                                // lines). They never reach the file, because the document is
                                // closed with Close(false).
                                t1 = new Transaction(rvtDoc);
                                t1.Start("Read Parameters");

                                newFamily = new oFamily();
                                newFamily.Types = new List<oType>();

                                // Category, name and folders are copied from the old entry rather
                                // than read from the document.
                                newFamily.oCategory = originalFamilyCollection.OFamily[i].oCategory;
                                newFamily.oFamilyName = originalFamilyCollection.OFamily[i].oFamilyName;
                                newFamily.oFolderName = originalFamilyCollection.OFamily[i].oFolderName;
                                newFamily.oFolderParentName = originalFamilyCollection.OFamily[i].oFolderParentName;

                                FamilyManager familyMgr = rvtDoc.FamilyManager;
                                // The host type's text plus a localized suffix gives the displayed
                                // host description.
                                HostTypeManager.HostType familyHostType = HostTypeManager.GetFamilyHostType(rvtDoc, familyMgr);
                                newFamily.oHostType = familyHostType.ToString() + Tallenex.Mui.Localization.GetString("msgBased");

                                Autodesk.Revit.Creation.FamilyItemFactory cFamilyFactory = rvtDoc.FamilyCreate;

                                XYZ eP1 = new XYZ(0, 0, 0);
                                XYZ eP2 = new XYZ(.01, 0, 0);
                                

                                Autodesk.Revit.Creation.Application creApp = rvtDoc.Application.Create;
                                Line oLine = creApp.NewLine(eP1, eP2, true);
                                Curve oCurve = (Curve)oLine;

                                Plane oPlane = creApp.NewPlane(XYZ.BasisZ, eP1);

                                SketchPlane sketch = null;

                                bool boolCanCreateModelCurve = false;
                                // If NewSketchPlane throws for this family, no model lines are
                                // added, but the printable views are still collected.
                                try
                                {
                                    sketch = cFamilyFactory.NewSketchPlane(oPlane);
                                    boolCanCreateModelCurve = true;
                                }
                                catch
                                {

                                }

                                //get printable views
                                ViewSet views = new ViewSet();

                                // Only views that can be printed go into the set passed to the
                                // DWFX export.
                                FilteredElementCollector oFilCollector = new FilteredElementCollector(rvtDoc);
                                ICollection<Element> collection = oFilCollector.OfClass(typeof(View)).ToElements();

                                foreach (Element e in collection)
                                {
                                    View view = (View)e;
                                    if (view.CanBePrinted)
                                    {
                                        // One model line is added for each printable 3D view, so a
                                        // family with two such views gets two identical lines.
                                        if (view is View3D)
                                        {
                                            if (boolCanCreateModelCurve)
                                            {
                                                cFamilyFactory.NewModelCurve(oCurve,sketch);
                                            }
                                        }
                                        views.Insert(view);

                                        
                                    }
                                }

                                //
                                //recreate png data file
                                //
                                try
                                {
                                    // The old PNG is deleted so that a fresh thumbnail is made. If
                                    // the delete fails, the file still exists, regeneration is
                                    // skipped and newFamily.oPathPng is not assigned.
                                    string pathPng = originalFamilyCollection.OFamily[i].oPathPng;

                                    if (System.IO.File.Exists(pathPng))
                                    {
                                        try
                                        {
                                            System.IO.File.Delete(pathPng);
                                        }
                                        catch
                                        {

                                        }
                                    }

                                    if (!System.IO.File.Exists(pathPng))
                                    {
                                        try
                                        {
                                            // The thumbnail is 128 pixels wide and is taken
                                            // through the shell from the .rfa file on disk, not
                                            // from the open document. CrearePngFile catches its
                                            // own errors, so oPathPng is assigned whenever
                                            // extraction returns.
                                            BitmapSource source = Utilities.CreateThumbnailFromRFA(originalFamilyCollection.OFamily[i].oPath, 128);
                                            Utilities.CrearePngFile(source, pathPng);
                                            newFamily.oPathPng = pathPng;
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    
                                    
                                   

                                }
                                catch (Exception ex)
                                {
                                    

                                }

                                //
                                //recreate dwfx data file
                                //
                                try
                                {
                                    string pathDwfx = originalFamilyCollection.OFamily[i].oPathDWFX;
                                    if (System.IO.File.Exists(pathDwfx))
                                    {
                                        try
                                        {
                                            System.IO.File.Delete(pathDwfx);
                                        }
                                        catch
                                        {

                                        }
                                    }

                                    // For "C:\Lib\Door.rfa", fileName is "Door.rfa" and aDirectory
                                    // is "C:\Lib\". Replace removes every occurrence of the file
                                    // name in the path.
                                    string[] array = originalFamilyCollection.OFamily[i].oPath.Split(new char[] { '\\' });
                                    string fileName = array[array.Length - 1];
                                    string aDirectory = originalFamilyCollection.OFamily[i].oPath.Replace(fileName, string.Empty);

                                    // MergedViews puts all the collected views into one DWFX file,
                                    // written into the family's own folder under fileName.
                                    if (!System.IO.File.Exists(pathDwfx))
                                    {
                                        DWFXExportOptions DWFXExportOption = new DWFXExportOptions();
                                        DWFXExportOption.MergedViews = true;
                                        DWFXExportOption.ImageQuality = DWFImageQuality.High;
                                        rvtDoc.Export(aDirectory, fileName, views, DWFXExportOption);
                                    }

                                    // Assigned after the export returns, or when the old file
                                    // could not be deleted. It is not assigned if the export
                                    // throws.
                                    newFamily.oPathDWFX = pathDwfx;

                                }
                                catch (Exception ex)
                                {
                                    

                                }


                                // Written in the same ToString format that the comparison above
                                // reads, so the next run sees this family as unchanged.
                                newFamily.oDateModified = System.IO.File.GetLastWriteTime(originalFamilyCollection.OFamily[i].oPath).ToString();
                                newFamily.oPath = originalFamilyCollection.OFamily[i].oPath;

                                // The .txt path comes from a case-sensitive Replace. For
                                // "Door.RFA" nothing changes, the check finds the .rfa itself, and
                                // the template branch is taken.
                                if (!System.IO.File.Exists(newFamily.oPath.Replace(".rfa", ".txt")))
                                {


                                    //Utility to get all types for a family
                                    FamilyTypeSet types = rvtDoc.FamilyManager.Types;

                                    foreach (FamilyType curType in types)
                                    {
                                        bool addType = true;

                                        FamilyType currFType = curType;

                                        // A blank type name is skipped only when there are other
                                        // types. A single unnamed type is kept and given the
                                        // family's name below.
                                        if ((types.Size > 1) && (String.IsNullOrEmpty(currFType.Name.Trim())))
                                        {
                                            addType = false;
                                        }

                                            if (addType)
                                            {
                                                oType newType = new oType();

                                                newType.TypeName = currFType.Name;
                                                if (string.IsNullOrEmpty(newType.TypeName.Trim()))
                                                {
                                                    newType.TypeName = newFamily.oFamilyName;
                                                }

                                                newType.Parameters = new List<ParameterData>();


                                                //iterate through all parameters for the family
                                                foreach (object oElement in (rvtDoc.FamilyManager.Parameters))
                                                {
                                                    if (oElement is FamilyParameter)
                                                    {
                                                        FamilyParameter param = oElement as FamilyParameter;

                                                        // Each parameter's value is read for the current
                                                        // type, so the same parameter can hold different
                                                        // text in each type.
                                                        string value = GetFamilyParameters.GetParameterValueAsString(rvtDoc, currFType, param);

                                                        bool parameterIsDouble = false;
                                                        bool parameterIsInstance = param.IsInstance;

                                                        // Only Double storage sets the flag; Integer, String
                                                        // and ElementId storage leave it false.
                                                        if (param.StorageType == StorageType.Double)
                                                        {
                                                            parameterIsDouble = true;
                                                        }

                                                        // Parameters whose value text is empty are left out,
                                                        // so each type lists only parameters that have a
                                                        // value.
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            newType.Parameters.Add(new ParameterData(param.Definition.Name, value, parameterIsInstance, parameterIsDouble));
                                                        }
                                                    }
                                                }

                                                newFamily.Types.Add(newType);

                                            }
                                        }

                                    // Commit first, then close without saving; this discards the
                                    // sketch plane and model lines from the family file.
                                    t1.Commit();
                                    rvtDoc.Close(false);

                                }
                                else
                                {
                                    // rvtDoc is already closed when the template path starts, so a
                                    // later failure finds it closed.
                                    t1.Commit();
                                    rvtDoc.Close(false);

                                    try
                                    {
                                        Family rfaDocFamily = null;
                                        // The copy is deleted after each family on this path, so
                                        // it has to be copied again for the next one.
                                        if (!System.IO.File.Exists(ReadParameters.fullPathTemplateToCopy))
                                        {
                                            System.IO.File.Copy(ReadParameters.rfaTemplatePath, ReadParameters.fullPathTemplateToCopy, true);
                                        }
                                        // The template copy becomes a host document into which the
                                        // family is loaded.
                                        rfaDoc = commandData.Application.Application.OpenDocumentFile(ReadParameters.fullPathTemplateToCopy);


                                        t2 = new Transaction(rfaDoc);

                                        // FailureManager preprocesses failures raised during the
                                        // load. SetClearAfterRollback(true) clears the failures if
                                        // t2 is rolled back.
                                        FailureHandlingOptions failureOptions = t2.GetFailureHandlingOptions();
                                        failureOptions.SetFailuresPreprocessor(new FailureManager());
                                        failureOptions.SetClearAfterRollback(true);
                                        t2.SetFailureHandlingOptions(failureOptions);

                                        t2.Start("Parameters");

                                        
                                        // A "family already exists" dialog raised here is answered
                                        // by the handler.
                                        rfaDoc.LoadFamily(newFamily.oPath, out rfaDocFamily);
                                        t2.Commit();

                                        // EditFamily needs the document to have no open
                                        // transaction, which is why t2 is committed first. It
                                        // returns a separate family document of the loaded family.
                                        rfaDocFamilyEdit = rfaDoc.EditFamily(rfaDocFamily);

                                        FamilyManager manager = rfaDocFamilyEdit.FamilyManager;
                                        
                                            //Utility to get all types for a family
                                            FamilyTypeSet curTypes = rfaDocFamilyEdit.FamilyManager.Types;

                                            foreach (FamilyType currentType in curTypes)
                                            {

                                                bool addType = true;

                                                FamilyType currFType = currentType;

                                                // The same type filter as the direct path: blank
                                                // names are skipped unless the type is the only one.
                                                if ((curTypes.Size > 1) && (String.IsNullOrEmpty(currFType.Name.Trim())))
                                                {
                                                    addType = false;
                                                }

                                                if (addType)
                                                {
                                                    oType newType = new oType();

                                                    newType.TypeName = currFType.Name;

                                                    // A single unnamed type is given the family's name.
                                                    if (string.IsNullOrEmpty(newType.TypeName.Trim()))
                                                    {
                                                        newType.TypeName = newFamily.oFamilyName;
                                                    }

                                                    newType.Parameters = new List<ParameterData>();


                                                    //iterate through all parameters for the family
                                                    foreach (object oElement in (rfaDocFamilyEdit.FamilyManager.Parameters))
                                                    {

                                                        if (oElement is FamilyParameter)
                                                        {
                                                            FamilyParameter param = oElement as FamilyParameter;
                                                            string value = GetFamilyParameters.GetParameterValueAsString(rfaDocFamilyEdit, currFType, param);

                                                            bool parameterIsDouble = false;
                                                            bool parameterIsInstance = param.IsInstance;

                                                            if (param.StorageType == StorageType.Double)
                                                            {
                                                                parameterIsDouble = true;
                                                            }

                                                            // As on the direct path, parameters with empty value
                                                            // text are not stored.
                                                            if (!string.IsNullOrEmpty(value))
                                                            {
                                                                newType.Parameters.Add(new ParameterData(param.Definition.Name, value, parameterIsInstance, parameterIsDouble));
                                                            }
                                                        }
                                                    }

                                                    newFamily.Types.Add(newType);

                                                }
                                            }

                                            // The family document is closed before the template
                                            // document it came from, both without saving.
                                            rfaDocFamilyEdit.Close(false);
                                            rfaDoc.Close(false);

                                        // Deleting the copy here forces a fresh copy for the next
                                        // .txt family.
                                        if (System.IO.File.Exists(ReadParameters.fullPathTemplateToCopy))
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Only a transaction still in Started status is rolled
                                        // back; a committed one is left as it is.
                                        if (t1 != null && t1.GetStatus() == TransactionStatus.Started)
                                        {
                                            t1.RollBack();
                                        }

                                        // When t2 was never created, the failure came before the
                                        // template load. rvtDoc is closed inside its own try
                                        // because it may already be closed.
                                        if (t1 != null && t2 == null)
                                        {
                                            t1.Dispose();
                                            try
                                            {
                                                rvtDoc.Close(false);
                                            }
                                            catch
                                            {

                                            }
                                        }

                                        // Rolls back the template transaction if the failure came
                                        // while it was open.
                                        if (t2 != null && t2.GetStatus() == TransactionStatus.Started)
                                        {
                                            t2.RollBack();
                                        }

                                        // Each close has its own try, since the family document
                                        // may be null and either document may already be closed.
                                        if (t2 != null)
                                        {
                                            t2.Dispose();
                                            try
                                            {
                                                rfaDocFamilyEdit.Close(false);
                                            }
                                            catch
                                            {

                                            }
                                            try
                                            {
                                                rfaDoc.Close(false);
                                            }
                                            catch
                                            {

                                            }
                                        }


                                        // Cancelling here returns without serializing, so
                                        // FamilyParameters.xml keeps its previous contents.
                                        if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                                        {
                                            commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                                            Tallenex.Gui.Forms.Progress.Hide();
                                            try
                                            {
                                                System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                                            }
                                            catch
                                            {

                                            }
                                            return;
                                        }
                                        else
                                        {
                                            // Continuing skips the Add below, so this family is
                                            // missing from the rewritten catalogue.
                                            continue;
                                        }

                                    }

                                }

                                // Reached only when the family was read without an unhandled
                                // exception; this is what j counts.
                                newFamilyCollection.OFamily.Add(newFamily);
                                j++;

                                // A cancel after a family also returns before saving, which
                                // discards every refresh done so far.
                                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                                {
                                    commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                                    try
                                    {
                                        System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                                    }
                                    catch
                                    {

                                    }
                                    Tallenex.Gui.Forms.Progress.Hide();
                                    return;
                                }

                            }
                            catch 
                            {
                                // Handles failures on the direct path and before the template
                                // branch, with the same cleanup order as the inner handler.
                                if (t1 != null && t1.GetStatus() == TransactionStatus.Started)
                                {
                                    t1.RollBack();
                                }

                                if (t1 != null && t2 == null)
                                {
                                    t1.Dispose();
                                    try
                                    {
                                        rvtDoc.Close(false);
                                    }
                                    catch
                                    {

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
                                        rfaDocFamilyEdit.Close(false);
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        rfaDoc.Close(false);
                                    }
                                    catch
                                    {

                                    }
                                }


                                // As in the inner handler, a cancel returns without saving, and
                                // otherwise the failed family is dropped.
                                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                                {
                                    commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                                    Tallenex.Gui.Forms.Progress.Hide();
                                    try
                                    {
                                        System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                                    }
                                    catch
                                    {

                                    }
                                    return;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // The original entry is carried over unchanged, including its image
                            // paths and stored date.
                            if (System.IO.File.Exists(originalFamilyCollection.OFamily[i].oPath))
                            {
                                newFamilyCollection.OFamily.Add(originalFamilyCollection.OFamily[i]);
                            }

                            // A cancel here also returns without writing the catalogue.
                            if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                            {

                                commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                                try
                                {
                                    System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                                }
                                catch
                                {

                                }
                                Tallenex.Gui.Forms.Progress.Hide();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Families whose file is missing are not copied into the new collection.
                        continue;
                    }
                }

                
                // The handler is removed before saving, so dialogs raised after this run are no
                // longer answered automatically.
                commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                try
                {
                    // The new collection replaces the old file, holding refreshed and carried-over
                    // entries; dropped families are gone from it.
                    ApplicationData.SerializeXml(newFamilyCollection, "FamilyParameters.xml");
                }
                catch (Exception exce)
                {
                    // The error text is shown, the template copy is removed and the method returns
                    // before the success message.
                    System.Windows.Forms.MessageBox.Show(exce.Message);
                    try
                    {
                        System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                    }
                    catch
                    {

                    }
                    Tallenex.Gui.Forms.Progress.Hide();
                    return;
                }

                // Deletion errors are ignored; a copy left on disk is removed at add-in shutdown
                // if it still exists.
                try
                {
                    System.IO.File.Delete(ReadParameters.fullPathTemplateToCopy);
                }
                catch
                {

                }
                Tallenex.Gui.Forms.Progress.Hide();
                // For example "3/10" followed by the localized success text.
                System.Windows.Forms.MessageBox.Show(j.ToString() + "/" + number.ToString() + Tallenex.Mui.Localization.GetString("msgElementsWereUpdatedSuccessfully"));

            }
            else
            {
                // Nothing was opened or copied on this path, so only the handler needs removing.
                commandData.Application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);
                System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("msgNoData"));
                return;
            }
        }

        /// <summary>
        /// Dialogs that are not task dialogs make the cast yield null and pass through unanswered.
        /// </summary>
        static void Application_DialogBoxShowing(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs e)
        {
            Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs taskDialog = e as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;
            string dialogText = string.Empty;

            if (taskDialog != null)
            {
                // The ids are matched exactly and case-sensitively; any other task dialog is left
                // for the user.
                bool resetPrintSetting = taskDialog.DialogId.Equals("TaskDialog_Printing_Setting_Changed_For_Shaded_Views");

                bool resetFamilyAlreadyExists = taskDialog.DialogId.Equals("TaskDialog_Family_Already_Exists");


                if (resetPrintSetting)
                {
                    // Answers Yes to the dialog about print settings changed for shaded views.
                    taskDialog.OverrideResult((int)TaskDialogResult.Yes);
                }

                if (resetFamilyAlreadyExists)
                {
                    // Picks the dialog's second command link when a loaded family already exists
                    // in the document.
                    taskDialog.OverrideResult((int)TaskDialogResult.CommandLink2);
                }
            }
        }
    }
}
