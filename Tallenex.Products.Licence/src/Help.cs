/*
 * Stores and reads string values in data slots of the current AppDomain, and opens a help link
 * whose address is read from one of those slots.
 */
using System;

using Tallenex.Gui.Controls;

namespace Tallenex.Products.Licence
{
  public class Help
  {
    public static void SetValue(string code, string value)
    {
      try
      {
        AppDomain.CurrentDomain.SetData(code, value);
      }
      catch
      { 
      }
    }

    /// <summary>
    /// Any exception from the lookup is swallowed and the default is returned. A stored object that
    /// is not a string comes back through its ToString.
    /// </summary>
    public static string GetValue(string code, string defaulValue)
    {
      try
      {
        object data = AppDomain.CurrentDomain.GetData(code);
        if (data != null)
          return data.ToString();
        else
          return defaulValue;
      }
      catch
      {
      }

      return defaulValue;
    }

    public static void ShowHelp()
    {
      try
      {
        // If nothing was stored under this key, no link is opened. Errors from reading the key or
        // launching the link are written to debug output instead of being thrown.
        string helpURL = Help.GetValue("PelreLiaRevitBidExtentions.HelpURL", null);

        if (helpURL != null)
          HttpLinkLauncher.OpenLink(helpURL);
      }
      catch (System.Exception ex)
      {
        DebugUtilities.WriteLine(" ShowHelp()  ", ex);
      }
    }
  }
}
