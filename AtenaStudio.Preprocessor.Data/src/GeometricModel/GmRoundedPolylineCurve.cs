/*
 * Sealed compound curve for the geometry library's rounded polylines. It adds typed access to the
 * library curve, cloning and a Link override. Unlike the poly and polyline variants, it declares
 * no Serialize wrapper or DeserializeFromProject of its own.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    [SerializeName("RoundedPolylineCurve")]
    [ClassDisplayString("Rounded polyline")]
    public sealed class GmRoundedPolylineCurve : GmCompoundCurve
    {
        private GmRoundedPolylineCurve()
        {
        }

        public GmRoundedPolylineCurve(CcRoundedPolylineCurve polyCurve, string name = null,
            AtenaStudio.Preprocessor.Commands.CommandStamp stamp = null, bool convertBrep = false)
            : base(polyCurve, name, stamp, convertBrep)
        {
        }

        public GmRoundedPolylineCurve(GmRoundedPolylineCurve polyCurve, CloneTypes cloneType)
            : base(polyCurve, cloneType) { }

        /// <summary>
        /// With CloneTypes.WithLinkIds, the clone records the source's segment ids for relinking on
        /// undo or redo.
        /// </summary>
        public override GmCurve CreateClone(CloneTypes cloneType)
        {
            return new GmRoundedPolylineCurve(this, cloneType);
        }

        /// <summary>
        /// Null when CcGeometry is missing or is a different library type.
        /// </summary>
        public CcRoundedPolylineCurve CcRoundedPolylineCurve => CcGeometry as CcRoundedPolylineCurve;

        public override string T3dString(bool useParams)
        {
            return null;
        }

        /// <summary>
        /// Runs the base linking, which on load rebuilds the library geometry including its rounded
        /// form, then refreshes properties using the same RBO check.
        /// </summary>
        public override void Link()
        {
            base.Link();

            UpdateProperties(RBO == null);
        }
    }
}
