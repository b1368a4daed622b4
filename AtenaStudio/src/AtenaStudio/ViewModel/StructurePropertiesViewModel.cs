namespace AtenaStudio.ViewModel {
    using AtenaStudio.ObjectModel;
    using AtenaStudio.UserInterface;
    using AtenaStudio.Graphics;
    using RennoVex;

    /// <summary>
    /// View model of structure properties window
    /// </summary>
    public class StructurePropertiesViewModel : DialogViewModel {
        private Project project;
        private PostProcessScene scene;
        private PostProcess postProcess;
        private GeneralPropertiesViewModel generalPropertiesViewModel;
        private VectorPropertiesViewModel vectorPropertiesViewModel;
        private TensorPropertiesViewModel tensorPropertiesViewModel;
        private Evolution1DPropertiesViewModel evolution1DPropertiesViewModel;
        private CutClippingPropertiesViewModel cutClippingPropertiesViewModel;
        private ColorScalePropertiesViewModel colorScalePropertiesViewModel;

        /// <summary>
        /// Constructs the view model instance
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="project"></param>
        /// <param name="resultType">if not null, selects given result type as active</param>
        public StructurePropertiesViewModel(PostProcessScene scene, Project project, ResultType? resultType = null) {
            this.project = project;
            this.scene = scene;
            this.postProcess = scene.PostProcessObject;

            // The vector and tensor panels receive this parent view model, while the other panels
            // receive only the scene and project.
            this.generalPropertiesViewModel = new GeneralPropertiesViewModel(scene, project);
            this.vectorPropertiesViewModel = new VectorPropertiesViewModel(scene, project, this);
            this.tensorPropertiesViewModel = new TensorPropertiesViewModel(scene, project, this);
            this.evolution1DPropertiesViewModel = new Evolution1DPropertiesViewModel(scene, project);
            this.cutClippingPropertiesViewModel = new CutClippingPropertiesViewModel(scene, project);
            this.colorScalePropertiesViewModel = new ColorScalePropertiesViewModel(scene, project, resultType);
        }

        /// <summary>
        /// when true, the parameters are applied to scene when ok button is clicked
        /// </summary>
        public bool StateChanged { get; set; }

        /// <summary>
        /// General properties view model
        /// </summary>
        public GeneralPropertiesViewModel GeneralPropertiesViewModel {
            get {
                return generalPropertiesViewModel;
            }
        }

        /// <summary>
        /// Vector properties view model
        /// </summary>
        public VectorPropertiesViewModel VectorPropertiesViewModel {
            get {
                return vectorPropertiesViewModel;
            }
        }

        /// <summary>
        /// Tensor properties view model
        /// </summary>
        public TensorPropertiesViewModel TensorPropertiesViewModel {
            get {
                return tensorPropertiesViewModel;
            }
        }

        /// <summary>
        /// 1D evolution properties view model
        /// </summary>
        public Evolution1DPropertiesViewModel Evolution1DPropertiesViewModel {
            get {
                return evolution1DPropertiesViewModel;
            }
        }

        /// <summary>
        /// Cut clipping view model
        /// </summary>
        public CutClippingPropertiesViewModel CutClippingPropertiesViewModel {
            get {
                return cutClippingPropertiesViewModel;
            }
        }

        /// <summary>
        /// Color scale view model
        /// </summary>
        public ColorScalePropertiesViewModel ColorScalePropertiesViewModel {
            get {
                return colorScalePropertiesViewModel;
            }
        }


        /// <summary>
        /// Executes after Apply image is pressed
        /// </summary>
        protected override void ApplyExecute() {
            applyChanges();
            base.ApplyExecute();
        }

        /// <summary>
        /// Executes after OK image is pressed
        /// </summary>
        protected override void OKExecute() {
            // OK applies the edits only when StateHasChanged reports a change, whereas Apply
            // always writes them.
            if (StateHasChanged()) {
                applyChanges();
            }
            base.OKExecute();
        }

        /// <summary>
        /// All panels write their values into the shared scene and post process before a single
        /// redraw is invoked, so the scene is redrawn once with the complete set of edits instead
        /// of once per panel.
        /// </summary>
        private void applyChanges() {
            generalPropertiesViewModel.ApplyChanges();
            cutClippingPropertiesViewModel.ApplyChanges();
            evolution1DPropertiesViewModel.ApplyChanges();
            tensorPropertiesViewModel.ApplyChanges();
            vectorPropertiesViewModel.ApplyChanges();
            colorScalePropertiesViewModel.ApplyChanges();

            scene.InvokeRedraw(true, false);
        }

        /// <summary>
        /// Each child panel is disposed before the base dialog, because this view model created
        /// them and owns them.
        /// </summary>
        protected override void Dispose(bool disposing) {
            generalPropertiesViewModel.Dispose();
            cutClippingPropertiesViewModel.Dispose();
            evolution1DPropertiesViewModel.Dispose();
            tensorPropertiesViewModel.Dispose();
            vectorPropertiesViewModel.Dispose();
            colorScalePropertiesViewModel.Dispose();

            base.Dispose(disposing);
        }
    }
}
