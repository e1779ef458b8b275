/*
 * Runs an action and swallows any exception it throws. The action runs either directly or through
 * the executor obtained from ConfigAppDomain; if that executor is null, nothing runs.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public static class TaskExecutor
    {
        public static void ExecuteTask(Action task)
        {
            try
            {
                task?.Invoke();
            }
            catch
            {
            }
        }

        public static void ExecuteTaskModalOrModless(Action task)
        {
            try
            {
                Action<Action> action = ConfigAppDomain.GetModellesTaskExecutor();
                action?.Invoke(task);
            }
            catch
            {
            }
        }
    }
}
