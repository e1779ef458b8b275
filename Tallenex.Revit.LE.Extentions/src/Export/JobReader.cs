/*
 * Loads job definitions with their resources from XML files into a dictionary keyed by job code.
 * ReadJobFolder lists the *.xml files in the Kodai subfolder of the given path and passes each one
 * to ReadJobFile. ReadJobFile turns every job element into a Job and every child of that element
 * into a Resource. The first entry for a code wins: a later job with the same code, from the same
 * file or a later one, is dropped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Tallenex.Revit.LE.Extentions.Export
{
    public class JobReader
    {
        public static void ReadJobFolder(Dictionary<string, Job> jobDic, string path)
        {
            string jobFolderPath = Path.Combine(path, "Kodai");

            DirectoryInfo directory = new DirectoryInfo(jobFolderPath);
            
            FileInfo[] files = directory.GetFiles("*.xml");
            
            foreach(FileInfo fi in files)
            {
                ReadJobFile(jobDic, fi.FullName);
            }
        }

        public static void ReadJobFile(Dictionary<string, Job> jobDic, string fileName)
        {
            // This sets the culture of the calling thread and leaves it set, so the double.Parse
            // calls below read a dot as the decimal separator. Other code running later on this
            // thread is affected too.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNodeList nlist = doc.SelectNodes("//job");
            foreach (XmlNode n in nlist)
            {
                Job job = new Job();
                // Every child node is read as a resource. A child that lacks one of these
                // attributes throws, which stops this file and the folder loop that called it.
                foreach (XmlNode m in n.ChildNodes)
                {
                    Resource res = new Resource();
                    res.Type = int.Parse(m.Attributes["type"].Value);
                    res.Norm = double.Parse(m.Attributes["norm"].Value);
                    res.Price = double.Parse(m.Attributes["price"].Value);
                    res.Name = m.Attributes["name"].Value;
                    res.Code = m.Attributes["code"].Value;
                    res.Unit = m.Attributes["unit"].Value;
                    job.Resources.Add(res);
                }
                job.Code = n.Attributes["code"].Value;
                job.Unit = n.Attributes["unit"].Value;
                job.Name = n.Attributes["name"].Value;
                // An empty char array makes TrimEnd strip trailing white space from the unit.
                job.Unit = job.Unit.TrimEnd(new char[0]);
                if (!jobDic.ContainsKey(job.Code))
                    jobDic.Add(job.Code, job);
            }
        }
    }
}
