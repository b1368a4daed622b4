/*
 * Marks a class with a version number given at construction; SavedVersion is a public field left
 * for callers to fill.
 */
using System;

namespace AtenaStudio.Preprocessor.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ClassVersionAttribute : Attribute
    {
        public double Version;
        public double SavedVersion;
        public ClassVersionAttribute(double version)
        {
            Version = version;
        }
    }
}
