/*
 * Exposes the element-type collection held by the DataCenter singleton to a tree view, with one
 * Visibility flag per building-element type group that is Visible only while that group has at
 * least one entry. The constructor subscribes to the collection's CollectionChanged event. Each
 * change re-raises every visibility flag and the BETypes property, so bound controls re-read them.
 * Dispose detaches that handler; until it runs, the singleton's event keeps a reference to this
 * instance.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class BETypesTreeViewModel : ObservableObject
    {
        public BETypesTreeViewModel()
        {
            // Subscribing to the shared collection means changes made anywhere in the program, not
            // only through this view model, refresh the tree.
            DataCenter.Instance.ElementTypes.CollectionChanged += BETypes_CollectionChanged;
        }

        private void BETypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The visibility getters compute their value from live counts on every read, so
            // raising their notifications is all a refresh needs.
            UpdateProperties();
            RaisePropertyChanged(() => BETypes);
        }


        /// <summary>
        /// Read from the singleton on every access, with no reference cached in this class.
        /// </summary>
        public ObservableCollection<BEType> BETypes => DataCenter.Instance.ElementTypes.BETypes;

        public ElementTypesCollection ElementTypes => DataCenter.Instance.ElementTypes;

        public Visibility ChimneyTypeVisibility
        {
            get
            {
                // Example: with zero chimney types the group is Collapsed. Adding the first one
                // fires CollectionChanged, UpdateProperties raises this property, and the binding
                // re-reads it as Visible.
                if (DataCenter.Instance.ElementTypes.BEChimneyTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility CoveringTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BECoveringTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility CurtainWallTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BECurtainWallTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility FootingTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BEFootingTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility MemberTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BEMemberTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility PileTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BEPileTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility RailingTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BERailingTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility RampFlightTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BERampFlightTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility StairFlightTypeVisibility
        {
            get
            {
                if (DataCenter.Instance.ElementTypes.BEStairFlightTypes.Count > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Public so callers can force a refresh without a collection change. It only raises
        /// notifications and changes no state.
        /// </summary>
        public void UpdateProperties()
        {
            RaisePropertyChanged(() => ChimneyTypeVisibility);
            RaisePropertyChanged(() => CoveringTypeVisibility);
            RaisePropertyChanged(() => CurtainWallTypeVisibility);
            RaisePropertyChanged(() => FootingTypeVisibility);
            RaisePropertyChanged(() => MemberTypeVisibility);
            RaisePropertyChanged(() => PileTypeVisibility);
            RaisePropertyChanged(() => RailingTypeVisibility);
            RaisePropertyChanged(() => RampFlightTypeVisibility);
            RaisePropertyChanged(() => StairFlightTypeVisibility);
        }

        /// <summary>
        /// The handler is removed before base disposal, so the long-lived singleton's event no
        /// longer references this view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DataCenter.Instance.ElementTypes.CollectionChanged -= BETypes_CollectionChanged;
            base.Dispose(disposing);
        }
    }
}
