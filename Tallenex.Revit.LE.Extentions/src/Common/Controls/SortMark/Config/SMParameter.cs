/*
 * Describes one parameter by kind, source, storage type, display type and names, and gives it an
 * identity string built from those parts. Equals, GetHashCode and the == and != operators all go
 * through that identity, so DisplayName and Exists play no part in whether two instances compare
 * equal. DisplaySystemType and StorageSystemType map the storage enum to a .NET type, and
 * ToListBoxItem wraps the instance for list display.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMParameter
    {

        public enum ParameterType
        {
            NotDefined,
            Parameter,  // Обычный параметр
            BuildInParameter,  // Built-in параметр
            Calculated // Вычисляемый
        }
        public enum ParameterStorageType
        {
            Undefined = 0,
            Integer = 1,
            Double = 2,
            String = 3,
            ElementId = 4

        }
        public enum ParameterSource
        {
            NotDefined = 0,   // Неопределенный 
            Instance = 1,   // Из ревита
            Type = 2,      // Из ревита
            Family = 3,
            Host = 4,
            HostType = 5,
            Space = 6
        }
        public ParameterType Type;
        public ParameterStorageType StorageType;
        public ParameterStorageType DisplayType;
        public ParameterSource Source;
        /// <summary>
        /// These are placeholder texts that stay in place until a constructor or caller sets the
        /// real names.
        /// </summary>
        public string InternalName = "Internal name";
        public string DisplayName = "Display name";
        public bool Exists;

        public SMParameter() { }

        public SMParameter(ParameterType type, ParameterSource source, ParameterStorageType storageType, ParameterStorageType displayType, string internalName, string displayName, bool exists)
        {
            Type = type; Source = source; StorageType = storageType; DisplayType = displayType; InternalName = internalName; DisplayName = displayName; Exists = exists;
        }

        /// <summary>
        /// Joins the parts with hyphens; for example, Source Instance, Type Parameter, StorageType
        /// Double, DisplayType String and InternalName Width give
        /// "Instance-Parameter-Double-String-Width".
        /// </summary>
        public SMParameterId ID()
        {
            return new SMParameterId(Source.ToString() + "-" + Type.ToString() + "-" + StorageType.ToString() + "-" + DisplayType.ToString() + "-" + InternalName);
        }
        /// <summary>
        /// Only Integer, Double and String are mapped; Undefined and ElementId throw.
        /// </summary>
        public Type DisplaySystemType()
        {
            switch (DisplayType)
            {
                case ParameterStorageType.Integer:
                    return typeof(int);
                case ParameterStorageType.Double:
                    return typeof(double);

                case ParameterStorageType.String:
                    return typeof(string);
                default:
                    throw new Exception(" type not defined");
            }
        }
        public Type StorageSystemType()
        {
            switch (StorageType)
            {
                case ParameterStorageType.Integer:
                    return typeof(int);
                case ParameterStorageType.Double:
                    return typeof(double);

                case ParameterStorageType.String:
                    return typeof(string);
                default:
                    throw new Exception(" type not defined");
            }
        }

        /// <summary>
        /// A null argument, or any object that is not an SMParameter, gives false; otherwise the
        /// two identity strings are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SMParameter)
            {
                SMParameter temp = (SMParameter)obj;

                return temp.ID().Value == this.ID().Value;
            }

            return false;
        }


        /// <summary>
        /// The casts to object keep the null checks from calling this operator again, and
        /// ReferenceEquals already returns true when both sides are null. Any exception gives
        /// false.
        /// </summary>
        public static bool operator ==(SMParameter a, SMParameter b)
        {
            try
            {
                if (ReferenceEquals(a, b))
                {
                    return true;
                }

                if (((object)a == null) || ((object)b == null))
                {
                    return false;
                }

                return a.Equals(b);
            }
            catch
            {
            }

            return false;


        }
        public static bool operator !=(SMParameter a, SMParameter b)
        {
            return !(a == b);
        }

        public MyListBoxItem ToListBoxItem()
        {
            return new MyListBoxItem(this, DisplayName);
        }
        /// <summary>
        /// This is a shallow copy, but every field is an enum, string or bool, so the copy shares
        /// nothing mutable with the original.
        /// </summary>
        public SMParameter Clone()
        {
            return (SMParameter)this.MemberwiseClone();
        }
        public override int GetHashCode()
        {
            return ID().GetHashCode();
        }

    }
}
