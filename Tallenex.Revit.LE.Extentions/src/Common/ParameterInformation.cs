/*
 * Takes a snapshot of one Revit parameter's value and later writes it back onto an element. The
 * constructor records the storage type, the definition and the name, and reads only the value that
 * matches the storage type. Each restore method looks the parameter up on the target, by name or
 * by definition, and calls Set with the field for the recorded type. The variants differ in which
 * parameters they skip and which checks they make. Every variant catches all exceptions, so a
 * write that fails leaves the target unchanged without notice. Set needs an open transaction in
 * the target's document.
 */
#region

using Autodesk.Revit.DB;


#endregion

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class ParameterInformation
    {
        #region Private Fields

        /// <summary>
        /// Only one of the four value fields is filled, chosen by storageType. The others keep
        /// their defaults: 0 for the numbers and null for the string and ElementId.
        /// </summary>
        private StorageType storageType;
        private double doubleVal;
        private ElementId elementIdVal;
        private int intVal;
        private string stringVal;

        public Definition definition;
        private string parameterName;

        #endregion

        #region Constructors and Destructors

        public ParameterInformation(Parameter p)
        {
            storageType = p.StorageType;
            definition = p.Definition;
            parameterName = p.Definition.Name;
            // A parameter with StorageType.None matches no case, so no value is stored, and every
            // restore method later writes nothing for it.
            switch (p.StorageType)
            {
                case StorageType.Integer:
                    intVal = p.AsInteger();
                    break;

                case StorageType.Double:
                    doubleVal = p.AsDouble();
                    break;

                case StorageType.String:
                    stringVal = p.AsString();
                    break;

                case StorageType.ElementId:
                    elementIdVal = p.AsElementId();
                    break;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Looks the parameter up by its stored name instead of its definition, so it can match a
        /// parameter on a different instance that carries the same name. Unlike the other restore
        /// methods it does not check IsReadOnly or HasValue. Any exception from Set is caught and
        /// dropped.
        /// </summary>
        public void RestoreParameterByName(FamilyInstance fi)
        {
            try
            {
                Parameter p = fi.get_Parameter(parameterName);
                if (p != null)
                {
                    switch (storageType)
                    {
                        case StorageType.Integer:
                            p.Set(intVal);
                            break;

                        case StorageType.Double:
                            p.Set(doubleVal);
                            break;

                        case StorageType.String:
                            p.Set(stringVal);
                            break;

                        case StorageType.ElementId:
                            p.Set(elementIdVal);
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Skips the built-in computed host volume. Only built-in parameters have an
        /// InternalDefinition with a real BuiltInParameter, so shared and project parameters always
        /// pass this test. The value is written only when the target parameter is writable and
        /// already has a value. p is not null-checked here, so a missing parameter raises an
        /// exception inside the try, the catch drops it, and the element is left as it was.
        /// </summary>
        public void RestoreParameter(Element fi)
        {
            try
            {
                Parameter p = fi.get_Parameter(definition);
                if (!(definition is InternalDefinition &&
                    (definition as InternalDefinition).BuiltInParameter == BuiltInParameter.HOST_VOLUME_COMPUTED))
                {
                    if (!p.IsReadOnly && p.HasValue)
                    {
                        switch (storageType)
                        {
                            case StorageType.Integer:
                                p.Set(intVal);
                                break;

                            case StorageType.Double:
                                p.Set(doubleVal);
                                break;

                            case StorageType.String:
                                p.Set(stringVal);
                                break;

                            case StorageType.ElementId:
                                p.Set(elementIdVal);
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same steps as the Element overload. C# picks this overload whenever the argument's
        /// static type is FamilyInstance.
        /// </summary>
        public void RestoreParameter(FamilyInstance fi)
        {
            try
            {
                Parameter p = fi.get_Parameter(definition);
                if (!(definition is InternalDefinition &&
                    (definition as InternalDefinition).BuiltInParameter == BuiltInParameter.HOST_VOLUME_COMPUTED))
                {
                    if (!p.IsReadOnly && p.HasValue)
                    {
                        switch (storageType)
                        {
                            case StorageType.Integer:
                                p.Set(intVal);
                                break;

                            case StorageType.Double:
                                p.Set(doubleVal);
                                break;

                            case StorageType.String:
                                p.Set(stringVal);
                                break;

                            case StorageType.ElementId:
                                p.Set(elementIdVal);
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the Element and FamilyInstance overloads, this has no computed-volume exclusion.
        /// The write is gated only by the null, read-only and has-value checks.
        /// </summary>
        public void RestoreParameter(Wall fi)
        {
            try
            {
                Parameter p = fi.get_Parameter(definition);
                if (p != null && !p.IsReadOnly && p.HasValue)
                {
                    switch (storageType)
                    {
                        case StorageType.Integer:
                            p.Set(intVal);
                            break;

                        case StorageType.Double:
                            p.Set(doubleVal);
                            break;

                        case StorageType.String:
                            p.Set(stringVal);
                            break;

                        case StorageType.ElementId:
                            p.Set(elementIdVal);
                            break;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// When isWallRectangle is false, which is the default, the wall's length, computed area
        /// and computed volume are left alone and every other writable parameter that has a value
        /// is restored. Passing true restores those three as well.
        /// </summary>
        public void RestoreParameterSplitWall(Wall fi, bool isWallRectangle=false)
        {
            try
            {
                Parameter p = fi.get_Parameter(definition);
                if (p != null && !p.IsReadOnly && p.HasValue)
                {
                    // f starts true, so the rectangle case writes every parameter. Otherwise f
                    // becomes false exactly when the parameter's id equals one of the three
                    // built-in ids. Built-in parameter ids are the integer values of the
                    // BuiltInParameter enum, which is why the enum is cast for the comparison.
                    var f = true;
                    if(!isWallRectangle)
                    {
                        f = !(p.Id.IntegerValue == (int)BuiltInParameter.CURVE_ELEM_LENGTH ||
                              (p.Id.IntegerValue == (int)BuiltInParameter.HOST_VOLUME_COMPUTED) ||
                              (p.Id.IntegerValue == (int)BuiltInParameter.HOST_AREA_COMPUTED));
                    }
                    if (f)
                    {
                        switch (storageType)
                        {
                            case StorageType.Integer:
                                p.Set(intVal);
                                break;

                            case StorageType.Double:
                                p.Set(doubleVal);
                                break;

                            case StorageType.String:
                                p.Set(stringVal);
                                break;

                            case StorageType.ElementId:
                                p.Set(elementIdVal);
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Same checks as the Wall overload, applied to a parameter of a wall type instead of a
        /// wall instance.
        /// </summary>
        public void RestoreParameterType(WallType fi)
        {
            try
            {
                Parameter p = fi.get_Parameter(definition);
                if (p != null && !p.IsReadOnly && p.HasValue)
                {
                    switch (storageType)
                    {
                        case StorageType.Integer:
                            p.Set(intVal);
                            break;

                        case StorageType.Double:
                            p.Set(doubleVal);
                            break;

                        case StorageType.String:
                            p.Set(stringVal);
                            break;

                        case StorageType.ElementId:
                            p.Set(elementIdVal);
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }

}
