namespace AtenaStudio.Preprocessor.Data.Collections
{
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Localization;

    /// <summary>
    /// Preprocessor tasks custom collection.
    /// </summary>
    [SerializeName("Tasks")]
    [ClassDisplayString("AmTasks", ResourceType = typeof(Collections))]
    public sealed class AmTasksCollection : PreprocessorCollection<AmTask>
    {
        public AmTasksCollection() : base(CollectionDataTypes.AmTask)
        {
        }

        /// <summary>
        /// Adds all the supported serializable items types (instances, basic types has no constructor).
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            SerializableItemTypes.Clear();

            // The allowed task types depend on the project analysis type as it is when this runs;
            // changing the analysis type later does not refresh this list unless it is rebuilt.
            AddSerializableItemTypes(EntityDataTypesMap.Convert(AmTaskConstants.GetAvailableTaskTypes(PreProject.Instance.AnalysisType)));
        }
    }
}
