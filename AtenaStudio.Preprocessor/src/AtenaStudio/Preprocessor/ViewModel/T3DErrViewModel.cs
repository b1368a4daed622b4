/*
 * Shows the T3d manager's error log. Text reads ErrLog from the singleton on each access, and a
 * subscription to that singleton's PropertyChanged re-notifies Text whenever ErrLog changes, until
 * Dispose removes the subscription.
 */
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using System.ComponentModel;

namespace AtenaStudio.Preprocessor.ViewModel {
    public class T3dErrViewModel : AnchorableViewModel {
        public T3dErrViewModel(string title) : base(title, AnchorableWindows.T3dErr) {
            T3dManager.Instance.PropertyChanged += T3dManager_PropertyChanged;
        }

        private void T3dManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Notifications for any other manager property are ignored.
            if (e.PropertyName == "ErrLog") {
                RaisePropertyChanged("Text");
            }
        }

        public string Text {
            get {
                return T3dManager.Instance.ErrLog;
            }
        }

        protected override void Dispose(bool disposing) {
            T3dManager.Instance.PropertyChanged -= T3dManager_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
