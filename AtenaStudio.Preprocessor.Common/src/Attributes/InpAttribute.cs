/*
 * Tags a field with a settable Name string.
 */
using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InpAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
