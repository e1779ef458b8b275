using System;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// Manages a tool's default configuration; raises ExternalEventHandler when the default changed;
    /// AddDefaultConfigurations adds the library's default configurations to a list of them.
    /// </summary>
    public interface IDefaultConfigurationControler
    {
        event EventHandler ExternalEventHandler;

        void AddDefaultConfigurations(ref DataTable dt);
    }
}
