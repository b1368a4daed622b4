using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Model tree panel. It holds one child tree view model for each branch and starts the creation
    /// command that matches the entity type picked in the tree.
    /// </summary>
    public class ElementsTreeViewModel : AnchorableViewModel
    {
        GlobalParametersTreeViewModel _globalParametersTreeVM;

        GeometryTreeViewModel _geometryTreeVM;
        MaterialsTreeViewModel _materialsTreeVM;

        BETypesTreeViewModel _beTypesTreeVM;
        RETypesTreeViewModel _reTypesTreeVM;
        SpringTypesTreeViewModel _springTypesTreeVM;
        InterfaceTypesTreeViewModel _interfaceTypesTreeVM;
        FEMeshParamsTreeViewModel _feMeshParamsTreeVM;

        AnalysisTreeViewModel _analysisTreeVM;

        /// <summary>
        /// Each child tree view model is built once here and kept for the life of the panel. The
        /// getters below always return these same instances.
        /// </summary>
        public ElementsTreeViewModel(string title)
            : base(title, AnchorableWindows.Elements)
        {
            _globalParametersTreeVM = new GlobalParametersTreeViewModel();

            _geometryTreeVM   = new GeometryTreeViewModel();
            _materialsTreeVM  = new MaterialsTreeViewModel();

            _beTypesTreeVM          = new BETypesTreeViewModel();
            _reTypesTreeVM          = new RETypesTreeViewModel();
            _springTypesTreeVM      = new SpringTypesTreeViewModel();
            _interfaceTypesTreeVM   = new InterfaceTypesTreeViewModel();
            _feMeshParamsTreeVM     = new FEMeshParamsTreeViewModel();

            _analysisTreeVM   = new AnalysisTreeViewModel();
        }

        public GlobalParametersTreeViewModel GlobalParametersTreeVM
        {
            get { return _globalParametersTreeVM; }
        }

        public GeometryTreeViewModel GeometryTreeVM
        {
            get { return _geometryTreeVM; }
        }

        public MaterialsTreeViewModel MaterialsTreeVM
        {
            get { return _materialsTreeVM; }
        }

        public BETypesTreeViewModel BETypesTreeVM
        {
            get { return _beTypesTreeVM; }
        }

        /// <summary>
        /// The property name is singular, unlike its field and the other properties. Bindings have
        /// to use this exact name.
        /// </summary>
        public RETypesTreeViewModel RETypeTreeVM
        {
            get { return _reTypesTreeVM; }
        }

        public SpringTypesTreeViewModel SpringTypesTreeVM
        {
            get { return _springTypesTreeVM; }
        }

        public InterfaceTypesTreeViewModel InterfaceTypesTreeVM
        {
            get { return _interfaceTypesTreeVM; }
        }

        public FEMeshParamsTreeViewModel FEMeshParamsTreeVM
        {
            get { return _feMeshParamsTreeVM; }
        }

        public AnalysisTreeViewModel AnalysisTreeVM
        {
            get { return _analysisTreeVM; }
        }

        /// <summary>
        /// Maps a tree entity type to the command or dialog that creates a new entity of that kind.
        /// Types without a case fall through to default and do nothing, so a new enum value needs
        /// its own case here.
        /// </summary>
        public void StartCreatingNewEntity(EntityDataTypes type)
        {
            switch (type)
            {
                // Geometry collections start their own creation commands with no parameter.
                case EntityDataTypes.PointCollection:
                    PointsCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.CurveCollection:
                    LinesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.SurfaceCollection:
                    SurfacesByEdgesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.SolidCollection:
                    SolidsBySurfacesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.Interfaces2dCollection:
                    Interfaces2dCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.Interfaces3dCollection:
                    Interfaces3dCreateCommand.Instance.Execute(null);
                    break;
                // The interface branch chooses the interface element main type from the project's
                // SpaceType. DIM1 selects INTERFACE2D, and any other space type selects
                // INTERFACE3D.
                case EntityDataTypes.InterfaceCollection:
                    if (PreProject.Instance.SpaceType == SpaceType.Atena2D)
                        ElementTypeCreateCommand.Instance.Execute(ElementTypes.InterfaceMainType.INTERFACE2D);
                    else
                        ElementTypeCreateCommand.Instance.Execute(ElementTypes.InterfaceMainType.INTERFACE3D);
                    break;
                case EntityDataTypes.SpringCollection:
                    // The spring branch also chooses by SpaceType. DIM1 selects Spring3d, and any
                    // other space type selects Spring2d. This pairing is the opposite of the
                    // interface branch above, so keep the two branches in step only on purpose.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena2D)
                        ElementTypeCreateCommand.Instance.Execute(ElementTypes.SpringMainType.Spring3d);
                    else
                        ElementTypeCreateCommand.Instance.Execute(ElementTypes.SpringMainType.Spring2d);
                    break;
                // Every concrete element collection and element family passes the entity type
                // itself as the parameter. The element type command then decides which element it
                // creates.
                case EntityDataTypes.Pipe3dCollection:
                case EntityDataTypes.Beam2d4NCollection:
                case EntityDataTypes.Beam2d5NCollection:
                case EntityDataTypes.Beam2d6NCollection:
                case EntityDataTypes.Beam2d7NCollection:
                case EntityDataTypes.Beam3d6NCollection:
                case EntityDataTypes.Beam3d11NCollection:
                case EntityDataTypes.Beam3d18NCollection:
                case EntityDataTypes.Beam3d19NCollection:
                case EntityDataTypes.Bar2d4NCollection:
                case EntityDataTypes.Bar2d5NCollection:
                case EntityDataTypes.Bar2d6NCollection:
                case EntityDataTypes.Bar2d7NCollection:
                case EntityDataTypes.Bar3d6NCollection:
                case EntityDataTypes.Bar3d11NCollection:
                case EntityDataTypes.Bar3d18NCollection:
                case EntityDataTypes.Bar3d19NCollection:
                case EntityDataTypes.Shell4NCollection:
                case EntityDataTypes.Shell6NCollection:
                case EntityDataTypes.Shell8NCollection:
                case EntityDataTypes.Shell9NCollection:
                case EntityDataTypes.Membrane4NCollection:
                case EntityDataTypes.Membrane6NCollection:
                case EntityDataTypes.Membrane8NCollection:
                case EntityDataTypes.Membrane9NCollection:
                case EntityDataTypes.PlaneStrain3NCollection:
                case EntityDataTypes.PlaneStrain6NCollection:
                case EntityDataTypes.PlaneStrain8NCollection:
                case EntityDataTypes.PlaneStrain9NCollection:
                case EntityDataTypes.PlaneStress3NCollection:
                case EntityDataTypes.PlaneStress6NCollection:
                case EntityDataTypes.PlaneStress8NCollection:
                case EntityDataTypes.PlaneStress9NCollection:
                case EntityDataTypes.Solid4NCollection:
                case EntityDataTypes.Solid8NCollection:
                case EntityDataTypes.Solid10NCollection:
                case EntityDataTypes.Solid20NCollection:
                case EntityDataTypes.Solid27NCollection:
                case EntityDataTypes.Membrane:
                case EntityDataTypes.Plate:
                case EntityDataTypes.PlaneStrain:
                case EntityDataTypes.PlaneStress:
                case EntityDataTypes.Axisymmetric:
                case EntityDataTypes.Solid3d:
                case EntityDataTypes.Shell:
                case EntityDataTypes.Pipe3d:
                case EntityDataTypes.Beam2d:
                case EntityDataTypes.Beam3d:
                case EntityDataTypes.Bar2d:
                case EntityDataTypes.Bar3d:
                    ElementTypeCreateCommand.Instance.Execute(type);
                    break;
                // Each material entry opens the material dialog with the matching MaterialType.
                // The entity and material enums share member names but are different types, so
                // each one is mapped explicitly.
                case EntityDataTypes.Steel:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Steel);
                    break;
                case EntityDataTypes.Glass:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Glass);
                    break;
                case EntityDataTypes.General:
                    MaterialDialogCommand.Instance.Execute(MaterialType.General);
                    break;
                case EntityDataTypes.Liquid:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Liquid);
                    break;
                case EntityDataTypes.Reinforcing:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Reinforcing);
                    break;
                case EntityDataTypes.Venting:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Venting);
                    break;
                case EntityDataTypes.Connections:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Connections);
                    break;
                case EntityDataTypes.Springs:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Springs);
                    break;
                case EntityDataTypes.Concrete:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Concrete);
                    break;
                // Load cases, functions, construction process, solution parameters, tasks and
                // selections start their create commands with no parameter.
                case EntityDataTypes.LoadCase:
                    LoadCaseCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.FunctionsCollection:
                    FunctionCreateDialogCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.ConstructionProcess:
                    ConstructionProcessCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.SolutionParameters:
                    SolutionParametersCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.Task:
                    TaskCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.SelectionCollection:
                    SelectionCreateCommand.Instance.Execute(null);
                    break;
                default:
                    break;
            }
        }
    }
}
