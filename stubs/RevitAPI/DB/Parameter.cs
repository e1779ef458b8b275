// Stand-in for the CAD host's API type Parameter.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>A parameter stored on its element.</summary>
    public class Parameter
    {
        private readonly Element element;
        private object value;

        /// <summary>Stand-in only: adds a parameter to the element; its storage type follows the
        /// value (double, int, ElementId, else string).</summary>
        public Parameter(Element element, string name, object value)
        {
            this.element = element;
            this.value = value;
            Definition = new Definition(name);
            StorageType = value is double ? StorageType.Double : value is int ? StorageType.Integer
                : value is ElementId ? StorageType.ElementId : StorageType.String;
            element.parameters.Add(this);
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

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

        private bool Store(StorageType type, object newValue)
        {
            if (type != StorageType)
                return false;
            object old = value;
            element.Document.Changed(() => value = old);
            value = newValue;
            return true;
        }
    }
}
