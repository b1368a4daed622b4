/*
 * Zooms cameras to fit the selected entities, either in every model view or in one given view. It
 * can also record a camera undo step first.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewFitSelectedCommand : ViewCommand
    {
        #region Singleton Initialization

        private static readonly ViewFitSelectedCommand _instance;

        /// <summary>
        /// Class constructor.
        /// </summary>
        static ViewFitSelectedCommand()
        {
            _instance = new ViewFitSelectedCommand();
        }

        /// <summary>
        /// Access point to singleton instance.
        /// </summary>
        public static ViewFitSelectedCommand Instance { get => _instance; }

        #endregion

        private ViewFitSelectedCommand()
        {

        }


        protected override void DoExecute(object parameter)
        {
            // With a null or bool parameter every model view is zoomed. A null parameter always
            // records an undo step, true records one, and false skips it.
            if (parameter == null || parameter is bool)
            {
                foreach (var mw in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
                {
                    if (parameter is bool && (bool)parameter)
                        mw.PreScene.Camera.SendUndo();
                    else if (!(parameter is bool))
                        mw.PreScene.Camera.SendUndo();

                    mw.PreScene.Camera.ZoomToFitSelectedEntities();
                }

                Exit();
                return;
            }
            else if (parameter is Tuple<ModelViewViewModel, bool>)
            {
                Tuple<ModelViewViewModel, bool> wtp = parameter as Tuple<ModelViewViewModel, bool>;
                ModelViewViewModel mw = wtp.Item1;

                if (wtp.Item2)
                    mw.PreScene.Camera.SendUndo();

                mw.PreScene.Camera.ZoomToFitSelectedEntities();

                Exit();
                return;
            }

            // Any other parameter type ends in NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
