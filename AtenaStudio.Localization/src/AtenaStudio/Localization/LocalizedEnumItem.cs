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
            EnumItem = value;
            ItemDisplayName = name;
            ItemDescription = description;
        }

        /// <summary>
        /// The enum value the item stands for.
        /// </summary>
        public Enum EnumItem { get; private set; }

        /// <summary>
        /// Display name from the member's Display attribute, or the member name without one.
        /// </summary>
        public string ItemDisplayName { get; private set; }

        /// <summary>
        /// Display description (tool tip) from the member's Display attribute, if any.
        /// </summary>
        public string ItemDescription { get; private set; }

        public override string ToString()
        {
            return ItemDisplayName;
        }
    }
}
