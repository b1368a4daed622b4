/*
 * Wraps an AmInterval for scripting, with three IronPython lists built in the constructor from the
 * interval's load cases, construction processes and construction definitions. The owning task is
 * wrapped only when Task is read. ToString prints the sizes of the three model collections.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmInterval : ScriptObject
    {
        public ScriptAmInterval(AmInterval interval) : base(interval)
        {
            IntervalLoadCases = new PythonList();
            // The Interval property already works here because the base constructor has stored the
            // entity.
            foreach (var loadCase in Interval.IntervalLoadCases)
            {
                IntervalLoadCases.Add(new ScriptAmIntervalLoadCase(loadCase));
            }

            ElementTypeExchangeItems = new PythonList();
            // ElementTypeExchangeItems is filled from the model's ConstructionProcesses, and the
            // next list, ConstructionProcesses, from ConstructionDefinitions.
            foreach (var loadCase in Interval.ConstructionProcesses)
            {
                ElementTypeExchangeItems.Add(new ScriptAmIntervalConstructionProcess(loadCase));
            }

            ConstructionProcesses = new PythonList();
            foreach (var loadCase in Interval.ConstructionDefinitions)
            {
                ConstructionProcesses.Add(new ScriptAmIntervalConstructionDefinition(loadCase));
            }
        }

        private AmInterval Interval => Entity as AmInterval;

        /// <summary>
        /// A new ScriptAmTask is created on each read, and it wraps all of the task's intervals
        /// again. Because it is created lazily, building an interval does not recurse into building
        /// its task.
        /// </summary>
        public ScriptAmTask Task => new ScriptAmTask(Interval.Task);

        public PythonList IntervalLoadCases { get; private set; }

        public PythonList ElementTypeExchangeItems { get; private set; }

        public PythonList ConstructionProcesses { get; private set; }

        /// <summary>
        /// The flags follow the same mapping as the lists: element-type exchange reads
        /// ConstructionProcess and construction processes read ConstructionDefinition.
        /// </summary>
        public bool EnabledElementTypeExchange => Interval.ConstructionProcess;

        public bool EnabledConstructionProcesses => Interval.ConstructionDefinition;

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Interval:");
            ret.Append(base.ToString());
            // The counts come from the model's collections, not from the cached lists.
            ret.FormatAppendLine("Interval load cases count: {0}", Interval.IntervalLoadCases.Count);
            ret.FormatAppendLine("Element type exchange items count: {0}", Interval.ConstructionProcesses.Count);
            ret.FormatAppendLine("Construction processes count: {0}", Interval.ConstructionDefinitions.Count);
            return ret.ToString();
        }
    }
}
