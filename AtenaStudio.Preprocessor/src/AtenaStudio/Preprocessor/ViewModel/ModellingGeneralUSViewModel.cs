/*
 * Backs a settings page for modelling and display options: navigation, selection size and method,
 * smoothing, outline mode, software rendering and phase switching. The constructor builds the
 * option lists, subscribes to units changes and copies the current values out of _settingsObject
 * through setupProperties. From then on the view edits only the local fields. ApplyChanges writes
 * them back between saveValues and writeScriptForChangedValues, and for project settings also
 * pushes the selection method to the live SelectionManager and sets NeedToUpdateRBOs when an
 * outline value differs. Dispose detaches the units handler taken in the constructor.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The editable properties hold a working copy of _settingsObject; nothing they receive reaches
    /// the settings until ApplyChanges runs.
    /// </summary>
    public class ModellingGeneralUSViewModel : SharedSettingsAbstractViewModel
    {
        #region public properties

        /// <summary>
        /// The edited value is compared with the stored one to drive
        /// SoftwareRenderingWarningVisibility, so the setter raises that property only when
        /// SetProperty reports a change.
        /// </summary>
        public bool IsSoftwareRendering
        {
            get => _isSoftwareRendering;
            set
            {
                if( SetProperty( ref _isSoftwareRendering, value, nameof( IsSoftwareRendering ) ) )
                    RaisePropertyChanged( () => SoftwareRenderingWarningVisibility );
            }
        }

        /// <summary>
        /// Visible while the edited value differs from the one stored in _settingsObject, for
        /// example stored false and ticked true; setupProperties copies the stored value in, so the
        /// warning starts collapsed.
        /// </summary>
        public Visibility SoftwareRenderingWarningVisibility
        {
            get
            {
                if( _isSoftwareRendering == _settingsObject.IsSoftwareRendering )
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public SelectionMethod SelectionMethod
        {
            get => _selectionMethod;
            set => SetProperty( ref _selectionMethod, value, nameof( SelectionMethod ) );
        }

        /// <summary>
        /// Filled in the constructor with every value of the enum.
        /// </summary>
        public SelectionMethod[] AvailableSelectionMethods { get; private set; }

        public bool IsInvertedZAxis
        {
            get => _isInvertedZAxis;
            set => SetProperty( ref _isInvertedZAxis, value, nameof( IsInvertedZAxis ) );
        }

        public double CollapsingPointDiameter
        {
            get => _collapsingPointDiameter;
            set => SetProperty( ref _collapsingPointDiameter, value, nameof( CollapsingPointDiameter ) );
        }

        public bool IsZoomInByForwardMouseWheeling
        {
            get => _isZoomInByForwardMouseWheeling;
            set => SetProperty( ref _isZoomInByForwardMouseWheeling, value, nameof( IsZoomInByForwardMouseWheeling ) );
        }

        public SmoothingQuality[] AvailableSmoothingQualities { get; private set; }

        /// <summary>
        /// Unit label for CollapsingPointDiameter, taken from the user preferences or the project
        /// units system, depending on which settings this page edits; if the default length unit
        /// returned is m, the label reads [m].
        /// </summary>
        public string DiameterUnit
        {
            get
            {
                if( IsUserPreferences )
                    return string.Format( "[{0}]", UnitsConverter.GetDefaultUnitsFor( "LENGTH", UserPreferences.Instance.UnitsBaseSystem ) );
                else
                    return string.Format( "[{0}]", UnitsConverter.GetDefaultUnitsFor( "LENGTH", ProjectSettings.Instance.UnitsBaseSystem ) );
            }
        }

        public SmoothingQuality SmoothingQuality
        {
            get => _smoothingQuality;
            set => SetProperty( ref _smoothingQuality, value, nameof( SmoothingQuality ) );
        }

        public int PointSizeUnderCursor
        {
            get => _pointSizeUnderCursor;
            set => SetProperty( ref _pointSizeUnderCursor, value, nameof( PointSizeUnderCursor ) );
        }

        public int SelectionSizeUnderCursor
        {
            get => _selectionSizeUnderCursor;
            set => SetProperty( ref _selectionSizeUnderCursor, value, nameof( SelectionSizeUnderCursor ) );
        }

        public CcOutlineMode[] AvailableOutlineModes { get; private set; }

        /// <summary>
        /// Shown only in Offset mode; together with OutlineRatioVisibility this makes at most one
        /// outline input visible, and any other mode hides both.
        /// </summary>
        public Visibility OutlineOffsetVisibility
        {
            get
            {
                if( OutlineMode != CcOutlineMode.Offset )
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility OutlineRatioVisibility
        {
            get
            {
                if( OutlineMode != CcOutlineMode.Ratio )
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Both visibilities depend on this value, so they are re-raised only when it actually
        /// changes.
        /// </summary>
        public CcOutlineMode OutlineMode
        {
            get => _outlineMode;
            set
            {
                if( SetProperty( ref _outlineMode, value, nameof( OutlineMode ) ) )
                {
                    RaisePropertyChanged( nameof( OutlineOffsetVisibility ), true );
                    RaisePropertyChanged( nameof( OutlineRatioVisibility ), true );
                }
            }
        }

        public double OutlineOffset
        {
            get => _outlineOffset;
            set
            {
                // Values below 1e-6, zero and negatives included, are raised to 1e-6 before
                // storing, so setting -3 leaves the getter returning 1e-6.
                double v = Math.Max( value, 1e-6 );
                SetProperty( ref _outlineOffset, v, nameof( OutlineOffset ) );
            }
        }

        public double OutlineRatio
        {
            get => _outlineRatio;
            set
            {
                // Same floor as OutlineOffset, so a ratio of zero or less is never stored.
                double v = Math.Max( value, 1e-6 );
                SetProperty( ref _outlineRatio, v, nameof( OutlineRatio ) );
            }
        }

        public bool AutoSwitchToNextPhaseWhenGeometryIsSelected
        {
            get => _autoSwitchToNextPhaseWhenGeometryIsSelected;
            set => SetProperty( ref _autoSwitchToNextPhaseWhenGeometryIsSelected, value, nameof( AutoSwitchToNextPhaseWhenGeometryIsSelected ) );
        }

        /// <summary>
        /// The constructor merges the stored size into this list, so that value can always be
        /// selected.
        /// </summary>
        public int[] AvailablePointSizesUnderCursor { get; private set; }

        public int[] AvailableSelectionSizesUnderCursor { get; private set; }

        #endregion public properties

        /// <summary>
        /// Copies the working values into _settingsObject; the outline values are written only
        /// after the rebuild check has compared them with the stored ones.
        /// </summary>
        public override void ApplyChanges()
        {
            string[] changedProperties = { nameof( IsZoomInByForwardMouseWheeling ), nameof( CollapsingPointDiameter ),
                nameof( SmoothingQuality ), nameof( PointSizeUnderCursor ), nameof( SelectionSizeUnderCursor ),
                nameof( OutlineMode ), nameof( OutlineOffset ), nameof( OutlineRatio ), nameof( AutoSwitchToNextPhaseWhenGeometryIsSelected ), 
                nameof(SelectionMethod), nameof(IsSoftwareRendering) };
            // Called before any write to _settingsObject, so the old values it captures predate
            // this apply; writeScriptForChangedValues later receives them with the same list.
            saveValues( changedProperties, out object[] oldValues );

            _settingsObject.IsInvertedZAxis = IsInvertedZAxis;
            _settingsObject.IsZoomInByForwardMouseWheeling = IsZoomInByForwardMouseWheeling;
            _settingsObject.CollapsingPointDiameter = CollapsingPointDiameter;
            _settingsObject.SmoothingQuality = SmoothingQuality;
            _settingsObject.PointSizeUnderCursor = PointSizeUnderCursor;
            _settingsObject.SelectionSizeUnderCursor = SelectionSizeUnderCursor;
            _settingsObject.SelectionMethod = SelectionMethod;
            _settingsObject.IsSoftwareRendering = IsSoftwareRendering;

            // Only project settings affect the open scene; for user preferences NeedToUpdateRBOs
            // is always false and the live SelectionManager is left alone.
            if( _settingsObject is ProjectSettings )
            {
                // This must run before the outline values are written below, because afterwards
                // the stored and edited values would be equal and the flag would always be false.
                NeedToUpdateRBOs = _settingsObject.OutlineMode != OutlineMode || _settingsObject.OutlineOffset != OutlineOffset || _settingsObject.OutlineRatio != OutlineRatio;

                Graphics.SelectionManager.Instance.SelectionMethod = SelectionMethod;
            }
            else
                NeedToUpdateRBOs = false;

            _settingsObject.OutlineMode = OutlineMode;
            _settingsObject.OutlineOffset = OutlineOffset;
            _settingsObject.OutlineRatio = OutlineRatio;
            _settingsObject.AutoSwitchToNextPhaseWhenGeometryIsSelected = AutoSwitchToNextPhaseWhenGeometryIsSelected;

            writeScriptForChangedValues( changedProperties, oldValues );
        }

        /// <summary>
        /// Assigns through the property setters, so the outline floor applies and change
        /// notifications fire for every value loaded.
        /// </summary>
        protected override void setupProperties()
        {
            IsInvertedZAxis = _settingsObject.IsInvertedZAxis;
            IsZoomInByForwardMouseWheeling = _settingsObject.IsZoomInByForwardMouseWheeling;
            CollapsingPointDiameter = _settingsObject.CollapsingPointDiameter;
            SmoothingQuality = _settingsObject.SmoothingQuality;
            PointSizeUnderCursor = _settingsObject.PointSizeUnderCursor;
            SelectionSizeUnderCursor = _settingsObject.SelectionSizeUnderCursor;
            SelectionMethod = _settingsObject.SelectionMethod;
            IsSoftwareRendering = _settingsObject.IsSoftwareRendering;

            OutlineMode = _settingsObject.OutlineMode;
            OutlineOffset = _settingsObject.OutlineOffset;
            OutlineRatio = _settingsObject.OutlineRatio;
            AutoSwitchToNextPhaseWhenGeometryIsSelected = _settingsObject.AutoSwitchToNextPhaseWhenGeometryIsSelected;
        }

        /// <summary>
        /// The option lists are built before setupProperties, so they already exist when the
        /// selected values are assigned.
        /// </summary>
        public ModellingGeneralUSViewModel( bool isUserPreferences )
			: base( isUserPreferences )
		{
            AvailableSmoothingQualities = HelperFunctions.GetValuesOfEnum<SmoothingQuality>();
            // Adding the stored size keeps a custom value selectable. A stored 6 gives
            // 1,2,3,4,5,6,7,8,10,15,20, while a stored 5 is dropped by Distinct as a duplicate and
            // the list stays as written.
            AvailablePointSizesUnderCursor = new int[] { 1, 2, 3, 4, 5, 7, 8, 10, 15, 20, _settingsObject.PointSizeUnderCursor }.Distinct().OrderBy( s => s ).ToArray();
            AvailableSelectionSizesUnderCursor = new int[] { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 30, _settingsObject.SelectionSizeUnderCursor }.Distinct().OrderBy( s => s ).ToArray();
            AvailableOutlineModes = HelperFunctions.GetValuesOfEnum<CcOutlineMode>();
            AvailableSelectionMethods = HelperFunctions.GetValuesOfEnum<SelectionMethod>();

            // Released again in Dispose.
            SharedSettingsObject.UnitsBaseSystemChanged += unitsBaseSystemChanged;

            setupProperties();
        }

        /// <summary>
        /// Reloads the diameter from _settingsObject, which discards any unsaved edit of it, and
        /// refreshes the unit label, which reads the units system on every get.
        /// </summary>
        private void unitsBaseSystemChanged( object sender, EventArgs e )
        {
            CollapsingPointDiameter = _settingsObject.CollapsingPointDiameter;
            RaisePropertyChanged( () => DiameterUnit );
        }

        protected override void Dispose( bool disposing )
        {
            // Detaches the handler so a disposed view model no longer reacts to units changes.
            SharedSettingsObject.UnitsBaseSystemChanged -= unitsBaseSystemChanged;

            base.Dispose( disposing );
        }

        private bool _isSoftwareRendering;
        private SelectionMethod _selectionMethod;
        private bool _isInvertedZAxis;
        private double _collapsingPointDiameter;
        private bool _isZoomInByForwardMouseWheeling;
        private SmoothingQuality _smoothingQuality;
        private int _pointSizeUnderCursor;
        private int _selectionSizeUnderCursor;
        private CcOutlineMode _outlineMode;
        private double _outlineOffset;
        private double _outlineRatio;
        private bool _autoSwitchToNextPhaseWhenGeometryIsSelected;
    }
}
