/*
 * A read-only string parameter stub that starts at "42". It stores any assigned value as its
 * ToString text, so Value and ValueRaw both return that string.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockParameterModel : IParameterModel
    {
        private string _value = "42"; 
        public MyStorageType Type => MyStorageType.String;

        public object Value { 
            get => _value ; 
            set { _value = value.ToString(); } 
        }

        public bool ReadOnly  => true;

        public IEnumerable<object> Options => new object[0];

        public object ValueRaw => Value;
    }

}
