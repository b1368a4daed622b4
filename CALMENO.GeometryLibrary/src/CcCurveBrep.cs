using System.Collections.Generic;



namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// The end vertices are not held here; both accessors pass through CurveOwner, so the brep
    /// needs a curve owner before any vertex is read or set.
    /// </summary>
    public sealed class CcCurveBrep : CcBrep
    {
        internal CcCurveBrep()
        { }
        internal CcCurveBrep(CcCurve owner)
        {
            // This sets Owner directly instead of calling the base constructor that takes an
            // owner; the effect is the same.
            Owner = owner;
        }
        private CcCurveBrep(CcCurveBrep brep, CcGeometryBase newParent)
            : base(brep, newParent)
        {
            // Copy VertexAtStart from 'brep'
            VertexAtStart = brep.VertexAtStart.DuplicatePoint();

            // Copy VertexAtEnd from 'brep' (retrieved by invoking property 'VertexAtEnd' for the case VertexStart==VertexEnd) 
            VertexAtEnd = (!ReferenceEquals(brep.VertexAtStart, brep.VertexAtEnd)) ? 
                brep.VertexAtEnd.DuplicatePoint() : 
                VertexAtStart;

            // Each end-point should add its owner 'curve' to its collection of parents
            AddParent(newParent);
        }

        /// <summary>
        /// Curve-owner of this brep.
        /// </summary>
        public CcCurve CurveOwner => Owner as CcCurve;
        /// <summary>
        /// Get the length of the underlying curve.
        /// </summary>
        public double Length { get; internal set; } = double.NaN;
        /// <summary>
        /// Gets the centroid tangent.
        /// </summary>
        public CcVector3d TangentAtCentroid { get; internal set; } = CcVector3d.Unset;
        /// <summary>
        /// The start-point of this brep.
        /// </summary>
        public CcPoint VertexAtStart
        {
            get => CurveOwner.VertexAtStart;
            set => CurveOwner.VertexAtStart = value;
        }
        /// <summary>
        /// The end-point of this brep.
        /// </summary>
        public CcPoint VertexAtEnd
        {
            get => CurveOwner.VertexAtEnd;
            set => CurveOwner.VertexAtEnd = value;
        }

        // **************************************************************************************************
        #region Property(ies) — override
        /// <summary>
        /// Gets whether this brep is valid or not.
        /// </summary>
        public override bool IsValid => VertexAtStart != null && VertexAtEnd != null && VertexAtStart.IsValid && VertexAtEnd.IsValid;
        #endregion

        // **************************************************************************************************
        #region Method(s) - public
        /// <summary>
        /// Gets all the points of this brep which are here the start and end points
        /// </summary>       
        public HashSet<CcPoint> GetAllPoints()
        {
            // For a closed curve both vertices are the same object, so the set then holds only one
            // point.
            return new HashSet<CcPoint> { VertexAtStart, VertexAtEnd };
        }
        #endregion

        // **************************************************************************************************
        #region Method(s) — internal or private
        // Each end-point owns 'curve' object as one of its parents
        internal override void AddParent(CcGeometryBase parentCurve)
        {
            // For a closed curve the same point receives the parent twice.
            VertexAtStart.AddParent(parentCurve);
            VertexAtEnd.AddParent(parentCurve);
        }
        internal override void RemoveParent(CcGeometryBase parentCurve)
        {
            VertexAtStart.RemoveParent(parentCurve);
            VertexAtEnd.RemoveParent(parentCurve);
        }
        // **************************************************************************************************
        /// <summary>
        /// Called when this brep is translated;
        /// </summary>
        /// <param name="translationVector">The translation vector.</param>
        internal override bool TranslateObject(CcVector3d translationVector)
        {
            // Validity is checked in the base, and the base also moves the cached centroid, plane
            // and box before the vertices are moved here.
            if (!base.TranslateObject(translationVector))
                return false;

            // Vertices move only once per resolve cycle, and IsModified is then set so that a
            // later call does not move them again.
            if (!IsModified)
            {
                // When the start and end are the same object, that point is translated twice by
                // this pair of calls.
                VertexAtStart.Translate(translationVector);
                VertexAtEnd.Translate(translationVector);
                IsModified = true;
            }
            return true;
        }
        /// <summary>
        /// Called when this brep object scaled by 'scaleVector' from 'scaleCenter'.
        /// </summary>
        /// <param name="scaleCenter">Center of scaling.</param>
        /// <param name="scaleVector">Vector of scaling.</param>
        internal override bool ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (!base.ScaleObject(scaleCenter, scaleVector))
                return false;

            if (!IsModified)
            {
                // When the start and end are the same object, that point is scaled twice by this
                // pair of calls.
                VertexAtStart.Scale(scaleCenter, scaleVector);
                VertexAtEnd.Scale(scaleCenter, scaleVector);
                IsModified = true;
            }
            return true;
        }
        /// <summary>
        /// Called when this brep is rotated by angle θ [rad] around a line defined by an origin and a direction.
        /// </summary>
        /// <param name="angleRadians">θ [rad]</param>
        /// <param name="rotationAxis">The rotation axis.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        internal override bool RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!base.RotateObject(angleRadians, rotationAxis, rotationCenter))
                return false;

            if (!IsModified)
            {
                // When the start and end are the same object, that point is rotated twice by this
                // pair of calls.
                VertexAtStart.Rotate(angleRadians, rotationAxis, rotationCenter);
                VertexAtEnd.Rotate(angleRadians, rotationAxis, rotationCenter);
                IsModified = true;
            }
            return true;
        }
        /// <summary>
        /// Called when this brep is transformed (translated, rotated and scaled at the same time)
        /// </summary>
        /// <param name="tMatrix">The transform matrix.</param>
        internal override bool TransformObject(ref CcTMatrix tMatrix)
        {
            if (!base.TransformObject(ref tMatrix))
                return false;

            if (!IsModified)
            {
                // When the start and end are the same object, that point is transformed twice by
                // this pair of calls.
                VertexAtStart.Transform(ref tMatrix);
                VertexAtEnd.Transform(ref tMatrix);
                IsModified = true;
            }
            return true;
        }
        #endregion

        // **************************************************************************************************
        #region Method(s) — override
        /// <summary>
        /// Sets flags indicating that this brep has been updated, and now it's resolved.
        /// <para>Called by CcMesher.</para>
        /// </summary>
        public override void SetResolved()
        {
            // The end points carry breps of their own, so each is cleared here as well; otherwise
            // the vertices would stay modified after the curve resolves.
            base.SetResolved();
            // Make sure that points of this brep are also resolved
            VertexAtStart.Brep.SetResolved();
            VertexAtEnd.Brep.SetResolved();
        }
        /// <summary>
        /// Creates a deep-copy of this curve-brep.
        /// </summary>
        /// <param name="newParent">The curve that has the copied brep wants to have it as its brep</param>
        public override CcBrep Duplicate(CcGeometryBase newParent)
        {
            return new CcCurveBrep(this, newParent);
        }

        public override void CopyPropertiesTo(CcBrep brep)
        {
            base.CopyPropertiesTo(brep);

            // For any curve-type brep:          
            if (brep is CcCurveBrep targetBrep)
            {
                targetBrep.Length = this.Length;
                targetBrep.TangentAtCentroid = this.TangentAtCentroid;
            }
        }
        #endregion
    }
}
