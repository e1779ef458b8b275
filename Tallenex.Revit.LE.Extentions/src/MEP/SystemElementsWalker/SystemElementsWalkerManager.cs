/*
 * Lets the user pick a duct, pipe, cable tray or similar run in the Revit model, walks the
 * connected system from it into a tree, and then opens a form on that tree, sets design points, or
 * replaces the current selection with the tree's elements. ShowSelectedElementsSystem drives the
 * whole flow. It prompts until an element of an accepted category is picked. It then uses the
 * element's connector flow directions to choose between a walk by supply or return direction and a
 * walk from the end connector nearest the click. The category sets and the pick filter built by
 * the parameterless constructor, together with the mode flags, steer every branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Mui;
using Tallenex.Gui;
using Tallenex.Revit.LE.Extentions.MEP;
using Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Gui.Forms;
using ElementCategoryFilter = Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter;
using LanguageType = Autodesk.Revit.ApplicationServices.LanguageType;

namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    /// <summary>
    /// Instances hold per-run settings only; every constructor rebuilds the category sets and the
    /// filter. _commandData is replaced whenever ShowSelectedElementsSystem gets non-null command
    /// data.
    /// </summary>
    public class SystemElementsWalkerManager
    {
        ElementCategoryFilter selectionFilter;
        /// <summary>
        /// Read instead of the commandData argument by the re-prompt and by the design-point
        /// selection calls. It is set by the second constructor or by a non-null argument to
        /// ShowSelectedElementsSystem.
        /// </summary>
        ExternalCommandData _commandData;
        /// <summary>
        /// When true, a walk ends by replacing the Revit selection with the tree's elements. When
        /// false, the tree goes to SystemElementsForm or is used to set design points.
        /// </summary>
        bool SelectOnlyInModel;
        /// <summary>
        /// A picked element is accepted only if its category id is in this set. An element outside
        /// the set, or with no category or an invalid category id, is discarded and the user is
        /// prompted again.
        /// </summary>
        private HashSet<int> predefinedCategoryIds = new HashSet<int>();
        public static int FireRatingMaxValue = 18;
        /// <summary>
        /// In selection mode, leaves out every tree node whose category is in
        /// predefinedSystemEndCategories, whether or not the node has children.
        /// </summary>
        bool omitEnds;
        /// <summary>
        /// In selection mode, keeps only nodes whose category is in predefinedSystemEndCategories.
        /// Combined with omitEnds, only nodes without a category are kept.
        /// </summary>
        bool justEnds;
        /// <summary>
        /// Passed to the tree builder and the form. In the form path, true means design points are
        /// set and confirmed in a message box instead of opening the form.
        /// </summary>
        public bool DesignPointMode;
        /// <summary>
        /// Read only by SelectElementsFromBuildTreeInModel, which keeps or drops nodes against it
        /// according to omitEnds and justEnds.
        /// </summary>
        private HashSet<int> predefinedSystemEndCategories = new HashSet<int>();

        /// <summary>
        /// The other constructors chain here, so both id sets and the filter exist before any
        /// prompt runs.
        /// </summary>
        public SystemElementsWalkerManager()
        {
            predefinedCategoryIds = new HashSet<int>();
            predefinedCategoryIds.Add(-2008130);
            predefinedCategoryIds.Add(-2008000);
            //DuctCurves
            predefinedCategoryIds.Add(-2008044);
            //PipeCurves
            predefinedCategoryIds.Add(-2008020);
            predefinedCategoryIds.Add(-2008050);
            predefinedCategoryIds.Add(-2008160);
            predefinedCategoryIds.Add(-2008161);

            // End Elements
            predefinedSystemEndCategories = new HashSet<int>();
            predefinedSystemEndCategories.Add(-2008013);
            predefinedSystemEndCategories.Add(-2001140);
            predefinedSystemEndCategories.Add(-2008016);
            predefinedSystemEndCategories.Add(-2008055);
            predefinedSystemEndCategories.Add(-2001160);
            predefinedSystemEndCategories.Add(-2008099);


            // Filter for the first prompt. It covers seven built-in categories, including the two
            // placeholder categories that the later re-prompt filter leaves out.
            selectionFilter = new ElementCategoryFilter(
                        new BuiltInCategory[]{
                            BuiltInCategory.OST_CableTray,
                            BuiltInCategory.OST_DuctCurves,
                            BuiltInCategory.OST_PipeCurves,
                            BuiltInCategory.OST_FlexDuctCurves,
                            BuiltInCategory.OST_FlexPipeCurves,
                            BuiltInCategory.OST_PlaceHolderDucts,
                            BuiltInCategory.OST_PlaceHolderPipes
                        },
                false);
        }

        /// <summary>
        /// omitEnds and justEnds default to false, and _commandData stays null until
        /// ShowSelectedElementsSystem receives command data.
        /// </summary>
        public SystemElementsWalkerManager(bool selectOnlyInModel, bool omitEnds = false, bool justEnds = false)
            : this()
        {
            this.SelectOnlyInModel = selectOnlyInModel;
            this.omitEnds = omitEnds;
            this.justEnds = justEnds;
        }

        /// <summary>
        /// Stores the command data up front; the end-filter flags stay false.
        /// </summary>
        public SystemElementsWalkerManager(bool selectOnlyInModel, ExternalCommandData commandData)
            : this()
        {
            this.SelectOnlyInModel = selectOnlyInModel;
            this._commandData = commandData;
        }

        /// <summary>
        /// The result comes from the form or from the design-point message box. A cancelled pick,
        /// any selection-only run and a failure caught around the walk all end in Cancel.
        /// </summary>
        public DialogResult ShowSelectedElementsSystem(ExternalCommandData commandData, string transactionName = "System Element Walker")
        {
            // With null command data this setup is skipped, and fields from earlier calls or from
            // the constructor stay in place.
            if (commandData != null)
            {
                this._commandData = commandData;
                // In a Russian-language Revit session, the supply and return labels that are later
                // matched against the system classification text are swapped for Russian words in
                // static fields. This method never restores them.
                if (commandData.Application.Application.Language == LanguageType.Russian)
                {
                    SystemGlobalParameters.supplyDirection = "Приточная";
                    SystemGlobalParameters.returnDirection = "Обратная";
                }
                // Clearing the selection can throw; the error is ignored so the prompt still runs.
                try
                {
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                }
                catch
                {
                }
            }
            Element element = null;
            Reference reference = null;
            // Only two things end this loop: picking an accepted element, or cancelling the
            // prompt. A null reference leaves element null and prompts again.
            while (true)
            {
                bool isCanceld = false;
                if (element == null)
                {
                    string message = Localization.GetString("messageSelectPipeDuct");
                    isCanceld = false;
                    reference = SelectionUtils.PromptUserToSelectInModelReference(commandData, ObjectType.Element, selectionFilter, message, ref isCanceld);
                    if (isCanceld == true)
                        return DialogResult.Cancel;
                    if (reference != null)
                    {
                        element = commandData.Application.ActiveUIDocument.Document.GetElement(reference);
                    }
                }

                // Rejects a category id that is valid but not in predefinedCategoryIds, a null
                // category, or an invalid id. A null element matches neither branch and loops back
                // to the prompt.
                if ((element != null && element.Category != null && element.Category.Id != ElementId.InvalidElementId && !predefinedCategoryIds.Contains(element.Category.Id.IntegerValue))
                    || ((element != null && element.Category == null) || (element != null && element.Category != null && element.Category.Id == ElementId.InvalidElementId)))
                {
                    element = null;
                    continue;
                }
                else if (element != null) break;
            }
            // Starts true, so any element that is not an MEPCurve, or whose connector scan throws
            // before a directed connector is found, takes the connector branch. A single connector
            // that is not Bidirectional switches to the direction branch.
            bool isTrunk = true;
            // если мы имеем дело со стояком
            if (element is MEPCurve)
            {
                try
                {
                    MEPCurve mepCurve = (MEPCurve)element;
                    ConnectorManager cm = mepCurve.ConnectorManager;
                    if (cm != null)
                    {
                        foreach (Connector c in cm.Connectors)
                        {
                            if (c.Direction != FlowDirectionType.Bidirectional)
                            {
                                isTrunk = false;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex) { }
            }
            // The marquee progress window must be hidden before any prompt, dialog or message box;
            // each path below hides it before showing UI.
            Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
            Progress.ProgressMargue();
            if (!isTrunk)
            {
                // Defaults to Supply. Return is chosen when the system classification text
                // contains SystemGlobalParameters.returnDirection anywhere, so the match depends
                // on the language setup above.
                TreeWalkDirection.Direction direction = TreeWalkDirection.Direction.Supply;

                if (element != null)
                {
                    Parameter systemTypeParam = element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                    if (systemTypeParam != null)
                    {
                        if (systemTypeParam.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0)
                        {
                            direction = TreeWalkDirection.Direction.Return;
                        }
                    }
                }

                try
                {
                    // This branch builds the manager with the command data and walks by flow
                    // direction. The connector branch below uses the parameterless constructor and
                    // a start connector instead.
                    SystemManager sm = new SystemManager(commandData);
                    SystemTreeElement ste = sm.BuildLineTree(element, direction, SelectOnlyInModel,DesignPointMode);

                    if (!SelectOnlyInModel)
                    {
                        // The form receives the start element's calculated size as text.
                        SystemElementsForm seForm = new SystemElementsForm(commandData, false, element.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE).AsString());
                        seForm.DesignPointMode = this.DesignPointMode;

                        if (DesignPointMode)
                        {
                            // исчисляем прицепы
                            PipeFixtureInformation pfi = new PipeFixtureInformation();
                            pfi = seForm.CalculateTreeFixtures(ste, pfi);
                            ste.PipeFixtureInformation = pfi;
                            // присваиваем прицепы элементам системы
                            seForm.CalculateFixtureElements(ste);
                            List<Autodesk.Revit.DB.Element> setDesignPointElements = new List<Autodesk.Revit.DB.Element>();
                            // Shared parameters are created before SetDesignPoints runs;
                            // SetDesignPoints then fills setDesignPointElements.
                            AdditionalDataManager additionalDataManager = new AdditionalDataManager(null,commandData);
                            additionalDataManager.CreateSharedParameters(true,false);
                            bool markPointOffseted = true;
                            seForm.SetDesignPoints(ste, ref setDesignPointElements, ref markPointOffseted);
                            // The collected elements replace the selection, so they are
                            // highlighted while the message box reports their count.
                            if (setDesignPointElements != null && setDesignPointElements.Count > 0)
                            {
                                _commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                                SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, setDesignPointElements);
                            }
                            if (Progress.IsShown) Progress.Hide(true);
                            // If the message box throws, the error is swallowed. Because
                            // DesignPointMode is true, the form block is skipped and the method
                            // returns Cancel.
                            try
                            {
                                if (MessageBox.Show(string.Format(Localization.GetString("messageSetDesignPoints"), setDesignPointElements.Count.ToString()), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                                {
                                    return DialogResult.OK;
                                }
                                else
                                {
                                    return DialogResult.Cancel;
                                }
                            }
                            catch { }
                        }

                        if (!DesignPointMode)
                        {
                            // Init loads the tree into the form. The modal dialog's result becomes
                            // the method's result.
                            seForm.Init(ste);
                            Progress.Hide(true);
                            seForm.ShowDialog();
                            if (seForm.DialogResult == DialogResult.OK)
                            {
                                return DialogResult.OK;
                            }
                            else
                            {
                                return DialogResult.Cancel;
                            }
                        }
                    }
                    else
                    {
                        // In selection mode the selection is cleared and rebuilt from the tree. An
                        // empty set leaves it cleared, and this path still reaches the final
                        // Cancel.
                        commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                        SelElementSet newSelectedElementSet = SelElementSet.Create();
                        SelectElementsFromBuildTreeInModel(ste, ref newSelectedElementSet);
                        if (newSelectedElementSet != null && newSelectedElementSet.Size > 0)
                        {
                            try
                            {
                                commandData.Application.ActiveUIDocument.Selection.Elements = newSelectedElementSet;
                            }
                            catch { }
                        }
                    }
                }
                catch
                {
                    // Any failure while building or showing the tree only hides progress; the
                    // method then returns Cancel.
                    Progress.Hide(true);
                }
            }
            else
            {
                // reference still holds the first pick, so the first pass skips the prompt. Each
                // rejection clears reference, so the next pass hides progress and prompts again.
                while (true)
                {
                    try
                    {
                        if (reference == null)
                        {
                            if (Progress.IsShown) Progress.Hide(true);
                            element = null;
                            // This local filter shadows the field and leaves out the two
                            // placeholder categories that the first prompt accepts.
                            var selectionFilter = new ElementCategoryFilter(
                                    new BuiltInCategory[]{
                                        BuiltInCategory.OST_CableTray,
                                        BuiltInCategory.OST_DuctCurves,
                                        BuiltInCategory.OST_PipeCurves,
                                        BuiltInCategory.OST_FlexDuctCurves,
                                        BuiltInCategory.OST_FlexPipeCurves
                                    },
                                false);
                            string message = Localization.GetString("messageSelectPipeDuct");
                            bool isCanceled = false;
                            reference = SelectionUtils.PromptUserToSelectInModelReference(_commandData, ObjectType.Element, selectionFilter, message,ref isCanceled);
                            if (isCanceled == true)
                                return DialogResult.Cancel;
                            if (reference != null)
                            {
                                element = commandData.Application.ActiveUIDocument.Document.GetElement(reference);
                            }
                        }

                        if ((element != null && element.Category != null && element.Category.Id != ElementId.InvalidElementId && !predefinedCategoryIds.Contains(element.Category.Id.IntegerValue))
                    || ((element != null && element.Category == null) || (element != null && element.Category != null && element.Category.Id == ElementId.InvalidElementId)))
                        {
                            element = null;
                            reference = null;
                            continue;
                        }
                        else if (element == null || (element != null && !(element is MEPCurve)))
                        {
                            // Only MEPCurve elements have the location curve and end connectors
                            // used below, so any other accepted element forces a new pick.
                            element = null;
                            reference = null;
                            continue;
                        }

                        Connector connectorToStart = null;
                        // The caller passes null, so the result comes only from the picked
                        // element's end connectors. A null result means there is no usable end,
                        // and the user picks again.
                        connectorToStart = GetNearestConnectorToReferenceGlobalPoint(element, reference, connectorToStart);
                        if (connectorToStart != null)
                        {
                            if (!Progress.IsShown)
                            {
                                Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
                                Progress.ProgressMargue();
                            }
                            // This walk starts at connectorToStart rather than following a flow
                            // direction.
                            SystemManager sm = new SystemManager();
                            SystemTreeElement ste = sm.BuildLineTree(element, connectorToStart, SelectOnlyInModel, DesignPointMode);
                            if (!SelectOnlyInModel)
                            {
                                SystemElementsForm seForm = new SystemElementsForm(commandData, false, element.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE).AsString());
                                seForm.DesignPointMode = this.DesignPointMode;

                                // Fixture totals are computed here whenever the tree does not
                                // already carry them, before either the design-point or the form
                                // path runs.
                                if (ste.PipeFixtureInformation == null)
                                {
                                    // исчисляем прицепы
                                    PipeFixtureInformation pfi = new PipeFixtureInformation();
                                    pfi = seForm.CalculateTreeFixtures(ste, pfi);
                                    ste.PipeFixtureInformation = pfi;
                                    // присваиваем прицепы элементам системы
                                    seForm.CalculateFixtureElements(ste);
                                }

                                if (DesignPointMode)
                                {
                                    if (ste.PipeFixtureInformation == null)
                                    {
                                        // исчисляем прицепы
                                        PipeFixtureInformation pfi = new PipeFixtureInformation();
                                        pfi = seForm.CalculateTreeFixtures(ste, pfi);
                                        ste.PipeFixtureInformation = pfi;
                                        // присваиваем прицепы элементам системы
                                        seForm.CalculateFixtureElements(ste);
                                    }
                                    List<Autodesk.Revit.DB.Element> setDesignPointElements = new List<Autodesk.Revit.DB.Element>();
                                    AdditionalDataManager additionalDataManager = new AdditionalDataManager(null,commandData);
                                    additionalDataManager.CreateSharedParameters(true, false);
                                    bool markPointOffseted = true;
                                    seForm.SetDesignPoints(ste, ref setDesignPointElements, ref markPointOffseted);
                                    if (setDesignPointElements != null && setDesignPointElements.Count > 0)
                                    {
                                        _commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                                        SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, setDesignPointElements);
                                    }
                                    if (Progress.IsShown) Progress.Hide(true);
                                    // Unlike the direction branch, a failure of this message box
                                    // is swallowed and leads to the OK return in the else below.
                                    try
                                    {
                                        if (MessageBox.Show(string.Format(Localization.GetString("messageSetDesignPoints"),setDesignPointElements.Count.ToString()), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                                        {
                                            return DialogResult.OK;
                                        }
                                        else
                                        {
                                            return DialogResult.Cancel;
                                        }
                                    }
                                    catch { }
                                }
                                if (!DesignPointMode)
                                {
                                    seForm.Init(ste);
                                    Progress.Hide(true);
                                    seForm.ShowDialog();
                                    if (seForm.DialogResult == DialogResult.OK)
                                    {
                                        return DialogResult.OK;
                                    }
                                    else
                                    {
                                        return DialogResult.Cancel;
                                    }
                                }
                                else
                                {
                                    // Reached only when DesignPointMode is true and the
                                    // confirmation box threw.
                                    return DialogResult.OK;
                                }
                            }
                            else
                            {
                                // Rebuilds the selection the same way as the direction branch; the
                                // break after it leads to the final Cancel.
                                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                                SelElementSet newSelectedElementSet = SelElementSet.Create();
                                SelectElementsFromBuildTreeInModel(ste, ref newSelectedElementSet);
                                if (newSelectedElementSet != null && newSelectedElementSet.Size > 0)
                                {
                                    try
                                    {
                                        commandData.Application.ActiveUIDocument.Selection.Elements = newSelectedElementSet;
                                    }
                                    catch { }
                                }
                            }
                        }
                        else
                        {
                            // No end connector was found, so the pick is dropped and the user is
                            // prompted again.
                            reference = null;
                            continue;
                        }
                        // Leaves the loop after one completed selection-mode walk.
                        break;
                    }
                    catch
                    {
                        // A failure anywhere in a pass hides progress and ends the loop rather
                        // than prompting again, so the method returns Cancel.
                        if (Progress.IsShown) Progress.Hide(true);
                        break;
                    }
                }
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Adds ste.Element and then every descendant, depth-first with each parent before its
        /// children. Elements without a category are added whatever the flags are. Childs must be
        /// non-null on every node, because it is iterated without a check.
        /// </summary>
        private void SelectElementsFromBuildTreeInModel(SystemTreeElement ste, ref SelElementSet newSelectedElementSet)
        {
            // Runs on every recursive call, but progress can still be showing only on the first
            // call.
            if (Progress.IsShown) Progress.Hide(true);
            if (ste.Element != null)
            {
                // A failed check or Add is swallowed, so one bad element does not stop the walk of
                // its children.
                try
                {
                    // The two omitEnds checks cover leaf and non-leaf nodes alike. Together they
                    // drop any end-category node; for example, an end-category node with children
                    // is left out while its children are still visited.
                    bool canAddElement = true;
                    if (omitEnds && ste != null && ste.Element != null)
                    {
                        if (ste.Childs == null || (ste.Childs != null && ste.Childs.Count == 0))
                        {
                            // не добавляем в набдор отборные конечные элементы
                            if (ste.Element.Category != null && ste.Element.Category.Id != null
                                && predefinedSystemEndCategories.Contains(ste.Element.Category.Id.IntegerValue))
                            {
                                canAddElement = false;
                            }
                        }
                    }
                    if (omitEnds && ste != null && ste.Element != null && ste.Childs != null && ste.Childs.Count > 0)
                    {
                        {
                            // не добавляем в набдор промежуточные отборные элементы
                            if (ste.Element.Category != null && ste.Element.Category.Id != null
                                && predefinedSystemEndCategories.Contains(ste.Element.Category.Id.IntegerValue))
                            {
                                canAddElement = false;
                            }
                        }
                    }
                    if (justEnds && ste != null && ste.Element != null)
                    {
                        // не добавляем в набдор любые элементы,кроме отборных конечных элементов
                        if (ste.Element.Category != null && ste.Element.Category.Id != null
                            && !predefinedSystemEndCategories.Contains(ste.Element.Category.Id.IntegerValue))
                        {
                            canAddElement = false;
                        }
                    }
                    if (canAddElement)
                    {
                        newSelectedElementSet.Add(ste.Element);
                    }
                }
                catch
                {
                }
            }
            // Children are visited even when this node was skipped or had no element.
            foreach (var child in ste.Childs)
            {
                SelectElementsFromBuildTreeInModel(child, ref newSelectedElementSet);
            }
        }

        // Retrieve an end Connector from the given element
        // that's the closest to the given reference
        public static Connector GetNearestConnectorToReferenceGlobalPoint(
          Element eSystem,
          Reference r,
          Connector nearestConnector)
        {
            // A non-MEPCurve element returns the incoming nearestConnector unchanged; the caller
            // in this class passes null. Ties in distance keep the first connector found, because
            // the comparison is strict.
            if (eSystem is MEPCurve)
            {
                try
                {
                    MEPCurve mepCurve = (MEPCurve)eSystem;
                    Curve lc = null;
                    if (mepCurve.Location != null) lc = ((LocationCurve)mepCurve.Location).Curve;
                    ConnectorManager cm = mepCurve.ConnectorManager;
                    double dPrev = double.MaxValue;
                    if (cm != null)
                    {
                        Connector cNearest = null;
                        foreach (Connector c in cm.Connectors)
                        {
                            // only proceed connectors placed at the ends
                            if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 0)) < 0.0001
                                || c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 1)) < 0.0001)
                            {
                                // Distance is measured to the point on the element where the user
                                // clicked.
                                double d = c.Origin.DistanceTo(r.GlobalPoint);
                                if (d < dPrev)
                                {
                                    dPrev = d;
                                    cNearest = c;
                                }
                            }
                        }

                        if (cNearest != null)
                        {
                            // When the nearest end has at most one reference, the first end
                            // connector with more than one reference is preferred. For example,
                            // with a click near an end holding one reference and a far end holding
                            // three, the far end is returned; with no such connector, the nearest
                            // end is returned.
                            if (cNearest.AllRefs == null || cNearest.AllRefs != null && cNearest.AllRefs.Size == 0 || cNearest.AllRefs != null && cNearest.AllRefs.Size == 1)
                            {
                                foreach (Connector c in cm.Connectors)
                                {
                                    // only proceed connectors placed at the ends
                                    if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 0)) < 0.0001
                                        || c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 1)) < 0.0001)
                                    {
                                        if (c.AllRefs != null && c.AllRefs.Size > 1)
                                        {
                                            nearestConnector = c;
                                            break;
                                        }
                                    }
                                }
                                if (nearestConnector != null)
                                {
                                    return nearestConnector;
                                }
                                nearestConnector = cNearest;
                                return nearestConnector;
                            }
                        }

                        // Reached only when the nearest end has more than one reference. If that
                        // end is not connected, the first connected end connector is used, with
                        // the nearest end as the fallback.
                        if (cNearest != null && !cNearest.IsConnected)
                        {
                            foreach (Connector c in cm.Connectors)
                            {
                                // only proceed connectors placed at the ends
                                if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 0)) < 0.0001
                                    || c.Origin.DistanceTo(MyGeometry.GetEndPoint(lc, 1)) < 0.0001)
                                {
                                    if (c.IsConnected)
                                    {
                                        nearestConnector = c;
                                        break;
                                    }
                                }
                            }
                            if (nearestConnector == null)
                            {
                                nearestConnector = cNearest;
                            }
                        }
                        else
                        {
                            nearestConnector = cNearest;
                        }
                    }
                }
                catch
                {
                    // Any exception, including a cast failure when the location is not a
                    // LocationCurve, yields null.
                    return null;
                }
            }
            return nearestConnector;
        }

        // Retrieve the Connector from the given element
        // that's the closest to the given point
        public static Connector GetNearestConnectorToReferenceGlobalPoint(
          Element element,
          XYZ point)
        {
            // naive iteration of all connectors for reference
            Connector connector = null;

            // Unlike the overload above, every connector is compared, not only those at the curve
            // ends, and ties keep the first one found. A non-MEPCurve element, a missing manager
            // or empty connector set, and any exception all yield null.
            if (element is MEPCurve)
            {
                try
                {
                    MEPCurve mepCurve = (MEPCurve)element;
                    ConnectorManager cm = mepCurve.ConnectorManager;
                    double dPrev = double.MaxValue;
                    if (cm != null)
                    {
                        Connector cNearest = null;
                        foreach (Connector c in cm.Connectors)
                        {
                            double d = c.Origin.DistanceTo(point);
                            if (d < dPrev)
                            {
                                dPrev = d;
                                cNearest = c;
                            }
                        }
                        connector = cNearest;
                    }
                }
                catch
                {
                    return null;
                }
            }
            return connector;
        }
    }
}
