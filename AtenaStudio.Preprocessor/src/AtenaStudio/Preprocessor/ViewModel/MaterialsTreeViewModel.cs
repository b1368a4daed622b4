/*
 * Exposes the project's material collection to a tree view and decides which material-type
 * branches appear for the current analysis type. Each visibility property counts the material
 * templates in TemplatesManager whose analysis types include the project's analysis type,
 * optionally narrowed to one MaterialType. A branch is shown only when that count is at least one.
 * An analysis-type change calls UpdateProperties, which re-raises every visibility property, and a
 * change to the material collection re-raises Materials. Both subscriptions are made in the
 * constructor and removed in Dispose.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class MaterialsTreeViewModel : ObservableObject
    {
        /// <summary>
        /// Subscribes to a static settings event and to the shared DataCenter material collection;
        /// both keep this instance reachable until Dispose unsubscribes.
        /// </summary>
        public MaterialsTreeViewModel()
        {
            SharedSettingsObject.AnalysisTypeChanged += AnalysisTypeChanged_Execute;
            DataCenter.Instance.Materials.CollectionChanged += Materials_CollectionChanged;
        }

        /// <summary>
        /// Raises Materials for every change kind, including add, remove and reset, so bindings
        /// re-read the whole collection.
        /// </summary>
        private void Materials_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(() => Materials);
        }

        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        /// <summary>
        /// Both properties read the DataCenter singleton on each access instead of caching it.
        /// </summary>
        public MaterialsCollection Materials => DataCenter.Instance.Materials;

        public DataCenter DataCenter => DataCenter.Instance;

        /// <summary>
        /// This is the parent branch: it is Visible when at least one template of any material type
        /// supports the project's analysis type. With an empty template list the count is 0, so the
        /// branch collapses. The per-type properties below apply the same test plus a type filter.
        /// </summary>
        public Visibility MaterialsVisibility
        {
            get
            {
                // The analysis type is read from PreProject.Instance on each evaluation, so the
                // result reflects whatever type is current when a binding re-reads the property.
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType));
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility ElasticsVisibility
        {
            get
            {
                // Example: if the analysis type matches two templates, one Concrete and one Steel,
                // ElasticsVisibility is Collapsed while ConcretesVisibility and SteelsVisibility
                // are Visible.
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Elastic);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility ConcretesVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Concrete);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility InterfacesVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Interface);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility ReinforcementsVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Reinforcement);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility SoilRocksVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.SoilRock);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility SpringsVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Spring);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility SteelsVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Steel);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility TransportsVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Transport);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility CreepsVisibility
        {
            get
            {
                var results = TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Creep);
                if (results <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Re-raises all ten visibility properties, since one analysis-type change can flip any of
        /// them. A visibility property added to the class also needs a line here, or it will not
        /// refresh when the analysis type changes.
        /// </summary>
        public void UpdateProperties()
        {
            this.RaisePropertyChanged(() => MaterialsVisibility);
            this.RaisePropertyChanged(() => ElasticsVisibility);
            this.RaisePropertyChanged(() => ConcretesVisibility);
            this.RaisePropertyChanged(() => InterfacesVisibility);
            this.RaisePropertyChanged(() => ReinforcementsVisibility);
            this.RaisePropertyChanged(() => SoilRocksVisibility);
            this.RaisePropertyChanged(() => SpringsVisibility);
            this.RaisePropertyChanged(() => SteelsVisibility);
            this.RaisePropertyChanged(() => CreepsVisibility);
            this.RaisePropertyChanged(() => TransportsVisibility);
        }

        /// <summary>
        /// Removes both handlers registered in the constructor; without this, the static event and
        /// the shared collection would keep calling into a disposed instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SharedSettingsObject.AnalysisTypeChanged -= AnalysisTypeChanged_Execute;
            DataCenter.Instance.Materials.CollectionChanged -= Materials_CollectionChanged;

            base.Dispose(disposing);
        }
    }
}
