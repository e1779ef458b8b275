/*
 * Holds a list of SMConfig objects, each paired with the file it came from, exposed through
 * Configs. The constructor keeps nothing, so the list stays null until Configs is assigned.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    public class SMConfigsController
    {
        private string _path;

        private List<DeserializedObjectFromFile<SMConfig>> _configs;

        public List<DeserializedObjectFromFile<SMConfig>> Configs
        {
            get { return _configs; }
            set { _configs = value; }
        }


        public SMConfigsController(string path)
        {
        }
    }
}
