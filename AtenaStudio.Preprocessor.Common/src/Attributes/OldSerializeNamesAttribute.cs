/*
 * Attaches an array of names, given at construction, to a class; at most one per class, and
 * subclasses do not inherit it.
 */
using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)] // class-scope serialization names
    public sealed class OldSerializeNamesAttribute : Attribute
    {
        public string[] Names;
        public OldSerializeNamesAttribute(string[] names)
        {
            Names = names;
        }
    }
}
