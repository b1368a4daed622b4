/*
 * Opens an INP model file for preview, in one of two ways chosen by the parameter passed to
 * DoExecute. A null parameter asks the user to pick one existing .inp file and hands its path to
 * T3dManager.PreviewInp. A Tuple<string, bool> instead builds an Atena project from the path in
 * Item1, flags the FE mesh preview as being built and starts execution with Item2. Both ways pass
 * the Atena module chosen from the current project's analysis type.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class InpPreviewCommand : BaseCommand
    {
        /// <summary>
        /// The single shared instance. The static constructor creates it once and Instance exposes
        /// it, while the private constructor keeps other code from creating more.
        /// </summary>
        static readonly InpPreviewCommand _instance;

        static InpPreviewCommand()
        {
            InpPreviewCommand._instance = new InpPreviewCommand();
        }

        public static InpPreviewCommand Instance
        { get { return _instance; } }

        private InpPreviewCommand() : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // 1) Null -> only Load and Preview
            if (parameter == null)
            {
                var openFileDlg = new Microsoft.Win32.OpenFileDialog();
                openFileDlg.Title = "Select INP file to preview";
                openFileDlg.Filter = "INP model files|*.inp";
                openFileDlg.Multiselect = false;
                openFileDlg.CheckFileExists = true;

                // ShowDialog returns false or null when the dialog is cancelled, and
                // GetValueOrDefault turns both into false, so nothing is previewed.
                if (!openFileDlg.ShowDialog().GetValueOrDefault()) return;

                T3dManager.Instance.PreviewInp(openFileDlg.FileName,
                        CmdHelperFunctions.GetAtenaModule(ProjectSettings.Instance.AnalysisType));
            }
            // 2) Perform preview
            else if (parameter is Tuple<string, bool>)
            {
                var param = parameter as Tuple<string, bool>;

                //  T3Dng
                T3dManager.Instance.DebugEvents = false;
                T3dManager.Instance.CreateAtenaProjectFromINP(param.Item1,
                    CmdHelperFunctions.GetAtenaModule(ProjectSettings.Instance.AnalysisType));
                // The preview flag is set and the cancel command refreshed before RunExecution
                // starts, in that order. Any parameter that is neither null nor this tuple does
                // nothing.
                ActiveState.BuildingFEMeshPreview = true;
                ProgressReporterController.Instance.RefreshCancelCommand();

                T3dManager.Instance.RunExecution(param.Item2, true);
            }
        }
    }
}
