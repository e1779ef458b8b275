/*
 * Holds a list of SMConfig objects read from files and exposes it through Configs. The constructor
 * stores nothing, so Configs is null until a caller assigns it.
 */
using System.Collections.Generic;
using Tallenex.Revit.LorroZo.Common.ConfigurationFiles;

using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Controllers
{
    public class SMConfigsController
    {
        private string _path;
        private List<DeserializedObjectFromFile<SMConfig>> _configs;
        public List<DeserializedObjectFromFile<SMConfig>> Configs
        {
            get
            {
                return _configs;
            }
            set
            {
                _configs = value;
            }
        }

        public SMConfigsController(string path)
        {
        }
    }
}
