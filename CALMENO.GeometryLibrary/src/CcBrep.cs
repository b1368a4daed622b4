namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// <para>Abstract class for a boundary representation, or Brep;</para>
    /// <para>it provides methods that must be implemented in the derived class;</para>
    /// <para>it also provides virtual methods to be used as common implementation.</para>
    /// </summary>
    public abstract class CcBrep
    {
        // **************************************************************************************************
        #region Property(ies) — public
        /// <summary>
        /// Gets whether this brep is valid or not.
        /// </summary>
        public abstract bool IsValid { get; }
        /// <summary>
        /// Gets the bounding box of this brep.
        /// </summary>
        public CcBoundingBox BoundingBox { get; internal set; } = CcBoundingBox.Unset;
        /// <summary>
        /// Gets a plane that is bestfitted to the surface of this brep.
        /// </summary>
        public CcPlane Plane { get; internal set; } = CcPlane.Unset;
        /// <summary>
        /// Get or sets whether this brep is collapsible (i.e., it could be combined with other breps) or not.
        /// Default value is true.
        /// </summary>
        public bool IsCollapsible { get; set; } = true;
        #endregion

        // **************************************************************************************************
        #region Constructor
        protected CcBrep()
        { }
        /// <summary>
        /// Basic constructor of this class
        /// </summary>
        /// <param name="owner">The geometric owner of this brep.</param>
        protected CcBrep(CcGeometryBase owner)
        {
            // Owner is assigned before any property is read, because ObjectType and derived
            // accessors go through Owner.
            Owner = owner;
        }
        /// <summary>
        /// Copy-constructor
        /// </summary>
        /// <param name="brep">The brep to copy from.</param>
        protected CcBrep(CcBrep brep, CcGeometryBase newOwner)
        {
            // Owner must be set before CopyPropertiesTo runs, since an override may read the
            // target's owner while copying.
            Owner = newOwner;

            // Copy the properties of 'brep' to 'this'
            brep.CopyPropertiesTo(this);
        }
        #endregion

        // **************************************************************************************************
        #region Properties — public
        /// <summary>
        /// The geometric owner of this brep
        /// </summary>
        public CcGeometryBase Owner { get; internal set; }
        /// <summary>
        /// The type of this brep, which is actually the type of its owner
        /// </summary>
        public CcObjectType ObjectType
        {
            // A brep without an owner reports Unknown instead of throwing, so ObjectType may be
            // read before linking.
            get => (Owner == null) ? CcObjectType.Unknown : Owner.ObjectType;
        }
        /// <summary>
        /// The position of the centroid point of this brep.
        /// </summary>
        public CcPoint3d Centroid { get; internal set; }
        /// <summary>
        /// Gets whether this brep is planar or not.
        /// </summary>
        public bool IsPlanar => Plane.IsValid;
        /// <summary>
        /// Gets whether this brep was moved or not.<para>Brep could be moved as a result of <see cref="TranslateObject"/> etc.</para>
        /// </summary>
        public bool IsModified { get; protected set; }
        #endregion

        // **************************************************************************************************
        #region Method(s) - public
        /// <summary>
        /// Copies the computed properties of this brep to 'target' if the geometric operation, like <see cref="RotateObject"/> etc., has been applied.
        /// </summary>
        /// <param name="brep">The brep where all the computed properties are copied to.</param>
        public virtual void CopyPropertiesTo(CcBrep brep)
        {
            // Only the computed values are copied; IsModified and IsCollapsible keep their
            // defaults on the target.
            brep.Centroid = Centroid;
            brep.Plane = Plane;
            brep.BoundingBox = BoundingBox;
        }
        /// <summary>
        /// Called when this brep is translated;
        /// </summary>
        /// <param name="translationVector">The translation vector.</param>
        internal virtual bool TranslateObject(CcVector3d translationVector)
        {
            // An invalid brep or vector leaves every property untouched and returns false, so
            // derived overrides can stop on the same result.
            if (!IsValid || !translationVector.IsValid)
                return false;

            // When IsModified is already true the cached centroid, plane and box are left as they
            // are until SetResolved clears the flag; the call still returns true.
            if (!IsModified)
            {
                // translate centroid
                CcPoint3d cent = Centroid;
                // Centroid is a value held by a property, so it is copied to a local, changed
                // there and assigned back; changing the property's value directly would only
                // change a temporary copy.
                cent.Translate(ref translationVector);
                Centroid = cent;

                // translate best-fit plane
                if (Plane.IsValid)
                {
                    // The plane is copied out, translated and stored back for the same reason as
                    // the centroid.
                    CcPlane trPlane = Plane;
                    trPlane.Translate(ref translationVector);
                    Plane = trPlane;
                }

                // translate BBox
                if (BoundingBox.IsValid)
                    BoundingBox = CcBoundingBox.Translate(BoundingBox, translationVector);
            }
            return true;
        }
        /// <summary>
        /// Called when this brep object scaled by 'scaleVector' from 'scaleCenter'.
        /// </summary>
        /// <param name="scaleCenter">Center of scaling.</param>
        /// <param name="scaleVector">Vector of scaling.</param>
        internal virtual bool ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            // Centre and vector are both checked, since a NaN in either would spread into every
            // scaled coordinate.
            if (!IsValid || !scaleCenter.IsValid || !scaleVector.IsValid)
                return false;

            // Same rule as translation: a brep that is already modified keeps its cached data.
            if (!IsModified)
            {
                // Scale centroid
                CcPoint3d centroid = Centroid;
                // The scale acts per axis, so a vector of (2, 2, 1) about the origin moves (1, 1,
                // 1) to (2, 2, 1).
                centroid.Scale(scaleCenter, scaleVector);
                Centroid = centroid;

                // Scale best-fit plane
                if (Plane.IsValid)
                {
                    CcPlane scaledPlane = Plane;
                    scaledPlane.Scale(scaleCenter, scaleVector);
                    Plane = scaledPlane;
                }

                // Scale BBox
                if (BoundingBox.IsValid)
                    BoundingBox = CcBoundingBox.Scale(BoundingBox, scaleCenter, scaleVector);
            }
            return true;
        }
        /// <summary>
        /// Called when this brep is rotated by angle θ [rad] around a line defined by an origin and a direction.
        /// </summary>
        /// <param name="angleRadians">θ [rad]</param>
        /// <param name="rotationAxis">The rotation axis.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        internal virtual bool RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            // The angle is checked with CcMath.IsValidDouble because a raw double has no IsValid
            // property.
            if (!IsValid || !CcMath.IsValidDouble(angleRadians) || !rotationAxis.IsValid || !rotationCenter.IsValid)
                return false;

            if (!IsModified)
            {
                // rotate centroid
                CcPoint3d center = Centroid;
                // The centroid turns about the line through rotationCenter along rotationAxis, not
                // about the world origin.
                center.Rotate(angleRadians, rotationAxis, rotationCenter);
                Centroid = center;

                // rotate best-fit plane
                if (Plane.IsValid)
                {
                    CcPlane rotatedPlane = Plane;
                    rotatedPlane.Rotate(angleRadians, rotationAxis, rotationCenter);
                    Plane = rotatedPlane;
                }

                // rotate BBox
                if (BoundingBox.IsValid)
                    BoundingBox = CcBoundingBox.Rotate(BoundingBox, angleRadians, rotationAxis, rotationCenter);
            }
            return true;
        }
        /// <summary>
        /// Called when this brep is transformed (translated, rotated and scaled at the same time)
        /// </summary>
        /// <param name="tMatrix">The transform matrix.</param>
        internal virtual bool TransformObject(ref CcTMatrix tMatrix)
        {
            if (!IsValid || !tMatrix.IsValid)
                return false;

            // A single matrix applies translation, rotation and scale together; a modified brep is
            // skipped just as in the other operations.
            if (!IsModified)
            {
                // transform centroid
                CcPoint3d cent = Centroid;
                cent.Transform(ref tMatrix);
                Centroid = cent;

                // transform best-fit plane
                if (Plane.IsValid)
                {
                    CcPlane trPlane = Plane;
                    trPlane.Transform(ref tMatrix);
                    Plane = trPlane;
                }

                // transform BBox
                if (BoundingBox.IsValid)
                    BoundingBox = CcBoundingBox.Transform(BoundingBox, ref tMatrix);
            }
            return true;
        }
        /// <summary>
        /// Sets flags indicating that this brep has been updated, and now it's resolved.
        /// <para>Called by CcMesher.</para>
        /// </summary>
        public virtual void SetResolved()
        {
            // Set property 'IsModified' to false, as is now reflected in its mesh
            IsModified = false;
            // Resolving also makes the brep collapsible again, even if a caller had set
            // IsCollapsible to false.
            IsCollapsible = true;
        }
        /// <summary>
        /// Set the `Owner` of 'this' brep to newOwner' if hasn't been set correctly
        /// </summary>
        /// <param name="newOwner"></param>
        public void SetOwnerIfInconsintencyExists(CcGeometryBase newOwner)
        {
            // Owner is replaced only when there is no current owner or it no longer points back to
            // this brep, and the new one does, so a correct link is never overwritten.
            if ((Owner == null || !ReferenceEquals(Owner.Brep, this)) && ReferenceEquals(newOwner.Brep, this))
                Owner = newOwner;
        }
        #endregion

        // **************************************************************************************************
        #region Method(s) — public, abstract
        /// <summary>
        /// Creates a Deep-Copy of this brep.
        /// </summary>
        /// <param name="newParent">The new owner of this brep.</param>
        public abstract CcBrep Duplicate(CcGeometryBase newParent);
        #endregion

        // **************************************************************************************************
        #region Method(s) — internal or private, abstract
        /// <summary>
        /// Add a CcGeometryBase object to have this brep
        /// </summary>
        internal abstract void AddParent(CcGeometryBase geometry);
        /// <summary>
        /// Remove a CcGeometryBase object from a collection that have this brep
        /// </summary>
        internal abstract void RemoveParent(CcGeometryBase geometry);
        #endregion 
    }
}
