/*
 * Captures the writable parameters of a family instance as ParameterInformation objects and later
 * applies such a list back to an instance.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
  public class Parameters
  {
    public static List<ParameterInformation> SaveParameters(FamilyInstance fi)
    {
      List<ParameterInformation> ret = new List<ParameterInformation>();

      ParameterInformation pi;

      foreach (Parameter p in fi.Parameters)
      {
        // Read-only parameters are left out because they could not be set again on restore.
        if (p.IsReadOnly == false)
        {
          pi = new ParameterInformation(p);
          ret.Add(pi);
        }
      }
      return ret;
    }

    public static void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
    {
      try
      {
        // An exception from any restore ends the loop and is swallowed, so the parameters after it
        // keep their current values.
        foreach (ParameterInformation p in parameters)
        {
          p.RestoreParameter(fi);
        }
      }
      catch
      {
        ;
      }
    }
  }
}
