/*
 * Builds a surface that stands for a group of internal surfaces bounded by macro-element curves.
 * Create makes a MacroElement CcSurfaceBrep owned by the new surface and uses the outer curves as
 * its edges, each in forward orientation. It averages the internal surfaces' centroids, then
 * creates mesh and BO data, and returns null if that step fails. Copies duplicate each internal
 * surface using the same hole setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using GShark.Enumerations;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcMacroElementSurface : CcSurface
    {
        // ##################################################################################################
        #region Create(s)
        public static CcMacroElementSurface Create(IEnumerable<CcMacroElementCurve> outerCurves, IEnumerable<CcSurface> internalSurfaces)
        {
            // Verify arguments
            if (internalSurfaces.Count() == 0)
                return null;

            // Create has already returned null if there are no internal surfaces. outerCurves is
            // not checked and may be empty.
            CcSurfaceBrep brep = new CcSurfaceBrep();
            brep.SurfaceBrepType = CcSurfaceBrepType.MacroElement;

            // Create instance of CcMacroElementSurface
            // and add it as the brep's owner
            CcMacroElementSurface macroElementSurface = new CcMacroElementSurface();
            macroElementSurface.InternalSurfaces = internalSurfaces.ToList();
            // The owner link is set before the boundary is built. The surface takes the brep
            // through its Brep property further below.
            brep.Owner = macroElementSurface;

            brep.OuterBoundary = new CcSurfaceBoundary();
            // OfType keeps each element that is a CcSimpleCurve and drops nulls, so every non-null
            // CcMacroElementCurve becomes an edge.
            brep.OuterBoundary.Edges = outerCurves.OfType<CcSimpleCurve>().ToList();
            // Adds one orientation per edge, all true, so both lists stay the same length and each
            // edge keeps its own direction.
            brep.OuterBoundary.EdgesOrientations = new List<bool>(brep.OuterBoundary.Edges.Count);
            foreach (var curve in brep.OuterBoundary.Edges)
            {
                brep.OuterBoundary.EdgesOrientations.Add(true);
            }
            brep.AddParent(macroElementSurface);

            // Compute centroid
            foreach (var surface in internalSurfaces)
            {
                brep.Centroid += surface.Centroid;
            }
            // The internal centroids, accumulated onto the brep's initial Centroid, are divided by
            // their count to give the average. The sequence is enumerated again to get that count.
            brep.Centroid /= internalSurfaces.Count();

            // The brep is attached before mesh creation, which is given only the surface object.
            macroElementSurface.Brep = brep;

            // Create mesh and BO data:
            // ------------------------
            if (!CreateMeshAndBOData(macroElementSurface, CcSurfaceType.MacroElement, nameof(Create)))
                return null;

            // IsValid is set only after mesh and BO data succeed. A failure above returns null and
            // leaves IsValid untouched.
            macroElementSurface.IsValid = true;

            return macroElementSurface;
        }
       
        #endregion

        // **************************************************************************************************
        #region Constructor(s)
        private CcMacroElementSurface()
            : base(CcGlobals.NewFaceId(), Array.Empty<CcGeometryBase>())
        { }
        /// <summary>
        /// Sets only the id and a list copy of subSurfaces; no brep, mesh or BO data is created.
        /// </summary>
        public CcMacroElementSurface(int id, IEnumerable<CcSurface> subSurfaces) : base(id, Array.Empty<CcGeometryBase>())
        {
            InternalSurfaces = subSurfaces.ToList();
        }
        /// <summary>
        /// Creates a deep copy of 'other'.
        /// </summary>
        /// <param name="other">The surface to copy from.</param>
        /// <param name="copyHoles">If true, internal surfaces are also copied and
        ///                                     If false, internal surfaces inherited from 'other' are not copied ("inner boundaries avoided").
        /// </param>
        private CcMacroElementSurface(CcMacroElementSurface other, bool copyHoles)
            : base(other, copyHoles)
        {
            // Each internal surface is duplicated with the same copyHoles value. A null list stays
            // null, and an entry is null wherever that surface's DuplicateSurface returns null.
            InternalSurfaces = other.InternalSurfaces?.Select(s => s.DuplicateSurface(copyHoles)).ToList();
        }
        #endregion

        // **************************************************************************************************
        #region Properties — public
        /// <summary>
        /// List of internal surfaces of this macro element.
        /// </summary>
        public List<CcSurface> InternalSurfaces { get; private set; }
        #endregion

        // **************************************************************************************************
        #region CcSurface overridden functions
        #region CcSurfaceType and class type related
        public override CcSurfaceType SurfaceType => CcSurfaceType.MacroElement;
        #endregion

        #region CcSurfaceBrepType and class brep type related
        public override T3dFaceType T3dFaceType => throw new NotImplementedException();

        public override bool IsQuad => throw new NotImplementedException();

        public override bool IsPlanarQuad => throw new NotImplementedException();
        #endregion

        #region Surface related functions
        /// <summary>
        /// An invalid surface returns null instead of a copy.
        /// </summary>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid)
                return null;

            return new CcMacroElementSurface(this, copyHoles);
        }

        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            throw new NotImplementedException();
        }

        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            throw new NotImplementedException();
        }

        internal override CcBrep CreateBrep()
        {
            throw new NotImplementedException();
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Validity related
        protected override bool GetIsValid()
        {
            throw new NotImplementedException();
        }

        protected override void ValidateObject()
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
