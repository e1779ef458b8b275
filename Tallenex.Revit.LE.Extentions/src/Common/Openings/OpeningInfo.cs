/*
 * Records how a Revit opening relates to other elements through string unique ids, along with an
 * integer id and a flag for width and height parameters. FillOpeningInfo takes a snapshot of the
 * opening's size, host, location and type into an ExtendedOpeningInfo. The constructors set
 * progressively fewer fields, so any field they skip keeps its default: null strings, a zero id
 * and a false flag.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Common.Openings.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class OpeningInfo
    {
          
      public string openingUID;
      public string formOpeningFromUID;
      public string linkedInstancesUID;
      public string openingCutsUID;
      public string newOpeningUID;
      public int openingID;
      public bool HasWHParam;

      public ExtendedOpeningInfo extendedInfo;

      public OpeningInfo()
      { 
      }


      /// <summary>
      /// A new ExtendedOpeningInfo replaces any earlier one even when opening is null. A null
      /// opening therefore leaves zero width, height, host id and type id, and a null host UID and
      /// position.
      /// </summary>
      public void FillOpeningInfo(Element opening)
      {
          extendedInfo = new ExtendedOpeningInfo();

          if (opening !=null)
          {
              // Both values start at 0 and are filled through ref arguments. If the helper does
              // not write them, 0 is stored.
              double w = 0;
              double h = 0;
              CommonOpening.GetDimensionsApiUnits(opening, ref w, ref h, opening.Document);
              extendedInfo.Width = w;
              extendedInfo.Heigth = h; 

              // The host id and UID are filled only when host data and its host element both
              // exist. Otherwise they keep their defaults of 0 and null.
              ElementInfoCS eicsHostData = ElementInfoCS.GetHostData(opening);
              if (eicsHostData != null && eicsHostData.HostElement != null)
              {
                  extendedInfo.HostId = eicsHostData.HostElement.Id.IntegerValue;
                  extendedInfo.HostUID = eicsHostData.HostElement.UniqueId;
              }
              // The opening's location point is wrapped in a PelreLiaCutPoint. TypeID stores only
              // the integer value of the type id.
              extendedInfo.Position = new PelreLiaCutPoint( MyGeometry.GetLocationPointPoint(opening));
              extendedInfo.TypeID = opening.GetTypeId().IntegerValue;
          }
       }


      public OpeningInfo( string openingUID, 
                                  string elementUID, 
                                  string linkedInstancesUID,
                                  string openingCutsUID,
                                  string newOpeningUID,
                                  int openingID,
                                  bool hasBuiltinWHParams)
      {
          HasWHParam =hasBuiltinWHParams;

          this.openingUID = openingUID;
          this.formOpeningFromUID = elementUID;
          this.linkedInstancesUID = linkedInstancesUID;
          this.openingCutsUID = openingCutsUID;
          this.newOpeningUID = newOpeningUID;
          this.openingID = openingID;
      }


      public OpeningInfo( string openingUID, 
                                  string elementUID, 
                                  string linkedInstancesUID,
                                  string openingCutsUID)
      {
          this.openingUID = openingUID;
          this.formOpeningFromUID = elementUID;
          this.linkedInstancesUID = linkedInstancesUID;
          this.openingCutsUID = openingCutsUID;
      }
      /// <summary>
      /// This overload leaves openingCutsUID null, along with the new-opening UID, openingID and
      /// HasWHParam.
      /// </summary>
      public OpeningInfo( string openingUID, 
                                  string elementUID, 
                                  string linkedInstancesUID)
      {
          this.openingUID = openingUID;
          this.formOpeningFromUID = elementUID;
          this.linkedInstancesUID = linkedInstancesUID;
      }
    }




/// <summary>
/// Plain property bag, filled by OpeningInfo.FillOpeningInfo. Each public property reads and writes
/// its own private field with no checks.
/// </summary>
public class ExtendedOpeningInfo
{  
    private double width;
    private double heigth;
    private int hostId;
    private string hostUID;
    private int typeID;
    private PelreLiaCutPoint position;

    public double Width { get { return width; } set { width = value; } }
    public double Heigth { get { return heigth; } set { heigth = value; } }
    public int HostId { get { return hostId; } set { hostId = value; } }
    public string HostUID { get { return hostUID; } set { hostUID = value; } }
    public int TypeID { get { return typeID; } set { typeID = value; } }
    public PelreLiaCutPoint Position { get { return position; } set { position = value; } }


}

}
