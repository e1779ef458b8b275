/*
 * Manages default configurations stored as files in a folder under the controller's library
 * location. SetDefault copies the controller's serialized configuration from application data to
 * Default.xml in that folder. It waits 400 ms and then raises the external event, which
 * subscribers attach through the explicit IDefaultConfigurationControler interface.
 * AddDefaultConfigurations lists the same folder's files into a data table.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.IO;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities; 

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class DefaultConfigurationControler : IDefaultConfigurationControler
    {
        private string _folder;
        private IMulticonfigurationController _multiconfigurationController;

        public DefaultConfigurationControler(IMulticonfigurationController elementInfoControler,string folder)
        {
            _multiconfigurationController = elementInfoControler ;
            _folder = folder;
        }

        public void SetDefault()
        {

            string dirInfo = Path.Combine(_multiconfigurationController.GetLibraryLocation(), _folder);
            string destFileName = Path.Combine(dirInfo, "Default.xml");
            string sourceFileName = ApplicationData.GetFilePath(_multiconfigurationController.GetSerializationName() + ".xml");
            InputOutputUtilities.CopyFile(sourceFileName, destFileName);
            Thread.Sleep(400);
            if (_externalEventHandler != null)
            {
                _externalEventHandler(this, null);
            }
        }

        /// <summary>
        /// Each file becomes one row: full path, name without extension, null and true. If listing
        /// the folder or adding a row throws, the exception is logged, and rows already added stay
        /// in the table.
        /// </summary>
        public void AddDefaultConfigurations(ref DataTable dt)
        {
            try
            {
                string dirInfo = Path.Combine(_multiconfigurationController.GetLibraryLocation(), _folder);
                var fileEntries = Directory.GetFiles(dirInfo);
                var query = from fn in fileEntries
                            let item = Path.GetFileNameWithoutExtension(fn)
                            let word = fn.Split('_')
                            let w = word.Length > 0 ? word[0] : ""
                            select new { FullName = fn, fn = item };


                foreach (var q in query)
                {
                    dt.Rows.Add(q.FullName, q.fn, null, true);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", ex);
            }
        }

        #region IDefaultConfigurationControler

        event EventHandler IDefaultConfigurationControler.ExternalEventHandler
        {
            add
            {
                _externalEventHandler += value;
            }
            remove
            {
                _externalEventHandler -= value;
            }
        }

        /// <summary>
        /// Backing field for the explicit event. It is null while no handler is attached, which
        /// SetDefault checks before raising it.
        /// </summary>
        event EventHandler _externalEventHandler;
        #endregion IDefaultConfigurationControler
    }
}
