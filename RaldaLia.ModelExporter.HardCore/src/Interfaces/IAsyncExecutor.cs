using System;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Runs work where the host's API may be used and hands back its result as a task.
    /// </summary>
    public interface IAsyncExecutor
    {
        Task<T> Run<T>(Func<T> func);

        Task Run(Action action);
    }
}
