/*
 * Exposes the defined RE element types for a tree view, plus two visibility flags that follow the
 * project settings. The constructor subscribes to analysis-type, space-type and element-collection
 * change events, and each handler re-raises the one property that depends on it. Dispose removes
 * those same three subscriptions.
 */
namespace AtenaStudio.Preprocessor.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using AtenaStudio.Common;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.Collections;
    using AtenaStudio.Preprocessor.Settings;

    public class RETypesTreeViewModel : ObservableObject
    {
        #region Constructors

        public RETypesTreeViewModel()
        {
            SharedSettingsObject.AnalysisTypeChanged += AnalysisTypeChanged_Execute;
            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
            DataCenter.Instance.ElementTypes.CollectionChanged += RETypes_CollectionChanged;
        }
        #endregion Constructors

        /// <summary>
        /// List of defined structural element types.
        /// </summary>
        public ObservableCollection<REType> RETypes => DataCenter.Instance.ElementTypes.RETypes;

        /// <summary>
        /// The whole element types collection is also exposed, and RETypes is one of its members.
        /// </summary>
        public ElementTypesCollection ElementTypes => DataCenter.Instance.ElementTypes;

        public Visibility MainVisibility
        {
            get
            {
                // The main content is hidden when the project's analysis type is GCode and shown
                // for any other type.
                return ProjectSettings.Instance.AnalysisType == AnalysisType.GCode ?
                      Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility AxisymmetricVisibility
        {
            get
            {
                // The axisymmetric-only content is shown only when the project's space type is
                // Axisymmetric.
                return ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric ?
                           Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MainVisibility);
        }

        private void SpaceTypeChanged_Execute(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => AxisymmetricVisibility);
        }

        private void RETypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the element types collection re-announces RETypes, so bindings re-read
            // the list.
            RaisePropertyChanged(() => RETypes);
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are attached to shared sources such as DataCenter.Instance. They must
            // be detached here, or those sources keep referencing and calling into this view model
            // after it is disposed.
            SharedSettingsObject.AnalysisTypeChanged -= AnalysisTypeChanged_Execute;
            SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
            DataCenter.Instance.ElementTypes.CollectionChanged -= RETypes_CollectionChanged;
            base.Dispose(disposing);
        }
    }
}
