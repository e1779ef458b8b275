// Stand-in for the CAD host's API type Parameter.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>A parameter stored on its element.</summary>
    public class Parameter
    {
        private static int nextId = 1000000;
        private readonly Element element;
        private object value;

        /// <summary>Stand-in only: adds a parameter to the element; its storage type follows the
        /// value (double, int, ElementId, else string).</summary>
        public Parameter(Element element, string name, object value)
        {
            this.element = element;
            this.value = value;
            Definition = new InternalDefinition(name, BuiltInParameter.INVALID, null);
            Id = new ElementId(nextId++);
            StorageType = value is double ? StorageType.Double : value is int ? StorageType.Integer
                : value is ElementId ? StorageType.ElementId : StorageType.String;
            Definition.parameterType = StorageType == StorageType.String ? ParameterType.Text : StorageType == StorageType.Integer ? ParameterType.Integer : StorageType == StorageType.Double ? ParameterType.Number : ParameterType.Invalid;
            element.parameters.Add(this);
        }

        /// <summary>Stand-in only: a built-in parameter (guid empty) or a shared one (guid set), of
        /// the data type; a read-only one can't be set.</summary>
        public Parameter(Element element, string name, object value, ForgeTypeId dataType, BuiltInParameter builtInParameter, Guid guid, bool isReadOnly)
            : this(element, name, value)
        {
            Definition = new InternalDefinition(name, builtInParameter, dataType) { parameterType = Definition.parameterType };
            if (builtInParameter != BuiltInParameter.INVALID)
                Id = new ElementId((int)builtInParameter);
            GUID = guid;
            IsReadOnly = isReadOnly;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public ElementId Id { get; }
        public Element Element => element;
        public Guid GUID { get; }
        public bool IsShared => GUID != Guid.Empty;
        public bool IsReadOnly { get; }
        public bool HasValue => value != null;

        /// <summary>The unit the document shows this parameter's spec in.</summary>
        public ForgeTypeId GetUnitTypeId() => element.Document.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();

        /// <summary>Older API: the display unit of the parameter's spec.</summary>
        public DisplayUnitType DisplayUnitType => element.Document.GetUnits().GetFormatOptions(Definition.ParameterType == ParameterType.Length ? UnitType.UT_Length : UnitType.UT_Number).DisplayUnits;

        /// <summary>Stand-in only: the same parameter, with its value, on another element.</summary>
        internal void CopyTo(Element other)
        {
            Parameter copy = new Parameter(other, Definition.Name, value, Definition.GetDataType(), (Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID, GUID, IsReadOnly);
        }

        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public double AsDouble() => StorageType == StorageType.Double ? (double)value : 0;
        public int AsInteger() => StorageType == StorageType.Integer ? (int)value : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)value : ElementId.InvalidElementId;

        /// <summary>The value as shown to the user: a referenced element's name, else the value as text.</summary>
        public string AsValueString() => StorageType == StorageType.ElementId
            ? element.Document.GetElement((ElementId)value)?.Name
            : Convert.ToString(value, CultureInfo.InvariantCulture);

        public bool Set(string value) => Store(StorageType.String, value);
        public bool Set(double value) => Store(StorageType.Double, value);
        public bool Set(int value) => Store(StorageType.Integer, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        /// <summary>Sets a number given as AsValueString shows it.</summary>
        public bool SetValueString(string text) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && Set(number);

        private bool Store(StorageType type, object newValue)
        {
            if (type != StorageType || IsReadOnly)
                return false;
            object old = value;
            element.Document.Changed(() => value = old);
            value = newValue;
            return true;
        }
    }
}
