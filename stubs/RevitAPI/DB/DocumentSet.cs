// Stand-in for the CAD host's API type DocumentSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DocumentSet : IEnumerable<Document>
    {
        private readonly List<Document> documents = new List<Document>();

        public int Size => documents.Count;

        public bool Insert(Document document)
        {
            if (documents.Contains(document))
                return false;
            documents.Add(document);
            return true;
        }

        public IEnumerator<Document> GetEnumerator() => documents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
