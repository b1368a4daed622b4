/*
 * Wraps an AmTask for scripting, building IronPython lists of interval and regression wrappers in
 * the constructor. Each interval wrapper in turn builds its own load-case and process lists, so
 * creating a task wrapper walks the task's whole interval tree. ToString prints the model's
 * collection sizes.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmTask : ScriptObject
    {
        public ScriptAmTask(AmTask task) : base(task)
        {
            Intervals = new PythonList();
            // These lists are snapshots. Intervals or regressions added to the task later appear
            // only in a new ScriptAmTask.
            foreach (var interval in Task.Intervals)
            {
                Intervals.Add(new ScriptAmInterval(interval));
            }

            Regressions = new PythonList();
            foreach (var regr in Task.Regressions)
            {
                Regressions.Add(new ScriptAmRegression(regr));
            }
        }

        private AmTask Task => Entity as AmTask;

        public PythonList Intervals { get; private set; }

        public PythonList Regressions { get; private set; }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Task:");
            ret.Append(base.ToString());
            ret.FormatAppendLine("Intervals count: {0}", Task.Intervals.Count);
            ret.FormatAppendLine("Regressions count: {0}", Task.Regressions.Count);
            return ret.ToString();
        }
    }
}
