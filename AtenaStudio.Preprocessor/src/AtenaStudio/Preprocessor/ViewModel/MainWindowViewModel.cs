/*
 * Keeps the main window's title and icon in step with the open project. The title joins the
 * project name, an unsaved-changes asterisk, the application header name, and the space and
 * analysis types. The icon is the image converted from the analysis type. The constructor sets the
 * icon once and subscribes to four static change events; every handler re-raises Title, and the
 * analysis-type handler also swaps the icon. Dispose removes the same four handlers, and it must
 * run for this instance to stop receiving them.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class MainWindowViewModel : ObservableObject
    {
        private PreWindowManager windowManager;

        /// <summary>
        /// Application.Current.MainWindow must already exist when this runs, because the icon is
        /// assigned to it immediately rather than on the first analysis-type change.
        /// </summary>
        public MainWindowViewModel(PreWindowManager windowManager)
        {
            this.windowManager = windowManager;
            var imagerSource = AnalysisTypeToImageSourceConverter.Instance.Convert(ProjectSettings.Instance.AnalysisType, typeof(ImageSource), null, System.Threading.Thread.CurrentThread.CurrentUICulture) as ImageSource;
            Application.Current.MainWindow.Icon = imagerSource;

            PreProject.NeedToSaveChanged += NeedToSaveChanged_Execute;
            SharedSettingsObject.ProjectNameChanged += ProjectNameChanged_Execute;
            SharedSettingsObject.AnalysisTypeChanged += AnalysisTypeChanged_Execute;
            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
        }

        public PreWindowManager WindowManager => windowManager;

        /// <summary>
        /// Rebuilt on every read, so raising PropertyChanged for Title is all a handler needs to do
        /// to refresh it. Example: a project named Beam with unsaved changes gives "Beam* - "
        /// followed by the header name and " (space - analysis)"; once NeedToSave clears, the
        /// asterisk drops out.
        /// </summary>
        public string Title
        {
            get
            {
                {
                    string title = PreProject.Instance.Name;
                    if (PreProject.Instance.NeedToSave)
                    {
                        title += "*";
                    }
                    title += " - " + ApplicationSettings.HeaderName;

                    // Both enum names are converted with the invariant culture, while the icon
                    // conversion passes the current UI culture.
                    string space = EnumToStringConverter.Instance.Convert(ProjectSettings.Instance.SpaceType, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture).ToString();
                    string analysis = EnumToStringConverter.Instance.Convert(ProjectSettings.Instance.AnalysisType, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture).ToString();
                    title += string.Format(" ({0} - {1})", space, analysis);

                    return title;
                }
            }
        }

        private void NeedToSaveChanged_Execute(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(nameof(Title), true);
        }

        private void ProjectNameChanged_Execute(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(nameof(Title), true);
        }

        private void AnalysisTypeChanged_Execute(object sender, EventArgs args)
        {
            // While ActiveState.Deserializing is set, this handler refreshes neither the icon nor
            // the title, and the icon keeps its old image until a later analysis-type change
            // arrives outside deserializing.
            if (!ActiveState.Deserializing)
            {
                var imagerSource = AnalysisTypeToImageSourceConverter.Instance.Convert(ProjectSettings.Instance.AnalysisType, typeof(ImageSource), null, System.Threading.Thread.CurrentThread.CurrentUICulture) as ImageSource;
                Application.Current.MainWindow.Icon = imagerSource;
                this.RaisePropertyChanged(nameof(Title), true);
            }
        }

        private void SpaceTypeChanged_Execute(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(nameof(Title), true);
        }

        /// <summary>
        /// A static event holds a reference to each subscribed handler's target, so these removals
        /// are what let a disposed view model stop receiving events and be collected.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PreProject.NeedToSaveChanged -= NeedToSaveChanged_Execute;
            SharedSettingsObject.ProjectNameChanged -= ProjectNameChanged_Execute;
            SharedSettingsObject.AnalysisTypeChanged -= AnalysisTypeChanged_Execute;
            SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;

            base.Dispose(disposing);
        }
    }
}
