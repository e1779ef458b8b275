using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A sort-mark configuration of a category: how elements are grouped, numbered (and
    /// sub-numbered) and sorted, and how the mark is built from the numbers and parameters. It is
    /// kept as an XML file named after the configuration.
    /// </summary>
    [Serializable]
    public class SMConfig
    {
        /// <summary>
        /// The shared text parameter each element keeps its sort-mark data in.
        /// </summary>
        public static string ElementDataParameterName = "SortMarkData";

        public string ConfigurationName;
        public string ConfigurationGUID;
        public int CategoryId;
        public string CategoryName;

        public bool EnableSubNumbering;
        public bool EnableEnums;
        public bool NonCompactSorting;
        public bool DoNotNumberTheOnlyItemInGroup;
        public bool DoNotSubNumberTheOnlyItemInGroup;

        public SMPredefinedParameters PredefinedParameters = new SMPredefinedParameters();
        public SMParameters ParamsGroupBy = new SMParameters();
        public SMParameters ParamsNumberBy = new SMParameters();
        public SMParameters ParamsSubNumberBy = new SMParameters();
        public SMParameters ParamsSortBy = new SMParameters();
        public SMMark Mark = new SMMark();
        public SMEnums Enums = new SMEnums();

        /// <summary>
        /// The model lines picked for sorting by lines, with the elements along each.
        /// </summary>
        [XmlIgnore]
        public List<SortCurvesData> SortCurves;

        private ExternalCommandData _commandData;
        private bool _sortByLines = true;

        public SMConfig()
        {
        }

        /// <summary>
        /// The default configuration: every element gets its own number, in the order of its
        /// position (X, then Y, then Z), and the mark is that number.
        /// </summary>
        public SMConfig(Category category, string parameterName)
        {
            CategoryId = category.Id.IntegerValue;
            CategoryName = category.Name;
            ConfigurationName = category.Name;
            ConfigurationGUID = Guid.NewGuid().ToString();
            PredefinedParameters.ParameterSortMark.InternalName = parameterName;
            ParamsNumberBy.Add(PredefinedParameters.ParameterElementUniqueId);
            ParamsSortBy.Add(PredefinedParameters.ParameterPositionX);
            ParamsSortBy.Add(PredefinedParameters.ParameterPositionY);
            ParamsSortBy.Add(PredefinedParameters.ParameterPositionZ);
            Mark.Add(new SMMarkPart(PredefinedParameters.ParameterSortMarkNumber));
        }

        /// <summary>
        /// The host's command data, needed to pick the sort lines.
        /// </summary>
        public void SetData(ExternalCommandData commandData)
        {
            _commandData = commandData;
            if (EnableEnums && Enums.Count == 0)
                Enums = new SMEnums(this);
        }

        /// <summary>
        /// Whether sorting by model lines is offered.
        /// </summary>
        public void SetSortByLines(bool sortByLines)
        {
            _sortByLines = sortByLines;
        }

        /// <summary>
        /// The predefined parameters that are calculated or read from built-in parameters.
        /// </summary>
        public SMParameters GetBuildInParameters()
        {
            SMPredefinedParameters p = PredefinedParameters;
            SMParameters parameters = new SMParameters
            {
                p.ParameterPositionX, p.ParameterPositionMinusX, p.ParameterPositionY, p.ParameterPositionMinusY,
                p.ParameterPositionZ, p.ParameterPositionMinusZ, p.ParameterLevelName, p.ParameterLevelNumber, p.ParameterLevelElevation
            };
            if (_sortByLines)
                parameters.Add(p.ParameterByModelLines);
            if (EnableEnums)
            {
                parameters.Add(p.ParameterStructuralMaterialType);
                parameters.Add(p.ParameterStructuralUsage);
            }
            return parameters;
        }

        /// <summary>
        /// Drops the parameters the elements do not have from every list of the configuration, and
        /// takes the available parameters' descriptions for the others.
        /// </summary>
        public void FixAndRemoveNonAvailableParams(SMParameters availableParams)
        {
            SMParameters available = new SMParameters();
            available.AddRangeIfNotContains(availableParams);
            available.AddIfNotContains(PredefinedParameters.ParameterSortMarkNumber);
            available.AddIfNotContains(PredefinedParameters.ParameterSortMarkSubNumber);
            available.AddIfNotContains(PredefinedParameters.ParameterElementUniqueId);
            ParamsGroupBy.FixAndRemoveNonAvailable(available);
            ParamsNumberBy.FixAndRemoveNonAvailable(available);
            ParamsSubNumberBy.FixAndRemoveNonAvailable(available);
            ParamsSortBy.FixAndRemoveNonAvailable(available);
            Mark.FixAndRemoveNonAvailable(available);
        }

        /// <summary>
        /// A parameter whose numbers are written as the marks of an enumeration.
        /// </summary>
        public bool IsConfigurableParameter(SMParameter param)
        {
            return EnableEnums && Enums != null && Enums.ContainsKey(param.ID());
        }

        /// <summary>
        /// Empty texts in the sort columns, so that elements without a value sort as one.
        /// </summary>
        public void CorrectTableData(ref DataTable tableData, SMParameters sortBy)
        {
            foreach (SMParameter param in sortBy)
            {
                string column = param.ID().Value;
                if (!tableData.Columns.Contains(column) || tableData.Columns[column].DataType != typeof(string))
                    continue;
                foreach (DataRow row in tableData.Rows)
                {
                    if (row[column] is DBNull)
                        row[column] = "";
                }
            }
        }

        /// <summary>
        /// Asks for the model lines to sort along and gives each element to its nearest line;
        /// along a line the elements are ordered by their distance from its start.
        /// </summary>
        public void PickSortCurves(List<Element> elements)
        {
            SortCurves = new List<SortCurvesData>();
            if (_commandData == null)
                return;
            Document document = _commandData.Application.ActiveUIDocument.Document;
            IList<Reference> references;
            try
            {
                references = _commandData.Application.ActiveUIDocument.Selection.PickObjects(ObjectType.Element,
                    new SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Lines }, true), Mui.Localization.GetString("SortMark_PickLines"));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return;
            }
            foreach (Reference reference in references)
            {
                ModelCurve curve = document.GetElement(reference.ElementId) as ModelCurve;
                if (curve != null)
                    SortCurves.Add(new SortCurvesData { Curve = curve, Elements = new List<ElementData>() });
            }
            if (SortCurves.Count == 0)
                return;
            foreach (Element element in elements)
            {
                XYZ point = MyGeometry.GetLocationPointPoint(element);
                if (point == null)
                    continue;
                SortCurvesData nearest = SortCurves.OrderBy(c => c.Curve.GeometryCurve.Distance(point)).First();
                nearest.Elements.Add(new ElementData { Element = element, ElementUID = element.UniqueId });
            }
            for (int c = 0; c < SortCurves.Count; c++)
            {
                Curve curve = SortCurves[c].Curve.GeometryCurve;
                List<ElementData> ordered = SortCurves[c].Elements
                    .OrderBy(d => curve.GetEndPoint(0).DistanceTo(curve.Project(MyGeometry.GetLocationPointPoint(d.Element)).XYZPoint)).ToList();
                for (int i = 0; i < ordered.Count; i++)
                    ordered[i].SMmark = (c + 1).ToString("D3") + "-" + (i + 1).ToString("D5");
                SortCurves[c].Elements = ordered;
            }
        }

        /// <summary>
        /// The element's place along the picked lines ("line-position"), or null.
        /// </summary>
        public string GetPickSortCurvesDataMark(Element element)
        {
            ElementData data = SortCurves?.SelectMany(c => c.Elements).FirstOrDefault(d => d.ElementUID == element.UniqueId);
            return data?.SMmark;
        }

        /// <summary>
        /// The picked line that is this element, or null.
        /// </summary>
        public SortCurvesData GetPickSortCurvesDataItem(Element element)
        {
            return SortCurves?.FirstOrDefault(c => c.Curve.Id == element.Id);
        }

        public string GetConfigurationFileName()
        {
            return GetConfigurationFileName(ConfigurationName);
        }

        public string GetConfigurationFileName(string configurationName)
        {
            return Serializer.PrepareFileName(configurationName) + ".xml";
        }

        public void Save(string fullPath)
        {
            Serializer.SerializeXml(this, fullPath);
        }
    }
}
