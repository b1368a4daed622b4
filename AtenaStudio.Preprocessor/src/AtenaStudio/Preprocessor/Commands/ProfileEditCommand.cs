using System;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that opens the profile dialog for an existing profile, given as the profile
    /// or its id ("profileEdit" in scripts, by name).
    /// </summary>
    public sealed class ProfileEditCommand : UndoableCommand, IScriptable
    {
        private static readonly ProfileEditCommand _instance;

        private ParametrizedProfileViewModel _viewModel;

        private ProfilePreviewGLControl _previewControl;

        static ProfileEditCommand()
        {
            _instance = new ProfileEditCommand();
        }

        public static ProfileEditCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ProfileEditCommand()
            : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is int id)
            {
                if (!FindHelper.TryFindEntity(id, DataCenter.Instance.Profiles, out Profile found))
                    return;
                parameter = found;
            }

            if (parameter is ParametrizedProfile profile)
                EditProfile(profile);
            else if (parameter is Tuple<Profile, ParametrizedProfile> edit)
                // Script: the profile takes the parsed parameters under the script's stamp.
                ApplyEdit(edit.Item1, edit.Item2, Settings.ActiveState.StampOfScriptExecuteCommand);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Drops the view model and preview so the next execution starts with fresh ones.
        /// </summary>
        protected override void EndCommand()
        {
            base.EndCommand();

            _viewModel = null;
            _previewControl = null;
        }

        public override void Undo(CommandStamp stamp)
        {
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
            if (parameter is Tuple<Profile, ParametrizedProfile> edit)
            {
                // The edited profile by its old name, then its new parameters as "profile" writes them.
                string parameters = ConvertHelper.ToStringSeparatedByComma(new object[] { edit.Item1.Name }, new string[] { "profile" })
                    + ", " + ProfileCreateCommand.ScriptBody(edit.Item2);
                return ScriptManager.CreateScript(this.GetType().Name, parameters);
            }
            if (parameter is Profile profile)
            {
                string parameters = ConvertHelper.ToStringSeparatedByComma(new object[] { profile.Name }, new string[] { "profile" });
                return ScriptManager.CreateScript(this.GetType().Name, parameters);
            }
            throw new ArgumentException("Unsupported parameter type.", "parameter");
        }

        /// <summary>
        /// The profile name alone opens its dialog; followed by the arguments of "profile" it
        /// edits the profile at once.
        /// </summary>
        public Boolean TryParseScript(Object[] args, out Object result)
        {
            result = null;
            if (args.Length < 1 || args[0] == null)
                return false;
            if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.Profiles, out Profile profile))
                return false;
            if (args.Length == 1 || args[1] == null)
            {
                result = profile;
                return true;
            }
            if (!ProfileCreateCommand.TryParseProfile(args, 1, out ParametrizedProfile edited))
                return false;
            result = Tuple.Create(profile, edited);
            return true;
        }

        private void EditProfile(ParametrizedProfile profile)
        {
            // As in ProfileCreateCommand, only circle profiles have a view model and preview.
            if (profile.ProfileType == CcProfileType.Circle)
            {
                _viewModel = new CircleProfileViewModel(profile);
                _previewControl = new ProfilePreviewGLControl(CcProfileType.Circle, _viewModel);
            }

            PreWindowManager.Instance.ShowDialog(DialogTypes.Profile, true, _viewModel, _previewControl, null);

            // The dialog is modal: on OK the profile takes the edited parameters as one undo step.
            if (_viewModel != null && _viewModel.DialogResult.GetValueOrDefault())
            {
                var edited = ProfileCreateCommand.CreateProfile(_viewModel);
                if (edited != null && ApplyEdit(profile, edited, Stamp))
                {
                    SendUndoSaved(this);
                }
            }
        }

        /// <summary>
        /// Puts the edited profile in place of the old one under the same id; the old one is saved
        /// for undo.
        /// </summary>
        private bool ApplyEdit(Profile profile, ParametrizedProfile edited, CommandStamp stamp)
        {
            string script = ToScript(Tuple.Create(profile, edited));
            edited.IdLock = Collections.AccessLocks.EntityIdLock;
            edited.SetId(profile.Id);
            edited.IdLock = Collections.AccessLocks.None;
            DataCenter.Instance.Profiles.Save(profile, stamp);
            if (!DataCenter.Instance.Profiles.Update(edited))
                return false;
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            return true;
        }
    }
}
