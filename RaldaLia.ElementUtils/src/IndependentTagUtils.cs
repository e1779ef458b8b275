/*
 * Creates a Revit independent tag for an element in a view, returning null rather than throwing
 * when creation fails.
 */
using Autodesk.Revit.DB;

namespace RaldaLia.ElementUtils
{
	/// <summary>
	/// Wrapper for Tag creation on model elements.
	/// </summary>
	public class IndependentTagUtils
	{
		public static IndependentTag CreateTag(Document doc, View currentView,
			Element element, bool useLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point)
		{
			try
			{
				return IndependentTag.Create(doc, currentView.Id, new Reference(element), useLeader,
					tagMode, tagOrientation, point);
			}
			catch
			{
			}
			// Any exception is swallowed, so callers must check for null.
			return null;
		}
	}
}
