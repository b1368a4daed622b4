using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Profile with holes defined by many polycurves.
    /// </summary>
    public sealed class CcArbitraryProfileWithVoids : CcArbitraryClosedProfile
    {
        public CcArbitraryProfileWithVoids(CcProfileResultingType resultingType, string name = null) :
            base(resultingType, name)
        { }

        /// <summary>
        /// Creates a new profile using list of points as outer polygon, and rest of points for each hole.
        /// Points are modified to have closed polylines.
        /// </summary>
        public static CcArbitraryProfileWithVoids Create(CcProfileResultingType resultingType, IEnumerable<CcPoint3d> outerPoints, List<List<CcSimpleCurve>> allHolesCurves, string name = null)
        {
            if (outerPoints is null) { System.Diagnostics.Debugger.Break(); return null; }
            if (allHolesCurves is null) { System.Diagnostics.Debugger.Break(); return null; }

            var list = new List<List<CcSimpleCurve>>();
            foreach (var cs in allHolesCurves)
            {
                // Hole lists that CreateBoundaryCurves rejects are dropped silently, so the
                // profile can end up with fewer holes than were given.
                List<CcSimpleCurve> l = CreateBoundaryCurves(cs);  //Checks closed
                if (l != null) list.Add(l);
            }

            return new CcArbitraryProfileWithVoids(resultingType, name)
            {
                OuterPoints = CreateOuterPolygon(outerPoints),
                HolesCurves = list
            };
        }

        /// <summary>
        /// <para>Creates a new profile using list of points as outer polygon, and rest of points for each hole.</para>
        /// <para>Points are modified to have closed polylines.</para>
        /// </summary>
        public static CcArbitraryProfileWithVoids Create(CcProfileResultingType resultingType, IEnumerable<CcSimpleCurve> outerCurves, List<List<CcSimpleCurve>> allHolesCurves, string name = null)
        {
            if (outerCurves is null) { System.Diagnostics.Debugger.Break(); return null; }
            if (allHolesCurves is null) { System.Diagnostics.Debugger.Break(); return null; }

            List<CcSimpleCurve> outer = CreateBoundaryCurves(outerCurves);  //Checks closed

            var list = new List<List<CcSimpleCurve>>();
            foreach (var cs in allHolesCurves)
            {
                List<CcSimpleCurve> l = CreateBoundaryCurves(cs);  //Checks closed
                if (l != null) list.Add(l);
            }

            if (outer != null)
            {
                var newProfile = new CcArbitraryProfileWithVoids(resultingType, name) { OuterCurves = outer };
                // Collects the invalid curves; OuterCurvesAreValid is true only when there are
                // none.
                var validResult = outer.Where(c => !c.IsValid);  //Validity already updated.
                newProfile.OuterCurvesAreValid = !validResult.Any();
                newProfile.HolesCurves = list;
                return newProfile;
            }
            else
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        public override CcProfileType ProfileType { get { return CcProfileType.ArbitraryClosedWithVoids; } }

        /// <summary>
        /// Curves defining each one of the internal holes starting and ending in the same point.
        /// Each one of this curve lists result in a closed polyline.
        /// </summary>
        public List<List<CcSimpleCurve>> HolesCurves { get; set; }

        #region Public methods

        /// <summary>
        /// Creates a surface to be associated to a building element. Locates the surface using the placement.
        /// <para>Kernel method.</para>
        /// </summary>
        /// <param name="placement">Placement of the surface.</param>
        /// <param name="errors">Errors on creating surface</param>
        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            errors = string.Empty;

            if (!IsValid) return null;

            CcTMatrix tMatrix = placement.ToTMatrix();
            return CreateSurface(ref tMatrix, out errors);
        }

        /// <summary>
        /// Creates a surface to be associated to a building element. Locates the surface using the transformation matrix.
        /// It can not be used over a profile defined by : Points, polyline2d, circleCurve
        /// <para>Kernel method.</para>
        /// </summary>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            if (!IsValid) return null;

            // The outer surface is built by the base class. It can be null, and then null is
            // returned with the errors.
            CcSurface newSurface = base.CreateSurface(ref tMatrix, out errors);
            if (newSurface == null) return null;

            if ((HolesCurves != null) && (HolesCurves.Any()))
            {
                foreach (var holeCurves in HolesCurves)
                {
                    // Each hole is built inside an errors-only log batch, so its failure details
                    // can be added to errors.
                    CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                    CcSurface holeSurface = CcSurfaceCreator.Create(holeCurves);
                    CcMessageLog.EndBatch();
                    if (holeSurface == null)
                    {
                        var msg = CcMessageLog.BatchErrorDetails();
                        errors += Environment.NewLine + msg;
                        if (System.Diagnostics.Debugger.IsAttached)
                            System.Diagnostics.Debugger.Break();
                        // A hole that cannot be built is skipped with its errors noted, and the
                        // surface is still returned.
                        continue;
                    }
                    // Each hole gets the same placement as the outer surface, so both lie in the
                    // same plane.
                    if (tMatrix != CcTMatrix.Identity)
                    {
                        if (tMatrix.IsPureTranslation)
                        {
                            CcVector3d v = tMatrix.TranslationVector;
                            holeSurface.Translate(v);
                        }
                        else holeSurface.Transform(ref tMatrix);
                    }

                    //Hole added
                    CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                    bool logicHole = newSurface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All);
                    CcMessageLog.EndBatch();
                    // A hole that fails to attach, or that logs errors while attaching, aborts the
                    // whole surface and returns null.
                    if ((!logicHole) || (CcMessageLog.BatchHasErrors))
                    {
                        var msg = CcMessageLog.BatchErrorDetails();
                        errors += Environment.NewLine + msg;
                        if (System.Diagnostics.Debugger.IsAttached)
                            System.Diagnostics.Debugger.Break();
                        return null;
                    }
                }
            }

            return newSurface;
        }

        #endregion Public methods
    }
}
