/*
 * Turns a caller-supplied delegate into a read-only string column. The indexer hands each element
 * id string straight to the delegate, which builds the value model. The extractor uses this class
 * for identity columns such as Element Id and UniqueId.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using System;

namespace Tallenex.MELVOTOR.Revit.Core.ParamHeaders
{
	public class DynamiclyCalulatedHeader : IParamHeader
	{
		private readonly Func<string, IParameterModel> _getParamFunc;

		public DynamiclyCalulatedHeader(string name, ParamLocation location, string group, Func<string, IParameterModel> getParamFunc)
		{
			Name = name;
			Location = location;
			this._getParamFunc = getParamFunc;
			Group = group;
			// Example: name "UniqueId", location Instance and group "Identity" give
			// "UniqueId_Instance_Identity", which is the value Equals and the extractor's
			// de-duplication compare.
			UniqueId = $"{Name}_{location}_{group}";
		}

		public IParameterModel this[string elementGuid] => _getParamFunc.Invoke(elementGuid);
		public override int GetHashCode() => Name.GetHashCode();

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			if (obj is not IParamHeader other)
				return false;
			return other.UniqueId == UniqueId;
		}

		public string Name { get; private set; }

		public string NoSpace_Name => Name.Replace(" ", "_");
		public ParamLocation Location { get; private set; }
		public string Group { get; private set; }
		public string UniqueId { get; private set; }
		public bool IsShared => false;
		public bool IsReadOnly => true;
		/// <summary>
		/// This is the TypeId of a default-constructed ForgeTypeId, so no unit spec is attached.
		/// </summary>
		public string Units => new ForgeTypeId().TypeId;
		public string DataType => typeof(string).FullName;
		[XmlIgnore]
		public string GUID => $"DynamiclyCalulatedHeader-{Name}-{Location}-{IsShared}-{DataType}";
	}
}
