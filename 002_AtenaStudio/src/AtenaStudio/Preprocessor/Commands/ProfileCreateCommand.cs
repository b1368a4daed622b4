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
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that opens the profile dialog for a chosen profile type; it records no
    /// script of its own.
    /// </summary>
    public sealed class ProfileCreateCommand : UndoableCommand, IScriptable
    {
        private static readonly ProfileCreateCommand _instance;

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
            if (parameter is EntityDataTypes entityDataType)
            {
                // Create a new profile
                CcProfileType profileType = GetProfileFromEntityDataType(entityDataType);
                CreateNewProfile(profileType);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Drops the view model so the next execution starts with a fresh one.
        /// </summary>
        protected override void EndCommand()
        {
            base.EndCommand();

            _viewModel = null;
        }

        public override Boolean CanExecute(Object parameter)
        {
            Boolean result = base.CanExecute(parameter);
            return result;
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo cover geometry collections as well as profiles, then force a redraw of
            // the view.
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

        /// <summary>
        /// Returns null, so a script line added from this command carries no content.
        /// </summary>
        public String ToScript(Object parameter)
        {
            return null;
        }

        /// <summary>
        /// Never parses, so this command cannot be replayed from a script.
        /// </summary>
        public Boolean TryParseScript(Object[] args, out Object result)
        {
            result = null;
            return false;
        }

        private void CreateNewProfile(CcProfileType type)
        {
            // Only circle profiles build a view model and preview; for other types the dialog is
            // shown with whatever view model and preview the fields still hold, which may be null.
            if (type == CcProfileType.Circle)
            {
                _viewModel = new CircleProfileViewModel();
                _previewControl = new ProfilePreviewGLControl(CcProfileType.Circle, _viewModel);
            }

            PreWindowManager.Instance.ShowDialog(DialogTypes.Profile, true, _viewModel, _previewControl, null);
        }

        private void AddProfile(Profile profile)
        {
            DataCenter.Instance.Profiles.Add(profile);

            // Add a command to command history
            String script = this.ToScript(profile);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }

        /// <summary>
        /// Unknown data types fall back to a circle profile.
        /// </summary>
        private CcProfileType GetProfileFromEntityDataType(EntityDataTypes type)
        {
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
