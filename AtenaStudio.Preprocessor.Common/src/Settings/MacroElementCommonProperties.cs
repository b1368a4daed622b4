/*
 * Holds a macro element's print-trajectory settings: the trajectory file path and its format,
 * layer width and thickness, printing direction, relative height limits, simplification tolerances
 * and variable-thickness parameters. Values are kept in default units and converted to user units
 * by Serialize, then converted back by DeserializeFrom using the unit attribute stored beside each
 * value. TrajectoryDefinition decides which of the two path slots TrajectoryPath reads and writes,
 * so switching format never loses the other path. PrintingDirectionType drives PrintingDirection
 * through GetVectorFromPrintingDirection. Both constructors register rules and labels only after
 * the values are in place.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Serialize passes the runtime type to AttributeHelper.GetSerializeName, so for this class the
    /// XML element name is taken from this attribute, not from the class name.
    /// </summary>
    [SerializeName("MacroElementBasicProperties")]
    public class MacroElementCommonProperties : ValidatedObject
    {
        /// <summary>
        /// Backing field for TrajectoryDefinition that selects the path slot. GCode selects
        /// TrajectoryPathGCode, and every other value selects TrajectoryPathCSV.
        /// </summary>
        TrajectoryDefinition _trajectoryDefinition;
        /// <summary>
        /// Maps a direction type to a vector: X, Y and Z give the unit axes, and Vector returns the
        /// passed vector unchanged. When switching to Vector, the caller's current vector is kept,
        /// so a direction that was Z stays (0,0,1) until new components are set.
        /// </summary>
        public static CcVector3d GetVectorFromPrintingDirection(Printer3dDirectionType directionType, CcVector3d vector)
        {
            switch (directionType)
            {
                case Printer3dDirectionType.X: return CcVector3d.XAxis;
                case Printer3dDirectionType.Y: return CcVector3d.YAxis;
                case Printer3dDirectionType.Z: return CcVector3d.ZAxis;
                case Printer3dDirectionType.Vector: return vector;
                // Any enum value not listed above yields a zero vector rather than an exception.
                default: return CcVector3d.Zero;
            }
        }

        public MacroElementCommonProperties()
        {
            
            // Defaults come from the shared constants table. Only this constructor applies them,
            // because the copy constructor overwrites every value anyway.
            this.SetDefaultValues(MacroElementCommonConstants.DefaultValues);
            SetRules();
            SetLabels();
        }

        public MacroElementCommonProperties(MacroElementCommonProperties properties)
        {
            // Both path slots are copied, not just the active one, so the inactive format's path
            // survives the copy.
            TrajectoryPathCSV = properties.TrajectoryPathCSV;
            TrajectoryPathGCode = properties.TrajectoryPathGCode;
            _trajectoryDefinition = properties.TrajectoryDefinition;
            TrajectoryType = properties.TrajectoryType;
            AllowReversePrinting = properties.AllowReversePrinting;
            OptimizeTrack = properties.OptimizeTrack;
            OptimizeTrackType = properties.OptimizeTrackType;
            LayerWidth = properties.LayerWidth;
            LayerWidthUnit = properties.LayerWidthUnit;
            LayerThickness = properties.LayerThickness;
            LayerThicknessUnit = properties.LayerThicknessUnit;
            // PrintingDirection must be assigned before PrintingDirectionType. The type setter
            // fires only when the type differs from the field's initial Z, and it then recomputes
            // the vector from the one just copied. For a source with Vector and (1,0,1), the
            // copied vector is passed through unchanged. For a source with Z, the setter does not
            // fire and the copied vector stays.
            PrintingDirection = properties.PrintingDirection;
            PrintingDirectionType = properties.PrintingDirectionType;

            MinRelativeHeight = properties.MinRelativeHeight;
            MinRelativeHeightUnit = properties.MinRelativeHeightUnit;
            MaxRelativeHeight = properties.MaxRelativeHeight;
            MaxRelativeHeightUnit = properties.MaxRelativeHeightUnit;

            CanSimplifyVerticalDirection = properties.CanSimplifyVerticalDirection;
            CanSimplifyHorizontalDirection = properties.CanSimplifyHorizontalDirection;
            SimplifyHorizontalDirection = properties.SimplifyHorizontalDirection;
            SimplifyHorizontalDirectionUnit = properties.SimplifyHorizontalDirectionUnit;
            SimplifyVerticalDirection = properties.SimplifyVerticalDirection;
            SimplifyVerticalDirectionUnit = properties.SimplifyVerticalDirectionUnit;

            IsVariableThickness = properties.IsVariableThickness;
            IsVariableThicknessConstantVolume = properties.IsVariableThicknessConstantVolume;
            VariableThicknessMinAngle = properties.VariableThicknessMinAngle;
            VariableThicknessMinAngleUnit = properties.VariableThicknessMinAngleUnit;
            VariableThicknessMinCoefficient = properties.VariableThicknessMinCoefficient;
            VariableThicknessMaxCoefficient = properties.VariableThicknessMaxCoefficient;

            // No defaults are applied here. Rules and labels are registered after all values are
            // copied, as in the default constructor.
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Exposes only the active path slot. Reads and writes both go to TrajectoryPathGCode when
        /// the definition is GCode, and to TrajectoryPathCSV otherwise.
        /// </summary>
        public string TrajectoryPath
        {
            get
            {
                return _trajectoryDefinition == TrajectoryDefinition.GCode ? TrajectoryPathGCode : TrajectoryPathCSV;
            }
            set
            {
                if (_trajectoryDefinition == TrajectoryDefinition.GCode)
                    TrajectoryPathGCode = value;
                else
                    TrajectoryPathCSV = value;
            }
        }

        /// <summary>
        /// Resolves the active path to an existing file. It returns null when no path is set.
        /// Otherwise it tries the path joined to the project directory, then the path as given, and
        /// returns an empty string when neither file exists.
        /// </summary>
        public string AbsoluteTrajectoryPath
        {
            get
            {
                if (TrajectoryPath == null) return null;
                // Path.Combine returns the second argument unchanged when it is already rooted, so
                // an absolute TrajectoryPath passes this first check as is.
                string projectDependentAbsolutePath = Path.Combine(ProjectSettings.Instance.ProjectDirectoryPath,
                    TrajectoryPath);

                if (File.Exists(projectDependentAbsolutePath))
                {
                    return projectDependentAbsolutePath;
                }
                else if (File.Exists(TrajectoryPath))
                {
                    // The path as given is resolved against the process working directory when it
                    // is relative.
                    return TrajectoryPath;
                }

                // The empty string tells a caller that a path was set but no file was found, which
                // differs from null, meaning no path was set.
                return string.Empty;
            }
        }

        public TrajectoryDefinition TrajectoryDefinition
        {
            get => _trajectoryDefinition;
            set
            {
                // The setter only stores the value. Changing the definition changes which path
                // slot TrajectoryPath exposes, without touching either slot.
                if (_trajectoryDefinition != value)
                {
                    _trajectoryDefinition = value;
                }
            }
        }

        /// <summary>
        /// Private setter: written only by the copy constructor, the TrajectoryPath setter and
        /// DeserializeFrom.
        /// </summary>
        public string TrajectoryPathCSV { get; private set; }

        public string TrajectoryPathGCode { get; private set; }

        public TrajectoryType TrajectoryType { get; set; }

        public bool AllowReversePrinting { get; set; }

        public bool OptimizeTrack { get; set; }

        public OptimizeTrackType OptimizeTrackType { get; set; }

        public double LayerWidth { get; set; }

        public string LayerWidthUnit { get; set; }

        public CcVector3d PrintingDirection { get; set; }

        /// <summary>
        /// Starts at Z. The setter below recomputes PrintingDirection only on a change, so leaving
        /// the type at Z never derives a vector here.
        /// </summary>
        private Printer3dDirectionType _printing3dDirectionType = Printer3dDirectionType.Z;
        public Printer3dDirectionType PrintingDirectionType
        {
            get => _printing3dDirectionType;
            set
            {
                if (_printing3dDirectionType != value)
                {
                    _printing3dDirectionType = value;
                    // Recomputes the vector only when the type actually changes. Setting the same
                    // type again keeps a custom vector intact.
                    PrintingDirection = GetVectorFromPrintingDirection(value, PrintingDirection);
                }
            }
        }

        public double MinRelativeHeight { get; set; }

        public string MinRelativeHeightUnit { get; set; }

        public double MaxRelativeHeight { get; set; }

        public string MaxRelativeHeightUnit { get; set; }

        public double SimplifyHorizontalDirection { get; set; }

        public string SimplifyHorizontalDirectionUnit { get; set; }

        public bool CanSimplifyVerticalDirection { get; set; }

        public bool CanSimplifyHorizontalDirection { get; set; }

        public double LayerThickness { get; set; }

        public bool IsVariableThickness { get; set; }

        public bool IsVariableThicknessConstantVolume { get; set; }

        public double VariableThicknessMinAngle { get; set; }

        public string VariableThicknessMinAngleUnit { get; set; }

        /// <summary>
        /// Math.Cos reads the stored angle as radians. For example, a stored 1.0472 gives about
        /// 0.5.
        /// </summary>
        public double VariableThicknessMinCosAngle => Math.Cos(VariableThicknessMinAngle);

        public double VariableThicknessMinCoefficient { get; set; }

        public double VariableThicknessMaxCoefficient { get; set; }

        public string LayerThicknessUnit { get; set; }

        public double SimplifyVerticalDirection { get; set; }

        public string SimplifyVerticalDirectionUnit { get; set; }

        /// <summary>
        /// Base rules are set first, and then this class's rules from the constants table are
        /// appended after them.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(MacroElementCommonConstants.Rules);
        }

        /// <summary>
        /// Joins the project directory and the path with a backslash rather than Path.Combine. It
        /// returns true only when that joined file exists, and false for a null path.
        /// </summary>
        public bool IsRelativeTrajectoryPath()
        {
            if (TrajectoryPath == null)
                return false;

            //relative only if path relative to project folder exists
            //otherwise absolute path supposed

            return File.Exists(ProjectSettings.Instance.ProjectDirectoryPath + "\\" + TrajectoryPath);
        }

        /// <summary>
        /// Compares the active path and most settings field by field. TrajectoryType,
        /// AllowReversePrinting, OptimizeTrack, OptimizeTrackType and the inactive path slot are
        /// not compared, so objects differing only there count as the same. Doubles use exact
        /// equality. A null argument throws NullReferenceException when its first property is read.
        /// </summary>
        public bool IsSameAs(MacroElementCommonProperties properties)
        {
            return TrajectoryPath == properties.TrajectoryPath
                   && TrajectoryDefinition == properties.TrajectoryDefinition
                   && LayerWidth == properties.LayerWidth
                   && LayerWidthUnit == properties.LayerWidthUnit
                   && LayerThickness == properties.LayerThickness
                   && LayerThicknessUnit == properties.LayerThicknessUnit
                   && PrintingDirection == properties.PrintingDirection
                   && PrintingDirectionType == properties.PrintingDirectionType
                   && MinRelativeHeight == properties.MinRelativeHeight
                   && MinRelativeHeightUnit == properties.MinRelativeHeightUnit
                   && MaxRelativeHeight == properties.MaxRelativeHeight
                   && MaxRelativeHeightUnit == properties.MaxRelativeHeightUnit
                   && CanSimplifyVerticalDirection == properties.CanSimplifyVerticalDirection
                   && CanSimplifyHorizontalDirection == properties.CanSimplifyHorizontalDirection
                   && SimplifyHorizontalDirection == properties.SimplifyHorizontalDirection
                   && SimplifyHorizontalDirectionUnit == properties.SimplifyHorizontalDirectionUnit
                   && SimplifyVerticalDirection == properties.SimplifyVerticalDirection
                   && SimplifyVerticalDirectionUnit == properties.SimplifyVerticalDirectionUnit
                   && IsVariableThickness == properties.IsVariableThickness
                   && IsVariableThicknessConstantVolume == properties.IsVariableThicknessConstantVolume
                   && VariableThicknessMinAngle == properties.VariableThicknessMinAngle
                   && VariableThicknessMinAngleUnit == properties.VariableThicknessMinAngleUnit
                   && VariableThicknessMinCoefficient == properties.VariableThicknessMinCoefficient
                   && VariableThicknessMaxCoefficient == properties.VariableThicknessMaxCoefficient
                ;
        }

        /// <summary>
        /// Writes one element whose attributes depend on the settings. Definition, path, trajectory
        /// type, layer width and layer thickness are always written. The remaining attributes are
        /// grouped by trajectory type, direction type and definition.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            string name = AttributeHelper.GetSerializeName(GetType());
            writer.WriteStartElement(name);
            writer.WriteAttributeString("TrajectoryDefinition", TrajectoryDefinition.ToString());
            // Only the active path slot is written. The other slot is not saved.
            writer.WriteAttributeString("TrajectoryPath", TrajectoryPath);
            writer.WriteAttributeString("TrajectoryType", TrajectoryType.ToString());

            // Each length is converted to the user's unit and written next to its unit name, so
            // DeserializeFrom can convert it back with that same unit.
            double userUnitLayerWidth = UnitsConverter.ConvertToUserUnits(LayerWidthUnit, LayerWidth, null);
            writer.WriteAttributeString("LayerWidth", userUnitLayerWidth.ToInvariantString());
            writer.WriteAttributeString("LayerWidthUnit", LayerWidthUnit);

            double userUnitLayerThickness = UnitsConverter.ConvertToUserUnits(LayerThicknessUnit, LayerThickness, null);
            writer.WriteAttributeString("LayerThickness", userUnitLayerThickness.ToInvariantString());
            writer.WriteAttributeString("LayerThicknessUnit", LayerThicknessUnit);

            // Reverse printing and track optimisation are written only for FirstLayerOnly
            // trajectories, and the optimisation type only when optimisation is on.
            if (TrajectoryType == TrajectoryType.FirstLayerOnly)
            {
                writer.WriteAttributeString("AllowReversePrinting", AllowReversePrinting.ToString());
                writer.WriteAttributeString("OptimizeTrack", OptimizeTrack.ToString());
                if (OptimizeTrack)
                {
                    writer.WriteAttributeString("OptimizeTrackType", OptimizeTrackType.ToString());
                }
            }

            // This attribute holds the direction type name, not the vector. The three components
            // follow only for the Vector type, because the axis types rebuild their vector on
            // load.
            writer.WriteAttributeString("PrintingDirection", PrintingDirectionType.ToString());
            if (PrintingDirectionType == Printer3dDirectionType.Vector)
            {
                writer.WriteAttributeString("PrintingDirectionX", PrintingDirection.X.ToInvariantString());
                writer.WriteAttributeString("PrintingDirectionY", PrintingDirection.Y.ToInvariantString());
                writer.WriteAttributeString("PrintingDirectionZ", PrintingDirection.Z.ToInvariantString());
            }

            // The simplification, relative-height and variable-thickness settings are written only
            // for G-code trajectories. For CSV they are absent from the XML, and DeserializeFrom
            // then keeps their current values.
            if(TrajectoryDefinition == TrajectoryDefinition.GCode)
            {
                writer.WriteAttributeString("CanSimplifyHorizontalDirection", CanSimplifyHorizontalDirection.ToString());
                double userUnitSimplifyHorizontalDirection = UnitsConverter.ConvertToUserUnits(SimplifyHorizontalDirectionUnit, SimplifyHorizontalDirection, null);
                writer.WriteAttributeString("SimplifyHorizontalDirection", userUnitSimplifyHorizontalDirection.ToInvariantString());
                writer.WriteAttributeString("SimplifyHorizontalDirectionUnit", SimplifyHorizontalDirectionUnit);
                writer.WriteAttributeString("CanSimplifyVerticalDirection", CanSimplifyVerticalDirection.ToString());

                double userUnitSimplifyVerticalDirection = UnitsConverter.ConvertToUserUnits(SimplifyVerticalDirectionUnit, SimplifyVerticalDirection, null);
                writer.WriteAttributeString("SimplifyVerticalDirection", userUnitSimplifyVerticalDirection.ToInvariantString());
                writer.WriteAttributeString("SimplifyVerticalDirectionUnit", SimplifyVerticalDirectionUnit);

                double userUnitMinRelativeHeight = UnitsConverter.ConvertToUserUnits(MinRelativeHeightUnit, MinRelativeHeight, null);
                writer.WriteAttributeString("MinRelativeHeight", userUnitMinRelativeHeight.ToInvariantString());
                writer.WriteAttributeString("MinRelativeHeightUnit", MinRelativeHeightUnit);

                double userUnitMaxRelativeHeight = UnitsConverter.ConvertToUserUnits(MaxRelativeHeightUnit, MaxRelativeHeight, null);
                writer.WriteAttributeString("MaxRelativeHeight", userUnitMaxRelativeHeight.ToInvariantString());
                writer.WriteAttributeString("MaxRelativeHeightUnit", MaxRelativeHeightUnit);

                writer.WriteAttributeString("IsVariableThickness", IsVariableThickness.ToString());

                double userUnitVariableThicknessMinAngle = UnitsConverter.ConvertToUserUnits(VariableThicknessMinAngleUnit, VariableThicknessMinAngle, null);
                writer.WriteAttributeString("VariableThicknessMinAngle", userUnitVariableThicknessMinAngle.ToInvariantString());
                writer.WriteAttributeString("VariableThicknessMinAngleUnit", VariableThicknessMinAngleUnit);

                // The coefficients are written without unit conversion, and DeserializeFrom
                // likewise reads them as is.
                writer.WriteAttributeString("VariableThicknessMinCoefficient", VariableThicknessMinCoefficient.ToInvariantString());
                writer.WriteAttributeString("VariableThicknessMaxCoefficient", VariableThicknessMaxCoefficient.ToInvariantString());
                writer.WriteAttributeString("IsVariableThicknessConstantVolume", IsVariableThicknessConstantVolume.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads attributes one by one. Any attribute that is missing or fails to load leaves the
        /// current value, so groups omitted by Serialize keep their defaults or prior values.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            if (SerializeHelper.TryLoadAttribProperty(element, "TrajectoryDefinition", out TrajectoryDefinition tdef))
                TrajectoryDefinition = tdef;
            if (SerializeHelper.TryLoadAttribProperty(element, "TrajectoryPath", out string trajectoryPath))
            {
                // Branches on the parsed local tdef rather than on the property, so the loaded
                // path lands in the slot matching the loaded definition. Every value other than
                // CSV goes to the G-code slot.
                if (tdef == TrajectoryDefinition.CSV)
                    TrajectoryPathCSV = trajectoryPath;
                else
                    TrajectoryPathGCode = trajectoryPath;
            }
            // The unit is loaded before its value so that ConvertToDefaultUnits uses the unit from
            // the file. Swapping the two steps would convert with the previous unit.
            if (SerializeHelper.TryLoadAttribProperty(element, "LayerWidthUnit", out string layerWidthUnit))
                LayerWidthUnit = layerWidthUnit;
            if (SerializeHelper.TryLoadAttribProperty(element, "LayerWidth", out double layerWidth))
                LayerWidth = UnitsConverter.ConvertToDefaultUnits(LayerWidthUnit, layerWidth, null);
            if (SerializeHelper.TryLoadAttribProperty(element, "TrajectoryType", out TrajectoryType trajectoryType))
                TrajectoryType = trajectoryType;
            if (SerializeHelper.TryLoadAttribProperty(element, "AllowReversePrinting", out bool allowReversePrinting))
                AllowReversePrinting = allowReversePrinting;
            if (SerializeHelper.TryLoadAttribProperty(element, "OptimizeTrack", out bool optimizeTrack))
                OptimizeTrack = optimizeTrack;
            if (SerializeHelper.TryLoadAttribProperty(element, "OptimizeTrackType", out OptimizeTrackType optimizeTrackType))
                OptimizeTrackType = optimizeTrackType;
            if (SerializeHelper.TryLoadAttribProperty(element, "PrintingDirection", out Printer3dDirectionType printingDirection))
                PrintingDirectionType = printingDirection;
            // Each component replaces one coordinate of the current vector. If only
            // PrintingDirectionX and PrintingDirectionY are present, the Z coordinate stays from
            // the vector kept when the type was set.
            if (PrintingDirectionType == Printer3dDirectionType.Vector)
            {
                if (SerializeHelper.TryLoadAttribProperty(element, "PrintingDirectionX", out double printingDirectionX))
                    PrintingDirection = new CcVector3d(printingDirectionX, PrintingDirection.Y, PrintingDirection.Z);
                if (SerializeHelper.TryLoadAttribProperty(element, "PrintingDirectionY", out double printingDirectionY))
                    PrintingDirection = new CcVector3d(PrintingDirection.X, printingDirectionY, PrintingDirection.Z);
                if (SerializeHelper.TryLoadAttribProperty(element, "PrintingDirectionZ", out double printingDirectionZ))
                    PrintingDirection = new CcVector3d(PrintingDirection.X, PrintingDirection.Y, printingDirectionZ);
            }
            // The relative height units precede their values for the same reason as the layer
            // width unit.
            if (SerializeHelper.TryLoadAttribProperty(element, "MinRelativeHeightUnit", out string minRelativeHeightUnit))
                MinRelativeHeightUnit = minRelativeHeightUnit;
            if (SerializeHelper.TryLoadAttribProperty(element, "MinRelativeHeight", out double minRelativeHeight))
                MinRelativeHeight = UnitsConverter.ConvertToDefaultUnits(MinRelativeHeightUnit, minRelativeHeight, null);
            if (SerializeHelper.TryLoadAttribProperty(element, "MaxRelativeHeightUnit", out string maxRelativeHeightUnit))
                MaxRelativeHeightUnit = maxRelativeHeightUnit;
            if (SerializeHelper.TryLoadAttribProperty(element, "MaxRelativeHeight", out double maxRelativeHeight))
                MaxRelativeHeight = UnitsConverter.ConvertToDefaultUnits(MaxRelativeHeightUnit, maxRelativeHeight, null);
            // The simplification units are read before their tolerances, so the conversion uses
            // the stored unit.
            if (SerializeHelper.TryLoadAttribProperty(element, "SimplifyHorizontalDirectionUnit", out string simplifyHorizontalDirectionUnit))
                SimplifyHorizontalDirectionUnit = simplifyHorizontalDirectionUnit;
            if (SerializeHelper.TryLoadAttribProperty(element, "SimplifyHorizontalDirection", out double simplifyHorizontalDirection))
                SimplifyHorizontalDirection = UnitsConverter.ConvertToDefaultUnits(SimplifyHorizontalDirectionUnit, simplifyHorizontalDirection, null);
            if (SerializeHelper.TryLoadAttribProperty(element, "CanSimplifyVerticalDirection", out bool canSimplifyVerticalDirection))
                CanSimplifyVerticalDirection = canSimplifyVerticalDirection;
            if (SerializeHelper.TryLoadAttribProperty(element, "CanSimplifyHorizontalDirection", out bool canSimplifyHorizontalDirection))
                CanSimplifyHorizontalDirection = canSimplifyHorizontalDirection;
            // The thickness unit must load before LayerThickness, even though Serialize writes
            // them in the opposite order. Only load order matters here, not attribute order.
            if (SerializeHelper.TryLoadAttribProperty(element, "LayerThicknessUnit", out string layerThicknessUnit))
                LayerThicknessUnit = layerThicknessUnit;
            if (SerializeHelper.TryLoadAttribProperty(element, "LayerThickness", out double layerThickness))
                LayerThickness = UnitsConverter.ConvertToDefaultUnits(LayerThicknessUnit, layerThickness, null);
            if (SerializeHelper.TryLoadAttribProperty(element, "IsVariableThickness", out bool isVariableThickness))
                IsVariableThickness = isVariableThickness;
            if (SerializeHelper.TryLoadAttribProperty(element, "VariableThicknessMinAngleUnit", out string variableThicknessMinAngleUnit))
                VariableThicknessMinAngleUnit = variableThicknessMinAngleUnit;
            // The minimum angle is converted to the default angle unit, which
            // VariableThicknessMinCosAngle then passes to Math.Cos.
            if (SerializeHelper.TryLoadAttribProperty(element, "VariableThicknessMinAngle", out double variableThicknessMinAngle))
                VariableThicknessMinAngle = UnitsConverter.ConvertToDefaultUnits(VariableThicknessMinAngleUnit, variableThicknessMinAngle, null);
            if (SerializeHelper.TryLoadAttribProperty(element, "IsVariableThicknessConstantVolume", out bool isVariableThicknessConstantVolume))
                IsVariableThicknessConstantVolume = isVariableThicknessConstantVolume;
            // The coefficients carry no unit, so they are stored exactly as read.
            if (SerializeHelper.TryLoadAttribProperty(element, "VariableThicknessMinCoefficient", out double variableThicknessMinCoefficient))
                VariableThicknessMinCoefficient = variableThicknessMinCoefficient;
            if (SerializeHelper.TryLoadAttribProperty(element, "VariableThicknessMaxCoefficient", out double variableThicknessMaxCoefficient))
                VariableThicknessMaxCoefficient = variableThicknessMaxCoefficient;
            if (SerializeHelper.TryLoadAttribProperty(element, "SimplifyVerticalDirectionUnit", out string simplifyVerticalDirectionUnit))
                SimplifyVerticalDirectionUnit = simplifyVerticalDirectionUnit;
            // The last unit and value pair is converted like the others. Values whose attributes
            // are absent keep whatever they held before this call.
            if (SerializeHelper.TryLoadAttribProperty(element, "SimplifyVerticalDirection", out double simplifyVerticalDirection))
                SimplifyVerticalDirection = UnitsConverter.ConvertToDefaultUnits(SimplifyVerticalDirectionUnit, simplifyVerticalDirection, null);
        }
    }
}
