/*
 * Holds AmParameters items and is serialized under the name SolutionParameters, not the class
 * name; the base constructor gets the parameters collection data type, and the serializable item
 * types are cleared and reset to the parameters entity type alone.
 */
using System;
using System.Text;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("SolutionParameters")]
    [ClassDisplayString("AmParameters", ResourceType = typeof(Localization.Collections))]
    public sealed class AmParametersCollection : PreprocessorCollection<AnalyticModel.AmParameters>
    {
        public AmParametersCollection()
            : base(CollectionDataTypes.AmParameters)
        {
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.AmParameters));
        }
    }
}
