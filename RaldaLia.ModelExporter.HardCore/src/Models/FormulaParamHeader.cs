/*
 * Defines a computed column whose value for each element comes from an NCalc formula. The
 * constructor parses the formula and throws if it has errors. The indexer fills the expression's
 * parameters from the other headers whose underscore names occur in the formula, parsing each
 * element's raw value as a double. It then wraps the expression in a FormulaParamModel, and any
 * failure while gathering values becomes a constant model holding the exception message.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using NCalc;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class FormulaParamHeader : IParamHeader
    {
        string _paramName;
        string _guid;
        Expression _ex;
        IEnumerable<IParamHeader> _headers;
        string _formula;

        public FormulaParamHeader(string ParamName, string Formula, IEnumerable<IParamHeader> vars)
        {
            // Parameter names are compared case-insensitively, which matches BuildParameters
            // storing its keys in lower case.
            this._ex = new Expression(Formula, new ExpressionContext { Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
            if (this._ex.HasErrors())
            {
                throw new ArgumentException(this._ex.Error.Message, Formula);
            }
            this._paramName = ParamName;
            this._guid = Guid.NewGuid().ToString();
            this._formula = Formula;
            this._headers = vars;
        }

        public string NoSpace_Name => this.Name.Replace(' ', '_');

        public IParameterModel this[string elementGuid]
        {
            get
            {
                try
                {
                    // One Expression serves every element, so its parameters are cleared and
                    // refilled on each lookup. A model returned earlier evaluates lazily against
                    // whichever element was filled last.
                    _ex.Parameters.Clear();
                    foreach (var p in BuildParameters(_headers, elementGuid, _formula)) _ex.Parameters[p.Key] = p.Value;
                    return new FormulaParamModel(_ex);
                }
                catch (Exception e)
                {
                    return new ConstantParameterModel(e.Message);
                }


            }
        }

        public static Dictionary<string, object> BuildParameters(IEnumerable<IParamHeader> paramHeaders, string elementGuid, string formla)
        {

            // This is a plain substring test against the formula in lower case. A header "Wid" is
            // also picked up by "width*2". Two names that collapse to the same key make ToDictionary
            // throw.
            return paramHeaders.Where(x => formla.ToLowerInvariant().Contains(x.NoSpace_Name.ToLowerInvariant()))
                .Select(x => new { NoSpace_Name = x.NoSpace_Name, Param = x[elementGuid] })
                .ToDictionary(x => x.NoSpace_Name.ToLowerInvariant(),
                y =>
                {
                    // double.Parse follows the current culture, and text such as "abc" throws
                    // FormatException, which the indexer's catch turns into a
                    // ConstantParameterModel.
                    return (object)double.Parse(y.Param.ValueRaw.ToString());
                });
        }

        public string Group => "Formula";

        public bool IsReadOnly => true;

        public bool IsShared => false;

        public ParamLocation Location => ParamLocation.Instance;

        public string Name => _paramName;

        /// <summary>
        /// The per-instance guid keeps UniqueId distinct even for two formula headers with the same
        /// name.
        /// </summary>
        public string UniqueId => this._paramName + _guid;

        public string Units => "unknown";

        public string DataType => typeof(double).Name;

        [System.Xml.Serialization.XmlIgnore]
        public string GUID => $"FormulaParamHeader-{this._paramName}-{this._formula}-{this.Location}-{this.IsShared}-{this.DataType}";
    }
}
