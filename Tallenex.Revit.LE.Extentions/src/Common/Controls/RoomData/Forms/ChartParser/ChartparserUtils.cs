/*
 * Declares an empty internal class in the chart-parser namespace, with no fields or methods.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    class ChartparserUtils
    {

    }
}
