/*
 * Pairs a display name and an optional image resource name with a list of
 * IRuleParameterExtendedProvider objects. Both constructors set the name, and the list defaults to
 * empty unless one is passed in.
 */
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP
{
    public class NameIRuleParameterProviderExtended
    {

        /// <summary>
        /// The chained this(name) call runs first and creates an empty list. This line then
        /// replaces that list with the one passed in, which may be null.
        /// </summary>
        public NameIRuleParameterProviderExtended(string name , List<IRuleParameterExtendedProvider> ruleParamProvider) : this(name)
        {
            this._ruleParamProvider = ruleParamProvider;
        }

        public NameIRuleParameterProviderExtended(string name)
        {
            this._name = name;
            this._ruleParamProvider = new List<IRuleParameterExtendedProvider>();
        }


        #region private properties

        private string _name;
        /// <summary>
        /// Neither constructor sets this field, so it stays null until the property is assigned.
        /// </summary>
        private string _imageResourceName;
        private List<IRuleParameterExtendedProvider> _ruleParamProvider;

        #endregion

        #region public propetiess

        public string ImageResourceName
        {
            get { return _imageResourceName; }
            set { _imageResourceName = value; }
        }



        public List<IRuleParameterExtendedProvider> RuleParamProvider
        {
            get { return _ruleParamProvider; }
            set { _ruleParamProvider = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion
    }
}
