/*
 * Turns a selection of model curves or detail curves into area boundary lines, deleting each
 * original once its replacement exists. The selection is checked first: it must not be empty,
 * every element must be a curve of the same kind as the first, and model curves need an active
 * area plan on their own level. Detail curves are redrawn in the plan view that owns each of them.
 * Model curves are redrawn in the active view. A message reports how many lines were created.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.BID
{
    public class AreaManager
    {

        /// <summary>
        /// Document that new boundary lines are created in and originals are deleted from; fixed at
        /// construction.
        /// </summary>
        private Document _document;

        /// <summary>
        /// Class constructor, requires the Revit document with which to work.
        /// </summary>
        public AreaManager(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Draw Area Boundary Curves based on the selected model or detail lines
        /// </summary>
        public Result DrawAreaBoundaryCurves(List<Element> els)
        {
            // Empty or null selections stop here with Cancelled, so els[0] below is always valid.
            if (els == null || els.Count == 0)
            {
                MessageBoxUtilities.ShowMessage1(
                        "No lines selected.", MessageBoxIcon.Exclamation);
                return Result.Cancelled;
            }
            Element firstElement = els[0];

            // Stays null unless the first element is a model curve; it is only compared for model
            // curves, so detail curves never depend on it.
            string level = null;
            ViewPlan vp = _document.ActiveView as ViewPlan;
            // The first element decides the mode for the whole selection; the loop below rejects
            // any element of the other kind.
            if (firstElement as ModelCurve != null)
            {
                if (vp == null || vp.ViewType != ViewType.AreaPlan)
                {
                    MessageBoxUtilities.ShowMessage1(
                        "Area Plan must be selected for Model Curves.",
                        MessageBoxIcon.Exclamation);

                    return Result.Cancelled;
                }
                ElementInfoCS eics = new ElementInfoCS(vp, true);
                level = eics.Level;
            }

            List<ElementInfoCS> sortedModelCurves = new List<ElementInfoCS>();
            foreach (Element el in els)
            {
                // Validation and collection share one pass, so a single bad element cancels
                // everything and nothing has been drawn or deleted yet.
                if (!((el as ModelCurve != null) || (el as DetailCurve != null)))
                {
                    MessageBoxUtilities.ShowMessage1(
                        "Selected elements must be Model Curve or Detail Curve.",
                        MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }

                if ((firstElement as ModelCurve != null) && !(el as ModelCurve != null))
                {
                    MessageBoxUtilities.ShowMessage1(
                       "All lines must be same type",
                       MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }

                if ((firstElement as DetailCurve != null) && !(el as DetailCurve != null))
                {
                    MessageBoxUtilities.ShowMessage1(
                       "All lines must be same type",
                       MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                ElementInfoCS eic = new ElementInfoCS(el, true);
                if (eic != null)
                {
                    // Levels are compared as strings, so a model curve on any level other than the
                    // area plan's cancels the whole command.
                    if (eic.Element as ModelCurve != null && eic.Level != level)
                    {
                        MessageBoxUtilities.ShowMessage1(
                                "Model Curves must be in the same level as Area Plan.",
                                MessageBoxIcon.Exclamation);

                        return Result.Cancelled;
                    }
                    sortedModelCurves.Add(eic);
                }
            }

            List<ModelCurve> newMcS = new List<ModelCurve>();
            // Each detail curve belongs to one view, so its owner view is looked up per curve;
            // curves whose owner is not a ViewPlan with an area scheme are skipped and left in
            // place.
            if (firstElement as DetailCurve != null)
            {
                foreach (ElementInfoCS eics in sortedModelCurves)
                {
                    Curve c = MyGeometry.GetLocationCurveCurve(eics.Element).Clone();
                    vp = ElementInfoCS.GetElement(eics.Element.Document, eics.Element.OwnerViewId) as ViewPlan;
                    if (vp != null && vp.AreaScheme != null)
                    {
                        // The original is deleted only when a new boundary line is returned, so a
                        // failed draw keeps the source curve.
                        ModelCurve nmc = MyGeometry.DrawAreaBoundaryCurve(_document, c, vp);
                        if (nmc != null)
                        {
                            newMcS.Add(nmc);
                            ElementInfoCS.DeleteElement(_document, eics.Element);
                        }
                    }
                }
            }

            else if (firstElement as ModelCurve != null)
            {
                foreach (ElementInfoCS eics in sortedModelCurves)
                {
                    Curve c = MyGeometry.GetLocationCurveCurve(eics.Element).Clone();
                    // vp is still the active area plan checked earlier, so every model curve is
                    // redrawn in that same view.
                    ModelCurve nmc = MyGeometry.DrawAreaBoundaryCurve(_document, c, vp);
                    if (nmc != null)
                    {
                        newMcS.Add(nmc);
                        ElementInfoCS.DeleteElement(_document, eics.Element);
                    }
                }
            }

            // With 3 lines created the message reads "3 area boundary lines have been added.";
            // when none are created no message is shown.
            if (newMcS != null && newMcS.Count > 0)
            {
                int count = newMcS.Count;
                MessageBoxUtilities.ShowMessage1(
                    count + (" area boundary lines have been added."),
                    MessageBoxIcon.Information);
            }

            // Succeeded is returned even when every curve was skipped and nothing changed.
            return Result.Succeeded;
        }
    }
}
