using System.Collections.Generic;
using System.Diagnostics;

namespace CALMENO.GeometryLibrary
{
    public abstract class CcProfile : CcGeometryBase
    {
        // Profile fields
        #region Private Fields

        public virtual CcPlane Position { get; set; } = CcPlane.WorldXY;
        #endregion Private Fields

        // Profile constructors
        #region Constructors

        protected CcProfile()
        {
            IsValid = true;
        }

        protected CcProfile(CcProfileResultingType resultingType)
        {
            IsValid = true;
            ResultingType = resultingType;
        }

        protected CcProfile(CcProfileResultingType resultingType, string name)
        {
            IsValid = true;
            ResultingType = resultingType;
            Name = name;
        }
        #endregion Constructors

        // Profile properties
        #region Public Properties

        public string Name { get; set; }
        // Name of the profile. This should be used only for searching purposes, and should not be used for programmatic processing. It can be empty.
        public virtual CcProfileResultingType ResultingType { get; set; }
        // Resulting type when multiple profiles are created. If the result type is a profile, the curve does not need to be projected to create the surface. 
        public virtual bool IsPolygonal { get { return false; } }
        // polygonal - True if the profile can be represented without use of radiuses.
        public abstract CcProfileType ProfileType { get; }

        #endregion Public Properties

        // Profile properties / Overrides
        #region Public Properties / Overrides

        public override bool Is2d { get { return true; } }
        /// <summary>
        /// A profile is a two-dimensional definition with no placement in the model, so it has no
        /// bounding box, centroid or parents of its own.
        /// </summary>
        public override CcBoundingBox BoundingBox { get { return CcBoundingBox.Unset; } }
        public override CcPoint3d Centroid { get { return CcPoint3d.Unset; } }
        public override bool IsShared { get { return false; } }
        public override CcObjectType ObjectType { get { return CcObjectType.Profile; } }
        public override IReadOnlyCollection<CcGeometryBase> Parents { get { return null; } }

        // A profile is a definition only: it has no brep or bounding box of its own, and its
        // validity is the IsValid flag its constructor or properties give.
        public override CcBoundingBox GetBoundingBox(bool accurate) { return CcBoundingBox.Unset; }
        internal override CcBrep CreateBrep() { return null; }
        public override bool UpdateBrep(CcBrep brep) { return false; }
        protected override bool GetIsValid() { return IsValid; }
        protected override void ValidateObject()
        {
            if (!IsValid)
                CcMessageLog.AddError("Profile " + ProfileType + " is not valid");
        }

        #endregion Public Properties / Overrides

        // Profile internal methods
        #region Internal Methods

        protected CcPlane GetDerivedPlane(CcPlane transPlane)
        {
            // If either plane is invalid the result is Unset, which also makes the derived profile
            // invalid.
            if (!Position.IsValid || !transPlane.IsValid)
                return CcPlane.Unset;

            var p = Position;

            // When the target plane faces down the copy is reversed, so the derived section keeps
            // its orientation as seen from the target.
            if (transPlane.ZAxis == -CcVector3d.ZAxis)
                p.Reverse();
            // The signed angle in world XY between the current and target X axes turns the copy
            // about Z, then the origin shift carries it onto the target origin.
            double angle = CcVector3d.Angle(Position.XAxis, transPlane.XAxis, CcPlane.WorldXY, true);

            if (angle != 0)
                p.Rotate(angle, CcVector3d.ZAxis);

            CcVector3d translation = transPlane.Origin - Position.Origin;
            p.Translate(ref translation);
            return p;
        }

        internal abstract CcProfile CreateDerived(CcPlane plane, double scale);

        /// <summary>
        /// Curve form of the profile placed by <paramref name="placement"/>. Only open profiles
        /// (a centre line) have one; the others give null.
        /// </summary>
        public virtual CcCurve CreateCurve(CcLocalPlacement placement) => null;

        /// <summary>
        /// Curve form of the profile transformed by <paramref name="tMatrix"/>. Only open
        /// profiles (a centre line) have one; the others give null.
        /// </summary>
        public virtual CcCurve CreateCurve(ref CcTMatrix tMatrix) => null;

        public abstract CcSurface CreateSurface(CcLocalPlacement placement, out string errors);

        public abstract CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors);

        protected CcSurface CreatePolygonalSurface(CcPolygon polygon, CcPlane profilePlane, out string errors)
        {
            errors = string.Empty;
            // Gives back the surface with the profile plane already set. On failure it returns
            // null and errors holds the batch details.
            if (polygon.IsValid)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcPolygonalSurface surface = CcPolygonalSurface.Create(polygon);
                CcMessageLog.EndBatch();
                if (surface != null)
                {
                    surface.ProfilePlane = profilePlane;
                    return surface;
                }
                string err = CcMessageLog.BatchErrorDetails();
                errors += System.Environment.NewLine + err;
                if (Debugger.IsAttached)
                    Debugger.Break();

            }
            if (Debugger.IsAttached)
                Debugger.Break();
            return null;
        }

        #endregion Internal Methods
    }
}
