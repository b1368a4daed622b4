/*
 * Switches every model view to one of the predefined orthogonal or isometric projections and also
 * parses that projection from a script argument. DoExecute accepts only a CcPredefinedProjection.
 * It applies the projection and fast-redraws each view, then returns the scene to SelectPre
 * control mode and exits. TryParseScript turns a single text argument into the value that
 * DoExecute expects.
 */
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System;
using System.Linq;
using AtenaStudio.Graphics;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Provide a command that set the ortogonal predefined projection type.
    /// </summary>
    public sealed class ViewPredefinedProjectionCommand : ViewCommand, IScriptable
    {
        #region Singleton Initialization

        private static readonly ViewPredefinedProjectionCommand _instance;

        /// <summary>
        /// Class constructor.
        /// </summary>
        static ViewPredefinedProjectionCommand()
        {
            _instance = new ViewPredefinedProjectionCommand();
        }

        /// <summary>
        /// Access point to singleton instance.
        /// </summary>
        public static ViewPredefinedProjectionCommand Instance { get => _instance; }

        #endregion

        private ViewPredefinedProjectionCommand()
        {
        }

        /// <summary>
        /// Command operation.
        /// </summary>
        /// <param name="parameter">ICommand parameter.</param>
        protected override void DoExecute(object parameter)
        {
            if (parameter is CcPredefinedProjection cppt)
            {
                // All model views get the same projection; views are not set one by one.
                foreach (var mw in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
                {
                    mw.PreScene.Settings.Projection = cppt;
                    mw.PreScene.FastRedraw();
                }
                // The control mode is reset here, before Exit, so the scene goes back to
                // pre-selection after the projection change.
                Scene.ControlMode = SceneControlMode.SelectPre;
				Exit();
            }
            else
                throw new NotImplementedException();
        }

        //----- IScriptable -----
        public string ToScript(object parameter)
        {
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Only exactly one argument is accepted; any other count returns false and leaves
            // result null.
            if (args.Length == 1)
            {
                // The argument is converted with ToString and lowercased, so "Top", "TOP" and
                // "top" all map to CcPredefinedProjection.Top.
                string argString = args[0].ToString();
                CcPredefinedProjection ptype;
                switch (argString.ToLower())
                {
                    case "top":
                        ptype = CcPredefinedProjection.Top;
                        break;
                    case "bottom":
                        ptype = CcPredefinedProjection.Bottom;
                        break;
                    case "front":
                        ptype = CcPredefinedProjection.Front;
                        break;
                    case "back":
                        ptype = CcPredefinedProjection.Back;
                        break;
                    case "left":
                        ptype = CcPredefinedProjection.Left;
                        break;
                    case "right":
                        ptype = CcPredefinedProjection.Right;
                        break;
                    // The "3d" alias gives the IsoSW projection, while "2d" gives the same result
                    // as "top".
                    case "3d":
                        ptype = CcPredefinedProjection.IsoSW;
                        break;
                    case "2d":
                        ptype = CcPredefinedProjection.Top;
                        break;
                    // An unknown name returns false with result still null.
                    default:
                        return false;
                }
                result = ptype;
                return true;
            }
            return false;
        }
        //----- IScriptable -----
    }
}
