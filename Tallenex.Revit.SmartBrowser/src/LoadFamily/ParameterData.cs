/*
 * Holds one family parameter for the family catalogue XML. The simple constructor fills the name,
 * the value as text and two flags. The grid constructor fills Revit's storage, unit, type, group
 * and built-in ids instead. Every public field except the state element and the comparison result
 * is written as an attribute of the parameter's element. A field whose attribute is absent when
 * reading keeps its initializer value.
 */
using System.Xml.Serialization;

namespace LoadFamily
{
    /// <summary>
    /// This object used to create a new DataFile
    /// </summary>
    public class ParameterData
    {
        [XmlAttribute]
        public string ParameterName = string.Empty;

        /// <summary>
        /// In the refreshed catalogue this is never empty, because the reader skips parameters
        /// whose value text is empty.
        /// </summary>
        [XmlAttribute]
        public string ParameterValue = string.Empty;

        [XmlAttribute]
        public bool ParameterIsInstance = false;

        /// <summary>
        /// True when the parameter's Revit storage is Double. The grid constructor leaves it false
        /// and records the storage in BuiltInStorageType instead.
        /// </summary>
        [XmlAttribute]
        public bool ParameterIsDouble = false;


        // What the newer catalogue also stores of a parameter (read back by Families by these
        // attribute names), and the modify form's state of it.
        [XmlAttribute]
        public string ParameterUnits = string.Empty;

        [XmlAttribute]
        public string ParameterGroup = string.Empty;

        [XmlAttribute]
        public string ParameterType = string.Empty;

        /// <summary>
        /// Neither constructor sets this, so it stays 0.0 unless it is assigned or read from an
        /// attribute.
        /// </summary>
        [XmlAttribute]
        public double ParameterApiValue = 0.0;

        /// <summary>
        /// XmlSerializer writes enum fields as the member's name. Reading a file whose name is not
        /// a member of the loaded Revit API enum makes deserialization throw.
        /// </summary>
        [XmlAttribute]
        public Autodesk.Revit.DB.DisplayUnitType DisplayUnitTypeParameter = Autodesk.Revit.DB.DisplayUnitType.DUT_UNDEFINED;

        [XmlAttribute]
        public Autodesk.Revit.DB.StorageType BuiltInStorageType = Autodesk.Revit.DB.StorageType.None;

        [XmlAttribute]
        public Autodesk.Revit.DB.BuiltInParameterGroup BuiltInParamGroup = Autodesk.Revit.DB.BuiltInParameterGroup.INVALID;

        [XmlAttribute]
        public Autodesk.Revit.DB.BuiltInParameter BuiltInParam = Autodesk.Revit.DB.BuiltInParameter.INVALID;

        [XmlAttribute]
        public Autodesk.Revit.DB.ParameterType BuiltInParameterType = Autodesk.Revit.DB.ParameterType.Invalid;

        [XmlAttribute]
        public bool isShared = false;

        [XmlAttribute]
        public bool isReadOnly = false;

        [XmlAttribute]
        public bool IsDeterminedByFormula = false;

        [XmlAttribute]
        public string Formula = string.Empty;

        /// <summary>
        /// Written as a child element rather than an attribute, because an attribute can only hold
        /// a simple value. None of the three constructors sets it.
        /// </summary>
        [XmlElement(ElementName = "parameterState")]
        public Tallenex.Revit.SmartBrowser.ModifyManager.ParamInfoForModifyState parameterState;

        /// <summary>
        /// Excluded from XML, so it is never restored from a file and has to be filled in again
        /// after each load.
        /// </summary>
        [XmlIgnore]
        public XMLDataClases.FamilyComparisionResult comparisionResult;

        /// <summary>
        /// Leaves the storage, unit, group, type and built-in id fields at their defaults.
        /// </summary>
        public ParameterData(string ParameterName, string ParameterValue, bool ParameterIsInstance, bool ParameterIsDouble)
        {
            this.ParameterName = ParameterName;
            this.ParameterValue = ParameterValue;
            this.ParameterIsInstance = ParameterIsInstance;
            this.ParameterIsDouble = ParameterIsDouble;
        }

        /// <summary>
        /// A parameter as the family grid lists it: its storage, unit, type, group and built-in id,
        /// the grid's group name, and whether it is an instance, shared or read-only parameter.
        /// </summary>
        public ParameterData(string ParameterName, Autodesk.Revit.DB.StorageType storageType, Autodesk.Revit.DB.DisplayUnitType displayUnitType,
            Autodesk.Revit.DB.ParameterType parameterType, Autodesk.Revit.DB.BuiltInParameterGroup parameterGroup, Autodesk.Revit.DB.BuiltInParameter builtInParameter,
            string group, bool isInstance, bool isShared, bool isReadOnly)
        {
            this.ParameterName = ParameterName;
            this.BuiltInStorageType = storageType;
            this.DisplayUnitTypeParameter = displayUnitType;
            this.BuiltInParameterType = parameterType;
            this.BuiltInParamGroup = parameterGroup;
            this.BuiltInParam = builtInParameter;
            this.ParameterGroup = group;
            this.ParameterIsInstance = isInstance;
            this.isShared = isShared;
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading;
        /// every field keeps its initializer.
        /// </summary>
        public ParameterData()
        {

        }

    }
}
