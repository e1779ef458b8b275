using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
    #region CORvtCut
    /// <summary>
    /// Data structure for storing Revit elements in next format.
    /// First level elements are elements, which creates opening cut.
    /// Second level opening cut elements pair.
    /// Opening cut pair contains linked element and list of main elements.
    /// Hiden in this data strucutre is the choice which element is linked for opening cut creation.
    /// Linked element is always one, and main is always many. Also name of linking category is not important for export.
    /// </summary>
    public class CORvtCut
    {
        /// <summary>
        /// Pairs may be null until assigned; every lookup here treats null as an empty list and
        /// returns an empty result.
        /// </summary>
        public List<PelreLiaElementPair> Elements;

        /// <summary>
        /// Constructor
        /// </summary>
        public CORvtCut()
        {
        }

        /// <summary>
        /// Gets main elements by category id.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns>Revit element collection</returns>
        public List<PelreLiaElementPair> GetByMainCategoryId(int categoryId)
        {
            // Contains uses the pair's Equals, so a pair already collected is skipped and the
            // result holds each pair at most once.
            List<PelreLiaElementPair> elementCollection = new List<PelreLiaElementPair>();

            if (Elements != null)
            {
                foreach (var element in Elements)
                {
                    // Category is dereferenced without a check, so every pair needs a non-null
                    // Main and Main.Category.
                    if ((element.Main.Category.Id == categoryId) && (elementCollection.Contains(element) == false))
                    {
                        elementCollection.Add(element);
                    }
                }
            }
            return elementCollection;
        }

        /// <summary>
        /// Gets main elements by category id and cut category name.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="cutCategoryName"></param>
        /// <returns>Revit element collection</returns>
        public List<PelreLiaElementPair> GetByMainCategoryId(int categoryId, string cutCategoryName)
        {
            // Unlike the single-argument overload, this one does not skip duplicates; a pair
            // listed twice in Elements is returned twice.
            List<PelreLiaElementPair> elementCollection = new List<PelreLiaElementPair>();

            if (Elements != null)
            {
                foreach (var element in Elements)
                {
                    if ((element.Main.Category.Id == categoryId) && (element.Main.CutCategoryName == cutCategoryName))
                    {
                        elementCollection.Add(element);
                    }
                }
            }
            return elementCollection;
        }

        /// <summary>
        /// All four keys must match: main category, cut category name, linked (cutting) element id
        /// and main element id. Normally this yields zero or one pair.
        /// </summary>
        public List<PelreLiaElementPair> GetByMainCategoryIdNew(int categoryId, string cutCategoryName, int cutObejectId, int elementID)
        {
            List<PelreLiaElementPair> elementCollection = new List<PelreLiaElementPair>();

            if (Elements != null)
            {
                foreach (var element in Elements)
                {
                    if ((element.Main.Category.Id == categoryId) && (element.Main.CutCategoryName == cutCategoryName) && (element.Linked.Id == cutObejectId) && (element.Main.Id == elementID))
                    {
                        elementCollection.Add(element);
                    }
                }
            }
            return elementCollection;
        }

        /// <summary>
        /// Adds elements to the given cut by category id, cut category name, object id and element id,
        /// setting offset, insulation and selected parameters.
        /// </summary>
        /// <param name="cut"></param>
        /// <param name="categoryId"></param>
        /// <param name="insulationThickness"></param>
        public void AddReadElementsByMainCategoryId(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType, bool FaceObject, int objectID, int elementId, List<CORvtSelectedGroupParameters> parameters, bool lockOffset, CORvtCutElementForm currentElementForm, bool lockOpeningShape)
        {
            List<PelreLiaElementPair> elements;

            // The lookup runs on this instance's Elements, while matches are appended to the
            // target cut. The items are the same objects, so the setters below also change the
            // pairs held here.
            elements = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            // GetByMainCategoryIdNew never returns null; with no match the loop simply does
            // nothing.
            if (elements != null)
            {
                foreach (var item in elements)
                {
                    if (item != null)
                    {
                        item.Main.InsulationThickness = insulationThickness;
                        item.Main.InsulationType = insulationType;
                        item.Main.Offset = mainElementOffset;
                        item.Main.FaceObject = FaceObject;
                        item.Main.LockCutOffset = lockOffset;
                        item.Main.LockOpeningShape = lockOpeningShape;
                        // Selected parameters are set through InitSelectedParameters, not by
                        // assignment, so whatever that method does to its input applies here.
                        item.Main.InitSelectedParameters(parameters);
                        item.Main.CurrentElementForm = currentElementForm;
                        // The target's Elements list must already exist, because Add is called
                        // without a null check.
                        cut.Elements.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the read variant, except that the lock flags and selected parameters stay as
        /// they are.
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType, bool FaceObject, int objectID, int elementId, CORvtCutElementForm currentElementForm)
        {
            List<PelreLiaElementPair> elements = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);
            if (elements != null && elements.Count > 0)
            {
                foreach (var item in elements)
                {
                    if (item != null)
                    {
                        item.Main.InsulationThickness = insulationThickness;
                        item.Main.InsulationType = insulationType;
                        item.Main.Offset = mainElementOffset;
                        item.Main.FaceObject = FaceObject;
                        item.Main.CurrentElementForm = currentElementForm;
                        cut.Elements.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Takes no insulation type, so the pair's existing insulation type is kept while its
        /// thickness is overwritten.
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, bool FaceObject, int objectID, int elementId, CORvtCutElementForm currentElementForm, double insullationThickness)
        {
            List<PelreLiaElementPair> elements = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);
            if (elements != null && elements.Count > 0)
            {
                foreach (var item in elements)
                {
                    if (item != null)
                    {
                        item.Main.Offset = mainElementOffset;
                        item.Main.FaceObject = FaceObject;
                        item.Main.CurrentElementForm = currentElementForm;
                        item.Main.InsulationThickness = insullationThickness;
                        cut.Elements.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Removes element pair by main element id.
        /// </summary>
        /// <param name="id"></param>
        public void RemoveElementsByMainId(int id)
        {
            // Matches are gathered first and removed afterwards, because removing from Elements
            // while enumerating it with foreach would throw.
            List<PelreLiaElementPair> list = new List<PelreLiaElementPair>();
            if (Elements != null)
            {
                foreach (var item in Elements)
                {
                    if (item.Main.Id == id)
                        list.Add(item);
                }

                foreach (var item in list)
                {
                    Elements.Remove(item);
                }
            }
        }

        /// <summary>
        /// Adds elements in new data structures by main pseudo id.
        /// Modification of AddReadElementsByMainCategoryId method.
        /// </summary>
        public void AddReadElementsByPseudoId(ref CORvtCut cut, string pseudoUID, List<Common.Controls.ParameterInfo> parametersNew, double mainElementOffset, bool FaceObject, bool lockOffset, bool lockOpeningShape, CORvtCutElementForm currentElementForm)
        {
            // Matches by PseudoUID alone, with no category or id checks; every pair sharing the
            // pseudo id is copied to the target cut.
            List<PelreLiaElementPair> elements = GetByPseudoID(pseudoUID);

            if (elements != null)
            {
                foreach (var item in elements)
                {
                    if (item != null)
                    {
                        item.Main.Offset = mainElementOffset;
                        item.Main.FaceObject = FaceObject;
                        item.Main.LockCutOffset = lockOffset;
                        item.Main.LockOpeningShape = lockOpeningShape;
                        item.Main.CurrentElementForm = currentElementForm;
                        // The list reference itself is stored, so every pair matched here shares
                        // the same export parameter list.
                        item.Main.ExportParameters = parametersNew;
                        cut.Elements.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gets element pairs by pseudo id.
        /// </summary>
        /// <param name="pseudoUID"></param>
        /// <returns>Revit element collection</returns>
        private List<PelreLiaElementPair> GetByPseudoID(string pseudoUID)
        {
            List<PelreLiaElementPair> elementCollection = new List<PelreLiaElementPair>();

            if (Elements != null)
            {
                foreach (var element in Elements)
                {
                    // String equality is ordinal and case-sensitive. A null pseudoUID matches only
                    // pairs whose PseudoUID is also null.
                    if (element.PseudoUID == pseudoUID)
                    {
                        elementCollection.Add(element);
                    }
                }
            }
            return elementCollection;
        }

    }
    #endregion
}
