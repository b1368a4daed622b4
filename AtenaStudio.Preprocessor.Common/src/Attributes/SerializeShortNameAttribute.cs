using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    /// <summary>
    /// A custom attribute to support customized shortened element names in binary serialization routines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    sealed public class SerializeShortNameAttribute : Attribute
    {
        public string Name;
        public SerializeShortNameAttribute(string name)
        {
            Name = name;
        }
    }
}
