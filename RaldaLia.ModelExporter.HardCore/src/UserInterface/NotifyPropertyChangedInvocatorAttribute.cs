using System;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    /// <summary>
    /// Marks a method that raises PropertyChanged, for analysis tools; it has no effect at run
    /// time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
