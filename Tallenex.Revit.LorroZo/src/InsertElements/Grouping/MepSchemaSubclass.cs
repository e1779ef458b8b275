/*
 * Stores grid-cell indices, a locked flag, optional grid and extend info, and a group binding for
 * one item, with no logic of its own.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding;

namespace Tallenex.Revit.LorroZo.InsertElements.Grouping
{
    public class MepSchemaSubclass
    {
        /// <summary>
        /// -1 marks an index not yet assigned; the parameterless constructor leaves both X and Y at
        /// -1.
        /// </summary>
        private int _xIndex = -1;
        private int _yIndex = -1;
        private bool _locked = false;
        private VirtualGridInfo _gridInfo = null;
        private LockedGroupExtendInfo _extendInfo = null;
        /// <summary>
        /// Public field, unlike the others, and set by neither constructor, so callers must assign
        /// it after construction.
        /// </summary>
        public GroupToGroupBinding binding = null;

        public LockedGroupExtendInfo ExtendInfo
        {
            get { return _extendInfo; }
            set { _extendInfo = value; }
        }

        public VirtualGridInfo GridInfo
        {
            get { return _gridInfo; }
            set { _gridInfo = value; }
        }

        /// <summary>
        /// The setter accepts any value, negatives included, with no check against the grid.
        /// </summary>
        public int XIndex
        {
            get { return _xIndex; }
            set
            {
                _xIndex = value;
            }
        }

        public int YIndex
        {
            get { return _yIndex; }
            set
            {
                _yIndex = value;
            }
        }

        public bool Locked
        {
            get
            {
                return _locked;
            }
            set
            {
                _locked = value;
            }
        }

        public MepSchemaSubclass()
        {
        }

        /// <summary>
        /// Optional arguments default to unlocked with null grid and extend info; binding stays
        /// null here too.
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
