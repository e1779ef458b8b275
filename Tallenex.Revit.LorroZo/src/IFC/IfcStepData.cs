/*
 * Loads an IFC file in STEP physical format into a list of IfcStepLine objects, one for each line
 * that starts with '#'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tallenex.Revit.LorroZo.IFC
{
    public class IfcStepData
    {
        public List<IfcStepLine> Lines;//IfcStepLine

        /// <summary>
        /// Reads with the system default encoding and returns null when the first ';'-separated
        /// field of the first line is not "ISO-10303-21". An empty file makes the first ReadLine
        /// return null, so Split throws. Lines not starting with '#' are skipped.
        /// </summary>
        public static IfcStepData Init(string fileName)
        {
            IfcStepData ifcStepData = new IfcStepData();
            ifcStepData.Lines = new List<IfcStepLine>();
            using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
            {
                String line = sr.ReadLine();
                string[] l = line.Split(';');
                if (l[0] != "ISO-10303-21")
                    return null;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0 && line[0] == '#')
                    {
                        IfcStepLine isl = new IfcStepLine(line);
                        ifcStepData.Lines.Add(isl);
                    }
                }
            }
            return ifcStepData;
        }
    }
}
