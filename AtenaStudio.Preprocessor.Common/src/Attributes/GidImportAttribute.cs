/*
 * Carries one settable Name; with no AttributeUsage, it fits any target.
 */
using System;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Attributes
{
    public sealed class GidImportAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
