using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    /// <summary>
    /// A custom attribute to support customized element names in binary serialization routines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)] // class-scope serialization names
    public sealed class SerializeNameAttribute : Attribute
    {
        public string Name;
        public SerializeNameAttribute(string name)
        {
            Name = name;
        }
    }
}
