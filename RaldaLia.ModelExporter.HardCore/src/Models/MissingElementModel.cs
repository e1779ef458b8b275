/*
 * Represents an element that can't be found, with a fresh random Guid and category id -1. Its
 * parameters all read "< missing >". Lookup by parameter guid returns a new MissingParameterModel.
 * The int indexer and enumeration instead walk a fixed ten-entry array that holds one shared
 * instance.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class MissingElementModel : IElementModel
    {
        IParameterModel[] _coll;
       
      
        public MissingElementModel()
        {
            Guid = System.Guid.NewGuid().ToString();
            CategroyId = -1;

            var param = new MissingParameterModel();
            // Count is always 10, whatever headers exist. One instance fills every slot because it
            // carries no state.
            this._coll = new IParameterModel[] { param, param, param,
                                param, param, param,
                                param, param, param,
                                param };
        }
        public IParameterModel this[string parameterGuid] => new MissingParameterModel();
       

        public string Guid { get; set; }

        public int Count => this._coll.Length;

        public long CategroyId {get;set;}

        public IEnumerator<IParameterModel> GetEnumerator()
        {
            return ((IEnumerable<IParameterModel>)this._coll).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._coll.GetEnumerator();
        }
        IParameterModel IReadOnlyList<IParameterModel>.this[int index] => this._coll[index];

        
    }

    class MissingParameterModel : IParameterModel
    {
        public IEnumerable<object> Options => new object[0];

        public object ValueRaw => "< missing >";

        public bool ReadOnly => true;

        public MyStorageType Type => MyStorageType.None;

        /// <summary>
        /// Writes are ignored, so the value always stays "&lt; missing &gt;".
        /// </summary>
        public object Value { get => "< missing >"; set { } }
    }
}
