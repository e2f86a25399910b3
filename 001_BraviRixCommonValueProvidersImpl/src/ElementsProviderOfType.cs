/*
 * Supplies a list of elements from a Revit document through IValueProvider, using the Type given
 * at construction as the query key.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BraviRix.ElementUtils;
using BraviRix.Common.ValueProviders.Interfaces;

namespace BraviRix.Common.ValueProviders.Implementations.ElementValues
{
    public class ElementsProviderOfType : IValueProvider<Document, List<Element>>
    {
        /// <summary>
        /// Assigned only in the constructor, so each Provide call on one instance passes the same
        /// type.
        /// </summary>
        Type _type;
        public ElementsProviderOfType(Type type)
        {
            _type = type;
        }
        public List<Element> Provide(Document doc)
        {
            return CollectorUtils.GetElementsOfCategoryClass(doc, _type);
        }
    }
}
