// Stand-in for the host (Revit API 2021): selection, picking and task dialogs. A pick takes the
// next id the host queued (the example's command line), else the user cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, Face, Edge, PointOnElement }

    public class Selection
    {
        private readonly Document document;
        private List<ElementId> selected = new List<ElementId>();

        internal Selection(Document document) { this.document = document; }

        /// <summary>Ids the next picks return, in order (the host's part: what the user clicks).</summary>
        public Queue<ElementId> PendingPicks { get; } = new Queue<ElementId>();

        public ICollection<ElementId> GetElementIds() { return selected.ToList(); }
        public void SetElementIds(ICollection<ElementId> ids) { selected = ids.ToList(); }

        public Reference PickObject(ObjectType type)
        {
            while (PendingPicks.Count > 0)
            {
                var element = document.GetElement(PendingPicks.Dequeue());
                if (element != null)
                    return new Reference(element);
            }
            throw new Exceptions.OperationCanceledException("The user cancelled the pick.");
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.OperationCanceledException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.UI
{
    public static class TaskDialog
    {
        /// <summary>Every dialog shown, title and text (the host prints them).</summary>
        public static List<string> Shown { get; } = new List<string>();

        public static void Show(string title, string mainInstruction)
        {
            Shown.Add(title + ": " + mainInstruction);
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction);
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>An element the host deletes with its owner.</summary>
    public interface IOwnedBy
    {
        ElementId OwnerId { get; }
    }
}
