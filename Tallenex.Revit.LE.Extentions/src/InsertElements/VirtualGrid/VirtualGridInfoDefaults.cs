/*
 * Holds the default spacing, rounding, wall distance, elevation and count limits for virtual grids
 * of diffusers, with separate sets for space grids and wall-based grids. The defaults are read
 * from and written to one XML file per kind. When reading fails, they are rebuilt from the
 * document's display unit system. Field initializers give the baseline values, and the
 * document-aware constructor overwrites them by unit system and by whether the grid is wall-based.
 */
namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
  public class VirtualGridInfoDefaults
  {
    private double _throw;
    public double Throw
    {
      get
      {
        return _throw;
      }

      set
      {
        _throw = value;
      }
    }

    public double Distance_X
    {
      get
      {
        return _distance_X;
      }

      set
      {
        _distance_X = value;
      }
    }

    public double Distance_Y
    {
      get
      {
        return _distance_Y;
      }

      set
      {
        _distance_Y = value;
      }
    }

    public double Distances_Round_To
    {
      get
      {
        return _distances_Round_To;
      }

      set
      {
        _distances_Round_To = value;
      }
    }

    private double _min_Distance_From_Wall;
    public double Min_Distance_From_Wall
    {
      get
      {
        return _min_Distance_From_Wall;
      }

      set
      {
        _min_Distance_From_Wall = value;
      }
    }

    public double Diffuser_Elevation
    {
      get
      {
        return _diffuser_Elevation;
      }

      set
      {
        _diffuser_Elevation = value;
      }
    }

    public int MaximumCountX
    {
      get
      {
        return _maximumCountX;
      }

      set
      {
        _maximumCountX = value;
      }
    }

    public int MaximumCountY
    {
      get
      {
        return _maximumCountY;
      }

      set
      {
        _maximumCountY = value;
      }
    }

    /// <summary>
    /// These initializers are the values kept by the parameterless constructor and by the other
    /// constructor when doc is null or the unit system is neither metric nor imperial. Throw and
    /// the wall distance are left at 0.
    /// </summary>
    private double _distance_X = 10;
    private double _distance_Y = 10;
    private double _distances_Round_To = 0.1666666666666;
    private double _diffuser_Elevation = 9;
    /// <summary>
    /// Neither count limit is touched by the unit-system switch, so both always start from the
    /// global maximum.
    /// </summary>
    private int _maximumCountX = GlobalParametersVG.VirtualGridMaxXYCount;
    private int _maximumCountY = GlobalParametersVG.VirtualGridMaxXYCount;

    /// <summary>
    /// For new VirtualGridInfoDefaults(), C# picks this overload over the one with all-optional
    /// parameters.
    /// </summary>
    public VirtualGridInfoDefaults()
      : base()
    {

    }

    public VirtualGridInfoDefaults(Autodesk.Revit.DB.Document doc = null, bool wallBased = false)
      : base()
    {
      // With no document the early return also skips the wallBased flag, so a wall request without
      // a document gets the same values as a space grid.
      if (doc == null) return;
      switch (doc.DisplayUnitSystem)
      {
        case Autodesk.Revit.DB.DisplayUnit.METRIC:
          if (!wallBased)
          {
            Throw = 0;
            Distance_X = 13.123359580039999;
            Distance_Y = 9.84251968503;
            Distances_Round_To = 0.1640419947505;
            Min_Distance_From_Wall = 0;
            Diffuser_Elevation = 8.202099737525;
          }
          else
          {
            Throw = 0;
            Distance_X = 3.2808398950099997;
            Distance_Y = 3.2808398950099997;
            Distances_Round_To = 0.1640419947505;
            Min_Distance_From_Wall = 0;
            // Wall-based outlets get an elevation of 0, unlike the 2.5 m used for ceiling grids.
            Diffuser_Elevation = 0;
          }
          break;
        case Autodesk.Revit.DB.DisplayUnit.IMPERIAL:
          if (!wallBased)
          {
            Throw = 0;
            Distance_X = 10d;
            Distance_Y = 10d;
            Distances_Round_To = 0.1666666666666;
            Min_Distance_From_Wall = 0;
            Diffuser_Elevation = 9;
          }
          else
          {
            Throw = 0;
            Distance_X = 3;
            Distance_Y = 3;
            Distances_Round_To = 0.1666666666666;
            Min_Distance_From_Wall = 0;
            Diffuser_Elevation = 0;
          }
          break;
      }

      return;
    }


    /// <summary>
    /// Any read failure, or a file that does not hold this type, is silently replaced by defaults
    /// built from the document for a space grid.
    /// </summary>
    public static VirtualGridInfoDefaults GetVirtualGridDefaultsSpace(Autodesk.Revit.DB.Document doc = null)
    {
      VirtualGridInfoDefaults vgzId = null;
      try
      {
        vgzId = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), spaceXmlFileName)
          as VirtualGridInfoDefaults;
      }
      catch { }
      if (vgzId != null) return vgzId;
      return new VirtualGridInfoDefaults(doc);
    }

    /// <summary>
    /// Same fallback as the space version, but the rebuilt defaults are wall-based, which only
    /// takes effect when a document is given.
    /// </summary>
    public static VirtualGridInfoDefaults GetVirtualGridDefaultsWall(Autodesk.Revit.DB.Document doc = null)
    {
      VirtualGridInfoDefaults vgzId = null;
      try
      {
        vgzId = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), wallXmlFileName)
          as VirtualGridInfoDefaults;
      }
      catch { }
      if (vgzId != null) return vgzId;
      return new VirtualGridInfoDefaults(doc, true);
    }

    /// <summary>
    /// A null argument is ignored, and a write failure is swallowed, so the caller gets no sign
    /// that nothing was saved.
    /// </summary>
    public static void SetVirtualGridDefaultsSpace(VirtualGridInfoDefaults defaultSetings)
    {
      if (defaultSetings == null) return;
      try
      {
        Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(defaultSetings, spaceXmlFileName);
      }
      catch { }
    }

    public static void SetVirtualGridDefaultsWall(VirtualGridInfoDefaults defaultSetings)
    {
      if (defaultSetings == null) return;
      try
      {
        Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(defaultSetings, wallXmlFileName);
      }
      catch { }
    }

    //for SerializeXml DeserializeXml

    public static string spaceXmlFileName = @"VirtualGridDefaults.xml";
    /// <summary>
    /// Both file names are mutable static fields, so changing either one moves where every Get and
    /// Set call for that kind reads and writes.
    /// </summary>
    public static string wallXmlFileName = @"VirtualGridDefaultsWall.xml";
  }
}
