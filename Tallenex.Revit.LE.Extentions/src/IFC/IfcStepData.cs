/*
 * Reads a STEP physical file used for IFC data. The part of the first line before the first ';'
 * must be exactly ISO-10303-21, or Init returns null. After that, each line starting with '#'
 * becomes an IfcStepLine in file order, and all other lines are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Tallenex.Revit.LE.Extentions.IFC
{
    public class IfcStepData
    {
        public List<IfcStepLine> Lines;
        public static IfcStepData Init(string fileName)
        {
            IfcStepData retVal = new IfcStepData();
            retVal.Lines = new List<IfcStepLine>();
            // StreamReader detects a byte order mark if the file has one; otherwise it uses
            // Encoding.Default.
            using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
            {
                string line;
                line = sr.ReadLine();
                var lineSplited = line.Split(new char[] { ';' });
                if (lineSplited[0] != "ISO-10303-21")
                {
                    return null;
                }
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0 && line[0] == '#')
                    {
                        var step = new IfcStepLine(line);
                        retVal.Lines.Add(step);
                    }
                }
            }
            return retVal;
        }

    }
}
