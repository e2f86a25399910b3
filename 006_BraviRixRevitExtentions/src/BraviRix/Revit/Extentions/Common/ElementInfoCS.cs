using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace BraviRix.Revit.Extentions.Common
{
    /// <summary>
    /// An element with the names it is listed under: category, family and type. Equal for the
    /// same element.
    /// </summary>
    public class ElementInfoCS
    {
        public ElementInfoCS(Element element, bool readTypeNames)
        {
            Element = element;
            Category = element.Category?.Name ?? "";
            Family = "";
            Type = "";
            if (readTypeNames)
            {
                var type = element.Document.GetElement(element.GetTypeId()) as ElementType;
                Family = type?.FamilyName ?? "";
                Type = type?.Name ?? "";
            }
        }

        public Element Element { get; }
        public string Category { get; }
        public string Family { get; }
        public string Type { get; }

        /// <summary>
        /// The room of a space, or the room itself.
        /// </summary>
        public Room Room
        {
            get { return Element as Room ?? (Element as Space)?.Room; }
        }

        public override bool Equals(object obj)
        {
            return obj is ElementInfoCS other && other.Element.Id == Element.Id;
        }

        public override int GetHashCode()
        {
            return Element.Id.IntegerValue;
        }
    }
}
