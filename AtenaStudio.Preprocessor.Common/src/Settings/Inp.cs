/*
 * Maps output data type values to uppercase keyword strings through one shared table.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Settings;

public static class Inp
{
    /// <summary>
    /// Keys are boxed enum values, so integer keys won't match.
    /// </summary>
    public static readonly Dictionary<object, string> Keywords = new()
    {
        {OutputDataType.CurrentPsiValues, "CURRENT_PSI_VALUES"}, {OutputDataType.ExternalForces, "EXTERNAL_FORCES"}
    };
}
