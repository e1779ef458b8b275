/*
 * Turns selected placeholder family instances into pipe or duct runs. InsertMepCurves works one of
 * two ways: if elements of the category are already selected, it converts them all in one
 * transaction; if none are, it lets the user pick elements one at a time, each in its own
 * transaction. For each element, IfcGeometry supplies an InsertElementData holding end points,
 * shape and sizes. InsertMepCurve(InsertElementData) then finds a pipe or duct type whose size
 * table matches that shape, creates the run, and writes its sizes and reference level. After each
 * commit, CheckTransaction compares the project's length and pipe-size units with the display unit
 * system and can cancel the command. Configure separately edits the shared rule parameter set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;
using MB = Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.IFC
{
    /// <summary>
    /// Converts selected imported placeholder family instances into pipe or duct runs of matching
    /// shape and size, and holds the unit-settings check and the rule-configuration entry point.
    /// </summary>
    public class IfcInsertElements
    {
        /// <summary>
        /// _commandData is kept for the selection prompt and for reading the current selection;
        /// _document is used for every type lookup, element creation and transaction in this class.
        /// </summary>
        UI.ExternalCommandData _commandData;
        Document _document;
        public IfcInsertElements(UI.ExternalCommandData commandData)
        {
            _commandData = commandData;
            // The document is captured once here, so this instance keeps working on the document
            // that was active when it was constructed.
            _document = commandData.Application.ActiveUIDocument.Document;
        }
        //============================================================================
        /// <summary>
        /// Vlozi do projektu duct nebo pipe
        /// </summary>
        /// <returns>true=success</returns>
        public bool InsertMepCurve(InsertElementData insertElementData)
        {
            // Dispatches on the category alone. Any category other than pipe or duct curves leaves
            // ret false, which the callers treat as a failed insert and answer with a rollback.
            try
            {
                bool ret = false;
                switch (insertElementData.Category)
                {
                    case BuiltInCategory.OST_PipeCurves:
                        ret = InsertPipe(insertElementData);
                        break;
                    case BuiltInCategory.OST_DuctCurves:
                        ret = InsertDuct(insertElementData);
                        break;
                }

                return ret;
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and turned into false, so callers cannot tell them apart
                // from a missing type or a failed creation.
                DebugUtilities.WriteLine(" InsertMepCurve(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }
        //============================================================================
        private bool InsertPipe(InsertElementData insertElementData)
        {
            try
            {
                // Picks the first pipe type whose size table maps to the requested shape, so the
                // type order in the document decides which type is used.
                PipeType type = GetPipeType(insertElementData.Shape);

                // GetPipeType returns null in two cases: when no pipe type matches the shape, and
                // when the search itself threw.
                if (type == null)
                {
                    MessageBoxUtilities.ShowMessage1(Resources.ML.ML.GetString(Resources.ML.Ifc.message001), MessageBoxIcon.Error);
                    return false;
                }
                // The run goes straight from Point0 to Point1, so its direction follows the order
                // of the points in InsertElementData.
                Pipe pipe = _document.Create.NewPipe(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, type);
                if (pipe == null)
                {
                    MessageBoxUtilities.ShowMessage1(Resources.ML.ML.GetString(Resources.ML.Ifc.message002), MessageBoxIcon.Error);
                    return false;
                }
                // The pipe is copied into an MEPCurve local because a C# ref argument must have
                // exactly the parameter's declared type.
                MEPCurve mepCurve = pipe;
                // The new pipe gets the placeholder's size and a reference level matching its
                // start point.
                ChangeParameters(ref mepCurve, insertElementData);
                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" InsertPipe(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }
        //============================================================================
        private PipeType GetPipeType(Shape shape)
        {
            try
            {
                // Every pipe type in the document is scanned. The loop stops at the first type
                // whose size table classifies as the requested shape and returns null when none
                // does.
                List<Element> list = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(PipeType));

                PipeType type = null;

                foreach (Element el in list)
                {
                    PipeType pType = el as PipeType;
                    // A request whose shape is Undefined can match too: it takes the first type
                    // whose size table appears in none of the name lists, or whose classification
                    // threw.
                    if (pType != null && GetMEPCurveTypeShape(pType) == shape)
                    {
                        type = pType;
                        break;
                    }
                }

                return type;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetPipeType(Shape shape)  ", ex);
            }
            return null;
        }
        //============================================================================
        private bool InsertDuct(InsertElementData insertElementData)
        {
            // Like InsertPipe, but failures show the duct-specific messages.
            try
            {
                // GetDuctType uses the same first-match rule as GetPipeType, so the order of duct
                // types in the document decides the result.
                DuctType type = GetDuctType(insertElementData.Shape);

                if (type == null)
                {
                    MessageBoxUtilities.ShowMessage1(Resources.ML.ML.GetString(Resources.ML.Ifc.message003), MessageBoxIcon.Error);
                    return false;
                }

                Duct duct = _document.Create.NewDuct(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, type);
                if (duct == null)
                {
                    MessageBoxUtilities.ShowMessage1(Resources.ML.ML.GetString(Resources.ML.Ifc.message004), MessageBoxIcon.Error);
                    return false;
                }
                MEPCurve mepCurve = duct;
                ChangeParameters(ref mepCurve, insertElementData);
                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" InsertDuct(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }
        //============================================================================
        private void ChangeParameters(ref MEPCurve mepCurve, InsertElementData insertElementData, bool refresh = false)
        {
            try
            {
                // When refresh is set, the document is regenerated and the active view refreshed
                // three times: before sizing, after sizing and after the level change. Both
                // callers use the default false, so none of these refreshes run.
                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }
                switch (insertElementData.Shape)
                {
                    case Shape.Rectangular:
                        // Oval shapes fall through with no size written, so they keep their type's
                        // default size.
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM, insertElementData.Dimention1);
                        // Width comes from Dimention1 and height from Dimention0, so the order of
                        // the two sizes matters. For example, Dimention0 = 200 and Dimention1 =
                        // 400 give a section 400 wide and 200 high.
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, insertElementData.Dimention0);
                        break;
                    case Shape.Round:
                        // A round section uses only Dimention0 as its diameter; Dimention1 is
                        // ignored.
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, insertElementData.Dimention0);
                        // Both diameter parameters are set because duct and pipe use different
                        // built-in parameters; only the one the element has can take a value.
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, insertElementData.Dimention0);
                        break;
                }

                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }
                // The level is taken from the elevation of the curve's first end point, so a
                // sloped run gets the level of its start.
                Autodesk.Revit.DB.Curve curve = MyGeometry.GetLocationCurveCurve(mepCurve);
                XYZ point = MyGeometry.GetEndPoint(curve, 0);
                // If no level comes back, reading level.Name throws, and the catch below logs it.
                // The sizes are already written, but the reference level stays unchanged.
                Level level = LevelUtil.GetLevelByElevation(point.Z, true, _document, true);
                // Levels are compared by name, and the level is reassigned only when the names
                // differ.
                if(level.Name != mepCurve.ReferenceLevel.Name)
                    mepCurve.ReferenceLevel = level;

                if (refresh)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
                }
            }
            catch (System.Exception ex)
            {
                // Failures here are only logged. InsertPipe and InsertDuct still return true, so
                // an unset size or level does not stop the insert or trigger a rollback.
                DebugUtilities.WriteLine(" ChangeParameters(ref MEPCurve duct, InsertElementData insertElementData)  ", ex);
            }
        }
        //============================================================================
        private DuctType GetDuctType(Shape shape)
        {
            try
            {
                // Same first-match search as GetPipeType, run over duct types.
                List<Element> list = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(DuctType));

                DuctType type = null;

                foreach (Element el in list)
                {
                    DuctType dType = el as DuctType;
                    if (dType != null && GetMEPCurveTypeShape(dType) == shape)
                    {
                        type = dType;
                        break;
                    }
                }

                return type;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetDuctType(Shape shape)  ", ex);
            }
            return null;
        }
        //=========================================================================
        /// <summary>
        /// Vraci tvar pipe nebo duct 
        /// </summary>
        private Shape GetMEPCurveTypeShape(MEPCurveType type)
        {
            try
            {
                Shape shape = Shape.Undefined;
                // The type is classified only by the name of its size-calculator table. That name
                // is compared for exact string equality with the entries of each parsed name list.
                string defSizeTable = ElementInfoCS.GetParameterValueString(type, BuiltInParameter.RBS_CALCULATOR_SIZE_TABLE_PARAM);
                // The lists are tried in a fixed order: rectangular, round, oval, then pipe names.
                // The first hit wins, so a table name that appears in two lists takes the earlier
                // shape.
                string[] tableStrings = StringUtilities.GetParsedStringData(IfcShapeNames.RectangularDuct);
                foreach (string s in tableStrings)
                {
                    if (s == defSizeTable)
                    {
                        shape = Shape.Rectangular;
                        break;
                    }
                }

                if (shape == Shape.Undefined)
                {
                    tableStrings = StringUtilities.GetParsedStringData(IfcShapeNames.RoundDuct);
                    foreach (string s in tableStrings)
                    {
                        if (s == defSizeTable)
                        {
                            shape = Shape.Round;
                            break;
                        }
                    }
                }

                if (shape == Shape.Undefined)
                {
                    tableStrings = StringUtilities.GetParsedStringData(IfcShapeNames.OvalDuct);
                    foreach (string s in tableStrings)
                    {
                        if (s == defSizeTable)
                        {
                            shape = Shape.Oval;
                            break;
                        }
                    }
                }

                if (shape == Shape.Undefined)
                {
                    tableStrings = StringUtilities.GetParsedStringData(IfcShapeNames.PipeTypes);
                    foreach (string s in tableStrings)
                    {
                        if (s == defSizeTable)
                        {
                            // Pipe types are always round, so a match on the pipe list also maps
                            // to Round.
                            shape = Shape.Round;
                            break;
                        }
                    }
                }

                // A table name found in none of the lists stays Undefined.
                return shape;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetMEPCurveTypeShape(MEPCurveType type)  ", ex);
            }
            // An exception also yields Undefined, so such a type can still satisfy a request whose
            // shape is Undefined.
            return Shape.Undefined;
        }
        //============================================================================
        public UI.Result InsertMepCurves(BuiltInCategory category, string transactionName)
        {
            try
            {
                bool deleteSelectedElements = false;
                // The delete prompt comes first, so cancelling it leaves the document untouched.
                DialogResult dr = MessageBoxUtilities.ShowTextYesNoCancel(Resources.ML.ML.GetString(Resources.ML.Ifc.messageDeleteElements));
                if (dr == DialogResult.Cancel)
                {
                    return UI.Result.Cancelled;
                }
                // Yes means each placeholder is deleted once its run has been created; No keeps
                // every placeholder in the model.
                if (dr == DialogResult.Yes)
                {
                    deleteSelectedElements = true;
                }

                // The selection is narrowed to family instances of the requested category. When
                // nothing remains, the interactive pick loop runs instead. The batch code below is
                // reached only with a non-empty selection, because the loop leaves only through a
                // return.
                List<Element> elementsSelected = ElementInfoCS.GetElementsSelected(_commandData, category, typeof(FamilyInstance));
                if (elementsSelected.Count == 0)
                {
                    Transaction transactionCheck = null;
                    // The loop ends only when the user stops picking, which counts as success, or
                    // when an insert or unit check fails. A pick that throws is rolled back and
                    // the loop goes on to the next pick.
                    while (true)
                    {
                        // A new transaction is started for every pick, so each converted element
                        // is committed separately from the others.
                        transactionCheck = InitTransaction(transactionName);                        
                        try
                        {
                            // The selection filter is built from the single requested category.
                            IfcFilter ifcFilter = new IfcFilter(new BuiltInCategory[] { category }, false);
                            string pm = MB.Localization.GetString("globalCaptionSelectElement");
                            Element el = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, ifcFilter, pm, true);
                            // Rolling back the unused transaction before returning ensures no
                            // transaction is left open when the command ends.
                            if (el == null)
                            {
                                transactionCheck.RollBack();
                                return UI.Result.Succeeded;
                            }

                            FamilyInstance fi = el as FamilyInstance;
                            if (fi == null)
                            {
                                // A picked element that is not a FamilyInstance is skipped, and
                                // its transaction is rolled back before the next pass starts a
                                // new one.
                                transactionCheck.RollBack();
                                continue;
                            }
                            // Unlike the batch loop below, this path makes no ContainsMepCurve
                            // check before inserting.
                            if (!InsertMepCurve(deleteSelectedElements, fi, category))
                            {
                                // A failed insert rolls back only this pick. Runs from earlier
                                // picks were already committed and stay in the model.
                                transactionCheck.RollBack();
                                return UI.Result.Cancelled;
                            }
                            transactionCheck.Commit();
                            // Units are checked after commit, so the element stays in the model
                            // even if this check then cancels the command.
                            if (!CheckTransaction(ref transactionCheck))
                                return UI.Result.Cancelled;
                        }
                        catch
                        {
                            transactionCheck.RollBack();
                            
                        }
                        
                    }
                }                
                // In the batch path, one progress window and one transaction cover the whole
                // selection. A failed insert or a user cancel therefore undoes every run created
                // so far, and restores any deleted placeholders.
                Tallenex.Revit.LorroZo.Utilities.ProgressUtilities.Show(MB.Localization.GetString("globalCaptionProceedingData"));
                int cnt = elementsSelected.Count;
                int i = 0;
                // The progress bar gets one step per selected element, matching the cnt shown in
                // the comment text.
                Gui.Forms.Progress.ProgressInit(cnt);
                Gui.Forms.Progress.ShowCancelButton();
                Transaction tr = InitTransaction(transactionName);
                try
                {
                    int elementIndex = 0;
                    foreach (Element el in elementsSelected)
                    {
                        // An exception for one element is swallowed. That element is skipped, and
                        // the loop continues inside the same transaction.
                        try
                        {
                            i++;
                            Gui.Forms.Progress.ProgressNext();
                            // Progress advances before the skip check, so skipped placeholders
                            // still move the bar and the i / cnt counter. For example, with 5
                            // selected and 2 skipped, the text still reaches 5 / 5.
                            Gui.Forms.Progress.SetComment(i.ToString() + "  /  " + cnt.ToString());                             
                            // Placeholders that already contain a curve of this category are
                            // skipped, so running the command twice does not create duplicates;
                            // skipped elements are not counted.
                            if (IfcGeometry.ContainsMepCurve(el as FamilyInstance, category))
                                continue;
                            
                            // The same single-element routine as the pick loop is used, with its
                            // delete step running inside this shared transaction.
                            bool inserted = InsertMepCurve(deleteSelectedElements, el, category);
                            if (!inserted)
                            {
                                tr.RollBack();
                                return UI.Result.Cancelled;
                            }
                            else
                            {
                                elementIndex++;
                            }

                            // Cancel is checked after each element, so the element in progress is
                            // finished before the whole batch rolls back.
                            if (Gui.Forms.Progress.WasTerminatedByUser)
                            {
                                tr.RollBack();
                                return UI.Result.Cancelled;
                            }
                        }
                        catch
                        {
                        }
                    }
                    Gui.Forms.Progress.ProgressMargue();
                    // As in the pick loop, a failed unit check after this commit returns Cancelled
                    // while the new runs stay committed.
                    tr.Commit();
                    
                    if (!CheckTransaction(ref tr))
                        return UI.Result.Cancelled;

                    // The category's display label is used in the summary message.
                    string categName = Utilities.Utilities.GetLabelFor(_document, category);
                    // The reported count covers only newly created curves, not skipped elements.
                    MessageBoxUtilities.ShowMessage1(MB.Localization.GetString("messageElementsOfCategoryProceeded", elementIndex.ToString(), categName), MessageBoxIcon.Information);
                    return UI.Result.Succeeded;
                }
                catch
                {
                    // RollBack is guarded itself, since the transaction may already be committed
                    // or rolled back when the exception arrives. The method then falls through and
                    // returns Cancelled.
                    try
                    {
                        tr.RollBack();
                    }
                    catch
                    {
                    }
                }
            }
            //============================================================================
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" InsertMepCurves(BuiltInCategory category)  ", ex, this);
            }
            // Every path that ends in an exception reaches this line and reports Cancelled.
            return UI.Result.Cancelled;
        }
        //============================================================================
        private Transaction InitTransaction(string transactionName)
        {
            try
            {
                // Each transaction gets an IfcInsertElementsFailuresPreprocessor, which handles
                // failures raised on commit. Failure messages are cleared after a rollback.
                Transaction transaction = new Transaction(_document, transactionName);
                FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
                failureOptions.SetFailuresPreprocessor(new IfcInsertElementsFailuresPreprocessor());
                failureOptions.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(failureOptions);
                // The transaction is returned already started, so the caller must Commit or
                // RollBack it. On error, null is returned instead.
                transaction.Start();
                return transaction;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        //============================================================================
        /// <returns>true=proceeded</returns>
        private bool CheckTransaction(ref Transaction tr)
        {
            try
            {
                // Only a committed transaction is checked. Any other status skips the unit test
                // and returns true.
                if (tr.GetStatus() == TransactionStatus.Committed)
                {
                    ProjectUnit projectUnit = _document.ProjectUnit;
                    FormatOptions lengthFormatOptions = null;
                    FormatOptions sizeFormatOptions = null;

                    try
                    {
                        // The pipe-size format options are also checked when the command is
                        // inserting ducts.
                        lengthFormatOptions = projectUnit.get_FormatOptions(UnitType.UT_Length);
                        sizeFormatOptions = projectUnit.get_FormatOptions(UnitType.UT_PipeSize);
                    }
                    catch { }

                    // If reading either format option throws, it stays null, and that is reported
                    // as a wrong-size setting.
                    if (lengthFormatOptions == null || sizeFormatOptions == null)
                    {
                        MessageBoxUtilities.ShowMessage1(Resources.ML.ML.GetString(Resources.ML.Ifc.messageWrongSize), MessageBoxIcon.Error);
                        return false;
                    }
                    string errMess = string.Empty;
                    DisplayUnit dispUnit = _document.DisplayUnitSystem;
                    // Any display system other than metric or imperial is not checked.
                    switch (dispUnit)
                    {
                        // Under metric, both length and pipe size must be millimeters. For
                        // example, length in meters with pipe size in millimeters adds only the
                        // length message, while inches for both adds both messages.
                        case DisplayUnit.METRIC:
                            if (lengthFormatOptions.Units != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                errMess += Resources.ML.ML.GetString(Resources.ML.Ifc.message005);
                            }
                            if (sizeFormatOptions.Units != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                errMess += Resources.ML.ML.GetString(Resources.ML.Ifc.message006);
                            }
                            break;
                        // Under imperial, length must be fractional or decimal inches, and pipe
                        // size must be millimeters or decimal inches. Any other unit adds the
                        // matching message.
                        case DisplayUnit.IMPERIAL:
                            if (lengthFormatOptions.Units != DisplayUnitType.DUT_FRACTIONAL_INCHES && lengthFormatOptions.Units != DisplayUnitType.DUT_DECIMAL_INCHES)
                            {
                                errMess += Resources.ML.ML.GetString(Resources.ML.Ifc.message007);
                            }
                            if (sizeFormatOptions.Units != DisplayUnitType.DUT_MILLIMETERS && sizeFormatOptions.Units != DisplayUnitType.DUT_DECIMAL_INCHES)
                            {
                                errMess += Resources.ML.ML.GetString(Resources.ML.Ifc.message008);
                            }
                            break;
                    }
                    if (!string.IsNullOrEmpty(errMess))
                    {
                        // The header text goes in front of all the collected unit errors, so they
                        // show in a single message.
                        errMess = Resources.ML.ML.GetString(Resources.ML.Ifc.message009) + errMess;
                        MessageBoxUtilities.ShowMessage1(errMess, MessageBoxIcon.Error);
                        return false;
                    }
                }
                // true means either the units passed or the transaction was not committed; in both
                // cases the caller carries on.
                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            // An exception during the check counts as not proceeded, so the caller returns
            // Cancelled.
            return false;
        }
        //============================================================================
        private bool InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)
        {
            try
            {
                bool inserted = false;
                // The placeholder is converted into insert data first. Missing data or missing
                // location points count as a failure, and the placeholder is left in place.
                InsertElementData ied = IfcGeometry.GetInsertElementData(el, category, true);
                if (ied != null && ied.LocationPoints != null)
                {
                    inserted = InsertMepCurve(ied);
                    // The placeholder is deleted only after its run was created, and inside the
                    // caller's open transaction, so a later rollback restores it.
                    if (inserted && deleteSelectedElements)
                    {
                        ElementInfoCS.DeleteElement(el);
                    }
                }
                return inserted;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)  ", ex);
            }
            return false;
        }
        //============================================================================
        public UI.Result Configure(string transactionName)
        {
            // ConstantsIfc.ParameterSet holds the rule set shared across commands. The dialog
            // edits it, and only OK writes the edited set back.
            RuleParameterSet ruleParameterSet = ConstantsIfc.ParameterSet;
            if (ruleParameterSet == null)
            {
                // With no rule set loaded yet, defaults are built from the current document.
                ruleParameterSet = ConstantsIfc.InitDefault(_document);
            }
            FormRuleParameters form = new FormRuleParameters(ruleParameterSet, transactionName, false, _document);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                ConstantsIfc.ParameterSet = form.ParameterSet;
            }
            // Cancelled is returned whether or not the dialog ended with OK.
            return UI.Result.Cancelled;
        }
    }

}
