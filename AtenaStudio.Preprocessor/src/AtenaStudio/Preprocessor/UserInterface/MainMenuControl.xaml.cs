/*
 * Builds the dynamic parts of the main menu in code and keeps them in step with shared application
 * state. The plugin submenu is rebuilt from `TemplatesManager.Plugins` and
 * `DataCenter.Instance.Plugins` whenever either of them changes, and the undo/redo headers follow
 * `UndoRedo.Instance` property changes. Several Loaded and SubmenuOpened handlers fill their
 * submenus: the model-view window list, the test submenus, the element-type list and the viewport
 * command parameters. In the control's Loaded handler, command parameters are assigned before
 * gesture text is looked up, because `CommandGestures.GetGesture` is keyed by both the command and
 * its parameter.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Tests;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Logika interakce pro MainMenuControl.xaml
    /// </summary>
    public partial class MainMenuControl
    {

        public MainMenuControl()
        {
            // Must run before the subscriptions below, because the named XAML elements such as
            // ModelViewMenu, TATestMenu and PluginsMenu are null until it does.
            InitializeComponent();

            ModelViewMenu.Loaded += ModelViewMenu_Loaded;
            TATestMenu.Loaded += MenuItemTest_Loaded;
            UndoRedo.Instance.PropertyChanged += UndoRedo_PropertyChanged;
            // The menu is built once here, so plugins and templates that already exist appear
            // before either of the two events fires.
            setupPluginsMenu();
            DataCenter.Instance.Plugins.CollectionChanged += Plugins_CollectionChanged;
            TemplatesManager.TemplatesWereLoaded += setupPluginsMenu;
        }

        /// <summary>
        /// Every kind of collection change (add, remove, reset) causes a full rebuild, so the event
        /// arguments are ignored.
        /// </summary>
        private void Plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            setupPluginsMenu();
        }

        /// <summary>
        /// The UriSource is applied when EndInit runs, so it has to be set between BeginInit and
        /// EndInit; `new Uri(string)` expects an absolute path or URI.
        /// </summary>
        private BitmapImage setupBitmapImage(string imageSrc)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(imageSrc);
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// The icon is set only when the plugin names an image file that exists; otherwise the item
        /// keeps no icon. FindResource throws if the style key cannot be found.
        /// </summary>
        private void setupPluginImage(Plugin plugin, MenuItem pluginItem)
        {
            if (plugin.Image != null && System.IO.File.Exists(plugin.Image))
            {
                BitmapImage bitmapImage = setupBitmapImage(plugin.Image);
                pluginItem.Icon = new System.Windows.Controls.Image()
                {
                    Source = bitmapImage,
                    Style = this.FindResource("MyImageStyle") as System.Windows.Style
                };
            }
        }

        /// <summary>
        /// Rebuilds the submenu from scratch. First comes an Add submenu of template plugins not
        /// yet instantiated, then a separator, then one entry per instantiated plugin with Open and
        /// Remove. For example, with templates A, B and C and one plugin named B, Add lists A and
        /// C, and below the separator B has Open and Remove.
        /// </summary>
        private void setupPluginsMenu()
        {
            PluginsMenu.Items.Clear();
            var addItem = new MenuItem
            {
                Header = "Add",
            };
            PluginsMenu.Items.Add(addItem);

            foreach (var p in TemplatesManager.Plugins)
            {
                // A template is offered only when no existing plugin's Name equals its Prototype
                // string, so each prototype can be added at most once.
                if (!DataCenter.Instance.Plugins.Select(existing => existing.Name).Contains(p.Prototype))
                {
                    // The same dialog command receives the prototype string here, but the plugin's
                    // Id from Open below.
                    var item = new MenuItem
                    {
                        Header = p.Prototype,
                        Command = PluginDialogCommand.Instance,
                        CommandParameter = p.Prototype
                    };
                    setupPluginImage(p, item);
                    addItem.Items.Add(item);
                }
            }
            // If no templates are loaded, or all of them are already instantiated, Add stays
            // visible but disabled.
            if (addItem.Items.Count == 0) { addItem.IsEnabled = false; };
            
            
            // The separator is added only when plugin entries follow it.
            if (DataCenter.Instance.Plugins.Count > 0)
                PluginsMenu.Items.Add(new Separator());
            
            foreach (var p in DataCenter.Instance.Plugins)
            {
                var pluginItem = new MenuItem
                {
                    Header = p.Name
                };
                setupPluginImage(p, pluginItem);
                PluginsMenu.Items.Add(pluginItem);

                var openMenuItem = new MenuItem
                {
                    Header = "Open",
                    Command = PluginDialogCommand.Instance,
                    CommandParameter = p.Id
                };
                pluginItem.Items.Add(openMenuItem);

                // Remove passes the plugin object itself as its parameter, not its Id.
                var removeMenuItem = new MenuItem()
                {
                    Header = "Remove",
                    Icon = new System.Windows.Controls.Image()
                    {
                        Source = FindResource("__deleteIconDrawingImage") as System.Windows.Media.DrawingImage
                    },
                    Command = PluginDeleteCommand.Instance,
                    CommandParameter = p
                };
                pluginItem.Items.Add(removeMenuItem);
            }
        }

        private void setupBETypesControl()
        {
            bool isFirstItem = true;
            // The first localized enum entry is always skipped by the isFirstItem check below.
            var enumItems = typeof(BEMainType).GetLocalized().ToList();
            // i counts only the items actually inserted, so they fill positions from 0 without
            // gaps and sit ahead of any items declared in XAML. With enum items X0 to X3, where X1
            // is rejected by the helper, X2 goes to index 0 and X3 to index 1.
            var i = 0;
            foreach (var enumItem in enumItems)
            {
                if (isFirstItem)
                {
                    isFirstItem = false;
                    continue;
                }
                // Only the kinds BETypeHelper makes a record for are offered.
                if (BETypeHelper.CreateBEType((BEMainType)enumItem.EnumItem) == null)
                    continue;
                // A missing display name becomes an empty header instead of null.
                var itemName = enumItem.ItemDisplayName ?? "";

                var menuItem = new MenuItem
                {
                    Command = ElementTypeCreateCommand.Instance,
                    CommandParameter = enumItem.EnumItem
                };

                // The gesture lookup needs Command and CommandParameter already set; an empty
                // result leaves InputGestureText untouched.
                string gesture = CommandGestures.GetGesture(menuItem.Command, menuItem.CommandParameter);
                if (!string.IsNullOrEmpty(gesture))
                    menuItem.InputGestureText = gesture;

                menuItem.Header = itemName;
                beTypesName.Items.Insert(i, menuItem);

                ++i;
            }
        }

        private void UndoRedo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the header whose text changed is rebuilt, and non-blank text is quoted.
            // UndoText "Move node" gives `_Undo "Move node"`, and blank text gives "_Undo " with a
            // trailing space. The underscore marks U as the access key.
            if (e.PropertyName == "UndoText")
                UndoItem.Header = String.Format("_Undo {0}", (String.IsNullOrWhiteSpace(UndoRedo.Instance.UndoText) ? String.Empty : "\"" + UndoRedo.Instance.UndoText + "\""));
            if (e.PropertyName == "RedoText")
                RedoItem.Header = String.Format("_Redo {0}", (String.IsNullOrWhiteSpace(UndoRedo.Instance.RedoText) ? String.Empty : "\"" + UndoRedo.Instance.RedoText + "\""));
        }

        /// <summary>
        /// Runs when TATestMenu loads, yet fills all five test submenus at once.
        /// </summary>
        private void MenuItemTest_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TestPP.CreateSubmenus(PPTestMenu);
            TestTA.CreateSubmenus(TATestMenu);
            TestMZ.CreateSubmenus(MZTestMenu);
            TestCC.CreateSubmenus(CCTestMenu);
            TestCCGL.CreateSubmenus(CCGLTestMenu);
        }

        private void OpenRecentMenuItem_Initialized(object sender, EventArgs e)
        {
            // Hands the Open Recent item to DataCenter; senders that are not a MenuItem are
            // ignored.
            if (sender is MenuItem item) DataCenter.Instance.RecentFilesMenuItem = item;
        }

        private void FileMenu_SubmenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void ViewportsMenu_SubmenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            // The viewport commands act on the viewport the other commands refer to, read when the
            // submenu opens: the settings dialog takes its view model, the tab toggle its Id.
            var viewport = PreWindowManager.Instance?.GetReferencedModelViewVM();
            // If there is no window manager or no referenced viewport, both parameters become
            // null.
            ViewportsSettingsItem.CommandParameter = viewport;
            ViewportsTabToggleItem.CommandParameter = viewport?.Id;
        }

        /// <summary>
        /// Adds one numbered recent-file entry. Files that no longer exist get no command and are
        /// shown disabled.
        /// </summary>
        private void CreateRecentMenuItem(MenuItem parentItem, int id, RecentFileRecord rp)
        {
            var newItem = new MenuItem();
            if (rp.Exists)
            {
                newItem.Command = ProjectOpenRecentCommand.Instance;
                newItem.CommandParameter = rp;
            }
            // Ids below 10 are right-aligned in width 3, so id 3 gives "  3  path" and id 12 gives
            // "12  path".
            string numberFormat = id < 10 ? "{0,3}  {1}" : "{0}  {1}";
            newItem.Header = string.Format(numberFormat, id, rp.ShortenPath);
            newItem.IsEnabled = rp.Exists;
            parentItem.Items.Add(newItem);
        }

        private void ModelViewMenu_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The list is cleared on every load so that repeated loads do not duplicate items; it
            // stays empty if no window manager exists.
            ModelViewMenu.Items.Clear();
            if (PreWindowManager.Instance == null) return;

            var newModelViewItem = new MenuItem
            {
                Header = "New model view",
                Command = PreWindowManager.Instance.MainMenuVM.CreateNewWindowCommand,
                CommandParameter = AnchorableWindows.ModelView.ToString()
            };
            newModelViewItem.InputGestureText = CommandGestures.GetGesture(newModelViewItem.Command, newModelViewItem.CommandParameter);
            ModelViewMenu.Items.Add(newModelViewItem);

            var copyImageToClipboardItem = new MenuItem
            {
                Header = "Copy active view to clipboard",
                Command = CopyToClipboardCommand.Instance
            };
            // This command has no parameter, so its gesture is looked up with null.
            copyImageToClipboardItem.InputGestureText = CommandGestures.GetGesture(copyImageToClipboardItem.Command, null);
            ModelViewMenu.Items.Add(copyImageToClipboardItem);

            // The query is deferred, so Count() and the loop below each enumerate Anchorables.
            // Cast throws if any ModelView anchorable is not a ModelViewViewModel.
            var modelViews = PreWindowManager.Instance.Anchorables.Where(a => a.Type == AnchorableWindows.ModelView);
            if (modelViews.Count() > 0)
            {
                ModelViewMenu.Items.Add(new Separator());
                foreach (ModelViewViewModel model in modelViews.Cast<ModelViewViewModel>())
                {
                    var modelWindowItem = new MenuItem()
                    {
                        Header = model.Title,
                        Command = PreWindowManager.Instance.MainMenuVM.ShowWindowCommand,
                        CommandParameter = model.Id,
                        IsCheckable = true,
                        IsChecked = model.IsVisible
                    };
                    ModelViewMenu.Items.Add(modelWindowItem);
                }
            }
        }

        /// <summary>
        /// Reads each item's current Command and CommandParameter, so it must be called after the
        /// parameters are assigned. It writes whatever GetGesture returns, including an empty
        /// value.
        /// </summary>
        private void setupGestures(params MenuItem[] menuItems)
        {
            foreach (var mi in menuItems)
                mi.InputGestureText = CommandGestures.GetGesture(mi.Command, mi.CommandParameter);
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Recent files menu item gestures setup
            {
                // The recent lists hold RecentFileRecord data objects, not MenuItems; only the
                // first record gets the shortcut, and the others have theirs cleared.
                int itemLength = recentOpenName.Items.Count;
                for (int i = 0; i < itemLength; i++)
                {
                    var item = recentOpenName.Items[i] as RecentFileRecord;
                    if (item != null)
                    {
                        if (i == 0)
                            item.KeyGesture = CommandGestures.GetGesture(ProjectOpenRecentCommand.Instance, null);
                        else
                            item.KeyGesture = null;
                    }
                }
            }

            {
                // The import list follows the same rule, using the gesture of the import-recent
                // command.
                int itemLength = recentImportName.Items.Count;
                for (int i = 0; i < itemLength; i++)
                {
                    var item = recentImportName.Items[i] as RecentFileRecord;
                    if (item != null)
                    {
                        if (i == 0)
                            item.KeyGesture = CommandGestures.GetGesture(ImportRecentCommand.Instance, null);
                        else
                            item.KeyGesture = null;
                    }
                }
            }
            // Adds the element-type entries to beTypesName; see setupBETypesControl.
            setupBETypesControl(); // T3d|BeamTypes menú v mainMenu
                                   // FE Mesh
            feMeshSizePoint.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size);
            feMeshSizeCurve.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Size);
            feMeshSizeSurface.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Size);
            feMeshSizeSolid.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Size);
            feMeshTypeSurface.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Type);
            feMeshTypeSolid.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Type);
            feMeshAdvancedPoint.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Advanced);
            feMeshAdvancedCurve.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Advanced);
            feMeshAdvancedSurface.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Advanced);
            feMeshExtrusionSolid.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Extrusion);
            setupGestures(feMeshSizePoint, feMeshSizeCurve, feMeshSizeSurface, feMeshSizeSolid,
                          feMeshTypeSurface, feMeshTypeSolid,
                          feMeshAdvancedPoint, feMeshAdvancedCurve, feMeshAdvancedSurface, feMeshExtrusionSolid);
            // FE Mesh Show
            feMeshSizePointShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size);
            feMeshSizeCurveShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Size);
            feMeshSizeSurfaceShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Size);
            feMeshSizeSolidShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Size);
            feMeshSizeAllShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Size);
            feMeshTypeSurfaceShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Type);
            feMeshTypeSolidShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Type);
            feMeshTypeAllShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Type);
            feMeshAdvancedPointShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Advanced);
            feMeshAdvancedCurveShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Advanced);
            feMeshAdvancedSurfaceShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Advanced);
            feMeshAdvancedAllShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Advanced);
            feMeshExtrusionSolidShow.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Extrusion);
            setupGestures(feMeshSizePointShow, feMeshSizeCurveShow, feMeshSizeSurfaceShow, feMeshSizeSolidShow, feMeshSizeAllShow,
                          feMeshTypeSurfaceShow, feMeshTypeSolidShow, feMeshTypeAllShow,
                          feMeshAdvancedPointShow, feMeshAdvancedCurveShow, feMeshAdvancedSurfaceShow, feMeshAdvancedAllShow,
                          feMeshExtrusionSolidShow);

        }
    }

}
