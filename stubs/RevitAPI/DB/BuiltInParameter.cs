// Stand-in for the CAD host's API type BuiltInParameter.
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ELEM_TYPE_PARAM = -1002001,
        ELEM_FAMILY_PARAM = -1002002,
        HOST_ID_PARAM = -1001001,
        LEVEL_PARAM = -1001002,
        FAMILY_LEVEL_PARAM = -1001003,
        INSTANCE_FREE_HOST_PARAM = -1001004,
        PHASE_CREATED = -1001005,
        FAMILY_PHASE_CREATED_PARAM = -1001006,
        DATUM_TEXT = -1001007,
        PLAN_VIEW_LEVEL = -1001008,
        RBS_START_LEVEL_PARAM = -1001009,
        TRUSS_END_LEVEL_EXTERIOR = -1001010,
        ROOM_LEVEL_ID = -1001011,
        ROOM_PHASE_ID = -1001012,
        ROOM_DEPARTMENT = -1001013,
        ROOM_TYPE = -1001014,
    }
}
