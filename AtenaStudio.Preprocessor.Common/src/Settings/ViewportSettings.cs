/*
 * Holds the viewport's display state for the preprocessor: visibility flags, line widths and point
 * sizes, colours, lighting, projection, the working grid plane, the label font and symbol scaling,
 * and reads and writes it as XML. Most setters that affect drawing raise a public flag
 * (NeedToUpdateRenderingProperties, LightsOnChanged, LightsPositionChanged, NeedToUpdateFont) only
 * when the value changes, and they leave it to the reader to act and reset it. The overlay groups
 * exclude one another through hideElFEMatLayers: element types, materials, FE mesh parameters and
 * layers. Each ShowTemporarily* switch takes one shared snapshot, greys all geometry with
 * FrozenColor, turns one overlay on, and writes the snapshot back when it is turned off. The
 * colour getters swap in a contrast or background colour and adjust alpha according to
 * DisplayStyle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.WorkingPlane;
using QuickFont;
using CcBoundingBox = CALMENO.GeometryLibrary.CcBoundingBox;

namespace AtenaStudio.Preprocessor.Settings
{
    public class ViewportSettings
    {
        /// <summary>
        /// Font file that SetupFont loads. The roaming fonts folder path is joined to the file name
        /// by plain concatenation, with no separator inserted between them.
        /// </summary>
        private readonly string defaultFontPath = AppFoldersHelper.PreprocessorFontsRoamingFolder + $"arial.ttf";

        /// <summary>
        /// Snapshot of the visibility flags, written by saveState and read back by restoreState.
        /// The colour snapshot below is also read by the background, hole and invalid-interface
        /// temporary modes, which use it to give one kind of geometry its own colours back.
        /// </summary>
        private bool _savedShowGrid;
        private bool _savedShowPoints;
        private bool _savedShowCurves;
        private bool _savedShowSurfaces;
        private bool _savedShowSolids;
        private bool _savedShowInterfaces2d;
        private bool _savedShowInterfaces3d;
        private bool _savedShowConditions;
        private bool _savedShowMonitors;
        private bool _savedShowSelections;
        private bool _savedShowMaterials;
        private bool _savedShowElementTypes;
        private bool _savedShowBETypes;
        private bool _savedShowREType;
        private bool _savedShowInterfaceTypes;
        private bool _savedShowSpringTypes;
        private bool _savedShowFEMeshParams;
        private bool _savedShowFEMeshSizeParams;
        private bool _savedShowFEMeshTypeParams;
        private bool _savedShowFEMeshAdvancedParams;
        private bool _savedShowFEMeshExtrusionParams;
        private bool _savedShowNormals;
        private bool _savedShowSolidOrientations;
        private bool _savedShowCurveDirections;
        private bool _savedShowControlPolygons;
        private bool _savedShowBoundingBoxes;
        private bool _savedShowLayers;
        private bool _savedShowShellBeamLCSs;
        private bool _savedShowAxisymmetricPreview;
        /// <summary>
        /// Guard for the snapshot: set at the end of saveState and cleared at the end of
        /// restoreState.
        /// </summary>
        private bool _savedState;

        /// <summary>
        /// Colour snapshot. The solid and 3D interface entries are read through getters that write
        /// display-style alpha, so they hold the alpha of the DisplayStyle in force when the
        /// snapshot was taken, not the alpha that was last stored.
        /// </summary>
        private Color4 _savedPointColor;
        private Color4 _savedCurveColor;
        private Color4 _savedSurfaceColor;
        private Color4 _savedSurfaceSelectionLineColor;
        private Color4 _savedSolidColor;
        private Color4 _savedSolidSelectionLineColor;
        private Color4 _savedInterface2dColor;
        private Color4 _savedInterface2dSelectionLineColor;
        private Color4 _savedInterface3dColor;
        private Color4 _savedInterface3dSelectionLineColor;

        /// <summary>
        /// Public dirty flag, true from construction. It is raised on change by the setters for
        /// surface and solid visibility, the overlay groups, FE mesh parameters, layers and
        /// DisplayStyle, and raised unconditionally by restoreState. Nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool NeedToUpdateRenderingProperties = true;

        /// <summary>
        /// Backing fields for the flags whose setters raise NeedToUpdateRenderingProperties or
        /// enforce overlay exclusivity. hideElFEMatLayers writes _showElementTypes, _showMaterials,
        /// _showLayers and _showFEMeshParams directly, which bypasses the setters and their change
        /// flag.
        /// </summary>
        private bool _showSurfaces;
        private bool _showSolids;
        private bool _showElementTypes;
        private bool _showBETypes;
        private bool _showREType;
        private bool _showInterfaceTypes;
        private bool _showSpringTypes;
        private bool _showMaterials;
        private bool _canShowFEOrT3dModel;
        private bool _showFEOrT3dModel;
        private bool _showFEModel;
        private bool _showFEMeshParams;
        private bool _showFEMeshSizeParams;
        private bool _showFEMeshTypeParams;
        private bool _showFEMeshAdvancedParams;
        private bool _showFEMeshExtrusionParams;
        private bool _showLayers;

        /// <summary>
        /// State of each ShowTemporarily* switch. Several can be true at once, but they share one
        /// snapshot. Turning any of them off calls restoreState, which writes the snapshot back and
        /// clears its guard whatever the other switches hold.
        /// </summary>
        private bool _showTemporarilyMaterials;
        private bool _showTemporarilyBETypes;
        private bool _showTemporarilyREType;
        private bool _showTemporarilyInterfaceTypes;
        private bool _showTemporarilySpringTypes;
        private bool _showTemporarilyAllElementTypes;
        private bool _showTemporarilyShellTopSurfaces;
        private bool _showTemporarilyBeamFrontTopSurfaces;
        private bool _showTemporarilyFEMeshSizeParams;
        private bool _showTemporarilyFEMeshTypeParams;
        private bool _showTemporarilyFEMeshAdvancedParams;
        private bool _showTemporarilyFEMeshExtrusionParams;
        private bool _showTemporarilyConditions;
        private bool _showTemporarilyBackgroundSurfaces;
        private bool _showTemporarilyHoleSurfaces;
        private bool _showTemporarilyHoleSolids;
        private bool _showTemporarilyInvalidInterfaces3d;
        private bool _showTemporarilyMonitors;

        /// <summary>
        /// Backing fields for properties whose setters raise a dedicated flag or rebuild derived
        /// values. _backGroundColor starts as default(Color), with every channel zero, so the first
        /// real background assignment is seen as a change.
        /// </summary>
        private bool _lightsOn;
        private Vector4 _lightPosition;
        private ViewportDisplayStyle _displayStyle;
        private CcPredefinedProjection _projection;
        private Color _backGroundColor;

        /// <summary>
        /// Stored base colours. The public getters may return a different colour or change the
        /// alpha according to DisplayStyle. The surface, solid and interface getters write that
        /// alpha back into these fields when they are read.
        /// </summary>
        private Color4 _pointColor;
        private Color4 _curveColor;
        private Color4 _surfaceColor;
        private Color4 _solidColor;
        private Color4 _interface2dColor;
        private Color4 _interface3dColor;

        /// <summary>
        /// Requested font size. RenderFontSize scales it by the DPI before it is passed to QFont.
        /// </summary>
        private int _fontSize;

        /// <summary>
        /// Starts true and is not assigned by the constructors, SetViewportSettings or the XML
        /// methods.
        /// </summary>
        public bool CanShowFEModel { get; set; } = true;

        #region construction
        /// <summary>
        /// Fills every setting with its default value. Most assignments go through setters, so the
        /// change flags end up raised and the overlay setters apply their exclusivity. For example,
        /// ShowElementTypes = true clears materials, layers and FE mesh parameters, which the lines
        /// after it set to false anyway.
        /// </summary>
        public ViewportSettings()
        {
            TestMode = false;
            ShowAxisCross = true;
            ShowAxes = false;
            ShowPoints = true;
            ShowCurves = true;
            ShowSurfaces = true;
            ShowSolids = true;
            ShowNormals = false;
            ShowSolidOrientations = false;
            ShowCurveDirections = false;
            ShowControlPolygons = false;
            ShowBoundingBoxes = false;
            ShowGrid = true;
            ShowGridAxes = false;

            //Definitions
            ShowElementTypes = true;
            ShowBETypes = true;
            ShowRETypes = true;
            ShowSpringTypes = true;
            ShowInterfaceTypes = true;
            ShowMaterials = false;

            //Results
            ShowLegend = true;
            ShowFEMeshParams = false;
            ShowFEMeshSizeParams = false;
            ShowFEMeshTypeParams = false;
            ShowFEMeshAdvancedParams = false;
            ShowFEMeshExtrusionParams = false;
            ShowLayers = false;

            //Conditions and monitors
            ShowMonitors = true;
            ShowSelections = true;
            ShowConditions = true;
            ShowAllConditions = true;
            // A fresh, empty map from task id to the ids of the intervals whose conditions are
            // shown. The copy constructor copies the source map instead.
            ShownConditionsInIntervals = new Dictionary<int, List<int>>();

            //Interfaces
            ShowInterfaces2d = true;
            ShowInterfaces3d = true;

            ShowShellBeamLCSs = true;

            ShowAxisymmetricPreview = false;

            //Rendering
            LightsOn = true;
            LightsOnChanged = true;
            LightPosition = new Vector4(0.0f, 0.0f, -10.0f, 0.0f);
            LightsPositionChanged = true;
            DisplayStyle = ViewportDisplayStyle.Wireframe;
            // Goes through the setter. WorkingPlane is still null here, so on a change the setter
            // builds a plane at the origin. IsoNE has no case of its own in setupWorkingPlane and
            // gets the XY plane. The setter also raises NeedToSetArcBallProjection.
            Projection = CcPredefinedProjection.IsoNE;
            PointSize = 6.0f;
            LineWidth = 1.0f;
            SurfaceSelectionLineWidth = 1.0f;
            SurfaceMeshLineWidth = 1.0f;
            SolidSelectionLineWidth = 1.0f;
            FontSize = 10;
            Interface2dSelectionLineWidth = 1.0f;
            Interface3dSelectionLineWidth = 1.0f;
            // Type-specific widths and sizes are derived once from the base values. With LineWidth
            // 1 and PointSize 6, BE types get 2 and 7, RE types get 3 and 8, and the spring,
            // interface, material and FE mesh parameter overlays get 2 and 7. These are plain
            // properties, so later changes to LineWidth or PointSize do not move them.
            BETypeLineWidth = LineWidth + 1;
            BETypePointSize = PointSize + 1;
            RETypeLineWidth = LineWidth + 2;
            RETypePointSize = PointSize + 2;
            SpringTypeLineWidth = LineWidth + 1;
            SpringTypePointSize = PointSize + 1;
            InterfaceTypeLineWidth = LineWidth + 1;
            InterfaceTypePointSize = PointSize + 1;
            MaterialLineWidth = LineWidth + 1;
            MaterialPointSize = PointSize + 1;
            FEMeshParamsLineWidth = LineWidth + 1;
            FEMeshParamsPointSize = PointSize + 1;
            // Added to a base width or size by the Selected* properties. With these defaults,
            // SelectedLineWidth is 1 + 3 = 4 and SelectedBETypePointSize is 7 + 3 = 10.
            SelectedLineWidthIncrement = 3;
            SelectedPointSizeIncrement = 3;

            //Colors
            PointColorAlpha = 1.0f;
            CurveColorAlpha = 1.0f;
            // The alpha values apply only when DisplayStyle is Transparent or OutlinedTransparent:
            // surfaces then draw at 0.4 and solids at 0.5. In every other style the point, curve,
            // surface, solid and interface getters force alpha to 1.
            SurfaceColorAlpha = 0.4f;
            SolidColorAlpha = 0.5f;
            Interface2dColorAlpha = 0.4f;
            Interface3dColorAlpha = 0.5f;
            PointColor = Color4.DarkCyan;
            // Whole-number channels pick Color4's byte overload, which scales each channel by
            // 1/255. So (0, 148, 255, 255) is stored as about (0, 0.58, 1, 1).
            CurveColor = new Color4(0, 148, 255, 255);
            ControlPolygonColor = new Color4(128, 128, 128, 255);
            BeamFrontSurfaceColor = new Color4(214, 127, 255, 255);
            BeamTopSurfaceColor = new Color4(165, 255, 127, 255);
            SurfaceColor = Color4.LightBlue;
            SurfaceMeshColor = Color4.Black;
            SolidColor = Color4.Aquamarine;
            SurfaceSelectionLineColor = new Color4(164, 0, 232, 255);
            SolidSelectionLineColor = new Color4(54, 209, 209, 255);
            SelectedEntityColor = new Color4(255, 0, 0, 255);
            HighlightedEntityColor = new Color4(255, 204, 0, 255);
            FrozenColor = new Color4(200, 200, 200, 255);
            // Goes through the setter, which runs because the backing field starts with every
            // channel zero. That derives BlackOrWhiteColor, the gray shades and the three brushes
            // from white.
            BackgroundColor = Colors.White;
            Interface2dColor = Color4.Green;
            Interface2dSelectionLineColor = Color4.Green;
            Interface3dColor = Color4.Green;
            Interface3dSelectionLineColor = Color4.Green;

            //Inner model
            CanShowFEOrT3dModel = false;
            // The three inner-model setters only store the value and raise no change flag.
            ShowFEOrT3dModel = false;
            ShowFEModel = true;

            IsEnabledSymbolsTransparency = false;
            SymbolsTransparency = 0.5;
            // With the default CurveSymbolsScale of 10, Normal spacing makes
            // SymbolsOnCurveBoundingBoxSize equal to 65.
            SymbolsFrequencyOnCurves = GraphicsSymbolsSpacingOnCurve.Normal;
            PointSymbolsScale = 12.0;
            CurveSymbolsScale = 10.0;
            SurfaceSymbolsScale = 10.0;
            SolidSymbolsScale = 10.0;
            LCSSymbolsScale = 10.0;
            IsEnabledLCSTransparency = false;
            LCSTransparency = 0.5;
            CurvesSymbolsSkipFromBoundary = 1;
            // Builds the working plane for the current projection with the origin at zero. This
            // runs whether or not the Projection setter above saw a change, so WorkingPlane is set
            // once the constructor returns.
            setupWorkingPlane(false);
        }

        /// <summary>
        /// Copies from vs without running the default constructor, so members that
        /// SetViewportSettings does not assign keep their initial values: CanShowFEModel true,
        /// NeedToUpdateRenderingProperties true, CanShowFEOrT3dModel false and Font null. vs, its
        /// WorkingPlane and its ShownConditionsInIntervals must all be non-null.
        /// </summary>
        public ViewportSettings(ViewportSettings vs)
        {
            SetViewportSettings(vs);
        }
        #endregion

        #region properties
        public bool TestMode { get; set; }
        public bool ShowAxisCross { get; set; }
        public bool ShowAxes { get; set; }
        public bool ShowGridAxes { get; set; }
        public bool ShowPoints { get; set; }
        public bool ShowCurves { get; set; }
        /// <summary>
        /// Raises NeedToUpdateRenderingProperties only when the value changes; assigning the
        /// current value does nothing. ShowSolids follows the same pattern.
        /// </summary>
        public bool ShowSurfaces
        {
            get => _showSurfaces;
            set
            {
                if (_showSurfaces != value)
                {
                    _showSurfaces = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowSolids
        {
            get => _showSolids;
            set
            {
                if (_showSolids != value)
                {
                    _showSolids = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowInterfaces2d { get; set; }
        public bool ShowInterfaces3d { get; set; }
        /// <summary>
        /// Turning this on calls hideElFEMatLayers(true), which clears materials, layers and the FE
        /// mesh parameter umbrella but keeps element types, so at most one of these overlay groups
        /// is on. Turning it off touches nothing else, and the BE, RE, interface and spring
        /// sub-flags keep their values.
        /// </summary>
        public bool ShowElementTypes
        {
            get => _showElementTypes;
            set
            {
                if (_showElementTypes != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers(true);
                    }
                    _showElementTypes = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        /// <summary>
        /// The BE, RE, interface and spring type setters use the same rule as ShowElementTypes.
        /// Enabling one of them does not turn ShowElementTypes on; the ShowTemporarily* switches
        /// set it explicitly.
        /// </summary>
        public bool ShowBETypes
        {
            get => _showBETypes;
            set
            {
                if (_showBETypes != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers(true);
                    }
                    _showBETypes = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowRETypes
        {
            get => _showREType;
            set
            {
                if (_showREType != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers(true);
                    }
                    _showREType = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowInterfaceTypes
        {
            get => _showInterfaceTypes;
            set
            {
                if (_showInterfaceTypes != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers(true);
                    }
                    _showInterfaceTypes = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowSpringTypes
        {
            get => _showSpringTypes;
            set
            {
                if (_showSpringTypes != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers(true);
                    }
                    _showSpringTypes = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }

        /// <summary>
        /// Without the exception argument, hideElFEMatLayers also clears _showElementTypes. It
        /// clears _showMaterials too, which the next line sets back, so enabling materials leaves
        /// materials on and element types, layers and FE mesh parameters off. Type sub-flags such
        /// as ShowBETypes are not cleared.
        /// </summary>
        public bool ShowMaterials
        {
            get => _showMaterials;
            set
            {
                if (_showMaterials != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                    }
                    _showMaterials = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }

        public bool CanShowFEOrT3dModel
        {
            get => _canShowFEOrT3dModel;
            set
            {
                if (_canShowFEOrT3dModel != value)
                {
                    _canShowFEOrT3dModel = value;
                }
            }
        }
        public bool ShowFEOrT3dModel
        {
            get => _showFEOrT3dModel;
            set
            {
                if (_showFEOrT3dModel != value)
                {
                    _showFEOrT3dModel = value;
                }
            }
        }
        public bool ShowFEModel
        {
            get => _showFEModel;
            set
            {
                if (_showFEModel != value)
                {
                    _showFEModel = value;
                }
            }
        }
        /// <summary>
        /// Umbrella flag for the FE mesh parameter overlays. Enabling it clears element types,
        /// materials and layers. Disabling it leaves the size, type, advanced and extrusion
        /// sub-flags as they were.
        /// </summary>
        public bool ShowFEMeshParams
        {
            get => _showFEMeshParams;
            set
            {
                if (_showFEMeshParams != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                    }
                    _showFEMeshParams = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        /// <summary>
        /// Enabling a sub-flag first clears the other groups and the umbrella through
        /// hideElFEMatLayers, then sets the umbrella back on, so ShowFEMeshSizeParams = true
        /// implies ShowFEMeshParams is true. Disabling clears only this sub-flag, and the umbrella
        /// stays on even when no sub-flag remains. The type, advanced and extrusion setters follow
        /// the same steps.
        /// </summary>
        public bool ShowFEMeshSizeParams
        {
            get => _showFEMeshSizeParams;
            set
            {
                if (_showFEMeshSizeParams != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                        _showFEMeshParams = value;
                    }
                    _showFEMeshSizeParams = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowFEMeshTypeParams
        {
            get => _showFEMeshTypeParams;
            set
            {
                if (_showFEMeshTypeParams != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                        _showFEMeshParams = value;
                    }
                    _showFEMeshTypeParams = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowFEMeshAdvancedParams
        {
            get => _showFEMeshAdvancedParams;
            set
            {
                if (_showFEMeshAdvancedParams != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                        _showFEMeshParams = value;
                    }
                    _showFEMeshAdvancedParams = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        public bool ShowFEMeshExtrusionParams
        {
            get => _showFEMeshExtrusionParams;
            set
            {
                if (_showFEMeshExtrusionParams != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                        _showFEMeshParams = value;
                    }
                    _showFEMeshExtrusionParams = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }

        /// <summary>
        /// Enabling layers clears element types, materials and FE mesh parameters.
        /// hideElFEMatLayers also clears _showLayers, which the next line sets back.
        /// </summary>
        public bool ShowLayers
        {
            get => _showLayers;
            set
            {
                if (_showLayers != value)
                {
                    if (value)
                    {
                        hideElFEMatLayers();
                    }
                    _showLayers = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }

        /// <summary>
        /// Turning this on snapshots the flags and colours, greys all geometry and hides the
        /// overlays, then enables materials. That order matters, because hideAllElements would
        /// otherwise switch materials off again. Turning it off writes the snapshot back. The other
        /// ShowTemporarily* switches follow this pattern with a different overlay.
        /// </summary>
        public bool ShowTemporarilyMaterials
        {
            get => _showTemporarilyMaterials;
            set
            {
                if (_showTemporarilyMaterials != value)
                {
                    _showTemporarilyMaterials = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowMaterials = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// ShowElementTypes is set along with ShowBETypes because hideAllElements turned it off and
        /// the BE setter does not turn it on. The RE, interface and spring sub-flags keep whatever
        /// values they had, since hideAllElements does not clear them.
        /// </summary>
        public bool ShowTemporarilyBETypes
        {
            get => _showTemporarilyBETypes;
            set
            {
                if (_showTemporarilyBETypes != value)
                {
                    _showTemporarilyBETypes = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowElementTypes = true;
                        ShowBETypes = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilyREType
        {
            get => _showTemporarilyREType;
            set
            {
                if (_showTemporarilyREType != value)
                {
                    _showTemporarilyREType = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowElementTypes = true;
                        ShowRETypes = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilyInterfaceTypes
        {
            get => _showTemporarilyInterfaceTypes;
            set
            {
                if (_showTemporarilyInterfaceTypes != value)
                {
                    _showTemporarilyInterfaceTypes = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowElementTypes = true;
                        ShowInterfaceTypes = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilySpringTypes
        {
            get => _showTemporarilySpringTypes;
            set
            {
                if (_showTemporarilySpringTypes != value)
                {
                    _showTemporarilySpringTypes = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowElementTypes = true;
                        ShowSpringTypes = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Turns on the element-type group and all four sub-flags. Each sub-flag setter calls
        /// hideElFEMatLayers(true) only if its own value changes, and that call leaves
        /// ShowElementTypes on.
        /// </summary>
        public bool ShowTemporarilyAllElementTypes
        {
            get => _showTemporarilyAllElementTypes;
            set
            {
                if (_showTemporarilyAllElementTypes != value)
                {
                    _showTemporarilyAllElementTypes = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowElementTypes = true;
                        ShowBETypes = true;
                        ShowRETypes = true;
                        ShowInterfaceTypes = true;
                        ShowSpringTypes = true;

                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// hideAllElements leaves curve, surface and solid visibility alone, so these lines force
        /// them on in case they were hidden. ShowShellBeamLCSs is turned back on after
        /// hideAllElements cleared it. Geometry colours stay frozen.
        /// </summary>
        public bool ShowTemporarilyShellTopSurfaces
        {
            get => _showTemporarilyShellTopSurfaces;
            set
            {
                if (_showTemporarilyShellTopSurfaces != value)
                {
                    _showTemporarilyShellTopSurfaces = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowCurves = true;
                        ShowSurfaces = true;
                        ShowSolids = true;
                        ShowShellBeamLCSs = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Same steps as the shell mode, plus an explicit NeedToUpdateRenderingProperties.
        /// ShowSurfaces and ShowSolids raise that flag only when their values change, and
        /// ShowCurves never raises it.
        /// </summary>
        public bool ShowTemporarilyBeamFrontTopSurfaces
        {
            get => _showTemporarilyBeamFrontTopSurfaces;
            set
            {
                if (_showTemporarilyBeamFrontTopSurfaces != value)
                {
                    _showTemporarilyBeamFrontTopSurfaces = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowCurves = true;
                        ShowSurfaces = true;
                        ShowSolids = true;
                        ShowShellBeamLCSs = true;
                        NeedToUpdateRenderingProperties = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// ShowFEMeshSizeParams = true also turns the umbrella ShowFEMeshParams back on after
        /// hideAllElements turned it off. The other FE mesh sub-flags keep their values.
        /// </summary>
        public bool ShowTemporarilyFEMeshSizeParams
        {
            get => _showTemporarilyFEMeshSizeParams;
            set
            {
                if (_showTemporarilyFEMeshSizeParams != value)
                {
                    _showTemporarilyFEMeshSizeParams = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowFEMeshSizeParams = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// The type, advanced and extrusion temporary modes repeat the size mode, each with its own
        /// sub-flag.
        /// </summary>
        public bool ShowTemporarilyFEMeshTypeParams
        {
            get => _showTemporarilyFEMeshTypeParams;
            set
            {
                if (_showTemporarilyFEMeshTypeParams != value)
                {
                    _showTemporarilyFEMeshTypeParams = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowFEMeshTypeParams = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilyFEMeshAdvancedParams
        {
            get => _showTemporarilyFEMeshAdvancedParams;
            set
            {
                if (_showTemporarilyFEMeshAdvancedParams != value)
                {
                    _showTemporarilyFEMeshAdvancedParams = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowFEMeshAdvancedParams = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilyFEMeshExtrusionParams
        {
            get => _showTemporarilyFEMeshExtrusionParams;
            set
            {
                if (_showTemporarilyFEMeshExtrusionParams != value)
                {
                    _showTemporarilyFEMeshExtrusionParams = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowFEMeshExtrusionParams = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowMonitors { get; set; }
        public bool ShowSelections { get; set; }
        public bool ShowConditions { get; set; }
        public bool ShowAllConditions { get; set; }
        /// <summary>
        /// The setter is private, so only the constructors replace the map. Loading from XML and
        /// DropShownConditionsInIntervalsNotInModel change it in place.
        /// </summary>
        public Dictionary<int, List<int>> ShownConditionsInIntervals { get; private set; }
        /// <summary>
        /// Drops from ShownConditionsInIntervals the tasks and intervals no longer in the model.
        /// </summary>
        public void DropShownConditionsInIntervalsNotInModel()
        {
            // Reads the task table from the DataCenter singleton on each call.
            var tasks = Data.Storage.DataCenter.Instance.AmTasks;
            // The keys are copied with ToList because removing from a Dictionary while enumerating
            // its key collection throws. Example: with {1: [3, 4], 2: [5]} and a model that holds
            // only task 1 with interval 3, the result is {1: [3]}. A task whose intervals are all
            // gone keeps an empty list rather than being removed.
            foreach (int taskId in ShownConditionsInIntervals.Keys.ToList())
            {
                if (!tasks.ContainsKey(taskId)) ShownConditionsInIntervals.Remove(taskId);
                else ShownConditionsInIntervals[taskId].RemoveAll(id => tasks[taskId].Intervals.All(i => i.Id != id));
            }
        }
        /// <summary>
        /// Turns on only ShowConditions; ShowAllConditions and the interval map are left as they
        /// are.
        /// </summary>
        public bool ShowTemporarilyConditions
        {
            get => _showTemporarilyConditions;
            set
            {
                if (_showTemporarilyConditions != value)
                {
                    _showTemporarilyConditions = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowConditions = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// After hideAllElements freezes every colour, the surface fill and surface selection-line
        /// colours are taken back from the snapshot, so only surfaces keep their own colours.
        /// Surface visibility is not forced on. Because saveState keeps an existing snapshot, these
        /// are the colours from when the first active temporary mode started.
        /// </summary>
        public bool ShowTemporarilyBackgroundSurfaces
        {
            get => _showTemporarilyBackgroundSurfaces;
            set
            {
                if (_showTemporarilyBackgroundSurfaces != value)
                {
                    _showTemporarilyBackgroundSurfaces = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        SurfaceColor = _savedSurfaceColor;
                        SurfaceSelectionLineColor = _savedSurfaceSelectionLineColor;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Same colour handling as the background-surface mode; only the flag that records the mode
        /// differs.
        /// </summary>
        public bool ShowTemporarilyHoleSurfaces
        {
            get => _showTemporarilyHoleSurfaces;
            set
            {
                if (_showTemporarilyHoleSurfaces != value)
                {
                    _showTemporarilyHoleSurfaces = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        SurfaceColor = _savedSurfaceColor;
                        SurfaceSelectionLineColor = _savedSurfaceSelectionLineColor;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Reinstates the solid fill and selection-line colours. _savedSolidColor was read through
        /// the SolidColor getter, so it holds the alpha in force when saved, and the getter
        /// replaces that alpha on the next read.
        /// </summary>
        public bool ShowTemporarilyHoleSolids
        {
            get => _showTemporarilyHoleSolids;
            set
            {
                if (_showTemporarilyHoleSolids != value)
                {
                    _showTemporarilyHoleSolids = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        SolidColor = _savedSolidColor;
                        SolidSelectionLineColor = _savedSolidSelectionLineColor;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Reinstates the 3D interface colours in the same way as the solid mode, over otherwise
        /// frozen geometry.
        /// </summary>
        public bool ShowTemporarilyInvalidInterfaces3d
        {
            get => _showTemporarilyInvalidInterfaces3d;
            set
            {
                if (_showTemporarilyInvalidInterfaces3d != value)
                {
                    _showTemporarilyInvalidInterfaces3d = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        Interface3dColor = _savedInterface3dColor;
                        Interface3dSelectionLineColor = _savedInterface3dSelectionLineColor;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowTemporarilyMonitors
        {
            get => _showTemporarilyMonitors;
            set
            {
                if (_showTemporarilyMonitors != value)
                {
                    _showTemporarilyMonitors = value;
                    if (value)
                    {
                        saveState();
                        hideAllElements();
                        ShowMonitors = true;
                    }
                    else
                    {
                        restoreState();
                    }
                }
            }
        }
        public bool ShowLegend { get; set; }
        public bool ShowNormals { get; set; }
        public bool ShowSolidOrientations { get; set; }
        public bool ShowCurveDirections { get; set; }
        public bool ShowControlPolygons { get; set; }
        public bool ShowBoundingBoxes { get; set; }
        public bool ShowShellBeamLCSs { get; set; }
        public bool ShowAxisymmetricPreview { get; set; }
        public bool ShowGrid { get; set; }
        /// <summary>
        /// Raises LightsOnChanged only on a change. Nothing in this class clears LightsOnChanged.
        /// </summary>
        public bool LightsOn
        {
            get => _lightsOn;
            set
            {
                if (_lightsOn != value)
                {
                    _lightsOn = value;
                    LightsOnChanged = true;
                }
            }
        }
        public bool LightsOnChanged { get; set; }
        /// <summary>
        /// Vector4 equality compares all four components, and a change raises
        /// LightsPositionChanged. DeserializeFrom writes _lightPosition directly, so loading raises
        /// nothing.
        /// </summary>
        public Vector4 LightPosition
        {
            get => _lightPosition;
            set
            {
                if (_lightPosition != value)
                {
                    _lightPosition = value;
                    LightsPositionChanged = true;
                }
            }
        }
        public bool LightsPositionChanged { get; set; }
        /// <summary>
        /// Besides raising the flag, the style decides what the point, curve, surface, solid and
        /// interface colour getters return.
        /// </summary>
        public ViewportDisplayStyle DisplayStyle
        {
            get => _displayStyle;
            set
            {
                if (_displayStyle != value)
                {
                    _displayStyle = value;
                    NeedToUpdateRenderingProperties = true;
                }
            }
        }
        /// <summary>
        /// A change rebuilds the working plane, keeping its origin, when there is no plane yet or
        /// when the plane allows automatic adjustment for predefined views; otherwise the plane is
        /// left alone. NeedToSetArcBallProjection is raised on every assignment, so assigning the
        /// same view again still raises it.
        /// </summary>
        public CcPredefinedProjection Projection
        {
            get => _projection;
            set
            {
                if (_projection != value)
                {
                    _projection = value;
                    if (WorkingPlane is null || WorkingPlane.AutomaticAdjustmentForPredefinedViews)
                    {
                        setupWorkingPlane(true);
                    }
                }
                NeedToSetArcBallProjection = true;
            }
        }
        /// <summary>
        /// Raised by every Projection assignment; nothing in this class clears it.
        /// </summary>
        public bool NeedToSetArcBallProjection { get; set; }
        public float PointSize { get; set; }
        /// <summary>
        /// DynamicPointSize and TempPointSize both return PointSize unchanged.
        /// </summary>
        public float DynamicPointSize => PointSize;
        public float TempPointSize => PointSize;

        /// <summary>
        /// Computed on each read from the base value plus the increment, so it follows later
        /// changes to either. With the defaults it is 6 + 3 = 9.
        /// </summary>
        public float SelectedPointSize => PointSize + SelectedPointSizeIncrement;

        public float LineWidth { get; set; }
        public float SelectedLineWidth => LineWidth + SelectedLineWidthIncrement;
        public float BETypeLineWidth { get; set; }
        public float RETypeLineWidth { get; set; }
        public float InterfaceTypeLineWidth { get; set; }
        public float SpringTypeLineWidth { get; set; }
        /// <summary>
        /// Added by every Selected* width property, so changing it moves all selected widths at
        /// once. SelectedPointSizeIncrement does the same for the point sizes.
        /// </summary>
        public int SelectedLineWidthIncrement { get; set; }
        public int SelectedPointSizeIncrement { get; set; }

        /// <summary>
        /// A fixed offset of 3 over LineWidth that does not use SelectedLineWidthIncrement: 4 with
        /// the default LineWidth of 1.
        /// </summary>
        public float BeamTopFrontSurfacesLineWidth => LineWidth + 3;

        public float SelectedBETypeLineWidth => BETypeLineWidth + SelectedLineWidthIncrement;
        public float SelectedRETypeLineWidth => RETypeLineWidth + SelectedLineWidthIncrement;
        public float SelectedInterfaceTypeLineWidth => InterfaceTypeLineWidth + SelectedLineWidthIncrement;
        public float SelectedSpringTypeLineWidth => SpringTypeLineWidth + SelectedLineWidthIncrement;
        public float RETypePointSize { get; set; }
        public float BETypePointSize { get; set; }
        public float SpringTypePointSize { get; set; }
        public float InterfaceTypePointSize { get; set; }
        public float SelectedBETypePointSize => BETypePointSize + SelectedPointSizeIncrement;
        public float SelectedRETypePointSize => RETypePointSize + SelectedPointSizeIncrement;
        public float SelectedInterfaceTypePointSize => InterfaceTypePointSize + SelectedPointSizeIncrement;
        public float SelectedSpringTypePointSize => SpringTypePointSize + SelectedPointSizeIncrement;
        public float MaterialLineWidth { get; set; }
        public float SelectedMaterialLineWidth => MaterialLineWidth + SelectedLineWidthIncrement;
        public float MaterialPointSize { get; set; }
        public float SelectedMaterialPointSize => MaterialPointSize + SelectedPointSizeIncrement;
        public float FEMeshParamsPointSize { get; set; }
        public float SelectedFEMeshParamsPointSize => FEMeshParamsPointSize + SelectedPointSizeIncrement;
        public float FEMeshParamsLineWidth { get; set; }
        public float SelectedFEMeshParamsLineWidth => FEMeshParamsLineWidth + SelectedLineWidthIncrement;
        public float SurfaceSelectionLineWidth { get; set; }
        public float SelectedSurfaceSelectionLineWidth => SurfaceSelectionLineWidth + SelectedLineWidthIncrement;
        public float SurfaceMeshLineWidth { get; set; }
        public float SelectedSurfaceMeshLineWidth => SurfaceMeshLineWidth + SelectedLineWidthIncrement;
        public float SolidSelectionLineWidth { get; set; }
        public float SelectedSolidSelectionLineWidth => SolidSelectionLineWidth + SelectedLineWidthIncrement;
        public float Interface2dSelectionLineWidth { get; set; }
        public float SelectedInterface2dSelectionLineWidth => Interface2dSelectionLineWidth + SelectedLineWidthIncrement;
        public float Interface3dSelectionLineWidth { get; set; }
        public float SelectedInterface3dSelectionLineWidth => Interface3dSelectionLineWidth + SelectedLineWidthIncrement;
        /// <summary>
        /// A change recomputes the contrast and gray colours first, because the two brushes built
        /// after that read BlackOrWhiteColor and GrayColor; the field is written last. Assigning
        /// the current colour rebuilds nothing, so the brushes stay null until a colour different
        /// from default(Color) has been assigned.
        /// </summary>
        public Color BackgroundColor
        {
            get => _backGroundColor;
            set
            {
                if (_backGroundColor != value)
                {
                    SetViewportColors(value);
                    BackgroundColor4 = ColorsHelper.Color4FromMediaColor(value);
                    BackgroundBrush = new SolidColorBrush(value);
                    BlackOrWhiteBrush = new SolidColorBrush(BlackOrWhiteColor);
                    GrayBrush = new SolidColorBrush(GrayColor);
                    _backGroundColor = value;
                }
            }
        }
        /// <summary>
        /// These derived colours and brushes have private setters and change only when the
        /// background colour changes.
        /// </summary>
        public Color4 BackgroundColor4 { get; private set; }
        public Color BlackOrWhiteColor { get; private set; }
        public Color4 BlackOrWhiteColor4 { get; private set; }
        public Color GrayColor { get; private set; }
        public Color4 GrayColor4 { get; private set; }
        public Color4 GridGrayColor4 { get; private set; }
        public SolidColorBrush BackgroundBrush { get; private set; }
        public SolidColorBrush BlackOrWhiteBrush { get; private set; }
        public SolidColorBrush GrayBrush { get; private set; }
        public float PointColorAlpha { get; set; }
        public float CurveColorAlpha { get; set; }
        public float SurfaceColorAlpha { get; set; }
        public float SolidColorAlpha { get; set; }
        public float Interface2dColorAlpha { get; set; }        
        public float Interface3dColorAlpha { get; set; }

        /// <summary>
        /// The outline and hidden-line styles replace the stored colour with BlackOrWhiteColor4,
        /// the contrast colour for the background. Alpha comes from PointColorAlpha only in the two
        /// transparent styles and is 1 otherwise. Color4 is a struct, so c is a copy and
        /// _pointColor keeps its own alpha. Example: OutlinedTransparent on a white background with
        /// alpha 0.7 gives black at 0.7.
        /// </summary>
        public Color4 PointColor 
        { 
            get
            {
                var c = (DisplayStyle == ViewportDisplayStyle.HiddenLines || DisplayStyle == ViewportDisplayStyle.OutlinedSolid || DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) ? BlackOrWhiteColor4 : _pointColor;
                c.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? PointColorAlpha : 1.0f;
                return c;
            }
            set => _pointColor = value;
        }
        /// <summary>
        /// Same substitution and alpha rule as PointColor, using CurveColorAlpha.
        /// </summary>
        public Color4 CurveColor 
        { 
            get
            {
                var c = (DisplayStyle == ViewportDisplayStyle.HiddenLines || DisplayStyle == ViewportDisplayStyle.OutlinedSolid || DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) ? BlackOrWhiteColor4 : _curveColor;
                c.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? CurveColorAlpha : 1.0f;
                return c;
            }
            set => _curveColor = value;
        }

        /// <summary>
        /// ControlPolygonColor and SurfaceMeshColor get no DisplayStyle substitution and no alpha
        /// rule.
        /// </summary>
        public Color4 ControlPolygonColor { get; set; }
        /// <summary>
        /// HiddenLines returns the background colour as it is, with the background's alpha.
        /// Otherwise the alpha is written into _surfaceColor itself before returning, so the
        /// field's alpha follows the last read outside HiddenLines: 0.4 by default in the
        /// transparent styles and 1 otherwise.
        /// </summary>
        public Color4 SurfaceColor 
        { 
            get
            {
                if (DisplayStyle == ViewportDisplayStyle.HiddenLines)
                {
                    return BackgroundColor4;
                }
                _surfaceColor.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? SurfaceColorAlpha : 1.0f;
                return _surfaceColor;  
            }
            set => _surfaceColor = value;
        }
        public Color4 SurfaceMeshColor { get; set; }
        /// <summary>
        /// Solids get no HiddenLines substitution; only the alpha is adjusted, and it is written
        /// back into _solidColor.
        /// </summary>
        public Color4 SolidColor 
        { 
            get
            {
                _solidColor.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? SolidColorAlpha : 1.0f;
                return _solidColor; 
            } 
            set=> _solidColor = value;
        }
        /// <summary>
        /// Follows SurfaceColor: the background colour under HiddenLines, otherwise
        /// Interface2dColorAlpha or 1 written into the field.
        /// </summary>
        public Color4 Interface2dColor 
        { 
            get
            {
                if (DisplayStyle == ViewportDisplayStyle.HiddenLines)
                {
                    return BackgroundColor4;
                }
                _interface2dColor.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? Interface2dColorAlpha : 1.0f;
                return _interface2dColor; 
            } 
            set => _interface2dColor = value;
        }
        public Color4 Interface2dSelectionLineColor { get; set; }
        /// <summary>
        /// Follows SolidColor: no HiddenLines substitution, only the alpha.
        /// </summary>
        public Color4 Interface3dColor 
        { 
            get
            {
                _interface3dColor.A = (DisplayStyle == ViewportDisplayStyle.OutlinedTransparent || DisplayStyle == ViewportDisplayStyle.Transparent) ? Interface3dColorAlpha : 1.0f;
                return _interface3dColor; 
            } 
            set => _interface3dColor = value;
        }
        public Color4 Interface3dSelectionLineColor { get; set; }
        /// <summary>
        /// Plain colours that the temporary modes do not overwrite. FrozenColor is the colour
        /// hideAllElements paints over all geometry.
        /// </summary>
        public Color4 SelectedEntityColor { get; set; }
        public Color4 HighlightedEntityColor { get; set; }
        public Color4 FrozenColor { get; set; }
        public Color4 SurfaceSelectionLineColor { get; set; }
        public Color4 SolidSelectionLineColor { get; set; }
        public Color4 BeamTopSurfaceColor { get; set; }
        public Color4 BeamFrontSurfaceColor { get; set; }

        /// <summary>
        /// Replaced by setupWorkingPlane and by SetViewportSettings. Serialize, DeserializeFrom and
        /// AdjustGridAccordingToBoundingBox use it without a null check.
        /// </summary>
        public GridPlane WorkingPlane { get; set; }
        /// <summary>
        /// Raises NeedToUpdateFont only on a change; DeserializeFrom also raises it explicitly.
        /// </summary>
        public int FontSize
        {
            get => _fontSize;
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    NeedToUpdateFont = true;
                }
            }
        }

        /// <summary>
        /// Divides by the larger of the main window's horizontal and vertical DPI scales and
        /// truncates the result. For example, 10 at a 150% scale gives 10 / 1.5 = 6.67, so 6.
        /// Without a main window the stored size is returned unscaled.
        /// </summary>
        public int RenderFontSize
        {
            get
            {
                var mainWindow = System.Windows.Application.Current.MainWindow;
                if (mainWindow is not null)
                {
                    var dpiScale = System.Windows.Media.VisualTreeHelper.GetDpi(mainWindow);
                    return (int)(_fontSize / Math.Max(dpiScale.DpiScaleX, dpiScale.DpiScaleY));
                }
                return _fontSize;
            }
        }

        /// <summary>
        /// Raised by FontSize changes and by DeserializeFrom; SetupFont does not clear it.
        /// </summary>
        public bool NeedToUpdateFont { get; set; }
        /// <summary>
        /// Set only by SetupFont and null until SetupFont is called.
        /// </summary>
        public QFont Font { get; private set; }
        //Symbol transparency
        public bool IsEnabledSymbolsTransparency { get; set; }
        public double SymbolsTransparency { get; set; }
        public GraphicsSymbolsSpacingOnCurve SymbolsFrequencyOnCurves { get; set; }
        public int CurvesSymbolsSkipFromBoundary { get; set; }
        public double PointSymbolsScale { get; set; }
        public double CurveSymbolsScale { get; set; }
        public double SurfaceSymbolsScale { get; set; }
        public double SolidSymbolsScale { get; set; }

        public bool IsEnabledLCSTransparency { get; set; }
        public double LCSTransparency { get; set; }
        public double LCSSymbolsScale { get; set; }

        /// <summary>
        /// A base value for the chosen spacing, from 125 for VeryRarely down to 25 for
        /// VeryFrequent, scaled by CurveSymbolsScale / 10. With scale 10 and Normal it is 65; with
        /// scale 20 and Rarely it is 2 × 95 = 190. A spacing value with no case of its own falls
        /// back to the Normal base.
        /// </summary>
        public double SymbolsOnCurveBoundingBoxSize
        {
            get
            {
                var coefficient = CurveSymbolsScale / 10.0; //Tied to CurveSymbolsScale
                switch (SymbolsFrequencyOnCurves)
                {
                    case GraphicsSymbolsSpacingOnCurve.VeryRarely:
                        return 125 * coefficient;

                    case GraphicsSymbolsSpacingOnCurve.Rarely:
                        return 95 * coefficient;

                    case GraphicsSymbolsSpacingOnCurve.Normal:
                        return 65 * coefficient;

                    case GraphicsSymbolsSpacingOnCurve.Frequent:
                        return 45 * coefficient;

                    case GraphicsSymbolsSpacingOnCurve.VeryFrequent:
                        return 25 * coefficient;

                    default:
                        return 65 * coefficient;
                }
            }
        }

        #endregion

        #region methods
        /// <summary>
        /// Copies every setting from vs through the public setters, so change flags are raised and
        /// overlay exclusivity runs as each value is assigned. Because the setters run in this
        /// order, a sub-flag such as ShowFEMeshSizeParams = true turns the umbrella back on after
        /// ShowFEMeshParams is copied, and ShowMaterials = true clears the element types copied
        /// before it.
        /// </summary>
        public void SetViewportSettings(ViewportSettings vs)
        {
            TestMode = vs.TestMode;
            ShowAxisCross = vs.ShowAxisCross;
            ShowAxes = vs.ShowAxes;
            ShowPoints = vs.ShowPoints;
            ShowCurves = vs.ShowCurves;
            ShowSurfaces = vs.ShowSurfaces;
            ShowSolids = vs.ShowSolids;
            ShowNormals = vs.ShowNormals;
            ShowSolidOrientations = vs.ShowSolidOrientations;
            ShowCurveDirections = vs.ShowCurveDirections;
            ShowControlPolygons = vs.ShowControlPolygons;
            ShowBoundingBoxes = vs.ShowBoundingBoxes;
            ShowGrid = vs.ShowGrid;
            ShowGridAxes = vs.ShowGridAxes;

            //Definitions
            ShowElementTypes = vs.ShowElementTypes;
            ShowBETypes = vs.ShowBETypes;
            ShowRETypes = vs.ShowRETypes;
            ShowSpringTypes = vs.ShowSpringTypes;
            ShowInterfaceTypes = vs.ShowInterfaceTypes;
            ShowMaterials = vs.ShowMaterials;

            //Results
            ShowLegend = vs.ShowLegend;
            ShowFEMeshParams = vs.ShowFEMeshParams;
            ShowFEMeshSizeParams = vs.ShowFEMeshSizeParams;
            ShowFEMeshTypeParams = vs.ShowFEMeshTypeParams;
            ShowFEMeshAdvancedParams = vs.ShowFEMeshAdvancedParams;
            ShowFEMeshExtrusionParams = vs.ShowFEMeshExtrusionParams;
            ShowLayers = vs.ShowLayers;

            //Conditions and monitors
            ShowMonitors = vs.ShowMonitors;
            ShowSelections = vs.ShowSelections;
            ShowConditions = vs.ShowConditions;
            ShowAllConditions = vs.ShowAllConditions;
            // The dictionary copy constructor copies the entries but not the lists, so both
            // objects share each List<int>, and pruning one prunes the other.
            ShownConditionsInIntervals = new Dictionary<int, List<int>>(vs.ShownConditionsInIntervals);

            //Interfaces
            ShowInterfaces2d = vs.ShowInterfaces2d;
            ShowInterfaces3d = vs.ShowInterfaces3d;

            //Lcs
            ShowShellBeamLCSs = vs.ShowShellBeamLCSs;

            ShowAxisymmetricPreview = vs.ShowAxisymmetricPreview;

            // CanShowFEOrT3dModel is not copied; it keeps its current value.
            ShowFEModel = vs.ShowFEModel;
            ShowFEOrT3dModel = vs.ShowFEOrT3dModel;

            //Rendering
            LightsOn = vs.LightsOn;
            LightPosition = vs.LightPosition;
            DisplayStyle = vs.DisplayStyle;
            // In the copy constructor no plane exists yet, so the Projection setter may build one
            // here. The GridPlane copy assigned at the end replaces it.
            Projection = vs.Projection;
            PointSize = vs.PointSize;
            LineWidth = vs.LineWidth;
            SurfaceSelectionLineWidth = vs.SurfaceSelectionLineWidth;
            SurfaceMeshLineWidth = vs.SurfaceMeshLineWidth;
            SolidSelectionLineWidth = vs.SolidSelectionLineWidth;
            Interface2dSelectionLineWidth = vs.Interface2dSelectionLineWidth;
            Interface3dSelectionLineWidth = vs.Interface3dSelectionLineWidth;
            FontSize = vs.FontSize;
            BETypeLineWidth = vs.BETypeLineWidth;
            RETypeLineWidth = vs.RETypeLineWidth;
            SpringTypeLineWidth = vs.SpringTypeLineWidth;
            InterfaceTypeLineWidth = vs.InterfaceTypeLineWidth;
            BETypePointSize = vs.BETypePointSize;
            RETypePointSize = vs.RETypePointSize;
            InterfaceTypePointSize = vs.InterfaceTypePointSize;
            SpringTypePointSize = vs.SpringTypePointSize;
            MaterialLineWidth = vs.MaterialLineWidth;
            MaterialPointSize = vs.MaterialPointSize;
            FEMeshParamsLineWidth = vs.FEMeshParamsLineWidth;
            FEMeshParamsPointSize = vs.FEMeshParamsPointSize;
            SelectedLineWidthIncrement = vs.SelectedLineWidthIncrement;
            SelectedPointSizeIncrement = vs.SelectedPointSizeIncrement;

            //Colors
            PointColorAlpha = vs.PointColorAlpha;
            CurveColorAlpha = vs.CurveColorAlpha;
            SurfaceColorAlpha = vs.SurfaceColorAlpha;
            SolidColorAlpha = vs.SolidColorAlpha;
            Interface2dColorAlpha = vs.Interface2dColorAlpha;
            Interface3dColorAlpha = vs.Interface3dColorAlpha;
            // Colours are read through vs's getters, so they carry vs's DisplayStyle substitutions
            // and alpha. Under HiddenLines, for example, SurfaceColor receives vs's background
            // colour, and under an outline style PointColor receives black or white.
            PointColor = vs.PointColor;
            CurveColor = vs.CurveColor;
            ControlPolygonColor = vs.ControlPolygonColor;
            SurfaceColor = vs.SurfaceColor;
            SurfaceMeshColor = vs.SurfaceMeshColor;
            SolidColor = vs.SolidColor;
            SurfaceSelectionLineColor = vs.SurfaceSelectionLineColor;
            SolidSelectionLineColor = vs.SolidSelectionLineColor;
            SelectedEntityColor = vs.SelectedEntityColor;
            HighlightedEntityColor = vs.HighlightedEntityColor;
            FrozenColor = vs.FrozenColor;
            // The setter rebuilds the contrast colours, grays and brushes only if the colour
            // differs from the one this object already holds.
            BackgroundColor = vs.BackgroundColor;
            Interface2dColor = vs.Interface2dColor;
            Interface2dSelectionLineColor = vs.Interface2dSelectionLineColor;
            Interface3dColor = vs.Interface3dColor;
            Interface3dSelectionLineColor = vs.Interface3dSelectionLineColor;
            BeamFrontSurfaceColor = vs.BeamFrontSurfaceColor;
            BeamTopSurfaceColor = vs.BeamTopSurfaceColor;

            IsEnabledSymbolsTransparency = vs.IsEnabledSymbolsTransparency;
            SymbolsTransparency = vs.SymbolsTransparency;
            SymbolsFrequencyOnCurves = vs.SymbolsFrequencyOnCurves;
            PointSymbolsScale = vs.PointSymbolsScale;
            CurveSymbolsScale = vs.CurveSymbolsScale;
            SurfaceSymbolsScale = vs.SurfaceSymbolsScale;
            SolidSymbolsScale = vs.SolidSymbolsScale;
            LCSSymbolsScale = vs.LCSSymbolsScale;
            IsEnabledLCSTransparency = vs.IsEnabledLCSTransparency;
            LCSTransparency = vs.LCSTransparency;
            CurvesSymbolsSkipFromBoundary = vs.CurvesSymbolsSkipFromBoundary;

            //Working plane
            WorkingPlane = new GridPlane(vs.WorkingPlane);
        }

        /// <summary>
        /// Snapshot of the visibility flags and geometry colours taken when a temporary mode
        /// starts. There is a single snapshot: a second mode started before restoreState keeps the
        /// first one's, and restoreState writes it back.
        /// </summary>
        private void saveState()
        {
            if (_savedState) return;
            _savedShowGrid = ShowGrid;
            _savedShowPoints = ShowPoints;
            _savedShowCurves = ShowCurves;
            _savedShowSurfaces = ShowSurfaces;
            _savedShowSolids = ShowSolids;
            _savedShowInterfaces2d = ShowInterfaces2d;
            _savedShowInterfaces3d = ShowInterfaces3d;
            _savedShowMaterials = ShowMaterials;
            _savedShowElementTypes = ShowElementTypes;
            _savedShowBETypes = ShowBETypes;
            _savedShowREType = ShowRETypes;
            _savedShowInterfaceTypes = ShowInterfaceTypes;
            _savedShowSpringTypes = ShowSpringTypes;
            _savedShowFEMeshParams = ShowFEMeshParams;
            _savedShowFEMeshSizeParams = ShowFEMeshSizeParams;
            _savedShowFEMeshTypeParams = ShowFEMeshTypeParams;
            _savedShowFEMeshAdvancedParams = ShowFEMeshAdvancedParams;
            _savedShowFEMeshExtrusionParams = ShowFEMeshExtrusionParams;
            _savedShowNormals = ShowNormals;
            _savedShowSolidOrientations = ShowSolidOrientations;
            _savedShowCurveDirections = ShowCurveDirections;
            _savedShowControlPolygons = ShowControlPolygons;
            _savedShowBoundingBoxes = ShowBoundingBoxes;
            _savedShowConditions = ShowConditions;
            _savedShowMonitors = ShowMonitors;
            _savedShowSelections = ShowSelections;
            _savedShowLayers = ShowLayers;
            _savedShowShellBeamLCSs = ShowShellBeamLCSs;
            _savedShowAxisymmetricPreview = ShowAxisymmetricPreview;

            // Points, curves, surfaces and 2D interfaces are read from their backing fields, so
            // the snapshot holds the stored colours rather than the contrast or background colour
            // that the outline and hidden-line styles substitute. The other colours are read
            // through their getters.
            _savedPointColor = _pointColor;
            _savedCurveColor = _curveColor;
            _savedSurfaceColor = _surfaceColor;
            _savedSurfaceSelectionLineColor = SurfaceSelectionLineColor;
            // Reading SolidColor and Interface3dColor through their getters also rewrites the
            // alpha of their backing fields to the value for the current style.
            _savedSolidColor = SolidColor;
            _savedSolidSelectionLineColor = SolidSelectionLineColor;
            _savedInterface2dColor = _interface2dColor;
            _savedInterface2dSelectionLineColor = Interface2dSelectionLineColor;
            _savedInterface3dColor = Interface3dColor;
            _savedInterface3dSelectionLineColor = Interface3dSelectionLineColor;

            _savedState = true;
        }

        /// <summary>
        /// Writes every snapshot value back through the setters, so flags are raised for values
        /// that differ. NeedToUpdateRenderingProperties is then raised unconditionally, because the
        /// colour setters raise nothing. Clearing _savedState lets the next temporary mode take a
        /// fresh snapshot. The saved fields themselves are not reset, so a later call writes the
        /// same values back again.
        /// </summary>
        private void restoreState()
        {
            ShowGrid = _savedShowGrid;
            ShowPoints = _savedShowPoints;
            ShowCurves = _savedShowCurves;
            ShowSurfaces = _savedShowSurfaces;
            ShowSolids = _savedShowSolids;
            ShowInterfaces2d = _savedShowInterfaces2d;
            ShowInterfaces3d = _savedShowInterfaces3d;
            ShowMaterials = _savedShowMaterials;
            ShowElementTypes = _savedShowElementTypes;
            ShowBETypes = _savedShowBETypes;
            ShowRETypes = _savedShowREType;
            ShowInterfaceTypes = _savedShowInterfaceTypes;
            ShowSpringTypes = _savedShowSpringTypes;
            // ShowFEMeshParams is restored before its sub-flags, and a sub-flag restored to true
            // through its setter turns the umbrella back on.
            ShowFEMeshParams = _savedShowFEMeshParams;
            ShowFEMeshSizeParams = _savedShowFEMeshSizeParams;
            ShowFEMeshTypeParams = _savedShowFEMeshTypeParams;
            ShowFEMeshAdvancedParams = _savedShowFEMeshAdvancedParams;
            ShowFEMeshExtrusionParams = _savedShowFEMeshExtrusionParams;
            ShowNormals = _savedShowNormals;
            ShowSolidOrientations = _savedShowSolidOrientations;
            ShowCurveDirections = _savedShowCurveDirections;
            ShowControlPolygons = _savedShowControlPolygons;
            ShowBoundingBoxes = _savedShowBoundingBoxes;
            ShowConditions = _savedShowConditions;
            ShowMonitors = _savedShowMonitors;
            ShowSelections = _savedShowSelections;
            ShowLayers = _savedShowLayers;
            ShowShellBeamLCSs = _savedShowShellBeamLCSs;
            ShowAxisymmetricPreview = _savedShowAxisymmetricPreview;

            // The colour setters store straight into the backing fields. Point, curve, surface and
            // 2D interface colours come back exactly as stored; solids and 3D interfaces come back
            // with the alpha of the style at save time, until their getters next rewrite it.
            PointColor = _savedPointColor;
            CurveColor = _savedCurveColor;
            SurfaceColor = _savedSurfaceColor;
            SurfaceSelectionLineColor = _savedSurfaceSelectionLineColor;
            SolidColor = _savedSolidColor;
            SolidSelectionLineColor = _savedSolidSelectionLineColor;
            Interface2dColor = _savedInterface2dColor;
            Interface2dSelectionLineColor = _savedInterface2dSelectionLineColor;
            Interface3dColor = _savedInterface3dColor;
            Interface3dSelectionLineColor = _savedInterface3dSelectionLineColor;

            NeedToUpdateRenderingProperties = true;
            _savedState = false;
        }

        /// <summary>
        /// Even with one colour stored everywhere, the getters still apply DisplayStyle. Under the
        /// outline styles points and curves draw black or white, and under HiddenLines surfaces and
        /// 2D interfaces draw in the background colour.
        /// </summary>
        private void setAllGeometryColorsAs(Color4 color)
        {
            PointColor = color;
            CurveColor = color;
            SurfaceColor = color;
            SurfaceSelectionLineColor = color;
            SolidColor = color;
            SolidSelectionLineColor = color;
            Interface2dColor = color;
            Interface2dSelectionLineColor = color;
            Interface3dColor = color;
            Interface3dSelectionLineColor = color;
        }

        /// <summary>
        /// Greys all geometry with FrozenColor and hides the grid, every overlay group and each
        /// helper display. Point, curve, surface, solid and interface visibility is left as it was,
        /// and so are the BE, RE, interface, spring and FE mesh sub-flags. Callers then switch on
        /// what their mode needs.
        /// </summary>
        private void hideAllElements()
        {
            setAllGeometryColorsAs(FrozenColor);
            ShowGrid = false;
            ShowMaterials = false;
            ShowElementTypes = false;
            ShowFEMeshParams = false;
            ShowNormals = false;
            ShowSolidOrientations = false;
            ShowCurveDirections = false;
            ShowControlPolygons = false;
            ShowConditions = false;
            ShowMonitors = false;
            ShowSelections = false;
            ShowBoundingBoxes = false;
            ShowLayers = false;
            ShowShellBeamLCSs = false;
            ShowAxisymmetricPreview = false;
        }

        /// <summary>
        /// Clears the overlay groups that exclude one another by writing backing fields directly,
        /// so no setter logic or change flag runs and callers raise NeedToUpdateRenderingProperties
        /// themselves. The element-type setters pass true to keep _showElementTypes. Only the FE
        /// mesh umbrella is cleared; its sub-flags are not.
        /// </summary>
        private void hideElFEMatLayers(bool exceptElementTypes=false)
        {
            //Definitions
            if (!exceptElementTypes)
            {
                _showElementTypes = false;
            }
            _showMaterials = false;

            //Results
            _showLayers = false;
            _showFEMeshParams = false;
        }

        /// <summary>
        /// Replaces WorkingPlane with a new GridPlane built only from a plane spanned by two axis
        /// directions chosen by Projection. keepOrigin reuses the current plane's origin if a plane
        /// exists; otherwise the origin is (0, 0, 0).
        /// </summary>
        private void setupWorkingPlane(bool keepOrigin)
        {
            var origin = keepOrigin && WorkingPlane != null ? WorkingPlane.Plane.Origin : CcPoint3d.Zero;
            var u = new CcVector3d(0, 0, 0);
            var v = new CcVector3d(0, 0, 0);
            switch (Projection)
            {
                // With IsInvertedZAxis the Front view spans Y and Z instead of X and Z. Back swaps
                // these two choices, and Top and Bottom repeat the Front and Back choices
                // respectively.
                case CcPredefinedProjection.Front:  //XZ
                    {
                        if (ProjectSettings.Instance.IsInvertedZAxis)
                        {
                            u = new CcVector3d(0.0, 1.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        else
                        {
                            u = new CcVector3d(1.0, 0.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        break;
                    }
                case CcPredefinedProjection.Back:
                    {
                        if (ProjectSettings.Instance.IsInvertedZAxis)
                        {
                            u = new CcVector3d(1.0, 0.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        else
                        {
                            u = new CcVector3d(0.0, 1.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        break;
                    }
                // Left spans X and Y whatever IsInvertedZAxis is, the same as the default branch.
                case CcPredefinedProjection.Left:
                    {
                        u = new CcVector3d(1.0, 0.0, 0.0);
                        v = new CcVector3d(0.0, 1.0, 0.0);
                        break;
                    }
                case CcPredefinedProjection.Top:
                    {
                        if (ProjectSettings.Instance.IsInvertedZAxis)
                        {
                            u = new CcVector3d(0.0, 1.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        else
                        {
                            u = new CcVector3d(1.0, 0.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        break;
                    }
                case CcPredefinedProjection.Bottom:
                    {
                        if (ProjectSettings.Instance.IsInvertedZAxis)
                        {
                            u = new CcVector3d(1.0, 0.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        else
                        {
                            u = new CcVector3d(0.0, 1.0, 0.0);
                            v = new CcVector3d(0.0, 0.0, 1.0);
                        }
                        break;
                    }
                // Every other projection, IsoNE included, gets the XY plane.
                default: //XY
                    {
                        u = new CcVector3d(1.0, 0.0, 0.0);
                        v = new CcVector3d(0.0, 1.0, 0.0);
                        break;
                    }
            }
            var p = new CcPlane(origin, u, v);
            WorkingPlane = new GridPlane(p);
        }

        /// <summary>
        /// Rebuilds Font from the font file at RenderFontSize, then sets the viewport it draws
        /// into. The four components of viewport are truncated to ints and passed in order to
        /// QuickFont.Viewport. GL.Disable needs a current OpenGL context, so this has to run on the
        /// thread that holds the rendering context. This method does not clear NeedToUpdateFont.
        /// </summary>
        public void SetupFont(Vector4 viewport)
        {
            var configuration = new QFontBuilderConfiguration(false, false);

            configuration.TextGenerationRenderHint = TextGenerationRenderHint.SystemDefault;

            Font = new QFont(defaultFontPath, RenderFontSize, System.Drawing.FontStyle.Regular, configuration);
            // The text colour is fixed to black here, whatever BlackOrWhiteColor is.
            Font.Options.Colour = new Color4(0.0f, 0.0f, 0.0f, 1.0f);

            Font.Options.DropShadowActive = false;

            Font.Options.LockToPixel = true;

            GL.Disable(EnableCap.Texture2D);

            Font.SetCurrentViewport(new QuickFont.Viewport((int)viewport[0], (int)viewport[1], (int)viewport[2],
                (int)viewport[3]));
        }

        /// <summary>
        /// Picks a contrast colour and two gray shades from the background's luminance, 0.299 R +
        /// 0.587 G + 0.114 B truncated to a byte; alpha is ignored. Above 127 the background counts
        /// as light: the contrast is black and the grays are 35 and 50 darker. Otherwise the
        /// contrast is white and the grays are 55 and 80 lighter. Example: (100, 150, 200) gives
        /// 140.75, so 140, black contrast, GrayColor4 105, and GrayColor and GridGrayColor4 90.
        /// </summary>
        private void SetViewportColors(Color bgColor)
        {
            byte luminance = (byte)((0.299 * bgColor.R) + (0.587 * bgColor.G) + (0.114 * bgColor.B));
            if (luminance > 127)
            {
                BlackOrWhiteColor = Colors.Black;
                BlackOrWhiteColor4 = Color4.Black;
            }
            else
            {
                BlackOrWhiteColor = Colors.White;
                BlackOrWhiteColor4 = Color4.White;
            }
            // The split at 127 keeps the byte arithmetic in range. The light branch starts at 128,
            // so subtracting 50 leaves at least 78; the dark branch ends at 127, so adding 80
            // gives at most 207.
            byte bwc;
            byte testc;
            if (luminance > 127)
            {
                bwc = (byte)(luminance - 35);
                testc = (byte)(luminance - 50);
            }
            else
            {
                bwc = (byte)(luminance + 55);
                testc = (byte)(luminance + 80);
            }
            // GrayColor and GridGrayColor4 use the larger offset and GrayColor4 the smaller, so
            // the media gray and the OpenGL gray are different shades.
            GrayColor = Color.FromArgb(255, testc, testc, testc);
            GrayColor4 = new Color4(bwc, bwc, bwc, 255);
            GridGrayColor4 = new Color4(testc, testc, testc, 255);
        }

        /// <summary>
        /// Moves and resizes the working plane to fit the bounding box while keeping which axis it
        /// faces. That axis is the first of X, Y and Z whose normal component is nonzero, compared
        /// exactly, so a normal such as (1e-9, 0, 1) counts as X.
        /// </summary>
        public void AdjustGridAccordingToBoundingBox(CcBoundingBox boundingBox)
        {

            var planeAxis = "";
            if (WorkingPlane.Plane.Normal.X != 0)
            {
                planeAxis = "x";
            }
            else if (WorkingPlane.Plane.Normal.Y != 0)
            {
                planeAxis = "y";
            }
            else
            {
                planeAxis = "z";
            }
            //Calculate plane orientation vectors from bounding box
            var min = boundingBox.Min;
            var max = boundingBox.Max;
            var center = boundingBox.Center;
            CcPoint3d newOrigin;
            double gridWidth;
            CcOrthonormalXYZ orientationVectorsXYZ;
            // The plane passes through zero along its normal axis and through the box centre on
            // the other two axes. Example for a Z-normal plane, a box from (0, 0, 0) to (10, 4, 2)
            // and Center (5, 2, 1): the origin is (5, 2, 0) and the grid width is max(10, 4) = 10.
            if (planeAxis == "x")
            {
                newOrigin = new CcPoint3d(0.0, center.Y, center.Z);
                gridWidth = Math.Max(max.Y - min.Y, max.Z - min.Z);
                // The axes come from three corners of the box projected onto the plane: the min
                // corner, the corner one step along the first in-plane axis, and the max corner.
                orientationVectorsXYZ = new CcOrthonormalXYZ(
                    new CcPoint3d(0.0, min.Y, min.Z),
                    new CcPoint3d(0.0, max.Y, min.Z),
                    new CcPoint3d(0.0, max.Y, max.Z));
            }
            else if (planeAxis == "y")
            {
                newOrigin = new CcPoint3d(center.X, 0.0, center.Z);
                gridWidth = Math.Max(max.X - min.X, max.Z - min.Z);
                orientationVectorsXYZ = new CcOrthonormalXYZ(
                    new CcPoint3d(min.X, 0.0, min.Z),
                    new CcPoint3d(max.X, 0.0, min.Z),
                    new CcPoint3d(max.X, 0.0, max.Z));
            }
            else
            {
                newOrigin = new CcPoint3d(center.X, center.Y, 0.0);
                gridWidth = Math.Max(max.X - min.X, max.Y - min.Y);
                orientationVectorsXYZ = new CcOrthonormalXYZ(
                    new CcPoint3d(min.X, min.Y, 0.0),
                    new CcPoint3d(max.X, min.Y, 0.0),
                    new CcPoint3d(max.X, max.Y, 0.0));
            }
            // The spacing is the width divided by the line count: 10 with 20 lines gives 0.5. A
            // box that is flat in both in-plane axes, or a zero line count, leaves the current
            // spacing.
            if (gridWidth > 0 && WorkingPlane.GridLinesCount > 0)
            {
                WorkingPlane.GridLinesDistance = (float)gridWidth / WorkingPlane.GridLinesCount;
            }
            WorkingPlane.SetPlane(new CcPoint3d(newOrigin.X, newOrigin.Y, newOrigin.Z),
                new CcVector3d(orientationVectorsXYZ.XAxis.X, orientationVectorsXYZ.XAxis.Y, orientationVectorsXYZ.XAxis.Z),
                new CcVector3d(orientationVectorsXYZ.YAxis.X, orientationVectorsXYZ.YAxis.Y, orientationVectorsXYZ.YAxis.Z));
        }


        #endregion

        /// <summary>
        /// Writes one ViewportSettings element with a child per group, then the working plane's own
        /// XML inside it. Booleans are written with ToString (True or False), numbers with
        /// ToInvariantString, and colours through their getters converted to media colours. The
        /// colours therefore carry the current DisplayStyle's substitutions and alpha.
        /// DeserializeFrom reads the same element and attribute names.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("ViewportSettings");
            //Basic
            {
                writer.WriteStartElement("Basic");
                writer.WriteAttributeString("DisplayStyle", DisplayStyle.ToString());
                writer.WriteAttributeString("PredefinedProjection", Projection.ToString());
                writer.WriteAttributeString("ShowAxes", ShowAxes.ToString());
                writer.WriteAttributeString("ShowAxisCross", ShowAxisCross.ToString());
                writer.WriteAttributeString("ShowLayers", ShowLayers.ToString());
                writer.WriteAttributeString("ShowMonitors", ShowMonitors.ToString());
                writer.WriteAttributeString("ShowSelections", ShowSelections.ToString());
                writer.WriteAttributeString("ShowConditions", ShowConditions.ToString());
                writer.WriteAttributeString("ShowAllConditions", ShowAllConditions.ToString());
                writer.WriteAttributeString("ShowBoundingBoxes", ShowBoundingBoxes.ToString());
                writer.WriteAttributeString("ShowShellBeamLCSs", ShowShellBeamLCSs.ToString());
                // Written only for axisymmetric projects; when the attribute is absent,
                // DeserializeFrom keeps the current value.
                if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
                {
                    writer.WriteAttributeString("ShowAxisymmetricPreview", ShowAxisymmetricPreview.ToString());
                }
                writer.WriteAttributeString("ShowLegend", ShowLegend.ToString());
                writer.WriteAttributeString("ShowGrid", ShowGrid.ToString());
                writer.WriteAttributeString("ShowGridAxes", ShowGridAxes.ToString());
                writer.WriteAttributeString("LightsOn", LightsOn.ToString());
                // Four comma-separated components X, Y, Z and W; DeserializeFrom rejects any other
                // count.
                writer.WriteAttributeString("LightPosition", ConvertHelper.ToStringSeparatedByComma(
                    new[] { LightPosition.X, LightPosition.Y, LightPosition.Z, LightPosition.W }));
                writer.WriteAttributeString("SelectedEntityColor", ColorsHelper.MediaColorFromColor4(SelectedEntityColor).ToString());
                writer.WriteAttributeString("HighlightedEntityColor", ColorsHelper.MediaColorFromColor4(HighlightedEntityColor).ToString());
                writer.WriteAttributeString("FrozenColor", ColorsHelper.MediaColorFromColor4(FrozenColor).ToString());
                writer.WriteAttributeString("FontSize", FontSize.ToString());
                writer.WriteAttributeString("BackgroundColor", BackgroundColor.ToString());
                writer.WriteAttributeString("SelectedLineWidthIncrement", SelectedLineWidthIncrement.ToInvariantString());
                writer.WriteAttributeString("SelectedPointSizeIncrement", SelectedPointSizeIncrement.ToInvariantString());
                writer.WriteAttributeString("IsEnabledSymbolsTransparency", IsEnabledSymbolsTransparency.ToString());
                writer.WriteAttributeString("SymbolsTransparency", SymbolsTransparency.ToInvariantString());
                writer.WriteAttributeString("SymbolsFrequencyOnCurves", SymbolsFrequencyOnCurves.ToString());
                writer.WriteAttributeString("PointSymbolsScale", PointSymbolsScale.ToInvariantString());
                writer.WriteAttributeString("CurveSymbolsScale", CurveSymbolsScale.ToInvariantString());
                writer.WriteAttributeString("SurfaceSymbolsScale", SurfaceSymbolsScale.ToInvariantString());
                writer.WriteAttributeString("SolidSymbolsScale", SolidSymbolsScale.ToInvariantString());
                writer.WriteAttributeString("LCSSymbolsScale", LCSSymbolsScale.ToInvariantString());
                writer.WriteAttributeString("IsEnabledLCSTransparency", IsEnabledLCSTransparency.ToString());
                writer.WriteAttributeString("LCSTransparency", LCSTransparency.ToInvariantString());
                writer.WriteAttributeString("CurvesSymbolsSkipFromBoundary", CurvesSymbolsSkipFromBoundary.ToString());

                // Nested inside Basic: one TaskIntervals element per task, with its interval ids
                // separated by commas. A task with an empty list still gets an element.
                writer.WriteStartElement("ShownConditionsInIntervals");
                foreach (var taskInterval in ShownConditionsInIntervals)
                {
                    writer.WriteStartElement("TaskIntervals");
                    writer.WriteAttributeString("Task", taskInterval.Key.ToString());
                    writer.WriteAttributeString("Intervals", ConvertHelper.ToStringSeparatedByComma(taskInterval.Value.ToArray()));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            //Points
            {
                writer.WriteStartElement("Points");
                writer.WriteAttributeString("Show", ShowPoints.ToString());
                writer.WriteAttributeString("Size", PointSize.ToInvariantString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(PointColor).ToString());
                writer.WriteAttributeString("Opacity", PointColorAlpha.ToInvariantString());
                writer.WriteEndElement();
            }

            //Curves
            {
                writer.WriteStartElement("Curves");
                writer.WriteAttributeString("Show", ShowCurves.ToString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(CurveColor).ToString());
                writer.WriteAttributeString("LineWidth", LineWidth.ToInvariantString());
                writer.WriteAttributeString("ShowDirections", ShowCurveDirections.ToString());
                writer.WriteAttributeString("ShowControlPolygons", ShowControlPolygons.ToString());
                writer.WriteAttributeString("ControlPolygonColor", ColorsHelper.MediaColorFromColor4(ControlPolygonColor).ToString());
                writer.WriteAttributeString("Opacity", CurveColorAlpha.ToInvariantString());
                writer.WriteEndElement();
            }

            //Surfaces
            {
                writer.WriteStartElement("Surfaces");
                writer.WriteAttributeString("Show", ShowSurfaces.ToString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(SurfaceColor).ToString());
                writer.WriteAttributeString("MeshColor", ColorsHelper.MediaColorFromColor4(SurfaceMeshColor).ToString());
                writer.WriteAttributeString("MeshLineWidth", SurfaceMeshLineWidth.ToInvariantString());
                writer.WriteAttributeString("SelectionLineColor", ColorsHelper.MediaColorFromColor4(SurfaceSelectionLineColor).ToString());
                writer.WriteAttributeString("SelectionLineWidth", SurfaceSelectionLineWidth.ToInvariantString());
                writer.WriteAttributeString("Opacity", SurfaceColorAlpha.ToInvariantString());
                writer.WriteAttributeString("ShowNormals", ShowNormals.ToString());
                writer.WriteEndElement();
            }

            //Solids
            {
                writer.WriteStartElement("Solids");
                writer.WriteAttributeString("Show", ShowSolids.ToString());
                writer.WriteAttributeString("ShowSolidOrientations", ShowSolidOrientations.ToString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(SolidColor).ToString());
                writer.WriteAttributeString("SelectionLineColor", ColorsHelper.MediaColorFromColor4(SolidSelectionLineColor).ToString());
                writer.WriteAttributeString("SelectionLineWidth", SolidSelectionLineWidth.ToInvariantString());
                writer.WriteAttributeString("Opacity", SolidColorAlpha.ToInvariantString());
                writer.WriteEndElement();
            }

            //Interfaces 2d
            {
                writer.WriteStartElement("Interfaces2d");
                writer.WriteAttributeString("Show", ShowInterfaces2d.ToString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(Interface2dColor).ToString());
                writer.WriteAttributeString("SelectionLineColor", ColorsHelper.MediaColorFromColor4(Interface2dSelectionLineColor).ToString());
                writer.WriteAttributeString("SelectionLineWidth", Interface2dSelectionLineWidth.ToInvariantString());
                writer.WriteAttributeString("Opacity", Interface2dColorAlpha.ToInvariantString());
                writer.WriteEndElement();
            }

            //Interfaces 3d
            {
                writer.WriteStartElement("Interfaces3d");
                writer.WriteAttributeString("Show", ShowInterfaces3d.ToString());
                writer.WriteAttributeString("Color", ColorsHelper.MediaColorFromColor4(Interface3dColor).ToString());
                writer.WriteAttributeString("SelectionLineColor", ColorsHelper.MediaColorFromColor4(Interface3dSelectionLineColor).ToString());
                writer.WriteAttributeString("SelectionLineWidth", Interface3dSelectionLineWidth.ToInvariantString());
                writer.WriteAttributeString("Opacity", Interface3dColorAlpha.ToInvariantString());
                writer.WriteEndElement();
            }

            //Element types
            {
                writer.WriteStartElement("ElementTypes");
                writer.WriteAttributeString("Show", ShowElementTypes.ToString());
                writer.WriteEndElement();
            }

            //Beam element types
            {
                writer.WriteStartElement("BETypes");
                // Show is written only when it is true, and DeserializeFrom treats a missing Show
                // as false, so the value survives the round trip. The RE, interface, spring,
                // material and FE mesh groups do the same, while ElementTypes writes Show every
                // time.
                if (ShowBETypes)
                {
                    writer.WriteAttributeString("Show", ShowBETypes.ToString());
                }
                writer.WriteAttributeString("LineWidth", BETypeLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", BETypePointSize.ToInvariantString());
                writer.WriteAttributeString("BeamFrontSurfaceColor", ColorsHelper.MediaColorFromColor4(BeamFrontSurfaceColor).ToString());
                writer.WriteAttributeString("BeamTopSurfaceColor", ColorsHelper.MediaColorFromColor4(BeamTopSurfaceColor).ToString());
                writer.WriteEndElement();
            }

            //Rigid element types
            {
                writer.WriteStartElement("RETypes");
                if (ShowRETypes)
                {
                    writer.WriteAttributeString("Show", ShowRETypes.ToString());
                }
                writer.WriteAttributeString("LineWidth", RETypeLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", RETypePointSize.ToInvariantString());
                writer.WriteEndElement();
            }

                //Interface types
            {
                writer.WriteStartElement("InterfaceTypes");
                if (ShowInterfaceTypes)
                {
                    writer.WriteAttributeString("Show", ShowInterfaceTypes.ToString());
                }
                writer.WriteAttributeString("LineWidth", InterfaceTypeLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", InterfaceTypePointSize.ToInvariantString());
                writer.WriteEndElement();
            }

            //Spring types
            {
                writer.WriteStartElement("SpringTypes");
                if (ShowSpringTypes)
                {
                    writer.WriteAttributeString("Show", ShowSpringTypes.ToString());
                }
                writer.WriteAttributeString("LineWidth", SpringTypeLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", SpringTypePointSize.ToInvariantString());
                writer.WriteEndElement();
            }

            //Materials
            {
                writer.WriteStartElement("Materials");
                if (ShowMaterials)
                {
                    writer.WriteAttributeString("Show", ShowMaterials.ToString());
                }
                writer.WriteAttributeString("LineWidth", MaterialLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", MaterialPointSize.ToInvariantString());
                writer.WriteEndElement();
            }

            //FEMeshParams
            {
                writer.WriteStartElement("FEMeshParams");
                // Each FE mesh flag is written only when it is set; on load the missing ones
                // become false.
                if (ShowFEMeshParams)
                {
                    writer.WriteAttributeString("Show", ShowFEMeshParams.ToString());
                }
                if (ShowFEMeshSizeParams)
                {
                    writer.WriteAttributeString("ShowSize", ShowFEMeshSizeParams.ToString());
                }
                if (ShowFEMeshTypeParams)
                {
                    writer.WriteAttributeString("ShowType", ShowFEMeshTypeParams.ToString());
                }
                if (ShowFEMeshAdvancedParams)
                {
                    writer.WriteAttributeString("ShowAdvanced", ShowFEMeshAdvancedParams.ToString());
                }
                if (ShowFEMeshExtrusionParams)
                {
                    writer.WriteAttributeString("ShowExtrusion", ShowFEMeshExtrusionParams.ToString());
                }
                writer.WriteAttributeString("LineWidth", FEMeshParamsLineWidth.ToInvariantString());
                writer.WriteAttributeString("PointSize", FEMeshParamsPointSize.ToInvariantString());
                writer.WriteEndElement();
            }

            //Working plane
            WorkingPlane.Serialize(writer);

            writer.WriteEndElement(); //ViewportSettings
        }

        /// <summary>
        /// Expects the parent of a ViewportSettings element, the element that Serialize writes. If
        /// there is none, nothing changes, not even the working plane. An attribute that does not
        /// load leaves the current value, except Show on the overlay groups, which then turns that
        /// overlay off. Values go through the public setters, so change flags and overlay
        /// exclusivity apply as they are read.
        /// </summary>
        public void DeserializeFrom(XElement elem)
        {
            var viewportSetElemXml = elem.Element("ViewportSettings");
            if (viewportSetElemXml is null)
            {
                return;
            }

            //Basic
            var basicXml = viewportSetElemXml.Element("Basic");
            if (basicXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowLegend", out var showLegend))
                {
                    ShowLegend = showLegend;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowAxes", out var showAxes))
                {
                    ShowAxes = showAxes;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowAxisCross", out var showAxisCross))
                {
                    ShowAxisCross = showAxisCross;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowLayers", out var showLayers))
                {
                    ShowLayers = showLayers;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowMonitors", out var showMonitors))
                {
                    ShowMonitors = showMonitors;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowSelections", out var showSelections))
                {
                    ShowSelections = showSelections;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowConditions", out var showConditions))
                {
                    ShowConditions = showConditions;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowAllConditions", out var showAllConditions))
                {
                    ShowAllConditions = showAllConditions;
                }

                //Intervals

                var taskIntervals = basicXml.Element("ShownConditionsInIntervals");
                if (taskIntervals != null)
                {
                    foreach (var taskInterval in taskIntervals.Elements("TaskIntervals"))
                    {
                        // An entry needs both a Task id and an Intervals list to load, and it
                        // replaces any list already held for that task. The map is not cleared
                        // first, so tasks absent from the file keep their entries. With duplicate
                        // Task ids the last element wins.
                        if (SerializeHelper.TryLoadAttribProperty<int>(taskInterval, "Task", out var taskID) &&
                            SerializeHelper.TryLoadArrayAttribProperty<int>(taskInterval, "Intervals",
                                out var intervalIDs))
                        {
                            ShownConditionsInIntervals[taskID] = intervalIDs.ToList();
                        }
                    }
                }

                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowBoundingBoxes",
                    out var showBoundingBoxes))
                {
                    ShowBoundingBoxes = showBoundingBoxes;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowShellBeamLCSs",
                    out var showShellBeamLCSs))
                {
                    ShowShellBeamLCSs = showShellBeamLCSs;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowAxisymmetricPreview",
                    out var showAxisymmetricPreview))
                {
                    ShowAxisymmetricPreview = showAxisymmetricPreview;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowGrid", out var showGrid))
                {
                    ShowGrid = showGrid;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "ShowGridAxes", out var showGridAxes))
                {
                    ShowGridAxes = showGridAxes;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "LightsOn", out var lightOn))
                {
                    LightsOn = lightOn;
                }
                // DisplayStyle is loaded before the colours. The colour setters store values as
                // given, so the style affects only what the getters return later.
                if (SerializeHelper.TryLoadAttribProperty<ViewportDisplayStyle>(basicXml, "DisplayStyle", out var displayStyle))
                {
                    DisplayStyle = displayStyle;
                }
                // Writes the field and bypasses the setter. The working plane is rebuilt at the
                // origin whatever its automatic-adjustment setting, and NeedToSetArcBallProjection
                // is not raised. WorkingPlane.DeserializeFrom then reads into this new plane at
                // the end.
                if (SerializeHelper.TryLoadAttribProperty<CcPredefinedProjection>(basicXml, "PredefinedProjection",
                    out var projection))
                {
                    _projection = projection;
                    setupWorkingPlane(false);
                }
                // Parsed as floats, and exactly four are needed. A wrong count reports an error
                // and keeps the old position. The field is written directly, so
                // LightsPositionChanged is not raised.
                var xAttribLightPosition = basicXml.Attribute($"LightPosition");
                if (xAttribLightPosition != null &&
                    ParserHelper.TryParseArraySeparatedByComma<float>(xAttribLightPosition.Value, out var lightPosArr,
                        Messaging.MessageDisplayType.MLCenter))
                {
                    if (lightPosArr.Length != 4)
                    {
                        Messaging.RegularMessages.ErrorWrongNumberOfParameters("coordinates", lightPosArr.Length, 4,
                            Messaging.MessageDisplayType.MLCenter);
                    }
                    else
                    {
                        _lightPosition = new Vector4(lightPosArr[0], lightPosArr[1], lightPosArr[2], lightPosArr[3]);
                    }
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(basicXml, "SelectedEntityColor",
                    out var selectedColor))
                {
                    SelectedEntityColor = selectedColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(basicXml, "HighlightedEntityColor",
                    out var highlightedColor))
                {
                    HighlightedEntityColor = highlightedColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(basicXml, "FrozenColor",
                    out var frozenColor))
                {
                    FrozenColor = frozenColor;
                }
                // Runs the setter, which rebuilds the contrast colours, grays and brushes when the
                // loaded colour differs from the current one.
                if (SerializeHelper.TryLoadAttribProperty<Color>(basicXml, "BackgroundColor", out var backgroundColor))
                {
                    BackgroundColor = backgroundColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<int>(basicXml, "FontSize", out var fontSize))
                {
                    FontSize = fontSize;
                    // Raised explicitly so the flag is set even when the loaded size equals the
                    // current one, in which case the setter would not raise it.
                    NeedToUpdateFont = true;
                }
                if (SerializeHelper.TryLoadAttribProperty<int>(basicXml, "SelectedLineWidthIncrement", out var selectedLineWidthIncrement))
                {
                    SelectedLineWidthIncrement = selectedLineWidthIncrement;
                }
                if (SerializeHelper.TryLoadAttribProperty<int>(basicXml, "SelectedPointSizeIncrement", out var selectedPointSizeIncrement))
                {
                    SelectedPointSizeIncrement = selectedPointSizeIncrement;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "IsEnabledSymbolsTransparency", out var isEnabledSymbolsTransparency))
                {
                    IsEnabledSymbolsTransparency = isEnabledSymbolsTransparency;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "SymbolsTransparency", out double symbolsTransparency))
                {
                    SymbolsTransparency = symbolsTransparency;
                }
                if (SerializeHelper.TryLoadAttribProperty<GraphicsSymbolsSpacingOnCurve>(basicXml, "SymbolsFrequencyOnCurves", out GraphicsSymbolsSpacingOnCurve symbolsFrequencyOnCurves))
                {
                    SymbolsFrequencyOnCurves = symbolsFrequencyOnCurves;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "PointSymbolsScale", out double pointSymbolsScale))
                {
                    PointSymbolsScale = pointSymbolsScale;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "CurveSymbolsScale", out double curveSymbolsScale))
                {
                    CurveSymbolsScale = curveSymbolsScale;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "SurfaceSymbolsScale", out double surfaceSymbolsScale))
                {
                    SurfaceSymbolsScale = surfaceSymbolsScale;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "SolidSymbolsScale", out double solidSymbolsScale))
                {
                    SolidSymbolsScale = solidSymbolsScale;
                }
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "LCSSymbolsScale", out double lcsSymbolsScale))
                {
                    LCSSymbolsScale = lcsSymbolsScale;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(basicXml, "IsEnabledLCSTransparency", out bool isEnabledLCSTransparency))
                {
                    IsEnabledLCSTransparency = isEnabledLCSTransparency;
                }
                // The local has the property's name, so this. is needed to reach the property.
                if (SerializeHelper.TryLoadAttribProperty<double>(basicXml, "LCSTransparency", out double LCSTransparency))
                {
                    this.LCSTransparency = LCSTransparency;
                }
                if (SerializeHelper.TryLoadAttribProperty<int>(basicXml, "CurvesSymbolsSkipFromBoundary", out var curvesSymbolsSkipFromBoundary))
                {
                    CurvesSymbolsSkipFromBoundary = curvesSymbolsSkipFromBoundary;
                }
            }

            //Points
            var pointsXml = viewportSetElemXml.Element("Points");
            if (pointsXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(pointsXml, "Show", out var showPoints))
                {
                    ShowPoints = showPoints;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(pointsXml, "Size", out var ptSize))
                {
                    PointSize = ptSize;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(pointsXml, "Color", out var ptColor))
                {
                    PointColor = ptColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(pointsXml, "Opacity", out var ptAlpha))
                {
                    PointColorAlpha = ptAlpha;
                }
            }

            //Curves
            var curvesXml = viewportSetElemXml.Element("Curves");
            if (curvesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(curvesXml, "Show", out var showCurves))
                {
                    ShowCurves = showCurves;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(curvesXml, "Color", out var curveColor))
                {
                    CurveColor = curveColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<int>(curvesXml, "LineWidth", out var lw))
                {
                    LineWidth = lw;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(curvesXml, "ShowDirections", out var showDir))
                {
                    ShowCurveDirections = showDir;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(curvesXml, "ShowControlPolygons", out var showPoly))
                {
                    ShowControlPolygons = showPoly;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(curvesXml, "ControlPolygonColor",
                    out var curvePolyColor))
                {
                    ControlPolygonColor = curvePolyColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(curvesXml, "Opacity", out var curveAlpha))
                {
                    CurveColorAlpha = curveAlpha;
                }
            }

            //Surfaces
            var surfacesXml = viewportSetElemXml.Element("Surfaces");
            if (surfacesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(surfacesXml, "Show", out var showSurfaces))
                {
                    ShowSurfaces = showSurfaces;
                }
                // Stored as given, including the file's alpha. The SurfaceColor getter replaces
                // that alpha on any read outside HiddenLines.
                if (SerializeHelper.TryLoadAttribProperty<Color4>(surfacesXml, "Color", out var surfColor))
                {
                    SurfaceColor = surfColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(surfacesXml, "MeshColor",
                    out var surfMeshColor))
                {
                    SurfaceMeshColor = surfMeshColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(surfacesXml, "MeshLineWidth",
                    out var surfMeshLw))
                {
                    SurfaceMeshLineWidth = surfMeshLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(surfacesXml, "SelectionLineColor",
                    out var surfSelColor))
                {
                    SurfaceSelectionLineColor = surfSelColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(surfacesXml, "SelectionLineWidth",
                    out var surfSelLw))
                {
                    SurfaceSelectionLineWidth = surfSelLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(surfacesXml, "ShowNormals", out var showNorms))
                {
                    ShowNormals = showNorms;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(surfacesXml, "Opacity", out var surfAlpha))
                {
                    SurfaceColorAlpha = surfAlpha;
                }
            }
            //Solids
            var solidsXml = viewportSetElemXml.Element("Solids");
            if (solidsXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(solidsXml, "Show", out var showSolids))
                {
                    ShowSolids = showSolids;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(solidsXml, "ShowSolidOrientations", out var showSolidOrientations))
                {
                    ShowSolidOrientations = showSolidOrientations;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(solidsXml, "Color", out var solidColor))
                {
                    SolidColor = solidColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(solidsXml, "SelectionLineColor",
                    out var solidSelLineColor))
                {
                    SolidSelectionLineColor = solidSelLineColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(solidsXml, "SelectionLineWidth",
                    out var solidSelLw))
                {
                    SolidSelectionLineWidth = solidSelLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(solidsXml, "Opacity", out var solidAlpha))
                {
                    SolidColorAlpha = solidAlpha;
                }
            }

            //Interfaces 2d
            var inter2dXml = viewportSetElemXml.Element("Interfaces2d");
            if (inter2dXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(inter2dXml, "Show", out var showInterfaces2d))
                {
                    ShowInterfaces2d = showInterfaces2d;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(inter2dXml, "Color", out var inter2dColor))
                {
                    Interface2dColor = inter2dColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(inter2dXml, "SelectionLineColor",
                    out var inter2dSelLineColor))
                {
                    Interface2dSelectionLineColor = inter2dSelLineColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(inter2dXml, "SelectionLineWidth",
                    out var inter2dSelLw))
                {
                    Interface2dSelectionLineWidth = inter2dSelLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(inter2dXml, "Opacity", out var inter2dAlpha))
                {
                    Interface2dColorAlpha = inter2dAlpha;
                }
            }

            //Interfaces 3d
            var inter3dXml = viewportSetElemXml.Element("Interfaces3d");
            if (inter3dXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(inter3dXml, "Show", out var showInterfaces3d))
                {
                    ShowInterfaces3d = showInterfaces3d;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(inter3dXml, "Color", out var inter3dColor))
                {
                    Interface3dColor = inter3dColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(inter3dXml, "SelectionLineColor",
                    out var inter3dSelLineColor))
                {
                    Interface3dSelectionLineColor = inter3dSelLineColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(inter3dXml, "SelectionLineWidth",
                    out var inter3dSelLw))
                {
                    Interface3dSelectionLineWidth = inter3dSelLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(inter3dXml, "Opacity", out var inter3dAlpha))
                {
                    Interface3dColorAlpha = inter3dAlpha;
                }
            }

            //Element types
            var elemTypesXml = viewportSetElemXml.Element("ElementTypes");
            if (elemTypesXml != null)
            {
                // A missing Show turns element types off, the same rule the other overlay groups
                // use.
                if (SerializeHelper.TryLoadAttribProperty<bool>(elemTypesXml, "Show", out var showElemTypes))
                {
                    ShowElementTypes = showElemTypes;
                }
                else
                {
                    ShowElementTypes = false;
                }
            }
            // Besides visibility and sizes, this group holds the beam front and top surface
            // colours.
            var beTypesXml = viewportSetElemXml.Element("BETypes");
            if (beTypesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(beTypesXml, "Show", out var showBeTypes))
                {
                    ShowBETypes = showBeTypes;
                }
                else
                {
                    ShowBETypes = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(beTypesXml, "LineWidth", out var beTypesLw))
                {
                    BETypeLineWidth = beTypesLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(beTypesXml, "PointSize",
                    out var beTypesPtSize))
                {
                    BETypePointSize = beTypesPtSize;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(beTypesXml, "BeamFrontSurfaceColor", out var beamFrontSurfaceColor))
                {
                    BeamFrontSurfaceColor = beamFrontSurfaceColor;
                }
                if (SerializeHelper.TryLoadAttribProperty<Color4>(beTypesXml, "BeamTopSurfaceColor", out var beamTopSurfaceColor))
                {
                    BeamTopSurfaceColor = beamTopSurfaceColor;
                }
            }
            // Accepts either an REType or an RETypes element and prefers REType when both exist;
            // Serialize writes RETypes.
            var reTypesXml = viewportSetElemXml.Element("REType") ?? viewportSetElemXml.Element("RETypes");
            if (reTypesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(reTypesXml, "Show", out var showRETypes))
                {
                    ShowRETypes = showRETypes;
                }
                else
                {
                    ShowRETypes = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(reTypesXml, "LineWidth", out var reTypesLw))
                {
                    RETypeLineWidth = reTypesLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(reTypesXml, "PointSize", out var reTypesPtSize))
                {
                    RETypePointSize = reTypesPtSize;
                }
            }
            var iTypesXml = viewportSetElemXml.Element("InterfaceTypes");
            if (iTypesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(iTypesXml, "Show", out var showIt))
                {
                    ShowInterfaceTypes = showIt;
                }
                else
                {
                    ShowInterfaceTypes = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(iTypesXml, "LineWidth", out var iTypesLw))
                {
                    InterfaceTypeLineWidth = iTypesLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(iTypesXml, "PointSize",
                    out var iTypesPtSize))
                {
                    InterfaceTypePointSize = iTypesPtSize;
                }
            }
            var sTypesXml = viewportSetElemXml.Element("SpringTypes");
            if (sTypesXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(sTypesXml, "Show", out var showST))
                {
                    ShowSpringTypes = showST;
                }
                else
                {
                    ShowSpringTypes = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(sTypesXml, "LineWidth", out var sTypesLw))
                {
                    SpringTypeLineWidth = sTypesLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(sTypesXml, "PointSize",
                    out var sTypesPtSize))
                {
                    SpringTypePointSize = sTypesPtSize;
                }
            }
            // A Show of True runs the ShowMaterials setter, which clears the element types loaded
            // just above it.
            var matsXml = viewportSetElemXml.Element("Materials");
            if (matsXml != null)
            {
                if (SerializeHelper.TryLoadAttribProperty<bool>(matsXml, "Show", out var showMats))
                {
                    ShowMaterials = showMats;
                }
                else
                {
                    ShowMaterials = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(matsXml, "LineWidth", out var matLw))
                {
                    MaterialLineWidth = matLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(matsXml, "PointSize", out var matPtSize))
                {
                    MaterialPointSize = matPtSize;
                }
            }
            var feMeshParamsXml = viewportSetElemXml.Element("FEMeshParams");
            if (feMeshParamsXml != null)
            {
                // The sub-flags are read before Show. Turning a sub-flag on also turns the
                // umbrella on through its setter, and Show, read last, then decides the umbrella's
                // final value. A file with ShowSize but no Show therefore ends with the umbrella
                // off and the size sub-flag on.
                if (SerializeHelper.TryLoadAttribProperty<bool>(feMeshParamsXml, "ShowSize", out var showParams))
                {
                    ShowFEMeshSizeParams = showParams;
                }
                else
                {
                    ShowFEMeshSizeParams = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(feMeshParamsXml, "ShowType", out var showType))
                {
                    ShowFEMeshTypeParams = showType;
                }
                else
                {
                    ShowFEMeshTypeParams = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(feMeshParamsXml, "ShowAdvanced", out var showAdvanced))
                {
                    ShowFEMeshAdvancedParams = showAdvanced;
                }
                else
                {
                    ShowFEMeshAdvancedParams = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(feMeshParamsXml, "ShowExtrusion", out var showExtrusion))
                {
                    ShowFEMeshExtrusionParams = showExtrusion;
                }
                else
                {
                    ShowFEMeshExtrusionParams = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<bool>(feMeshParamsXml, "Show", out var showFeMeshParams))
                {
                    ShowFEMeshParams = showFeMeshParams;
                }
                else
                {
                    ShowFEMeshParams = false;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(feMeshParamsXml, "LineWidth", out var feMeshParamsLw))
                {
                    FEMeshParamsLineWidth = feMeshParamsLw;
                }
                if (SerializeHelper.TryLoadAttribProperty<float>(feMeshParamsXml, "PointSize",
                    out var feMeshParamsPtSize))
                {
                    FEMeshParamsPointSize = feMeshParamsPtSize;
                }
            }

            //Working plane
            WorkingPlane.DeserializeFrom(viewportSetElemXml);
        }
    }
}
