/*
 * Holds AmFunction items as a preprocessor collection that is serialized under the name Functions
 * and shown with a localized display string.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("Functions")]
    [ClassDisplayString(nameof(Localization.Collections.AmFunctions), ResourceType = typeof(Localization.Collections))]
    public class AmFunctionsCollection : PreprocessorCollection<AmFunction>
    {
        public AmFunctionsCollection() : base(CollectionDataTypes.AmFunction) { }

        protected override void AddAllSerializableItemTypes()
        {
            // Clearing first means the AmFunction entity type, converted through
            // EntityDataTypesMap, is the only registered item type, however often this runs.
            SerializableItemTypes.Clear();
            AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.AmFunction));
        }
    }
}
