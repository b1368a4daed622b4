/*
 * Holds the editable placement of a parametrized profile: its origin, its rotation angle in
 * degrees and its resulting type. The values are copied from the profile once, in the constructor.
 * Later edits go through `SetProperty`, which notifies bindings.
 */
using System;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Profiles;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public abstract class ParametrizedProfileViewModel : SettingsObject
    {
        protected ParametrizedProfile _profile;
        private CcProfileResultingType _resultingType;
        private double _originX;
        private double _originY;
        private double _angleDegrees;

        protected ParametrizedProfileViewModel()
        { }

        /// <summary>
        /// Copies identity fields and the origin and angle (degrees) of the profile's position. A
        /// null profile throws on the name read.
        /// </summary>
        protected ParametrizedProfileViewModel(ParametrizedProfile profile)
        {
            // The fields are assigned directly rather than through the properties, so loading the
            // values raises no change notifications.
            Profile = profile;
            Name = profile.Name;
            ProfileType = profile.ProfileType;
            _resultingType = profile.ResultingType;
            var position = profile.ProfileDef.Position;
            _originX = position.OriginX;
            _originY = position.OriginY;
            // The angle is the direction of the position's X axis; for example, an axis of (0, 1)
            // gives Atan2(1, 0) = π/2, which is 90 degrees.
            _angleDegrees = Math.Atan2(position.XAxis.Y, position.XAxis.X) * 180.0 / Math.PI;
        }

        public ParametrizedProfile Profile { get; set; }
        public string Name { get; set; }
        public CcProfileType ProfileType { get; set; }
        public CcProfileResultingType ResultingType { get => _resultingType; set => SetProperty(ref _resultingType, value); }
        public double OriginX { get => _originX; set => SetProperty(ref _originX, value); }
        public double OriginY { get => _originY; set => SetProperty(ref _originY, value); }
        public double AngleDegrees { get => _angleDegrees; set => SetProperty(ref _angleDegrees, value); }
    }
}
