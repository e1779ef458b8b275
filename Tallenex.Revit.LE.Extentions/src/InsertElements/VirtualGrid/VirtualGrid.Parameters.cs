using System.Collections.Generic;

using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public class Parameters
    {
        /// <summary>
        /// Сохранение значений свойств для их последующего восстановления
        /// </summary>
        public static List<ParameterInformation> SaveParameters(FamilyInstance fi)
        {
            // A component with no editable parameters yields an empty list.
            List<ParameterInformation> parameters = new List<ParameterInformation>();

            foreach (Parameter p in fi.Parameters)
            {
                // Read-only parameters are skipped because their values could not be written back
                // on restore.
                if (p.IsReadOnly)
                    continue;

                ParameterInformation pi = new ParameterInformation(p);
                parameters.Add(pi);
            }
            return parameters;
        }

        /// <summary>
        /// Восстановление значений свойств
        /// </summary>
        /// <param name="parameters">Список сохранённых данных</param>
        public static void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            // Each parameter is restored on its own, so one failure does not stop the rest.
            foreach (ParameterInformation pi in parameters)
            {
                try
                {
                    pi.RestoreParameter(fi);
                }
                catch
                {
                }
            }
        }
    }
}
