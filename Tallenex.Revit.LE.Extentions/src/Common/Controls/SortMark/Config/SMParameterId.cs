using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A sort-mark parameter's identity (source, kind, storage, display type and internal name
    /// joined by dashes); equal when the text is equal.
    /// </summary>
    [Serializable]
    public class SMParameterId
    {
        public string Value;

        public SMParameterId()
        {
        }

        public SMParameterId(string value)
        {
            Value = value;
        }

        public override bool Equals(object obj)
        {
            SMParameterId other = obj as SMParameterId;
            return other != null && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
