/*
 * Wraps an ElementType for scripting and copies the geometry entities it is assigned to into an
 * IronPython list of ScriptObject.Create wrappers. The list is fixed when the wrapper is built.
 * ToString prints its count and ids.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptElementType : ScriptObject
    {
        public ScriptElementType(ElementType elementType) : base(elementType)
        {
            AssignedGeometry = new PythonList();
            foreach (var geom in elementType.GeometryEntities)
            {
                AssignedGeometry.Add(ScriptObject.Create(geom));
            }
        }

        private ElementType ElementType => Entity as ElementType;

        public PythonList AssignedGeometry { get; private set; }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Element type:");
            ret.Append(base.ToString());
            // Ids are taken only from entries that are ScriptObject instances, so the count can
            // exceed the number of ids shown.
            ret.FormatAppendLine("Assigned geometry ({0}): {1}", AssignedGeometry.Count,
                AssignedGeometry.OfType<ScriptObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return ret.ToString();
        }
    }
}
