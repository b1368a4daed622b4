/*
 * Tags a field with a settable Name and ResourceType, both stored exactly as given, with no lookup
 * or checks.
 */
using System;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MyToolTipAttribute : Attribute
    {
        private Type _resourceType;
        public string Name { get; set; }

        public Type ResourceType
        {
            get { return _resourceType; }
            set
            {
                if (_resourceType != value)
                    _resourceType = value;
            }
        }
    }
}
