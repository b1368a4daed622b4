namespace AtenaStudio.Preprocessor.Data.Collections
{
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Localization;

    /// <summary>
    /// Preprocessor boundary conditions custom collection.
    /// </summary>
    [SerializeName("BoundaryConditions")]
    [ClassDisplayString("AmConditions", ResourceType = typeof(Collections))]
    public sealed class AmConditionsCollection : PreprocessorCollection<AmCondition>
    {
        public AmConditionsCollection() : base(CollectionDataTypes.AmCondition)
        {
        }

        /// <summary>
        /// Adds all the supported serializable items types (instances, basic types has no constructor).
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            SerializableItemTypes.Clear();

            // The allowed condition types are read from the current analysis type, so this list
            // must be rebuilt when the analysis type changes.
            AddSerializableItemTypes(EntityDataTypesMap.Convert(AmConditionConstants.GetAvailableConditionTypes(PreProject.Instance.AnalysisType)));
        }
    }
}
