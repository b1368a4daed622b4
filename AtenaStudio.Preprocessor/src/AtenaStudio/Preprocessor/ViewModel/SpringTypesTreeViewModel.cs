/*
 * Exposes the element-type collection to a spring-types tree and decides which branches are shown.
 * The whole tree is hidden for GCode analyses, and each point, curve or surface branch is shown
 * only when its spring list has entries. The visibility values are computed on every read. Changes
 * reach the view only through notifications, raised when the ElementTypes collection changes or
 * the shared analysis type changes. Dispose removes both subscriptions.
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
    public class SpringTypesTreeViewModel : ObservableObject
    {
        #region Constructor

        public SpringTypesTreeViewModel()
        {
            SharedSettingsObject.AnalysisTypeChanged += new EventHandler(AnalysisTypeChanged_Execute);

            DataCenter.Instance.ElementTypes.CollectionChanged += new NotifyCollectionChangedEventHandler(SpringTypes_CollectionChanged);

            // These setters discard their values, so the assignments have no effect; each getter
            // computes its result from the current counts.
            PointTypeVisibility = Visibility.Collapsed;
            LineTypeVisibility = Visibility.Collapsed;
            SurfaceTypeVisibility = Visibility.Collapsed;
        }

        private void SpringTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateProperties();
        }

        #endregion

        #region Properties

        public ElementTypesCollection ElementTypes
        {
            get
            {
                return DataCenter.Instance.ElementTypes;
            }
        }

        #endregion

        #region Visibility properties

        public Visibility MainVisibility
        {
            get
            {
                // Reads the open project's settings on every access, so a notification alone is
                // enough to follow analysis type changes.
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

        public Visibility PointTypeVisibility
        {
            get
            {
                // A count of zero collapses the branch; a single spring point type makes it
                // visible.
                if (DataCenter.Instance.ElementTypes.SpringPointTypes.Count <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {

            }
        }

        public Visibility LineTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.SpringCurveTypes.Count <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {

            }
        }

        public Visibility SurfaceTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.SpringSurfaceTypes.Count <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {

            }
        }


        #endregion



        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MainVisibility);
        }

        /// <summary>
        /// Refreshes every visibility at once, since the collection change that triggers it is not
        /// examined to find the affected branch.
        /// </summary>
        public void UpdateProperties()
        {
            RaisePropertyChanged(() => MainVisibility);
            RaisePropertyChanged(() => PointTypeVisibility);
            RaisePropertyChanged(() => LineTypeVisibility);
            RaisePropertyChanged(() => SurfaceTypeVisibility);
        }

        protected override void Dispose(bool disposing)
        {
            SharedSettingsObject.AnalysisTypeChanged -= new EventHandler(AnalysisTypeChanged_Execute);
            // Removing a new delegate for the same method and instance detaches the subscription
            // made in the constructor.
            DataCenter.Instance.ElementTypes.CollectionChanged -= new NotifyCollectionChangedEventHandler(SpringTypes_CollectionChanged);
            base.Dispose(disposing);
        }
    }
}
