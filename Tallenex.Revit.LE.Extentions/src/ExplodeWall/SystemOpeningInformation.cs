/*
 * Captures a rectangular Opening's corners and writable parameters so they can later be applied to
 * another Opening and its centre can be found. The constructor fills Min, Max, the outline and the
 * parameter list only for rectangular boundaries; otherwise these stay null until set through the
 * properties.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    public class SystemOpeningInformation
    {
        private Outline _openingOutline;

        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        private XYZ _min;
        private XYZ _max;

        private List<ParameterInformation> _parameters;

        /// <summary>
        ///     Список родительских параметров отверстия
        /// </summary>
        public List<ParameterInformation> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public XYZ Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public XYZ Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint)/2;
        }

        public SystemOpeningInformation(Opening opening)
        {
            // BoundaryRect supplies the two corner points, stored as Min and Max.
            if (opening.IsRectBoundary)
            {
                Min = opening.BoundaryRect[0];
                Max = opening.BoundaryRect[1];
                _openingOutline = new Outline(Min, Max);

                SaveParameters(opening);
            }
        }

        /// <summary>
        /// Adds half of the Min-to-Max delta, passed through GetXYZWithZ with Z 0, to Min. If that
        /// call replaces Z, the point keeps Min's elevation: Min (0,0,1) and Max (4,2,5) give
        /// (2,1,1).
        /// </summary>
        public XYZ VirtualLocationPoint()
        {
            XYZ offsetDelta = MyGeometry.GetXYZWithZ(_max - _min, 0); //Смещение для центра
            return _min + offsetDelta/2;
        }

        private void SaveParameters(Opening fi)
        {
            _parameters = new List<ParameterInformation>();
            // Only writable parameters are kept, each wrapped in a ParameterInformation that
            // RestoreParameters replays later.
            foreach (Parameter parameter in fi.Parameters)
            {
                if (!parameter.IsReadOnly) //Всякие ADSK для Dockview тут могут возникать
                {
                    var parameterInformatioin = new ParameterInformation(parameter);
                    _parameters.Add(parameterInformatioin);

                }
            }
        }

        public void RestoreParameters(Opening fi)
        {
            // Applies the saved values to the given opening in capture order; the list is null
            // unless SaveParameters ran or Parameters was set.
            foreach (ParameterInformation information in _parameters)
            {
                information.RestoreParameter(fi);
            }
        }

    }
}
