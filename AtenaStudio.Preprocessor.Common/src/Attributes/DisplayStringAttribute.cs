using System;
using System.Resources;

using AtenaStudio.Preprocessor.Extensions;
namespace AtenaStudio.Preprocessor.Attributes
{
    /// <summary>
    /// A custom attribute to support binding the UI to type-safe enums.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayStringAttribute : Attribute
    {
        private string value;
        private string resourceKey;

        public string Value
        {
            get { return value; }
        }

        // this is a positional argument
        public DisplayStringAttribute(string displayString)
        {
            this.value = displayString;
            this.resourceKey = null;
        }

        /// <summary>
        /// The parameterless form leaves Value null, so the text has to come from ResourceKey.
        /// </summary>
        public DisplayStringAttribute() : this(null)
        {
        }

        public string ResourceKey
        {
            get { return resourceKey; }
            set { resourceKey = value; }
        }
    }
}
