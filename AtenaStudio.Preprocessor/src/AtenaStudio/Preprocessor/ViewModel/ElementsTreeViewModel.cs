/*
 * Groups the view models of the elements pane: global parameters, geometry, materials, element
 * types, mesh parameters and analysis. It creates each of them once in its constructor and exposes
 * them read-only. It also maps a requested entity type to the singleton command that starts
 * creating that entity. Geometry and analysis commands run with a null parameter. Element types
 * all go through one command, with either a main-type value or the entity type itself. Materials
 * all open one dialog with the matching MaterialType, and entity types with no case do nothing.
 */
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ElementsTreeViewModel : AnchorableViewModel
    {
        /// <summary>
        /// Each child tree view model is assigned only in the constructor, so every getter below
        /// returns the same instance for the lifetime of this pane.
        /// </summary>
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
        /// Registers the pane under AnchorableWindows.Elements and passes the title to the base
        /// unchanged.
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
        /// The property name is singular (RETypeTreeVM) while the field is plural, so bindings must
        /// use the singular name.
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
        /// Only starts creation. Each branch hands off to a command's Instance.Execute and then
        /// leaves the switch, so any dialog or validation happens inside that command. Example:
        /// GmCurve runs LinesCreateCommand with null, and ConcreteMaterial runs
        /// MaterialDialogCommand with MaterialType.Concrete.
        /// </summary>
        public void StartCreatingNewEntity(EntityDataTypes type)
        {
            switch (type)
            {
                // Each geometry entity has its own create command, called with a null parameter.
                // Surfaces are started from edges and solids from surfaces, by the commands chosen
                // here.
                case EntityDataTypes.GmPoint:
                    PointsCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.GmCurve:
                    LinesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.GmSurface:
                    SurfacesByEdgesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.GmSolid:
                    SolidsBySurfacesCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.GmInterface2d:
                    Interfaces2dCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.GmInterface3d:
                    Interfaces3dCreateCommand.Instance.Execute(null);
                    break;
                // The interface and spring families choose the main type from the project's
                // SpaceType: 2D projects get the 2D interface and point springs.
                case EntityDataTypes.InterfaceType:
                    // Any space type other than Atena2D falls to the Interface3D branch, not only
                    // a 3D one.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena2D)
                        ElementTypeCreateCommand.Instance.Execute(Data.ElementTypes.InterfaceMainType.Interface2D);
                    else
                        ElementTypeCreateCommand.Instance.Execute(Data.ElementTypes.InterfaceMainType.Interface3D);
                    break;
                // A spring always uses SpringMainType.SpringPointType, whatever the project's
                // space type.
                case EntityDataTypes.SpringType:
                    ElementTypeCreateCommand.Instance.Execute(Data.ElementTypes.SpringMainType.SpringPointType);
                    break;
                // Every concrete element family passes the entity type itself as the parameter. The
                // element type command then decides which element it creates.
                case EntityDataTypes.BEType:
                case EntityDataTypes.BEBeamType:
                case EntityDataTypes.BEChimneyType:
                case EntityDataTypes.BEColumnType:
                case EntityDataTypes.BECoveringType:
                case EntityDataTypes.BECurtainWallType:
                case EntityDataTypes.BEFootingType:
                case EntityDataTypes.BEMemberType:
                case EntityDataTypes.BEPileType:
                case EntityDataTypes.BEPlateType:
                case EntityDataTypes.BEProxyType:
                case EntityDataTypes.BERailingType:
                case EntityDataTypes.BERampFlightType:
                case EntityDataTypes.BESlabType:
                case EntityDataTypes.BEStairFlightType:
                case EntityDataTypes.BEWallType:
                // The generic BEType and REType values go through here as well, not only their
                // specific subtypes.
                case EntityDataTypes.REType:
                case EntityDataTypes.REBarType:
                case EntityDataTypes.REMeshType:
                case EntityDataTypes.RETendonType:
                case EntityDataTypes.RECircumferentialBarType:
                case EntityDataTypes.RECircumferentialMembraneType:
                case EntityDataTypes.RERadialMembraneType:
                // SpringPointType here passes the entity type itself, while SpringType above
                // passes SpringMainType.SpringPointType. Both reach the same command, but with
                // parameters of different types.
                case EntityDataTypes.SpringPointType:
                case EntityDataTypes.SpringCurveType:
                case EntityDataTypes.SpringSurfaceType:
                // Interface2DType and Interface3DType pass the entity type directly. InterfaceType
                // above instead passes an InterfaceMainType picked by the project's space type.
                case EntityDataTypes.Interface2DType:
                case EntityDataTypes.Interface3DType:
                    ElementTypeCreateCommand.Instance.Execute(type);
                    break;
                // Each material entry opens the material dialog with the matching MaterialType.
                case EntityDataTypes.ConcreteMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Concrete);
                    break;
                case EntityDataTypes.CreepMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Creep);
                    break;
                case EntityDataTypes.ElasticMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Elastic);
                    break;
                case EntityDataTypes.InterfaceMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Interface);
                    break;
                case EntityDataTypes.ReinforcementMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Reinforcement);
                    break;
                case EntityDataTypes.SoilRockMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.SoilRock);
                    break;
                case EntityDataTypes.SpringMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Spring);
                    break;
                case EntityDataTypes.SteelMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Steel);
                    break;
                case EntityDataTypes.TransportMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Transport);
                    break;
                case EntityDataTypes.ResourceMaterial:
                    MaterialDialogCommand.Instance.Execute(MaterialType.Resource);
                    break;
                // Each analysis entity uses its own command with a null parameter. Functions start
                // through a dialog command rather than a plain create command.
                case EntityDataTypes.AmLoadCase:
                    LoadCaseCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.AmFunction:
                    FunctionCreateDialogCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.AmConstructionProcess:
                    ConstructionProcessCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.AmParameters:
                    SolutionParametersCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.AmTask:
                    TaskCreateCommand.Instance.Execute(null);
                    break;
                case EntityDataTypes.AmSelection:
                    SelectionCreateCommand.Instance.Execute(null);
                    break;
                // Any value not listed here is ignored without feedback, so a new creatable entity
                // type needs its own case to be reachable from this method.
                default:
                    break;
            }
        }
    }
}
