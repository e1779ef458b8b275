/*
 * Holds a family library read from XML and checks it against the files on disk.
 * OpenFamiliesLibraryFromPath first tries the XmlSerializer mapping given by the attributes. If
 * that throws, or yields null for a file that exists, it falls back to
 * ParseXMLByXDocumentAndLinque, which builds the same object graph by hand from an XDocument
 * loaded through LoadXDocument. GetRootFoldersAndCheckForSynchronization then collects the
 * distinct root folders and runs two checks that only ever raise ref flags: one looks for new .rfa
 * files under those roots, the other for stored files that changed or vanished. Helper queries
 * match families by name and icon path, list icon folders, and pull entries back from an original
 * library file.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ModifyManager;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;

using Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.Gui.Forms;

using Tallenex.Revit.SmartBrowser.XMLDataClases;
using LoadFamily.XMLDataClases;

using System.Xml.Linq;

namespace LoadFamily.XMLDataClases
{
    /// <summary>
    /// Root object of the library XML; the attributed properties define what XmlSerializer reads
    /// and writes, while the static helpers read the same layout by hand or compare it with files
    /// on disk.
    /// </summary>
    public class Families
    {
        /// <summary>
        /// Maps a single XmlInformation element holding the library metadata; the hand-written
        /// parser leaves it null when the document has none.
        /// </summary>
        [XmlElement(ElementName = "XmlInformation", Type = typeof(XMLInformation))]
        public XMLInformation XmlInformation
        {
            get
            {
                return this.xmlInformation;
            }
            set
            {
                this.xmlInformation = value;
            }
        }

        /// <summary>
        /// Each repeated Family element becomes one list entry, with no wrapping list element
        /// around them.
        /// </summary>
        [XmlElement(ElementName = "Family", Type = typeof(oFamily))]
        public List<oFamily> OFamily
        {
            get
            {
                return this.ofamily;
            }
            set
            {
                this.ofamily = value;
            }
        }

        private List<oFamily> ofamily;

        private XMLInformation xmlInformation;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object; both fields
        /// start out null.
        /// </summary>
        public Families()
        {
        }

        /// <summary>
        /// Replaces the list with a new one sorted by parent folder name; OrderBy is stable, so
        /// families sharing a parent keep their relative order. A null or empty list is left
        /// untouched.
        /// </summary>
        public void OrderFamiliesByFolderParentName()
        {
            if (this.OFamily != null && this.OFamily.Count > 0)
            {
                OFamily = OFamily
                    .OrderBy(kv => kv.oFolderParentName)
                    .ToList();
            }
        }

        /// <summary>
        /// Gets the family that has the specific name and path
        /// </summary>
        /// <param name="text">Family name</param>
        /// <param name="path">Path to the icon of the families</param>
        /// <returns>The selected family</returns>
        internal static oFamily GetSelectedFamily(String text, String path, List<oFamily> families)
        {
            // Returns the first family whose name equals text exactly and whose PNG path occurs
            // inside path, e.g. text "Door" with path "C:\lib\png\Door.png" matches oPathPng
            // "png\Door.png". Returns null when nothing matches, when the list is null or empty,
            // or when a null name or path throws and the catch ends the search.
            oFamily oFamily = null;

            if (families != null && families.Count > 0)
            {
                try
                {
                    // Find the one whose Name & icon path match
                    for (int i = 0; i < families.Count; i++)
                    {
                        if (families[i].oFamilyName.Equals(text) == true && path.Contains(families[i].oPathPng.ToString()) == true)
                        {
                            oFamily = families[i];
                            break;
                        }
                    }
                }
                catch { }
            }
            return oFamily;
        }

        /// <summary>
        /// Open the xml file depending on runtime file
        /// </summary>
        /// <param name="path">xml file path</param>
        /// <returns>Loaded xml file</returns>
        public static Families OpenFamiliesLibraryFromPath(string path, bool showMessage = true)
        {
            // Stays null on any failure, so callers must check the result.
            Families families = null;

            try
            {
                // Set when XmlSerializer throws, which routes the file to the hand-written parser.
                bool tryToOpenFileFromTool = false;
                try
                {
                    families = (Families)ApplicationData.DeserializeXmlFromPath(typeof(Families), path);
                }
                catch
                {
                    families = null;
                    tryToOpenFileFromTool = true;
                }

                // The fallback runs when deserialization threw, or when it returned null although
                // the file exists; if it returned null without throwing and the file is absent,
                // nothing more is tried and null comes back.
                if (tryToOpenFileFromTool || !tryToOpenFileFromTool && File.Exists(path) && families == null)
                {
                    try
                    {
                        families = ParseXMLByXDocumentAndLinque(path);
                    }
                    catch (Exception e)
                    {
                        // With showMessage false a fallback failure is silent and only the null
                        // result reports it.
                        if (showMessage == true)
                        {
                            // The progress display is hidden before the modal error box is shown.
                            if (Progress.IsShown == true)
                            {
                                Progress.Hide();
                            }
                            // The format string receives the component display name, the path and
                            // the parser's exception message, in that order.
                            MessageBox.Show(string.Format(
                                Localization.GetString("messageCouldNotDeserializeXMLFile"),
                                ConfigAppDomain.GetComponentDisplayName(), path, e.Message),
                                ConfigAppDomain.GetComponentDisplayName(),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        families = null;
                    }
                }
            }
            catch
            {
            }

            return families;
        }

        /// <summary>
        /// DTD processing is prohibited and no resolver is set, so a document containing a DTD
        /// fails with XmlException instead of being expanded, and no external resource is fetched;
        /// the reader is disposed once the tree is built.
        /// </summary>
        private static XDocument LoadXDocument(string path)
        {
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(path, settings))
            {
                return XDocument.Load(reader);
            }
        }

        /// <summary>
        /// Reads only the metadata block, taking the first XmlInformation element found anywhere in
        /// the document. A missing child element makes .Value throw, and the catch turns that into
        /// a null result, as it does for an unreadable file; a document without the block also
        /// gives null.
        /// </summary>
        public static XMLInformation GetXMLInformationFromXMLByLinque(string path)
        {
            XMLInformation xmlInformation = null;
            try
            {
                XDocument doc = LoadXDocument(path);
                if (doc != null)
                {
                    var xmlInfo = from x in doc.Descendants("XmlInformation")
                                  select new
                                  {
                                      Version = x.Element("Version").Value,
                                      CompanyName = x.Element("CompanyName").Value,
                                      PersonCreated = x.Element("PersonCreated").Value,
                                      PersonModified = x.Element("PersonModified").Value,
                                      DateCreated = x.Element("DateCreated").Value,
                                      DateModified = x.Element("DateModified").Value,
                                      ModificationDescription = x.Element("ModificationDescription").Value,
                                      ShortDescription = x.Element("ShortDescription").Value
                                  };

                    // The query is deferred, so Count() and each First() re-run it over the
                    // document; Count() > 0 guarantees First() has an element.
                    if (xmlInfo != null && xmlInfo.Count() > 0)
                    {
                        xmlInformation = new XMLInformation();
                        xmlInformation.Version = xmlInfo.First().Version;
                        xmlInformation.CompanyName = xmlInfo.First().CompanyName;
                        xmlInformation.PersonCreated = xmlInfo.First().PersonCreated;
                        xmlInformation.PersonModified = xmlInfo.First().PersonModified;
                        xmlInformation.DateCreated = xmlInfo.First().DateCreated;
                        xmlInformation.DateModified = xmlInfo.First().DateModified;
                        xmlInformation.ModificationDescription = xmlInfo.First().ModificationDescription;
                        xmlInformation.ShortDescription = xmlInfo.First().ShortDescription;
                    }
                }
            }
            catch { }
            return xmlInformation;
        }


        /// <summary>
        /// Builds the whole library by hand in the shape the serializer uses. Unlike the metadata
        /// reader it has no catch, so load and format errors reach the caller, and
        /// OpenFamiliesLibraryFromPath catches them. It returns null only if LoadXDocument yields
        /// null.
        /// </summary>
        public static Families ParseXMLByXDocumentAndLinque(string path)
        {
            XDocument doc = null;

            doc = LoadXDocument(path);
            if (doc != null)
            {
                Families families = new Families();

                XMLInformation xmlInformation = new XMLInformation();
                var xmlInfo = from x in doc.Descendants( "XmlInformation" )
                              select new
                              {
                                  Version = x.Element( "Version" ).Value,
                                  CompanyName = x.Element( "CompanyName" ).Value,
                                  PersonCreated = x.Element( "PersonCreated" ).Value,
                                  PersonModified = x.Element( "PersonModified" ).Value,
                                  DateCreated = x.Element( "DateCreated" ).Value,
                                  DateModified = x.Element( "DateModified" ).Value,
                                  ModificationDescription = x.Element( "ModificationDescription" ).Value,
                                  ShortDescription = x.Element( "ShortDescription" ).Value
                              };
                if ( xmlInfo != null && xmlInfo.Count() > 0 )
                {
                    xmlInformation.Version = xmlInfo.First().Version;
                    xmlInformation.CompanyName = xmlInfo.First().CompanyName;
                    xmlInformation.PersonCreated = xmlInfo.First().PersonCreated;
                    xmlInformation.PersonModified = xmlInfo.First().PersonModified;
                    xmlInformation.DateCreated = xmlInfo.First().DateCreated;
                    xmlInformation.DateModified = xmlInfo.First().DateModified;
                    xmlInformation.ModificationDescription = xmlInfo.First().ModificationDescription;
                    xmlInformation.ShortDescription = xmlInfo.First().ShortDescription;
                }
                else
                {
                    // A document without the metadata block gets a null XmlInformation rather than
                    // an empty one.
                    xmlInformation = null;
                }

                // The List constructor runs the query at once, so every Family element anywhere in
                // the tree is converted here and the first bad one aborts the whole parse. Types
                // come from all oType descendants of a family, and each type's parameters from its
                // direct Parameters children, one ParameterData per element, read from attributes.
                List<oFamily> listOfFamilies = new List<oFamily>(
                    from f in doc.Descendants( "Family" )
                    select new oFamily()
                    {
                        // Only XMLVersion is optional among the family elements and defaults to
                        // "0.0"; each other listed child must exist, or .Value on null throws.
                        // ParameterName is required; other text attributes default to empty.
                        // ParameterApiValue uses invariant culture, so "2.5" reads as 2.5 on any
                        // locale. Booleans go through bool.Parse, which accepts True or false in
                        // any case and throws on other text. Enum attributes must exactly name a
                        // defined member, since Enum.IsDefined with a string is case-sensitive;
                        // otherwise they fall back to INVALID, None or DUT_UNDEFINED.
                        XMLVersion = f.Element( "XMLVersion" ) != null ? f.Element( "XMLVersion" ).Value : "0.0",
                        oFolderName = f.Element( "FolderName" ).Value,
                        oFolderParentName = f.Element( "ParentFolderName" ).Value,
                        oRootFolder = f.Element( "RootFolder" ).Value,
                        oFamilyName = f.Element( "FamilyName" ).Value,
                        oCategory = f.Element( "Category" ).Value,
                        oHostType = f.Element( "HostType" ).Value,
                        oDateModified = f.Element( "DateModified" ).Value,
                        oPath = f.Element( "Path" ).Value,
                        oPathPng = f.Element( "PNGPath" ).Value,
                        oPathDWFX = f.Element( "DWFXPath" ).Value,
                        oUnitType = f.Element( "UnitType" ).Value,
                        oAdditionalDesc = f.Element( "AdditionalDesc" ).Value,
                        oVersion = f.Element( "Version" ).Value,
                        oManufacturer = f.Element( "Manufacturer" ).Value,
                        OmniClassTitle = f.Element( "OmniclassTitle" ).Value,
                        Types = f.Descendants( "oType" ).Select(
                            t => new oType()
                            {
                                TypeName = t.Element( "Name" ).Value,
                                Parameters = t.Elements( "Parameters" ).Select(
                                     p => new ParameterData()
                                     {
                                         ParameterName = p.Attribute( "ParameterName" ).Value,
                                         ParameterValue = p.Attribute( "ParameterValue" ) != null ? p.Attribute( "ParameterValue" ).Value : "",
                                         ParameterUnits = p.Attribute( "ParameterUnits" ) != null ? p.Attribute( "ParameterUnits" ).Value : "",
                                         ParameterGroup = p.Attribute( "ParameterGroup" ) != null ? p.Attribute( "ParameterGroup" ).Value : "",
                                         ParameterType = p.Attribute( "ParameterType" ) != null ? p.Attribute( "ParameterType" ).Value : "",
                                         ParameterApiValue = p.Attribute( "ParameterApiValue" ) != null ? double.Parse( p.Attribute( "ParameterApiValue" ).Value, System.Globalization.CultureInfo.InvariantCulture ) : 0.0,
                                         ParameterIsInstance = p.Attribute( "ParameterIsInstance" ) != null ? bool.Parse( p.Attribute( "ParameterIsInstance" ).Value ) : false,
                                         ParameterIsDouble = p.Attribute( "ParameterIsDouble" ) != null ? bool.Parse( p.Attribute( "ParameterIsDouble" ).Value ) : false,
                                         DisplayUnitTypeParameter = p.Attribute( "DisplayUnitTypeParameter" ) != null ? Enum.IsDefined( typeof( DisplayUnitType ), p.Attribute( "DisplayUnitTypeParameter" ).Value ) ? ( DisplayUnitType ) Enum.Parse( typeof( DisplayUnitType ), p.Attribute( "DisplayUnitTypeParameter" ).Value ) : DisplayUnitType.DUT_UNDEFINED : DisplayUnitType.DUT_UNDEFINED,
                                         BuiltInStorageType = p.Attribute( "BuiltInStorageType" ) != null ? Enum.IsDefined( typeof( StorageType ), p.Attribute( "BuiltInStorageType" ).Value ) ? ( StorageType ) Enum.Parse( typeof( StorageType ), p.Attribute( "BuiltInStorageType" ).Value ) : StorageType.None : StorageType.None,
                                         BuiltInParamGroup = p.Attribute( "BuiltInParamGroup" ) != null ? Enum.IsDefined( typeof( BuiltInParameterGroup ), p.Attribute( "BuiltInParamGroup" ).Value ) ? ( BuiltInParameterGroup ) Enum.Parse( typeof( BuiltInParameterGroup ), p.Attribute( "BuiltInParamGroup" ).Value ) : BuiltInParameterGroup.INVALID : BuiltInParameterGroup.INVALID,
                                         BuiltInParam = p.Attribute( "BuiltInParam" ) != null ? Enum.IsDefined( typeof( BuiltInParameter ), p.Attribute( "BuiltInParam" ).Value ) ? ( BuiltInParameter ) Enum.Parse( typeof( BuiltInParameter ), p.Attribute( "BuiltInParam" ).Value ) : BuiltInParameter.INVALID : BuiltInParameter.INVALID,
                                         isShared = p.Attribute( "isShared" ) != null ? bool.Parse( p.Attribute( "isShared" ).Value ) : false,
                                         isReadOnly = p.Attribute( "isReadOnly" ) != null ? bool.Parse( p.Attribute( "isReadOnly" ).Value ) : false,
                                         BuiltInParameterType = p.Attribute( "BuiltInParameterType" ) != null ? Enum.IsDefined( typeof( ParameterType ), p.Attribute( "BuiltInParameterType" ).Value ) ? ( ParameterType ) Enum.Parse( typeof( ParameterType ), p.Attribute( "BuiltInParameterType" ).Value ) : ParameterType.Invalid : ParameterType.Invalid,
                                         IsDeterminedByFormula = p.Attribute( "IsDeterminedByFormula" ) != null ? bool.Parse( p.Attribute( "IsDeterminedByFormula" ).Value ) : false,
                                         Formula = p.Attribute( "Formula" ) != null ? p.Attribute( "Formula" ).Value : ""
                                     }
                                     ).ToList()
                            }
                        ).ToList()
                    }
                    );
                // Both properties are assigned only after the query has run, so a parse that
                // throws never returns a partly filled library.
                families.XmlInformation = xmlInformation;
                families.OFamily = listOfFamilies;

                return families;
            }
            return null;
        }

        /// <summary>
        /// Returns the library's distinct root folders in sorted order and reports through the ref
        /// flags whether a resync is needed. lastRootFolderEntry is reset to empty here, but the
        /// three bool flags are only ever set to true, never cleared, so the caller must pass them
        /// in as false. With no families, an empty list and the cleared entry come back.
        /// </summary>
        public static List<string> GetRootFoldersAndCheckForSynchronization(Families families,
            ref string lastRootFolderEntry, ref bool updateLibrary, ref bool addNewFiles, ref bool notFoundFiles)
        {
            List<string> rootFolders = new List<string>();
            lastRootFolderEntry = string.Empty;
            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                // extract root folders
                ExtractRootFoldersAndLastRootFolderFromFamilies(ref lastRootFolderEntry,
                    ref rootFolders, families);

                // check if the root folders hold family files that are not in the library yet
                CheckRootFoldersAndFamiliesForSynchronization(rootFolders, families, ref addNewFiles);

                // check if the already saved family files were modified or are missing
                CheckFamiliesForSynchronization(families, ref updateLibrary, ref notFoundFiles);
            }
            return rootFolders;
        }

        /// <summary>
        /// Compares each stored file's current last-write time, as text from DateTime.ToString(),
        /// with the stored oDateModified string, so the stored value must use the same format and
        /// culture; a library saved under another date format reports every existing file as
        /// changed.
        /// </summary>
        public static void CheckFamiliesForSynchronization(Families families,
            ref bool updatedFamilies, ref bool notExistingFiles)
        {
            try
            {
                // From fileWriteTime, families modified date & families root folder => has the family changed (synchronization)
                if (families != null && families.OFamily != null)
                {
                    // A missing file sets notExistingFiles and the scan goes on; the first changed
                    // file sets updatedFamilies and ends the loop, so files after it are not
                    // checked for existence.
                    foreach (oFamily family in families.OFamily)
                    {
                        if (File.Exists(family.oPath))
                        {
                            string currFileWriteTime = File.GetLastWriteTime(family.oPath).ToString();
                            if (currFileWriteTime.Equals(family.oDateModified) == true)
                            {
                                continue;
                            }
                            else
                            {
                                updatedFamilies = true;
                                break;
                            }
                        }
                        else
                        {
                            notExistingFiles = true;
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; flags already raised stay raised.
                DebugUtilities.WriteLine(e);
            }
        }

        /// <summary>
        /// Searches each existing root folder recursively for .rfa files and sets synchronize on
        /// the first non-backup file that the library does not list by exact path. It returns at
        /// once, so later folders are not scanned. Exceptions from the directory search propagate
        /// to the caller.
        /// </summary>
        public static void CheckRootFoldersAndFamiliesForSynchronization(List<string> rootFolders,
            Families families, ref bool synchronize)
        {
            if (families != null && families.OFamily != null)
            {
                // From rootfolders of the families => are there new families in the root folder (synchronization)
                foreach (string rootFolder in rootFolders)
                {
                    // test if path length > 0 and directory exists
                    if (!string.IsNullOrWhiteSpace(rootFolder) && Directory.Exists(rootFolder))
                    {
                        // find all files .rfa in the folders below root
                        var files = Directory.GetFiles(rootFolder, "*.rfa", SearchOption.AllDirectories);
                        if (files.Count() > 0)
                        {
                            foreach (string file in files)
                            {
                                if (File.Exists(file))
                                {
                                    // skip backup files
                                    if (Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(file) == true)
                                        continue;

                                    // ContainsFamilyFile compares paths with ==, so a file listed
                                    // under a different letter case counts as new.
                                    if (families.ContainsFamilyFile(file) == false)
                                    {
                                        synchronize = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills rootFolders with the distinct non-empty oRootFolder values in default string
        /// order, skipping any already present. lastRootFolderEntry gets the root of the last
        /// family in list order that has one, not the last in sorted order. A null families object
        /// or list makes the outer catch replace rootFolders with a new empty list.
        /// </summary>
        public static void ExtractRootFoldersAndLastRootFolderFromFamilies(ref string lastRootFolderEntry,
            ref List<string> rootFolders, Families families)
        {
            try
            {
                var roots = families.OFamily.Where(family => !string.IsNullOrEmpty(family.oRootFolder)).Select(family => family.oRootFolder).Distinct().OrderBy(k => k);
                try
                {
                    // With no family that has a root, Last() throws, the inner catch keeps the
                    // entry as it was, and the folder list gains nothing. E.g. roots "D:\B", "",
                    // "C:\A", "D:\B" give rootFolders C:\A, D:\B and lastRootFolderEntry D:\B.
                    string lastRootFolder = families.OFamily.Where(family => !string.IsNullOrEmpty(family.oRootFolder)).Select(family => family.oRootFolder).Last();
                    if (lastRootFolder != null && lastRootFolder.Count() > 0)
                    {
                        lastRootFolderEntry = lastRootFolder.ToString();
                    }
                }
                catch { }

                // extract root folders from families
                foreach (var root in roots)
                {
                    if (!rootFolders.Contains(root))
                    {
                        // add path only if does not exist
                        rootFolders.Add(root);
                    }
                }
            }
            catch
            {
                rootFolders = new List<string>();
            }
        }

        /// <summary>
        /// Returns the distinct directories of all PNG and DWFX paths in first-seen order, PNG
        /// before DWFX within each family; e.g. C:\lib\img\a.png and C:\lib\img\a.dwfx yield the
        /// single entry C:\lib\img. Returns null, not an empty list, when there are no families.
        /// </summary>
        internal List<string> GetPngDwfPaths()
        {
            List<string> iresults = null;

            if (OFamily != null && OFamily.Count > 0)
            {
                var results = OFamily.Select(fam => new { png = fam.oPathPng, dwf = fam.oPathDWFX });

                if (results != null && results.Count() > 0)
                {
                    iresults = new List<string>();
                    foreach (var r in results)
                    {
                        if (r != null)
                        {
                            if (!string.IsNullOrWhiteSpace(r.png) && !iresults.Contains(Path.GetDirectoryName(r.png)))
                            {
                                iresults.Add(Path.GetDirectoryName(r.png));
                            }

                            if (!string.IsNullOrWhiteSpace(r.dwf) && !iresults.Contains(Path.GetDirectoryName(r.dwf)))
                            {
                                iresults.Add(Path.GetDirectoryName(r.dwf));
                            }
                        }
                    }
                }
            }
            return iresults;
        }

        /// <summary>
        /// Reopens the library at originalFilePath, which may show an error box. For each family in
        /// the given library not marked DeleteFamily, it returns the entry with the same oPath from
        /// the reopened copy, in the given library's order. Families absent from the original are
        /// skipped. If the original cannot be opened, the inner catch swallows the null access and
        /// the result is empty; it never returns null.
        /// </summary>
        internal static List<oFamily> ExtractedUpdatedFamiliesFromOriginalLibrary(string originalFilePath, Families families)
        {
            List<oFamily> result = new List<oFamily>();
            try
            {
                // extract the newly created families from the modified order library
                Families orgFams = OpenFamiliesLibraryFromPath(originalFilePath, true);
                foreach (oFamily family in families.OFamily)
                {
                    if (family == null)
                        continue;

                    oFamily newFamily = null;
                    try
                    {
                        // A family with no status counts as kept.
                        if (family.FamilyStatus == null || (family.FamilyStatus != null && family.FamilyStatus.action != ActionStatus.DeleteFamily))
                        {
                            newFamily = orgFams.OFamily.Where(f => f.oPath == family.oPath).FirstOrDefault();
                        }
                    }
                    catch { }

                    if (newFamily != null)
                    {
                        result.Add(newFamily);
                    }
                }
            }
            catch { }
            return result;
        }


        /// <summary>
        /// True when some family's oPath equals the path exactly, which is an ordinal,
        /// case-sensitive compare; a null list or null entry throws inside the try and yields
        /// false.
        /// </summary>
        public bool ContainsFamilyFile(string familyFilePath)
        {
            var result = false;
            try
            {
                var search = OFamily.Where(families => families.oPath == familyFilePath);
                if (search != null && search.Count() > 0)
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
