/*
 * Exposes the visibility of a tree of interface element types, computed live from the shared
 * analysis type and from how many 2D and 3D interface types the shared element-type collection
 * holds. Nothing is cached: each getter reads the singletons again, so the view sees a change only
 * when a property change is raised. The analysis-type event raises only the top-level visibility,
 * while collection changes go through UpdateProperties, which raises all three; Dispose must run
 * to detach both handlers.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Tree of interface element types; the whole tree hides for FEM geotechnical analysis and each
    /// 2D/3D group hides while it has no types.
    /// </summary>
    public class InterfaceTypesTreeViewModel : ObservableObject
    {
        public InterfaceTypesTreeViewModel()
        {
            SharedSettingsObject.AnalysisTypeChanged += new EventHandler(AnalysisTypeChanged_Execute);

            // Any change to the shared element-type collection re-raises all visibility
            // properties, since group counts cannot be observed individually.
            DataCenter.Instance.ElementTypes.CollectionChanged += new NotifyCollectionChangedEventHandler(InterfaceTypes_CollectionChanged);
        }

        private void InterfaceTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateProperties();
        }

        #region Visibility properties

        public Visibility MainVisibility
        {
            get
            {
                // Only GCode collapses the tree; every other analysis type shows it.
                if (ProjectSettings.Instance.AnalysisType == AnalysisType.GCode)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns the shared collection itself, so bindings follow its own change notifications.
        /// </summary>
        public ElementTypesCollection ElementTypes
        {
            get
            {
                return DataCenter.Instance.ElementTypes;
            }
        }

        public Visibility Interface2DVisibility
        {
            get
            {
                // An empty group collapses; with no 2D interface types and two 3D ones, only the
                // 3D group shows.
                if (DataCenter.Instance.ElementTypes.Interface2DTypes.Count <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility Interface3DVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.Interface3DTypes.Count <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the top-level visibility depends on the analysis type, so the group visibilities
        /// are not raised here.
        /// </summary>
        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MainVisibility);
        }

        /// <summary>
        /// Raises all three in one pass, so a change that empties one group and fills the other
        /// updates both.
        /// </summary>
        public void UpdateProperties()
        {
            RaisePropertyChanged(() => MainVisibility);
            RaisePropertyChanged(() => Interface2DVisibility);
            RaisePropertyChanged(() => Interface3DVisibility);
        }

        /// <summary>
        /// Both handlers sit on long-lived objects, so they must be removed to release this view
        /// model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A new delegate for the same method and target compares equal to the one added, so
            // this removes the original subscription.
            SharedSettingsObject.AnalysisTypeChanged -= new EventHandler(AnalysisTypeChanged_Execute);
            DataCenter.Instance.ElementTypes.CollectionChanged -= new NotifyCollectionChangedEventHandler(InterfaceTypes_CollectionChanged);
            base.Dispose(disposing);
        }
    }
}
