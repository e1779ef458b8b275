/*
 * Supplies a read-only, string-typed column whose value for each element comes from
 * CalculatedParams.GetCalculatedParameter rather than from a stored parameter. The extractor
 * creates one of these per key of ParametersConstants.All, and the indexer wraps whatever the
 * calculation returns in the matching IParameterModel.
 */
using Tallenex.MELVOTOR.ElementUtils;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace Tallenex.MELVOTOR.Revit.Core.ParamHeaders
{
	public class CalculetedParamHeader : IParamHeader
	{
		private readonly IAsyncExecutor _executor;
		private Document _doc;
		private string _name;
		private ParamLocation _location;
		private string _uniqueId;
		private string _group;

		public CalculetedParamHeader(Document doc, IAsyncExecutor executor, string Name)
		{
			_doc = doc;
			_executor = executor;
			_name = Name;
			_group = "Calculated";
			// _location has not been assigned when this runs, so the id is the name plus the
			// enum's default value. Two of these headers with the same name therefore compare
			// equal.
			_uniqueId = string.Format("{0}_{1}", Name, _location);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			if (obj is not IParamHeader other)
				return false;
			// Equality goes by UniqueId alone, so a header of another class with the same id also
			// counts as equal.
			return other.UniqueId == _uniqueId;
		}

		public ParamLocation Location => ParamLocation.Calculated;
		public string NoSpace_Name => Name.Replace(' ', '_');
		public string Name => _name;
		public string UniqueId => _uniqueId;
		public string Group => _group;
		public bool IsShared => false;
		public bool IsReadOnly => true;
		public string Units => "";
		public string DataType => "string";

		[XmlIgnore]
		public string GUID => $"CalculetedParamHeader-{Name}-{Location}-{IsShared}-{DataType}";

		public IParameterModel this[string elementGuid]
		{
			get
			{
				var element = _doc.GetElement(elementGuid);
				var elVal = ElementUtils.CalculatedParams.GetCalculatedParameter(element, Name, true);
				if (elVal is null) return ConstantParameterModel.Empty;
				// The result type picks the model: an ElementId-storage Parameter becomes a
				// ParamAsIdModel, any other Parameter a RevitParamModel, an Element a
				// ParamAsElementModel, and a double a CalculatedDoubleParamModel. The second else
				// belongs to the outer Parameter test.
				if (elVal is Parameter par)
					if (par.StorageType == StorageType.ElementId)
						return new ParamAsIdModel(par);
					else
					return new RevitParamModel(par, _executor);
				else if (elVal is Element el)
					return new ParamAsElementModel(el);
				else if (elVal is double db)
					return new CalculatedDoubleParamModel(element.Document, db);
				// Any other non-null result is shown through its ToString text.
				return new ConstantParameterModel(elVal.ToString());
			}
		}
	}
}
