/*
 * Describes one parameter by its origin, kind, storage type, display type and names, and gives it
 * a text identity. ID joins the first four values and the internal name into one string. Equals,
 * the == and != operators and GetHashCode all go through that identity, so the display name and
 * Exists never affect equality. DisplaySystemType and StorageSystemType map the storage enum onto
 * .NET types, and ToListBoxItem wraps the object with its display name for a list.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.HellperClasses;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMParameter
    {
        #region Properties

        public ParameterType Type;
        public ParameterStorageType StorageType;
        public ParameterStorageType DisplayType;
        public ParameterSource Source;
        /// <summary>
        /// These default texts stay only when the parameterless constructor is used and nothing
        /// overwrites them.
        /// </summary>
        public string InternalName = "Internal name";
        public string DisplayName = "Display name";
        /// <summary>
        /// Set by callers and left out of the identity, so changing it never changes equality.
        /// </summary>
        public bool Exists;

        #endregion Properties

        #region Methodes
        public SMParameter()
        {
 
        }

        /// <summary>
        /// Arguments are copied straight into the fields with no checks.
        /// </summary>
        public SMParameter(SMParameter.ParameterType type, SMParameter.ParameterSource source, SMParameter.ParameterStorageType storageType, SMParameter.ParameterStorageType displayType, String internalName, String displayName, bool exists)
        {
            this.Type = type;
            this.Source = source;
            this.StorageType = storageType;
            this.DisplayType = displayType;
            this.InternalName = internalName;
            this.DisplayName = displayName;
            Exists = exists;
        }

        public SMParameterId ID()
        {
            // Example: Instance, Parameter, Double, String and "Width" give
            // "Instance-Parameter-Double-String-Width".
            return new SMParameterId(this.Source.ToString() + "-" + this.Type.ToString() + "-" + this.StorageType.ToString() + "-" + this.DisplayType.ToString() + "-" +  this.InternalName);
        }

        public System.Type DisplaySystemType()
        {
            // Only Integer, Double and String map to a type, while Undefined and ElementId reach
            // the default and throw.
            switch (this.DisplayType)
            {
                case ParameterStorageType.Integer:
                    {
                        return typeof(int);
                    }

                case ParameterStorageType.Double:
                    {
                        return typeof(double);
                    }

                case ParameterStorageType.String:
                    {
                        return typeof(String);
                    }

                default:
                    {
                        throw new Exception(" type not defined");
                    }
            }
        }

        public System.Type StorageSystemType()
        {
            // Uses the same mapping as DisplaySystemType but reads StorageType, so an Integer
            // value can still be shown as a String.
            switch (this.StorageType)
            {
                case ParameterStorageType.Integer:
                    {
                        return typeof(int);
                    }

                case ParameterStorageType.Double:
                    {
                        return typeof(double);
                    }

                case ParameterStorageType.String:
                    {
                        return typeof(String);
                    }

                default:
                    {
                        throw new Exception(" type not defined");
                    }
            }
        }

        public override bool Equals(Object obj)
        {
            // Compares by the composite ID string, so two instances that differ only in display
            // name or Exists count as equal.
            if (obj is SMParameter)
            {
                SMParameter param = (SMParameter)obj;
                return (param.ID().Value == this.ID().Value);
            }
            else
            {
                return false;
            }
        }

        public static bool operator ==(SMParameter a, SMParameter b)
        {
            try
            {
                // If both are null, or both are same instance, return true.
                if (System.Object.ReferenceEquals(a, b))
                {
                    return true;
                }

                // If one is null, but not both, return false.
                if (((object)a == null) || ((object)b == null))
                {
                    return false;
                }

                // Return true if the fields match:
                return a.Equals(b);
            }
            catch { }
            // Reached only when Equals throws, and any exception is swallowed and read as not
            // equal.
            return false;
        }

        public static bool operator !=(SMParameter a, SMParameter b)
        {
            return !(a == b);
        }

        public MyListBoxItem ToListBoxItem()
        {
            return new MyListBoxItem(this, this.DisplayName);
        }

        public SMParameter Clone()
        {
            // MemberwiseClone is shallow, but every field is an enum, bool or string, so the copy
            // shares no changeable state with the source.
            SMParameter other = (SMParameter)this.MemberwiseClone();
            return other;
        }

        public override int GetHashCode()
        {
            return this.ID().GetHashCode();
        }

        #endregion Methodes

        public enum ParameterType
        {
            NotDefined,
            Parameter,
            BuildInParameter,
            Calculated
        }

        /// <summary>
        /// One enum serves both the StorageType and DisplayType fields.
        /// </summary>
        public enum ParameterStorageType
        {
            Undefined,
            Integer,
            Double,
            String,
            ElementId
        }

        public enum ParameterSource
        {
            NotDefined,
            Instance,
            Type,
            Family,
            Host,
            HostType,
            Space
        }
    }
}
