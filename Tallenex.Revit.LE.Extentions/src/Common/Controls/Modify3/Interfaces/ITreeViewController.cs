using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces
{
    /// <summary>
    /// Builds the browser's grouping tree in its own way (openings, clash views).
    /// </summary>
    public interface ITreeViewController
    {
        void UpdateTree(List<string> groupFields);
    }
}
