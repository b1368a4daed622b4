/*
 * Wraps an AmConstructionProcess for scripting and copies the geometry from its Geometry
 * collection into an IronPython list when the wrapper is built. ToString reports the entry count
 * and the ids of the wrapped entities.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmConstructionProcess : ScriptObject
    {
        public ScriptAmConstructionProcess(AmConstructionProcess process) : base(process)
        {
            AssignedGeometry = new PythonList();
            // The list is filled once, so geometry added to or removed from the process afterwards
            // does not show in AssignedGeometry.
            foreach (var geom in process.Geometry)
            {
                AssignedGeometry.Add(ScriptObject.Create(geom));
            }
        }

        private AmConstructionProcess Process => Entity as AmConstructionProcess;

        public PythonList AssignedGeometry { get; private set; }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Construction process:");
            ret.Append(base.ToString());
            // Ids come only from entries that are ScriptObject instances, so the id list can be
            // shorter than the count printed before it.
            ret.FormatAppendLine("Assigned geometry ({0}): {1}", AssignedGeometry.Count,
                AssignedGeometry.OfType<ScriptObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return ret.ToString();
        }
    }
}
