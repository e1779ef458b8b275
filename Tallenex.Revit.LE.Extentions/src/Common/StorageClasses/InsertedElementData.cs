/*
 * Records pairs of related and inserted Revit elements in a list that is created on first use. An
 * entry is removed by matching the inserted element's UniqueId.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    public class InsertedElementData
    {
        public List<InsertedElementDataItem> Items;

        /// <summary>
        /// Wraps the two elements in a new item and appends it through the other overload, which
        /// creates the list if needed. The item is returned so the caller can fill HostElement or
        /// Connectors.
        /// </summary>
        public InsertedElementDataItem AddItem(Element RelatedElement, Element InsertedElement)
        {
            InsertedElementDataItem item = new InsertedElementDataItem();
            item.RelatedElement = RelatedElement;
            item.InsertedElement = InsertedElement;
            AddItem(item);
            return item;
        }
        public void AddItem(InsertedElementDataItem item)
        {
            if (this.Items == null)
                this.Items = new List<InsertedElementDataItem>();

            this.Items.Add(item);
        }
        /// <summary>
        /// Removes only the first item whose inserted element has the same UniqueId. The break is
        /// required because changing a list during foreach would throw on the next step.
        /// </summary>
        public void Delete(Element Inserted)
        {
            if (Items != null)
                foreach (InsertedElementDataItem item in Items)
                {
                    if (item.InsertedElement.UniqueId == Inserted.UniqueId)
                    {
                        Items.Remove(item);
                        break;
                    }
                }
        }
    }

    public class InsertedElementDataItem
    {
        public Element RelatedElement;
        public Element InsertedElement;
        public Element HostElement;
        public List<Connector> Connectors;

    }
}
