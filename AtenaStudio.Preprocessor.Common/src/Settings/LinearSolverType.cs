using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing Linear solver types available to a <see cref="GroupAnalysis"/>.
    /// </summary>
    public enum LinearSolverType
    {
        /// <summary>
        /// These members have no Display attributes, so the identifier itself serves as the shown
        /// name. LU is 0 and the default.
        /// </summary>
        LU, DCG, ICCG, DCGN, LUCN, PARDISO
    }
}
