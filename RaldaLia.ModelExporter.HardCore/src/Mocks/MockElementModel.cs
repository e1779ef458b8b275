/*
 * Builds a fake element that holds a given id and ten parameter slots. All ten slots point to one
 * shared MockParameterModel, so a value set through any slot is what every slot reports. Both
 * enumerators walk that same array.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockElementModel : IElementModel
    {

        public MockElementModel(string guid)
        {
            _guid = guid;
            var parameter = new MockParameterModel();
            // The ten entries are one instance, and the array is only assigned here, so Count is
            // always 10.
            _coll = new IParameterModel[] { parameter,parameter,parameter,parameter,parameter,parameter,parameter,parameter,parameter,parameter };
        }
        public IParameterModel this[string parameterGuid] => _coll[0];

        public string Guid { get { return _guid; } }

        public long CategroyId { get; internal set; }

        public IEnumerator<IParameterModel> GetEnumerator()
        {
           return ((IEnumerable<IParameterModel>)_coll).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _coll.GetEnumerator();
        }

        private string _guid;
        private IParameterModel[] _coll;
        public int Count { get { return _coll.Length; } }

        public IParameterModel this[int index] => _coll[index];
    }
}
