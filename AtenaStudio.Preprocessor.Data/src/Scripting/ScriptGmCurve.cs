/*
 * Wraps a GmCurve for scripting and wraps its start and end points once in the constructor. The id
 * properties and ToString read those cached point wrappers. The summary also lists the ids of the
 * parents taken from the ScriptGmObject base.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmCurve : ScriptGmObject
    {
        public ScriptGmCurve(GmCurve curve) : base(curve)
        {
            // The points are wrapped when the curve wrapper is built. If the model curve's
            // endpoints are reassigned later, these wrappers still hold the old points.
            StartPoint = new ScriptGmPoint(curve.StartPoint);
            EndPoint = new ScriptGmPoint(curve.EndPoint);
        }

        private GmCurve Curve => Entity as GmCurve;

        public ScriptGmPoint StartPoint { get; private set; }

        public ScriptGmPoint EndPoint { get; private set; }

        /// <summary>
        /// Reads the id from the cached point wrapper, not from the model curve.
        /// </summary>
        public int StartPointId => StartPoint.Id;

        public int EndPointId => EndPoint.Id;

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Curve:");
            ret.Append(base.ToString());
            ret.FormatAppendLine("Start point: {0}", StartPoint.Id);
            ret.FormatAppendLine("End point: {0}", EndPoint.Id);
            // Parents comes from the base class. Only entries that are ScriptGmObject instances
            // contribute ids, while the count includes every entry.
            ret.FormatAppendLine("Parents ({0}): {1}", Parents.Count, Parents.OfType<ScriptGmObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return ret.ToString();
        }
    }
}
