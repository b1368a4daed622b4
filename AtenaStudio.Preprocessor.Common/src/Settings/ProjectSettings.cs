/*
 * Holds the project settings in one shared instance whose starting values are copied from
 * UserPreferences.Instance. The static constructor creates that instance and calls
 * SetDefault(true), which copies every preference and sets CcGlobals.SpaceMode from the space
 * type. The lookup methods search the named fixed-contact lists by name and fall back to the
 * global contact values, converting the result either to user units or to input-file length units.
 * Serialize and DeserializeFrom wrap the base serialization in a UserSettings element that can
 * carry a Version attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Project settings initialized from the user preferences.
    /// </summary>    
    [ClassVersion(0.1)]
    public sealed class ProjectSettings : SharedSettingsObject
    {
        /// <summary>
        /// Gets the ProjectSettings instance.
        /// </summary>
        public static ProjectSettings Instance
        {
            // Returns the object built once by the static constructor; the private constructor
            // keeps any other instance from being created, so every caller shares the same
            // settings.
            get { return _instance; }
        }
        /// <summary>
        /// Gets or sets the *AM_FIXED_CONTACT settings.
        /// </summary>
        public List<AmFixedContactName> AmFixedContactNames { get; set; } = new List<AmFixedContactName>();
        /// <summary>
        /// Gets or sets the *AM_FIXED_1D_2D_CONTACT settings.
        /// </summary>
        public List<AmFixed1d2dContactName> AmFixed1d2dContactNames { get; set; } = new List<AmFixed1d2dContactName>();
        #region Private fields
        /// <summary>
        /// Readonly, so after the static constructor assigns it, the reference can never be
        /// replaced; SetDefault changes its contents in place instead.
        /// </summary>
        private static readonly ProjectSettings _instance;
        #endregion
        #region Constructors
        /// <summary>
        /// Runs once, before the first use of Instance or any other static member, so Instance is
        /// never null when read.
        /// </summary>
        static ProjectSettings()
        {
            _instance = new ProjectSettings();
        }
        private ProjectSettings() : base(false)
        {
            // Passing true takes the initializing branch of SetDefault, which writes the analysis
            // and space fields directly and updates CcGlobals.SpaceMode; UserPreferences.Instance
            // must therefore be usable by the time this class is first touched.
            SetDefault(true);
        }
        #endregion
        #region Operations
        /// <summary>
        /// GetFixedContactDistance.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactDistance(string name)
        {
            // The list has a public setter and could be assigned null, so the lookup is skipped in
            // that case and the global default is used instead.
            if (AmFixedContactNames != null)
            {
                // FirstOrDefault returns the first entry whose Name matches with ordinal,
                // case-sensitive string equality; later entries with the same name are never
                // reached, and a null name matches only entries whose Name is null.
                var fixedContactName = AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    // A named entry's own distance wins over the global value; both paths convert
                    // with the same AmFixedContactsUnit, so one unit setting covers all fixed
                    // contacts.
                    return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.Distance, null);
                }
            }
            // No list or no matching name: the global AmFixedContactsDistance copied from the
            // preferences is returned in user units.
            return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsDistance, null);
        }
        /// <summary>
        /// GetFixedContactRadius.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactRadius(string name)
        {
            // Same lookup-then-fallback pattern as the distance getter, returning the named
            // entry's Radius or else AmFixedContactsRadius.
            if (AmFixedContactNames != null)
            {
                var fixedContactName = AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.Radius, null);
                }
            }
            return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsRadius, null);
        }
        /// <summary>
        /// GetFixedContactOutsideElement.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactOutsideElement(string name)
        {
            // Same pattern again, for OutsideElement, falling back to
            // AmFixedContactsOutsideElement.
            if (AmFixedContactNames != null)
            {
                var fixedContactName = AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, fixedContactName.OutsideElement, null);
                }
            }
            return UnitsConverter.ConvertToUserUnits(AmFixedContactsUnit, AmFixedContactsOutsideElement, null);
        }
        /// <summary>
        /// GetFixedContactDistanceToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactDistanceToInp(string name)
        {            
            double distance = 0.005;
            
            // Only one object can exist, so Instance is this object and the null check here guards
            // the same list the next line searches.
            if (AmFixedContactNames != null)
            {
                var fixedContactName = Instance.AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    // The sign of the written value carries the mode. For example, with Distance
                    // 0.1, OnlyNearestNode true passes 0.1 as an absolute length, while false
                    // passes -0.1, meaning a fraction of the bounding box.
                    if (fixedContactName.OnlyNearestNode)
                    {
                        distance = fixedContactName.Distance;
                    }
                    else
                    {
                        // Positive values indicate an absolute value
                        // Negative values indicate a fraction of the bounding box size.
                        distance = -1 * fixedContactName.Distance;
                    }
                    // Unlike the user-unit getters, this converts with the fixed "LENGTH" quantity
                    // rather than AmFixedContactsUnit.
                    return UnitsConverter.ConvertToInp("LENGTH", distance);
                }                
            }
            // Positive values indicate an absolute value
            // Negative values indicate a fraction of the bounding box size.
            distance = -1 * Instance.AmFixedContactsDistance;
            // The global fallback is always negated and so always read as a bounding-box fraction:
            // a global distance of 0.05 is passed on as -0.05.
            return UnitsConverter.ConvertToInp("LENGTH", distance);
        }
        /// <summary>
        /// GetFixedContactRadiusToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactRadiusToInp(string name)
        {
            double radius;
            // The radius takes no sign change: the named entry's Radius, or the global
            // AmFixedContactsRadius, goes straight into the "LENGTH" conversion.
            if (AmFixedContactNames != null)
            {
                var fixedContactName = Instance.AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    // A matching entry returns at once, so the global radius assignment below runs
                    // only when there is no list or no match.
                    return UnitsConverter.ConvertToInp("LENGTH", fixedContactName.Radius);
                }
            }
            radius = Instance.AmFixedContactsRadius;
            return UnitsConverter.ConvertToInp("LENGTH", radius);
        }
        /// <summary>
        /// GetFixedContactOutsideElementToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixedContactOutsideElementToInp(string name)
        {
            double outsideElement;
            // Same shape as the radius method, for OutsideElement: the named value if found,
            // otherwise AmFixedContactsOutsideElement, both converted as "LENGTH".
            if (AmFixedContactNames != null)
            {
                var fixedContactName = Instance.AmFixedContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToInp("LENGTH", fixedContactName.OutsideElement);
                }
            }
            outsideElement = Instance.AmFixedContactsOutsideElement;
            return UnitsConverter.ConvertToInp("LENGTH", outsideElement);
        }
        /// <summary>
        /// GetFixed1d2dContactDistance.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactDistance(string name)
        {
            // The 1D-2D getters mirror the fixed-contact ones but search AmFixed1d2dContactNames
            // and convert with AmFixed1d2dContactsUnit.
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixedContactName.Distance, null);
                }
            }
            return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsDistance, null);
        }
        /// <summary>
        /// GetFixed1d2dContactRadius.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactRadius(string name)
        {
            // Named Radius first, then the global AmFixed1d2dContactsRadius, both in user units.
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixedContactName.Radius, null);
                }
            }
            return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsRadius, null);
        }
        /// <summary>
        /// GetFixed1d2dContactOutsideElement.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactOutsideElement(string name)
        {
            // Named OutsideElement first, then AmFixed1d2dContactsOutsideElement, both in user
            // units.
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, fixedContactName.OutsideElement, null);
                }
            }
            return UnitsConverter.ConvertToUserUnits(AmFixed1d2dContactsUnit, AmFixed1d2dContactsOutsideElement, null);
        }
        /// <summary>
        /// GetFixed1d2dContactDistanceToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactDistanceToInp(string name)
        {
            double distance;
            
            // Unlike GetFixedContactDistanceToInp, no sign is applied here: the named or global
            // 1D-2D distance is converted as stored, so a stored 0.02 is passed on as 0.02.
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = Instance.AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToInp("LENGTH", fixedContactName.Distance);
                }
            }
            distance = Instance.AmFixed1d2dContactsDistance;
            return UnitsConverter.ConvertToInp("LENGTH", distance);
        }
        /// <summary>
        /// GetFixed1d2dContactRadiusToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactRadiusToInp(string name)
        {
            double radius;
            // Radius for 1D-2D contacts: the named entry's value, or else the global
            // AmFixed1d2dContactsRadius, converted as "LENGTH".
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = Instance.AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToInp("LENGTH", fixedContactName.Radius);
                }
            }
            radius = Instance.AmFixed1d2dContactsRadius;
            return UnitsConverter.ConvertToInp("LENGTH", radius);
        }
        /// <summary>
        /// GetFixed1d2dContactOutsideElementToInp.
        /// </summary>     
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetFixed1d2dContactOutsideElementToInp(string name)
        {
            double outsideElement;
            // OutsideElement for 1D-2D contacts: the named entry's value, or else the global
            // value, converted as "LENGTH".
            if (AmFixed1d2dContactNames != null)
            {
                var fixedContactName = Instance.AmFixed1d2dContactNames.FirstOrDefault(c => c.Name == name);
                if (fixedContactName != null)
                {
                    return UnitsConverter.ConvertToInp("LENGTH", fixedContactName.OutsideElement);
                }
            }
            outsideElement = Instance.AmFixed1d2dContactsOutsideElement;
            return UnitsConverter.ConvertToInp("LENGTH", outsideElement);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Sets the default.
        /// </summary>
        /// <param name="initialize">If set to <c>true</c>, initialization
        /// is done.</param>
        public override void SetDefault(bool initialize)
        {
            // Copied in both branches, before the initialize-specific handling.
            ApplicationStartMode = UserPreferences.Instance.ApplicationStartMode;
            // When initializing, the backing fields _analysisType and _spaceType are written
            // directly; otherwise the AnalysisType and SpaceType properties are assigned instead.
            if (initialize)
            {
                _analysisType=UserPreferences.Instance.AnalysisType;
                _spaceType = UserPreferences.Instance.SpaceType;
                
                // Only this branch sets CcGlobals.SpaceMode within this method; a SpaceType value
                // not listed in the cases leaves the global mode as it was.
                switch (_spaceType)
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
                AnalysisType = UserPreferences.Instance.AnalysisType;
                SpaceType = UserPreferences.Instance.SpaceType;
            }

            // From here on, every listed preference is copied one-to-one into the matching project
            // property, whatever the value of initialize.
            UnitsBaseSystem = UserPreferences.Instance.UnitsBaseSystem;                        
            SaveScriptHistory = UserPreferences.Instance.SaveScriptHistory;
            ProjectName = UserPreferences.Instance.ProjectName;
            ProjectDirectoryPath = UserPreferences.Instance.ProjectDirectoryPath;            
            AutoSaveEnabled = UserPreferences.Instance.AutoSaveEnabled;
            AutoSaveIntervalMinutes = UserPreferences.Instance.AutoSaveIntervalMinutes;
            AutoSaveIntervalSeconds = UserPreferences.Instance.AutoSaveIntervalSeconds;
            AutoSaveSnapshotsCount = UserPreferences.Instance.AutoSaveSnapshotsCount;            
            AutoSaveSendReport = UserPreferences.Instance.AutoSaveSendReport;
            SmoothingQuality = UserPreferences.Instance.SmoothingQuality;
            PointSizeUnderCursor = UserPreferences.Instance.PointSizeUnderCursor;
            SnapType = UserPreferences.Instance.SnapType;
            SnapLength = UserPreferences.Instance.SnapLength;            
            SelectionSizeUnderCursor = UserPreferences.Instance.SelectionSizeUnderCursor;
            CollapsingPointDiameter = UserPreferences.Instance.CollapsingPointDiameter;
            OutlineMode = UserPreferences.Instance.OutlineMode;
            OutlineRatio = UserPreferences.Instance.OutlineRatio;
            OutlineOffset = UserPreferences.Instance.OutlineOffset;            
            IsZoomInByForwardMouseWheeling = UserPreferences.Instance.IsZoomInByForwardMouseWheeling;
            IsInvertedZAxis = UserPreferences.Instance.IsInvertedZAxis;
            AutoSwitchToNextPhaseWhenGeometryIsSelected = UserPreferences.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected;
            SelectionMethod = UserPreferences.Instance.SelectionMethod;
            IsSoftwareRendering = UserPreferences.Instance.IsSoftwareRendering;
            InpCoordinatesFormat = UserPreferences.Instance.InpCoordinatesFormat;
            InpValuesFormat = UserPreferences.Instance.InpValuesFormat;
            ViewCoordinatesFormat = UserPreferences.Instance.ViewCoordinatesFormat;
            ViewValuesFormat = UserPreferences.Instance.ViewValuesFormat;
            RoundCursorCoordinatesToDecimalsCount = UserPreferences.Instance.RoundCursorCoordinatesToDecimalsCount;
            EnabledUndoRedo = UserPreferences.Instance.EnabledUndoRedo;
            UndoRedoMaxItemsCount = UserPreferences.Instance.UndoRedoMaxItemsCount;
            CoordinateTolerance = UserPreferences.Instance.CoordinateTolerance;
            PlanarityTolerance = UserPreferences.Instance.PlanarityTolerance;
            ZeroTolerance = UserPreferences.Instance.ZeroTolerance;
            AngleTolerance = UserPreferences.Instance.AngleTolerance;
            RoundingErrorTolerance = UserPreferences.Instance.RoundingErrorTolerance;

            // The global contact defaults and their units are copied here; the getters above fall
            // back to these whenever no named entry matches.
            AmFixedContactsDistance = UserPreferences.Instance.AmFixedContactsDistance;
            AmFixedContactsRadius = UserPreferences.Instance.AmFixedContactsRadius;
            AmFixedContactsOutsideElement = UserPreferences.Instance.AmFixedContactsOutsideElement;
            AmFixedContactsUnit = UserPreferences.Instance.AmFixedContactsUnit;
            AmFixed1d2dContactsDistance = UserPreferences.Instance.AmFixed1d2dContactsDistance;
            AmFixed1d2dContactsRadius = UserPreferences.Instance.AmFixed1d2dContactsRadius;
            AmFixed1d2dContactsOutsideElement = UserPreferences.Instance.AmFixed1d2dContactsOutsideElement;
            AmFixed1d2dContactsUnit = UserPreferences.Instance.AmFixed1d2dContactsUnit;
            // The named overrides are emptied rather than copied, so after a reset every contact
            // lookup returns the global values until the lists are filled again.
            AmFixedContactNames.Clear();
            AmFixed1d2dContactNames.Clear();
            ProfileRadius = UserPreferences.Instance.ProfileRadius;

            // A new Printer3dSettings is constructed from the preference object's settings, so the
            // project holds its own instance rather than the one held by UserPreferences.
            Printer3dSettings = new Printer3dSettings(UserPreferences.Instance.Printer3dSettings, null);            
        }
        /// <summary>
        /// Serializes the object to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // Everything the base class writes is nested inside this UserSettings element, which
            // DeserializeFrom looks for by the same name.
            writer.WriteStartElement("UserSettings");
            var attr = AttributeHelper.GetAttribute<ClassVersionAttribute>(GetType(), true);
            // The declared class version is 0.1, so the Version attribute is written only after
            // the version has been raised above that, for example by DeserializeFrom reading a
            // higher value.
            if (attr.Version > 0.1)
            {
                writer.WriteAttributeString("Version", attr.Version.ToInvariantString());
            }
            // The base writes the settings content inside the open element, and the next line
            // closes it.
            base.Serialize(writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Deserializes the object from XML.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void DeserializeFrom(XElement element)
        {
            // The element passed in is the parent of UserSettings; if that child is missing,
            // nothing is read and the current values stay as they are.
            var userSettingsElement = element.Element("UserSettings");
            if (userSettingsElement != null)
            {
                // ActiveXElement points at the UserSettings element only while the version is
                // parsed, and it is reset to null before the base deserialization runs.
                ActiveState.ActiveXElement = userSettingsElement;
                var attr = userSettingsElement.Attribute("Version");
                double version;
                // If the Version attribute is missing or cannot be parsed, the class version is
                // left unchanged.
                if (attr != null && ParserHelper.TryParse(attr.Value, out version, MessageDisplayType.MLCenter, true))
                {
                    // The parsed value is assigned to the ClassVersionAttribute object the helper
                    // returns, which is the same lookup Serialize uses to decide whether to write
                    // Version.
                    AttributeHelper.GetAttribute<ClassVersionAttribute>(GetType(), true).Version = version;
                }
                ActiveState.ActiveXElement = null;
                // The base reads the settings from the UserSettings element itself, not from the
                // outer element passed in.
                base.DeserializeFrom(userSettingsElement);
            }
        }
#endregion
    }
}
