/*
 * Names how processed output values are reduced to one value.
 */
namespace AtenaStudio.ObjectModel
{
    public enum ProcessingOutputOptions
    {
        /// <summary>
        /// Zero, so an unset value means no reduction.
        /// </summary>
        None = 0,
        FindMinimum,
        FindMaximum,
        FindSum,
        FindAverage
    }
}
