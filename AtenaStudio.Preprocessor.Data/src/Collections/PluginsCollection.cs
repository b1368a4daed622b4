/*
 * Stores plugin entries as a preprocessor collection under the Plugin collection type, and
 * serializes only the one entity type mapped from EntityDataTypes.Plugin.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;

namespace AtenaStudio.Preprocessor.Data.Collections {
    /// <summary>
    /// Třída zajišťuji ukládání všech údajů pro kolekci Pluginů
    /// </summary>
    [SerializeName("Plugins")]
    [ClassDisplayString(nameof(Localization.Collections.Plugins), ResourceType = typeof(Localization.Collections))]
    public sealed class PluginsCollection : PreprocessorCollection<Plugin> {
        public PluginsCollection() : base(CollectionDataTypes.Plugin) {
        }

        /// <summary>
        /// Clearing first means repeated calls do not pile up entries in the list.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.Plugin));
        }
    }
}
