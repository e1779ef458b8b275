using System;

// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Local
// ReSharper disable IdentifierTypo
// ReSharper disable UnusedParameter.Local
// ReSharper disable InheritdocConsiderUsage

#pragma warning disable CA1812 // Avoid uninstantiated internal classes

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    /// <summary>
    ///     Indicates that marked class or method is a notify method.
    ///     To set the value of the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        /// <summary>
        /// Marks a method that raises PropertyChanged so analysis tools can check property-name
        /// arguments; it has no runtime effect.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute() { }

        public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName)
        {
            ParameterName = parameterName;
        }

        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        [CanBeNull]
        public string ParameterName { get; private set; }
    }

    /// <summary>
    ///     Indicates that value of marked element could be <c>null</c>  sometimes, 
    ///     so the check for <c>null</c>  is necessary before its usage.
    /// </summary>
    /// <example language="C#">
    /// [CanBeNull]
    /// public object Test()
    /// {
    ///     return null;
    /// }
    /// 
    /// public void UseTest()
    /// {
    ///     var p = Test();
    ///     var s = p.ToString();  // Warning: Possible 'System.NullReferenceException'
    /// }
    ///</example>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate |
        AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute
    { }

    /// <summary>
    ///     Indicates that value of marked element could never be <c>null</c>.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate |
        AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : Attribute
    { }
}
