/*
 * Copies the active model view to the clipboard at a size the user chooses. DoExecute does nothing
 * unless the active document is a model view that is visible, selected and active. It then opens a
 * dialog preset to the current drawing-control size, and only when the dialog is confirmed passes
 * the chosen width and height to the view's copy routine. The static constructor creates the one
 * instance, which callers reach through Instance.
 */
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class CopyToClipboardCommand : BaseCommand {

        private static CopyToClipboardCommand _instance;

        public static CopyToClipboardCommand Instance => _instance;

        static CopyToClipboardCommand() {
            _instance = new CopyToClipboardCommand();
        }



        private CopyToClipboardCommand() {
        }

        protected override void StartCommand(object parameter) {
        }

        protected override void EndCommand() {
        }

        protected override void DoExecute(object parameter) {
            if ( PreWindowManager.Instance.ActiveDocument == null )
                return;

            var windowVM = PreWindowManager.Instance.ActiveDocument as ModelViewViewModel;
            // All four conditions must hold. Without them, a document that exists but is hidden,
            // unselected or inactive would still trigger the copy.
            if ( windowVM == null || windowVM.IsVisible == false || windowVM.IsSelected == false || windowVM.IsActive == false )
                return;

            var viewElem = windowVM.ModelViewView;
            // The window's size is that of the GL control the frame is drawn in (in pixels),
            // without the view's toolbar.
            int origWidth = viewElem.ModelViewControl.ClientSize.Width;
            int origHeight = viewElem.ModelViewControl.ClientSize.Height;

            var dialog = new CopyToClipboardDialog(origWidth, origHeight);
            // ShowDialog returns a nullable bool, so cancelling (false) and closing the dialog
            // (null) both skip the copy.
            if ( dialog.ShowDialog() == true ) {
                int x = dialog.XDimension;
                int y = dialog.YDimension;

                viewElem.CopyToClipboard(x, y);
            }
        }

        /// <summary>
        /// Only checks that some document is active. The command can therefore be enabled and still
        /// return without effect in DoExecute when that document is not an active, visible model
        /// view.
        /// </summary>
        public override bool CanExecute(object parameter) {
            return PreWindowManager.Instance.ActiveDocument != null;
        }

    }
}
