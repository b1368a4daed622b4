/*
 * Maps the view models shown in docking panes to the WPF data templates that display them. The
 * constructor builds one template per view type, each from a factory lambda passed to
 * TemplateGenerator.CreateDataTemplate. SelectTemplate then tests the item's runtime type against
 * the view model types in a fixed order and returns the first matching template. Items of
 * ModelViewViewModel are the one case without a cached template: each call builds a new template
 * around the view that the view model exposes. The layers template is also special, because its
 * factory disposes the LayersView it made before and keeps only the newest.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class AvalonTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The LayersView most recently made by the LayersTemplate factory, kept so the next run of
        /// that factory can dispose it. It is null until the factory first runs.
        /// </summary>
        private LayersView _previousLayersView;

        /// <summary>
        /// The constructor sets each template once. The private setters let XAML and callers read
        /// the templates but not replace them.
        /// </summary>
        public DataTemplate ElementsTreeTemplate { get; private set; }
        public DataTemplate ProjectTreeTemplate { get; private set; }
        public DataTemplate LayersTemplate { get; private set; }
        public DataTemplate CollectionTemplate { get; private set; }
        public DataTemplate T3dGlobalOptionsTemplate { get; private set; }
        public DataTemplate FEMeshSettingsTemplate { get; private set; }
        public DataTemplate T3dOutTemplate { get; private set; }
        public DataTemplate T3dMsgTemplate { get; private set; }
        public DataTemplate T3dErrTemplate { get; private set; }
        public DataTemplate DebugViewerTemplate { get; private set; }
        public DataTemplate SourceTemplate { get; private set; }
        public DataTemplate InputPreviewTemplate { get; private set; }
        public DataTemplate CADSettingsTemplate { get; private set; }

        public DataTemplate ScriptHistoryTemplate { get; private set; }

        public AvalonTemplateSelector()
        {
            ElementsTreeTemplate = TemplateGenerator.CreateDataTemplate(() => new ElementsTreeView());
            CollectionTemplate = TemplateGenerator.CreateDataTemplate(() => new CollectionView());
            ProjectTreeTemplate = TemplateGenerator.CreateDataTemplate(() => new ProjectTreeView());
            // Each run of this factory disposes the view it made last time and then stores the new
            // one, so only the newest LayersView made here is left undisposed. The ?. operator
            // covers the first run, when the field is still null.
            LayersTemplate = TemplateGenerator.CreateDataTemplate(() =>
            {
                _previousLayersView?.Dispose();
                _previousLayersView = new LayersView();
                return _previousLayersView;
            });
            T3dGlobalOptionsTemplate = TemplateGenerator.CreateDataTemplate(() => new T3dGlobalOptionsView());
            FEMeshSettingsTemplate = TemplateGenerator.CreateDataTemplate(() => new FEMeshSettingsView());
            T3dOutTemplate = TemplateGenerator.CreateDataTemplate(() => new T3dOutView());
            T3dMsgTemplate = TemplateGenerator.CreateDataTemplate(() => new T3dMsgView());
            T3dErrTemplate = TemplateGenerator.CreateDataTemplate(() => new T3dErrView());
            DebugViewerTemplate = TemplateGenerator.CreateDataTemplate(() => new DebugViewerView());
            SourceTemplate = TemplateGenerator.CreateDataTemplate(() => new SourceView());
            InputPreviewTemplate = TemplateGenerator.CreateDataTemplate(() => new InpPreviewView());
            CADSettingsTemplate = TemplateGenerator.CreateDataTemplate(() => new CommandSettingsControl());
            ScriptHistoryTemplate = TemplateGenerator.CreateDataTemplate(() => new ScriptWindow());
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // No template is cached for this case, so each call builds a new one. Its factory
            // captures item and returns whatever ModelViewView holds when the factory runs, so the
            // template shows that existing view instead of building a new control.
            if(item is ModelViewViewModel)
            {
                return TemplateGenerator.CreateDataTemplate(() => (item as ModelViewViewModel).ModelViewView);
            }

            // The checks run in order and `is` also matches derived types. If one listed view
            // model derives from another, the check that comes first decides the template.
            if (item is ElementsTreeViewModel)
            {
                return ElementsTreeTemplate;
            }

            if (item is ProjectTreeViewModel)
            {
                return ProjectTreeTemplate;
            }

            if (item is LayersViewModel)
            {
                return LayersTemplate;
            }

            if (item is T3dGlobalOptionsViewModel)
            {
                return T3dGlobalOptionsTemplate;
            }

            if (item is FEMeshSettingsViewModel)
            {
                return FEMeshSettingsTemplate;
            }

            if (item is CollectionViewModel)
            {
                return CollectionTemplate;
            }

            if (item is T3dOutViewModel)
            {
                return T3dOutTemplate;
            }

            if (item is T3dMsgViewModel)
            {
                return T3dMsgTemplate;
            }

            if (item is T3dErrViewModel)
            {
                return T3dErrTemplate;
            }

            if (item is DebugViewerViewModel)
            {
                return DebugViewerTemplate;
            }

            if (item is SourceViewModel)
            {
                return SourceTemplate;
            }

            if (item is InpPreviewViewModel)
            {
                return InputPreviewTemplate;
            }

            if (item is ActiveCommandSettingsViewModel)
            {
                return CADSettingsTemplate;
            }

            if (item is ScriptWindowViewModel)
                return ScriptHistoryTemplate;

            // Items of no listed type fall through to the base selector, and so does null, since
            // `is` is false for null. The base DataTemplateSelector returns null, which leaves WPF
            // to use its normal template lookup.
            return base.SelectTemplate(item, container);
        }
    }
}
