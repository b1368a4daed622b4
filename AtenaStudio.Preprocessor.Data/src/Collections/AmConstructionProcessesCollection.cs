using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Data.Collections {
    /// <summary>
    /// Třída zajišťuji ukládání všech údajů pro kolekci Konstrukčních procesů.
    /// </summary>
    [SerializeName("ConstructionProcesses")]
    [ClassDisplayString(nameof(Localization.Collections.AmConstructionProcesses), ResourceType = typeof(Localization.Collections))]
    public class AmConstructionProcessesCollection : PreprocessorCollection<AmConstructionProcess> {
        /// <summary>
        /// Konstruktor
        /// </summary>
		public AmConstructionProcessesCollection() : base(CollectionDataTypes.AmConstructionProcess) {
		}

        /// <summary>
        /// The list is cleared first so repeated calls leave exactly one item type for this
        /// collection.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            //uklada se pouze sam, uklada se hleboka vrstva
            this.SerializableItemTypes.Clear();
            // Only construction process items are saved; the type comes from the entity type map
            // rather than typeof.
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.AmConstructionProcess));
        }
    }
}
