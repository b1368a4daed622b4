/*
 * Wraps a profile that the parent builds through CreateDerived with a plane and a scale. Validity,
 * resulting type and surface creation are all forwarded to that built profile, and deriving again
 * from this wrapper throws NotSupportedException.
 */
using System;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Uses a parent profile providing scaling of it.
    /// Usefull for structural members definition.
    /// </summary>
    public sealed class CcDerivedProfile : CcProfile
    {
        #region Constructors

        public CcDerivedProfile(CcProfile parentProfile, CcPlane plane, double scale, string name)
        {
            // The parent is asked only once, here; every property afterwards reads this result,
            // not the parent.
            DerivedProfile = parentProfile.CreateDerived(plane, scale);
            Name = name;
        }

        #endregion Constructors

        #region Properties

        public CcProfile DerivedProfile { get; private set; }

        public override CcProfileResultingType ResultingType
        {
            get { return DerivedProfile.ResultingType; }
        }

        public override CcProfileType ProfileType
        {
            get { return CcProfileType.Derived; }
        }

        public override bool IsValid
        {
            get { return DerivedProfile.IsValid; }
        }

        #endregion Properties

        #region Public methods

        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            throw new NotSupportedException();
        }

        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            // The placement is turned into a matrix and routed through the matrix overload, so
            // both paths end in the same forwarded call.
            CcTMatrix tMatrix = placement.ToTMatrix();
            return CreateSurface(ref tMatrix, out errors);
        }

        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            return DerivedProfile.CreateSurface(ref tMatrix, out errors);
        }

        #endregion Public methods
    }
}
