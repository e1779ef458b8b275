/*
 * Describes one non-shared Revit parameter as a column and reads its value for a given element.
 * The Location given to the constructor decides which element is read: the element itself, its
 * type, the element CalculatedParams.GetHost returns, that element's type, or the result of
 * GetAssembly. The indexer then looks the parameter up by its display name and wraps it in a value
 * model.
 */
using Tallenex.MELVOTOR.ElementUtils;
using Tallenex.MELVOTOR.Revit.Core.Models;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace Tallenex.MELVOTOR.Revit.Core.ParamHeaders
{
	public class RevitBuiltInParamHeader : IParamHeader
	{
		private readonly IAsyncExecutor _executor;
		private readonly Document _doc;
		private readonly string _name;
		private readonly ParamLocation _location;
		private readonly string _uniqueId;
		private readonly string _gruop;
		private bool _readOnly;

		public override int GetHashCode()
		{
			return _uniqueId.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			if (obj is not IParamHeader other)
				return false;
			return other.UniqueId == _uniqueId;
		}

		/// <summary>
		/// This is INVALID when the parameter has no built-in id, and GUID then falls back to the
		/// name.
		/// </summary>
		public readonly BuiltInParameter Id = BuiltInParameter.INVALID;

	    public RevitBuiltInParamHeader(Document doc, IAsyncExecutor executor, ParamLocation location, string group, string name, BuiltInParameter id, bool ReadOnly, string units, string storageType)
		{
			Id = id;
			_doc = doc;
			_executor = executor;
			_location = location;
			_name = name;
			_gruop = group;
			// Example: name "Mark" at ElementType gives "Mark_ElementType". Group and Id are not
			// part of the id, so same-named parameters at one location count as one header.
			_uniqueId = string.Format("{0}_{1}", Name, _location);
			_readOnly = ReadOnly;
			DataType = storageType;
			Units = units;
		}

		public ParamLocation Location => _location;

		public string NoSpace_Name => Name.Replace(' ', '_');

		public string Name => _name;

		public string UniqueId => _uniqueId;

		public bool IsShared => false;

		public string Group => _gruop;
		public bool IsReadOnly => _readOnly;
		public string Units { get; private set; }
		public string DataType { get; private set; }

		public IParameterModel this[string elementGuid]
		{
			get
			{
				var el = GetElement(Location, elementGuid);
                if (el is null)
                    return ConstantParameterModel.Empty;
                // The lookup uses Name, the label the extractor built, not Id.
                var par = el.LookupParameter(Name);
				if (par is null) return ConstantParameterModel.Empty;

                if (par.StorageType == StorageType.ElementId)
                    return new ParamAsIdModel(par);
				return new RevitParamModel(par, _executor);
			}
		}

		[XmlIgnore]
		public string GUID { 
			get 
			{ 
				// Example: Id INVALID, Name "Mark", Location Instance and DataType "String" give
				// "RevitBuiltInParamHeader-Mark-Instance-False-String".
				var idVal = Id != BuiltInParameter.INVALID ? Id.ToString() : Name; 
				return $"RevitBuiltInParamHeader-{idVal}-{Location}-{IsShared}-{DataType}" ; 
			}
		}

		private Element GetElement(ParamLocation location, string elementGuid)
		{
			switch (location)
			{
				case ParamLocation.Instance:
					return _doc.GetElement(elementGuid);
				case ParamLocation.ElementType:
					var el = _doc.GetElement(elementGuid);
					return _doc.GetElement(el.GetTypeId());
				case ParamLocation.Host:
					return CalculatedParams.GetHost(_doc.GetElement(elementGuid));
				case ParamLocation.HostType:
					var host = CalculatedParams.GetHost(_doc.GetElement(elementGuid));
					if (host is not null)
						return _doc.GetElement(host.GetTypeId());
					// When no host is found the switch is left here, as it is for any location not
					// listed, such as Calculated; the indexer then returns the empty model.
					break;
				case ParamLocation.Assembly:
					return CalculatedParams.GetAssembly(_doc.GetElement(elementGuid));
			}
			return null;
		}
	}
}
