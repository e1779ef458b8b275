/*
 * Connects the family browser to an online model marketplace in both directions. On the browsing
 * side it downloads the site's family list as JSON and turns each entry into an oFamily, parsing
 * per-type parameter tables out of the HTML description. It then merges those families into the
 * local list and the tree view. On the selling side it gets a session token, posts product JSON,
 * uploads files over FTP and triggers a server import script. CreateSalesHTML writes types as an
 * HTML table with three types per block, and RetrieveTypesFromHtmlTable reads back tables whose
 * header rows hold a plain Type cell. Most network and parse failures are caught, shown in a
 * message box and returned as an empty string, null or false.
 */
namespace Tallenex.Revit.SmartBrowser.CgTraderWeb
{
    using Tallenex.Revit.LE.Extentions.Common;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Tallenex.Gui.Forms;
    using Tallenex.Mui;
    using LoadFamily;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.IO.Packaging;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Windows.Forms;

    public class Functions
    {
        /// <summary>
        /// FTP folder that Upload joins with a slash and the server-side file name to form the
        /// upload target.
        /// </summary>
        private static string ftpLink = "ftp://import.cgtrader.com/revit/";
        /// <summary>
        /// Base address for the token request, the product JSON post and the family-list download;
        /// the last adds a query string to it.
        /// </summary>
        private static string httpAddress = "http://www.cgtrader.com/";
        /// <summary>
        /// Account name paired with ftpCGPass for every FTP upload made by the DeployFileToServer
        /// overloads.
        /// </summary>
        private static string ftpCgUser = "import";
        private static string ftpCGPass = "<FTP_PASSWORD>";
        /// <summary>
        /// Script address that RunPhpScript posts to; the post has no body and only the response
        /// status is checked.
        /// </summary>
        private static string uri = "http://www.cgtrader.com/cron_product_import.php";

