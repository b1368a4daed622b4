/*
 * Holds the analytic model's load cases: the base constructor receives the load case collection
 * data type, and the serializable item type list is cleared and then given the load case entity
 * type as its only entry.
 */
using System;
using System.Text;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("LoadCases")]
    [ClassDisplayString("AmLoadCases", ResourceType = typeof(Localization.Collections))]
    public sealed class AmLoadCasesCollection : PreprocessorCollection<AnalyticModel.AmLoadCase>
    {
        public AmLoadCasesCollection()
            : base(CollectionDataTypes.AmLoadCase)
        {
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.AmLoadCase));
        }
    }
}
