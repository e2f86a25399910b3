/*
 * Small document and UI helpers for regenerating, reading, picking and setting the selection, and
 * finding an element's type, level and phase. They also roll back a sub-transaction and reach a
 * link's document. The helpers are independent of each other. Several of them return null instead
 * of throwing when a lookup finds nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BraviRix.ElementUtils
{
    public static class DocumentRefreshUtils
    {
        public static void RegenerateDocument(this Document doc)
        {
            // Any exception from Regenerate is caught and dropped, so the caller gets no sign that
            // regeneration failed.
            try
            {
                doc.Regenerate();
            }
            catch
            {
            }
        }
    }

    public static class SelectionUtils
    {
        public static IList<Element> GetSelectionElements(UIDocument uidoc)
        {
            // Ids whose element can no longer be found are filtered out, so the list can be
            // shorter than the selected id set.
            return uidoc.Selection.GetElementIds().Select(id => uidoc.Document.GetElement(id)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// The selected element when exactly one is selected, else null.
        /// </summary>
        public static Element GetElementSelected(UIApplication uiApp)
        {
            IList<Element> selected = GetSelectionElements(uiApp.ActiveUIDocument);
            return selected.Count == 1 ? selected[0] : null;
        }

        /// <summary>
        /// Lets the user pick one element; null when the pick is cancelled.
        /// </summary>
        public static Element PickOne(UIDocument uidoc)
        {
            try
            {
                // PickObject waits until the user picks or presses Escape. Escape raises
                // OperationCanceledException, which is turned into null; other exceptions pass
                // through.
                Reference reference = uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
                return uidoc.Document.GetElement(reference.ElementId);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        public static void SelectElements(UIDocument uidoc, ElementSet elements, bool clearSelection)
        {
            // With clearSelection false, the new elements are appended to the current selection.
            // Contains keeps each id once. For example, selection {1,2} plus elements {2,3} gives
            // {1,2,3}, and with clearSelection true it gives {2,3}.
            List<ElementId> ids = clearSelection ? new List<ElementId>() : uidoc.Selection.GetElementIds().ToList();
            foreach (Element e in elements)
                if (!ids.Contains(e.Id)) ids.Add(e.Id);
            uidoc.Selection.SetElementIds(ids);
        }
    }

    public static class ElementInfoUtils
    {
        public static Element GetObjectTypeAsElement(this Element e)
        {
            // An element without a type, such as one whose type id is invalid, gives null.
            if (e == null || e.GetTypeId() == ElementId.InvalidElementId) return null;
            return e.Document.GetElement(e.GetTypeId());
        }

        public static ElementType GetObjectTypeAsElementType(this Element e)
        {
            // The as-cast gives null when the type element is not an ElementType.
            return GetObjectTypeAsElement(e) as ElementType;
        }

        public static Level Level(this Element e)
        {
            // A null element, or a LevelId that does not resolve to a Level, gives null.
            return e?.Document.GetElement(e.LevelId) as Level;
        }
    }

    public static class PhaseUtils
    {
        /// <summary>
        /// The phase the element was created in, else the document's last phase.
        /// </summary>
        public static Phase GetPhase(Element e)
        {
            // The fallback applies when CreatedPhaseId does not resolve to a Phase. "Last" means
            // last in collector order, and a document with no phases gives null.
            return e.Document.GetElement(e.CreatedPhaseId) as Phase
                ?? new FilteredElementCollector(e.Document).OfClass(typeof(Phase)).Cast<Phase>().LastOrDefault();
        }
    }

    public static class SubTransactionUtilities
    {
        public static void RollBack(SubTransaction subTransaction)
        {
            // Only a started sub-transaction is rolled back, so a null, committed or already
            // rolled-back one is left untouched.
            if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                subTransaction.RollBack();
        }
    }
}

namespace BraviRix.ElementUtils
{
    public static class DocumentInfo
    {
        /// <summary>
        /// The document a link instance shows; null for any other instance.
        /// </summary>
        public static Autodesk.Revit.DB.Document GetLinkedDocument(Autodesk.Revit.DB.Instance instance)
        {
            return (instance as Autodesk.Revit.DB.RevitLinkInstance)?.GetLinkDocument();
        }
    }
}
