/*
 * Reads and edits the DataLibraryLocations value in the Directories section of an ini file, a
 * comma-separated list of name=path pairs. LibraryAddReplace and LibraryDelete first look the name
 * up through GetLibraryLocationPath, which parses the list via GetDataLibraryLocations, and then
 * write the whole value back.
 */
using System;
using System.Linq;
using System.Collections;

namespace Tallenex.Products.Installer
{
  class RevitIniUtils
  {
    #region RevitIni

    public static void LibraryAddReplace(string iniFilename, string libraryName, string libraryLocation)
    {
      string libLocation = GetLibraryLocationPath(iniFilename, libraryName);
      // Appends only when the name has no path yet; an existing entry stays as it is, even if its
      // path differs from libraryLocation.
      if (String.IsNullOrEmpty(libLocation))
      {
        Org.Mentalis.Files.IniReader ir = new Org.Mentalis.Files.IniReader(iniFilename);
        string libs = ir.ReadString("Directories", "DataLibraryLocations", "");
        // Appends with a leading separator, e.g. "A=C:\x" becomes "A=C:\x, B=C:\y"; an empty value
        // yields ", B=C:\y", whose empty first piece parsing skips because it has no name=path
        // pair.
        libs = libs + ", " + libraryName + "=" + libraryLocation;
        ir.Write("Directories", "DataLibraryLocations", libs);
      }
    }

    public static void LibraryDelete(string iniFilename, string libraryName)
    {
      string libLocation = GetLibraryLocationPath(iniFilename, libraryName);
      if (!String.IsNullOrEmpty(libLocation))
      {
        Org.Mentalis.Files.IniReader ir = new Org.Mentalis.Files.IniReader(iniFilename);
        string libs = ir.ReadString("Directories", "DataLibraryLocations", "");
        // Matches only the ", name=path" form that LibraryAddReplace writes, using the trimmed
        // path the lookup returned.
        string removeString = ", " + libraryName + "=" + libLocation;
        libs = libs.Replace(removeString, string.Empty);
        ir.Write("Directories", "DataLibraryLocations", libs);
      }
    }

    private static Hashtable GetDataLibraryLocations(string filename)
    {
      Org.Mentalis.Files.IniReader ir = new Org.Mentalis.Files.IniReader(filename);
      string libs = null;
      libs = ir.ReadString("Directories", "DataLibraryLocations", "");
      Hashtable result = new Hashtable();
      string[] libList = null;
      libList = libs.Split(new char[] { ',' });
      string libItem = null;
      foreach (string libraryItem in libList)
      {
        libItem = libraryItem;
        string[] lib = null;
        // A piece splitting into other than exactly two parts, or with an empty name or path after
        // trimming, is skipped.
        lib = libItem.Split(new char[] { '=' });
        if (lib.Length == 2)
        {
          string name = lib[0].Trim();
          string path = lib[1].Trim();
          if (!String.IsNullOrEmpty(name) & !String.IsNullOrEmpty(path))
          {
            Hashtable item = new Hashtable();
            item["name"] = name;
            item["path"] = path;
            // Keys are the running count 0, 1, 2…, so the table holds one name/path table per
            // valid entry.
            result.Add(result.Count, item);
          }
        }
      }
      return result;
    }

    private static string GetLibraryLocationPath(string filename, string name)
    {
      Hashtable libLocations = null;
      libLocations = GetDataLibraryLocations(filename);
      if (libLocations.Count > 0)
      {
        foreach (Hashtable item in libLocations.Values)
        {
          // The name match is exact and case-sensitive; the first match found is returned, and ""
          // when there is none.
          if (Convert.ToString(item["name"]) == name)
          {
            return Convert.ToString(item["path"]);
          }
        }
      }
      return "";
    }

    #endregion RevitIni
  }
}
