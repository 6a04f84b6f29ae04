/*
 * Attaches a failures preprocessor to a Revit transaction. When a transaction reports any failure
 * messages, all warnings are deleted and processing asks to proceed with commit; with none it
 * simply continues. CatchFailures has to be called on a transaction before it commits.
 */
using Autodesk.Revit.DB;

namespace ZalroZa.Library.Errors
{
    class FailureHandler : IFailuresPreprocessor
    {
        public static void CatchFailures(Transaction transaction)
        {
            var options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new FailureHandler());
            transaction.SetFailureHandlingOptions(options);
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            if (failuresAccessor.GetFailureMessages().Count > 0)
            {
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.ProceedWithCommit;
            }
            else
            {
                return FailureProcessingResult.Continue;
            }
        }
    }
}
