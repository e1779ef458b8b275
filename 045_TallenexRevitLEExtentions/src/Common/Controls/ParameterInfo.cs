using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// A parameter as a column of the element grids: its name, storage type and the caption's
    /// localisation code, and how to find it on an element (built-in id, or its own id).
    /// </summary>
    public class ParameterInfo
    {
        public string Name;
        public StorageType StorageType;
        public string mlCode;
        public bool IsBuiltinParameter;
        public bool Instance = true;
        public BuiltInParameter BuiltinParam = BuiltInParameter.INVALID;
        public int ParameterId;
        public string Group;
        public string Value;
        public bool IsShared;
        public System.Guid SharedGUID;
        public DisplayUnitType DisplayUnitType = DisplayUnitType.DUT_UNDEFINED;

        public ParameterInfo()
        {
        }

        public ParameterInfo(string name, StorageType storageType, string mlCode)
        {
            Name = name;
            StorageType = storageType;
            this.mlCode = mlCode;
        }
    }
}
