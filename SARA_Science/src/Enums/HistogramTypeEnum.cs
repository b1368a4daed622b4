/*
 * Kinds of histogram quantity, numbered from zero in declaration order.
 */
namespace SARA_Science.Enums
{
    public enum HistogramTypeEnum
    {
        AbsMax,
        Max,
        Min,
        Step,
        Time
    }
}
