/*
 * Holds the settings shared by the application preferences and by a project, and moves them to and
 * from XML. A flag fixed at construction picks the role: in the preferences role the setters only
 * store values. In the project role they also run HaspHelper checks, copy values into the
 * CcSettings and CcGlobals statics, and raise static change events. Serialize writes a run of
 * sibling elements, and DeserializeFrom reads them back from the children of one element. Because
 * DeserializeFrom assigns through the same setters, loading a project copy also triggers those
 * checks, global updates and events. Boundary-condition lengths are saved in their own unit and
 * converted back to schema units on load.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Derived classes must supply SetDefault. The base class ValidatedObject provides the
    /// _propertyLabels and _rules collections that SetLabels and SetRules fill. ProjectSettings is
    /// the subclass the code casts to when the preferences flag is false.
    /// </summary>
    public  abstract class SharedSettingsObject : ValidatedObject
    {
        /// <summary>
        /// These events are static, so a handler attached once hears changes from every instance.
        /// The events raised in this class pass the changed instance as sender and null as the
        /// event arguments.
        /// </summary>
        public static EventHandler ProjectModeChanged;
        public static EventHandler ProjectNameChanged;
        public static EventHandler AnalysisTypeChanged;
        public static EventHandler SpaceTypeChanged;
        public static EventHandler UnitsBaseSystemChanged;
        public static EventHandler IsInvetedZAxisChanged;

        /// <summary>
        /// Set once in the constructor. When true, setters skip licence checks, global pushes and
        /// most events, and serialization uses the "Application" element and its preference-only
        /// attributes. When false, the object acts as project settings.
        /// </summary>
        private bool _isUserPreferences;
        protected AnalysisType   _analysisType ;//全局设置字段

        #region AMIT00000308
        protected SpaceType _spaceType;//全局设置字段
        #endregion

        /// <summary>
        /// Kept as a free string. IsImperialSystem tests it by prefix, and its setter rescales
        /// length-based values.
        /// </summary>
        private string _unitsBaseSystem;
        private string _projectName;
        private double _angleTolerance;
        private double _coordinateTolerance;
        private double _planarityTolerance;
        private double _zeroTolerance;
        private double _roundingErrorTolerance;
        private string _inpCoordinatesFormat;
        private string _viewCoordinatesFormat;
        private CcOutlineMode _outlineMode;
        private double _outlineOffset;
        private double _outlineRatio;
        private bool _isInvertedZAxis;
        private CcProfilesRadiuses _profileRadius;

        /// <summary>
        /// Derived classes fill in default values here; the meaning of the initialize flag is
        /// decided by the overrides.
        /// </summary>
        public abstract void SetDefault(bool initialize);
        /// <summary>
        /// The flag is assigned before SetLabels and SetRules run, because SetRules reads it to
        /// decide whether the printer rules are added; swapping the order would make every instance
        /// look like project settings at that point.
        /// </summary>
        public SharedSettingsObject(bool isUserPreferences)
        {
            _isUserPreferences = isUserPreferences;
            SetLabels();
            SetRules();
        }
        #region Application

        public ApplicationStartMode ApplicationStartMode { get; set; }

        public LanguageType LanguageType { get; set; }
        
        
        /// <summary>
        /// Equal values are ignored. A project copy accepts a new value only after
        /// HaspHelper.CheckAnalysisTypeAndReportError returns true, and only then raises
        /// AnalysisTypeChanged; a preferences copy stores any value without a check or event.
        /// </summary>
        public AnalysisType AnalysisType
        {
            get { return _analysisType; }
            set
            {
                if (_analysisType != value)
                {
                    if(!_isUserPreferences)
                    {

                        // On a failed check the setter returns early, so the old analysis type
                        // stays in place and no event is raised; callers cannot tell from the
                        // property alone that the assignment was refused.
                        if (!HaspHelper.CheckAnalysisTypeAndReportError(value))
                           return;
                        
                       
                            _analysisType = value;
                            AnalysisTypeChanged?.Invoke(this, null);
                        
                    }
                    else
                    {
                        _analysisType = value;
                    }
                }
            }
        }
        #region AMIT00000308
        /// <summary>
        /// Same gate as AnalysisType, but an accepted project value is also mapped onto
        /// CcGlobals.SpaceMode. The event is raised before that mapping, so a SpaceTypeChanged
        /// handler that reads CcGlobals.SpaceMode still sees the previous mode.
        /// </summary>
        public SpaceType SpaceType
        {
            get { return _spaceType; }
            set
            {
                if (_spaceType != value)
                {
                    if(!_isUserPreferences)
                    {
                        if (!HaspHelper.CheckSpaceTypeAndReportError(value))
                            return;
                        
                            _spaceType = value;
                            SpaceTypeChanged?.Invoke(this, null);

                            // Only the three listed space types have a mapping; any other
                            // SpaceType value leaves CcGlobals.SpaceMode as it was.
                            switch (value)
                            {
                                case SpaceType.Atena3D:
                                    CcGlobals.SpaceMode = CcSpaceMode.Space3D;
                                    break;

                                case SpaceType.Atena2D:
                                    CcGlobals.SpaceMode = CcSpaceMode.Space2D;
                                    break;

                                case SpaceType.Axisymmetric:
                                    CcGlobals.SpaceMode = CcSpaceMode.Axisymmetric;
                                    break;
                            }
                        
                        
                    }
                    else
                    {
                        _spaceType = value;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Changing the base system rescales the stored length values so they keep the same
        /// physical size. For example, if the old system's default length unit were metres and the
        /// new one millimetres, a coordinate tolerance of 0.001 would become 1. Unlike most setters
        /// here, the event fires for preferences and project copies alike.
        /// </summary>
        public string UnitsBaseSystem
        {
            get { return _unitsBaseSystem; }
            set
            {
                if (_unitsBaseSystem != value)
                {
                    // The old name must be captured before the field is overwritten, since both
                    // the old and the new default length units are needed for the conversion.
                    string oldBaseLenthUnits= _unitsBaseSystem;
                    _unitsBaseSystem = value;
                    string oldDefaultUnits = UnitsConverter.GetDefaultUnitsFor("LENGTH", oldBaseLenthUnits);
                    string newDefaultUnits = UnitsConverter.GetDefaultUnitsFor("LENGTH", _unitsBaseSystem);
                    // Going through the CoordinateTolerance and PlanarityTolerance properties
                    // rather than the fields means a project copy also pushes the rescaled values
                    // into CcSettings. The event below fires only after all three values are
                    // converted.
                    CoordinateTolerance = UnitsConverter.Convert("LENGTH", oldDefaultUnits, newDefaultUnits, CoordinateTolerance);
                    PlanarityTolerance = UnitsConverter.Convert("LENGTH", oldDefaultUnits, newDefaultUnits, PlanarityTolerance);
                    CollapsingPointDiameter = UnitsConverter.Convert("LENGTH", oldDefaultUnits, newDefaultUnits, CollapsingPointDiameter);
                    UnitsBaseSystemChanged?.Invoke(this, null);
                }
            }
        }
        
        /// <summary>
        /// Null gives false. Otherwise this is a case-sensitive prefix test, so any base-system
        /// name that begins with "Imperial" counts as imperial.
        /// </summary>
        public bool IsImperialSystem
        {
            get
            {
                return this.UnitsBaseSystem != null && this.UnitsBaseSystem.StartsWith("Imperial");
            }
        }

        /// <summary>
        /// The name is stored for both roles, but ProjectNameChanged is raised only for a project
        /// copy.
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (_projectName != value)
                {
                    _projectName = value;
                    if(!_isUserPreferences)
                        ProjectNameChanged?.Invoke(this, null);
                }
            }
        }

        public string ProjectDirectoryPath { get; set; }

        public bool SaveScriptHistory { get; set; }

        #region AutoSave
        public bool AutoSaveEnabled { get; set; }

        /// <summary>
        /// Minutes and seconds are stored and serialized as two independent values; nothing in this
        /// class combines them into a single interval.
        /// </summary>
        public int AutoSaveIntervalSeconds { get; set; }

        public int AutoSaveIntervalMinutes { get; set; }

        public int AutoSaveSnapshotsCount { get; set; }

        public bool AutoSaveSendReport { get; set; }
        #endregion
        #endregion

        #region Tollerances
        /// <summary>
        /// The tolerance setters below share one pattern: an exact double comparison, then a store,
        /// and for project copies a push into the matching CcSettings static. Assigning the value
        /// already held here does nothing, so CcSettings is not rewritten in that case.
        /// </summary>
        public double AngleTolerance
        {
            get { return _angleTolerance; }
            set
            {
                if (_angleTolerance != value)
                {
                    _angleTolerance = value;
                    if(!_isUserPreferences)
                        CcSettings.AngleTolerance = value;
                }
            }
        }

        /// <summary>
        /// Besides direct assignment, this value is rewritten by the UnitsBaseSystem setter
        /// whenever the base system changes.
        /// </summary>
        public double CoordinateTolerance
        {
            get { return _coordinateTolerance; }
            set
            {
                if (_coordinateTolerance != value)
                {
                    _coordinateTolerance = value;
                    if(!_isUserPreferences)
                        CcSettings.CoordinateTolerance = value;
                }
            }
        }

        public double PlanarityTolerance
        {
            get { return _planarityTolerance; }
            set
            {
                if (_planarityTolerance != value)
                {
                    _planarityTolerance = value;
                    if(!_isUserPreferences)
                        CcSettings.PlanarityTolerance = value;
                }
            }
        }

        public double ZeroTolerance
        {
            get { return _zeroTolerance; }
            set
            {
                if (_zeroTolerance != value)
                {
                    _zeroTolerance = value;
                    if(!_isUserPreferences)
                        CcSettings.ZeroTolerance = value;
                }
            }
        }

        public double RoundingErrorTolerance
        {
            get { return _roundingErrorTolerance; }
            set
            {
                if (_roundingErrorTolerance != value)
                {
                    _roundingErrorTolerance = value;
                    if(!_isUserPreferences)
                        CcSettings.RoundingErrorTolerance = value;
                }
            }
        }
        #endregion


        #region Modeling
        public SmoothingQuality SmoothingQuality { get; set; }

        public int PointSizeUnderCursor { get; set; }

        /// <summary>
        /// Preferences serialization and loading call into this object without a null check, so a
        /// preferences copy needs it assigned before Serialize or DeserializeFrom runs.
        /// </summary>
        public ViewportSettings ViewportSettings { get; set; }
        /// <summary>
        /// Like ViewportSettings, a preferences copy must have this assigned before serialization
        /// runs, because it is dereferenced directly.
        /// </summary>
        public Printer3dSettings Printer3dSettings { get; set; }

        public bool IsSoftwareRendering { get; set; }

        public SelectionMethod SelectionMethod { get; set; }

        public SnapTypes SnapType { get; set; }

        public int SnapLength { get; set; }

        public int SelectionSizeUnderCursor { get; set; }

        /// <summary>
        /// A plain auto-property, yet it is rescaled by the UnitsBaseSystem setter together with
        /// the tolerances, since it is treated as a length.
        /// </summary>
        public double CollapsingPointDiameter { get; set; }

        public int RoundCursorCoordinatesToDecimalsCount { get; set; }

        #region Coordinates and Values
        /// <summary>
        /// For project copies the format is mirrored into CcGlobals.InpCoordinatesFormat.
        /// InpValuesFormat below has no such mirror and is only stored.
        /// </summary>
        public string InpCoordinatesFormat
        {
            get { return _inpCoordinatesFormat; }

            set
            {
                if (_inpCoordinatesFormat != value)
                {
                    _inpCoordinatesFormat = value;
                    if(!_isUserPreferences)
                        CcGlobals.InpCoordinatesFormat = value;
                }
            }
        }
        public string InpValuesFormat { get; set; }

        /// <summary>
        /// Mirrored into CcGlobals.ViewCoordinatesFormat for project copies. ViewValuesFormat is
        /// only stored.
        /// </summary>
        public string ViewCoordinatesFormat
        {
            get { return _viewCoordinatesFormat; }
            set
            {
                if (_viewCoordinatesFormat != value)
                {
                    _viewCoordinatesFormat = value;
                    if(!_isUserPreferences)
                        CcGlobals.ViewCoordinatesFormat = value;
                }
            }
        }
        public string ViewValuesFormat { get; set; }

        #region Outline
        /// <summary>
        /// The three outline values are mirrored into CcSettings for project copies, each on its
        /// own change check.
        /// </summary>
        public CcOutlineMode OutlineMode
        {
            get { return _outlineMode; }
            set
            {
                if (_outlineMode != value)
                {
                    _outlineMode = value;
                    if(!_isUserPreferences)
                        CcSettings.OutlineMode = value;
                }
            }
        }
        public double OutlineOffset
        {
            get { return _outlineOffset; }
            set
            {
                if (_outlineOffset != value)
                {
                    _outlineOffset = value;
                    if(!_isUserPreferences)
                        CcSettings.OutlineOffset = value;
                }
            }
        }
        public double OutlineRatio
        {
            get { return _outlineRatio; }
            set
            {
                if (_outlineRatio != value)
                {
                    _outlineRatio = value;
                    if(!_isUserPreferences)
                        CcSettings.OutlineRatio = value;
                }
            }
        }

        #endregion
        #endregion

        public bool IsZoomInByForwardMouseWheeling { get; set; }

        /// <summary>
        /// For a project copy, CcSettings.IsZAxisInverted is updated before IsInvetedZAxisChanged
        /// fires, so handlers already see the new axis direction in CcSettings.
        /// </summary>
        public bool IsInvertedZAxis
        {
            get { return _isInvertedZAxis; }
            set
            {
                if (_isInvertedZAxis != value)
                {
                    _isInvertedZAxis = value;
                    if (!_isUserPreferences)
                    {
                        CcSettings.IsZAxisInverted = value;
                        IsInvetedZAxisChanged?.Invoke(this, null);
                    }
                }
            }
        }
        public bool AutoSwitchToNextPhaseWhenGeometryIsSelected { get; set; }

        #region UndoRedo
        public bool EnabledUndoRedo { get; set; }

        public int UndoRedoMaxItemsCount { get; set; }
        #endregion
        #endregion

        #region AMIT00000064 Boundary Conditions

        #region AM - Contact
        /// <summary>
        /// The four values in each contact group are kept in schema units in memory. The matching
        /// unit string is used to convert them to user units when saving and back to schema units
        /// when loading.
        /// </summary>
        public double AmFixedContactsDistance { get; set; }
        public double AmFixedContactsRadius { get; set; }
        public double AmFixedContactsOutsideElement { get; set; }
        public string AmFixedContactsUnit { get; set; }
        #endregion

        #region AM - 1D2DContact
        public double AmFixed1d2dContactsDistance { get; set; }
        public double AmFixed1d2dContactsRadius { get; set; }
        public double AmFixed1d2dContactsOutsideElement { get; set; }
        public string AmFixed1d2dContactsUnit { get; set; }
        #endregion

        #endregion

        public bool IncludeLowerGeometryToLayer { get; set; }

        public bool IncludeHigherGeometryToLayer { get; set; }

        #region AMIT00000291
        /// <summary>
        /// This gate uses a type test instead of the preferences flag. Only an instance that is a
        /// ProjectSettings pushes the value into CcSettings.ProfilesRadiuses.
        /// </summary>
        public CcProfilesRadiuses ProfileRadius
        {
            get { return _profileRadius; }

            set
            {
                if (_profileRadius != value)
                {
                    _profileRadius = value;
                    if (this is ProjectSettings)
                    {
                        CcSettings.ProfilesRadiuses = value;
                    }
                }
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Writes several sibling elements rather than one root, so it has to be called inside an
        /// element the caller has open; DeserializeFrom reads the same elements as children of the
        /// element it receives. The order is Application or Project, then AutoSave, Modelling,
        /// Tolerances, Snaps, UndoRedo, TextFormats, BoundaryConditions and Import, followed by
        /// viewport and printer data for preferences.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            // The element name is the only marker of the role in the output. DeserializeFrom
            // accepts either name.
            var application = _isUserPreferences ? "Application" : "Project";
            writer.WriteStartElement(application);
            if (_isUserPreferences)
            {
                // Start mode, language, project name and project directory are written only for
                // preferences. A project file does not record its own name or path here.
                writer.WriteAttributeString("StartMode", ApplicationStartMode.ToString());
                writer.WriteAttributeString("LanguageType", LanguageType.ToString());
                writer.WriteAttributeString("ProjectName", ProjectName);
                writer.WriteAttributeString("ProjectDirectoryPath", ProjectDirectoryPath);
            }

            #region AMIT00000308
            // Space type, units base system, analysis type and script history are written for both
            // roles.
            writer.WriteAttributeString("SpaceType", SpaceType.ToString());
            #endregion

            writer.WriteAttributeString("UnitsBaseSystem", UnitsBaseSystem); //X: Imperial+IN
            writer.WriteAttributeString("AnalysisType", AnalysisType.ToString());
            writer.WriteAttributeString("SaveScriptHistory", SaveScriptHistory.ToString());
            if (_isUserPreferences)
            {
                // These two flags are written only for preferences, although DeserializeFrom reads
                // them from either element.
                writer.WriteAttributeString("IncludeLowerGeometryToLayer", IncludeLowerGeometryToLayer.ToString());
                writer.WriteAttributeString("IncludeHigherGeometryToLayer", IncludeHigherGeometryToLayer.ToString());
            }


            writer.WriteEndElement();

            #region AMIT00000068
            writer.WriteStartElement("AutoSave");
            writer.WriteAttributeString("IsEnabled", AutoSaveEnabled.ToString());
            writer.WriteAttributeString("IntervalMinutes", AutoSaveIntervalMinutes.ToString());
            writer.WriteAttributeString("IntervalSeconds", AutoSaveIntervalSeconds.ToString());
            writer.WriteAttributeString("SnapshotsCount", AutoSaveSnapshotsCount.ToString());
            writer.WriteAttributeString("SendReport", AutoSaveSendReport.ToString());
            writer.WriteEndElement();
            #endregion
            writer.WriteStartElement("Modelling");
            // Doubles go through ToInvariantString so the decimal separator does not depend on the
            // current culture and the file reads back the same on any machine. Enums and bools use
            // ToString, giving their names or True and False.
            writer.WriteAttributeString("CollapsingPointDiameter", CollapsingPointDiameter.ToInvariantString());
            writer.WriteAttributeString("IsZoomInByForwardMouseWheeling", IsZoomInByForwardMouseWheeling.ToString());
            writer.WriteAttributeString("IsInvertedZAxis", IsInvertedZAxis.ToString());
            writer.WriteAttributeString("SmoothingQuality", SmoothingQuality.ToString());
            writer.WriteAttributeString("PointSizeUnderCursor", PointSizeUnderCursor.ToString());
            writer.WriteAttributeString("SelectionSizeUnderCursor", SelectionSizeUnderCursor.ToString());
            #region AMIT00000063
            writer.WriteAttributeString("OutlineMode", OutlineMode.ToString());
            writer.WriteAttributeString("OutlineOffset", OutlineOffset.ToInvariantString());
            writer.WriteAttributeString("OutlineRatio", OutlineRatio.ToInvariantString());
            #endregion
            writer.WriteAttributeString("AutoSwitchToNextPhaseWhenGeometryIsSelected", AutoSwitchToNextPhaseWhenGeometryIsSelected.ToString());
            writer.WriteAttributeString("SelectionMethod", SelectionMethod.ToString());
            if (_isUserPreferences)
            {
                // Software rendering belongs to the preferences file only; a project file never
                // carries it.
                writer.WriteAttributeString("IsSoftwareRendering", IsSoftwareRendering.ToString());
            }
            writer.WriteEndElement();
            #region AMIT00000058
            writer.WriteStartElement("Tolerances");
            writer.WriteAttributeString("AngleTolerance", AngleTolerance.ToInvariantString());
            writer.WriteAttributeString("CoordinateTolerance", CoordinateTolerance.ToInvariantString());
            writer.WriteAttributeString("PlanarityTolerance", PlanarityTolerance.ToInvariantString());
            writer.WriteAttributeString("ZeroTolerance", ZeroTolerance.ToInvariantString());
            writer.WriteAttributeString("RoundingErrorTolerance", RoundingErrorTolerance.ToInvariantString());
            writer.WriteEndElement();

            #endregion
            writer.WriteStartElement("Snaps");
            writer.WriteAttributeString("Type", SnapType.ToString());
            // The attribute name, spelling included, is what DeserializeFrom looks for, so both
            // sides must change together.
            writer.WriteAttributeString("PixelsArroundCursor", SnapLength.ToInvariantString());
            writer.WriteEndElement();

            writer.WriteStartElement("UndoRedo");
            writer.WriteAttributeString("Enabled", EnabledUndoRedo.ToString());
            writer.WriteAttributeString("MaxItemsCount", UndoRedoMaxItemsCount.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("TextFormats");
            writer.WriteAttributeString("RoundCursorCoordinatesToDecimalsCount", RoundCursorCoordinatesToDecimalsCount.ToString());
            writer.WriteAttributeString("ViewCoordinatesFormat", ViewCoordinatesFormat);
            writer.WriteAttributeString("ViewValuesFormat", ViewValuesFormat);
            writer.WriteAttributeString("InpCoordinatesFormat", InpCoordinatesFormat);
            writer.WriteAttributeString("InpValuesFormat", InpValuesFormat);
            writer.WriteEndElement();

            writer.WriteStartElement("BoundaryConditions");
            writer.WriteAttributeString("FixedContactsDistance", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsDistance).ToInvariantString());//!: Store the valiue in user units
            writer.WriteAttributeString("FixedContactsRadius", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsRadius).ToInvariantString());//!: Store the valiue in user units
            writer.WriteAttributeString("FixedContactsOutsideElement", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsOutsideElement).ToInvariantString());//!: Store the valiue in user units
            // Each unit is written next to its values so that loading can convert them back.
            // DeserializeFrom reads the unit before the values for exactly that reason.
            writer.WriteAttributeString("FixedContactsUnit", AmFixedContactsUnit);
            writer.WriteAttributeString("Fixed1d2dContactsDistance", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsDistance).ToInvariantString());//!: Store the valiue in user units
            writer.WriteAttributeString("Fixed1d2dContactsRadius", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsRadius).ToInvariantString());//!: Store the valiue in user units
            writer.WriteAttributeString("Fixed1d2dContactsOutsideElement", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsOutsideElement).ToInvariantString());//!: Store the valiue in user units
            writer.WriteAttributeString("Fixed1d2dContactsUnit", AmFixed1d2dContactsUnit);

            // Per-contact entries live on ProjectSettings and are written as children of
            // BoundaryConditions. A null list writes no children, and each entry's lengths use the
            // unit of its group.
            if (!_isUserPreferences)
            {
                ProjectSettings ps = this as ProjectSettings;
                if (ps.AmFixedContactNames != null)
                {
                    foreach (AmFixedContactName fixedContactName in ps.AmFixedContactNames)
                    {
                        writer.WriteStartElement("FixedContact");
                        writer.WriteAttributeString("Name", fixedContactName.Name);
                        writer.WriteAttributeString("OnlyNearestNode", fixedContactName.OnlyNearestNode.ToString());
                        writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.Distance).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteAttributeString("Radius", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.Radius).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteAttributeString("OutsideElement", UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.OutsideElement).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteEndElement();
                    }
                }

                if (ps.AmFixed1d2dContactNames != null)
                {
                    foreach (AmFixed1d2dContactName fixed1d2dContactName in ps.AmFixed1d2dContactNames)
                    {
                        writer.WriteStartElement("Fixed1d2dContact");
                        writer.WriteAttributeString("Name", fixed1d2dContactName.Name);
                        writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixed1d2dContactName.Distance).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteAttributeString("Radius", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixed1d2dContactName.Radius).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteAttributeString("OutsideElement", UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixed1d2dContactName.OutsideElement).ToInvariantString());//!: Store the valiue in user units
                        writer.WriteEndElement();
                    }
                }
            }
            // Closed only after the per-contact children, so those entries stay nested inside
            // BoundaryConditions.
            writer.WriteEndElement(); //</BoundaryConditions>
            #region AMIT00000291

            // The profile radius sits two levels deep, in Import then IFC, and DeserializeFrom
            // follows the same path.
            writer.WriteStartElement("Import");

            writer.WriteStartElement("IFC");
            writer.WriteAttributeString("ProfileRadius", ProfileRadius.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();

            #endregion

            // ViewportSettings receives the writer as is, while printer settings are wrapped here
            // in a Printer3dSettings element. This matches loading, where the viewport gets the
            // whole parent element and the printer settings get only that child.
            if (_isUserPreferences)
            {
                ViewportSettings.Serialize(writer);

                writer.WriteStartElement("Printer3dSettings");
                Printer3dSettings.Serialize(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Every element and attribute is optional: a failed TryLoadAttribProperty leaves the
        /// current value untouched, so defaults set beforehand survive for anything missing. Values
        /// are assigned through the properties, so for a project copy the licence checks, global
        /// pushes, undo resizing and change events all run during loading.
        /// </summary>
        public virtual void DeserializeFrom(XElement element)
        {
            // If both elements exist, Application is used and Project is ignored.
            XElement setting = element.Element("Application") ?? element.Element("Project");

            if (setting != null)
            {
                if (SerializeHelper.TryLoadAttribProperty(setting, "StartMode", out ApplicationStartMode startMode, false))
                    ApplicationStartMode = startMode;
                if (SerializeHelper.TryLoadAttribProperty(setting, "LanguageType", out LanguageType apptest, false))
                    LanguageType = apptest;
                AnalysisType analysis;

                if (SerializeHelper.TryLoadAttribProperty(setting, "AnalysisType", out analysis, false))
                {
                    // A stored analysis type is checked against ActiveState.AvailableAnalysisTypes
                    // before assignment. If it is not listed, an error is logged and the first
                    // available type is used. When that list is empty, FirstOrDefault gives the
                    // enum's default value. The setter then still applies its own HaspHelper check
                    // for project copies.
                    if (ActiveState.AvailableAnalysisTypes.Contains(analysis))
                    {
                        AnalysisType = analysis;
                    }
                    else
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Analysis type {0} is unavailable for a current licence.", analysis.ToString()));
                        AnalysisType = ActiveState.AvailableAnalysisTypes.FirstOrDefault();
                    }
                }

                string str;

                // Read from either element, even though Serialize writes the name and directory
                // only for preferences.
                if (SerializeHelper.TryLoadAttribProperty(setting, "ProjectName", out str,false))
                    ProjectName = str;

                if (SerializeHelper.TryLoadAttribProperty(setting, "ProjectDirectoryPath", out str, false))
                    ProjectDirectoryPath = str;

                #region AMIT00000308
                SpaceType spaceType;
                if (SerializeHelper.TryLoadAttribProperty<SpaceType>(setting, "SpaceType", out spaceType, false))
                {
                    // Same fallback as analysis type. A listed or substituted value then passes
                    // through the SpaceType setter, which updates CcGlobals.SpaceMode for project
                    // copies.
                    if (ActiveState.AvailableSpaceTypes.Contains(spaceType))
                    {
                        SpaceType = spaceType;
                    }
                    else
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Space type {0} is unavailable for a current licence.", spaceType.ToString()));
                        SpaceType = ActiveState.AvailableSpaceTypes.FirstOrDefault();
                    }
                }
                #endregion
                // The base system is loaded before the Tolerances element. Its setter rescales the
                // current tolerances, and the tolerances read later then overwrite them with the
                // file's values, which are already in the new system. Reading tolerances first
                // would get them rescaled a second time.
                if (SerializeHelper.TryLoadAttribProperty(setting, "UnitsBaseSystem", out str, false))
                    UnitsBaseSystem = UnitsConverter.GetNewUnitBaseSystem(str); //X: Imperial+IN

                bool bRes;
                if (SerializeHelper.TryLoadAttribProperty(setting, "SaveScriptHistory", out bRes, false))
                    SaveScriptHistory = bRes;

                // Both layer flags are accepted from the project element too, even though
                // Serialize writes them there only for preferences.
                if (SerializeHelper.TryLoadAttribProperty(setting, "IncludeLowerGeometryToLayer", out bRes, false))
                    IncludeLowerGeometryToLayer = bRes;

                if (SerializeHelper.TryLoadAttribProperty(setting, "IncludeHigherGeometryToLayer", out bRes, false))
                    IncludeHigherGeometryToLayer = bRes;
            }

            #region AMIT00000068
            // Each AutoSave attribute is loaded on its own; a missing one keeps its current value.
            var nodeAutoSave = element.Element("AutoSave");

            if (nodeAutoSave != null)
            {
                bool value;
                if (SerializeHelper.TryLoadAttribProperty(nodeAutoSave, "IsEnabled", out value, false))
                    AutoSaveEnabled = value;

                int intValue;
                if (SerializeHelper.TryLoadAttribProperty(nodeAutoSave, "IntervalMinutes", out intValue, false))
                    AutoSaveIntervalMinutes = intValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeAutoSave, "IntervalSeconds", out intValue, false))
                    AutoSaveIntervalSeconds = intValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeAutoSave, "SnapshotsCount", out intValue, false))
                    AutoSaveSnapshotsCount = intValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeAutoSave, "SendReport", out value, false))
                    AutoSaveSendReport = value;
            }
            #endregion


            #region Modelling
            // CollapsingPointDiameter is read here, after the base system, so the stored value is
            // taken as is and not rescaled.
            var nodeModelling = element.Element("Modelling");
            if (nodeModelling != null)
            {
                double dCollapsingPtDiam;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "CollapsingPointDiameter", out dCollapsingPtDiam, false))
                    CollapsingPointDiameter = dCollapsingPtDiam;

                bool isZoomInForwardMouseWheel;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "IsZoomInByForwardMouseWheeling", out isZoomInForwardMouseWheel, false))
                    IsZoomInByForwardMouseWheeling = isZoomInForwardMouseWheel;

                bool isInvertedZAxis;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "IsInvertedZAxis", out isInvertedZAxis, false))
                    IsInvertedZAxis = isInvertedZAxis;

                SmoothingQuality nqType;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "SmoothingQuality", out nqType, false))
                    SmoothingQuality = nqType;

                int nPointSizeUnderCursor;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "PointSizeUnderCursor", out nPointSizeUnderCursor, false))
                    PointSizeUnderCursor = nPointSizeUnderCursor;

                int nSelectionSizeUnderCursor;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "SelectionSizeUnderCursor", out nSelectionSizeUnderCursor, false))
                    SelectionSizeUnderCursor = nSelectionSizeUnderCursor;

                #region AMIT00000063
                CcOutlineMode emode;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "OutlineMode", out emode, false))
                    OutlineMode = emode;

                double doutlineOffset;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "OutlineOffset", out doutlineOffset, false))
                    OutlineOffset = doutlineOffset;

                double doutlineRatio;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "OutlineRatio", out doutlineRatio, false))
                    OutlineRatio = doutlineRatio;
                #endregion

                bool autoSwitchToNextPhaseWhenGeometryIsSelected;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "AutoSwitchToNextPhaseWhenGeometryIsSelected", out autoSwitchToNextPhaseWhenGeometryIsSelected, false))
                    AutoSwitchToNextPhaseWhenGeometryIsSelected = autoSwitchToNextPhaseWhenGeometryIsSelected;

                SelectionMethod selmetod;
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "SelectionMethod", out selmetod, false))
                    SelectionMethod = selmetod;

                bool bRes;
                // Read for both roles, even though only preferences files contain this attribute.
                if (SerializeHelper.TryLoadAttribProperty(nodeModelling, "IsSoftwareRendering", out bRes, false))
                    IsSoftwareRendering = bRes;
            }
            #endregion

            #region UndoRedo
            // The stack size is applied before Enabled is read, and only when MaxItemsCount is
            // present.
            var nodeUndoRedo = element.Element("UndoRedo");
            if (nodeUndoRedo != null)
            {
                int maxItemsCount;
                if (SerializeHelper.TryLoadAttribProperty(nodeUndoRedo, "MaxItemsCount", out maxItemsCount, false))
                {
                    UndoRedoMaxItemsCount = maxItemsCount;
                    // Only project copies resize the shared undo/redo stacks, and only for a
                    // positive count. A zero or negative count is still stored in the property but
                    // leaves the stacks as they are.
                    if (!_isUserPreferences && UndoRedoMaxItemsCount > 0)
                        UndoRedo.Instance.ResizeUndoRedoStacks(UndoRedoMaxItemsCount);
                }

                bool enableUndoRedo;
                if (SerializeHelper.TryLoadAttribProperty(nodeUndoRedo, "Enabled", out enableUndoRedo, false))
                    EnabledUndoRedo = enableUndoRedo;
            }
            #endregion
            #region User Tolerance           
            // Each tolerance assignment goes through its setter, so a project copy pushes every
            // loaded value into CcSettings.
            var nodeTolerances = element.Element("Tolerances");
            if (nodeTolerances != null)
            {
                double dValue;
                if (SerializeHelper.TryLoadAttribProperty(nodeTolerances, "ZeroTolerance", out dValue, false))
                    ZeroTolerance = dValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeTolerances, "RoundingErrorTolerance", out dValue, false))
                    RoundingErrorTolerance = dValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeTolerances, "PlanarityTolerance", out dValue, false))
                    PlanarityTolerance = dValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeTolerances, "CoordinateTolerance", out dValue, false))
                    CoordinateTolerance = dValue;

                if (SerializeHelper.TryLoadAttribProperty(nodeTolerances, "AngleTolerance", out dValue, false))
                    AngleTolerance = dValue;
            }
            #endregion

            #region Snaps
            // The pixel count is stored under "PixelsArroundCursor" and mapped to SnapLength.
            var nodeSnaps = element.Element("Snaps");
            if (nodeSnaps != null)
            {
                SnapTypes snapTypes;
                if (SerializeHelper.TryLoadAttribProperty(nodeSnaps, "Type", out snapTypes, false))
                    SnapType = snapTypes;

                int intValue;
                if (SerializeHelper.TryLoadAttribProperty(nodeSnaps, "PixelsArroundCursor", out intValue, false))
                    SnapLength = intValue;
            }
            #endregion

            // The two coordinate formats go through setters that mirror them into CcGlobals for
            // project copies; the two value formats are only stored.
            var nodeTextFormats = element.Element("TextFormats");
            if (nodeTextFormats != null)
            {
                int intValue;
                if (SerializeHelper.TryLoadAttribProperty(nodeTextFormats, "RoundCursorCoordinatesToDecimalsCount", out intValue, false))
                    RoundCursorCoordinatesToDecimalsCount = intValue;

                string str;
                if (SerializeHelper.TryLoadAttribProperty(nodeTextFormats, "ViewCoordinatesFormat", out str, false))
                    ViewCoordinatesFormat = str;

                if (SerializeHelper.TryLoadAttribProperty(nodeTextFormats, "ViewValuesFormat", out str, false))
                    ViewValuesFormat = str;

                if (SerializeHelper.TryLoadAttribProperty(nodeTextFormats, "InpCoordinatesFormat", out str, false))
                    InpCoordinatesFormat = str;

                if (SerializeHelper.TryLoadAttribProperty(nodeTextFormats, "InpValuesFormat", out str, false))
                    InpValuesFormat = str;
            }

            #region FixedEnd

            XElement bc = element.Element("BoundaryConditions");
            if (bc != null)//!: The value is read in user units, conver to the schema units after reading the BC values
            {
                string strValue;
                // Two attribute names are accepted for the unit. When both are present,
                // FixedContactsUnit, read next, wins. Serialize writes only FixedContactsUnit.
                if (SerializeHelper.TryLoadAttribProperty(bc, "FixedContactsDistanceUnit", out strValue, false))
                    AmFixedContactsUnit = strValue;

                //!: Loading the unit
                if (SerializeHelper.TryLoadAttribProperty(bc, "FixedContactsUnit", out strValue, false))
                    AmFixedContactsUnit = strValue;

                //!: Loading the values and converting them back from user units to schema units.
                double dExpValue;
                // The unit has to be settled before the values, because each value is converted
                // with it. If neither unit attribute exists, the unit already held is used.
                if (SerializeHelper.TryLoadAttribProperty(bc, "FixedContactsDistance", out dExpValue, false))
                    AmFixedContactsDistance = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, dExpValue);

                if (SerializeHelper.TryLoadAttribProperty(bc, "FixedContactsRadius", out dExpValue, false))
                    AmFixedContactsRadius = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, dExpValue);

                if (SerializeHelper.TryLoadAttribProperty(bc, "FixedContactsOutsideElement", out dExpValue, false))
                    AmFixedContactsOutsideElement = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, dExpValue);

                // The 1D-2D group follows the same unit rules as the group above, with its own
                // pair of unit attribute names.
                if (SerializeHelper.TryLoadAttribProperty(bc, "Fixed1d2dContactsDistanceUnit", out strValue, false))
                    AmFixed1d2dContactsUnit = strValue;

                //!: Loading the unit
                if (SerializeHelper.TryLoadAttribProperty(bc, "Fixed1d2dContactsUnit", out strValue, false))
                    AmFixed1d2dContactsUnit = strValue;

                //!: Loading the values and converting them back from user units to schema units.
                if (SerializeHelper.TryLoadAttribProperty(bc, "Fixed1d2dContactsDistance", out dExpValue, false))
                    AmFixed1d2dContactsDistance = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, dExpValue);

                if (SerializeHelper.TryLoadAttribProperty(bc, "Fixed1d2dContactsRadius", out dExpValue, false))
                    AmFixed1d2dContactsRadius = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, dExpValue);

                if (SerializeHelper.TryLoadAttribProperty(bc, "Fixed1d2dContactsOutsideElement", out dExpValue, false))
                    AmFixed1d2dContactsOutsideElement = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, dExpValue);

                // For project copies both contact lists are replaced with new lists whenever a
                // BoundaryConditions element exists. Entries held before loading are discarded
                // even if the file has no contact children; without the element, the lists are
                // left as they were.
                if (!_isUserPreferences)
                {
                    ProjectSettings ps = this as ProjectSettings;
                    ps.AmFixedContactNames = new List<AmFixedContactName>();

                    IEnumerable<XElement> fixedContacts = bc.Elements("FixedContact");
                    foreach (XElement fixedContact in fixedContacts)
                    {
                        string fixEndName;
                        if (SerializeHelper.TryLoadAttribProperty(fixedContact, "Name", out fixEndName, false))
                        {
                            // Each contact starts from the group values just loaded, and any
                            // Distance, Radius or OutsideElement attribute on it then overrides
                            // that start value. A FixedContact without a Name is skipped entirely.
                            AmFixedContactName fixedContactName = new AmFixedContactName(fixEndName,
                                AmFixedContactsDistance, AmFixedContactsRadius, AmFixedContactsOutsideElement, AmFixedContactsUnit);

                            bool nearestNode;
                            if (SerializeHelper.TryLoadAttribProperty(fixedContact, "OnlyNearestNode", out nearestNode, false))
                                fixedContactName.OnlyNearestNode = nearestNode;

                            double expValue;
                            if (SerializeHelper.TryLoadAttribProperty(fixedContact, "Distance", out expValue, false))
                            {
                                // Per-contact lengths use the group unit AmFixedContactsUnit,
                                // matching Serialize; the unit passed to the constructor is not
                                // consulted for this conversion.
                                fixedContactName.Distance = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, expValue);
                            }

                            if (SerializeHelper.TryLoadAttribProperty(fixedContact, "Radius", out expValue, false))
                            {
                                fixedContactName.Radius = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, expValue);
                            }

                            if (SerializeHelper.TryLoadAttribProperty(fixedContact, "OutsideElement", out expValue, false))
                            {
                                fixedContactName.OutsideElement = UnitsConverter.ConvertToDefaultUnits(AmFixedContactsUnit, expValue);
                            }

                            ps.AmFixedContactNames.Add(fixedContactName);
                        }
                    }

                    // Handled like fixed contacts, but there is no OnlyNearestNode attribute, and
                    // entries without a Name are skipped.
                    ps.AmFixed1d2dContactNames = new List<AmFixed1d2dContactName>();

                    IEnumerable<XElement> fixed1d2dContacts = bc.Elements("Fixed1d2dContact");
                    foreach (XElement fixed1d2dContact in fixed1d2dContacts)
                    {
                        string fix1d2dEndName;
                        if (SerializeHelper.TryLoadAttribProperty(fixed1d2dContact, "Name", out fix1d2dEndName, false))
                        {
                            AmFixed1d2dContactName fixed1d2dContactName = new AmFixed1d2dContactName(fix1d2dEndName,
                                 AmFixed1d2dContactsDistance, AmFixed1d2dContactsRadius, AmFixed1d2dContactsOutsideElement, AmFixed1d2dContactsUnit);

                            double expValue;
                            if (SerializeHelper.TryLoadAttribProperty(fixed1d2dContact, "Distance", out expValue, false))
                            {
                                fixed1d2dContactName.Distance = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, expValue);
                            }

                            if (SerializeHelper.TryLoadAttribProperty(fixed1d2dContact, "Radius", out expValue, false))
                            {
                                fixed1d2dContactName.Radius = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, expValue);
                            }

                            if (SerializeHelper.TryLoadAttribProperty(fixed1d2dContact, "OutsideElement", out expValue, false))
                            {
                                fixed1d2dContactName.OutsideElement = UnitsConverter.ConvertToDefaultUnits(AmFixed1d2dContactsUnit, expValue);
                            }

                            ps.AmFixed1d2dContactNames.Add(fixed1d2dContactName);
                        }
                    }
                }
            }
            #endregion

            #region Import
            // A missing IFC child or ProfileRadius attribute leaves ProfileRadius unchanged. The
            // setter pushes the value into CcSettings only for ProjectSettings instances.
            var nodeImport = element.Element("Import");
            if (nodeImport != null)
            {
                var nodeIFC = nodeImport.Element("IFC");
                CcProfilesRadiuses radiuses;
                if (nodeIFC != null && SerializeHelper.TryLoadAttribProperty(nodeIFC, "ProfileRadius", out radiuses, false))
                    ProfileRadius = radiuses;
            }
            #endregion

            // Viewport data is read from the same parent element as the rest, while printer
            // settings are read only when their own child element exists.
            if (_isUserPreferences)
            {
                ViewportSettings.DeserializeFrom(element);

                var nodeRapidPrototyping = element.Element("Printer3dSettings");
                if (nodeRapidPrototyping != null)
                {
                    Printer3dSettings.DeserializeFrom(nodeRapidPrototyping);
                }
            }
        }
        #endregion


        /// <summary>
        /// Runs from the constructor and maps property names to display labels. Both contact groups
        /// share the Distance, Radius and OutsideElement label texts from Analysis.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels["AmFixedContactsDistance"] = Analysis.Distance; _propertyLabels["AmFixedContactsRadius"] = Analysis.Radius; _propertyLabels["AmFixedContactsOutsideElement"] = Analysis.OutsideElement;
            _propertyLabels["AmFixed1d2dContactsDistance"] = Analysis.Distance; _propertyLabels["AmFixed1d2dContactsRadius"] = Analysis.Radius; _propertyLabels["AmFixed1d2dContactsOutsideElement"] = Analysis.OutsideElement;
        }

        /// <summary>
        /// Also runs from the constructor. Every instance gets the common fixed-contact rules, and
        /// only preferences copies add the printer rules, which depends on the flag having been set
        /// before this call.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(ProjectSettingsConstants.CommonFixedContactsRules);

            if (_isUserPreferences)
            {
                _rules.Append(Printer3dConstants.Rules);
            }
        }
    }
}
