/*
 * Holds the Revit UI application and, at construction, builds the list of linked documents plus
 * the active document, placed last. That list is used to find elements by unique id across the
 * host and its links. The document properties read the active UI document afresh on each call, so
 * they follow whatever document is active and are null without an application. GetElement also
 * reports the link transform of the document where the element was found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.MELVOTOR.ElementUtils;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class DocumentContainer
{
    private UIApplication _uiApp;

    public Document _currendProjectDocument;

    private List<DocumentInfo> _allDocumentsInfo = new List<DocumentInfo>();


    public UIApplication UiApp
    {
        get => _uiApp;
        set => _uiApp = value;
    }

    public Document CurrentProjectDocument
    {
        get
        {
            if (_uiApp != null) { return _uiApp.ActiveUIDocument.Document; }
            else { return null; }
        }

        set => _currendProjectDocument = value;
    }

    public Document Doc
    {
        get
        {
            if (_uiApp != null) { return _uiApp.ActiveUIDocument.Document; }
            else { return null; }
        }

        set => _currendProjectDocument = value;
    }

    public UIDocument UiDoc
    {
        get
        {
            if (_uiApp != null) { return _uiApp.ActiveUIDocument; }
            else { return null; }
        }
    }
    /// <summary>
    /// A document placed through several link instances appears once per instance when copy-pasted
    /// link instances are included.
    /// </summary>
    public List<Document> AllDocuments
    {
        get
        {
            return _allDocumentsInfo.Select(x => x.Doc).ToList();
        }
    }
    public List<DocumentInfo> AllDocumentsInfo
    {
        get => _allDocumentsInfo;
        set => _allDocumentsInfo = value;
    }


    public DocumentContainer(UIApplication uiApp)
    {
        InitMainData(uiApp);
        // InitMainData must run first, because InitAllDocuments reads CurrentProjectDocument,
        // which is null until _uiApp is set.
        InitAllDocuments(false);
    }
    public DocumentContainer(UIApplication uiApp, bool includeCopyPastedLinInstances)
    {
        InitMainData(uiApp);
        InitAllDocuments(includeCopyPastedLinInstances);
    }

    private void InitMainData(UIApplication uiApp)
    {
        _uiApp = uiApp;
    }

    private void InitAllDocuments(bool includeCopyPastedLinInstances)
    {
        _allDocumentsInfo = DocumentInfo.GetAllDocumentsInformation(CurrentProjectDocument, includeCopyPastedLinInstances, false, true);
    }


    public Element GetElement(string guid)
    {
        var trans = Transform.Identity;
        return GetElement(guid, out trans);
    }
    public Element GetElement(string guid, out Transform linkedT)
    {
        linkedT = null;
        Element e = CollectorUtils.GetElement(Doc, guid);
        // Only when the active document has no such element are the collected documents searched,
        // in list order; the first match wins.
        if (e == null)
        {
            foreach (var allInfoDocument in AllDocumentsInfo)
            {
                e = CollectorUtils.GetElement(allInfoDocument.Doc, guid);
                if (e != null)
                {
                    // A match in an entry without a link instance, such as the active document
                    // itself, leaves linkedT null; otherwise linkedT gets that instance's
                    // transform.
                    if (allInfoDocument.LinkDocInst == null) break;
                    linkedT = allInfoDocument.LinkDocInst.GetTransform();
                    break;
                }
            }

        }

        return e;
    }
}
