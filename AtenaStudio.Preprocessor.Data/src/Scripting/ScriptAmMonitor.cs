/*
 * Wraps an AmMonitor for scripting, with its assigned geometry copied once into an IronPython list
 * of wrappers made by ScriptObject.Create. Later changes to the monitor's geometry are not
 * reflected. ToString lists the count and ids.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmMonitor : ScriptObject
    {
        public ScriptAmMonitor(AmMonitor monitor) : base(monitor)
        {
            AssignedGeometry = new PythonList();
            foreach (var geom in monitor.AssignedGeometry)
            {
                AssignedGeometry.Add(ScriptObject.Create(geom));
            }
        }

        private AmMonitor Monitor => Entity as AmMonitor;

        public PythonList AssignedGeometry { get; private set; }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Monitor:");
            ret.Append(base.ToString());
            // Entries that are not ScriptObject instances count toward the total but add no id.
            ret.FormatAppendLine("Assigned geometry ({0}): {1}", AssignedGeometry.Count,
                AssignedGeometry.OfType<ScriptObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return ret.ToString();
        }
    }
}
