namespace Tallenex.PELVOLOR.DorroTra.SyncApi
{
  using System.Linq;

  using DTO.Imports;

  /// <summary>
  /// Builds the queries and imports the screens send: definitions, elements by id, the project's
  /// classification tables and systems, classifying elements, and relating systems.
  /// </summary>
  public static class QueryFactory
  {
    /// <summary>The project's definitions; keys, when given, pick some of them.</summary>
    public static QueryDto GetDefitions(string projectId, string[] keys = null)
    {
      return new QueryDto { ProjectId = projectId, QueryType = "definitions", DefionitionKeys = keys };
    }

    /// <summary>The elements with the ids, with the values of the definition keys.</summary>
    public static QueryDto GetElementsById(string projectId, string[] ids, string[] keys)
    {
      return new QueryDto { ProjectId = projectId, QueryType = "elements", ElementIds = ids, DefionitionKeys = keys };
    }

    /// <summary>As GetElementsById, and for a system also the elements it holds.</summary>
    public static QueryDto GetCompositeElements(string projectId, string[] ids, string[] keys)
    {
      QueryDto query = GetElementsById(projectId, ids, keys);
      query.IncludeElements = true;
      return query;
    }

    /// <summary>The project's classification tables (a list of ClassificationTablesDto).</summary>
    public static QueryDto GetClassificationSystems(string projectId)
    {
      return new QueryDto { ProjectId = projectId, QueryType = "classification-systems" };
    }

    /// <summary>The systems of a system type as a tree.</summary>
    public static QueryDto GetSystems(string projectId, string systemType)
    {
      return new QueryDto { ProjectId = projectId, QueryType = "systems", SystemQuery = new SystemQuery { SystemType = systemType } };
    }

    /// <summary>Puts the elements into the class with the code, in the project's table tableId.</summary>
    public static ImportDto ClassifyElements(string projectId, string tableId, string classCode, string[] elements)
    {
      return new ImportDto
      {
        ImportType = "classification",
        Project = projectId,
        ClassTable = new ImportClassificationTableDto { Id = tableId },
        Elements = elements.Select(x => new SyncElementDto
        {
          UniqueId = x,
          Params = new[] { new ParamDto { Name = "Class Code", Key = "ICI_Class_Code", FullCode = "ICI", Value = classCode } }
        }).ToArray()
      };
    }

    /// <summary>Makes the elements children of the parent system for the system type.</summary>
    public static ImportDto RelateSystemsQ(string projectId, string parentId, string[] ids, string systemType)
    {
      return SystemImport(projectId, new SystemDto { Id = parentId, ElementIds = ids, ParentRelationType = systemType, Action = "relate" });
    }

    /// <summary>Takes the elements out of the parent system for the system type.</summary>
    public static ImportDto UnrelateSystemsQ(string projectId, string parentId, string[] ids, string systemType)
    {
      return SystemImport(projectId, new SystemDto { Id = parentId, ElementIds = ids, ParentRelationType = systemType, Action = "unrelate" });
    }

    /// <summary>Moves one element under a new parent system for the system type.</summary>
    public static ImportDto ResetSystemParentQ(string projectId, string parentId, string childId, string systemType)
    {
      return SystemImport(projectId, new SystemDto { Id = childId, ParentId = parentId, ParentRelationType = systemType, Action = "new-parent" });
    }

    private static ImportDto SystemImport(string projectId, SystemDto system)
    {
      return new ImportDto { ImportType = "system", Project = projectId, System = system };
    }
  }
}
