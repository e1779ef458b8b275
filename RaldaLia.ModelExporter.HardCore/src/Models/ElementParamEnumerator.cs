/*
 * Walks one element's parameters by stepping through an enumerator over parameter headers. For
 * each header it indexes with the stored element guid to get that element's parameter model.
 * MoveNext is forwarded to the wrapped enumerator, while Reset and Dispose do nothing.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class ElementParamEnumerator : IEnumerator<IParameterModel>
    {         
        string _elementGuid;
        Dictionary<string, IParamHeader> _paramHeaders;
        string _guid;

        ImmutableArray<IParamHeader>.Enumerator _e;
        public ElementParamEnumerator(string guid, ImmutableArray<IParamHeader>.Enumerator enumerator)
        {    
            this._elementGuid = guid;     
            this._e = enumerator;
        }

     
       

        public void Dispose()
        {
            
        }

        public bool MoveNext()
        {
           return this._e.MoveNext();
        }

        public void Reset()
        {
           
        }

        /// <summary>
        /// The parameter model is looked up again on every read of Current.
        /// </summary>
        IParameterModel IEnumerator<IParameterModel>.Current => this._e.Current[this._elementGuid];

        public object Current => this._e.Current[this._elementGuid];
    }
}
