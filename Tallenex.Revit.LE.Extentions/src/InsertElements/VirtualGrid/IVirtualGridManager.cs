/*
 * Gives the insertion and binding code a virtual grid's state: its grid, info and binding, its
 * host space, and the insert manager that places its elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// A virtual grid being edited: its grid and settings, its elements, the group it is bound
    /// to, and how it is updated.
    /// </summary>
    public interface IVirtualGridManager
    {
        VirtualGrid VGrid { get; }
        VirtualGridInfo GridInfo { get; }
        GroupToGroupBinding Binding { get; }
        LockedGroupExtendInfo ExtendedInfo { get; }
        Document Doc { get; }
        SpatialElement Space { get; }
        FamilySymbol GridFs { get; }
        FamilyInstance VgSubComponent { get; }
        string VGridID { get; }
        int RealSubComponentCount { get; }
        IElementInsertion InsertManager { get; }
        bool CanChangeElementElevation { get; }

        /// <summary>
        /// Returns an array indexed [x, y] whose entries may be null, so callers count only
        /// non-null points and skip null targets. The insertion commands update elevation and
        /// origin before calling this.
        /// </summary>
        XYZ[,] GetCoords();
        List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements);
        List<InsertedElement> CheckBinding(GroupToGroupBinding groupToGroupBinding);
        bool CheckRule(string ruleName, double value);
        void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string groupID = "", GroupToGroupBinding binding = null, bool overideWidthLength = true);
    }
}
