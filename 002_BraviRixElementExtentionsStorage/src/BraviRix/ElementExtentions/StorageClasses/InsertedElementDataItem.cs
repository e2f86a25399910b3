using Autodesk.Revit.DB;

namespace BraviRix.ElementExtentions.StorageClasses
{
    /// <summary>
    /// A host element and the element inserted into it.
    /// </summary>
    public class InsertedElementDataItem
    {
        public Element RelatedElement { get; set; }
        public Element InsertedElement { get; set; }
    }
}
