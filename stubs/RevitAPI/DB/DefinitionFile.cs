// Stand-in for the CAD host's API type DefinitionFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    /// <summary>A shared-parameter file: tab-separated lines, "GROUP id name" for each group and
    /// "PARAM guid name datatype datacategory group visible" for each parameter.</summary>
    public class DefinitionFile
    {
        private static readonly Dictionary<ParameterType, string> dataTypes = new Dictionary<ParameterType, string>
        {
            { ParameterType.Text, "TEXT" }, { ParameterType.Integer, "INTEGER" }, { ParameterType.Number, "NUMBER" },
            { ParameterType.Length, "LENGTH" }, { ParameterType.HVACTemperature, "HVAC_TEMPERATURE" },
        };

        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            foreach (string[] f in File.ReadAllLines(filename).Select(l => l.Split('\t')))
            {
                if (f[0] == "GROUP" && f.Length > 2)
                    Groups.groups.Add(new DefinitionGroup(this, int.Parse(f[1]), f[2]));
                else if (f[0] == "PARAM" && f.Length > 6)
                {
                    DefinitionGroup group = Groups.groups.First(g => g.Id == int.Parse(f[5]));
                    // Only the five data type names in the table are read; any other name gives
                    // ParameterType's zero value, where the host reads every type its file format
                    // has, and the DATACATEGORY column is ignored here.
                    ParameterType type = dataTypes.FirstOrDefault(d => d.Value == f[3]).Key;
                    group.Definitions.items.Add(new ExternalDefinition(f[2], new Guid(f[1]), type, f[6] == "1", group));
                }
            }
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal void Save()
        {
            List<string> lines = new List<string> { "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            lines.AddRange(Groups.Select(g => "GROUP\t" + g.Id + "\t" + g.Name));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE");
            lines.AddRange(Groups.SelectMany(g => g.Definitions.items).Select(d =>
                "PARAM\t" + d.GUID + "\t" + d.Name + "\t" + dataTypes[d.ParameterType] + "\t\t" + d.OwnerGroup.Id + "\t" + (d.Visible ? "1" : "0")));
            File.WriteAllLines(Filename, lines, Encoding.Unicode);
        }
    }
}
