// Stand-in for the host (Revit API 2021): the in-memory document, its transactions (a roll back
// restores every element and parameter value) and the element collector.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private int nextId = 1000;
        internal readonly Stack<object> openTransactions = new Stack<object>();

        public Document()
        {
            ProjectInformation = new ProjectInfo();
            Add(ProjectInformation);
            ParameterBindings = new BindingMap(this);
        }

        public Application Application { get; internal set; }
        public ProjectInfo ProjectInformation { get; }
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; }
        public bool IsModifiable { get { return openTransactions.Count > 0; } }

        /// <summary>Every element of the document, in the order they were added.</summary>
        public IEnumerable<Element> Elements { get { return elements; } }

        internal void CheckModifiable()
        {
            if (!IsModifiable)
                throw new Exceptions.InvalidOperationException("Modification of the document is forbidden outside an open transaction.");
        }

        /// <summary>Adds an element (the host's part: loading and creation). An id of 0 or less takes the next free one.</summary>
        public T Add<T>(T element, int id = 0) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(id > 0 ? id : nextId);
            nextId = Math.Max(nextId, element.Id.IntegerValue + 1);
            elements.Add(element);
            ParameterBindings?.ApplyTo(element);
            return element;
        }

        public Element GetElement(ElementId id)
        {
            if (id == null) return null;
            return elements.FirstOrDefault(e => e.Id.IntegerValue == id.IntegerValue);
        }

        public Element GetElement(string uniqueId) { return elements.FirstOrDefault(e => e.UniqueId == uniqueId); }

        public ICollection<ElementId> Delete(ElementId id)
        {
            CheckModifiable();
            var element = GetElement(id);
            var deleted = new List<ElementId>();
            if (element == null) return deleted;
            elements.Remove(element);
            deleted.Add(id);
            foreach (var dependent in elements.OfType<Analysis.IOwnedBy>().Where(o => o.OwnerId == id).Cast<Element>().ToList())
                deleted.AddRange(Delete(dependent.Id));
            return deleted;
        }

        /// <summary>
        /// Does nothing here. In Revit it brings the model's geometry and computed values up to
        /// date.
        /// </summary>
        public void Regenerate() { }

        // A snapshot of the document: its elements and each parameter list with its values.
        internal object TakeSnapshot()
        {
            return elements.Select(e => Tuple.Create(e, e.parameters.ToList(), e.parameters.Select(p => p.RawValue).ToList())).ToList();
        }

        internal void Restore(object snapshot)
        {
            var state = (List<Tuple<Element, List<Parameter>, List<object>>>)snapshot;
            elements.Clear();
            foreach (var item in state)
            {
                elements.Add(item.Item1);
                item.Item1.parameters = item.Item2.ToList();
                for (int i = 0; i < item.Item2.Count; i++) item.Item2[i].RawValue = item.Item3[i];
            }
        }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private object snapshot;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions options = new FailureHandlingOptions();

        public Transaction(Document document, string name) { this.document = document; Name = name; }
        public Transaction(Document document) : this(document, "") { }

        public string Name { get; set; }

        public TransactionStatus Start()
        {
            if (document.openTransactions.Count > 0)
                throw new Exceptions.InvalidOperationException("A transaction is already open in this document.");
            snapshot = document.TakeSnapshot();
            document.openTransactions.Push(this);
            return status = TransactionStatus.Started;
        }

        public TransactionStatus GetStatus() { return status; }

        public FailureHandlingOptions GetFailureHandlingOptions() { return options; }
        public void SetFailureHandlingOptions(FailureHandlingOptions value) { options = value; }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            var failures = document.TakePostedFailures();
            if (failures.Count > 0 && options.Preprocessor != null)
            {
                var accessor = new FailuresAccessor(document, Name, failures);
                var result = options.Preprocessor.PreprocessFailures(accessor);
                if (result == FailureProcessingResult.ProceedWithRollBack)
                    return RollBack();
            }
            document.openTransactions.Pop();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            document.TakePostedFailures();
            document.Restore(snapshot);
            document.openTransactions.Pop();
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private object snapshot;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public SubTransaction(Document document) { this.document = document; }

        public TransactionStatus Start()
        {
            document.CheckModifiable();
            snapshot = document.TakeSnapshot();
            document.openTransactions.Push(this);
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Commit and RollBack do not check here that the subtransaction was started. Revit throws
        /// an InvalidOperationException when they are called on one that was not started.
        /// </summary>
        public TransactionStatus Commit()
        {
            document.openTransactions.Pop();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            document.Restore(snapshot);
            document.openTransactions.Pop();
            return status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() { return status; }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> query;

        public FilteredElementCollector(Document document) { query = document.Elements.ToList(); }

        public FilteredElementCollector OfClass(Type type) { query = query.Where(type.IsInstanceOfType); return this; }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            query = query.Where(e => e.Category != null && e.Category.BuiltInCategory == category);
            return this;
        }

        /// <summary>
        /// The collector can be enumerated here with no filter applied. Revit throws an
        /// InvalidOperationException in that case.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() { return query.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
