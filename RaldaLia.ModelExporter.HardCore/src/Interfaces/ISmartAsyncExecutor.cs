/*
 * Runs a delegate against a TDocument and returns a task for its result or completion.
 */
using System;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface ISmartAsyncExecutor<TDocument>
    {
        Task<TResult> Run<TResult>(Func<TDocument, TResult> action);

        Task Run(Action<TDocument> action);
    }
}
