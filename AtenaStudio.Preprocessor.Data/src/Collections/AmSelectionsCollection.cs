/*
 * Holds the analytic model's selections as a preprocessor collection registered under the
 * AmSelection collection type. It serializes only the one entity type mapped from
 * EntityDataTypes.AmSelection.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Data.Collections {
    /// <summary>
    /// Třída zajišťuji ukládání všech údajů pro kolekci Výběrů aplikačních bodů
    /// </summary>
    [SerializeName("Selections")]
    [ClassDisplayString(nameof(Localization.Collections.AmSelections), ResourceType = typeof(Localization.Collections))]
    public sealed class AmSelectionsCollection : PreprocessorCollection<AmSelection> {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public AmSelectionsCollection() : base(CollectionDataTypes.AmSelection) {
        }

        protected override void AddAllSerializableItemTypes() {
            // The list is cleared before the single type is added, so it holds only that type
            // however often this override runs.
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemTypes(new[]{
                EntityDataTypesMap.Convert(EntityDataTypes.AmSelection),
            });
        }
    }
}
