/*
 * Keeps one docked data table in step with the project data and the viewports. ShowContent maps an
 * entity type to a freshly built view control, a row source and a selected set taken from the
 * DataCenter singleton, and sets the window title. updateContent then raises ContentChanged, swaps
 * in the new content and rows, clears the row index and recomputes the four tri-state switches.
 * Each switch reduces one flag over the rows to true, false or mixed (null) through
 * getCheckboxStatus. Its setter pushes the new value to the rows it may change and redraws the
 * viewports. Handlers added in the constructor recompute the switches, re-raise IsLocked or
 * refresh the visibility properties when the DataCenter or settings singletons report changes, and
 * Dispose removes those handlers again.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// A dockable data table for one entity kind at a time. ShowContent chooses the view, the rows
    /// and the title. The three-state "all" switches summarise and set visibility, labels, local
    /// axes and selection across the rows.
    /// </summary>
    public class CollectionViewModel : AnchorableViewModel
    {
        #region Fields

        /// <summary>
        /// The rows of the current table. This can be an observable collection from DataCenter, a
        /// lazy OfType query over the profiles, or null when the content type has no table. The
        /// field is assigned only through the ItemsSource setter, so bindings are notified of each
        /// new source.
        /// </summary>
        private System.Collections.IEnumerable itemsSource;

        /// <summary>
        /// Starts at 0 and is set to -1 (no row) by every updateContent call. SelectLastRow moves
        /// it to the last row.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Cached result of getCheckboxStatus over row visibility: true when every drawable row is
        /// visible, false when none is or the table is empty, null when mixed. The getter returns
        /// this field as stored, so it goes stale until UpdateShowAllSwitch runs after the rows
        /// change.
        /// </summary>
        private bool? showAllSwitch;

        /// <summary>
        /// Cached tri-state over the label flag of the drawable rows. It is refreshed by
        /// UpdateShowAllLabelsSwitch and written by the labels setter.
        /// </summary>
        private bool? showAllLabelsSwitch;

        /// <summary>
        /// Cached tri-state over the local-axes flag of the IHasLCSs rows. It is refreshed by
        /// UpdateShowAllLCSsSwitch and written by the LCS setter.
        /// </summary>
        private bool? showAllLCSsSwitch;

        /// <summary>
        /// Cached tri-state over IsSelected of every IProjectEntity row. It is refreshed by
        /// UpdateSelectAllSwitch, which Item_CollectionChanged calls without any in-progress guard.
        /// </summary>
        private bool? selectAllSwitch;

        /// <summary>
        /// Built once in the constructor and exposed as an ICommand through
        /// DeselectAllInDataGridCommand.
        /// </summary>
        private RelayCommand deselectAllInDataGridCommand;

        /// <summary>
        /// The view control currently shown. It is replaced in updateContent only after
        /// ContentChanged has fired, and it is the argument sent to SelectAllSwitchChanged
        /// handlers.
        /// </summary>
        private UserControl content;

        #endregion


        #region Events

        /// <summary>
        /// The arguments are the new view control, this view model and the selected entities for
        /// the new table. All three are null-able: the default case of ShowContent passes null for
        /// the view and the selection.
        /// </summary>
        public event Action<UserControl, object, System.Collections.Generic.IEnumerable<IProjectEntity>> ContentChanged;

        /// <summary>
        /// Raised by the SelectAllSwitch setter after the rows have been selected or deselected and
        /// the viewports redrawn. The argument is the view control current at that moment.
        /// </summary>
        public event Action<UserControl> SelectAllSwitchChanged;

        /// <summary>
        /// Being static, this event is shared by every CollectionViewModel. A select-all change in
        /// any one table notifies subscribers attached through any instance, and the class keeps
        /// those subscribers referenced until they detach.
        /// </summary>
        public static event Action StaticSelectAllSwitchChanged;

        #endregion


        #region Constructors
        /// <summary>
        /// The title goes to the base class together with the Collection window kind. After
        /// construction ContentType holds the enum's default value, ItemsSource is null and
        /// SelectedIndex is 0, until the first ShowContent call replaces them. Every subscription
        /// made here is to a long-lived singleton and is undone in Dispose.
        /// </summary>
        public CollectionViewModel(string title) : base(title, AnchorableWindows.Collection)
        {
            // The command forwards its parameter to deselectAllInDataGridExecute, which acts only
            // on a DataGrid argument.
            this.deselectAllInDataGridCommand = new RelayCommand(this.deselectAllInDataGridExecute);

            // Item collection change event handlers:
            DataCenter.Instance.GeometryCollectionChanged += this.Instance_CollectionChanged;
            // From here until Dispose the singleton holds a reference to this instance through the
            // handler.
            DataCenter.Instance.AnalysesCollectionChanged += this.Instance_CollectionChanged;

            // The material and element-type collections raise standard collection-change events,
            // while geometry and analyses use parameterless events. Both kinds lead to the same
            // Item_CollectionChanged refresh.
            DataCenter.Instance.Materials.CollectionChanged += this.Item_CollectionChanged;
            DataCenter.Instance.ElementTypes.CollectionChanged += this.Item_CollectionChanged;

            // Project operations event handlers:
            Settings.SharedSettingsObject.SpaceTypeChanged += this.SpaceTypeChanged_Execute;
            // These two handlers only raise property changes for the visibility properties and the
            // icon. They do not touch rows or switches.
            Settings.SharedSettingsObject.AnalysisTypeChanged += this.AnalysisTypeChanged_Execute;

            // The parameter is cast directly to bool?. Anything other than a bool or null throws
            // an InvalidCastException.
            this.SelectAllCommand = new RelayCommand(par =>
            {
                this.SelectAllSwitch = (bool?)par;
            });

            // IsLocked reads ContentType at the time the event arrives, so the lock indicator
            // follows whichever table is shown then.
            DataCenter.Instance.IsLockedCollectionsChanged += this.Instance_IsLockedCollectionsChanged;
        }

        #endregion


        #region Methods
        /// <param name="group">Group of entities</param>
        public void ShowCorrespondingContent(EntitiesGroup group)
        {
            // Only the first non-empty list in the group decides the table type, and only its
            // first entity is used. An empty group leaves the current content unchanged.
            var firstNonEmptyList = group.GetFirstNonEmptyList();
            // Count() on a lazy list walks it once; the guard ensures First() below has an element
            // to return.
            if (firstNonEmptyList != null && firstNonEmptyList.Count() > 0)
            {
                // EntityDataTypesMap turns the first entity into an EntityDataTypes value. If that
                // value is a subtype such as GmLineCurve, ShowContent still opens the shared
                // curves table, because several subtypes fall into one case.
                this.ShowContent(EntityDataTypesMap.Convert(firstNonEmptyList.First()));
            }
        }

        /// <summary>
        /// A new view control is created on every call, even when the same type is shown again. The
        /// steps run in a fixed order: choose view, rows, selection and title; end any temporary
        /// show command; set ContentType; raise IsLocked; then updateContent. The title changes
        /// immediately inside the switch, before any handler hears of the new content.
        /// </summary>
        public void ShowContent(EntityDataTypes entityType)
        {
            UserControl newContent = null;
            // This local shadows the itemsSource field. Inside ShowContent the name means the
            // local, and the field changes only when updateContent assigns ItemsSource.
            System.Collections.IEnumerable itemsSource = null;
            System.Collections.Generic.IEnumerable<IProjectEntity> selectedItems = null;
            switch (entityType)
            {
                // Each case fills the same three locals: the view control, the full row collection
                // from DataCenter and the matching selected subset.
                case EntityDataTypes.GlobalParameter:
                    newContent = new GlobalParametersView();
                    itemsSource = DataCenter.Instance.GlobalParameters;
                    selectedItems = DataCenter.Instance.SelectedGlobalParameters;
                    this.Title = General.GlobalParameters;
                    break;

                // The general geometry type shows every geometric object in one table under the
                // geometry title.
                case EntityDataTypes.GmObject:
                    newContent = new GeometryView();
                    itemsSource = DataCenter.Instance.GmObjects;
                    selectedItems = DataCenter.Instance.SelectedGmObjects;
                    this.Title = General.Geometry;
                    break;

                case EntityDataTypes.GmPoint:
                    newContent = new GmPointsView();
                    itemsSource = DataCenter.Instance.GmPoints;
                    selectedItems = DataCenter.Instance.SelectedGmPoints;
                    this.Title = Geometry.Points;
                    break;

                // Every curve subtype falls through to one case, so choosing GmCircleCurve, for
                // example, lists all curves, not only circles, and titles the window "Curves".
                case EntityDataTypes.GmCurve:
                case EntityDataTypes.GmCircleCurve:
                case EntityDataTypes.GmCircularArcCurve:
                case EntityDataTypes.GmEllipseCurve:
                case EntityDataTypes.GmEllipticArcCurve:
                case EntityDataTypes.GmLineCurve:
                case EntityDataTypes.GmNurbsCurve:
                case EntityDataTypes.GmPolyCurve:
                case EntityDataTypes.GmRoundedPolylineCurve:
                case EntityDataTypes.GmPolylineCurve:
                    newContent = new GmCurvesView();
                    itemsSource = DataCenter.Instance.GmCurves;
                    selectedItems = DataCenter.Instance.SelectedGmCurves;
                    this.Title = Geometry.Curves;
                    break;

                // As with curves, every surface subtype opens the single table of all surfaces.
                case EntityDataTypes.GmSurface:
                case EntityDataTypes.GmCircularSurface:
                case EntityDataTypes.GmEllipticSurface:
                case EntityDataTypes.GmExtrudedSurface:
                case EntityDataTypes.GmNurbsSurface:
                case EntityDataTypes.GmPlanarSurface:
                case EntityDataTypes.GmPolygonalSurface:
                case EntityDataTypes.GmRectangularSurface:
                case EntityDataTypes.GmRegularPolygonalSurface:
                case EntityDataTypes.GmRevolvedSurface:
                case EntityDataTypes.GmRuledSurface:
                case EntityDataTypes.GmTrimSurface:
                case EntityDataTypes.GmHoleSurface:
                    newContent = new GmSurfacesView();
                    itemsSource = DataCenter.Instance.GmSurfaces;
                    selectedItems = DataCenter.Instance.SelectedGmSurfaces;
                    this.Title = Geometry.Surfaces;
                    break;

                // Planar and spatial interfaces each have their own collection, view and title.
                case EntityDataTypes.GmInterface2d:
                    newContent = new GmInterfaces2dView();
                    itemsSource = DataCenter.Instance.GmInterfaces2d;
                    selectedItems = DataCenter.Instance.SelectedGmInterfaces2d;
                    this.Title = Geometry.Interface2D;
                    break;
                case EntityDataTypes.GmInterface3d:
                    newContent = new GmInterfaces3dView();
                    itemsSource = DataCenter.Instance.GmInterfaces3d;
                    selectedItems = DataCenter.Instance.SelectedGmInterfaces3d;
                    this.Title = Geometry.Interface3D;
                    break;
                // All solid subtypes, macro-element solids included, share the solids table.
                case EntityDataTypes.GmSolid:
                case EntityDataTypes.GmBlockSolid:
                case EntityDataTypes.GmFacetedBrepSolid:
                case EntityDataTypes.GmGeneralBrepSolid:
                case EntityDataTypes.GmExtrudedSolid:
                case EntityDataTypes.GmRevolvedSolid:
                case EntityDataTypes.GmRuledSolid:
                case EntityDataTypes.GmMacroElementSolid:
                    newContent = new GmSolidsView();
                    itemsSource = DataCenter.Instance.GmSolids;
                    selectedItems = DataCenter.Instance.SelectedGmSolids;
                    this.Title = Geometry.Solids;
                    break;

                // The general profile type lists every profile. The subtype cases below reuse
                // ProfilesView with a filtered source.
                case EntityDataTypes.Profile:
                    newContent = new ProfilesView();
                    itemsSource = DataCenter.Instance.Profiles;
                    selectedItems = DataCenter.Instance.SelectedProfiles;
                    this.Title = General.Profiles;
                    break;

                case EntityDataTypes.CircleProfile:
                    newContent = new ProfilesView();
                    // This is a lazy filtered view of Profiles, not an observable collection. The
                    // table sees changes only when it enumerates the source again, and
                    // getItemsSourceCount has to walk it to count the rows.
                    itemsSource = DataCenter.Instance.Profiles.OfType<Data.Profiles.CircleProfile>();
                    // The selection is filtered the same way, so ContentChanged handlers receive
                    // only the selected circle profiles, not every selected profile.
                    selectedItems = DataCenter.Instance.SelectedProfiles.OfType<Data.Profiles.CircleProfile>();
                    this.Title = General.CircleProfiles;
                    break;

                case EntityDataTypes.RectangleProfile:
                    newContent = new ProfilesView();
                    // Same pattern as the circle profiles: a lazy filter over Profiles and over
                    // the selected profiles.
                    itemsSource = DataCenter.Instance.Profiles.OfType<Data.Profiles.RectangleProfile>();
                    selectedItems = DataCenter.Instance.SelectedProfiles.OfType<Data.Profiles.RectangleProfile>();
                    this.Title = General.RectangleProfiles;
                    break;

                case EntityDataTypes.RectangleHollowProfile:
                    newContent = new ProfilesView();
                    itemsSource = DataCenter.Instance.Profiles.OfType<Data.Profiles.RectangleHollowProfile>();
                    selectedItems = DataCenter.Instance.SelectedProfiles.OfType<Data.Profiles.RectangleHollowProfile>();
                    this.Title = General.RectangleHollowProfiles;
                    break;

                case EntityDataTypes.ParametrizedProfile:
                    newContent = new ProfilesView();
                    itemsSource = DataCenter.Instance.Profiles.OfType<Data.Profiles.ParametrizedProfile>();
                    selectedItems = DataCenter.Instance.SelectedProfiles.OfType<Data.Profiles.ParametrizedProfile>();
                    this.Title = General.ParametrizedProfile;
                    break;

                // Element-type tables take their rows from a per-kind list on ElementTypes. Their
                // selections come from the one shared SelectedElementTypes set, filtered by the
                // CLR type of the kind.
                case EntityDataTypes.REType:
                    newContent = new RETypeView();
                    itemsSource = DataCenter.Instance.ElementTypes.RETypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.REType>();
                    this.Title = General.ReinforcingElements;
                    break;

                case EntityDataTypes.REBarType:
                    newContent = new REBarTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.REBarTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.REBarType>();
                    this.Title = General.ReinforcingBars;
                    break;

                case EntityDataTypes.REMeshType:
                    newContent = new REMeshTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.REMeshTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.REMeshType>();
                    this.Title = General.ReinforcingMeshes;
                    break;

                case EntityDataTypes.RETendonType:
                    newContent = new RETendonTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.RETendonTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.RETendonType>();
                    this.Title = General.Tendons;
                    break;

                case EntityDataTypes.RECircumferentialBarType:
                    newContent = new RECircumferentialBarTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.RECircumferentialBarTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.RECircumferentialBarType>();
                    this.Title = General.CircumferentialBars;
                    break;

                case EntityDataTypes.RECircumferentialMembraneType:
                    newContent = new RECircumferentialMembraneTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.RECircumferentialMembraneTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.RECircumferentialMembraneType>();
                    this.Title = General.CircumferentialMembranes;
                    break;

                case EntityDataTypes.RERadialMembraneType:
                    newContent = new RERadialMembraneTypesView();
                    itemsSource = DataCenter.Instance.ElementTypes.RERadialMembraneTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.RERadialMembraneType>();
                    this.Title = General.RadialMembranes;
                    break;

                // BETypesView receives a main type so that one view class can serve every BE kind.
                // None is passed for the table of all BE types.
                case EntityDataTypes.BEType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.None);
                    itemsSource = DataCenter.Instance.ElementTypes.BETypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEType>();
                    this.Title = General.BETypes;
                    break;

                case EntityDataTypes.BEBeamType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.BeamType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEBeamTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEBeamType>();
                    this.Title = General.BEBeamTypes;
                    break;

                case EntityDataTypes.BEChimneyType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.ChimneyType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEChimneyTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEChimneyType>();
                    this.Title = General.BEChimneyTypes;
                    break;

                case EntityDataTypes.BEColumnType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.ColumnType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEColumnTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEColumnType>();
                    this.Title = General.BEColumnTypes;
                    break;

                case EntityDataTypes.BECoveringType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.CoveringType);
                    itemsSource = DataCenter.Instance.ElementTypes.BECoveringTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BECoveringType>();
                    this.Title = General.BECoveringTypes;
                    break;

                case EntityDataTypes.BECurtainWallType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.CurtainWallType);
                    itemsSource = DataCenter.Instance.ElementTypes.BECurtainWallTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BECurtainWallType>();
                    this.Title = General.BECurtainWallTypes;
                    break;

                case EntityDataTypes.BEFootingType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.FootingType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEFootingTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEFootingType>();
                    this.Title = General.BEFootingTypes;
                    break;

                case EntityDataTypes.BEMemberType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.MemberType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEMemberTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEMemberType>();
                    this.Title = General.BEMemberTypes;
                    break;

                case EntityDataTypes.BEPileType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.PileType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEPileTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEPileType>();
                    this.Title = General.BEPileTypes;
                    break;

                case EntityDataTypes.BEPlateType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.PlateType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEPlateTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEPlateType>();
                    this.Title = General.BEPlateTypes;
                    break;

                // Proxy types are titled with the unspecified-types string rather than a
                // proxy-specific one.
                case EntityDataTypes.BEProxyType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.ProxyType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEProxyTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEProxyType>();
                    this.Title = General.BEUnspecifiedTypes;
                    break;

                case EntityDataTypes.BERailingType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.RailingType);
                    itemsSource = DataCenter.Instance.ElementTypes.BERailingTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BERailingType>();
                    this.Title = General.BERailingTypes;
                    break;

                case EntityDataTypes.BERampFlightType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.RampFlightType);
                    itemsSource = DataCenter.Instance.ElementTypes.BERampFlightTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BERampFlightType>();
                    this.Title = General.BERampFlightTypes;
                    break;

                case EntityDataTypes.BESlabType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.SlabType);
                    itemsSource = DataCenter.Instance.ElementTypes.BESlabTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BESlabType>();
                    this.Title = General.BESlabTypes;
                    break;

                case EntityDataTypes.BEStairFlightType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.StairFlightType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEStairFlightTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEStairFlightType>();
                    this.Title = General.BEStairFlightTypes;
                    break;

                case EntityDataTypes.BEWallType:
                    newContent = new BETypesView(Data.ElementTypes.BEMainType.WallType);
                    itemsSource = DataCenter.Instance.ElementTypes.BEWallTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.BEWallType>();
                    this.Title = General.BEWallTypes;
                    break;

                // Spring tables follow the BE pattern: one view class, parameterised by
                // SpringMainType, with None for the table of all spring types.
                case EntityDataTypes.SpringType:
                    newContent = new SpringTypesView(Data.ElementTypes.SpringMainType.None);
                    itemsSource = DataCenter.Instance.ElementTypes.SpringTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.SpringType>();
                    this.Title = General.SpringTypes;
                    break;

                case EntityDataTypes.SpringPointType:
                    newContent = new SpringTypesView(Data.ElementTypes.SpringMainType.SpringPointType);
                    itemsSource = DataCenter.Instance.ElementTypes.SpringPointTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.SpringPointType>();
                    this.Title = General.SpringPointTypes;
                    break;

                case EntityDataTypes.SpringCurveType:
                    newContent = new SpringTypesView(Data.ElementTypes.SpringMainType.SpringCurveType);
                    itemsSource = DataCenter.Instance.ElementTypes.SpringCurveTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.SpringCurveType>();
                    this.Title = General.SpringCurveTypes;
                    break;

                case EntityDataTypes.SpringSurfaceType:
                    newContent = new SpringTypesView(Data.ElementTypes.SpringMainType.SpringSurfaceType);
                    itemsSource = DataCenter.Instance.ElementTypes.SpringSurfaceTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.SpringSurfaceType>();
                    this.Title = General.SpringSurfaceTypes;
                    break;

                // Interface types use the same parameterised-view pattern with InterfaceMainType.
                case EntityDataTypes.InterfaceType:
                    newContent = new InterfaceTypesView(Data.ElementTypes.InterfaceMainType.None);
                    itemsSource = DataCenter.Instance.ElementTypes.InterfaceTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.InterfaceType>();
                    this.Title = General.InterfaceTypes;
                    break;

                case EntityDataTypes.Interface2DType:
                    newContent = new InterfaceTypesView(Data.ElementTypes.InterfaceMainType.Interface2D);
                    itemsSource = DataCenter.Instance.ElementTypes.Interface2DTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.Interface2DType>();
                    this.Title = General.Interfaces2d;
                    break;

                case EntityDataTypes.Interface3DType:
                    newContent = new InterfaceTypesView(Data.ElementTypes.InterfaceMainType.Interface3D);
                    itemsSource = DataCenter.Instance.ElementTypes.Interface3DTypes;
                    selectedItems = DataCenter.Instance.SelectedElementTypes.OfType<Data.ElementTypes.Interface3DType>();
                    this.Title = General.Interfaces3d;
                    break;

                // For the all-materials table the rows are the Materials collection itself. The
                // constructor subscribes to its CollectionChanged, so edits to it recompute the
                // switches.
                case EntityDataTypes.Material:
                    newContent = new MaterialsView(Data.Materials.MaterialType.None);
                    itemsSource = DataCenter.Instance.Materials;
                    selectedItems = DataCenter.Instance.SelectedMaterials;
                    this.Title = General.Materials;
                    break;

                // Material subtype tables use per-kind lists on Materials and filter the shared
                // selected-materials set by type.
                case EntityDataTypes.ConcreteMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Concrete);
                    itemsSource = DataCenter.Instance.Materials.Concretes;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.ConcreteMaterial>();
                    this.Title = General.ConcreteMaterials;
                    break;

                case EntityDataTypes.CreepMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Creep);
                    itemsSource = DataCenter.Instance.Materials.Creeps;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.CreepMaterial>();
                    this.Title = General.CreepMaterials;
                    break;

                case EntityDataTypes.ElasticMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Elastic);
                    itemsSource = DataCenter.Instance.Materials.Elastics;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.ElasticMaterial>();
                    this.Title = General.ElasticMaterials;
                    break;

                case EntityDataTypes.InterfaceMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Interface);
                    itemsSource = DataCenter.Instance.Materials.Interfaces;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.InterfaceMaterial>();
                    this.Title = General.InterfaceMaterials;
                    break;

                case EntityDataTypes.ReinforcementMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Reinforcement);
                    itemsSource = DataCenter.Instance.Materials.Reinforcements;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.ReinforcementMaterial>();
                    this.Title = General.ReinforcementMaterials;
                    break;

                case EntityDataTypes.SoilRockMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.SoilRock);
                    itemsSource = DataCenter.Instance.Materials.SoilRocks;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.SoilRockMaterial>();
                    this.Title = General.SoilRockMaterials;
                    break;

                case EntityDataTypes.SpringMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Spring);
                    itemsSource = DataCenter.Instance.Materials.Springs;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.SpringMaterial>();
                    this.Title = General.SpringMaterials;
                    break;

                case EntityDataTypes.SteelMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Steel);
                    itemsSource = DataCenter.Instance.Materials.Steels;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.SteelMaterial>();
                    this.Title = General.SteelMaterials;
                    break;

                case EntityDataTypes.TransportMaterial:
                    newContent = new MaterialsView(Data.Materials.MaterialType.Transport);
                    itemsSource = DataCenter.Instance.Materials.Transports;
                    selectedItems = DataCenter.Instance.SelectedMaterials.OfType<Data.Materials.TransportMaterial>();
                    this.Title = General.TransportMaterials;
                    break;

                // The general mesh-parameter table has a case here, but ShowEditDialogOfEntity has
                // none for it, so its rows open no edit dialog from this class.
                case EntityDataTypes.FEMeshParams:
                    newContent = new FEMeshParamsView();
                    itemsSource = DataCenter.Instance.FEMeshParams;
                    selectedItems = DataCenter.Instance.SelectedFEMeshParams;
                    this.Title = General.FEMeshParams;
                    break;

                // All mesh-size variants share one table of all size parameters. The type and
                // advanced groups below work the same way.
                case EntityDataTypes.FEMeshSizeParams:
                case EntityDataTypes.FEMeshSizePointParams:
                case EntityDataTypes.FEMeshSizeCurveParams:
                case EntityDataTypes.FEMeshSizeSurfaceParams:
                case EntityDataTypes.FEMeshSizeSolidParams:
                    newContent = new FEMeshSizeParamsView();
                    itemsSource = DataCenter.Instance.FEMeshSizeParams;
                    selectedItems = DataCenter.Instance.SelectedFEMeshSizeParams;
                    this.Title = FEMeshParameters.FEMeshSizeParams;
                    break;

                case EntityDataTypes.FEMeshTypeParams:
                case EntityDataTypes.FEMeshTypeSurfaceParams:
                case EntityDataTypes.FEMeshTypeSolidParams:
                    newContent = new FEMeshTypeParamsView();
                    itemsSource = DataCenter.Instance.FEMeshTypeParams;
                    selectedItems = DataCenter.Instance.SelectedFEMeshTypeParams;
                    this.Title = FEMeshParameters.FEMeshTypeParams;
                    break;

                case EntityDataTypes.FEMeshAdvancedParams:
                case EntityDataTypes.FEMeshAdvancedPointParams:
                case EntityDataTypes.FEMeshAdvancedCurveParams:
                case EntityDataTypes.FEMeshAdvancedSurfaceParams:
                case EntityDataTypes.FEMeshAdvancedSolidParams:
                    newContent = new FEMeshAdvancedParamsView();
                    itemsSource = DataCenter.Instance.FEMeshAdvancedParams;
                    selectedItems = DataCenter.Instance.SelectedFEMeshAdvancedParams;
                    this.Title = FEMeshParameters.FEMeshAdvancedParams;
                    break;

                case EntityDataTypes.FEMeshExtrusionParams:
                case EntityDataTypes.FEMeshExtrusionSolidParams:
                    newContent = new FEMeshExtrusionParamsView();
                    itemsSource = DataCenter.Instance.FEMeshExtrusionParams;
                    selectedItems = DataCenter.Instance.SelectedFEMeshExtrusionParams;
                    this.Title = FEMeshParameters.FEMeshExtrusionParams;
                    break;

                // The title is set first here, unlike the other cases. The order makes no
                // difference, because nothing reads the locals until the switch ends.
                case EntityDataTypes.AmObject:
                    this.Title = Analysis.AnalysisHdr;
                    newContent = new AnalysesView();
                    itemsSource = DataCenter.Instance.AmObjects;
                    selectedItems = DataCenter.Instance.SelectedAmObjects;
                    break;

                // Every boundary condition and load kind falls into this one case, so any of them
                // opens the full table of analysis conditions.
                case EntityDataTypes.AmCondition:
                case EntityDataTypes.AmConstraint:
                case EntityDataTypes.AmRotationConstraint:
                case EntityDataTypes.AmDisplacement:
                case EntityDataTypes.AmRotation:
                case EntityDataTypes.AmLoadForce:
                case EntityDataTypes.AmLoadForceUniversally:
                case EntityDataTypes.AmLoadMoment:
                case EntityDataTypes.AmWeight:
                case EntityDataTypes.AmFixedContact:
                case EntityDataTypes.AmFixed1dBeamToSolid:
                case EntityDataTypes.AmFixed2dShellToSolid:
                case EntityDataTypes.AmTemperature:
                case EntityDataTypes.AmHumidity:
                case EntityDataTypes.AmInitialTemperature:
                case EntityDataTypes.AmInitialHumidity:
                case EntityDataTypes.AmInitialStrain:
                case EntityDataTypes.AmInitialStress:
                case EntityDataTypes.AmChlorides:
                case EntityDataTypes.AmCarbonation:
                case EntityDataTypes.AmASR:
                case EntityDataTypes.AmPrestressingByStrain:
                case EntityDataTypes.AmPrestressing:
                case EntityDataTypes.AmForcesForNATM:
                case EntityDataTypes.AmMomentsForNATM:
                case EntityDataTypes.AmLumpedMass:
                case EntityDataTypes.AmAccelaration:
                case EntityDataTypes.AmMassAccelaration:
                case EntityDataTypes.AmVelocity:
                case EntityDataTypes.AmInitialAcceleration:
                case EntityDataTypes.AmInitialVelocity:
                case EntityDataTypes.AmDirichletTemperature:
                case EntityDataTypes.AmDirichletHumidity:
                case EntityDataTypes.AmNeumannTemperature:
                case EntityDataTypes.AmNeumannHumidity:
                case EntityDataTypes.AmMoistureTemperatureBoundary:
                case EntityDataTypes.AmFireBoundary:
                case EntityDataTypes.AmInternalTemperatureSource:
                case EntityDataTypes.AmGlobalShellNodes:
                case EntityDataTypes.AmImport:
                case EntityDataTypes.AmShellSolidContact:
                case EntityDataTypes.AmInitialGapLoad:
                    newContent = new BoundaryConditionsView();
                    itemsSource = DataCenter.Instance.AmConditions;
                    selectedItems = DataCenter.Instance.SelectedAmConditions;
                    this.Title = Analysis.BoundaryConditions;
                    break;

                case EntityDataTypes.AmLoadCase:
                    newContent = new LoadCasesView();
                    itemsSource = DataCenter.Instance.AmLoadCases;
                    selectedItems = DataCenter.Instance.SelectedAmLoadCases;
                    this.Title = Analysis.LoadCases;
                    break;

                case EntityDataTypes.AmFunction:
                    newContent = new FunctionsView();
                    itemsSource = DataCenter.Instance.AmFunctions;
                    selectedItems = DataCenter.Instance.SelectedAmFunctions;
                    this.Title = Analysis.Functions;
                    break;

                case EntityDataTypes.AmConstructionProcess:
                    newContent = new ConstructionProcessesView();
                    itemsSource = DataCenter.Instance.AmConstructionProcesses;
                    selectedItems = DataCenter.Instance.SelectedAmConstructionProcesses;
                    this.Title = Analysis.ConstructionProcesses;
                    break;

                case EntityDataTypes.AmMonitor:
                    newContent = new MonitorsView();
                    itemsSource = DataCenter.Instance.AmMonitors;
                    selectedItems = DataCenter.Instance.SelectedAmMonitors;
                    this.Title = Analysis.Monitors;
                    break;

                case EntityDataTypes.AmParameters:
                    newContent = new SolutionParametersView();
                    itemsSource = DataCenter.Instance.AmParameters;
                    selectedItems = DataCenter.Instance.SelectedAmParameters;
                    this.Title = Analysis.SolutionParameters;
                    break;

                case EntityDataTypes.AmTask:
                case EntityDataTypes.AmTaskStatic:
                case EntityDataTypes.AmTaskCreep:
                case EntityDataTypes.AmTaskDynamic:
                case EntityDataTypes.AmTaskTransport:
                    newContent = new TasksView();
                    itemsSource = DataCenter.Instance.AmTasks;
                    this.Title = Analysis.Tasks;
                    // Opening the tasks table with no task selected selects the first task before
                    // the selected set is read, so the table never opens with no task selected
                    // while any task exists; tasks already selected (the rows chosen for a delete)
                    // stay the only ones selected.
                    var firstTask = DataCenter.Instance.AmTasks.FirstOrDefault();
                    if (firstTask != null && !DataCenter.Instance.SelectedAmTasks.Any())
                    {
                        firstTask.Select();
                    }
                    // This read happens after the possible Select call. With tasks present but
                    // none selected, the set holds the first task; with no tasks, it is empty.
                    selectedItems = DataCenter.Instance.SelectedAmTasks;
                    break;

                case EntityDataTypes.AmSelection:
                    // Selections are analysis-model named sets, with their own table and selected
                    // subset.
                    newContent = new SelectionsView();
                    itemsSource = DataCenter.Instance.AmSelections;
                    selectedItems = DataCenter.Instance.SelectedAmSelections;
                    this.Title = Analysis.Selections;
                    break;

                // Types with no table clear the content and source. The switch properties then see
                // a null ItemsSource: the Update methods return early, but the IsEnabled getters
                // would throw if they were bound to it.
                default:
                    newContent = null;
                    itemsSource = null;
                    selectedItems = null;
                    // The fallback title is a literal string, unlike the localized resource titles
                    // of every other case.
                    this.Title = "Data table";
                    break;
            }

            // Any temporary show command still active is ended before the table content is
            // replaced.
            if (Settings.ActiveState.TempShowCommand != null)
            {
                Settings.ActiveState.TempShowCommand.Exit();
            }

            // ContentType has to be set before IsLocked is raised, because IsLocked reads its
            // collections from ContentType.
            this.ContentType = entityType;
            this.RaisePropertyChanged(() => this.IsLocked);
            // ContentChanged handlers therefore already see the new Title and ContentType, but
            // still the old ItemsSource and content.
            this.updateContent(newContent, itemsSource, selectedItems);
        }

        /// <summary>
        /// Automatic selection of correct DialogCommand.
        /// </summary>
        public void ShowEditDialogOfEntity(IProjectEntity entity)
        {
            // Only the first collection type that the entity maps to decides which dialog opens.
            // First() throws if the map returns no type.
            switch (CollectionDataTypesMap.Convert(entity).First())
            {
                // Only macro-element solids open a dialog, and that dialog edits their
                // Printer3dSettings. Other geometry that maps here does nothing.
                case CollectionDataTypes.GmSolid:
                    // The as-cast yields null for every solid that is not a macro-element solid,
                    // so those entities fall through to the return without opening a dialog.
                    var gmObject = entity as Data.GeometricModel.GmMacroElementSolid;
                    if (gmObject != null)
                    {
                        // Unlike the other cases, this dialog is given the entity's
                        // Printer3dSettings object rather than its Id.
                        Printer3dDialogCommand.Instance.Execute(gmObject.Printer3dSettings);
                    }
                    return;

                case CollectionDataTypes.ElementType:
                    // Each of these dialog commands is reached through its shared Instance and
                    // receives only the entity's Id.
                    ElementTypeEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.Material:
                    MaterialDialogCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmCondition:
                    BoundaryConditionEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmLoadCase:
                    LoadCaseEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmMonitor:
                    MonitorEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmSelection:
                    SelectionEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmParameters:
                    SolutionParametersEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmTask:
                    TaskEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmFunction:
                    FunctionEditDialogCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.AmConstructionProcess:
                    ConstructionProcessEditCommand.Instance.Execute(entity.Id);
                    return;

                case CollectionDataTypes.FEMeshSizeParams:
                case CollectionDataTypes.FEMeshTypeParams:
                case CollectionDataTypes.FEMeshAdvancedParams:
                case CollectionDataTypes.FEMeshExtrusionParams:
                    // Mesh parameter dialogs receive the entity itself, while the other dialogs
                    // receive its Id.
                    FEMeshParamsEditCommand.Instance.Execute(entity);
                    return;

                // General mesh parameters and any unlisted type open no dialog.
                default:
                    return;
            }
        }

        /// <summary>
        /// The count comes from getItemsSourceCount, so for 5 rows the index becomes 4. If the
        /// index already has that value, SelectedIndex raises nothing.
        /// </summary>
        public void SelectLastRow()
        {
            // With an empty table this sets -1, meaning no row is selected.
            this.SelectedIndex = this.getItemsSourceCount() - 1;
        }

        /// <summary>
        /// Recomputes the cached field from the rows and writes it directly, bypassing the setter.
        /// No row is changed and no redraw happens; only the switch and its enabled state are
        /// re-raised.
        /// </summary>
        public void UpdateShowAllSwitch()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            // Rows that do not implement IDrawable are filtered out. A table with no drawable rows
            // gives an empty sequence, so the switch becomes false.
            var visibilities = this.ItemsSource.OfType<IDrawable>();

            // For example, three visible rows and one hidden row give null, which a three-state
            // checkbox shows as mixed.
            this.showAllSwitch = this.getCheckboxStatus(visibilities.Select(r => r.IsVisible));

            this.RaisePropertyChanged(() => ShowAllSwitch);
            this.RaisePropertyChanged(() => IsEnabledShowAllSwitch);
        }

        /// <summary>
        /// Same reduction as UpdateShowAllSwitch, applied to the label flag of the drawable rows.
        /// </summary>
        public void UpdateShowAllLabelsSwitch()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            var visibility = this.ItemsSource.OfType<IDrawable>();

            this.showAllLabelsSwitch = this.getCheckboxStatus(visibility.Select(r => r.IsShownLabel));

            this.RaisePropertyChanged(() => ShowAllLabelsSwitch);
            this.RaisePropertyChanged(() => IsEnabledShowAllLabelsSwitch);
        }

        /// <summary>
        /// Same reduction, applied to the local-axes flag of the IHasLCSs rows.
        /// </summary>
        public void UpdateShowAllLCSsSwitch()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            // Every IHasLCSs row takes part here, including rows that IsEnabledShowAllLCSsSwitch
            // does not count because they have no beam or shell properties.
            var visibility = this.ItemsSource.OfType<IHasLCSs>();

            this.showAllLCSsSwitch = this.getCheckboxStatus(visibility.Select(r => r.IsShownLCSs));

            this.RaisePropertyChanged(() => ShowAllLCSsSwitch);
            this.RaisePropertyChanged(() => IsEnabledShowAllLCSsSwitch);
        }

        /// <summary>
        /// Same reduction over IsSelected of all IProjectEntity rows. It is also run by
        /// Item_CollectionChanged without any guard.
        /// </summary>
        public void UpdateSelectAllSwitch()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            var visibilities = this.ItemsSource.OfType<IProjectEntity>();

            // For example, two selected rows out of five give null, and all five selected give
            // true.
            this.selectAllSwitch = this.getCheckboxStatus(visibilities.Select(r => r.IsSelected));

            this.RaisePropertyChanged(() => SelectAllSwitch);
            this.RaisePropertyChanged(() => IsEnabledSelectAllSwitch);
        }

        public void UpdateAllSwitches()
        {
            // Each Update method reads only its own row flag and writes only its own field, so the
            // order of the four calls does not change their results. updateContent calls them in a
            // different order.
            this.UpdateSelectAllSwitch();
            this.UpdateShowAllLCSsSwitch();
            this.UpdateShowAllLabelsSwitch();
            this.UpdateShowAllSwitch();
        }

        /// <summary>
        /// Reduces a row of booleans to a three-state checkbox value. For example, {} gives false,
        /// {true, true} gives true, {false, false} gives false, and {true, false} gives null
        /// (mixed). The sequence is enumerated up to three times, so a lazy OfType query over the
        /// items source is evaluated again on each pass.
        /// </summary>
        private bool? getCheckboxStatus(System.Collections.Generic.IEnumerable<bool> items)
        {
            // Count() walks the whole sequence. For a lazy query each call below starts a new pass
            // over the rows.
            if (items.Count() == 0)
            {
                // An empty table shows as unchecked rather than mixed.
                return false;
            }

            // All stops at the first false. For {true, false} this test stops at the second item,
            // the next one stops at the first item, and the method returns null.
            if (items.All(i => i == true))
            {
                return true;
            }

            if (items.All(i => i == false))
            {
                return false;
            }

            return null;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Written only by ShowContent, before IsLocked is raised. IsLocked maps it to the
        /// collection types whose lock state counts.
        /// </summary>
        public EntityDataTypes ContentType { get; private set; }

        /// <summary>
        /// Rows bound to the table. Besides the content passed to updateContent, it decides what
        /// every switch and every IsEnabled getter reads.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {
            get => this.itemsSource;
            set
            {
                // Comparison is by reference. Setting the same collection again raises nothing,
                // even if its contents changed. The switch getters only return stored fields, so
                // the Update methods must run to refresh them.
                if (this.itemsSource != value)
                {
                    this.itemsSource = value;
                    // The four switch notifications below re-read the cached fields, which still
                    // describe the previous rows. updateContent runs the Update methods right
                    // after this setter to replace them.
                    this.RaisePropertyChanged(() => ItemsSource);
                    this.RaisePropertyChanged(() => ShowAllSwitch);
                    this.RaisePropertyChanged(() => ShowAllLabelsSwitch);
                    this.RaisePropertyChanged(() => ShowAllLCSsSwitch);
                    this.RaisePropertyChanged(() => SelectAllSwitch);
                }
            }
        }

        /// <summary>
        /// Is true, when any collection of the current content type is locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                // True when any collection behind the current content type is locked. It is
                // recomputed on each read and raised again when the lock state or the content type
                // changes.
                var collectionDataTypes = CollectionDataTypesMap.Convert(this.ContentType);
                // Any on an empty result returns false, so a content type that maps to no
                // collections is never shown as locked.
                return DataCenter.Instance.GetCollections(collectionDataTypes).Any(c => c.IsLocked);
            }
        }

        /// <summary>
        /// No range check is made, so any index is stored as given. -1 is the value used for no
        /// selection.
        /// </summary>
        public int SelectedIndex
        {
            get => this.selectedIndex;
            set
            {
                if (this.selectedIndex != value)
                {
                    this.selectedIndex = value;
                    this.RaisePropertyChanged(() => this.SelectedIndex);
                }
            }
        }

        public bool? ShowAllSwitch
        {
            get => this.showAllSwitch;
            // When the value actually changes, each row that is not frozen, whose layer is visible
            // and that is not locked gets the new visibility; other rows keep theirs. A null value
            // would throw at value.Value, so the bound checkbox is expected to send only true or
            // false here.
            set
            {
                // The comparison is on bool?, so null and false differ. Clicking a mixed (null)
                // checkbox to true, for example, still runs the loop.
                if (this.showAllSwitch != value)
                {
                    // The result starts as the requested value and can only be lowered to null
                    // inside the loop, never raised.
                    bool? switchValue = value;

                    // While this flag is set, Item_CollectionChanged skips UpdateShowAllSwitch, so
                    // the per-row SetVisible calls cannot recompute the switch halfway through the
                    // loop. The flag must be cleared before the field is assigned below.
                    ActiveState.IsShowAllInProcesss = true;

                    // Only IDrawable rows are visited. The casts to IProjectEntity below rely on
                    // each such row also being a project entity.
                    foreach (var r in this.ItemsSource.OfType<IDrawable>())
                    {
                        if (!(r as IProjectEntity).IsFrozen && r.IsLayerVisible && !(r as IProjectEntity).IsLocked)
                        {
                            // If SetVisible leads to a collection-change notification,
                            // Item_CollectionChanged runs in the middle of this loop. The flag set
                            // above makes it skip only the show switch; it still recomputes the
                            // other switches.
                            r.SetVisible(value.Value);
                        }
                        else if (value == true && !r.IsVisible)
                        {
                            // Turning everything on can leave some rows hidden because they could
                            // not be changed, so the switch is stored as null (mixed) instead of
                            // true. Turning everything off never becomes mixed, even when skipped
                            // rows stay visible.
                            switchValue = null;
                        }
                    }

                    ActiveState.IsShowAllInProcesss = false;
                    // The backing field is assigned directly, and the change is raised once only
                    // after every row has been processed and the viewports redrawn.
                    this.showAllSwitch = switchValue;

                    // The viewports are redrawn once after the whole loop, not once per row.
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    // The notification is raised after the redraw, so bindings read the final
                    // value, including a downgrade to null.
                    this.RaisePropertyChanged(() => ShowAllSwitch);
                }
            }
        }

        /// <summary>
        /// The whole sequence is counted even though a single drawable row would be enough to
        /// enable the checkbox.
        /// </summary>
        public bool IsEnabledShowAllSwitch
        {
            get
            {
                return this.ItemsSource.OfType<IDrawable>().Count() > 0;
            }
        }

        public bool? ShowAllLabelsSwitch
        {
            get => this.showAllLabelsSwitch;
            // Same flow as ShowAllSwitch: guard the recomputation, change the rows that may be
            // changed, store the possibly-mixed result, redraw, then notify.
            set
            {
                if (this.showAllLabelsSwitch != value)
                {
                    bool? switchValue = value;

                    // Works the same way as ShowAllSwitch: the flag makes Item_CollectionChanged
                    // skip recomputing the labels switch while SetShownLabel runs for each row.
                    ActiveState.IsShowAllLabelsInProcesss = true;

                    foreach (var r in this.ItemsSource.OfType<IDrawable>())
                    {
                        if (!(r as IProjectEntity).IsFrozen && r.IsLayerVisible && !(r as IProjectEntity).IsLocked)
                        {
                            // A row is changed only when it is not frozen, its layer is visible
                            // and it is not locked; the same three conditions as the visibility
                            // switch.
                            r.SetShownLabel(value.Value);
                        }
                        else if (value == true && !r.IsShownLabel)
                        {
                            // Rows that could not be switched on and still hide their label make
                            // the result mixed (null) rather than true.
                            switchValue = null;
                        }
                    }

                    ActiveState.IsShowAllLabelsInProcesss = false;

                    // This is stored after the in-progress flag is cleared, in the same order as
                    // the visibility switch.
                    this.showAllLabelsSwitch = switchValue;

                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => ShowAllLabelsSwitch);
                }
            }
        }

        public bool IsEnabledShowAllLabelsSwitch
        {
            get
            {
                // Enabled under the same rule as the visibility checkbox: at least one drawable
                // row.
                return this.ItemsSource.OfType<IDrawable>().Count() > 0;
            }
        }

        public bool? ShowAllLCSsSwitch
        {
            get => this.showAllLCSsSwitch;
            // Same flow as the other show switches, but it iterates IHasLCSs rows and calls
            // SetShownLCSs.
            set
            {
                if (this.showAllLCSsSwitch != value)
                {
                    bool? switchValue = value;

                    // The flag keeps Item_CollectionChanged from recomputing the LCS switch while
                    // SetShownLCSs runs for each row.
                    ActiveState.IsShowAllLCSsInProcess = true;

                    foreach (var r in this.ItemsSource.OfType<IHasLCSs>())
                    {
                        // The casts assume every IHasLCSs item also implements IProjectEntity and
                        // IDrawable. An item that does not would produce null and throw here.
                        if (!(r as IProjectEntity).IsFrozen && (r as IDrawable).IsLayerVisible && !(r as IProjectEntity).IsLocked)
                        {
                            // Only rows that pass the frozen, layer and lock tests reach
                            // SetShownLCSs. The others can only turn the result to null when
                            // turning on.
                            r.SetShownLCSs(value.Value);
                        }
                        else if (value == true && !r.IsShownLCSs)
                        {
                            switchValue = null;
                        }
                    }

                    ActiveState.IsShowAllLCSsInProcess = false;
                    this.showAllLCSsSwitch = switchValue;

                    // One redraw after all rows are processed, followed by the single
                    // notification.
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => ShowAllLCSsSwitch);
                }
            }
        }

        public bool IsEnabledShowAllLCSsSwitch
        {
            get
            {
                // The button is enabled only when at least one row actually has local axes to
                // show: beam curves, shell surfaces, or solids with shell or beam properties.
                // Other IHasLCSs types never count.
                return this.ItemsSource.OfType<IHasLCSs>().Where(i =>
                {
                    // Among curves, only GmSimpleCurve rows are tested. The type checks run in
                    // order curve, surface, solid, and the first match decides.
                    if (i is GmSimpleCurve curve)
                    {
                        return curve.HasBeamProperties;
                    }
                    else if (i is GmSurface surface)
                    {
                        return surface.HasShellProperties;
                    }
                    else if (i is GmSolid solid)
                    {
                        return solid.HasShellProperties || solid.HasBeamProperties;
                    }
                    return false;
                }).Count() > 0;
            }
        }

        /// <summary>
        /// The command sets SelectAllSwitch through its setter, so it runs the same loop, events
        /// and redraw as clicking the checkbox.
        /// </summary>
        public RelayCommand SelectAllCommand { get; private set; }

        public bool? SelectAllSwitch
        {
            get => this.selectAllSwitch;
            set
            {
                // If the command or checkbox sends the value already stored, nothing happens: no
                // rows change and no events fire.
                if (this.selectAllSwitch != value)
                {
                    // Frozen rows are skipped. Unlike the show switches, locked rows and hidden
                    // layers do not stop selection.
                    ActiveState.IsSwitchSelectAllInProcess = true;
                    bool? switchValue = value;

                    // Every IProjectEntity row is visited, whether or not it is drawable.
                    foreach (var r in this.ItemsSource.OfType<IProjectEntity>())
                    {
                        if (!r.IsFrozen)
                        {
                            // Selection is set on each row that is not frozen, even when the row
                            // already has the requested state.
                            r.SetSelected(value.Value);
                        }
                        else if (value == true)
                        {
                            // A frozen row makes "select all" mixed (null) even when that row is
                            // already selected, because IsSelected is not checked here.
                            switchValue = null;
                        }
                    }

                    // Unlike the show flags, Item_CollectionChanged does not check this flag and
                    // always runs UpdateSelectAllSwitch. The flag is only set around the loop for
                    // code that reads it.
                    ActiveState.IsSwitchSelectAllInProcess = false;
                    this.selectAllSwitch = switchValue;
                    // Rendering properties are refreshed before the redraw that follows, so the
                    // viewports draw with the new selection state.
                    PreWindowManager.Instance.UpdateAllRenderingProperties();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    // Invoke ALL EntityCollectionViews of this ViewModel:
                    this.SelectAllSwitchChanged?.Invoke(this.content);

                    // Invoke ALL EntityCollectionViews, crossing ViewModels: 
                    CollectionViewModel.StaticSelectAllSwitchChanged?.Invoke();

                    // Raised last, after the per-view-model and the static events have both fired.
                    this.RaisePropertyChanged(() => SelectAllSwitch);
                }
            }
        }

        public bool IsEnabledSelectAllSwitch
        {
            get
            {
                // Enabled when the table has at least one project-entity row. The whole sequence
                // is counted to decide.
                return this.ItemsSource.OfType<IProjectEntity>().Count() > 0;
            }
        }

        /// <summary>
        /// Bound by the view, which passes its DataGrid as the command parameter.
        /// </summary>
        public ICommand DeselectAllInDataGridCommand => this.deselectAllInDataGridCommand;

        /// <summary>
        /// Computed on every read from the current space type: Visible when that space type allows
        /// solids, Collapsed otherwise. SpaceTypeChanged_Execute re-raises it.
        /// </summary>
        public Visibility LCSolidsButtonVisibility
        {
            get
            {
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same solid-availability test as LCSolidsButtonVisibility.
        /// </summary>
        public Visibility BCSolidsButtonVisibility
        {
            get
            {
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Collapsed only for a static analysis; any other analysis type shows the button. The
        /// value is read from the project on every get.
        /// </summary>
        public Visibility BCReinfButtonVisibility
        {
            get
            {
                if (Settings.PreProject.Instance.AnalysisType == AnalysisType.Static)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Same solid-availability test as the other solid buttons.
        /// </summary>
        public Visibility MonitorSolidsButtonVisibility
        {
            get
            {
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The Z coordinate columns follow the same rule: shown only when the space type allows
        /// solids.
        /// </summary>
        public Visibility ZCoordsVisibility
        {
            get
            {
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only a transport analysis shows the sub-increment column; every other analysis type
        /// collapses it.
        /// </summary>
        public Visibility SubincrementVisibility
        {
            get
            {
                switch (Settings.PreProject.Instance.AnalysisType)
                {
                    case AnalysisType.Transport:
                        return Visibility.Visible;

                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The icon is looked up again on each read through ConvertHelper, from the analysis type
        /// in ProjectSettings.
        /// </summary>
        public System.Windows.Media.ImageSource AtenaStudioIconSource
        {
            get => ConvertHelper.AnalysisTypeToAtenaStudioBitmapImage(Settings.ProjectSettings.Instance.AnalysisType);
        }
        #endregion


        #region Overrides
        /// <summary>
        /// Removes every handler that the constructor added to the singletons. Otherwise the
        /// long-lived DataCenter and settings objects would keep this view model alive and keep
        /// calling into it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Item collection change event handlers:
            DataCenter.Instance.GeometryCollectionChanged -= this.Instance_CollectionChanged;
            // Each line removes exactly one handler added by the constructor, with the same target
            // method.
            DataCenter.Instance.AnalysesCollectionChanged -= this.Instance_CollectionChanged;
            DataCenter.Instance.Materials.CollectionChanged -= this.Item_CollectionChanged;
            DataCenter.Instance.ElementTypes.CollectionChanged -= this.Item_CollectionChanged;

            // Project operations event handlers:
            Settings.SharedSettingsObject.SpaceTypeChanged -= this.SpaceTypeChanged_Execute;
            Settings.SharedSettingsObject.AnalysisTypeChanged -= this.AnalysisTypeChanged_Execute;
            DataCenter.Instance.IsLockedCollectionsChanged -= this.Instance_IsLockedCollectionsChanged;
            // The base class is disposed only after all singleton handlers have been removed.
            base.Dispose(disposing);
        }
        #endregion

        #region EventHandlerMethods

        /// <summary>
        /// The getter recomputes the lock state from the current ContentType, so this handler only
        /// needs to notify.
        /// </summary>
        private void Instance_IsLockedCollectionsChanged()
        {
            this.RaisePropertyChanged(() => IsLocked);
        }

        /// <summary>
        /// The handler acts only on the grid control passed in. It does not change the entities'
        /// IsSelected flags directly.
        /// </summary>
        private void deselectAllInDataGridExecute(object param)
        {
            // Only a DataGrid parameter does anything. Any other argument is ignored.
            if (param is System.Windows.Controls.DataGrid)
            {
                (param as System.Windows.Controls.DataGrid).UnselectAllCells();
            }
        }

        /// <summary>
        /// ICollection gives the count directly. Lazy sources, such as the OfType queries used for
        /// the profile subtypes, are counted by walking them. A null source counts as 0.
        /// </summary>
        private int getItemsSourceCount()
        {
            if (this.ItemsSource == null)
            {
                return 0;
            }

            // ICollection sources give their count without enumeration.
            if (this.ItemsSource is System.Collections.ICollection collection)
            {
                return collection.Count;
            }

            // For a lazy filter such as the circle profiles over 10 profiles, 3 of them circles,
            // the walk passes all 10 underlying items and returns 3.
            var count = 0;
            var enumerator = this.ItemsSource.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// The ContentChanged event is raised before the fields change, so handlers still see the
        /// previous ItemsSource and content. Afterwards the row selection is cleared to -1 and
        /// every switch is recomputed for the new rows.
        /// </summary>
        private void updateContent(UserControl newContent, System.Collections.IEnumerable itemsSource, System.Collections.Generic.IEnumerable<IProjectEntity> selectedItems)
        {
            // Invoke EntityCollectionView change event:
            this.ContentChanged?.Invoke(newContent, this, selectedItems);

            // The content field changes before ItemsSource, so anything triggered by the
            // ItemsSource notifications already sees the new view control.
            this.content = newContent;
            // Assigning the new rows raises ItemsSource and the four switch notifications with the
            // cached switch values still describing the old rows.
            this.ItemsSource = itemsSource;
            // -1 means no row is selected. This keeps an index from the previous table from
            // pointing into the new one.
            this.SelectedIndex = -1;

            // These four calls replace the stale cached switches with values computed from the new
            // rows, and raise each switch and its IsEnabled flag.
            this.UpdateShowAllSwitch();
            this.UpdateShowAllLabelsSwitch();
            this.UpdateSelectAllSwitch();
            this.UpdateShowAllLCSsSwitch();
            // The window is focused last, once the title, rows and switches are all in place.
            PreWindowManager.Instance.FocusAnchorableWindow(this);
        }

        /// <summary>
        /// These four visibilities all depend on the space type, through whether macro-element
        /// solids are available.
        /// </summary>
        private void SpaceTypeChanged_Execute(object sender, EventArgs e)
        {
            // Each of these getters asks GetAvailableGmObjectTypes for the current space type, so
            // a space type change can switch them between Visible and Collapsed.
            this.RaisePropertyChanged(() => LCSolidsButtonVisibility);
            this.RaisePropertyChanged(() => BCSolidsButtonVisibility);
            this.RaisePropertyChanged(() => MonitorSolidsButtonVisibility);
            this.RaisePropertyChanged(() => ZCoordsVisibility);
        }

        /// <summary>
        /// The sub-increment visibility and the icon depend on the analysis type.
        /// </summary>
        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            // Only these two properties are re-raised here, so their bindings re-read the current
            // analysis type.
            this.RaisePropertyChanged(() => SubincrementVisibility);
            this.RaisePropertyChanged(() => AtenaStudioIconSource);
        }

        /// <summary>
        /// Adapter for the parameterless geometry and analyses events.
        /// </summary>
        private void Instance_CollectionChanged()
        {
            this.Item_CollectionChanged();
        }

        /// <summary>
        /// Adapter for the standard collection-change events of materials and element types. The
        /// event arguments are ignored.
        /// </summary>
        private void Item_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.Item_CollectionChanged();
        }

        private void Item_CollectionChanged()
        {
            // Do not process while deserializing, importing or scripting.
            if (ActiveState.Deserializing || ActiveState.Importing || ActiveState.Scripting)
            {
                // While loading, importing or scripting, the switches are left as they are and are
                // not recomputed later by this handler. They refresh on the next change after
                // those states end, or when ShowContent runs.
                return;
            }

            // The select switch is always recomputed here. The three show switches are skipped
            // while their bulk setter is running, so that setter's own result (possibly null) is
            // not overwritten in the middle of its loop.
            this.UpdateSelectAllSwitch();

            if (!ActiveState.IsShowAllLabelsInProcesss)
            {
                this.UpdateShowAllLabelsSwitch();
            }

            if (!ActiveState.IsShowAllInProcesss)
            {
                this.UpdateShowAllSwitch();
            }

            if (!ActiveState.IsShowAllLCSsInProcess)
            {
                this.UpdateShowAllLCSsSwitch();
            }
        }

        #endregion
    }
}
