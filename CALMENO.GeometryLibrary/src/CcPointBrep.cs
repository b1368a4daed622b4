namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A point brep has no sub-elements; its centroid holds the point's location and its box has
    /// zero size.
    /// </summary>
    public class CcPointBrep : CcBrep
    {
        internal CcPointBrep()
        {
            // Empty because of DeserializePointBrep()
        }
        internal CcPointBrep(CcPoint owner)
            : base(owner)
        {
            Centroid = owner.Location;
            // A box built from one point has equal minimum and maximum corners.
            BoundingBox = new CcBoundingBox(Centroid); // In fact, 'Centroid' is the same as 'Location'
        }
        private CcPointBrep(CcPointBrep brep, CcGeometryBase newOwner)
            : base (brep, newOwner)
        {
        }

        // **************************************************************************************************
        #region Properties - public
        /// <summary>
        /// Owner of this brep;
        /// <para>i.e., the point having this brep</para>
        /// </summary>
        public CcPoint PointOwner { get => Owner as CcPoint; }
        #endregion

        // **************************************************************************************************
        #region Properties — public override
        public override bool IsValid => Centroid.IsValid;
        #endregion

        // **************************************************************************************************
        #region Method(s) - public 
        /// <summary>
        /// Creates a Deep-Copy of this brep.
        /// </summary>
        /// <param name="newParent">The new owner of this brep.</param>
        public override CcBrep Duplicate(CcGeometryBase newParent)
        {
            return new CcPointBrep(this, newParent);
        }
        #endregion

        // **************************************************************************************************
        #region Method(s) — internal or private
        internal override void AddParent(CcGeometryBase geometry)
        {
            // Nothing to do
        }
        internal override void RemoveParent(CcGeometryBase geometry)
        {
            // Nothing to do
        }
        // **************************************************************************************************
        /// <summary>
        /// Called when this brep is translated;
        /// </summary>
        /// <param name="translationVector">The translation vector.</param>
        internal override bool TranslateObject(CcVector3d translationVector)
        {
            if (!base.TranslateObject(translationVector))
                return false;

            // IsModified is set after every successful call, so later calls are skipped in the
            // base until SetResolved runs.
            IsModified = true;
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

            IsModified = true;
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

            IsModified = true;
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

            IsModified = true;
            return true;
        }
        #endregion
    }
}
