/*
 * Wraps FEMeshParams for scripting, turning its geometry entities into an IronPython list of
 * wrappers through ScriptObject.Create. The list is built once in the constructor, so it does not
 * follow later changes to the parameters' geometry.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptFEMeshParams : ScriptObject
    {
        public ScriptFEMeshParams(FEMeshParams feMeshParams) : base(feMeshParams)
        {
            AssignedGeometry = new PythonList();
            foreach (var geom in feMeshParams.GeometryEntities)
            {
                AssignedGeometry.Add(ScriptObject.Create(geom));
            }
        }

        private FEMeshParams Parameters => Entity as FEMeshParams;

        public PythonList AssignedGeometry { get; private set; }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("FE mesh params:");
            ret.Append(base.ToString());
            // The count includes every entry, while OfType keeps only ScriptObject entries for the
            // id list.
            ret.FormatAppendLine("Assigned geometry ({0}): {1}", AssignedGeometry.Count,
                AssignedGeometry.OfType<ScriptObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return ret.ToString();
        }
    }
}
