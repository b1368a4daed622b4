/*
 * Creates parametrized cross-section profiles, either through the modal profile dialog or from a
 * parsed script line, and records each added profile as a script. DoExecute sends an
 * EntityDataTypes value or null to CreateNewProfile. That method builds a circle view model and
 * preview, shows the dialog, and on OK turns the view model into a profile through CreateProfile
 * and CreateCircleProfile. A Profile parameter, as produced by TryParseScript, is added directly
 * under the script's stamp. ScriptBody and TryParseProfile mirror each other over the same seven
 * arguments and are internal static, so they can be used without the singleton. The view model and
 * preview hold per-run state that EndCommand clears.
 */
using System;
using System.Windows.Controls;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that opens the profile dialog for a chosen profile type and adds the
    /// profile on OK ("profile" in scripts).
    /// </summary>
    public sealed class ProfileCreateCommand : UndoableCommand, IScriptable
    {
        private static readonly ProfileCreateCommand _instance;

        /// <summary>
        /// Dialog state of the current run; it is set only for circle profiles and reset in
        /// EndCommand.
        /// </summary>
        private ParametrizedProfileViewModel _viewModel;

        private ProfilePreviewGLControl _previewControl;

        static ProfileCreateCommand()
        {
            _instance = new ProfileCreateCommand();
        }

        public static ProfileCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ProfileCreateCommand()
            : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Both the explicit profile values and any other EntityDataTypes value go through
            // GetProfileFromEntityDataType; unmapped values become Circle.
            if (parameter is EntityDataTypes entityDataType)
            {
                // Create a new profile
                CcProfileType profileType = GetProfileFromEntityDataType(entityDataType);
                CreateNewProfile(profileType);
            }
            else if (parameter == null)
            {
                // The "profile" keyword: the dialog of the default profile type.
                CreateNewProfile(GetProfileFromEntityDataType(EntityDataTypes.Profile));
            }
            else if (parameter is Profile profile)
            {
                // Script: the parsed profile is added under the script's stamp.
                AddProfile(profile, ActiveState.StampOfScriptExecuteCommand);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Drops the view model and preview so the next execution starts with fresh ones.
        /// </summary>
        protected override void EndCommand()
        {
            // After this the next CreateNewProfile starts with null fields, so a non-circle type
            // is not shown with a circle view model left over from an earlier run.
            base.EndCommand();

            _viewModel = null;
            _previewControl = null;
        }

        public override Boolean CanExecute(Object parameter)
        {
            return base.CanExecute(parameter);
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo covers the geometric collections as well as Profiles, and the view is redrawn
            // afterwards.
            this.UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, 
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Profiles);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            this.RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, 
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Profiles);
            RaiseForceToRedraw();
        }

        public String ToScript(Object parameter)
        {
            if (parameter is Profile profile)
            {
                return ScriptManager.CreateScript(GetType().Name, ScriptBody(profile));
            }
            throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }

        /// <summary>
        /// Arguments: type, name, resultingType, radius, originX, originY, angle.
        /// </summary>
        public Boolean TryParseScript(Object[] args, out Object result)
        {
            result = null;
            if (!TryParseProfile(args, 0, out ParametrizedProfile profile))
                return false;
            result = profile;
            return true;
        }

        /// <summary>
        /// Script arguments of a profile, in the order TryParseProfile reads them.
        /// </summary>
        internal static string ScriptBody(Profile profile)
        {
            var position = profile.ProfileDef.Position;
            // The rotation angle is recovered in degrees from the plane's X axis: an axis (0, 1)
            // gives Atan2(1, 0) = 90. CreateCircleProfile builds that axis from the same angle, so
            // the value survives a write and parse.
            double angle = Math.Atan2(position.XAxis.Y, position.XAxis.X) * 180.0 / Math.PI;
            // Definitions that are not circles have no radius here and are written with 0.
            double radius = (profile.ProfileDef as CcCircleProfile)?.Radius ?? 0.0;
            return ConvertHelper.ToStringSeparatedByComma(
                new object[] { profile.ProfileType, profile.Name, profile.ResultingType, radius, position.OriginX, position.OriginY, angle },
                new[] { "type", "name", "resultingType", "radius", "originX", "originY", "angle" });
        }

        /// <summary>
        /// Builds a profile from the script arguments starting at the given index. Only circle
        /// profiles have parameters here.
        /// </summary>
        internal static bool TryParseProfile(Object[] args, int start, out ParametrizedProfile profile)
        {
            profile = null;
            // Seven slots are needed from start on, so with start 0 there must be at least seven
            // arguments. A null type, an unparsable type or any type other than Circle rejects the
            // line.
            if (args.Length < start + 7 || args[start] == null)
                return false;
            if (!ParserHelper.TryParse(args[start].ToString(), out CcProfileType type) || type != CcProfileType.Circle)
                return false;
            // A null name is allowed and passed on as null.
            string name = args[start + 1]?.ToString();
            if (args[start + 2] == null || !ParserHelper.TryParse(args[start + 2].ToString(), out CcProfileResultingType resultingType))
                return false;
            var values = new double[4];
            // Slots start+3 to start+6 are radius, originX, originY and the angle in degrees, in
            // the order ScriptBody writes them; any null or unparsable number fails the parse.
            for (int i = 0; i < 4; i++)
            {
                if (args[start + 3 + i] == null || !ParserHelper.TryParse(args[start + 3 + i].ToString(), out values[i]))
                    return false;
            }
            profile = CreateCircleProfile(name, resultingType, values[0], values[1], values[2], values[3]);
            return true;
        }

        /// <summary>
        /// Builds the profile the dialog's view model describes.
        /// </summary>
        internal static ParametrizedProfile CreateProfile(ParametrizedProfileViewModel viewModel)
        {
            // Only circle view models produce a profile; any other view model gives null, which
            // CreateNewProfile treats as nothing to add.
            if (viewModel is CircleProfileViewModel circle)
            {
                return CreateCircleProfile(circle.Name, circle.ResultingType, circle.Radius, circle.OriginX, circle.OriginY, circle.AngleDegrees);
            }
            return null;
        }

        internal static ParametrizedProfile CreateCircleProfile(string name, CcProfileResultingType resultingType, double radius,
            double originX, double originY, double angleDegrees)
        {
            // The plane's origin is (originX, originY, 0), its X axis (cos a, sin a, 0) and its Y
            // axis (−sin a, cos a, 0), a perpendicular pair rotated by a in the XY plane. At 90
            // degrees the X axis is (0, 1, 0) and the Y axis is (−1, 0, 0).
            double angle = angleDegrees * Math.PI / 180.0;
            var position = new CcPlane(new CcPoint3d(originX, originY, 0.0),
                new CcVector3d(Math.Cos(angle), Math.Sin(angle), 0.0), new CcVector3d(-Math.Sin(angle), Math.Cos(angle), 0.0));
            return new CircleProfile(new CcCircleProfile(resultingType, position, radius, name), resultingType, name);
        }

        private void CreateNewProfile(CcProfileType type)
        {
            // Only circle profiles build a view model and preview; for other types the dialog is
            // shown with neither.
            if (type == CcProfileType.Circle)
            {
                _viewModel = new CircleProfileViewModel();
                _previewControl = new ProfilePreviewGLControl(CcProfileType.Circle, _viewModel);
            }

            // For types other than Circle the dialog gets a null view model and preview;
            // _viewModel then stays null, so nothing is created after the dialog closes.
            PreWindowManager.Instance.ShowDialog(DialogTypes.Profile, true, _viewModel, _previewControl, null);

            // The dialog is modal: on OK the profile it describes is added as one undo step.
            if (_viewModel != null && _viewModel.DialogResult.GetValueOrDefault())
            {
                var profile = CreateProfile(_viewModel);
                // SendUndoAdded is raised only when the collection accepted the profile, so a
                // rejected add leaves no undo entry.
                if (profile != null && AddProfile(profile, Stamp))
                {
                    SendUndoAdded(this);
                }
            }
        }

        private bool AddProfile(Profile profile, CommandStamp stamp)
        {
            // Add returns a count, and zero means nothing was added, in which case no script is
            // recorded. The second argument is true only when a stamp is given.
            if (DataCenter.Instance.Profiles.Add(profile, stamp != null, stamp) == 0)
                return false;

            // Add a command to command history
            String script = this.ToScript(profile);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            return true;
        }

        private CcProfileType GetProfileFromEntityDataType(EntityDataTypes type)
        {
            // Only the three explicit profile types are mapped; every other value, including
            // EntityDataTypes.Profile, yields Circle.
            switch (type)
            {
                case EntityDataTypes.CircleProfile:
                    return CcProfileType.Circle;
                case EntityDataTypes.RectangleProfile:
                    return CcProfileType.Rectangle;
                case EntityDataTypes.RectangleHollowProfile:
                    return CcProfileType.RectangleHollow;
                default:
                    return CcProfileType.Circle;
            }
        }
    }
}
