/*
 * Turns a dynamic updater's added, modified and deleted element ids into elements. Each id is
 * looked up in the updater's document through CollectorUtils.GetElement. Each list has one entry
 * per id, in the order the data returns them, and the three methods differ only in which id set
 * they read.
 */
namespace Tallenex.FENNOTOR.ElementUtils.Extensions
{
    public static class TriggerUpdatedDataExtensions
	{
		public static List<Element> GetAddedElements(this UpdaterData data)
		{
			Document doc = data.GetDocument();
			List<Element> addedElements = new List<Element>();
			foreach (ElementId addedId in data.GetAddedElementIds())
			{
				addedElements.Add(CollectorUtils.GetElement(doc, addedId));
			}
			return addedElements;
		}

		public static List<Element> GetModifiedElements(this UpdaterData data)
		{
			Document doc = data.GetDocument();
			List<Element> addedElements = new List<Element>();
			foreach (ElementId addedId in data.GetModifiedElementIds())
			{
				addedElements.Add(CollectorUtils.GetElement(doc, addedId));
			}
			return addedElements;
		}

		public static List<Element> GetDeletedElements(this UpdaterData data)
		{
			Document doc = data.GetDocument();
			List<Element> addedElements = new List<Element>();
			foreach (ElementId addedId in data.GetDeletedElementIds())
			{
				addedElements.Add(CollectorUtils.GetElement(doc, addedId));
			}
			return addedElements;
		}
	}
}