        /// <summary>
        /// Adds or replaces one file inside an Open Packaging Conventions container such as a zip.
        /// The part name comes from the file name alone, so C:\a\chair.rfa and C:\b\chair.rfa map
        /// to the same part, and the later call replaces the earlier one. The part is created with
        /// an empty content type and normal compression.
        /// </summary>
        public static void AddToZipFile(string zipFilename, string filenameToAdd)
        {
            // OpenOrCreate creates the package when zipFilename does not exist yet. Disposing it
            // at the end of the using block is what writes the changes to disk.
            using (Package package = Package.Open(zipFilename, FileMode.OpenOrCreate))
            {
                string path = ".\\" + Path.GetFileName(filenameToAdd);
                Uri uri = PackUriHelper.CreatePartUri(new Uri(path, UriKind.Relative));
                // CreatePart fails on a name that already exists, so any existing part is deleted
                // first; re-adding a file therefore overwrites it.
                if (package.PartExists(uri))
                {
                    package.DeletePart(uri);
                }
                PackagePart part = package.CreatePart(uri, "", CompressionOption.Normal);
                using (FileStream fileStream = new FileStream(filenameToAdd, FileMode.Open, FileAccess.Read))
                {
                    using (Stream partStream = part.GetStream())
                    {
                        CopyStream(fileStream, partStream);
                    }
                }
            }
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0, so a stream of any length is copied
        /// without being loaded into memory at once. The target is not flushed or rewound here.
        /// </summary>
        private static void CopyStream(Stream source, Stream target)
        {
            byte[] buffer = new byte[0x1000];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buffer, 0, 0x1000)) > 0)
            {
                target.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Optionally copies filePath into the application data folder before upload. On success,
        /// originalFilePath is redirected to the copy and copied is set to true. When copyFileFirst
        /// is false, or the copy throws, originalFilePath keeps the caller's value, so the
        /// DeployFileToServer overloads then upload the source file itself.
        /// </summary>
        public static void CopyFile(string fileName, string filePath, bool copyFileFirst, ref string originalFilePath, ref bool copied)
        {
            if (copyFileFirst)
            {
                // overwrite mode means an earlier copy with the same name in the data folder is
                // replaced rather than renamed.
                string targetPath = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.overwrite);
                string extension = string.Empty;
                // The extension is only looked for when the name is longer than five characters.
                if (((fileName.Length - 1) - 4) > 0)
                {
                    try
                    {
                        string[] parts = fileName.Split(new char[] { '.' });
                        if ((parts != null) && (parts.Length > 0))
                        {
                            extension = parts.Last<string>();
                            if (!extension.StartsWith("."))
                            {
                                extension = string.Empty;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // A target path over 254 characters is replaced by a timestamp-based name in the
                // same folder, but only when an extension survived the check above.
                if ((targetPath.Length > 0xfe) && !string.IsNullOrEmpty(extension))
                {
                    targetPath = ApplicationData.GetFileName(GetTimestampWithMiliseconds(DateTime.Now) + "." + extension, ApplicationData.FileExistsAction.overwrite);
                }
                try
                {
                    File.Copy(filePath, targetPath, true);
                    originalFilePath = targetPath;
                    copied = true;
                }
                catch (Exception)
                {
                    copied = false;
                }
            }
        }

        /// <summary>
        /// Returns the first family flagged as coming from the web, or null for a null or empty
        /// list or when no entry has the flag. List order decides which one wins when several are
        /// flagged.
        /// </summary>
        internal static LoadFamily.XMLDataClases.oFamily GetFamilyFromWeb(List<LoadFamily.XMLDataClases.oFamily> families)
        {
            LoadFamily.XMLDataClases.oFamily family = null;
            if ((families != null) && (families.Count > 0))
            {
                try
                {
                    for (int i = 0; i < families.Count; i++)
                    {
                        if (families[i].fromWeb)
                        {
                            family = families[i];
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
            return family;
        }

        /// <summary>
        /// The hyphens are literal, so the result looks like 2020-03-07 under any culture.
        /// </summary>
        public static string GetTimestampForDay(DateTime value)
        {
            return value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// With useMinusForAll, every separator is a hyphen, as in 2020-03-07-14-05, which suits
        /// file names. Otherwise the colon is the culture's time separator.
        /// </summary>
        public static string GetTimestampWithHoursAndMinutes(DateTime value, bool useMinusForAll = false)
        {
            return (!useMinusForAll ? value.ToString("yyyy-MM-dd HH:mm") : value.ToString("yyyy-MM-dd-HH-mm"));
        }

        public static string GetTimestampWithHoursAndSeconds(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Same as GetTimestampWithHoursAndMinutes but with seconds: for example 2020-03-07
        /// 14:05:09, or 2020-03-07-14-05-09 with useMinusForAll.
        /// </summary>
        public static string GetTimestampWithHoursAndMinutesS(DateTime value, bool useMinusForAll = false)
        {
            return (!useMinusForAll ? value.ToString("yyyy-MM-dd HH:mm:ss") : value.ToString("yyyy-MM-dd-HH-mm-ss"));
        }

        /// <summary>
        /// Builds the timestamp-based file name that CopyFile falls back to when the target path is
        /// too long.
        /// </summary>
        public static string GetTimestampWithMiliseconds(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssmmmmmm");
        }

        /// <summary>
        /// Returns the file length in bytes. A missing file, and any error such as a denied access,
        /// gives 0, so 0 does not mean the file exists and is empty.
        /// </summary>
        public static long GetFileByteCount(string filePath)
        {
            long byteCount;
            try
            {
                if (File.Exists(filePath))
                {
                    return new FileInfo(filePath).Length;
                }
                byteCount = 0L;
            }
            catch
            {
                byteCount = 0L;
            }
            return byteCount;
        }

        /// <summary>
        /// Formats the size of a file on disk with binary units: 1073741824 bytes and up as GB,
        /// 1048576 and up as MB, everything else as KB. The ##.## pattern drops a leading zero, so
        /// 512 bytes prints as .5 KB. If the file cannot be read, the default "0 kb" is returned.
        /// </summary>
        public static string GetFileSizeFile(string filePath)
        {
            string size = "0 kb";
            try
            {
                long length = new FileInfo(filePath).Length;
                // Example: 3,670,016 bytes is below 1 GB but at least 1 MB, so 3670016 / 1048576 =
                // 3.5 gives "3.5 MB".
                if (length >= 1073741824.0)
                {
                    size = string.Format("{0:##.##}", length / 1073741824.0) + " GB";
                }
                else if (length >= 1048576.0)
                {
                    size = string.Format("{0:##.##}", length / 1048576.0) + " MB";
                }
                else
                {
                    size = string.Format("{0:##.##}", length / 1024.0) + " KB";
                }
            }
            catch
            {
            }
            return size;
        }

        /// <summary>
        /// Same scale and format as the path overload, but for a byte count the caller already has,
        /// such as one from GetFileByteCount.
        /// </summary>
        public static string GetFileSizeFile(long byteCount)
        {
            string size = "0 kb";
            try
            {
                if (byteCount >= 1073741824.0)
                {
                    size = string.Format("{0:##.##}", byteCount / 1073741824.0) + " GB";
                }
                else if (byteCount >= 1048576.0)
                {
                    size = string.Format("{0:##.##}", byteCount / 1048576.0) + " MB";
                }
                else
                {
                    size = string.Format("{0:##.##}", byteCount / 1024.0) + " KB";
                }
            }
            catch
            {
            }
            return size;
        }

        /// <summary>
        /// Logs in to the site by posting the credentials as URL-encoded JSON in a form field. The
        /// name of the first property in the JSON reply decides the outcome. session_token returns
        /// its value. Any other name, errors included, shows the value without brackets or quotes
        /// and increments countWrongUser. A network or parse exception shows its message and leaves
        /// the counter unchanged. Every path except success returns an empty string.
        /// </summary>
        public static string GetTokenForUpload(string username, string password, ref int countWrongUser)
        {
            try
            {
                string address = httpAddress;
                UserCredentials credentials = new UserCredentials(username, password);
                string credentialsJson = JsonConvert.SerializeObject(credentials);
                // The form body carries a fixed cl field that selects the import handler plus the
                // encoded credentials JSON. The payload length in bytes must match ContentLength
                // below.
                byte[] bytes = Encoding.UTF8.GetBytes("cl=cg_revit_import&json=" + HttpUtility.UrlEncode(credentialsJson));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = bytes.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                Encoding encoding = Encoding.GetEncoding("utf-8");
                StreamReader reader = new StreamReader(responseStream, encoding);
                // Only the first line of the response is read, so the JSON reply is expected on a
                // single line.
                string responseText = reader.ReadLine();
                reader.Close();
                response.Close();
                JObject responseObject = (JObject)JsonConvert.DeserializeObject(responseText);
                // Only the first property is examined; any later properties in the reply are
                // ignored.
                JProperty property = (JProperty)responseObject.First;
                if (property.Name.ToLower().Trim().Equals("session_token"))
                {
                    return property.Value.ToString();
                }
                if (property.Name.ToLower().Trim().Equals("errors"))
                {
                    // Stripping brackets and quotes turns a JSON array such as ["Invalid
                    // password"] into the plain text Invalid password for the message box.
                    string errors = property.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", "");
                    MessageBox.Show(errors, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    countWrongUser++;
                    return string.Empty;
                }
                string message = property.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", "");
                MessageBox.Show(message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                countWrongUser++;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns whether the text parses as a double under the current culture; the parsed value
        /// is discarded.
        /// </summary>
        public static bool IsNumber(string number)
        {
            string text = number;
            text.Replace(',', '.');
            double value = 0.0;
            return double.TryParse(text, out value);
        }

        /// <summary>
        /// Reduces a name to a slug for use in a URL. Non-ASCII characters go first, then spaces
        /// and path and bracket characters. The rest is URL-encoded, and the percent signs are
        /// removed from that encoding. For example, "Table #1" becomes "Table#1", then encodes to
        /// Table%231, and ends as Table231. If any step throws, the unmodified input is returned.
        /// </summary>
        public static string PrepareForUrl(string name)
        {
            string result = name;
            try
            {
                // The ASCII conversion turns each non-ASCII character into '?'. That is why '?' is
                // removed on the next line, before encoding.
                name = ConvertStringToAsCII(name);
                name = name.Replace("?", "").Replace("+", "");
                name = Regex.Replace(name, @"[^\u0000-\u007F]", "");
                name = name.Replace(" ", "").Replace("/", "").Replace(@"\", "").Replace(":", "").Replace(";", "").Replace("{", "")
                    .Replace("}", "").Replace("[", "").Replace("|", "").Replace("<", "").Replace(">", "").Replace("?", "")
                    .Replace("~", "");
                // Characters that remain but are not URL-safe, such as '#', become %XX sequences.
                // With the '%' removed, only the two hex digits are left in the slug.
                name = HttpUtility.UrlEncode(name);
                name = name.Replace("%", "");
                result = name;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Asks the server to run its import script after files were uploaded. A 200 or 202 reply
        /// shows the success message. GetResponse throws for error statuses, so those reach the
        /// failure message in the catch. Any other success status shows nothing.
        /// </summary>
        public static void RunPhpScript()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                response.GetResponseStream();
                if ((response.StatusCode == HttpStatusCode.Accepted) || (response.StatusCode == HttpStatusCode.OK))
                {
                    MessageBox.Show(Localization.GetString("messageFileUploaded"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                response.Close();
            }
            catch (Exception exception)
            {
                MessageBox.Show(Localization.GetString("messageFileUploadFail") + "\n" + exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Collects the distinct parameter names of all types of a family. Matching is
        /// case-sensitive, so Width and width are both kept. The set is then cleared and refilled
        /// from the sorted list, so names are added in sorted order. CreateSalesHTML reads them by
        /// position to order its parameter rows. A family whose Types is null throws here.
        /// </summary>
        public static HashSet<string> ExtractAllParameterNames(LoadFamily.XMLDataClases.oFamily familyForSale)
        {
            HashSet<string> names = new HashSet<string>();
            for (int i = 0; i < familyForSale.Types.Count; i++)
            {
                for (int j = 0; j < familyForSale.Types[i].Parameters.Count; j++)
                {
                    if (!names.Contains(familyForSale.Types[i].Parameters[j].ParameterName))
                    {
                        names.Add(familyForSale.Types[i].Parameters[j].ParameterName);
                    }
                }
            }
            List<string> sortedNames = names.OrderBy<string, string>(kv => kv).ToList<string>();
            names.Clear();
            foreach (string name in sortedNames)
            {
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Round-trips the text through UTF-16 and ASCII bytes, so every character outside ASCII
        /// becomes '?': Café becomes Caf?. Null input, or any other failure, yields an empty string
        /// rather than an exception.
        /// </summary>
        public static string ConvertStringToAsCII(string stringToConvert)
        {
            string result;
            try
            {
                string source = stringToConvert;
                Encoding ascii = Encoding.ASCII;
                Encoding unicode = Encoding.Unicode;
                byte[] bytes = unicode.GetBytes(source);
                byte[] destinationBytes = Encoding.Convert(unicode, ascii, bytes);
                char[] chars = new char[ascii.GetCharCount(destinationBytes, 0, destinationBytes.Length)];
                ascii.GetChars(destinationBytes, 0, destinationBytes.Length, chars, 0);
                result = new string(chars);
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Renders a family's types as an HTML table for a product description. The types are split
        /// into blocks of three. Each block opens with a header row of Type and the three type
        /// names, then has one row per distinct parameter name with each type's value. With
        /// useStyle, inline font, spacing and grey header styling are added. A family without types
        /// gives an empty string.
        /// </summary>
        public static string CreateSalesHTML(LoadFamily.XMLDataClases.oFamily familyForSale, bool useStyle = false)
        {
            if ((familyForSale.Types != null) && (familyForSale.Types.Count > 0))
            {
                HashSet<string> parameterNames = ExtractAllParameterNames(familyForSale);
                StringWriter stringWriter = new StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
                HtmlTable table = new HtmlTable();
                HtmlTableRow row = null;
                HtmlTableCell cell = null;
                if (useStyle)
                {
                    table.Attributes["style"] = "font-size : 8.25pt; font-family: Sans-Serif; border-spacing: 0; border-collapse: collapse; ";
                    table.CellPadding = 3;
                }
                // One label column plus three type columns per block, so the block count is the
                // type count divided by three, rounded up. For example, 7 types give Ceiling(7 /
                // 3) = 3 blocks: types 0 to 2, 3 to 5, and type 6 followed by two blank columns.
                int columnCount = 4;
                int blockCount = (int)Math.Ceiling((double)familyForSale.Types.Count / (double)(columnCount - 1));
                int typeIndex = 0;
                for (int block = 0; block < blockCount; block++)
                {
                    // typeIndex only advances when a type name is written in the header row. The
                    // next block therefore starts right after the last type shown in this one.
                    int firstType = typeIndex;
                    row = new HtmlTableRow();
                    if (useStyle)
                    {
                        row.Attributes["style"] = "font-size : 8.25pt; font-family: Sans-Serif; background-color:#cecece;";
                    }
                    for (int column = 0; column < columnCount; column++)
                    {
                        cell = new HtmlTableCell("th");
                        if (column == 0)
                        {
                            cell.InnerText = "Type";
                        }
                        else if (firstType + (column - 1) < familyForSale.Types.Count)
                        {
                            cell.InnerText = familyForSale.Types[firstType + (column - 1)].TypeName;
                            typeIndex++;
                        }
                        else
                        {
                            cell.InnerText = " ";
                        }
                        if (useStyle)
                        {
                            cell.Align = "left";
                        }
                        row.Cells.Add(cell);
                    }
                    table.Rows.Add(row);
                    for (int parameterIndex = 0; parameterIndex < parameterNames.Count; parameterIndex++)
                    {
                        // ElementAt walks the set each time, so a block costs one pass over the
                        // names per parameter row.
                        string parameterName = parameterNames.ElementAt<string>(parameterIndex);
                        row = new HtmlTableRow();
                        for (int column = 0; column < columnCount; column++)
                        {
                            int typePosition = firstType + (column - 1);
                            if (column == 0)
                            {
                                cell = new HtmlTableCell("th");
                                cell.InnerText = parameterName;
                            }
                            else
                            {
                                cell = new HtmlTableCell();
                                cell.InnerText = " ";
                                // Value cells default to a single space. Positions past the last
                                // type in the final block, and types that lack the parameter,
                                // therefore show blank.
                                if (typePosition < familyForSale.Types.Count)
                                {
                                    for (int k = 0; k < familyForSale.Types[typePosition].Parameters.Count; k++)
                                    {
                                        // Names are compared case-insensitively. If a type holds
                                        // the same name twice, the later value overwrites the
                                        // earlier one in the cell.
                                        if (familyForSale.Types[typePosition].Parameters[k].ParameterName.ToLower().Equals(parameterName.ToLower()))
                                        {
                                            cell.InnerText = familyForSale.Types[typePosition].Parameters[k].ParameterValue;
                                        }
                                    }
                                }
                            }
                            if (useStyle)
                            {
                                cell.Align = "left";
                            }
                            row.Cells.Add(cell);
                        }
                        table.Rows.Add(row);
                    }
                }
                table.RenderControl(htmlWriter);
                htmlWriter.Close();
                stringWriter.Close();
                string text = stringWriter.ToString();
                // The whole rendered markup is HTML-decoded. Entities that HtmlTextWriter escaped
                // in names or values become raw characters again in the returned string.
                return HttpUtility.HtmlDecode(text);
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the web branch of the family tree. With updateTree, the families already in
        /// familiesWeb are only redrawn and nothing is downloaded. Otherwise the list is downloaded
        /// and parsed, appended to families, and drawn. The checkbox is cleared when the download
        /// or parse yields nothing. In both modes, the node-to-family pairs from
        /// ConnectionManager._treeFamiliesWeb are copied into treeFamilies.
        /// </summary>
        public static void RetrieveWebFamilies(ref LoadFamily.XMLDataClases.Families familiesWeb, ref LoadFamily.XMLDataClases.Families families, ref System.Windows.Forms.TreeNode webFamiliesRoot, Tallenex.Revit.SmartBrowser.XMLDataClases.TreeConfigurationSettings cofiguration, System.Windows.Forms.TreeView treeViewFamilies, ref Dictionary<System.Windows.Forms.TreeNode, List<LoadFamily.XMLDataClases.oFamily>> treeFamilies, System.Windows.Forms.CheckBox checkBoxShowCgTrader, bool updateTree)
        {
            if (updateTree)
            {
                if ((familiesWeb != null) && (familiesWeb.OFamily != null) && (familiesWeb.OFamily.Count > 0))
                {
                    webFamiliesRoot = ConnectionManager.UpdateTreeWithWeb(familiesWeb, treeViewFamilies, cofiguration);
                    if ((ConnectionManager._treeFamiliesWeb != null) && (ConnectionManager._treeFamiliesWeb.Count > 0))
                    {
                        // Dictionary.Add throws on a key that is already present. treeFamilies
                        // must not already hold these nodes, so callers are expected to clear it
                        // or pass fresh nodes.
                        foreach (KeyValuePair<System.Windows.Forms.TreeNode, List<LoadFamily.XMLDataClases.oFamily>> pair in ConnectionManager._treeFamiliesWeb)
                        {
                            treeFamilies.Add(pair.Key, pair.Value);
                        }
                    }
                }
            }
            else
            {
                // familiesWeb is cleared before the download so that a failed fetch or parse
                // leaves it null instead of keeping the previous list.
                familiesWeb = null;
                string cgTradeFamiliesJsonString = GetCgTradeFamiliesJsonString();
                if (!string.IsNullOrEmpty(cgTradeFamiliesJsonString))
                {
                    FillFamiliesFromJsonString(ref familiesWeb, cgTradeFamiliesJsonString);
                    if ((familiesWeb == null) || (familiesWeb.OFamily == null) || (familiesWeb.OFamily.Count <= 0))
                    {
                        checkBoxShowCgTrader.Checked = false;
                    }
                    else
                    {
                        // families is created or given a list as needed, so AddRange always has a
                        // target. Calling this again without clearing appends the web families a
                        // second time.
                        if (families == null)
                        {
                            families = new LoadFamily.XMLDataClases.Families();
                            families.OFamily = new List<LoadFamily.XMLDataClases.oFamily>();
                        }
                        if ((families != null) && (families.OFamily == null))
                        {
                            families.OFamily = new List<LoadFamily.XMLDataClases.oFamily>();
                        }
                        families.OFamily.AddRange(familiesWeb.OFamily);
                        webFamiliesRoot = ConnectionManager.UpdateTreeWithWeb(familiesWeb, treeViewFamilies, cofiguration);
                        if ((ConnectionManager._treeFamiliesWeb != null) && (ConnectionManager._treeFamiliesWeb.Count > 0))
                        {
                            foreach (KeyValuePair<System.Windows.Forms.TreeNode, List<LoadFamily.XMLDataClases.oFamily>> webPair in ConnectionManager._treeFamiliesWeb)
                            {
                                treeFamilies.Add(webPair.Key, webPair.Value);
                            }
                        }
                    }
                }
                else
                {
                    checkBoxShowCgTrader.Checked = false;
                }
            }
        }

        /// <summary>
        /// Uploads one file over FTP under fileName. With copyFileFirst, a copy in the application
        /// data folder is uploaded and deleted afterwards, keeping the source untouched during the
        /// transfer. It returns false without a message when filePath does not exist. On an upload
        /// error it hides the progress window, shows the error and returns false.
        /// </summary>
        public static bool DeployFileToServer(string fileName, string filePath, bool copyFileFirst = false)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    string originalFilePath = filePath;
                    bool copied = false;
                    CopyFile(fileName, filePath, copyFileFirst, ref originalFilePath, ref copied);
                    Upload(ftpLink, ftpCgUser, ftpCGPass, originalFilePath, fileName);
                    if ((copyFileFirst && copied) && File.Exists(originalFilePath))
                    {
                        InputOutputUtilities.DeleteFile(originalFilePath);
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    MessageBox.Show(exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Uploads each entry's file in turn and reports progress by name. Entries whose file is
        /// missing are skipped silently. The first exception stops the loop and returns false, so
        /// files already uploaded stay on the server while later ones are not tried. An empty list
        /// returns true.
        /// </summary>
        public static bool DeployFileToServer(List<XMLDataSellClases.FamiliesForSalesDictionary> familiesForDeploy)
        {
            foreach (XMLDataSellClases.FamiliesForSalesDictionary familiesForSalesDictionary in familiesForDeploy)
            {
                if (File.Exists(familiesForSalesDictionary.filePath))
                {
                    if (Progress.IsShown)
                    {
                        Progress.SetComment(Localization.GetString("messageUploadingFile") + familiesForSalesDictionary.fileName);
                    }
                    try
                    {
                        string originalFilePath = familiesForSalesDictionary.filePath;
                        bool copied = false;
                        CopyFile(familiesForSalesDictionary.fileName, familiesForSalesDictionary.filePath, familiesForSalesDictionary.copy, ref originalFilePath, ref copied);
                        // The existence check also covers the case where the copy target does not
                        // exist even though the copy reported success.
                        if (File.Exists(originalFilePath))
                        {
                            Upload(ftpLink, ftpCgUser, ftpCGPass, originalFilePath, familiesForSalesDictionary.fileName);
                            if ((familiesForSalesDictionary.copy && copied) && File.Exists(originalFilePath))
                            {
                                InputOutputUtilities.DeleteFile(originalFilePath);
                            }
                            if (Progress.IsShown)
                            {
                                Progress.SetComment("Uploaded : " + familiesForSalesDictionary.fileName);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        if (Progress.IsShown)
                        {
                            Progress.Hide();
                        }
                        MessageBox.Show(exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// WebClient chooses FTP from the scheme of the target address, and UploadFile sends the
        /// local file as the body of an FTP store command to that path.
        /// </summary>
        private static void Upload(string ftpServer, string userName, string password, string filename, string fileNameOnServer)
        {
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential(userName, password);
                client.UploadFile(ftpServer + "/" + fileNameOnServer, filename);
            }
        }

        /// <summary>
        /// Posts dataString as UTF-8 and returns the response body as text; the byte array argument
        /// is not read.
        /// </summary>
        private static string UploadData(string url, byte[] data, string dataString)
        {
            string result = string.Empty;
            using (WebClient client = new WebClient())
            {
                client.Encoding = new UTF8Encoding();
                result = client.UploadString(url, dataString);
            }
            return result;
        }

        /// <summary>
        /// Parses type tables back out of description HTML. Rows are grouped from each header row
        /// containing &lt;th&gt;type&lt;/th&gt; up to the next one, and rows before the first
        /// header are ignored. Each row is split into its text fragments between tags. The first
        /// row of a group names the types in columns 1 onward, and each later row gives a parameter
        /// name in column 0 and values by column.
        /// </summary>
        private static List<LoadFamily.XMLDataClases.oType> RetrieveTypesFromHtmlTable(string familyDescription)
        {
            List<LoadFamily.XMLDataClases.oType> types = new List<LoadFamily.XMLDataClases.oType>();
            List<string> rowsHtml = new List<string>();
            // A row ends at </tr>, at the next <tr> or at </table>, so rows missing their closing
            // tag are still captured. Singleline lets a row span several lines.
            MatchCollection rowMatches = Regex.Matches(familyDescription, @"<tr\b[^>]*>(.*?)(?:</tr\s*>|(?=<tr\b)|(?=</table\s*>))", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match rowMatch in rowMatches)
            {
                rowsHtml.Add(rowMatch.Groups[1].Value);
            }
            List<List<string>> tables = new List<List<string>>();
            List<int> headerIndexes = new List<int>();
            for (int i = 0; i < rowsHtml.Count; i++)
            {
                if (rowsHtml[i].ToLower().Contains("<th>type</th>"))
                {
                    headerIndexes.Add(i);
                }
            }
            for (int j = 0; j < headerIndexes.Count; j++)
            {
                List<string> tableRows = new List<string>();
                for (int m = 0; m < rowsHtml.Count; m++)
                {
                    // For every group except the last, a row belongs to the group if its index is
                    // at or after this header and before the next header. The last group takes
                    // every row from its header to the end.
                    if (((j != (headerIndexes.Count - 1)) && (m >= headerIndexes[j])) && (m < headerIndexes[j + 1]))
                    {
                        tableRows.Add(rowsHtml[m]);
                    }
                    else if ((j == (headerIndexes.Count - 1)) && (m >= headerIndexes[j]))
                    {
                        tableRows.Add(rowsHtml[m]);
                    }
                }
                tables.Add(tableRows);
            }
            List<List<List<string>>> tableCells = new List<List<List<string>>>();
            for (int k = 0; k < tables.Count; k++)
            {
                List<List<string>> rowCells = new List<List<string>>();
                for (int n = 0; n < tables[k].Count; n++)
                {
                    List<string> cells = new List<string>(4);
                    string rowText = tables[k][n].Replace("\n", string.Empty);
                    rowText = rowText.Replace("\r", string.Empty);
                    rowText = rowText.Replace("\t", string.Empty);
                    // Each tag becomes a ~~~ marker and the text is split on it. Empty fragments
                    // and &nbsp; are dropped. Example: <th>Width</th><td>10</td><td>20</td> gives
                    // Width, 10, 20. An empty <td></td> leaves no fragment, so later values shift
                    // one column to the left.
                    string marked = Regex.Replace(rowText, @"(<[^>]+>)", "~~~");
                    string[] parts = marked.Split(new string[] { "~~~" }, StringSplitOptions.None);
                    for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                    {
                        if (!string.IsNullOrEmpty(parts[partIndex]) && !parts[partIndex].Trim().Equals("&nbsp;"))
                        {
                            cells.Add(parts[partIndex]);
                        }
                    }
                    rowCells.Add(cells);
                }
                tableCells.Add(rowCells);
            }
            int cellCount = 0;
            for (int tableIndex = 0; tableIndex < tableCells.Count; tableIndex++)
            {
                // The header row fixes the type columns. Example: header cells Type, A and B plus
                // a row Width, 10, 20 give type A with Width=10 and type B with Width=20.
                cellCount = tableCells[tableIndex][0].Count;
                for (int column = 1; column < cellCount; column++)
                {
                    LoadFamily.XMLDataClases.oType type = new LoadFamily.XMLDataClases.oType {
                        TypeName = tableCells[tableIndex][0][column],
                        Parameters = new List<ParameterData>()
                    };
                    for (int rowIndex = 1; rowIndex < tableCells[tableIndex].Count; rowIndex++)
                    {
                        cellCount = tableCells[tableIndex][rowIndex].Count;
                        // Rows with fewer cells than this column, such as a label with no values,
                        // add no parameter to this type.
                        if (column < cellCount)
                        {
                            ParameterData parameter = new ParameterData(tableCells[tableIndex][rowIndex][0], tableCells[tableIndex][rowIndex][column], true, false);
                            type.Parameters.Add(parameter);
                        }
                    }
                    types.Add(type);
                }
            }
            return types;
        }

        /// <summary>
        /// Posts a product's JSON to the site in the same form encoding as the token request. It
        /// returns the product_link value from the first property of the reply. Any other first
        /// property is shown as a message, and an empty or null reply shows a generic failure.
        /// Every failure path hides the progress window and returns an empty string.
        /// </summary>
        public static string SentFamilyJson(string familyJson, string token)
        {
            try
            {
                string address = httpAddress;
                string responseText = string.Empty;
                familyJson = HttpUtility.UrlEncode(familyJson);
                familyJson = "cl=cg_revit_import&json=" + familyJson;
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] bytes = encoding.GetBytes(familyJson);
                // Waits one second before each post; a loop that sends several products is slowed
                // by this amount per product.
                Thread.Sleep(0x3e8);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = false;
                request.ContentLength = bytes.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            responseText = reader.ReadToEnd();
                        }
                    }
                }
                // DeserializeObject gives null for an empty body. A reply that is JSON but not an
                // object fails the cast and ends in the catch below.
                object parsed = JsonConvert.DeserializeObject(responseText);
                if (parsed != null)
                {
                    JObject responseObject = (JObject)parsed;
                    JProperty property = (JProperty)responseObject.First;
                    if (property.Name.ToLower().Trim().Equals("product_link"))
                    {
                        return property.Value.ToString();
                    }
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    MessageBox.Show(property.Value.ToString().Replace("[", "").Replace("]", "").Replace("\"", ""), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return string.Empty;
                }
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                MessageBox.Show(Localization.GetString("messageFailedToUpladProduct"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return string.Empty;
            }
            catch (Exception exception)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                MessageBox.Show(exception.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return string.Empty;
        }

        /// <summary>
        /// Downloads the full family list as one JSON string using the list query on the base
        /// address. On any failure, it hides the progress window, shows the connection message and
        /// returns an empty string. RetrieveWebFamilies treats that as nothing to show.
        /// </summary>
        public static string GetCgTradeFamiliesJsonString()
        {
            string familiesJson = string.Empty;
            try
            {
                string requestUriString = httpAddress + "?cl=cg_revit_json";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUriString);
                request.Method = "GET";
                request.ContentType = "text/html";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                Encoding encoding = Encoding.GetEncoding("utf-8");
                StreamReader reader = new StreamReader(responseStream, encoding);
                string responseText = reader.ReadToEnd();
                reader.Close();
                response.Close();
                familiesJson = responseText;
                return familiesJson;
            }
            catch (Exception)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide(true);
                }
                MessageBox.Show(Localization.GetString("messageConnectionFailToCgTrader"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds familiesWeb from the downloaded JSON object, one family per property value.
        /// Most fields are read inside their own try block: a missing key gives a null token, the
        /// ToString call throws, and the field keeps its default. url is read without that guard.
        /// An exception anywhere outside the inner blocks, such as a family without url or text
        /// that is not a JSON object, reaches the outer catch and discards the whole list as null.
        /// </summary>
        public static void FillFamiliesFromJsonString(ref LoadFamily.XMLDataClases.Families familiesWeb, string cgTraderFamiliesString)
        {
            try
            {
                familiesWeb = new LoadFamily.XMLDataClases.Families {
                    OFamily = new List<LoadFamily.XMLDataClases.oFamily>()
                };
                object parsed = JsonConvert.DeserializeObject(cgTraderFamiliesString);
                JObject root = (JObject)parsed;
                foreach (KeyValuePair<string, JToken> pair in root)
                {
                    LoadFamily.XMLDataClases.oFamily family = new LoadFamily.XMLDataClases.oFamily {
                        fromWeb = true
                    };
                    try
                    {
                        // Only the first category is used; a missing or empty array falls back to
                        // the localized undefined caption below.
                        family.oCategory = pair.Value["categories"][0].ToString();
                    }
                    catch
                    {
                    }
                    if (string.IsNullOrEmpty(family.oCategory))
                    {
                        family.oCategory = Localization.GetString("globalCaptionUndifiend");
                    }
                    try
                    {
                        family.oFamilyName = pair.Value["title"].ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        family.oPathPng = pair.Value["thumb"].ToString();
                    }
                    catch
                    {
                    }
                    family.oFolderName = "cgtrader.com";
                    family.oFolderParentName = "cgtrader.com";
                    try
                    {
                        family.oHostType = pair.Value["host_type"].ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        if ((pair.Value["manufacturer"] != null) && !string.IsNullOrEmpty(pair.Value["manufacturer"].ToString()))
                        {
                            family.oManufacturer = pair.Value["manufacturer"].ToString();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (pair.Value["trusted"] != null)
                        {
                            family.oUserStatus = pair.Value["trusted"].ToString();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        family.oUserName = pair.Value["username"].ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        family.oVersion = pair.Value["version"].ToString();
                    }
                    catch
                    {
                        family.oVersion = string.Empty;
                    }
                    try
                    {
                        family.oUserProfileUrl = pair.Value["profile_url"].ToString();
                    }
                    catch
                    {
                    }
                    try
                    {
                        family.oUserProductsUrl = pair.Value["products_url"].ToString();
                    }
                    catch
                    {
                    }
                    if (string.IsNullOrEmpty(family.oHostType))
                    {
                        family.oHostType = Localization.GetString("globalCaptionUndifiend");
                    }
                    // Parsing of url is not guarded, so a family without it fails the whole list.
                    family.WEBID = pair.Value["url"].ToString();
                    double price = 0.0;
                    string priceText = (string)pair.Value["price"] ?? string.Empty;
                    // In cultures that group digits with commas, commas are removed before the
                    // invariant parse. For example, 1,299.50 becomes 1299.50 and rounds to 1300. A
                    // price that does not parse stays at 0.
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                    {
                        priceText = priceText.Replace(",", "");
                    }
                    if (double.TryParse(priceText, NumberStyles.Any, CultureInfo.InvariantCulture, out price))
                    {
                        price = Math.Round(price, 0);
                    }
                    family.oPrice = price;
                    family.DWFXFiles = new List<string>();
                    if ((pair.Value["previews"] != null) && (pair.Value["previews"].Count<JToken>() > 0))
                    {
                        foreach (JToken preview in pair.Value["previews"])
                        {
                            family.DWFXFiles.Add((string)preview);
                        }
                    }
                    family.oUnitType = Localization.GetString("globalCaptionUndifiend");
                    string description = string.Empty;
                    if (pair.Value["description"] != null)
                    {
                        description = pair.Value["description"].ToString();
                        // The text after the last of the first closing marker found becomes the
                        // additional description. Escaped tags become spaces and real tags are
                        // removed. The result is kept only if it has more than one non-space
                        // character and is not just &nbsp;.
                        if (!string.IsNullOrEmpty(description) && (description.Contains("</table><br /><br />") || description.Contains("</table></br><br />") || description.Contains("</table><p><br /><br />")))
                        {
                            try
                            {
                                int startIndex = 0;
                                if (description.Contains("</table><br /><br />"))
                                {
                                    startIndex = description.LastIndexOf("</table><br /><br />");
                                }
                                else if (description.Contains("</table></br><br />"))
                                {
                                    startIndex = description.LastIndexOf("</table></br><br />");
                                }
                                else if (description.Contains("</table><p><br /><br />"))
                                {
                                    startIndex = description.LastIndexOf("</table><p><br /><br />");
                                }
                                string additionalDescription = description.Substring(startIndex);
                                additionalDescription = Regex.Replace(additionalDescription, "(&lt;[^>]+&gt;)", " ");
                                additionalDescription = Regex.Replace(additionalDescription, "(<[^>]+>)", string.Empty);
                                if (((additionalDescription != null) && (additionalDescription.Replace(" ", "").Trim().Length > 1)) && !additionalDescription.Trim().Equals("&nbsp;"))
                                {
                                    family.oAdditionalDesc = additionalDescription;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    family.Types = new List<LoadFamily.XMLDataClases.oType>();
                    // A description holding literal <table>, </table> and <tr> tags is parsed into
                    // types. A parse exception leaves the type list empty rather than failing the
                    // family.
                    if ((description.Contains("<table>") && description.Contains("</table>")) && description.Contains("<tr>"))
                    {
                        try
                        {
                            List<LoadFamily.XMLDataClases.oType> types = RetrieveTypesFromHtmlTable(description);
                            family.Types = types;
                        }
                        catch
                        {
                            family.Types = new List<LoadFamily.XMLDataClases.oType>();
                        }
                    }
                    else
                    {
                        // Any other description becomes one type named after the family, with a
                        // single Description parameter holding the text without tags. A lone empty
                        // paragraph counts as no description.
                        if (description.Equals("<p>&nbsp;</p>"))
                        {
                            description = string.Empty;
                        }
                        LoadFamily.XMLDataClases.oType descriptionType = new LoadFamily.XMLDataClases.oType
                        {
                            TypeName = family.oFamilyName,
                            Parameters = new List<ParameterData>()
                        };
                        string plainDescription = Regex.Replace(description, "(&lt;[^>]+&gt;)", " ");
                        plainDescription = Regex.Replace(plainDescription, "(<[^>]+>)", string.Empty);
                        descriptionType.Parameters.Add(new ParameterData(Localization.GetString("globalCaptionDescription"), plainDescription, true, false));
                        family.Types.Add(descriptionType);
                    }
                    familiesWeb.OFamily.Add(family);
                }
            }
            catch
            {
                // Any failure discards the partial list, so callers see null rather than a
                // half-filled familiesWeb.
                if (familiesWeb != null)
                {
                    familiesWeb = null;
                }
            }
        }
    }
}
