using System.Linq;
using System.Windows;
using AvalonDock.Layout;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// This class places new contents into the matching panes of the Avalon layout.
    /// </summary>
    /// <seealso cref="AvalonDock.Layout.ILayoutUpdateStrategy" />
    public class AvalonLayoutUpdater : ILayoutUpdateStrategy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvalonLayoutUpdater" /> class.
        /// </summary>
        public AvalonLayoutUpdater()
        {

        }

        /// <summary>
        /// Called after a new <see cref="LayoutAnchorable"/> has been shown. Does nothing.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="anchorableShown">The anchorable shown.</param>
        public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
        {

        }

        /// <summary>
        /// Called after a new <see cref="LayoutDocument" /> has been shown. Does nothing.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="documentShown">The document shown.</param>
        public void AfterInsertDocument(LayoutRoot layout, LayoutDocument documentShown)
        {

        }

        /// <summary>
        /// Method called before inserting a new <see cref="LayoutAnchorable"/> in the layout.
        /// This method adds the <see cref="LayoutAnchorable"/> to the pane matching its content, or to the destination container.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="anchorableToShow">The anchorable.</param>
        /// <param name="destinationContainer">The destination container.</param>
        /// <returns></returns>
        public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Stays null when the content matches no named pane, and then the destination
            // container is tried.
            string paneName = null;
            object o = anchorableToShow.Content;

            // Project and element trees and the global options go to the left pane.
            if (o is ViewModel.ProjectTreeViewModel ||
                o is ViewModel.ElementsTreeViewModel ||
                o is ViewModel.T3dGlobalOptionsViewModel)
            {
                paneName = "LeftPane";
            }
            else if (o is ViewModel.CollectionViewModel ||
                o is ViewModel.T3dErrViewModel ||
                o is ViewModel.T3dOutViewModel ||
                o is ViewModel.T3dMsgViewModel ||
                o is ViewModel.ScriptWindowViewModel)
            {
                // Collections, the three output logs and the script window go to the bottom pane.
                paneName = "BottomPane";
            }
            else if (o is ViewModel.FEMeshSettingsViewModel ||
                o is ViewModel.ActiveCommandSettingsViewModel ||
                o is ViewModel.LayersViewModel)
            {
                // Mesh settings, active command settings and layers go to the upper right pane.
                paneName = "RightTopPane";
            }
            else if (
                o is ViewModel.ModelViewViewModel ||
                o is ViewModel.InpPreviewViewModel ||
                o is ViewModel.SourceViewModel ||
                o is ViewModel.DebugViewerViewModel)
            {
                // Main views go into the first document pane; if the layout has none, they fall
                // through to the destination container, because paneName is still null.
                var pane = layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
                if (pane != null)
                {
                    pane.Children.Add(anchorableToShow);
                    return true;
                }
            }

            LayoutAnchorablePane p = null;

            if (paneName != null)
            {
                // Panes are looked up by Name, so the layout must have anchorable panes named
                // exactly "LeftPane", "BottomPane" and "RightTopPane". If one is missing, the
                // content goes to the destination container.
                p = layout.Descendents().OfType<LayoutAnchorablePane>().FirstOrDefault(d => d.Name == paneName);
                if (p != null)
                {
                    p.Children.Add(anchorableToShow);
                    return true;
                }
            }
            // Used when no named pane matched or was found, as long as the destination is an
            // anchorable pane.
            p = destinationContainer as LayoutAnchorablePane;
            if (p != null)
            {
                p.Children.Add(anchorableToShow);
                return true;
            }
            // Returning false leaves the insertion to the docking manager.
            return false;
        }

        /// <summary>
        /// Method called before inserting a new <see cref="LayoutDocument" /> in the layout.
        /// Leaves the insertion to the docking manager.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="documentToShow">The document.</param>
        /// <param name="destinationContainer">The destination container.</param>
        /// <returns></returns>
        public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument documentToShow, ILayoutContainer destinationContainer)
        {
            // Documents are never placed here; the docking manager always inserts them itself.
            return false;
        }
    }
}
