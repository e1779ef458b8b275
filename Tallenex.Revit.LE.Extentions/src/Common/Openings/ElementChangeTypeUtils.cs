/*
 * Turns ElementChangeType values into localized captions, text colors and tree-node styles, and
 * decides which values count as real changes. NodesWithChanges is built once in the static
 * constructor from the same localization keys GetName uses, so a caption produced by GetName can
 * be looked up in it. GetColor and GetTreeViewNodeStyle use the same five colors, and the style
 * also makes Add bold.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using System.Windows.Forms;
using System.Drawing;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public static class ElementChangeTypeUtils
    {
        /// <summary>
        /// Public and settable, so any caller can replace or change this one set, which every user
        /// of the class shares.
        /// </summary>
        public static HashSet<String> NodesWithChanges;

        /// <summary>
        /// Runs once before first use. The set holds GetName's captions for Delete, CreateNew,
        /// ChangePosition, ChangeDimension, ChangeShape, ChangeHost, ChangeCutOffset,
        /// ChangeInsulThick and Unjoin, but not the captions for Add or NotFound.
        /// </summary>
        static ElementChangeTypeUtils()
        {
            HashSet<String> nodes = new HashSet<String>();
            // These keys must stay in step with GetName, or lookups of its captions stop matching.
            nodes.Add(Mui.Localization.GetString("globalCaptionDelete"));
            nodes.Add(Mui.Localization.GetString("globalCaptionCreateNew"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangePosition"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangeDimension"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangeShape"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangeHost"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangeCutOffset"));
            nodes.Add(Mui.Localization.GetString("globalCaptionChangeInsulThick"));
            nodes.Add(Mui.Localization.GetString("globalCaptionUnjoin"));
            // GetName falls back to the enum name for INVALID, so this literal matches the caption
            // it returns for that value.
            nodes.Add("INVALID");
            NodesWithChanges = nodes;
        }

        /// <summary>
        /// Each listed value maps to its own localization key. Add uses the Created caption, and
        /// NotFound uses a separate not-found-in-XML caption.
        /// </summary>
        public static string GetName(ElementChangeType changeType)
        {
            switch (changeType)
            {
                case ElementChangeType.Add:
                    {
                        return Mui.Localization.GetString("globalCaptionCreated");
                    }
                case ElementChangeType.Delete:
                    {
                        return Mui.Localization.GetString("globalCaptionDelete");
                    }
                case ElementChangeType.CreateNew:
                    {
                        return Mui.Localization.GetString("globalCaptionCreateNew");
                    }
                case ElementChangeType.ChangePosition:
                    {
                        return Mui.Localization.GetString("globalCaptionChangePosition");
                    }
                case ElementChangeType.ChangeDimension:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeDimension");
                    }
                case ElementChangeType.NotFound:
                    {
                        return Mui.Localization.GetString("globalCaptionNotFoundInXml");
                    }
                case ElementChangeType.ChangeShape:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeShape");
                    }
                case ElementChangeType.ChangeHost:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeHost");
                    }
                case ElementChangeType.ChangeCutOffset:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeCutOffset");
                    }
                case ElementChangeType.ChangeInsulThick:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeInsulThick");
                    }
                case ElementChangeType.Unjoin:
                    {
                        return Mui.Localization.GetString("globalCaptionUnjoin");
                    }
                // Values without a case, such as None or INVALID, show their enum name.
                default:
                    {
                        return changeType.ToString();
                    }

            }
        }

        /// <summary>
        /// INVALID, None and NotFound are not changes; every other value, including Add, is.
        /// </summary>
        public static bool IsChangedChangeType(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound:
                        {
                            return false;
                        }
                    default:
                        {
                            return true;
                        }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same as IsChangedChangeType except that Add is also excluded, so a newly added element
        /// does not count as changed here.
        /// </summary>
        public static bool IsChangedChangeTypeJoined(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound:
                    case ElementChangeType.Add:
                        {
                            return false;
                        }
                    default:
                        {
                            return true;
                        }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Delete is red, CreateNew green, ChangePosition orange and ChangeDimension blue. Add and
        /// every other value fall back to black.
        /// </summary>
        public static Color GetColor(ElementChangeType changeType)
        {
            switch (changeType)
            {
                case ElementChangeType.Add:
                    {
                        return Color.Black;
                    }
                case ElementChangeType.Delete:
                    {
                        return Color.Red;
                    }
                case ElementChangeType.CreateNew:
                    {
                        return Color.Green;
                    }
                case ElementChangeType.ChangePosition:
                    {
                        return Color.Orange;
                    }
                case ElementChangeType.ChangeDimension:
                    {
                        return Color.Blue;
                    }
                default:
                    {
                        return Color.Black;
                    }
            }
        }

        /// <summary>
        /// Starts from a new TreeViewNodeStyle and sets the same colors as GetColor. Add is also
        /// made bold, and values without a case get the style exactly as constructed.
        /// </summary>
        public static TreeViewNodeStyle GetTreeViewNodeStyle(ElementChangeType changeType)
        {
            TreeViewNodeStyle treeViewNodeStyle = new TreeViewNodeStyle();
            switch (changeType)
            {
                case ElementChangeType.Add:
                    {
                        treeViewNodeStyle.Bold = true;
                        treeViewNodeStyle.TextColor = Color.Black;
                        break;
                    }
                case ElementChangeType.Delete:
                    {
                        treeViewNodeStyle.TextColor = Color.Red;
                        break;
                    }
                case ElementChangeType.CreateNew:
                    {
                        treeViewNodeStyle.TextColor = Color.Green;
                        break;
                    }
                case ElementChangeType.ChangePosition:
                    {
                        treeViewNodeStyle.TextColor = Color.Orange;
                        break;
                    }
                case ElementChangeType.ChangeDimension:
                    {
                        treeViewNodeStyle.TextColor = Color.Blue;
                        break;
                    }
            }
            return treeViewNodeStyle;
        }
    }
}
