/*
 * Holds the analytic model's monitors: the base constructor gets the monitor collection data type,
 * and the serializable item types are cleared and reset to the monitor entity type alone, mapped
 * through EntityDataTypesMap.Convert.
 */
using System;
using System.Text;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("Monitors")]
    [ClassDisplayString("AmMonitors", ResourceType = typeof(Localization.Collections))]
    public sealed class AmMonitorsCollection : PreprocessorCollection<AnalyticModel.AmMonitor>
    {
        public AmMonitorsCollection()
            : base(CollectionDataTypes.AmMonitor)
        {
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.AmMonitor));
        }
    }
}
