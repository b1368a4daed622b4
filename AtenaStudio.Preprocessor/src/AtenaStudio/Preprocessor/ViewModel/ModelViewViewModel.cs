/*
 * Links one numbered model window to its view and rendering scenes. The constructor builds the
 * view, takes its pre-processing scene, stamps the scene with the window id and subscribes to
 * events of the matching post-processing scene. When that scene requests its initial state, the
 * handler resets which entity types the post-process object draws; when the scene requests
 * closing, the window's close command runs. Activating one model window makes it the only one that
 * shows the active icon. Dispose detaches the scene events and disposes the scene and control
 * before the base.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using RennoVex;

using System;
using System.Linq;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.ViewModel {
    /// <summary>
    /// ModelWindow view model.
    /// </summary>
    public class ModelViewViewModel : AnchorableViewModel {
        private int id;
        private ModelViewView modelViewView;
        private PreProcessScene preScene;

        /// <summary>
        /// Both icons are read from application resources once per instance; a missing key, or a
        /// resource that is not a DrawingImage, leaves the field null.
        /// </summary>
        readonly ImageSource selectedIconSource = System.Windows.Application.Current.Resources["__okno_aktivniDrawingImage"] as DrawingImage;
        readonly ImageSource inactiveIconSource = System.Windows.Application.Current.Resources["__okno_neaktivniDrawingImage"] as DrawingImage;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title">ViewWindow title</param>
        public ModelViewViewModel(string title, int id)
            : base(title, AnchorableWindows.ModelView) {

            this.id = id;
            // Appends the id so each model window has its own content id; for example, id 2 adds
            // "_2" to the base id.
            this.contentId += "_" + id.ToString();

            modelViewView = new ModelViewView();

            // The scene belongs to the view's control, so it must be read after the view is
            // created.
            preScene = modelViewView.ModelViewControl.PreScene;
            preScene.Id = id;

            ToolbarViewModel = new ModelViewToolbarViewModel(this);

            PostScene.NeedsToLoadInitialState += PostScene_NeedsToLoadInitialState;
            PostScene.NeedsToClose += PostScene_NeedsToClose;

        }

        private void PostScene_NeedsToLoadInitialState(object sender, EventArgs e) {
            if (PostProcessObject != null) {
                PostProcessObject.UnsetAllDrawEntityTypes();
                // Starts from an empty set. The FE model is drawn only when all three scene
                // settings allow it, while the T3d curve, vertex, surface, patch, region and shell
                // types and the wire and solid modes are re-enabled whenever a post-process object
                // exists.
                if (preScene.Settings.CanShowFEOrT3dModel && preScene.Settings.ShowFEModel && preScene.Settings.ShowFEOrT3dModel) {
                    PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_FE);
                }
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_CURVE);
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_VERTEX);
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_SURFACE);
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_PATCH);
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_REGION);
                PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_SHELL);
                PostProcessObject.SetDrawT3dWire(true);
                PostProcessObject.SetDrawT3DSolid(true);
            }
            // Runs even when there is no post-process object.
            PreWindowManager.Instance.UpdateFEMeshSettings();
        }

        private void PostScene_NeedsToClose(object sender, EventArgs e) {
            CloseCommand.Execute(null);
        }

        public void UpdateIconSource() {
            RaisePropertyChanged("IconSource");
        }

        public int Id {
            get {
                return id;
            }
        }

        /// <summary>
        /// Picks one of the two cached icons according to HasActiveIcon; it can return null if the
        /// resource lookup failed.
        /// </summary>
        public override ImageSource IconSource {
            get {
                if (HasActiveIcon) {
                    return selectedIconSource;
                }
                else {
                    return inactiveIconSource;
                }
            }
        }

        public override bool HasActiveIcon {
            get {
                return base.HasActiveIcon;
            }
            set {
                // Raises IconSource only on a real change, since that icon is derived from this
                // flag.
                if (base.HasActiveIcon != value) {
                    base.HasActiveIcon = value;
                    RaisePropertyChanged("IconSource");
                }
            }
        }

        /// <summary>
        /// Only becoming active updates icons: every model window, this one included, is set so
        /// that only this one shows the active icon. Becoming inactive changes no icon.
        /// </summary>
        public override bool IsActive {
            get {
                return base.IsActive;
            }
            set {
                if (base.IsActive != value) {
                    base.IsActive = value;
                    if (value) {
                        foreach (ModelViewViewModel other in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>()) {
                            other.HasActiveIcon = other == this;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ModelView view.
        /// </summary>
        public ModelViewView ModelViewView {
            get {
                return modelViewView;
            }
        }

        public PreProcessScene PreScene {
            get {
                return preScene;
            }
        }

        public PostProcessScene PostScene {
            get {
                return preScene.PostScene;
            }
        }

        public PostProcess PostProcessObject {
            get {
                return PostScene.PostProcessObject;
            }
        }

        public ModelViewToolbarViewModel ToolbarViewModel {
            get;
            private set;
        }

        /// <summary>
        /// Events are removed while PostScene is still reachable through the scene. The scene and
        /// control are disposed next, and base disposal runs last.
        /// </summary>
        protected override void Dispose(bool disposing) {
            PostScene.NeedsToLoadInitialState -= PostScene_NeedsToLoadInitialState;
            PostScene.NeedsToClose -= PostScene_NeedsToClose;
            PreScene.Dispose();
            modelViewView.ModelViewControl.Dispose();
            base.Dispose(disposing);
        }

    }
}
