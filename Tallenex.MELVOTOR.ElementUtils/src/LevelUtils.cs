/*
 * Resolves the level of a Revit element by trying many sources in a fixed order, and lists a
 * document's levels. GetLevelAndLevelName stops at the first source that yields a Level, or at one
 * that yields only a level name. GetLevel then turns such a name into a Level by searching the
 * document's levels for that exact name. The room lookup goes through SpatialElementUtils, early
 * or late in the order depending on a flag, and assembly instances can fall back to the levels of
 * their members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public class LevelUtils {

        /// <summary>
        /// The document's levels, lowest first.
        /// </summary>
        public static List<Level> GetDocumentLevels(Document document) {
            return new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToList();
        }

        /// <summary>
        /// Reads only the element's LevelId; an invalid id, a non-level element or any exception
        /// gives null.
        /// </summary>
        public static Level Level(Element element) {
            Level level = null;
            try {
                if (element != null) {
                    ElementId levelId = element.LevelId;
                    if (levelId != ElementId.InvalidElementId) {
                        level = CollectorUtils.GetElement(element.Document, levelId) as Level;
                    }
                }
            } catch {
                level = null;
            }

            return level;
        }

        public static Level GetLevel(Element element, bool checkAssemblyMembers = false) {
            Level level = null; string levelNm = null;
            GetLevelAndLevelName(element, ref level, ref levelNm, checkAssemblyMembers: checkAssemblyMembers);

            if (level == null && levelNm != null) {
                // DATUM_TEXT is the level's name, so this matches levels whose name equals levelNm
                // exactly.
                ParameterValueProvider valProvider = new ParameterValueProvider(new ElementId(BuiltInParameter.DATUM_TEXT));
                FilterStringEquals strCriteria = new FilterStringEquals();
                ElementParameterFilter elemParFilter = new ElementParameterFilter(new FilterStringRule(valProvider, strCriteria, levelNm));

                FilteredElementCollector col = new FilteredElementCollector(element.Document);
                col.OfClass(typeof(Level));
                col.WherePasses(elemParFilter);

                List<Element> elems = col.ToElements().ToList();
                // Takes the first matching level; with none, null is returned.
                foreach (Element el in elems) {
                    level = el as Level;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// Sources in order: LevelId, FAMILY_LEVEL_PARAM, a truss's TRUSS_END_LEVEL_EXTERIOR,
        /// RBS_START_LEVEL_PARAM, the containing room (unless checkForRoomLevelInEnd),
        /// ROOM_LEVEL_ID, the name from INSTANCE_FREE_HOST_PARAM, the name from PLAN_VIEW_LEVEL,
        /// LEVEL_PARAM, the room (when checkForRoomLevelInEnd), the element itself if it is in the
        /// Levels category, and finally assembly members. levelName is reset to null before any
        /// source is tried.
        /// </summary>
        public static void GetLevelAndLevelName(Element element, ref Level level, ref string levelName, bool skipIfPhaseNull = false, bool checkForRoomLevelInEnd = false, bool checkAssemblyMembers = false) {
            level = Level(element);
            levelName = null;
            if (level != null) {
                return;
            }

            Parameter p_levelIsParam = ParameterUtilsAc.GetParameter(element, BuiltInParameter.FAMILY_LEVEL_PARAM);
            // -1 is the value of InvalidElementId, so unset parameters are skipped; an id that
            // resolves to something other than a Level also falls through to the next source.
            if (p_levelIsParam != null && p_levelIsParam.AsElementId().IntOrLong() != -1) {
                Element levelEl = CollectorUtils.GetElement(element.Document, p_levelIsParam.AsElementId());
                if (levelEl != null) {
                    if (levelEl is Autodesk.Revit.DB.Level) {
                        level = levelEl as Level;
                        return;
                    }
                }
            }

            // Only trusses are checked for their end level.
            if (element is Truss) {
                Parameter p_TrussLevel = ParameterUtilsAc.GetParameter(element, BuiltInParameter.TRUSS_END_LEVEL_EXTERIOR);
                if (p_TrussLevel != null && p_TrussLevel.AsElementId().IntOrLong() != -1) {
                    Element levelEl = CollectorUtils.GetElement(element.Document, p_TrussLevel.AsElementId());
                    if (levelEl != null) {
                        if (levelEl is Autodesk.Revit.DB.Level) {
                            level = levelEl as Level;
                            return;
                        }
                    }
                }
            }

            Parameter p_hostLevel_Id = ParameterUtilsAc.GetParameter(element, BuiltInParameter.RBS_START_LEVEL_PARAM);
            if (p_hostLevel_Id != null && p_hostLevel_Id.AsElementId().IntOrLong() != -1) {
                Element levelEl = CollectorUtils.GetElement(element.Document, p_hostLevel_Id.AsElementId());
                if (levelEl != null) {
                    if (levelEl is Autodesk.Revit.DB.Level) {
                        level = levelEl as Level;
                        return;
                    }
                }
            }


            // With checkForRoomLevelInEnd false, the room is tried here, before the level
            // parameters below. With it true, the same lookup runs near the end instead.
            if (!checkForRoomLevelInEnd) {
                Room room = SpatialElementUtils.GetRoom(element, true, skipIfPhaseNull);
                if (room != null) {
                    Level l = Level(room);
                    if (l != null) {
                        level = l;
                        return;
                    }
                }
            }

            Parameter roomLevel_Id = ParameterUtilsAc.GetParameter(element, BuiltInParameter.ROOM_LEVEL_ID);
            if (roomLevel_Id != null && roomLevel_Id.AsElementId().IntOrLong() != -1) {
                Element levelEl = CollectorUtils.GetElement(element.Document, roomLevel_Id.AsElementId());
                if (levelEl != null) {
                    if (levelEl is Autodesk.Revit.DB.Level) {
                        level = levelEl as Level;
                        return;
                    }
                }
            }

            Parameter p_levelName = ParameterUtilsAc.GetParameter(element, BuiltInParameter.INSTANCE_FREE_HOST_PARAM);
            if (p_levelName != null) {
                try {
                    // Keeps the text after the last colon, trimmed: "Level : Level 2" gives "Level
                    // 2", and text without a colon is kept whole. A null string throws in Split,
                    // and the catch moves on to the next source.
                    string[] levelNameSplit = p_levelName.AsString().Split(':');
                    levelName = levelNameSplit[levelNameSplit.Length - 1].Trim();
                    return;
                } catch {
                }
            }

            Parameter p_Place_rooms = ParameterUtilsAc.GetParameter(element, BuiltInParameter.PLAN_VIEW_LEVEL);
            // Any PLAN_VIEW_LEVEL parameter ends the search with its text as the name, even when
            // that text is null.
            if (p_Place_rooms != null) {
                try {
                    levelName = p_Place_rooms.AsString();
                    return;
                } catch {
                }
            }

            if (level == null) {
                // Reached only when neither name source applied, since each returns once its
                // parameter exists and is read.
                Parameter Place_Levels = ParameterUtilsAc.GetParameter(element, BuiltInParameter.LEVEL_PARAM);
                if (Place_Levels != null && Place_Levels.AsElementId().IntOrLong() != -1) {
                    Element levelEl = CollectorUtils.GetElement(element.Document, Place_Levels.AsElementId());
                    if (levelEl != null) {
                        if (levelEl is Autodesk.Revit.DB.Level) {
                            level = levelEl as Level;
                            return;
                        }
                    }
                }
            }


            if (checkForRoomLevelInEnd) {
                Room room = SpatialElementUtils.GetRoom(element, true, skipIfPhaseNull);
                if (room != null) {
                    Level l = Level(room);
                    if (l != null) {
                        level = l;
                        return;
                    }
                }
            }

            try {
                // An element in the Levels category that gets this far is returned as the Level
                // together with its name. An element with no category throws here, and the catch
                // lets the assembly step run.
                if (level == null && element.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Levels) {
                    level = element as Level;
                    levelName = element.Name;
                    return;
                }
            } catch {
            }

            if (level == null) {
                // Only the top call follows assembly members: the nested call leaves
                // checkAssemblyMembers at false, so assemblies inside members are not searched.
                if (checkAssemblyMembers) {
                    if (element is AssemblyInstance) {
                        AssemblyInstance assemblyInstance = element as AssemblyInstance;
                        ICollection<ElementId> ids = new List<ElementId>();
                        ids = assemblyInstance.GetMemberIds();

                        ElementId assemblyCategoryId = assemblyInstance.NamingCategoryId;
                        // Only members in the assembly's naming category are tried.
                        Category casemblyCategory = element.Document.Settings.Categories[(BuiltInCategory)assemblyCategoryId.IntOrLong()];

                        foreach (ElementId id in ids) {
                            Element el = CollectorUtils.GetElement(element.Document, id);
                            if (el != null && el.Category != null) {
                                if (el.Category.Id.IntOrLong() == casemblyCategory.Id.IntOrLong()) {
                                    // The first member that gives a Level ends the search.
                                    // Otherwise the name left by the last member tried stays in
                                    // levelName, for GetLevel to resolve.
                                    GetLevelAndLevelName(el, ref level, ref levelName, skipIfPhaseNull, checkForRoomLevelInEnd);
                                    if (level != null) {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return;
        }
    }
}
