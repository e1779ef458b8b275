/*
 * Holds one group's cell in a virtual grid: its X and Y indices, a lock flag, the grid and extend
 * info, and a group-to-group binding. The parameterless constructor leaves both indices at -1
 * rather than 0. The other constructor sets the indices and may also set the lock and the two info
 * objects.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;

namespace Tallenex.Revit.LE.Extentions.InsertElements.Grouping
{
    /// <summary>
    /// Class to save into extensible storage
    /// </summary>
    public class MepSchemaSubclass
    {
        private int _xIndex = -1;
        private int _yIndex = -1;

        private bool _locked;
        
        private VirtualGridInfo _gridInfo;

        private LockedGroupExtendInfo _extendInfo;

        /// <summary>
        /// No constructor sets this field, so it stays null until assigned.
        /// </summary>
        public GroupToGroupBinding binding;

        public LockedGroupExtendInfo ExtendInfo { get { return _extendInfo; } set { _extendInfo = value; } }
 
        public VirtualGridInfo GridInfo { get { return _gridInfo; } set { _gridInfo = value; } }
        
        public int XIndex { get { return _xIndex; } set { _xIndex = value; } }

        public int YIndex { get { return _yIndex; } set { _yIndex = value; } }
        
        public bool Locked { get { return _locked; } set { _locked = value; } }

        public MepSchemaSubclass()
        { 
        }

        /// <summary>
        /// By default the group is unlocked and has null grid and extend info. For example, (2, 3)
        /// gives indices 2 and 3 with Locked false.
        /// </summary>
        public MepSchemaSubclass(int x, int y, bool locked = false, VirtualGridInfo gridInfo = null, LockedGroupExtendInfo extendInfo = null)
        {
            _xIndex = x;
            _yIndex = y;

            _locked = locked;

            _gridInfo = gridInfo;
            _extendInfo = extendInfo;

        }
    }
}
