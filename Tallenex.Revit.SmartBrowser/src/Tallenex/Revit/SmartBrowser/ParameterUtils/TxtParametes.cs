/*
 * Holds a parameter's name, type and units, set through the three-argument constructor and read
 * through get-only properties.
 */
namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    public class TxtParametes
    {
        private string _paramName;
        public string ParamName
        {
            get { return _paramName; }
        }

        private string _paramType;
        public string ParamType
        {
            get { return _paramType; }
        }

        private string _paramUnits;
        public string ParamUnits
        {
            get { return _paramUnits; }
        }

        public TxtParametes(string paramName, string paramType, string paramUnits)
        {
            this._paramName = paramName;
            this._paramType = paramType;
            this._paramUnits = paramUnits;
        }

        /// <summary>
        /// Leaves all three values null.
        /// </summary>
        public TxtParametes()
        {
        }


    }
}
