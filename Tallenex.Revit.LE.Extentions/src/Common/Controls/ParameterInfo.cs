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
        // 022's: the parameter's type and whether it can be changed.
        public ParameterType ParameterType = ParameterType.Invalid;
        public bool IsReadOnly;

        public ParameterInfo()
        {
        }

        public ParameterInfo(string name, StorageType storageType, string mlCode)
        {
            Name = name;
            StorageType = storageType;
            this.mlCode = mlCode;
        }

        /// <summary>
        /// The shared parameter's GUID as text (the key of its column); null when not shared.
        /// </summary>
        public string Guid;

        /// <summary>
        /// A column of a table (022's grids): instance or type, its group and caption code.
        /// </summary>
        public ParameterInfo(string name, bool instance, string group, string mlCode)
        {
            Name = name;
            Instance = instance;
            Group = group;
            this.mlCode = mlCode;
        }

        public ParameterInfo(string name, StorageType storageType) : this(name, storageType, null)
        {
        }

        /// <summary>
        /// The parameter as found on an element (instance) or on its type.
        /// </summary>
        public ParameterInfo(Parameter parameter, bool instance) : this(parameter.Definition.Name, parameter.StorageType, null)
        {
            Instance = instance;
            ParameterId = parameter.Id.IntegerValue;
            BuiltinParam = ParameterId < 0 ? (BuiltInParameter)ParameterId : BuiltInParameter.INVALID;
            IsBuiltinParameter = ParameterId < 0;
            IsShared = parameter.IsShared;
            SharedGUID = parameter.IsShared ? parameter.GUID : System.Guid.Empty;
            Guid = parameter.IsShared ? parameter.GUID.ToString() : null;
        }

        /// <summary>
        /// How the column is worked out (the quantities browser's "Total": summed over a group).
        /// </summary>
        public System.Collections.Generic.List<Serializations.KeyValue> KeyValueList;
    }
}
