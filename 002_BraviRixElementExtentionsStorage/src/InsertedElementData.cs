/*
 * Keeps pairs linking an inserted Revit element to a related element, and removes a pair by the
 * inserted element's UniqueId.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BraviRix.ElementExtentions.StorageClasses
{
    public class InsertedElementData
    {
        public List<InsertedElementDataItem> Items;
        public InsertedElementData()
        {
            this.Items = new List<InsertedElementDataItem>(); 
        }
        /// <summary>
        /// Routes the new pair through the other overload so the null-list check applies.
        /// </summary>
        public InsertedElementDataItem AddItem(Element RelatedElement, Element InsertedElement)
        {
            var item = new InsertedElementDataItem();
            item.RelatedElement = RelatedElement;
            item.InsertedElement = InsertedElement;
            AddItem(item);
            return item;
        }
        public void AddItem(InsertedElementDataItem item)
        {
            // Items is public, so callers may have set it to null.
            if(this.Items==null) this.Items = new List<InsertedElementDataItem>();
            this.Items.Add(item);
        }
        public void Delete(Element Inserted)
        {
            if (this.Items != null)
            {
                foreach (var item in Items)
                {
                    if (item.InsertedElement.UniqueId == Inserted.UniqueId)
                    {
                        Items.Remove(item); 
                        // Returning right after Remove ends the foreach over a changed list, which
                        // would throw; only the first match is removed.
                        return; 
                    }
                }
            }
        }
    }
}
