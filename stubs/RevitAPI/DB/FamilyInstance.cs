// Stand-in for the CAD host's API type FamilyInstance.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        /// <summary>Stand-in only: makes the instance inside the document, in the category.</summary>
        public FamilyInstance(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>Families here have no spatial calculation points and no nested families.</summary>
        public bool HasSpatialElementCalculationPoint => false;
        public bool HasSpatialElementFromToCalculationPoints => false;
        public XYZ GetSpatialElementCalculationPoint() => null;
        public IList<XYZ> GetSpatialElementFromToCalculationPoints() => new List<XYZ>();
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();
        public Element SuperComponent => null;
        public ICollection<ElementId> GetCopingIds() => new List<ElementId>();

        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;

        /// <summary>Stand-in only: settable (read-only in the real API), the element hosting it.</summary>
        public Element Host { get; set; }
        public Reference HostFace => null;

        /// <summary>Stand-in only: settable, its structural use.</summary>
        public Structure.StructuralType StructuralType { get; set; }
        public Structure.StructuralInstanceUsage StructuralUsage { get; set; }

        /// <summary>Stand-in only: settable, the building-services side (none unless given).</summary>
        public MEPModel MEPModel { get; set; }

        /// <summary>The placement's Y and X axes.</summary>
        public XYZ FacingOrientation => FacingFlipped ? GetTransform().BasisY.Negate() : GetTransform().BasisY;

        /// <summary>Every instance here can be turned to face the other way.</summary>
        public bool CanFlipFacing => true;
        public bool FacingFlipped { get; private set; }
        public bool HandFlipped { get; private set; }

        public bool flipFacing()
        {
            FacingFlipped = !FacingFlipped;
            Document.Changed(() => FacingFlipped = !FacingFlipped);
            return true;
        }

        /// <summary>Stand-in only: settable, the material of a structural instance.</summary>
        /// <summary>Stand-in only: settable, whether the instance's work plane is turned over.</summary>
        public bool CanFlipWorkPlane => true;
        public bool IsWorkPlaneFlipped { get; set; }

        public bool flipHand()
        {
            HandFlipped = !HandFlipped;
            Document.Changed(() => HandFlipped = !HandFlipped);
            return true;
        }

        public ElementId StructuralMaterialId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Instances here have no end extensions to set.</summary>
        public Structure.IExtension ExtensionUtility => null;
        public XYZ HandOrientation => GetTransform().BasisX;

        /// <summary>The room and space at its location point; the sides of doors and windows are not
        /// worked out here: stand-in only, their from- and to-room are set (none unless set).</summary>
        public Architecture.Room Room => (Location as LocationPoint) == null ? null : Document.GetRoomAtPoint(((LocationPoint)Location).Point);
        public Mechanical.Space Space => (Location as LocationPoint) == null ? null : Document.GetSpaceAtPoint(((LocationPoint)Location).Point);
        public Architecture.Room FromRoom { get; set; }
        public Architecture.Room ToRoom { get; set; }
        public Architecture.Room get_Room(Phase phase) => Room;
        public Architecture.Room get_FromRoom(Phase phase) => FromRoom;
        public Architecture.Room get_ToRoom(Phase phase) => ToRoom;

        /// <summary>Any type of the family can be given here, and the hand can always be flipped.</summary>
        public bool CanHaveTypeAssigned() => true;
        public bool CanFlipHand => true;
    }
}
