/*
 * Describes a table column for a Revit shared parameter, identified by its shared GUID, and
 * produces that parameter's model for any element. The indexer first moves from the row element to
 * where the parameter lives, chosen by ParamLocation: the element, its type, its host, the host's
 * type or its assembly. It then reads the parameter by GUID and wraps it, ElementId storage in
 * ParamAsIdModel and all other storage in RevitParamModel sharing the header's executor.
 */
using System.Xml.Serialization;

using Autodesk.Revit.DB;

using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Tallenex.MELVOTOR.Revit.Core.Models;

namespace Tallenex.MELVOTOR.Revit.Core.ParamHeaders;

public class RevitSharedParamHeader : IParamHeader
{
    private readonly IAsyncExecutor _executor;
    private Document _doc;
    private string _name;
    private Guid _sharedGuid;
    private ParamLocation _location;
    private string _uniqueId;
    private string _gruop;
    private bool _readOnly;


    public RevitSharedParamHeader(Document doc, IAsyncExecutor executor, ParamLocation location, string group, string paramName, Guid guid, bool readOnly, string units, string storageType)
    {
        _doc = doc;
        _executor = executor;
        _location = location;
        _name = paramName;
        _sharedGuid = guid;
        _gruop = group;

        // The unique id is the GUID text, and Equals compares it with any other IParamHeader's
        // UniqueId.
        _uniqueId = guid.ToString();

        _readOnly = readOnly;
        Units = units;
        DataType = storageType;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        if (obj is not IParamHeader t) return false;

        return t.UniqueId == _uniqueId;
    }

    public ParamLocation Location => _location;

    /// <summary>
    /// For example "Fire Rating" becomes "Fire_Rating".
    /// </summary>
    public string NoSpace_Name => Name.Replace(' ', '_');

    public string Name => _name;

    public Guid SharedGuid => _sharedGuid;

    public string UniqueId => _uniqueId;


    public bool IsShared => true;

    public bool IsReadOnly => _readOnly;

    public string Units { get; private set; }
    public string DataType { get; private set; }
    public string Group => _gruop;

    /// <summary>
    /// Builds a composite key from name, location, shared flag, GUID and data type; it is kept out
    /// of XML serialization.
    /// </summary>
    [XmlIgnore]
    public string GUID => $"{nameof(RevitSharedParamHeader)}-{Name}-{Location}-{IsShared}-{SharedGuid}-{DataType}";

    public IParameterModel this[string elementGuid]
    {
        get
        {
            // A null element from GetElement makes get_Parameter throw NullReferenceException,
            // which ends as the empty model; other exception types are not caught here.
            try
            {
                var p = GetElement(Location, elementGuid).get_Parameter(_sharedGuid);
                // Elements lacking the shared parameter give the empty model.
                if (p == null) return ConstantParameterModel.Empty;
                if (p.StorageType == StorageType.ElementId)
                {
                    return new ParamAsIdModel(p);
                }
                return new RevitParamModel(p, _executor);
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine();
            }
            return ConstantParameterModel.Empty;
        }
    }

    private Element? GetElement(ParamLocation location, string elementGuid)
    {
        switch (location)
        {
            case ParamLocation.Instance:
                return _doc.GetElement(elementGuid);
            case ParamLocation.Type:
                // If the row element is missing, inst is null and GetTypeId throws; the indexer's
                // catch turns that into the empty model.
                var inst = _doc.GetElement(elementGuid);
                return _doc.GetElement(inst.GetTypeId());
            case ParamLocation.HostCategroyCommon:
                return ElementUtils.CalculatedParams.GetHost(_doc.GetElement(elementGuid));
            case ParamLocation.HostCategroyType:
                var host = ElementUtils.CalculatedParams.GetHost(_doc.GetElement(elementGuid));
                // A missing host falls through to the final null.
                if (host != null) return _doc.GetElement(host.GetTypeId());
                break;
            case ParamLocation.AssemblyInstance:
                return ElementUtils.CalculatedParams.GetAssembly(_doc.GetElement(elementGuid));
        }
        return null;
    }
}
