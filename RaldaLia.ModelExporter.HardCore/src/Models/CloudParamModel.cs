/*
 * Reads and writes one parameter of one element through an IInfinityApi. Every read of Value calls
 * GetParameter with the stored element guid and reference id, and every write sends the value's
 * string form through SetParameter, so nothing is held locally.
 */
using RaldaLia.ModelExporter.HardCore.CloudAPI.Interfaces;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class CloudParamModel : IParameterModel
    {
        IInfinityApi _api;
        string _elementGuid;
        string _ref_Id;

        public CloudParamModel(string elementGuid, IInfinityApi api, string ref_Id)
        {
            this._api = api;
            this._elementGuid = elementGuid;
            this._ref_Id = ref_Id;
        }
        public MyStorageType Type => MyStorageType.None;

        public object Value
        {
            get
            {
                return this._api.GetParameter(this._elementGuid, this._ref_Id).Value;
            }
            set
            {
                this._api.SetParameter(this._elementGuid, this._ref_Id, value.ToString());
            }
        }

        public bool ReadOnly => true;

        public IEnumerable<object> Options => new object[0];

        /// <summary>
        /// ValueRaw goes through Value, so each read is another API call.
        /// </summary>
        public object ValueRaw => this.Value;
    }
}
