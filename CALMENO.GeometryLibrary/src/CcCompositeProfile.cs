/*
 * Groups several profiles into one section. It counts as valid only with at least two members,
 * each non-null and valid. CreateSurfaces asks every member for its own surface under the same
 * matrix, while the single-surface and derivation overrides throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Composite profile. Usefull for structural members.
    /// </summary>
    public sealed class CcCompositeProfile : CcProfile
    {
        public CcCompositeProfile(IEnumerable<CcProfile> profiles, string name)
        {
            // The sequence is copied into a new list, so later changes to the caller's collection
            // don't reach this profile.
            Profiles = profiles.ToList();
            Name = name;
        }

        public List<CcProfile> Profiles { get; private set; }

        public override CcProfileType ProfileType
        {
            get { return CcProfileType.Composite; }
        }

        public override CcProfileResultingType ResultingType
        {
            // Returns the first profile's type when valid, otherwise Area. The getter assigns ResultingType, which has no setter here, so
            // that assignment depends on a setter in the base class.
            get { if (IsValid) { ResultingType = Profiles[0].ResultingType; return Profiles[0].ResultingType; } return CcProfileResultingType.Area; }  //All profiles should have the same resulting value.
        }

        public override bool IsValid
        {
            get
            {
                // A single profile is rejected as well: one member gives Count 1 and returns
                // false.
                if ((Profiles == null) || (Profiles.Count < 2)) return false;
                foreach (CcProfile profile in Profiles)
                {
                    if ((profile == null) || (!profile.IsValid)) return false;
                }
                return true;
            }
        }

        public List<CcSurface> CreateSurfaces(CcLocalPlacement placement, out string errors)
        {
            CcTMatrix tMatrix = placement.ToTMatrix();
            return CreateSurfaces(ref tMatrix, out errors);
        }

        public List<CcSurface> CreateSurfaces(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            var srfs = new List<CcSurface>();
            foreach (var profile in Profiles)
            {
                // Each call overwrites errors, so only the last member's message remains. A member
                // that fails adds a null entry, so the list always has as many items as Profiles.
                srfs.Add(profile.CreateSurface(ref tMatrix, out errors));
            }
            return srfs;
        }

        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            throw new NotSupportedException();
        }

        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            throw new NotSupportedException();
        }

        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            throw new NotSupportedException();
        }
    }
}
