using System;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// Manages a tool's default configuration; raises ExternalEventHandler when the default changed.
    /// </summary>
    public interface IDefaultConfigurationControler
    {
        event EventHandler ExternalEventHandler;
    }
}
