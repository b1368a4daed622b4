/*
 * Keys for the three comment markers; each description carries two comma-separated names that
 * Configuration matches against text.
 */
using System;
using System.ComponentModel;

namespace SARA_Science.Enums
{
    [Serializable]
    public enum ConfigurationEnum
    {
        [Description("znacka1,mark1")]
        MARK_OPEN = 0,

        [Description("znacka1A,mark1A")]
        MARK_APPEND,

        [Description("znacka2,mark2")]
        MARK_CLOSE

    }
}
