/*
 * Edits how the preprocessor's 3-D viewports draw the model. The constructor picks one
 * ViewportSettings as the source, and setupProperties copies its values through the property
 * setters into backing fields and builds the choice lists the view binds to. ApplyChanges later
 * copies those fields into a list of target viewports, converting WPF colours to Color4 and
 * building a Vector4 for the light, and then hands the same scope to a child grid page. The
 * setters for the colouring displays switch conflicting flags off, and the alpha and transparency
 * setters clamp their values to 0–1. PreProject.Instance and PreWindowManager.Instance supply the
 * project's space type and the open model views.
 */
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// A settings page for how 3-D viewports draw the model. It loads values from one
    /// ViewportSettings and writes them to the referenced view, to all open model views, or to the
    /// user-preference viewport, and then delegates grid settings to a child page.
    /// </summary>
    public class ViewportsGeneralUSViewModel : SharedSettingsAbstractViewModel
    {
        #region Static members

        /// <summary>
        /// This field is static, so the selected tab is shared by every instance and kept when the
        /// page is reopened.
        /// </summary>
        private static int _selectedTabIndex = 0;

        #endregion Static members

        #region Data members

        /// <summary>
        /// The source that setupProperties reads from and that is passed to the grid page.
        /// ApplyChanges does not write through this field; it gathers its targets separately. Edits
        /// therefore reach this object only when it is also one of those targets, as in
        /// user-preferences mode with no viewport argument, where both are
        /// _settingsObject.ViewportSettings.
        /// </summary>
        private ViewportSettings _settings;
        /// <summary>
        /// Chooses between the referenced model view and all open model views in ApplyChanges. It
        /// has no effect in user-preferences mode, where the only target is the preference
        /// viewport.
        /// </summary>
        private bool _applyOnlyOnActiveViewport;
        /// <summary>
        /// Besides its own value, this decides the computed TransparencyEnabled, so the
        /// DisplayStyle setter also raises a notification for that property.
        /// </summary>
        private ViewportDisplayStyle _displayStyle;
        private CcPredefinedProjection _projection;
        /// <summary>
        /// Compared with each target's FontSize in ApplyChanges, so a change here also marks the
        /// target to rebuild its font.
        /// </summary>
        private int _fontSize;
        // Navigation data members
        private bool _showAxisCross;
        /// <summary>
        /// The navigation and overlay flags from here down are copied one-to-one to each target
        /// viewport, with no cross-checks between them.
        /// </summary>
        private bool _showAxes;
        private bool _showGrid;
        private bool _showGridAxes;
        private bool _showNormals;
        private bool _showSolidOrientations;
        private bool _showCurveDirections;
        private bool _showControlPolygons;
        private bool _showSelections;
        private bool _showBoundingBoxes;
        private bool _showLegend;
        /// <summary>
        /// Both increments are picked from the fixed 1–10 lists built in setupProperties and are
        /// written unchanged to the targets.
        /// </summary>
        private int _selectedLineWidthIncrement;
        private int _selectedPointSizeIncrement;

        // Colors
        private System.Windows.Media.Color _selectedEntityColor;
        /// <summary>
        /// Colours are held as WPF Media colours for the pickers. They are converted from Color4
        /// with MediaColorFromColor4 on load, and back with Color4FromMediaColor on apply.
        /// </summary>
        private System.Windows.Media.Color _highlightedEntityColor;
        private System.Windows.Media.Color _frozenColor;

        // Undisplayed entities data members
        private bool _showLayers;

        // Materials data members
        private bool _showBETypes;
        /// <summary>
        /// Backs ShowRETypes. It belongs to the group of colouring flags (layers, materials,
        /// FE-mesh parameters and the four type displays) whose setters switch one another off.
        /// </summary>
        private bool _showREType;
        private bool _showInterfaceTypes;
        private bool _showSpringTypes;
        private bool _showMaterials;
        /// <summary>
        /// Per-display line widths and point sizes are stored as plain floats with no range check.
        /// They go to the targets exactly as entered.
        /// </summary>
        private float _materialLineWidth;
        private float _materialPointSize;
        private float _beTypeLineWidth;
        private float _beTypePointSize;
        private float _reTypeLineWidth;
        private float _reTypePointSize;
        private float _interfaceTypeLineWidth;
        private float _interfaceTypePointSize;
        private System.Windows.Media.Color _beamFrontSurfaceColor;
        private System.Windows.Media.Color _beamTopSurfaceColor;
        private float _feMeshParamsLineWidth;
        private float _feMeshParamsPointSize;
        /// <summary>
        /// One page flag stands for four viewport flags. ApplyChanges writes it to all four, while
        /// setupProperties reads a single combined flag back.
        /// </summary>
        private bool _showFEMeshParameters;
        private bool _showMonitors;
        private bool _showConditions;
        private bool _showAxisymmetricPreview;
        private bool _showBeamShellLCSs;

        // Lights data members
        private bool _lightsOn;
        /// <summary>
        /// Only X, Y and Z are kept for the light. ApplyChanges always builds the vector with W set
        /// to 0, whatever W the source viewport held.
        /// </summary>
        private float _lightPositionX;
        private float _lightPositionY;
        private float _lightPositionZ;

        // Points data members
        private bool _showPoints;
        /// <summary>
        /// The loaded point size is merged into AvailablePointSizes, so this value always has a
        /// matching entry in the list built at load time.
        /// </summary>
        private float _pointSize;
        private System.Windows.Media.Color _pointColor;

        // Curves data members
        private bool _showCurves;
        /// <summary>
        /// As with the point size, the loaded line width is inserted into AvailableLineWidths.
        /// </summary>
        private float _lineWidth;
        private System.Windows.Media.Color _curveColor;
        private System.Windows.Media.Color _controlPolygonColor;

        // Surfaces data members
        private bool _showSurfaces;
        private System.Windows.Media.Color _surfaceColor;
        private System.Windows.Media.Color _surfaceMeshColor;
        private System.Windows.Media.Color _surfaceSelectionLinesColor;
        private float _surfaceSelectionLineWidth;

        // Solids data members
        private bool _showSolids;
        private System.Windows.Media.Color _solidColor;
        private System.Windows.Media.Color _solidSelectionLinesColor;
        private float _solidSelectionLineWidth;

        // 2-d Interfaces data members
        private bool _showInterfaces2d;
        private System.Windows.Media.Color _interface2dColor;
        private System.Windows.Media.Color _interface2dSelectionLinesColor;
        private float _interface2dSelectionLineWidth;

        // 3-d Interfaces data members
        private bool _showInterfaces3d;
        private System.Windows.Media.Color _interface3dColor;
        private System.Windows.Media.Color _interface3dSelectionLinesColor;
        private float _interface3dSelectionLineWidth;

        // Symbols transparencies
        private float _pointColorAlpha;
        /// <summary>
        /// Each alpha field is kept within 0–1 by its setter, so values outside that range from the
        /// source viewport are clamped when they are loaded.
        /// </summary>
        private float _curveColorAlpha;
        private float _surfaceColorAlpha;
        private float _solidColorAlpha;
        private float _interface2dColorAlpha;
        private float _interface3dColorAlpha;

        // Symbols scales
        private bool _isEnabledSymbolsTransparency;
        /// <summary>
        /// A double in 0–1, clamped by the setter. It is paired with _isEnabledSymbolsTransparency,
        /// and both are written to the targets independently.
        /// </summary>
        private double _symbolsTransparency;
        /// <summary>
        /// Chosen from AvailableSymbolsFrequency, which lists every value of the enum.
        /// </summary>
        private GraphicsSymbolsSpacingOnCurve _symbolsFrequencyOnCurves;
        private double _pointSymbolsScale;
        private double _curveSymbolsScale;
        private double _surfaceSymbolsScale;
        private double _solidSymbolsScale;
        private double _lcsSymbolsScale;
        private bool _isEnabledLCSTransparency;
        private double _lcsTransparency;
        /// <summary>
        /// Chosen from the fixed list { 0, 1, 2, 3, 4, 5, 7, 8, 10, 15, 20 } built in
        /// setupProperties. A stored value outside it is still loaded and written back unchanged.
        /// </summary>
        private int _curvesSymbolsSkipFromBoundary;

        #endregion Data members

        #region Constructor

        /// <summary>
        /// When viewport is null, the page edits the settings object's default viewport.
        /// setupProperties runs here, so _settings must be set first.
        /// </summary>
        public ViewportsGeneralUSViewModel(bool isUserPreferences, ViewportSettings viewport = null)
            : base(isUserPreferences)
        {
            // The fallback branch reads _settingsObject from the base class, whose constructor has
            // already run through base(isUserPreferences) by this point.
            if (viewport != null)
            {
                _settings = viewport;
            }
            else
            {
                _settings = _settingsObject.ViewportSettings;
            }

            // This also creates ViewportsGridUSViewModel, which ApplyChanges uses without a null
            // check. The constructor therefore leaves the page ready to apply.
            setupProperties();
        }

        #endregion Constructor

        #region Public properties

        /// <summary>
        /// The setter writes the shared static field but notifies only this instance. Another open
        /// instance would read the new index only the next time its binding queries the property.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }

            set
            {
                if (_selectedTabIndex != value)
                {
                    // Because the field is static, the tab chosen here is also the one a newly
                    // created page opens on.
                    _selectedTabIndex = value;
                    RaisePropertyChanged(() => SelectedTabIndex);
                }
            }
        }

        /// <summary>
        /// Returns the same object held in _settings, not a copy. Changes made through it by a
        /// caller alter the source that setupProperties read.
        /// </summary>
        public ViewportSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Assigned only at the end of setupProperties, so it is null until that method has run.
        /// </summary>
        public ViewportsGridUSViewModel ViewportsGridUSViewModel
        {
            get;
            private set;
        }

        public Visibility HeaderVisibility
        {
            get
            {
                // Driven by the constructor's isUserPreferences flag: the header shows only when
                // user preferences are being edited.
                if (!IsUserPreferences)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Bound to the scope choice. setupProperties sets it to true for a model view and to false
        /// for user preferences.
        /// </summary>
        public bool ApplyOnlyOnActiveViewport
        {
            get { return _applyOnlyOnActiveViewport; }

            set
            {
                if (_applyOnlyOnActiveViewport != value)
                {
                    _applyOnlyOnActiveViewport = value;
                    RaisePropertyChanged(() => ApplyOnlyOnActiveViewport);
                }
            }
        }

        /// <summary>
        /// This depends on the runtime type of the settings object rather than on
        /// IsUserPreferences, unlike HeaderVisibility.
        /// </summary>
        public Visibility ApplyOnActiveViewportVisibility
        {
            get
            {
                // A runtime type test on the base class's settings object. It hides the scope
                // choice whenever that object is a UserPreferences instance, whatever the
                // IsUserPreferences flag says.
                if (_settingsObject is UserPreferences)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public ViewportDisplayStyle DisplayStyle
        {
            get { return _displayStyle; }

            set
            {
                // A repeat of the same style raises neither notification, so TransparencyEnabled
                // is re-read only on a real change.
                if (_displayStyle != value)
                {
                    _displayStyle = value;
                    RaisePropertyChanged(() => DisplayStyle);
                    // TransparencyEnabled has no backing field and depends on DisplayStyle, so the
                    // view is told to re-read it whenever DisplayStyle changes.
                    RaisePropertyChanged(() => TransparencyEnabled); // this property is calculated
                }
            }
        }

        public CcPredefinedProjection Projection
        {
            get { return _projection; }

            set
            {
                // The page notifies only on a change. ApplyChanges separately avoids writing an
                // equal value to each target.
                if (_projection != value)
                {
                    _projection = value;
                    RaisePropertyChanged(() => Projection);
                }
            }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                // Any integer is accepted here; the view offers the values in AvailableFontSizes,
                // which always include the loaded size.
                if (_fontSize != value)
                {
                    _fontSize = value;
                    RaisePropertyChanged(() => FontSize);
                }
            }
        }

        /// <summary>
        /// Built once in setupProperties, after FontSize is loaded, so it reflects the size the
        /// page opened with, not later edits.
        /// </summary>
        public int[] AvailableFontSizes
        {
            get;
            private set;
        }

        /// <summary>
        /// Like the other setters on this page, this one returns early when the value is unchanged.
        /// Setting the same value again raises no notification and has no side effects.
        /// </summary>
        public bool ShowAxisCross  // Navigation
        {
            get { return _showAxisCross; }

            set
            {
                if (_showAxisCross != value)
                {
                    _showAxisCross = value;
                    RaisePropertyChanged(() => ShowAxisCross);
                }
            }
        }

        public bool ShowAxes
        {
            get { return _showAxes; }

            set
            {
                if (_showAxes != value)
                {
                    _showAxes = value;
                    RaisePropertyChanged(() => ShowAxes);
                }
            }
        }

        /// <summary>
        /// ShowGrid and ShowGridAxes are written to the targets by this page's own ApplyChanges.
        /// </summary>
        public bool ShowGrid
        {
            get { return _showGrid; }

            set
            {
                if (_showGrid != value)
                {
                    _showGrid = value;
                    RaisePropertyChanged(() => ShowGrid);
                }
            }
        }

        public bool ShowGridAxes
        {
            get { return _showGridAxes; }

            set
            {
                if (_showGridAxes != value)
                {
                    _showGridAxes = value;
                    RaisePropertyChanged(() => ShowGridAxes);
                }
            }
        }

        public bool ShowNormals
        {
            get { return _showNormals; }

            set
            {
                if (_showNormals != value)
                {
                    _showNormals = value;
                    RaisePropertyChanged(() => ShowNormals);
                }
            }
        }

        public bool ShowSolidOrientations
        {
            get { return _showSolidOrientations; }

            set
            {
                if (_showSolidOrientations != value)
                {
                    _showSolidOrientations = value;
                    RaisePropertyChanged(() => ShowSolidOrientations);
                }
            }
        }

        public bool ShowCurveDirections
        {
            get { return _showCurveDirections; }

            set
            {
                if (_showCurveDirections != value)
                {
                    _showCurveDirections = value;
                    RaisePropertyChanged(() => ShowCurveDirections);
                }
            }
        }

        public bool ShowControlPolygons
        {
            get { return _showControlPolygons; }

            set
            {
                if (_showControlPolygons != value)
                {
                    _showControlPolygons = value;
                    RaisePropertyChanged(() => ShowControlPolygons);
                }
            }
        }

        /// <summary>
        /// In ApplyChanges this flag is written after NeedToUpdateRenderingProperties is set, not
        /// together with the other overlay flags.
        /// </summary>
        public bool ShowSelections
        {
            get { return _showSelections; }

            set
            {
                if (_showSelections != value)
                {
                    _showSelections = value;
                    RaisePropertyChanged(() => ShowSelections);
                }
            }
        }

        public bool ShowBoundingBoxes
        {
            get { return _showBoundingBoxes; }

            set
            {
                if (_showBoundingBoxes != value)
                {
                    _showBoundingBoxes = value;
                    RaisePropertyChanged(() => ShowBoundingBoxes);
                }
            }
        }

        public bool ShowLegend
        {
            get { return _showLegend; }

            set
            {
                if (_showLegend != value)
                {
                    _showLegend = value;
                    RaisePropertyChanged(() => ShowLegend);
                }
            }
        }

        /// <summary>
        /// Set only in setupProperties to the fixed values 1 to 10. The stored increment is not
        /// added, so 12 would be loaded but have no list entry.
        /// </summary>
        public int[] AvailableSelectedLineWidthIncrements
        {
            get;
            private set;
        }

        public int SelectedLineWidthIncrement
        {
            get { return _selectedLineWidthIncrement; }

            set
            {
                if (_selectedLineWidthIncrement != value)
                {
                    _selectedLineWidthIncrement = value;
                    RaisePropertyChanged(() => SelectedLineWidthIncrement);
                }
            }
        }

        public int[] AvailableSelectedPointSizeIncrements
        {
            get;
            private set;
        }

        public int SelectedPointSizeIncrement
        {
            get { return _selectedPointSizeIncrement; }

            set
            {
                if (_selectedPointSizeIncrement != value)
                {
                    _selectedPointSizeIncrement = value;
                    RaisePropertyChanged(() => SelectedPointSizeIncrement);
                }
            }
        }

        public System.Windows.Media.Color SelectedEntityColor
        {
            get { return _selectedEntityColor; }

            set
            {
                // WPF Color compares all four channels, so a change of alpha alone also counts as
                // a change and raises a notification.
                if (_selectedEntityColor != value)
                {
                    _selectedEntityColor = value;
                    RaisePropertyChanged(() => SelectedEntityColor);
                }
            }
        }

        public System.Windows.Media.Color HighlightedEntityColor
        {
            get { return _highlightedEntityColor; }

            set
            {
                if (_highlightedEntityColor != value)
                {
                    _highlightedEntityColor = value;
                    RaisePropertyChanged(() => HighlightedEntityColor);
                }
            }
        }

        public System.Windows.Media.Color FrozenColor
        {
            get { return _frozenColor; }

            set
            {
                if (_frozenColor != value)
                {
                    _frozenColor = value;
                    RaisePropertyChanged(() => FrozenColor);
                }
            }
        }

        public bool ShowLayers
        {
            get { return _showLayers; }

            set
            {
                if (_showLayers != value)
                {
                    // The field is stored before the switch-off calls below, so a binding that
                    // reads ShowLayers during those calls already sees the new value.
                    _showLayers = value;

                    // Layers, materials, FE-mesh parameters and the BE/RE/interface/spring type
                    // displays colour the model in competing ways, so turning one on turns the
                    // conflicting ones off. Recursion ends because each setter returns early when
                    // the value is unchanged, and these calls only pass false.
                    if (value)  // switching on of Layers. switch off if needed all other displays
                    {
                        // Worked example: with materials on, this call enters the ShowMaterials
                        // setter with false. That setter stores false and notifies, and it skips
                        // its own switch-off branch because that branch runs only for true. The
                        // chain therefore stops after one level.
                        ShowMaterials = false;
                        ShowFEMeshParameters = false;
                        ShowBETypes = false;
                        ShowRETypes = false;
                        ShowInterfaceTypes = false;
                        ShowSpringTypes = false;
                    }

                    // The notification for layers fires after the conflicting flags have already
                    // been switched off and announced.
                    RaisePropertyChanged(() => ShowLayers);
                }
            }
        }

        public bool ShowBETypes
        {
            get { return _showBETypes; }

            set
            {
                if (_showBETypes != value)
                {
                    // Only switching on triggers exclusions. Turning BE types off leaves every
                    // other colouring flag as it was.
                    _showBETypes = value;

                    // The type displays switch off materials, FE-mesh parameters and layers, but
                    // not each other, so several type displays can be on together.
                    if (value) // switching on of BEType. switch off if needed all other displays
                    {
                        ShowMaterials = false;
                        ShowFEMeshParameters = false;
                        // Worked example: if layers were on, the ShowLayers setter stores false
                        // and notifies; if they were already off, it returns at once. Either way
                        // the ShowLayers branch that turns other displays off does not run.
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowBETypes);
                }
            }
        }

        public bool ShowRETypes
        {
            get { return _showREType; }

            set
            {
                if (_showREType != value)
                {
                    _showREType = value;

                    // Same exclusions as ShowBETypes: materials, FE-mesh parameters and layers go
                    // off, while the other type displays keep their state.
                    if (value) // switching on of REType. switch off if needed all other displays
                    {
                        ShowMaterials = false;
                        ShowFEMeshParameters = false;
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowRETypes);
                }
            }
        }

        public bool ShowInterfaceTypes
        {
            get { return _showInterfaceTypes; }

            set
            {
                if (_showInterfaceTypes != value)
                {
                    _showInterfaceTypes = value;

                    // The interface-type display follows the same rule as the other type displays
                    // and can stay on alongside them.
                    if (value) // switching on of ShowInterfaceTypes. switch off if needed all other displays
                    {
                        ShowMaterials = false;
                        ShowFEMeshParameters = false;
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowInterfaceTypes);
                }
            }
        }

        public bool ShowSpringTypes
        {
            get { return _showSpringTypes; }

            set
            {
                if (_showSpringTypes != value)
                {
                    _showSpringTypes = value;

                    // The spring-type display is the last of the four type displays. Its
                    // exclusions match the other three.
                    if (value) // switching on of SpringType. switch off if needed all other displays
                    {
                        ShowMaterials = false;
                        ShowFEMeshParameters = false;
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowSpringTypes);
                }
            }
        }

        public bool ShowMaterials
        {
            get { return _showMaterials; }

            set
            {
                if (_showMaterials != value)
                {
                    // Stored first, so the switch-off calls below cannot reach this flag again.
                    // None of them switches materials off.
                    _showMaterials = value;

                    // Materials exclude all of the other colouring displays, including every type
                    // display.
                    if (value) // switching on of materials. switch off if needed all other displays
                    {
                        // Worked example: with BE and RE types on, switching materials on turns
                        // both off, each through its own setter, and each raises its own
                        // notification before ShowMaterials does.
                        ShowBETypes = false;
                        ShowRETypes = false;
                        ShowInterfaceTypes = false;
                        ShowSpringTypes = false;
                        ShowFEMeshParameters = false;
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowMaterials);
                }
            }
        }

        /// <summary>
        /// Float equality is exact here, so 1.0 followed by 1.0000001 counts as a change and
        /// notifies.
        /// </summary>
        public float MaterialLineWidth
        {
            get { return _materialLineWidth; }

            set
            {
                if (_materialLineWidth != value)
                {
                    _materialLineWidth = value;
                    RaisePropertyChanged(() => MaterialLineWidth);
                }
            }
        }

        public float MaterialPointSize
        {
            get { return _materialPointSize; }

            set
            {
                if (_materialPointSize != value)
                {
                    _materialPointSize = value;
                    RaisePropertyChanged(() => MaterialPointSize);
                }
            }
        }

        /// <summary>
        /// Width and point-size values for each colouring display are stored separately. They are
        /// applied even while that display is off.
        /// </summary>
        public float BETypeLineWidth
        {
            get { return _beTypeLineWidth; }

            set
            {
                if (_beTypeLineWidth != value)
                {
                    _beTypeLineWidth = value;
                    RaisePropertyChanged(() => BETypeLineWidth);
                }
            }
        }

        public float BETypePointSize
        {
            get { return _beTypePointSize; }

            set
            {
                if (_beTypePointSize != value)
                {
                    _beTypePointSize = value;
                    RaisePropertyChanged(() => BETypePointSize);
                }
            }
        }

        public float RETypeLineWidth
        {
            get { return _reTypeLineWidth; }

            set
            {
                if (_reTypeLineWidth != value)
                {
                    _reTypeLineWidth = value;
                    RaisePropertyChanged(() => RETypeLineWidth);
                }
            }
        }

        public float RETypePointSize
        {
            get { return _reTypePointSize; }

            set
            {
                if (_reTypePointSize != value)
                {
                    _reTypePointSize = value;
                    RaisePropertyChanged(() => RETypePointSize);
                }
            }
        }

        public float InterfaceTypeLineWidth
        {
            get { return _interfaceTypeLineWidth; }

            set
            {
                if (_interfaceTypeLineWidth != value)
                {
                    _interfaceTypeLineWidth = value;
                    RaisePropertyChanged(() => InterfaceTypeLineWidth);
                }
            }
        }

        public float InterfaceTypePointSize
        {
            get { return _interfaceTypePointSize; }

            set
            {
                if (_interfaceTypePointSize != value)
                {
                    _interfaceTypePointSize = value;
                    RaisePropertyChanged(() => InterfaceTypePointSize);
                }
            }
        }

        /// <summary>
        /// Both beam surface colours are converted to Color4 in ApplyChanges, with no further
        /// processing.
        /// </summary>
        public System.Windows.Media.Color BeamFrontSurfaceColor
        {
            get { return _beamFrontSurfaceColor; }

            set
            {
                if (_beamFrontSurfaceColor != value)
                {
                    _beamFrontSurfaceColor = value;
                    RaisePropertyChanged(() => BeamFrontSurfaceColor);
                }
            }
        }

        public System.Windows.Media.Color BeamTopSurfaceColor
        {
            get { return _beamTopSurfaceColor; }

            set
            {
                if (_beamTopSurfaceColor != value)
                {
                    _beamTopSurfaceColor = value;
                    RaisePropertyChanged(() => BeamTopSurfaceColor);
                }
            }
        }

        public float FEMeshParamsLineWidth
        {
            get { return _feMeshParamsLineWidth; }

            set
            {
                if (_feMeshParamsLineWidth != value)
                {
                    _feMeshParamsLineWidth = value;
                    RaisePropertyChanged(() => FEMeshParamsLineWidth);
                }
            }
        }

        public float FEMeshParamsPointSize
        {
            get { return _feMeshParamsPointSize; }

            set
            {
                if (_feMeshParamsPointSize != value)
                {
                    _feMeshParamsPointSize = value;
                    RaisePropertyChanged(() => FEMeshParamsPointSize);
                }
            }
        }

        public bool ShowFEMeshParameters
        {
            get { return _showFEMeshParameters; }

            set
            {
                if (_showFEMeshParameters != value)
                {
                    // Stored before the exclusions below, in the same way as ShowMaterials.
                    _showFEMeshParameters = value;

                    // FE-mesh parameters exclude all of the other colouring displays, like
                    // materials do.
                    if (value) // switching on of FEMesh parameters. switch off if needed all other displays
                    {
                        // Worked example: with materials on, switching this on calls ShowMaterials
                        // = false. That setter stores false, skips its branch and notifies, so the
                        // end state is FE-mesh parameters on and every other colouring flag off.
                        ShowBETypes = false;
                        ShowRETypes = false;
                        ShowInterfaceTypes = false;
                        ShowSpringTypes = false;
                        ShowMaterials = false;
                        ShowLayers = false;
                    }

                    RaisePropertyChanged(() => ShowFEMeshParameters);
                }
            }
        }
        /// <summary>
        /// Monitors and conditions are not part of the colouring group. They can be on together
        /// with any of its flags.
        /// </summary>
        public bool ShowMonitors
        {
            get { return _showMonitors; }

            set
            {
                if (_showMonitors != value)
                {
                    _showMonitors = value;
                    RaisePropertyChanged(() => ShowMonitors);
                }
            }
        }

        public bool ShowConditions
        {
            get { return _showConditions; }

            set
            {
                if (_showConditions != value)
                {
                    _showConditions = value;
                    RaisePropertyChanged(() => ShowConditions);
                }
            }
        }

        public bool ShowAxisymmetricPreview
        {
            get { return _showAxisymmetricPreview; }

            set
            {
                if (_showAxisymmetricPreview != value)
                {
                    _showAxisymmetricPreview = value;
                    RaisePropertyChanged(() => ShowAxisymmetricPreview);
                }
            }
        }

        public bool ShowShellBeamLCSs
        {
            // Backed by _showBeamShellLCSs: the field and property names list beam and shell in
            // opposite order.
            get { return _showBeamShellLCSs; }
            set
            {
                if (_showBeamShellLCSs != value)
                {
                    _showBeamShellLCSs = value;
                    RaisePropertyChanged(() => ShowShellBeamLCSs);
                }
            }
        }

        public Visibility ShowAxisymmetricPreviewVisibility // behavior
        {
            get
            {
                // The axisymmetric preview option is shown only for axisymmetric projects. This is
                // evaluated on every read, so it follows the current project.
                if (PreProject.Instance.SpaceType != SpaceType.Axisymmetric)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The light on/off state and its position are stored and applied independently. The
        /// position is written even when lights are off.
        /// </summary>
        public bool LightsOn  // Lights
        {
            get { return _lightsOn; }

            set
            {
                if (_lightsOn != value)
                {
                    _lightsOn = value;
                    RaisePropertyChanged(() => LightsOn);
                }
            }
        }

        public float LightPositionX
        {
            get { return _lightPositionX; }

            set
            {
                if (_lightPositionX != value)
                {
                    _lightPositionX = value;
                    RaisePropertyChanged(() => LightPositionX);
                }
            }
        }

        public float LightPositionY
        {
            get { return _lightPositionY; }

            set
            {
                if (_lightPositionY != value)
                {
                    _lightPositionY = value;
                    RaisePropertyChanged(() => LightPositionY);
                }
            }
        }

        public float LightPositionZ
        {
            get { return _lightPositionZ; }

            set
            {
                if (_lightPositionZ != value)
                {
                    _lightPositionZ = value;
                    RaisePropertyChanged(() => LightPositionZ);
                }
            }
        }

        public bool ShowPoints  // Points
        {
            get { return _showPoints; }

            set
            {
                if (_showPoints != value)
                {
                    _showPoints = value;
                    RaisePropertyChanged(() => ShowPoints);
                }
            }
        }

        /// <summary>
        /// Built in setupProperties from a fixed list plus the loaded PointSize. It is sorted and
        /// made distinct, and is not rebuilt when PointSize changes later.
        /// </summary>
        public float[] AvailablePointSizes
        {
            get;
            private set;
        }

        public float PointSize
        {
            get { return _pointSize; }

            set
            {
                // The view lists AvailablePointSizes, but this setter itself accepts any float
                // without a range check.
                if (_pointSize != value)
                {
                    _pointSize = value;
                    RaisePropertyChanged(() => PointSize);
                }
            }
        }

        public System.Windows.Media.Color PointColor
        {
            get { return _pointColor; }

            set
            {
                if (_pointColor != value)
                {
                    _pointColor = value;
                    RaisePropertyChanged(() => PointColor);
                }
            }
        }

        /// <summary>
        /// A static palette from ColorScale, so every instance of this page shares the same
        /// collection.
        /// </summary>
        public ObservableCollection<ColorItem> StandardColors
        {
            // The same standard palette is used for every colour picker on the page.
            get { return ColorScale.StandardColors; }
        }

        public bool ShowCurves  // Curves
        {
            get { return _showCurves; }

            set
            {
                if (_showCurves != value)
                {
                    _showCurves = value;
                    RaisePropertyChanged(() => ShowCurves);
                }
            }
        }

        public float LineWidth
        {
            get { return _lineWidth; }

            set
            {
                if (_lineWidth != value)
                {
                    _lineWidth = value;
                    RaisePropertyChanged(() => LineWidth);
                }
            }
        }

        /// <summary>
        /// Built after LineWidth is loaded, so the loaded width is guaranteed an entry. It is
        /// sorted and distinct like the point-size list.
        /// </summary>
        public float[] AvailableLineWidths
        {
            get;
            private set;
        }

        public System.Windows.Media.Color CurveColor
        {
            get { return _curveColor; }

            set
            {
                if (_curveColor != value)
                {
                    _curveColor = value;
                    RaisePropertyChanged(() => CurveColor);
                }
            }
        }

        public System.Windows.Media.Color ControlPolygonColor
        {
            get { return _controlPolygonColor; }

            set
            {
                if (_controlPolygonColor != value)
                {
                    _controlPolygonColor = value;
                    RaisePropertyChanged(() => ControlPolygonColor);
                }
            }
        }

        public bool ShowSurfaces  // Surfaces
        {
            get { return _showSurfaces; }

            set
            {
                if (_showSurfaces != value)
                {
                    _showSurfaces = value;
                    RaisePropertyChanged(() => ShowSurfaces);
                }
            }
        }

        public System.Windows.Media.Color SurfaceColor
        {
            get { return _surfaceColor; }

            set
            {
                if (_surfaceColor != value)
                {
                    _surfaceColor = value;
                    RaisePropertyChanged(() => SurfaceColor);
                }
            }
        }

        public System.Windows.Media.Color SurfaceMeshColor
        {
            get { return _surfaceMeshColor; }

            set
            {
                // The surface mesh colour is the only surface colour without a matching alpha;
                // SurfaceColorAlpha is stored separately.
                if (_surfaceMeshColor != value)
                {
                    _surfaceMeshColor = value;
                    RaisePropertyChanged(() => SurfaceMeshColor);
                }
            }
        }

        public System.Windows.Media.Color SurfaceSelectionLinesColor
        {
            get { return _surfaceSelectionLinesColor; }

            set
            {
                if (_surfaceSelectionLinesColor != value)
                {
                    _surfaceSelectionLinesColor = value;
                    RaisePropertyChanged(() => SurfaceSelectionLinesColor);
                }
            }
        }

        public float SurfaceSelectionLineWidth
        {
            get { return _surfaceSelectionLineWidth; }

            set
            {
                if (_surfaceSelectionLineWidth != value)
                {
                    _surfaceSelectionLineWidth = value;
                    RaisePropertyChanged(() => SurfaceSelectionLineWidth);
                }
            }
        }

        public bool ShowSolids  // Solids
        {
            get { return _showSolids; }

            set
            {
                // Solid settings are loaded and applied even when SolidsVisibility hides their
                // section for the current space type.
                if (_showSolids != value)
                {
                    _showSolids = value;
                    RaisePropertyChanged(() => ShowSolids);
                }
            }
        }

        public System.Windows.Media.Color SolidColor
        {
            get { return _solidColor; }

            set
            {
                if (_solidColor != value)
                {
                    _solidColor = value;
                    RaisePropertyChanged(() => SolidColor);
                }
            }
        }

        public System.Windows.Media.Color SolidSelectionLinesColor
        {
            get { return _solidSelectionLinesColor; }

            set
            {
                if (_solidSelectionLinesColor != value)
                {
                    _solidSelectionLinesColor = value;
                    RaisePropertyChanged(() => SolidSelectionLinesColor);
                }
            }
        }

        public float SolidSelectionLineWidth
        {
            get { return _solidSelectionLineWidth; }

            set
            {
                if (_solidSelectionLineWidth != value)
                {
                    _solidSelectionLineWidth = value;
                    RaisePropertyChanged(() => SolidSelectionLineWidth);
                }
            }
        }

        public bool ShowInterfaces2d  // 2-d Interfaces
        {
            get { return _showInterfaces2d; }

            set
            {
                if (_showInterfaces2d != value)
                {
                    _showInterfaces2d = value;
                    RaisePropertyChanged(() => ShowInterfaces2d);
                }
            }
        }

        public System.Windows.Media.Color Interface2dColor
        {
            get { return _interface2dColor; }

            set
            {
                if (_interface2dColor != value)
                {
                    _interface2dColor = value;
                    RaisePropertyChanged(() => Interface2dColor);
                }
            }
        }

        public System.Windows.Media.Color Interface2dSelectionLinesColor
        {
            get { return _interface2dSelectionLinesColor; }

            set
            {
                if (_interface2dSelectionLinesColor != value)
                {
                    _interface2dSelectionLinesColor = value;
                    RaisePropertyChanged(() => Interface2dSelectionLinesColor);
                }
            }
        }

        public float Interface2dSelectionLineWidth
        {
            get { return _interface2dSelectionLineWidth; }

            set
            {
                if (_interface2dSelectionLineWidth != value)
                {
                    _interface2dSelectionLineWidth = value;
                    RaisePropertyChanged(() => Interface2dSelectionLineWidth);
                }
            }
        }

        public bool ShowInterfaces3d  // 3-d Interfaces
        {
            get { return _showInterfaces3d; }

            set
            {
                // Like solids, the 3-D interface values are kept and written whether or not
                // Interfaces3dVisibility shows them.
                if (_showInterfaces3d != value)
                {
                    _showInterfaces3d = value;
                    RaisePropertyChanged(() => ShowInterfaces3d);
                }
            }
        }

        public System.Windows.Media.Color Interface3dColor
        {
            get { return _interface3dColor; }

            set
            {
                if (_interface3dColor != value)
                {
                    _interface3dColor = value;
                    RaisePropertyChanged(() => Interface3dColor);
                }
            }
        }

        public System.Windows.Media.Color Interface3dSelectionLinesColor
        {
            get { return _interface3dSelectionLinesColor; }

            set
            {
                if (_interface3dSelectionLinesColor != value)
                {
                    _interface3dSelectionLinesColor = value;
                    RaisePropertyChanged(() => Interface3dSelectionLinesColor);
                }
            }
        }

        public float Interface3dSelectionLineWidth
        {
            get { return _interface3dSelectionLineWidth; }

            set
            {
                if (_interface3dSelectionLineWidth != value)
                {
                    _interface3dSelectionLineWidth = value;
                    RaisePropertyChanged(() => Interface3dSelectionLineWidth);
                }
            }
        }

        public Visibility SolidsVisibility
        {
            get
            {
                SpaceType spaceType = PreProject.Instance.SpaceType;
                // Solids can be hidden entirely when the project's space type cannot create them.
                // The check runs on every read.
                GmObjectType[] gmAvailableCreationTypes = GmObjectConstants.GetAvailableGmObjectTypes(spaceType);

                // Worked example: if the list returned for the current space type lacks
                // GmObjectType.Solid, the solids section is collapsed; otherwise it is visible.
                if (!gmAvailableCreationTypes.Contains(GmObjectType.Solid))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility Interfaces3dVisibility
        {
            get
            {
                SpaceType spaceType = PreProject.Instance.SpaceType;
                // The same rule applies to 3-D interfaces: the section is shown only when the
                // space type can create them.
                GmObjectType[] gmAvailableCreationTypes = GmObjectConstants.GetAvailableGmObjectTypes(spaceType);

                // Collapsed only when GmObjectType.Interface3d is absent from the creatable types
                // for the current space type.
                if (!gmAvailableCreationTypes.Contains(GmObjectType.Interface3d))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Transparency controls are active only in the Transparent and HiddenLine display styles.
        /// </summary>
        public bool TransparencyEnabled
        {
            get
            {
                // There is no setter or backing field. A binding picks up changes only because the
                // DisplayStyle setter raises a notification for this property.
                return DisplayStyle == ViewportDisplayStyle.Transparent || DisplayStyle == ViewportDisplayStyle.HiddenLines;
            }
        }

        public float PointColorAlpha
        {
            get { return _pointColorAlpha; }

            set
            {
                // The equality check uses the raw input, so assigning 1.5 while 1 is stored passes
                // the check, is clamped back to 1 and still raises a notification.
                if (_pointColorAlpha != value)
                {
                    _pointColorAlpha = value;

                    // The value is clamped to the range 0–1. The notification fires with the
                    // clamped value, so an input of 1.5 is stored and shown as 1.
                    if (_pointColorAlpha < 0)
                        _pointColorAlpha = 0;

                    // The two checks are independent ifs, so at most one of them applies to any
                    // numeric input.
                    if (_pointColorAlpha > 1)
                        _pointColorAlpha = 1;

                    RaisePropertyChanged(() => PointColorAlpha);
                }
            }
        }

        public float CurveColorAlpha
        {
            get { return _curveColorAlpha; }

            set
            {
                // Same clamp as PointColorAlpha: 0.4 is kept, -0.1 becomes 0 and 2 becomes 1.
                if (_curveColorAlpha != value)
                {
                    _curveColorAlpha = value;

                    if (_curveColorAlpha < 0)
                        _curveColorAlpha = 0;

                    if (_curveColorAlpha > 1)
                        _curveColorAlpha = 1;

                    RaisePropertyChanged(() => CurveColorAlpha);
                }
            }
        }

        public float SurfaceColorAlpha
        {
            get { return _surfaceColorAlpha; }

            set
            {
                // Surface alpha clamps to 0–1 in the same way before it notifies.
                if (_surfaceColorAlpha != value)
                {
                    _surfaceColorAlpha = value;

                    if (_surfaceColorAlpha < 0)
                        _surfaceColorAlpha = 0;

                    if (_surfaceColorAlpha > 1)
                        _surfaceColorAlpha = 1;

                    RaisePropertyChanged(() => SurfaceColorAlpha);
                }
            }
        }

        public float SolidColorAlpha
        {
            get { return _solidColorAlpha; }

            set
            {
                // Solid alpha clamps to 0–1 in the same way before it notifies.
                if (_solidColorAlpha != value)
                {
                    _solidColorAlpha = value;

                    if (_solidColorAlpha < 0)
                        _solidColorAlpha = 0;

                    if (_solidColorAlpha > 1)
                        _solidColorAlpha = 1;

                    RaisePropertyChanged(() => SolidColorAlpha);
                }
            }
        }

        public float Interface2dColorAlpha
        {
            get { return _interface2dColorAlpha; }

            set
            {
                // The 2-D interface alpha follows the same 0–1 clamp.
                if (_interface2dColorAlpha != value)
                {
                    _interface2dColorAlpha = value;

                    if (_interface2dColorAlpha < 0)
                        _interface2dColorAlpha = 0;

                    if (_interface2dColorAlpha > 1)
                        _interface2dColorAlpha = 1;

                    RaisePropertyChanged(() => Interface2dColorAlpha);
                }
            }
        }

        public float Interface3dColorAlpha
        {
            get { return _interface3dColorAlpha; }

            set
            {
                // The 3-D interface alpha follows the same 0–1 clamp.
                if (_interface3dColorAlpha != value)
                {
                    _interface3dColorAlpha = value;

                    if (_interface3dColorAlpha < 0)
                        _interface3dColorAlpha = 0;

                    if (_interface3dColorAlpha > 1)
                        _interface3dColorAlpha = 1;

                    RaisePropertyChanged(() => Interface3dColorAlpha);
                }
            }
        }

        /// <summary>
        /// Shared by all five scale pickers (point, curve, surface, solid and LCS). It is set once
        /// in setupProperties.
        /// </summary>
        public double[] AvailableSymbolsScales
        {
            get;
            private set;
        }

        public GraphicsSymbolsSpacingOnCurve[] AvailableSymbolsFrequency
        {
            get;
            private set;
        }

        public bool IsEnabledSymbolsTransparency
        {
            get { return _isEnabledSymbolsTransparency; }

            set
            {
                // Stored independently of SymbolsTransparency. Switching it off keeps the
                // transparency value for later.
                if (_isEnabledSymbolsTransparency != value)
                {
                    _isEnabledSymbolsTransparency = value;
                    RaisePropertyChanged(() => IsEnabledSymbolsTransparency);
                }
            }
        }

        public double SymbolsTransparency
        {
            get { return _symbolsTransparency; }

            set
            {
                // As with the alphas, the raw input is compared, so an out-of-range value always
                // passes this check even when the clamped result is equal to what is stored.
                if (_symbolsTransparency != value)
                {
                    _symbolsTransparency = value;

                    // The value is clamped to the range 0–1. The assignment above is replaced by
                    // the clamped value, so an input of -0.2 is stored as 0.
                    if (value < 0)
                        _symbolsTransparency = 0;
                    else if (value > 1.0f)
                        _symbolsTransparency = 1.0f;
                    else
                        _symbolsTransparency = value;

                    // The notification fires with the clamped value already stored, so a binding
                    // reads 0 or 1 rather than the rejected input.
                    RaisePropertyChanged(() => SymbolsTransparency);
                }
            }
        }

        public GraphicsSymbolsSpacingOnCurve SymbolsFrequencyOnCurves
        {
            get { return _symbolsFrequencyOnCurves; }

            set
            {
                if (_symbolsFrequencyOnCurves != value)
                {
                    _symbolsFrequencyOnCurves = value;
                    RaisePropertyChanged(() => SymbolsFrequencyOnCurves);
                }
            }
        }

        public double PointSymbolsScale
        {
            get { return _pointSymbolsScale; }

            set
            {
                // Unlike the transparencies, the symbol scales have no clamp; any double,
                // including zero or a negative value, is stored and applied.
                if (_pointSymbolsScale != value)
                {
                    _pointSymbolsScale = value;
                    RaisePropertyChanged(() => PointSymbolsScale);
                }
            }
        }

        public double CurveSymbolsScale
        {
            get { return _curveSymbolsScale; }

            set
            {
                if (_curveSymbolsScale != value)
                {
                    _curveSymbolsScale = value;
                    RaisePropertyChanged(() => CurveSymbolsScale);
                }
            }
        }

        public double SurfaceSymbolsScale
        {
            get { return _surfaceSymbolsScale; }

            set
            {
                if (_surfaceSymbolsScale != value)
                {
                    _surfaceSymbolsScale = value;
                    RaisePropertyChanged(() => SurfaceSymbolsScale);
                }
            }
        }

        public double SolidSymbolsScale
        {
            get { return _solidSymbolsScale; }

            set
            {
                if (_solidSymbolsScale != value)
                {
                    _solidSymbolsScale = value;
                    RaisePropertyChanged(() => SolidSymbolsScale);
                }
            }
        }

        public double LCSSymbolsScale
        {
            get { return _lcsSymbolsScale; }

            set
            {
                if (_lcsSymbolsScale != value)
                {
                    _lcsSymbolsScale = value;
                    RaisePropertyChanged(() => LCSSymbolsScale);
                }
            }
        }

        public bool IsEnabledLCSTransparency
        {
            get { return _isEnabledLCSTransparency; }

            set
            {
                // Stored independently of LCSTransparency, like the symbols transparency pair.
                if (_isEnabledLCSTransparency != value)
                {
                    _isEnabledLCSTransparency = value;
                    RaisePropertyChanged(() => IsEnabledLCSTransparency);
                }
            }
        }

        public double LCSTransparency
        {
            get { return _lcsTransparency; }

            set
            {
                // An input of 1.3 passes this check, is stored as 1 and notifies with 1.
                if (_lcsTransparency != value)
                {
                    _lcsTransparency = value;

                    // The value is clamped to the range 0–1 in the same way as
                    // SymbolsTransparency.
                    if (value < 0)
                        _lcsTransparency = 0;
                    else if (value > 1.0f)
                        _lcsTransparency = 1.0f;
                    else
                        _lcsTransparency = value;

                    RaisePropertyChanged(() => LCSTransparency);
                }
            }
        }

        public int[] AvailableCurvesSymbolsSkipFromBoundary
        {
            get;
            private set;
        }

        /// <summary>
        /// Stored as given; the fixed choice list is not consulted here.
        /// </summary>
        public int CurvesSymbolsSkipFromBoundary
        {
            get { return _curvesSymbolsSkipFromBoundary; }

            set
            {
                if (_curvesSymbolsSkipFromBoundary != value)
                {
                    _curvesSymbolsSkipFromBoundary = value;
                    RaisePropertyChanged(() => CurvesSymbolsSkipFromBoundary);
                }
            }
        }

        #endregion Public properties

        #region Abstract member implementation

        /// <summary>
        /// Writes the page values into the target viewports and then applies the grid page. With
        /// user preferences, the only target is the preference object's ViewportSettings. Otherwise
        /// the target is either the referenced model view or every open model view. If there is no
        /// such view, the list stays empty and only the grid page is applied.
        /// </summary>
        public override void ApplyChanges()
        {
            // Filled with the target viewports below. Every entry receives the same values in the
            // loop that follows.
            List<ViewportSettings> viewports = new List<ViewportSettings>();

            // In user-preferences mode the scope flag is ignored and only the preference object's
            // viewport is written.
            if (!IsUserPreferences)
            {
                // The scope flag chooses between one target (the referenced view) and all open
                // model views.
                if (ApplyOnlyOnActiveViewport)
                {
                    // This may return null when no model view is referenced. In that case nothing
                    // is written here, but the grid page is still applied below.
                    ModelViewViewModel mdlVM = PreWindowManager.Instance.GetReferencedModelViewVM();

                    // The target is the settings object held by the referenced view's scene.
                    // Writes go straight to that object.
                    if (mdlVM != null)
                        viewports.Add(mdlVM.PreScene.Settings);
                }
                else
                {
                    // Only anchorables that are ModelViewViewModel instances are taken, and other
                    // panes are skipped. Each chosen view contributes its scene's settings object.
                    IEnumerable<ModelViewViewModel> mdlViewVMs = PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>();

                    // The Count check is not strictly needed, because AddRange accepts an empty
                    // sequence. Count also enumerates the query once before AddRange enumerates it
                    // again.
                    if (mdlViewVMs.Count() > 0)
                        viewports.AddRange(mdlViewVMs.Select(vm => vm.PreScene.Settings));
                }
            }
            else
                viewports.Add(_settingsObject.ViewportSettings);

            // With an empty list this loop does nothing, and control goes straight to the grid
            // page below.
            foreach (ViewportSettings viewport in viewports)
            {
                #region Navigation

                // The display style is written to every target unconditionally, unlike Projection
                // just below.
                viewport.DisplayStyle = DisplayStyle;

                // Projection is written only when it actually differs. This avoids reassigning a
                // value whose setter may do more work than a plain store.
                if (viewport.Projection != Projection)
                    viewport.Projection = Projection;

                // Navigation and overlay flags are copied one to one, with no conversion.
                viewport.ShowAxisCross = ShowAxisCross;
                viewport.ShowAxes = ShowAxes;
                viewport.ShowGrid = ShowGrid;
                viewport.ShowGridAxes = ShowGridAxes;
                viewport.ShowNormals = ShowNormals;
                viewport.ShowSolidOrientations = ShowSolidOrientations;
                viewport.ShowCurveDirections = ShowCurveDirections;
                viewport.ShowControlPolygons = ShowControlPolygons;
                viewport.ShowBoundingBoxes = ShowBoundingBoxes;

                // The colouring flags are written as the page setters left them, so the exclusions
                // enforced on the page carry over to each target.
                viewport.ShowBETypes = ShowBETypes;
                viewport.ShowRETypes = ShowRETypes;
                viewport.ShowInterfaceTypes = ShowInterfaceTypes;
                viewport.ShowSpringTypes = ShowSpringTypes;
                viewport.BETypeLineWidth = BETypeLineWidth;
                viewport.BETypePointSize = BETypePointSize;
                viewport.RETypeLineWidth = RETypeLineWidth;
                viewport.RETypePointSize = RETypePointSize;
                viewport.InterfaceTypeLineWidth = InterfaceTypeLineWidth;
                viewport.InterfaceTypePointSize = InterfaceTypePointSize;

                // Symbols transparencies
                viewport.PointColorAlpha = PointColorAlpha;
                // The alphas are already clamped to 0–1 by the page setters, so they are written
                // without further checks.
                viewport.CurveColorAlpha = CurveColorAlpha;
                viewport.SurfaceColorAlpha = SurfaceColorAlpha;
                viewport.SolidColorAlpha = SolidColorAlpha;
                viewport.Interface2dColorAlpha = Interface2dColorAlpha;
                viewport.Interface3dColorAlpha = Interface3dColorAlpha;

                // Colours are converted from WPF Media colours to Color4 on the way out, the
                // reverse of the conversion in setupProperties.
                viewport.BeamFrontSurfaceColor = BeamFrontSurfaceColor.Color4FromMediaColor();
                viewport.BeamTopSurfaceColor = BeamTopSurfaceColor.Color4FromMediaColor();
                // Materials are written with their own width and point size, whether or not the
                // materials display is on.
                viewport.ShowMaterials = ShowMaterials;
                viewport.MaterialLineWidth = MaterialLineWidth;
                viewport.MaterialPointSize = MaterialPointSize;
                // The single page flag drives all four FE-mesh parameter flags of the viewport, so
                // they are always set together from here.
                viewport.ShowFEMeshSizeParams = ShowFEMeshParameters;
                // All four FE-mesh flags receive the same value, so after an apply they always
                // agree on each target.
                viewport.ShowFEMeshTypeParams = ShowFEMeshParameters;
                viewport.ShowFEMeshAdvancedParams = ShowFEMeshParameters;
                viewport.ShowFEMeshExtrusionParams = ShowFEMeshParameters;
                viewport.FEMeshParamsLineWidth = FEMeshParamsLineWidth;
                viewport.FEMeshParamsPointSize = FEMeshParamsPointSize;
                // Monitors and conditions are written independently of the colouring flags.
                viewport.ShowMonitors = ShowMonitors;
                viewport.ShowConditions = ShowConditions;
                // Layers and the legend are plain copies with no side effects on the target here.
                viewport.ShowLayers = ShowLayers;
                viewport.ShowLegend = ShowLegend;
                // The increments are copied as chosen; the 1–10 lists are not consulted again at
                // this point.
                viewport.SelectedLineWidthIncrement = SelectedLineWidthIncrement;
                viewport.SelectedPointSizeIncrement = SelectedPointSizeIncrement;
                // The selection, highlight and frozen colours are converted to Color4 in the same
                // way as the others.
                viewport.SelectedEntityColor = SelectedEntityColor.Color4FromMediaColor();
                viewport.HighlightedEntityColor = HighlightedEntityColor.Color4FromMediaColor();
                viewport.FrozenColor = FrozenColor.Color4FromMediaColor();
                // The lights switch and position are written separately; the position is sent even
                // when lights are off.
                viewport.LightsOn = LightsOn;
                // The W component is 0, so the light is given as a direction rather than a point.
                // X, Y and Z come straight from the three fields.
                viewport.LightPosition = new Vector4(LightPositionX, LightPositionY, LightPositionZ, 0);
                viewport.ShowPoints = ShowPoints;
                // This may be a non-standard size, such as 11 merged into the list at load time.
                // It is written unchanged.
                viewport.PointSize = PointSize;
                viewport.PointColor = PointColor.Color4FromMediaColor();
                viewport.ShowCurves = ShowCurves;
                viewport.LineWidth = LineWidth;
                // The axisymmetric preview flag is written even when the current project is not
                // axisymmetric and the option is hidden.
                viewport.ShowAxisymmetricPreview = ShowAxisymmetricPreview;
                viewport.ShowShellBeamLCSs = ShowShellBeamLCSs;

                // The font must be rebuilt only when the size really changes. The comparison has
                // to happen before FontSize is overwritten on the next line, otherwise the
                // difference is lost.
                if (viewport.FontSize != FontSize)
                    viewport.NeedToUpdateFont = true;

                // Written after the comparison above, so NeedToUpdateFont reflects the old and new
                // sizes on this target.
                viewport.FontSize = FontSize;
                // Curve and control-polygon colours follow the same Color4 conversion.
                viewport.CurveColor = CurveColor.Color4FromMediaColor();
                viewport.ControlPolygonColor = ControlPolygonColor.Color4FromMediaColor();
                // Surface settings go out as the flag, two colours, and the selection line colour
                // and width.
                viewport.ShowSurfaces = ShowSurfaces;
                viewport.SurfaceColor = SurfaceColor.Color4FromMediaColor();
                viewport.SurfaceMeshColor = SurfaceMeshColor.Color4FromMediaColor();
                viewport.SurfaceSelectionLineColor = SurfaceSelectionLinesColor.Color4FromMediaColor();
                viewport.SurfaceSelectionLineWidth = SurfaceSelectionLineWidth;
                // Solid settings are written in the order selection colour, width, then body
                // colour. None of them depends on another.
                viewport.ShowSolids = ShowSolids;
                viewport.SolidSelectionLineColor = SolidSelectionLinesColor.Color4FromMediaColor();
                viewport.SolidSelectionLineWidth = SolidSelectionLineWidth;
                viewport.SolidColor = SolidColor.Color4FromMediaColor();
                // 2-D interface settings use the same pattern as solids.
                viewport.ShowInterfaces2d = ShowInterfaces2d;
                viewport.Interface2dSelectionLineColor = Interface2dSelectionLinesColor.Color4FromMediaColor();
                viewport.Interface2dSelectionLineWidth = Interface2dSelectionLineWidth;
                viewport.Interface2dColor = Interface2dColor.Color4FromMediaColor();
                // 3-D interface settings use the same pattern, whether or not their section is
                // shown.
                viewport.ShowInterfaces3d = ShowInterfaces3d;
                viewport.Interface3dSelectionLineColor = Interface3dSelectionLinesColor.Color4FromMediaColor();
                viewport.Interface3dSelectionLineWidth = Interface3dSelectionLineWidth;
                viewport.Interface3dColor = Interface3dColor.Color4FromMediaColor();

                // The viewport is marked for a rendering refresh after the colours, widths and
                // alphas have been written, so that the refresh picks them all up.
                viewport.NeedToUpdateRenderingProperties = true;
                // This is written after the rendering refresh flag is set, as is the symbol block
                // below.
                viewport.ShowSelections = ShowSelections;

                // The symbol and LCS values are written last. The transparencies are already
                // clamped to 0–1.
                viewport.IsEnabledSymbolsTransparency = IsEnabledSymbolsTransparency;
                viewport.SymbolsTransparency = SymbolsTransparency;
                viewport.SymbolsFrequencyOnCurves = SymbolsFrequencyOnCurves;
                viewport.PointSymbolsScale = PointSymbolsScale;
                viewport.CurveSymbolsScale = CurveSymbolsScale;
                viewport.SurfaceSymbolsScale = SurfaceSymbolsScale;
                viewport.SolidSymbolsScale = SolidSymbolsScale;
                viewport.LCSSymbolsScale = LCSSymbolsScale;
                viewport.IsEnabledLCSTransparency = IsEnabledLCSTransparency;
                viewport.LCSTransparency = LCSTransparency;
                viewport.CurvesSymbolsSkipFromBoundary = CurvesSymbolsSkipFromBoundary;

                #endregion Navigation
            }

            // The scope is pushed to the grid page before its ApplyChanges runs, so that both
            // pages write to the same set of viewports.
            ViewportsGridUSViewModel.ApplyOnlyOnActiveViewport = ApplyOnlyOnActiveViewport;
            // This runs even when no target viewport was found, so the grid page always gets its
            // own chance to apply.
            ViewportsGridUSViewModel.ApplyChanges();
        }

        /// <summary>
        /// Loads every editable value from _settings into the page. It runs from the constructor,
        /// so each setter fires change notifications before any view is bound. The order of the
        /// Show* flags matters: ShowMaterials and ShowFEMeshParameters are read after ShowLayers
        /// and the type flags, so a stored combination with several of them true ends with the
        /// later one winning and the earlier ones switched off.
        /// </summary>
        protected override void setupProperties()
        {
            // The scope starts as active-viewport-only for a model view, and as all viewports when
            // editing user preferences. In the user-preferences case the flag is ignored by
            // ApplyChanges.
            ApplyOnlyOnActiveViewport = !IsUserPreferences;
            // The source is either the viewport passed to the constructor or the settings object's
            // default viewport.
            ViewportSettings viewport = _settings;

            #region Navigation

            // The page's fields still hold their defaults here, so a stored false, zero or default
            // enum value passes no setter check and raises no notification. Only non-default
            // values notify during loading.
            DisplayStyle = viewport.DisplayStyle;
            Projection = viewport.Projection;
            ShowAxisCross = viewport.ShowAxisCross;
            ShowAxes = viewport.ShowAxes;
            ShowGrid = viewport.ShowGrid;
            ShowGridAxes = viewport.ShowGridAxes;
            ShowNormals = viewport.ShowNormals;
            ShowSolidOrientations = viewport.ShowSolidOrientations;
            ShowCurveDirections = viewport.ShowCurveDirections;
            ShowControlPolygons = viewport.ShowControlPolygons;
            ShowBoundingBoxes = viewport.ShowBoundingBoxes;
            // Worked example: stored layers on and BE types on. Layers turn on first with nothing
            // to switch off, then the ShowBETypes setter switches layers off, ending with BE types
            // on and layers off.
            ShowLayers = viewport.ShowLayers;
            SelectedPointSizeIncrement = viewport.SelectedPointSizeIncrement;
            SelectedLineWidthIncrement = viewport.SelectedLineWidthIncrement;
            // Each Color4 is converted to a WPF Media colour for the pickers; ApplyChanges
            // converts back.
            FrozenColor = viewport.FrozenColor.MediaColorFromColor4();
            HighlightedEntityColor = viewport.HighlightedEntityColor.MediaColorFromColor4();
            SelectedEntityColor = viewport.SelectedEntityColor.MediaColorFromColor4();
            // These are fixed choices from 1 to 10. Unlike the size lists, the stored increment is
            // not merged in, so a stored value outside 1–10 has no matching entry in the list.
            AvailableSelectedLineWidthIncrements = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            // The curve-symbol skip choices come next: a fixed, non-uniform list with no stored
            // value merged in.
            AvailableSelectedPointSizeIncrements = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

            // Trimming boundaries skip
            AvailableCurvesSymbolsSkipFromBoundary = new int[] { 0, 1, 2, 3, 4, 5, 7, 8, 10, 15, 20 };
            #endregion Navigation

            // The type flags are loaded after layers, so any of them that is true switches layers
            // off. Materials and FE-mesh parameters are still false at this point.
            ShowBETypes = viewport.ShowBETypes;
            ShowRETypes = viewport.ShowRETypes;
            ShowInterfaceTypes = viewport.ShowInterfaceTypes;
            ShowSpringTypes = viewport.ShowSpringTypes;
            BETypeLineWidth = viewport.BETypeLineWidth;
            BETypePointSize = viewport.BETypePointSize;
            RETypeLineWidth = viewport.RETypeLineWidth;
            RETypePointSize = viewport.RETypePointSize;
            InterfaceTypeLineWidth = viewport.InterfaceTypeLineWidth;
            InterfaceTypePointSize = viewport.InterfaceTypePointSize;

            // Symbols transparencies
            PointColorAlpha = viewport.PointColorAlpha;
            CurveColorAlpha = viewport.CurveColorAlpha;
            SurfaceColorAlpha = viewport.SurfaceColorAlpha;
            SolidColorAlpha = viewport.SolidColorAlpha;
            Interface2dColorAlpha = viewport.Interface2dColorAlpha;
            Interface3dColorAlpha = viewport.Interface3dColorAlpha;

            // The beam colours are loaded in the order top then front; neither setter depends on
            // the other.
            BeamTopSurfaceColor = viewport.BeamTopSurfaceColor.MediaColorFromColor4();
            BeamFrontSurfaceColor = viewport.BeamFrontSurfaceColor.MediaColorFromColor4();
            // If materials are stored on, this switches off every type display and layers loaded
            // above.
            ShowMaterials = viewport.ShowMaterials;
            MaterialLineWidth = viewport.MaterialLineWidth;
            MaterialPointSize = viewport.MaterialPointSize;
            // ShowFEMeshParameters is read from the single ShowFEMeshParams flag, but ApplyChanges
            // writes it to four separate flags (size, type, advanced, extrusion). A viewport with
            // only some of those four on comes back here as one combined value.
            ShowFEMeshParameters = viewport.ShowFEMeshParams;
            // The FE-mesh width and point size load independently of the combined flag above.
            FEMeshParamsLineWidth = viewport.FEMeshParamsLineWidth;
            FEMeshParamsPointSize = viewport.FEMeshParamsPointSize;
            ShowMonitors = viewport.ShowMonitors;
            ShowConditions = viewport.ShowConditions;
            ShowLegend = viewport.ShowLegend;
            ShowAxisymmetricPreview = viewport.ShowAxisymmetricPreview;
            ShowShellBeamLCSs = viewport.ShowShellBeamLCSs;
            LightsOn = viewport.LightsOn;
            // Only X, Y and Z are read, so a stored W is not kept; ApplyChanges writes W as 0.
            LightPositionX = viewport.LightPosition.X;
            LightPositionY = viewport.LightPosition.Y;
            LightPositionZ = viewport.LightPosition.Z;
            // The points flag is independent of the point-size list built just below.
            ShowPoints = viewport.ShowPoints;
            // PointSize must be assigned before AvailablePointSizes is built, because the list
            // includes the current value.
            PointSize = viewport.PointSize;
            // The viewport's current PointSize is added to the fixed list so that the combo box
            // can always show it, even when it is not a standard size. The list is then sorted and
            // duplicates are dropped. Example: a stored size of 11 gives { 1 … 10, 11, 13, 15, 20
            // }, while a stored size of 5 leaves the list unchanged.
            AvailablePointSizes = new float[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 13, 15, 20, PointSize }.OrderBy(s => s).Distinct().ToArray();
            // Point, curve and control-polygon colours are loaded by the same Color4 to Media
            // colour conversion.
            PointColor = viewport.PointColor.MediaColorFromColor4();
            ShowCurves = viewport.ShowCurves;
            // LineWidth is stored before AvailableLineWidths is built, because that list includes
            // it.
            LineWidth = viewport.LineWidth;
            // The same rule applies as for point sizes: the current LineWidth is merged into the
            // sorted, distinct list. Example: a stored width of 6 is inserted between 5 and 7.
            AvailableLineWidths = new float[] { 1, 2, 3, 4, 5, 7, 9, 10, 13, 15, 20, LineWidth }.OrderBy(s => s).Distinct().ToArray();
            // FontSize must be assigned before AvailableFontSizes is built, because the list
            // includes the current value.
            FontSize = viewport.FontSize;
            // Unlike the point and line lists, this list is only made distinct and is not sorted.
            // A non-standard FontSize such as 13 therefore appears at the end, after 40, rather
            // than in numeric order.
            AvailableFontSizes = new int[] { 4, 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 35, 40, FontSize }.Distinct().ToArray();
            // From here on, the values are plain loads that the list-building steps above do not
            // depend on.
            CurveColor = viewport.CurveColor.MediaColorFromColor4();
            ControlPolygonColor = viewport.ControlPolygonColor.MediaColorFromColor4();
            ShowSurfaces = viewport.ShowSurfaces;
            SurfaceColor = viewport.SurfaceColor.MediaColorFromColor4();
            SurfaceMeshColor = viewport.SurfaceMeshColor.MediaColorFromColor4();
            SurfaceSelectionLinesColor = viewport.SurfaceSelectionLineColor.MediaColorFromColor4();
            SurfaceSelectionLineWidth = viewport.SurfaceSelectionLineWidth;
            ShowSolids = viewport.ShowSolids;
            SolidSelectionLinesColor = viewport.SolidSelectionLineColor.MediaColorFromColor4();
            SolidSelectionLineWidth = viewport.SolidSelectionLineWidth;
            SolidColor = viewport.SolidColor.MediaColorFromColor4();
            ShowInterfaces2d = viewport.ShowInterfaces2d;
            Interface2dSelectionLinesColor = viewport.Interface2dSelectionLineColor.MediaColorFromColor4();
            Interface2dSelectionLineWidth = viewport.Interface2dSelectionLineWidth;
            Interface2dColor = viewport.Interface2dColor.MediaColorFromColor4();
            ShowInterfaces3d = viewport.ShowInterfaces3d;
            Interface3dSelectionLinesColor = viewport.Interface3dSelectionLineColor.MediaColorFromColor4();
            Interface3dSelectionLineWidth = viewport.Interface3dSelectionLineWidth;
            Interface3dColor = viewport.Interface3dColor.MediaColorFromColor4();
            // Selections are loaded last among the display flags; the flag has no exclusions.
            ShowSelections = viewport.ShowSelections;

            // Every value of the enum is offered, so the choices follow the enum definition.
            AvailableSymbolsFrequency = HelperFunctions.GetValuesOfEnum<GraphicsSymbolsSpacingOnCurve>();
            // This is a fixed list of symbol scales. The stored scales are not merged in, so a
            // stored scale outside the list has no matching entry.
            AvailableSymbolsScales = new double[] { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 17, 19, 20, 25, 30, 40 };
            // Loaded through the setters, so a stored transparency outside 0–1 is clamped on load,
            // and a later apply writes the clamped value back.
            IsEnabledSymbolsTransparency = viewport.IsEnabledSymbolsTransparency;
            SymbolsTransparency = viewport.SymbolsTransparency;
            SymbolsFrequencyOnCurves = viewport.SymbolsFrequencyOnCurves;
            PointSymbolsScale = viewport.PointSymbolsScale;
            CurveSymbolsScale = viewport.CurveSymbolsScale;
            SurfaceSymbolsScale = viewport.SurfaceSymbolsScale;
            SolidSymbolsScale = viewport.SolidSymbolsScale;
            LCSSymbolsScale = viewport.LCSSymbolsScale;
            IsEnabledLCSTransparency = viewport.IsEnabledLCSTransparency;
            LCSTransparency = viewport.LCSTransparency;
            // Stored as loaded, even if the value has no entry in
            // AvailableCurvesSymbolsSkipFromBoundary.
            CurvesSymbolsSkipFromBoundary = viewport.CurvesSymbolsSkipFromBoundary;

            // The grid page is created last and is tied to the same _settings object. ApplyChanges
            // calls this property without a null check, so ApplyChanges is valid only after
            // setupProperties has run.
            ViewportsGridUSViewModel = new ViewportsGridUSViewModel(IsUserPreferences, _settings);
            // The grid page copies the apply-scope flag at creation time. ApplyChanges copies it
            // again before delegating, because the user may have changed it in the meantime.
            ViewportsGridUSViewModel.ApplyOnlyOnActiveViewport = ApplyOnlyOnActiveViewport;
        }

        #endregion Abstract member implementation
    }
}
