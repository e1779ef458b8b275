/*
 * Collects piping pressure-drop readings, starting from the selected element. It records the
 * element's inlet connector as a row with its owner, Id, raw pressure drop and value converted to
 * display units. It then follows the outlet side to a pipe and records that pipe's inlet only if
 * the pipe is in the same system section. _currentSectionNumber is kept across calls, so the first
 * pipe visited fixes the section.
 */
using System;
using System.Data;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Dev
{
    public class Dev1
    {
        private ExternalCommandData _commandData;

        /// <summary>
        /// -1 means not yet set. Once ProceedPipes sets it, it is never reset for this object.
        /// </summary>
        private int _currentSectionNumber = -1;

        public Dev1(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        

        public void TestPressureDrop()
        {
            var selectedElement = ElementInfoCS.GetElementSelected(_commandData);
            var connectorInfo = new ConnectorInfo(selectedElement);

            // Converts 100 pascals into the API's internal pressure units.
            double pressure = MyUnit.CovertToAPI(100, DisplayUnitType.DUT_PASCALS);

            foreach (Connector connector in connectorInfo.Connectors)
            {
            }
        }


        public void TestConnectorInfo()
        {
            try
            {
                var table = new DataTable();
                // The Element column holds the owner object and Id holds its integer id. The two
                // pressure columns hold the internal value and the rounded display value.
                table.Columns.Add("Element", typeof(Element));
                table.Columns.Add("Id", typeof(int));
                table.Columns.Add("PresureDropRevit", typeof(double));
                table.Columns.Add("PresureDropDisplay", typeof(double));
            
                Element selectedElement = ElementInfoCS.GetElementSelected(_commandData);
                ConnectorInfo connectorInfo = new ConnectorInfo(selectedElement);

                Connector startConnector = connectorInfo.GetConnector(FlowDirectionType.In);
                AddRow(ref table, startConnector);

                if (startConnector != null)
                {
                    // The walk continues only when this outlet-side connector exists and belongs
                    // to a Pipe. It goes one pipe deep.
                    Connector targetConnector = ConnectorInfo.GetConnectorFromAllRefs(startConnector, FlowDirectionType.Out);

                    if (targetConnector != null)
                    {
                       if (targetConnector.Owner is Pipe)
                        {
                            ProceedPipes(ref table, (Pipe) targetConnector.Owner);
                        }
                    }
                }
            }
            catch
            {
                ;
            }

        }

        

        void ProceedPipes(ref DataTable dataTable, Pipe pipe)
        {
            // The first pipe seen sets the section, and -1 is used if the parameter can't be read.
            // For that first pipe the check below always passes.
            if (_currentSectionNumber < 0)
                _currentSectionNumber = ElementInfoCS.GetParameterValueAsInteger(pipe, BuiltInParameter.RBS_SYSTEM_SECTION, -1);

            int __currentSectionNumber = ElementInfoCS.GetParameterValueAsInteger(pipe, BuiltInParameter.RBS_SYSTEM_SECTION, -1);

            // For example, if the first pipe was in section 3, a pipe in section 5 returns here
            // without adding a row.
            if (__currentSectionNumber != _currentSectionNumber)
                return;

            var pipeConnectorInfo = new ConnectorInfo(pipe);
            
            
            Connector startConnector = pipeConnectorInfo.GetConnector(FlowDirectionType.In);

            AddRow(ref dataTable, startConnector);
        }

        void AddRow(ref DataTable dataTable, Connector connector)
        {
            var dataRow = dataTable.NewRow();
            dataRow["Element"] = connector.Owner;
            dataRow["Id"] = connector.Owner.Id.IntegerValue;
            dataRow["PresureDropRevit"] = connector.PressureDrop;
            // Converts the internal value using the active document's piping pressure units and
            // rounds it to 3 decimals. For example, 12.34567 becomes 12.346.
            dataRow["PresureDropDisplay"] = Math.Round(MyUnit.CovertFromAPI(_commandData.Application.ActiveUIDocument.Document, UnitType.UT_Piping_Pressure, connector.PressureDrop), 3);

            dataTable.Rows.Add(dataRow);
        }
    }

    
}
