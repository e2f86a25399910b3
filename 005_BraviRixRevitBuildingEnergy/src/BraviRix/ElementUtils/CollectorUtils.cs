using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace BraviRix.ElementUtils
{
    public static class CollectorUtils
    {
        /// <summary>
        /// Every element of the document of the class given (its subclasses included).
        /// </summary>
        public static List<Element> GetElementsOfCategoryClass(Document doc, Type type)
        {
            return new FilteredElementCollector(doc).OfClass(type).ToList();
        }

        public static Element GetElement(Document doc, string uniqueId)
        {
            return string.IsNullOrEmpty(uniqueId) ? null : doc.GetElement(uniqueId);
        }

        public static Element GetElement(Document doc, ElementId id)
        {
            return id == null || id == ElementId.InvalidElementId ? null : doc.GetElement(id);
        }

        public static Element GetElement(Document doc, int id)
        {
            return GetElement(doc, new ElementId(id));
        }

        /// <summary>
        /// The element an analytic opening was made from, in this document or a linked one.
        /// </summary>
        public static Element GetOriginatingElement(Document doc, EnergyAnalysisOpening opening)
        {
            return GetElement(doc, opening.CADObjectUniqueId);
        }
    }
}
