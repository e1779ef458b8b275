/*
 * Describes a parameter header with no real source: read-only, not shared, with invalid location
 * and type. Its indexer hands out a new MissingParameterModel for any element id.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Xml.Serialization;

namespace RaldaLia.ModelExporter.HardCore.Models
{
    public class MissingParamHeader : IParamHeader
    {
        public MissingParamHeader(string name)
        {
            Name = name;
            // UniqueId is random per instance. GUID below is built only from the name and fixed
            // values, so two headers with the same name share GUID but not UniqueId.
            UniqueId = Guid.NewGuid().ToString(); ;
        }
        public IParameterModel this[string elementGuid] => new MissingParameterModel();

        public string DataType =>"Invalid";

        public string Group => "< Missing >";

        public bool IsReadOnly => true;

        public bool IsShared => false;

        public ParamLocation Location => ParamLocation.Invalid;

        public string Name { get; private set; }

        public string NoSpace_Name => Name.Replace(' ', '_');

        public string UniqueId { get; private set; }

        public string Units => "";

        [XmlIgnore]
        public string GUID => $"MissingParamHeader-{Name}-{Location}-{IsShared}-{DataType}-{Group}";
    }
}
