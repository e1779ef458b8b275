/*
 * Presents an NCalc expression as a read-only parameter that is computed again on every read.
 * Value rounds double results to two decimals and returns evaluation or argument error messages as
 * the value instead of throwing. ValueRaw evaluates with no rounding and no catching.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using NCalc;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class FormulaParamModel : IParameterModel
    {
        Expression _expression;
        public FormulaParamModel(Expression expression)
        {
            this._expression = expression;
        }

        public IEnumerable<object> Options => new object[0];

        public MyStorageType Type { get; private set; }

        public object Value
        {
            get
            {
                try
                {

                    var tmp = _expression.Evaluate();
                    if (tmp is double)
                    {
                        // For example, 10/3 evaluates to 3.3333… and is returned as 3.33.
                        return Math.Round((double)tmp, 2);

                    }
                    else
                    {
                        return tmp;
                    }
                }
                catch (NCalc.Exceptions.NCalcEvaluationException e)
                {
                    return e.Message;
                }
                catch (ArgumentException ex)
                {
                    // Line breaks in the message become spaces, so the text reads as one line.
                    return ex.Message.Replace("\r\n"," ");

                }

            }

            set { }
        }

        public bool ReadOnly => true;

        public object ValueRaw => _expression.Evaluate();
    }

}
