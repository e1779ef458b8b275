/*
 * Wraps a fixed string as a read-only parameter with no options and no storage type. Writes
 * through Value are dropped, so Value and ValueRaw both keep returning the constructor's string.
 */
using System;
using System.Collections.Generic;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class ConstantParameterModel : IParameterModel
    {

        public ConstantParameterModel(string value)
        {
            _value = value;
        }
        
        string _value;
        public IEnumerable<object> Options => new object[0];

        public MyStorageType Type => MyStorageType.None;

        public object Value
        {
            get
            {
                return _value;
            }

            set
            {

            }
        }

        public object ValueRaw => _value;

        public bool ReadOnly => true;
        
        /// <summary>
        /// One shared instance that holds the no-parameter constant.
        /// </summary>
        public static ConstantParameterModel Empty = new ConstantParameterModel(ParametersConstants.NoParam);
    }
}
