/*
 * Turns ElementChangeType values into what a change tree shows: localized captions, text colours
 * and node styles. It also decides which values count as changes. GetName and the NodesWithChanges
 * set share the same localization keys. As a result, a caption produced by GetName can be tested
 * against the set to see whether a node reports a change. GetColor and GetTreeViewNodeStyle use
 * one palette: Add black, Delete red, CreateNew green, ChangedPosition orange and ChangedDimension
 * blue. Every other value gets black or the style defaults.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3;


namespace Tallenex.Revit.LorroZo.Common.Openings
{
    public static class ElementChangeTypeUtils
    {
        /// <summary>
        /// Public and mutable, and filled once by the static constructor. Example:
        /// GetName(ChangedShape) is in the set, but GetName(Add) and GetName(NotFound) are not.
        /// </summary>
        public static HashSet<string> NodesWithChanges;

        /// <summary>
        /// Each listed value maps to one Mui.Localization key. For example, ChangedHost is looked
        /// up under "globalCaptionChangeHost".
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
                case ElementChangeType.ChangedPosition:
                    {
                        return Mui.Localization.GetString("globalCaptionChangePosition");
                    }
                case ElementChangeType.ChangedDimension:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeDimension");
                    }
                case ElementChangeType.NotFound:
                    {
                        return Mui.Localization.GetString("globalCaptionNotFoundInXml");
                    }                              
                case ElementChangeType.ChangedShape:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeShape");
                    }
                case ElementChangeType.ChangedHost:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeHost");
                    }
                case ElementChangeType.ChangedCutOffsetRevitAR:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeCutOffset");
                    }
                case ElementChangeType.ChangedInsulThicknessRevitAR:
                    {
                        return Mui.Localization.GetString("globalCaptionChangeInsulThick");
                    }
                case ElementChangeType.Unjoin:
                    {
                        return Mui.Localization.GetString("globalCaptionUnjoin");
                    }
            }
            // Values with no case, such as None or INVALID, fall back to the enum member name, so
            // INVALID yields "INVALID".
            return changeType.ToString();
        }






        /// <summary>
        /// Returns true for every value except INVALID, None and NotFound, including Add and any
        /// value not named here.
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
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Same as IsChangedChangeType but Add is also excluded. So Add gives false here and true
        /// there, while ChangedHost gives true in both.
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
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Only five values get a colour of their own; anything else, for example ChangedShape or
        /// Unjoin, comes back black, the same as Add.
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
                case ElementChangeType.ChangedPosition:
                    {
                        return Color.Orange;
                    }
                case ElementChangeType.ChangedDimension:
                    {
                        return Color.Blue;
                    }
            }
            return Color.Black;
        }


        /// <summary>
        /// Returns a new style on each call, so a caller may change it without affecting other
        /// nodes. Values outside the five listed cases keep TreeViewNodeStyle's defaults.
        /// </summary>
        public static TreeViewNodeStyle GetTreeViewNodeStyle(ElementChangeType changeType)
        {
            TreeViewNodeStyle nodeStyle = new TreeViewNodeStyle();

            switch (changeType)
            {
                case ElementChangeType.Add:
                    {
                        // Add is the only value that sets Bold; its colour matches the GetColor
                        // result.
                        nodeStyle.Bold = true;
                        nodeStyle.TextColor = Color.Black;
                        break;
                    }
                case ElementChangeType.Delete:
                    {
                        nodeStyle.TextColor = Color.Red;
                        break;
                    }
                case ElementChangeType.CreateNew:
                    {
                        nodeStyle.TextColor = Color.Green;
                        break;
                    }
                case ElementChangeType.ChangedPosition:
                    {
                        nodeStyle.TextColor = Color.Orange;
                        break;
                    }
                case ElementChangeType.ChangedDimension:
                    {
                        nodeStyle.TextColor = Color.Blue;
                        break;
                    }
            }
            return nodeStyle;
        }

        /// <summary>
        /// Runs once, before the class is first used. Captions are fetched then and stay fixed, so
        /// a later change to the localization language does not update the set.
        /// </summary>
        static ElementChangeTypeUtils()
        {
            NodesWithChanges = new HashSet<string>();
            // The keys match GetName's cases except Add and NotFound, so created and not-found
            // nodes are not treated as changed.
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionDelete"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionCreateNew"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangePosition"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangeDimension"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangeShape"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangeHost"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangeCutOffset"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionChangeInsulThick"));
            NodesWithChanges.Add(Mui.Localization.GetString("globalCaptionUnjoin"));
            // The literal matches GetName's fallback for INVALID, which is the enum member name.
            NodesWithChanges.Add("INVALID");
        }

    }
}
