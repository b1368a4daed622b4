using System;

namespace AtenaStudio.Localization
{
    /// <summary>
    /// One enum value with its localized display name, offered in the choice lists of the editors.
    /// </summary>
    public class LocalizedEnumItem
    {
        public LocalizedEnumItem(Enum value, string name, string description)
        {
            Value = value;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// The enum value the item stands for.
        /// </summary>
        public Enum Value { get; private set; }

        /// <summary>
        /// Display name from the member's Display attribute, or the member name without one.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Display description (tool tip) from the member's Display attribute, if any.
        /// </summary>
        public string Description { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
