using System;

namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Things that can be copied when new project is created
    /// </summary>
    [Flags]
    public enum DefaultItemsEnum
    {
        Layer          = 1,
        SolutionParameters = 2,
        LoadCases      = 4,
    }
}
