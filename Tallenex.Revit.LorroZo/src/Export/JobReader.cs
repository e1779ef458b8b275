/*
 * Builds a dictionary of jobs keyed by job code from XML files in the "Kodai" subfolder of a given
 * path. Each job element's child nodes become Resource entries. ReadJobFolder passes every *.xml
 * file in that folder to ReadJobFile. Across all files, the first job read for a code is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Threading;

namespace Tallenex.Revit.LorroZo.Export
{  
    public class Resource {
        /// <summary>
        /// These constants are the values expected in a resource's numeric "type" attribute.
        /// </summary>
        public const int HUMAN = 1;
        public const int MATERIALS = 20;
        public const int MACHINERY = 70;

        public int Type;
        public double Norm;
        public double Price;
        public string Name;
        public string Code;
        public string Unit;
    }
    public class JobReader
    {
        public static void ReadJobFolder(Dictionary<string, Job> jobDic, string path) {
            string folderPath = Path.Combine(path, "Kodai");
            
            DirectoryInfo dir = new DirectoryInfo(folderPath);
            // The search is not recursive and throws if "Kodai" does not exist. GetFiles does not
            // guarantee an order, so it is not fixed which duplicate code wins.
            FileInfo[] files = dir.GetFiles("*.xml");
            foreach (var file in files) {
                ReadJobFile(jobDic, file.FullName);
            }
        }

        public static void ReadJobFile(Dictionary<string, Job> jobDic, string fileName) {
            // en-US makes double.Parse read "." as the decimal separator. The culture stays
            // changed on the calling thread after this method returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);

            XmlNodeList jobs = doc.SelectNodes("//job");
            foreach (XmlNode job in jobs) {
                Job text = new Job();
                // Every child node is read as a resource. A child lacking any of the six
                // attributes throws, and so does a value that cannot be parsed.
                foreach (XmlNode item in job.ChildNodes) {
                    Resource res = new Resource();
                    res.Type = int.Parse(item.Attributes["type"].Value);
                    res.Norm = double.Parse(item.Attributes["norm"].Value);
                    res.Price = double.Parse(item.Attributes["price"].Value);
                    res.Name = item.Attributes["name"].Value;
                    res.Code = item.Attributes["code"].Value;
                    res.Unit = item.Attributes["unit"].Value;

                    text.Resources.Add(res);
                }
                text.Code = job.Attributes["code"].Value;
                text.Unit = job.Attributes["unit"].Value;
                text.Name = job.Attributes["name"].Value;
                // Only the unit has trailing whitespace trimmed; the code and name are stored
                // exactly as read.
                text.Unit = text.Unit.TrimEnd();
                if (!jobDic.ContainsKey(text.Code)) {
                    jobDic.Add(text.Code, text);
                }
            }
        }
    }
}
