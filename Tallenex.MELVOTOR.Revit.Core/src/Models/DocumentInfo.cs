/*
 * Pairs a document with the link instance that brings it into a host document, and gathers these
 * pairs for a host. The host's link instances are grouped by their lowercased type name. Every
 * open document of the application whose lowercased title matches a group key, with or without
 * ".rvt", becomes one entry per kept instance. The host itself may be added first or last, with no
 * instance.
 */
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.ElementUtils;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class DocumentInfo
{
    public string DocTitle { get; set; }
    public Document Doc { get; set; }
    public Autodesk.Revit.DB.Instance? LinkDocInst { get; set; }

    public DocumentInfo(Document document, Autodesk.Revit.DB.Instance? instance)
    {
        Doc = document;
        LinkDocInst = instance;
        DocTitle = document.Title;
    }

    /// <summary>
    /// Returns null instead of a list if any step throws, so callers get either the whole list or
    /// nothing.
    /// </summary>
    public static List<DocumentInfo> GetAllDocumentsInformation(Document document, bool includeCopyPastedLinkInstances = false, bool currentDocFirst = false, bool includeCurrentDoc = true)
    {
        try
        {
            var result = new List<DocumentInfo>();
            // With the defaults the host is appended after the links; currentDocFirst moves it to
            // the front, and includeCurrentDoc false leaves it out.
            if (includeCurrentDoc && currentDocFirst)
            {
                result.Add(new DocumentInfo(document, null));
            }

            if (!includeCopyPastedLinkInstances)
                result.AddRange(GetLinkedDocumentsInformation(document));
            else
                result.AddRange(GetLinkedDocumentsInformationIncludeCopyPastedLinks(document));

            if (includeCurrentDoc && !currentDocFirst)
            {
                result.Add(new DocumentInfo(document, null));
            }
            return result;
        }
        catch (Exception)
        {
        }

        return null;
    }

    public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document)
    {
        var linkedInstances = new Dictionary<string, Instance>();
        // Only the first instance seen for each type name is kept, so a document placed several
        // times yields a single entry.
        var allLinkedInstances = DocumentUtils.GetLinkedDocumentsInstances(document);
        foreach (Instance instance in allLinkedInstances)
        {
            var typeId = ((Element)instance).GetTypeId();
            if (typeId != null)
            {
                var elementType = CollectorUtils.GetElement(document, typeId) as ElementType;
                try
                {
                    // If the type id does not resolve to an ElementType, the cast gives null and
                    // reading Name throws; the catch then skips that instance.
                    if (!linkedInstances.ContainsKey(((Element)elementType).Name.ToLower()))
                    {
                        linkedInstances.Add(((Element)elementType).Name.ToLower(), instance);
                    }
                }
                catch (Exception e) { }
            }
        }

        return GetLinkedDocumentsInformation(document, linkedInstances);
    }
    public static List<DocumentInfo> GetLinkedDocumentsInformationIncludeCopyPastedLinks(Document document)
    {
        var linkedInstances = new Dictionary<string, List<Instance>>();
        var allLinkedInstances = DocumentUtils.GetLinkedDocumentsInstances(document);
        foreach (var item in allLinkedInstances)
        {
            Instance instance = (Instance)(item);
            var typeId = ((Element)instance).GetTypeId();
            if (typeId != null)
            {
                var elementType = CollectorUtils.GetElement(document, typeId) as ElementType;
                try
                {
                    if (!linkedInstances.ContainsKey(((Element)elementType).Name.ToLower()))
                    {
                        linkedInstances.Add(((Element)elementType).Name.ToLower(), new List<Instance>() { instance });
                    }
                    else if (!linkedInstances[((Element)elementType).Name.ToLower()].Any(x=>((Element)x).Id == ((Element)instance).Id))
                    {
                        linkedInstances[((Element)elementType).Name.ToLower()].Add(instance);
                    }
                }
                catch (Exception e) { }
            }
        }

        return GetLinkedDocumentsInformation(document, linkedInstances);
    }


    public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document, Dictionary<string, Autodesk.Revit.DB.Instance> linkedInstances)
    {
        var result = new List<DocumentInfo>();

        // The result follows the application's document order, not the order of the instances, and
        // open documents with no matching link type are left out.
        foreach (Document doc in document.Application.Documents)
        {
            // Type names may carry the file extension. A link type named "Site.rvt" and a document
            // titled "Site" match through the second key. A type named "Site" matches directly,
            // and that key is checked first.
            if (linkedInstances.ContainsKey(doc.Title.ToLower()) || linkedInstances.ContainsKey(doc.Title.ToLower()+".rvt"))
            {
                result.Add(new DocumentInfo(doc, linkedInstances.ContainsKey(doc.Title.ToLower()) ? linkedInstances[doc.Title.ToLower()] : linkedInstances[doc.Title.ToLower() + ".rvt"]));
            }
        }

        return result;
    }
    public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document, Dictionary<string, List<Autodesk.Revit.DB.Instance>> linkedInstances)
    {
        var result = new List<DocumentInfo>();

        foreach (Document doc in document.Application.Documents)
        {
            if (linkedInstances.ContainsKey(doc.Title.ToLower()) || linkedInstances.ContainsKey(doc.Title.ToLower() + ".rvt"))
            {
                var instances = linkedInstances.ContainsKey(doc.Title.ToLower()) ? linkedInstances[doc.Title.ToLower()] : linkedInstances[doc.Title.ToLower() + ".rvt"];
                foreach (var inst in instances)
                {
                    result.Add(new DocumentInfo(doc, inst));
                }
            }
        }
        return result;
    }
}
