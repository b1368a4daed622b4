using NLog.Fluent;

namespace SARA_Science.Enums
{
    /// <summary>
    /// Variable or field randomization variables
    /// </summary>
    public enum RandomizationTypeEnum
    {
            /// <summary>
            /// Variables are sampled as one value, fields as values over points.
            /// </summary>
            Variable,
            Field
    }
}
