/*
 * Bundles a ConditionSubject with a load case id into an immutable object; both values are set
 * only through the constructor.
 */
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BcCommandParameter
    {
        public BcCommandParameter(ConditionSubject subject, int loadCaseId)
        {
            Subject = subject;
            LoadCaseId = loadCaseId;
        }

        public ConditionSubject Subject { get; private set; }
        public int LoadCaseId { get; private set; }
    }
}
