/*
 * Holds a material's Name, integer Id and uId as public fields.
 */
namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization {
	public class PelreLiaOpeningMaterial {
		public string Name;
		public int Id;
		public string uId;

		public PelreLiaOpeningMaterial() { }
	}
}
