/*
 * Turns family instances of a pipe or duct category into native Revit pipes or ducts.
 * InsertMepCurves asks whether the source elements should be deleted. It then converts the current
 * selection in one transaction with a progress window or, when nothing is selected, prompts for
 * one instance at a time with a transaction per pick. IfcGeometry supplies each element's end
 * points, shape and sizes. A pipe or duct type is chosen by matching its Model parameter against
 * the IfcShapeNames lists, and the new curve is created, sized and moved to a level found from its
 * start elevation. Configure edits the shared ConstantsIfc rule set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Resources.ML;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.IFC
{
    public class IfcInsertElements
    {
        /// <summary>
        /// Kept so the selection helpers can read the current selection and prompt in the active
        /// view.
        /// </summary>
        ExternalCommandData _commandData;
        /// <summary>
        /// Taken once from the active UI document; all element creation, transactions and unit
        /// checks run against it.
        /// </summary>
        Document _document;

        public IfcInsertElements(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Casts the stored category to BuiltInCategory and sends it to the pipe or duct builder.
        /// Any other category leaves ok false, so nothing is created and the caller treats it as a
        /// failure. Exceptions are logged and also give false.
        /// </summary>
        public bool InsertMepCurve(InsertElementData insertElementData)
        {
            try
            {
                bool ok = false;

                switch ((BuiltInCategory)insertElementData.Category)
                {
                    case BuiltInCategory.OST_PipeCurves:
                        ok = InsertPipe(insertElementData);
                        break;
                    case BuiltInCategory.OST_DuctCurves:
                        ok = InsertDuct(insertElementData);
                        break;
                }

                return ok;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" InsertMepCurve(InsertElementData insertElementData)  ", exception);
                return false;
            }
        }
        
        /// <summary>
        /// Must run inside an open transaction, because it modifies the document; both callers open
        /// one first. It returns false with an error box when no pipe type matches the shape or
        /// when NewPipe returns null, and it returns false silently on an exception.
        /// </summary>
        private bool InsertPipe(InsertElementData insertElementData)
        {
            try
            {
                PipeType pipeType = GetPipeType(insertElementData.Shape);
                if (pipeType == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Ifc.message001), MessageBoxIcon.Error);
                    return false;
                }

                Pipe pipe = _document.Create.NewPipe(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, pipeType);
                if (pipe == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Ifc.message002), MessageBoxIcon.Error);
                    return false;
                }

                // The pipe is handled as an MEPCurve so that one sizing and level routine serves
                // pipes and ducts alike.
                MEPCurve mepCurve = (MEPCurve)pipe;

                ChangeParameters(ref mepCurve, insertElementData);

                return true;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" InsertPipe(InsertElementData insertElementData)  ", exception);
            }

            return false;
        }

        /// <summary>
        /// Returns the first PipeType, in collector order, whose Model value maps to the requested
        /// shape, or null when none matches or an exception is logged. Because names from the pipe
        /// list map to Round, a Round request can also be met by a type whose name appears in a
        /// round duct list.
        /// </summary>
        private PipeType GetPipeType(Shape shape)
        {
            try
            {
                List<Element> list = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(PipeType));
                PipeType res = null;
                foreach (Element el in list)
                {
                    PipeType type = el as PipeType;

                    if (type != null && GetMEPCurveTypeShape(type) == shape)
                    {
                        res = type;
                        break;
                    }
                }
                return res;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" GetPipeType(Shape shape)  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Mirrors InsertPipe for ducts, with its own error messages for a missing duct type and
        /// for a failed NewDuct call.
        /// </summary>
        private bool InsertDuct(InsertElementData insertElementData)
        {
            try
            {
                DuctType ductType = GetDuctType( insertElementData.Shape );
                if (ductType == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Ifc.message003), MessageBoxIcon.Error);
                    return false;
                }

                Duct duct = _document.Create.NewDuct(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, ductType);
                if (duct == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Ifc.message004), MessageBoxIcon.Error);
                    return false;
                }

                MEPCurve mepCurve = (MEPCurve)duct;

                ChangeParameters(ref mepCurve, insertElementData);

                return true;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" InsertDuct(InsertElementData insertElementData)  ", exception);
            }

            return false;
        }

        /// <summary>
        /// Writes the sizes for the shape and then reassigns the reference level. Rectangular sets
        /// width from Dimention1 and height from Dimention0. Round writes Dimention0 to both the
        /// curve and pipe diameter parameters so one call covers ducts and pipes. Oval and
        /// Undefined write no size. With refresh left at its default of false, as every caller here
        /// does, no regeneration happens between steps. An exception is only logged, so sizes
        /// already written stay on the element.
        /// </summary>
        private void ChangeParameters(ref MEPCurve mepCurve, InsertElementData insertElementData,bool refresh=false)
        {
            try
            {
                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }

                switch (insertElementData.Shape)
                {
                    case Shape.Rectangular:
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM, insertElementData.Dimention1);
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, insertElementData.Dimention0);
                        break;
                    case Shape.Round:
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, insertElementData.Dimention0);
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, insertElementData.Dimention0);
                        break;
                }

                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }

                // The level comes from the Z of end point 0 of the location curve, after sizing.
                Curve locationCurve = MyGeometry.GetLocationCurveCurve(mepCurve);
                XYZ unknown = MyGeometry.GetEndPoint(locationCurve, 0);

                Level newLevel = LevelUtil.GetLevelByElevation(unknown.Z, true, _document, true);
                // Levels are compared by name, and ReferenceLevel is assigned only when the names
                // differ.
                if (newLevel.Name != mepCurve.ReferenceLevel.Name)
                {
                    mepCurve.ReferenceLevel = newLevel;
                }

                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" ChangeParameters(ref MEPCurve duct, InsertElementData insertElementData)  ", exception);
            }
        }

        /// <summary>
        /// Same search as GetPipeType over DuctType elements. The first duct type whose Model value
        /// maps to the shape wins, and null is returned when none does.
        /// </summary>
        private DuctType GetDuctType(Shape shape)
        {
            try
            {
                List<Element> list = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(DuctType));
                DuctType res = null;
                foreach (Element el in list)
                {
                    DuctType type = el as DuctType;

                    if (type != null && GetMEPCurveTypeShape(type) == shape)
                    {
                        res = type;
                        break;
                    }
                }
                return res;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" GetDuctType(Shape shape)  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Reads the type's Model parameter and checks the lists in a fixed order: rectangular
        /// duct, round duct, oval duct, then pipe types. The first list containing the exact string
        /// decides, and a pipe-list match counts as Round. For example, a value listed under both
        /// rectangular duct and pipe types returns Rectangular. No match, or a logged exception,
        /// gives Undefined.
        /// </summary>
        private Shape GetMEPCurveTypeShape(MEPCurveType type)
        {
            try
            {
                Shape res = Shape.Undefined;
                string parameterValue = type.GetParameterValueString(BuiltInParameter.ALL_MODEL_MODEL);

                foreach (string duct in StringUtilities.GetParsedStringData(IfcShapeNames.RectangularDuct))
                {
                    if (duct == parameterValue)
                    {
                        return Shape.Rectangular;
                    }
                }

                foreach (string duct in StringUtilities.GetParsedStringData(IfcShapeNames.RoundDuct))
                {
                    if (duct == parameterValue)
                    {
                        return Shape.Round;
                    }
                }

                foreach (string duct in StringUtilities.GetParsedStringData(IfcShapeNames.OvalDuct))
                {
                    if (duct == parameterValue)
                    {
                        return Shape.Oval;
                    }
                }

                foreach (string pipe in StringUtilities.GetParsedStringData(IfcShapeNames.PipeTypes))
                {
                    if (pipe == parameterValue)
                    {
                        res = Shape.Round;
                        break;
                    }
                }

                return res;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" GetMEPCurveTypeShape(MEPCurveType type)  ", exception);
            }

            return Shape.Undefined;
        }

        /// <summary>
        /// Yes in the first prompt means each source element is deleted after its curve is created,
        /// No keeps the sources, and Cancel returns Cancelled before anything is touched.
        /// </summary>
        public Result InsertMepCurves( BuiltInCategory category, string transactionName)
        {
            try
            {
                bool deleteSelectedElements = false;

                DialogResult res = MessageBoxUtilities.ShowTextYesNoCancel(ML.GetString(Resources.ML.Ifc.messageDeleteElements));
                if (res == DialogResult.Cancel)
                {
                    return Result.Cancelled;
                }
                else if (res == DialogResult.Yes)
                {
                    deleteSelectedElements = true;
                }

                // Only FamilyInstance elements of the given category are taken from the current
                // selection.
                List<Element> list = ElementInfoCS.GetElementsSelected(_commandData, category, typeof(FamilyInstance));
                if (list.Count == 0)
                {
                    #region Ask to select element
                    // Runs only when nothing was selected and leaves only by a return, so the
                    // batch code below runs only for a non-empty selection. Each pass opens its
                    // own transaction. Ending the pick, which gives null, returns Succeeded, and a
                    // conversion that fails returns Cancelled. A good pick is committed and the
                    // loop prompts again, so several elements can be converted one by one. An
                    // exception in a pass rolls back that pass and the prompt repeats.
                    while (true)
                    {
                        Transaction transactionSelect = InitTransaction(transactionName);
                        try
                        {
                            // The filter limits picking to the command's category.
                            IfcFilter isInsulation = new IfcFilter(new BuiltInCategory[] { category }, false);
                            string text = Localization.GetString("globalCaptionSelectElement");

                            Element elTemp = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, isInsulation, text, true);
                            if (elTemp == null)
                            {
                                transactionSelect.RollBack();
                                return Result.Succeeded;
                            }
                            // Picks that are not family instances are ignored and the prompt
                            // repeats. The transaction opened for that pass is rolled back before
                            // continuing.
                            FamilyInstance familyInstance = elTemp as FamilyInstance;
                            if (familyInstance == null)
                            {
                                transactionSelect.RollBack();
                                continue;
                            }

                            if (!InsertMepCurve(deleteSelectedElements, elTemp, category))
                            {
                                transactionSelect.RollBack();
                                return Result.Cancelled;
                            }

                            transactionSelect.Commit();
                            // After Commit, a transaction that still ends up rolled back makes
                            // CheckTransaction report the unit settings; when that check fails,
                            // the command stops with Cancelled.
                            if (!CheckTransaction(ref transactionSelect))
                            {
                                return Result.Cancelled;
                            }

                        }
                        catch
                        {
                            transactionSelect.RollBack();
                        }
                    }
                    #endregion
                }

                // Create a new progress forms
                ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));

                // countAll drives the progress bar, countCur is the shown position, and countOk
                // counts only the elements actually converted, which excludes skipped ones.
                int countAll = list.Count;
                int countCur = 0;

                Progress.ProgressInit(countAll);
                Progress.ShowCancelButton();

                // One transaction covers the whole batch, so any rollback below also undoes every
                // curve created and every source deleted earlier in the loop.
                Transaction transaction = InitTransaction(transactionName);

                try
                {
                    int countOk = 0;
                    foreach (Element el in list)
                    {
                        try
                        {
                            countCur++;

                            Progress.ProgressNext();
                            Progress.SetComment(countCur.ToString() + "  /  " + countAll.ToString());

                            // Instances that IfcGeometry reports as already containing an MEP
                            // curve of this category are skipped and do not add to countOk.
                            if (IfcGeometry.ContainsMepCurve(el as FamilyInstance,category))
                            {
                                continue;
                            }

                            // A single element that cannot be converted rolls back the entire
                            // batch and returns Cancelled. An exception thrown for one element is
                            // swallowed by the empty catch, and the loop moves on to the next
                            // element.
                            bool ok = InsertMepCurve(deleteSelectedElements, el, category);
                            if (!ok)
                            {
                                transaction.RollBack();
                                return Result.Cancelled;
                            }

                            countOk++;

                            // Cancellation is checked after each converted element and, when set,
                            // discards the whole batch.
                            if (Progress.WasTerminatedByUser)
                            {
                                transaction.RollBack();
                                return Result.Cancelled;
                            }
                        }
                        catch
                        {
                        }
                    }

                    Progress.ProgressMargue();
                    transaction.Commit();

                    // When the committed transaction ended rolled back but the unit check passes,
                    // CheckTransaction still returns true. In that case the count message below is
                    // shown and Succeeded is returned.
                    if (!CheckTransaction(ref transaction))
                    {
                        return Result.Cancelled;
                    }

                    string name = Utilities.Utilities.GetLabelFor(_document, category);
                    // The message reports countOk together with the category's display label.
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageElementsOfCategoryProceeded", new object[] { countOk.ToString(), name }), MessageBoxIcon.Information);
                    return Result.Succeeded;
                }
                catch
                {
                    // Rolls back after an unexpected batch error; a failing rollback is ignored,
                    // and control falls through to return Cancelled.
                    try
                    {
                        transaction.RollBack();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" InsertMepCurves(BuiltInCategory category)  ", exception, this);
            }

            return Result.Cancelled;
        }

        /// <summary>
        /// Every transaction here gets IfcInsertElementsFailuresPreprocessor to handle posted
        /// failures and clear-after-rollback on its failure options, and it is already started on
        /// return, so the caller must commit or roll it back. An exception is logged and null is
        /// returned.
        /// </summary>
        private Transaction InitTransaction(string transactionName)
        {
            try
            {
                Transaction transaction = new Transaction(_document, transactionName);
                FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new IfcInsertElementsFailuresPreprocessor());
                failOpt.SetClearAfterRollback(true);

                transaction.SetFailureHandlingOptions(failOpt);
                transaction.Start();

                return transaction;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }

            return null;
        }

        /// <summary>
        /// Returns true unless the transaction status is RolledBack and the unit check fails; an
        /// exception gives false.
        /// </summary>
        private bool CheckTransaction(ref Transaction tr)
        {
            try
            {
                if (tr.GetStatus() == TransactionStatus.RolledBack)
                {
                    #region CheckSettings
                    // Ckeck settim handling units

                    Units currentUnits = _document.GetUnits();
                    FormatOptions formatOptions = null;
                    FormatOptions formatOptions1 = null;
                    // The size format options are read in their own try so that a failure to get
                    // either one leads to the messageWrongSize error instead of the outer catch.
                    try
                    {
                        formatOptions = currentUnits.GetFormatOptions(UnitType.UT_PipeSize);
                        formatOptions1 = currentUnits.GetFormatOptions(UnitType.UT_HVAC_DuctSize);
                    }
                    catch
                    {
                    }

                    if (formatOptions == null || formatOptions1 == null)
                    {
                        MessageBoxUtilities.ShowMessage1(ML.GetString(Ifc.messageWrongSize), MessageBoxIcon.Error);
                        return false;
                    }

                    string message = string.Empty;

                    // Each mismatch appends its own text: metric needs millimetres for pipe size
                    // and for duct size, while imperial needs decimal or fractional inches for
                    // pipe size and millimetres or decimal inches for duct size. Any other display
                    // unit system adds nothing, so the method returns true.
                    switch (_document.DisplayUnitSystem)
                    {
                        case DisplayUnit.METRIC:
                            if (formatOptions.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                message += ML.GetString(Ifc.message005);
                            }
                            if (formatOptions1.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                message += ML.GetString(Ifc.message006);
                            }
                            break;
                        case DisplayUnit.IMPERIAL:
                            if (formatOptions.DisplayUnits != DisplayUnitType.DUT_DECIMAL_INCHES && formatOptions.DisplayUnits != DisplayUnitType.DUT_FRACTIONAL_INCHES)
                            {
                                message += ML.GetString(Ifc.message007);
                            }
                            if (formatOptions1.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS && formatOptions1.DisplayUnits != DisplayUnitType.DUT_DECIMAL_INCHES)
                            {
                                message += ML.GetString(Ifc.message008);
                            }
                            break;
                        default:
                            break;
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        // The message009 text is placed in front only when at least one mismatch
                        // was found, and the combined text is shown in one error box.
                        message = ML.GetString(Ifc.message009) + message;
                        MessageBoxUtilities.ShowMessage1(message, MessageBoxIcon.Error);
                        return false;
                    }
                    #endregion
                }

                return true;
            }
            catch ( Exception exception) 
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }

            return false;
        }

        /// <summary>
        /// Converts one source element. It returns false without a message when IfcGeometry gives
        /// no data or no location points, and that false makes both callers abort. The source is
        /// deleted only after its curve was created and only when the user chose deletion; an
        /// exception is logged and returns false.
        /// </summary>
        private bool InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)
        {
            try
            {
                bool ok = false;
                InsertElementData insertElementData = IfcGeometry.GetInsertElementData(el, category, true);
                if (insertElementData != null && insertElementData.LocationPoints != null)
                {
                    ok = InsertMepCurve(insertElementData);

                    if (ok && deleteSelectedElements)
                    {
                        el.DeleteElement();
                    }
                }

                return ok;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)  ", exception);
            }

            return false;
        }

        /// <summary>
        /// Starts from the shared ConstantsIfc.ParameterSet and falls back to a default built for
        /// this document when that set is null. Only an OK result stores the edited set back. The
        /// method returns Result.Cancelled whatever the dialog result.
        /// </summary>
        public Result Configure(string transactionName)
        {
            RuleParameterSet set = ConstantsIfc.ParameterSet;
            if (set == null)
            {
                set = ConstantsIfc.InitDefault(_document);
            }

            FormRuleParameters dlg = new FormRuleParameters(set, transactionName, false, _document);
            dlg.ShowDialog();

            if (dlg.DialogResult == DialogResult.OK)
            {
                ConstantsIfc.ParameterSet = dlg.ParameterSet;
            }

            return Result.Cancelled;
        }
    }
}
