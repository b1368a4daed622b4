using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    /// <summary>
    /// Marks a boolean property that is shown as a yes/no value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class DisplayBooleanAttribute : Attribute
    {
    }
}
