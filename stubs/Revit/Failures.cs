// Stand-in for the host (Revit API 2021): failures posted during a transaction and handed to the
// transaction's failure preprocessor at commit.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates the host's failure handling: a document queues posted failures, and at commit they
    /// reach the preprocessor through an accessor that offers far fewer members than the real Revit
    /// accessor classes.
    /// </summary>
    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }
    public enum FailureResolutionType { Invalid, Default, DeleteElements, FixElements, UnlockConstraints }

    public class FailureDefinitionId
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) { return obj is FailureDefinitionId other && other.Guid == Guid; }
        public override int GetHashCode() { return Guid.GetHashCode(); }
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) { return Equals(a, b); }
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) { return !Equals(a, b); }
    }

    public static class BuiltInFailures
    {
        public static class FamilyFailures
        {
            public static FailureDefinitionId CannotMakeTypeCB { get; } = new FailureDefinitionId(new Guid("3b1b4c7e-1f6a-4d2e-9a55-000000000001"));
        }
    }

    public class FailureMessage
    {
        public FailureMessage(FailureDefinitionId id) { Id = id; }
        public FailureDefinitionId Id { get; }
        /// <summary>The resolutions already tried on this failure.</summary>
        public List<FailureResolutionType> AttemptedResolutions { get; } = new List<FailureResolutionType>();
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message) { Message = message; }
        internal FailureMessage Message { get; }
        public FailureDefinitionId GetFailureDefinitionId() { return Message.Id; }
    }

    public class FailuresAccessor
    {
        private readonly string transactionName;
        private readonly List<FailureMessage> messages;

        internal FailuresAccessor(Document document, string transactionName, List<FailureMessage> messages)
        {
            Document = document;
            this.transactionName = transactionName;
            this.messages = messages;
        }

        public Document Document { get; }
        public string GetTransactionName() { return transactionName; }
        public IList<FailureMessageAccessor> GetFailureMessages() { return messages.ConvertAll(m => new FailureMessageAccessor(m)); }
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) { return failure.Message.AttemptedResolutions; }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
    }

    public partial class Document
    {
        private List<FailureMessage> posted = new List<FailureMessage>();

        /// <summary>
        /// In Revit this call returns a FailureMessageKey, but here it returns nothing and only
        /// queues the message for TakePostedFailures.
        /// </summary>
        public void PostFailure(FailureMessage message) { posted.Add(message); }

        internal List<FailureMessage> TakePostedFailures()
        {
            var taken = posted;
            posted = new List<FailureMessage>();
            return taken;
        }
    }
}
