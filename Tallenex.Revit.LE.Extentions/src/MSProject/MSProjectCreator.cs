/*
 * Builds a nested task list from a DataTable and writes it as project XML. Create sorts the rows
 * by BID_Phase. AddTasks then groups them by the first grouping column and recurses into each
 * group with the next column, so _tasks ends up in depth-first order, each summary task followed
 * by its subtasks. WriteToXML numbers the tasks in that order, so Create has to run first or the
 * plan has no tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Tallenex.Revit.LE.Extentions.MSProject
{
    /// <summary>
    /// Turns the table's rows into a project plan: summary tasks for each value of the grouping
    /// columns in turn (a column named "A+B" joins A and B), the last grouping's tasks carrying the
    /// summed Duration (hours) and Cost of their rows, in the order of the rows' BID_Phase.
    /// </summary>
    public class MSProjectCreator
    {
        private readonly DataTable _dataTable;
        private readonly string[] _groupingColumns;
        /// <summary>
        /// Filled by Create in depth-first order. A task's position becomes its UID and ID in the
        /// XML, and OutlineLevel alone carries the nesting.
        /// </summary>
        private readonly List<ProjectTask> _tasks = new List<ProjectTask>();

        private class ProjectTask
        {
            public string Name;
            public int OutlineLevel;
            public double Hours;
            public double Cost;
            public bool Summary;
        }

        public MSProjectCreator(DataTable dataTable, string[] groupingColumns)
        {
            _dataTable = dataTable;
            _groupingColumns = groupingColumns;
        }

        public void Create()
        {
            // Clearing lets Create be called again without appending a second copy of every task.
            _tasks.Clear();
            // The sort is an ordinal string sort, so phase "10" comes before phase "9". GroupBy
            // keeps the order in which keys first appear, so this order decides the task order at
            // every level.
            List<DataRow> rows = _dataTable.Rows.Cast<DataRow>().OrderBy(r => Convert.ToString(r["BID_Phase"]), StringComparer.Ordinal).ToList();
            AddTasks(rows, 0);
        }

        private void AddTasks(List<DataRow> rows, int level)
        {
            // Level indexes _groupingColumns and goes one column deeper with each recursion. At
            // least one grouping column is needed whenever there are rows.
            foreach (IGrouping<string, DataRow> group in rows.GroupBy(r => GetValue(r, _groupingColumns[level])))
            {
                // Every task sums Duration and Cost over all rows of its group, so a summary
                // task's totals include those of its subtasks. Only the last grouping level makes
                // non-summary tasks.
                ProjectTask task = new ProjectTask
                {
                    Name = group.Key,
                    OutlineLevel = level + 1,
                    Hours = group.Sum(r => ToDouble(r["Duration"])),
                    Cost = group.Sum(r => ToDouble(r["Cost"])),
                    Summary = level < _groupingColumns.Length - 1,
                };
                _tasks.Add(task);
                if (task.Summary)
                    AddTasks(group.ToList(), level + 1);
            }
        }

        private static string GetValue(DataRow row, string column)
        {
            // Joins the values of the '+'-separated columns with a space and drops empty ones.
            // With A="North" and B="" the key is "North"; with B="Wing" it is "North Wing". DBNull
            // converts to an empty string.
            return string.Join(" ", column.Split('+').Select(c => Convert.ToString(row[c])).Where(v => v.Length > 0));
        }

        private static double ToDouble(object value)
        {
            // Null, DBNull and empty text count as 0. Text is read with the invariant culture, so
            // "2.5" is 2.5.
            return value == null || value == DBNull.Value || Convert.ToString(value).Length == 0 ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the plan in the project program's XML format.
        /// </summary>
        public void WriteToXML(string fileName)
        {
            const string ns = "http://schemas.microsoft.com/project";
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Project", ns);
                writer.WriteElementString("Name", ns, _dataTable.TableName);
                writer.WriteStartElement("Tasks", ns);
                for (int i = 0; i < _tasks.Count; i++)
                {
                    ProjectTask task = _tasks[i];
                    writer.WriteStartElement("Task", ns);
                    writer.WriteElementString("UID", ns, (i + 1).ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("ID", ns, (i + 1).ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("Name", ns, task.Name);
                    writer.WriteElementString("OutlineLevel", ns, task.OutlineLevel.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("Summary", ns, task.Summary ? "1" : "0");
                    TimeSpan duration = TimeSpan.FromHours(task.Hours);
                    // Hours come from the truncated TotalHours, so 26.5 hours gives "PT26H30M0S"
                    // rather than wrapping into days, and 1.5 hours gives "PT1H30M0S".
                    writer.WriteElementString("Duration", ns, string.Format(CultureInfo.InvariantCulture, "PT{0}H{1}M{2}S", (int)duration.TotalHours, duration.Minutes, duration.Seconds));
                    // Cost is rounded to two places and written in the invariant culture, so the
                    // decimal separator is '.'.
                    writer.WriteElementString("Cost", ns, Math.Round(task.Cost, 2).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
