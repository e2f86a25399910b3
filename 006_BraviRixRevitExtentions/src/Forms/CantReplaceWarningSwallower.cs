/*
 * Acts as a Revit failure preprocessor that rolls back the whole transaction when a failure has
 * been retried three or more times, with a dialog, or is the CannotMakeTypeCB family failure, and
 * otherwise lets processing continue.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace BraviRix.Revit.Extentions.Forms
{
    public class CantReplaceWarningSwallower : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(
          FailuresAccessor failuresAccessor)
        {
            List<FailureResolutionType> failureRes = new List<FailureResolutionType>();
            List<FailureMessageAccessor> failureMes = new List<FailureMessageAccessor>();
            IList<FailureMessageAccessor> failureAccessor = failuresAccessor.GetFailureMessages();
            string transactionName = failuresAccessor.GetTransactionName();

            foreach (var failure in failureAccessor)
            {
                // The first failure matching either check decides for all of them; since the
                // attempt count is checked first, a CannotMakeTypeCB failure with three attempts
                // also shows the dialog.
                if(failuresAccessor.GetAttemptedResolutionTypes(failure).Count >= 3)
                {
                    TaskDialog.Show("Error", "Cannot resolve failures - transaction will be rolled back.");
                    return FailureProcessingResult.ProceedWithRollBack;
                }

                if (failure.GetFailureDefinitionId() == BuiltInFailures.FamilyFailures.CannotMakeTypeCB)
                {
                    return FailureProcessingResult.ProceedWithRollBack;
                }
            }

            // For anything else allow the failure resolution to continue
            return FailureProcessingResult.Continue;
        }
    }
}
