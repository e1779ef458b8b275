// Stand-in for the CAD host's API type Family.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        /// <summary>Stand-in only: settable, how the family is placed and its structural material.</summary>
        public FamilyPlacementType FamilyPlacementType { get; set; } = FamilyPlacementType.OneLevelBased;
        public Structure.StructuralMaterialType StructuralMaterialType { get; set; }

        public System.Collections.Generic.ISet<ElementId> GetFamilySymbolIds() => new System.Collections.Generic.HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        /// <summary>Stand-in only: makes the family inside the document, for the category.</summary>
        public Family(Document document, string name, BuiltInCategory category) : base(document, name, BuiltInCategory.INVALID)
        {
            FamilyCategoryId = category;
        }

        internal BuiltInCategory FamilyCategoryId { get; }

        /// <summary>Whether the family can be opened for editing: every loaded family can here.</summary>
        public bool IsEditable => true;

        /// <summary>The family's category (of the family's own document).</summary>
        public Category FamilyCategory => FamilyCategoryId == BuiltInCategory.INVALID ? null : Category.GetCategory(Document, FamilyCategoryId);

        /// <summary>Older API: the family's types.</summary>
        public FamilySymbolSet Symbols => new FamilySymbolSet(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this));
    }
}
