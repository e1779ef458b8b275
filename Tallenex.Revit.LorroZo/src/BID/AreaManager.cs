/*
 * Converts selected model or detail curves into area boundary lines and deletes each source curve
 * once its replacement is drawn. The first selected element decides the mode. Model curves require
 * the active view to be an area plan, and every curve must share that plan's level. Detail curves
 * are each drawn into their own owner view, provided it is a plan with an area scheme. All
 * validation runs before any drawing, so a rejected selection leaves the document unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.BID
{
    /// <summary>
    /// Holds the document that the new boundaries are drawn into and the source curves are deleted
    /// from.
    /// </summary>
    public class AreaManager
    {
        private Document _document = null;

        public AreaManager(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Returns Cancelled on any failed check; returns Succeeded otherwise, even if no boundary
        /// could be drawn, for example when every detail curve's owner view lacks an area scheme.
        /// </summary>
        public Result DrawAreaBoundaryCurves(List<Element> els)
        {
            if ((els == null) || (els.Count == 0))
            {
                MessageBoxUtilities.ShowMessage1("No lines selected.", System.Windows.Forms.MessageBoxIcon.Exclamation);
                return Result.Cancelled;
            }

            // The type of this first element sets the mode, and every other element must match it.
            Element el1 = els[0];
            string initialLevel = null;

            ViewPlan vp = _document.ActiveView as ViewPlan;
            if (el1 is ModelCurve)
            {
                if ((vp == null) || (vp.ViewType != ViewType.AreaPlan))
                {
                    MessageBoxUtilities.ShowMessage1("Area Plan must be selected for Model Curves.", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                ElementInfoCS viewPlan = new ElementInfoCS(vp, true);
                // The area plan's level name becomes the reference that each model curve's level
                // is compared against as a string.
                initialLevel = viewPlan.Level;
            }

            List<ElementInfoCS> elCSs = new List<ElementInfoCS>();
            // Every element is validated before any curve is drawn, so one bad element anywhere in
            // the list cancels the whole operation.
            foreach (Element el in els)
            {
                if ((!(el is ModelCurve)) && (!(el is DetailCurve)))
                {
                    MessageBoxUtilities.ShowMessage1("Selected elements must be Model Curve or Detail Curve.", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                else if ((el1 is ModelCurve) && (!(el is ModelCurve)))
                {
                    MessageBoxUtilities.ShowMessage1("All lines must be same type", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                else if ((el1 is DetailCurve) && (!(el is DetailCurve)))
                {
                    MessageBoxUtilities.ShowMessage1("All lines must be same type", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                else
                {
                    ElementInfoCS elCS = new ElementInfoCS(el, true);
                    if (elCS != null)
                    {
                        if (elCS.Element is ModelCurve)
                        {
                            if (elCS.Level != initialLevel)
                            {
                                MessageBoxUtilities.ShowMessage1("Model Curves must be in the same level as Area Plan.", System.Windows.Forms.MessageBoxIcon.Exclamation);
                                return Result.Cancelled;
                            }
                        }
                        elCSs.Add(elCS);
                    }
                }
            }
            List<ModelCurve> newAreaBoundaryCurves = new List<ModelCurve>();
            if (el1 is DetailCurve)
            {
                foreach (ElementInfoCS elCS in elCSs)
                {
                    Autodesk.Revit.DB.Curve crv = MyGeometry.GetLocationCurveCurve(elCS.Element).Clone();
                    // The owner view is looked up per curve, so detail curves from different plans
                    // each go to their own plan; curves whose view is not a plan or has no area
                    // scheme are skipped and kept.
                    vp = ElementInfoCS.GetElement(elCS.Element.Document, elCS.Element.OwnerViewId) as ViewPlan;
                    if (vp != null && vp.AreaScheme !=null)
                    {
                        ModelCurve mc = MyGeometry.DrawAreaBoundaryCurve(_document, crv, vp);
                        if (mc != null)
                        {
                            newAreaBoundaryCurves.Add(mc);
                            // The source curve is deleted only after its boundary line was
                            // created, so curves that fail to convert remain in place.
                            ElementInfoCS.DeleteElement(_document, elCS.Element);
                        }
                    }
                }
            }
            else if (el1 is ModelCurve)
            {
                foreach (ElementInfoCS elCS in elCSs)
                {
                    Autodesk.Revit.DB.Curve crv = MyGeometry.GetLocationCurveCurve(elCS.Element).Clone();
                    // In model-curve mode every boundary goes to the active area plan that was
                    // checked earlier.
                    ModelCurve mc = MyGeometry.DrawAreaBoundaryCurve(_document, crv, vp);
                    if (mc !=null) {
                        newAreaBoundaryCurves.Add(mc);
                        ElementInfoCS.DeleteElement(_document, elCS.Element);
                    }
                }
            }

            // No message is shown when nothing was created.
            if (newAreaBoundaryCurves != null && newAreaBoundaryCurves.Count > 0)
            {
                int i = newAreaBoundaryCurves.Count;
                MessageBoxUtilities.ShowMessage1(i.ToString() + " area boundary lines have been added.", System.Windows.Forms.MessageBoxIcon.Asterisk);
            }

            return Result.Succeeded;
        }
    }
}
