/*
 * Holds one shared set of settings for the T3d mesh generator, each kept as an option object with
 * a default value, a label and a help text. The single instance is built once in the static
 * constructor, whose private constructor fills every option through SetDefault. Serialize writes
 * the current values as attributes of one MeshGenerator XML element. DeserializeFrom first resets
 * everything to defaults and then overwrites only the attributes that are present and parse, so a
 * missing or bad attribute keeps its default. The ElementDegree setter ties the element degree to
 * the boundary-conforming flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Extensions;


namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// Derives from ObservableObject so that ElementDegree can use SetProperty; the other option
    /// properties have private setters and are replaced only inside SetDefault.
    /// </summary>
    public sealed class T3dGlobalOptions : ObservableObject
    {
        #region Singleton Design Pattern
        /// <summary>
        /// Runs once, before the first use of Instance, so every caller shares the same object and
        /// the defaults are in place before any read.
        /// </summary>
        static T3dGlobalOptions()
        {
            _instance = new T3dGlobalOptions();
        }

        /// <summary>
        /// Readonly, so the shared instance can never be swapped. Loading a project changes the
        /// values inside it through DeserializeFrom instead of making a new one.
        /// </summary>
        private static readonly T3dGlobalOptions _instance;

        public static T3dGlobalOptions Instance
        {
            get { return _instance; }
        }
        #endregion

        #region List of Options - Helper for GUI
        /// <summary>
        /// Holds the current option objects in a fixed order. SetDefault clears and refills it each
        /// time, because every call creates new option objects and the list must not keep the ones
        /// it replaced.
        /// </summary>
        private List<ISettingsOption> optionsList = new List<ISettingsOption>();
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so the static constructor is the only place an instance is made.
        /// </summary>
        private T3dGlobalOptions()
        {
            SetDefault();
        }
        #endregion

        #region Properties (Options)
        public BooleanOption SilentMode { get; private set; }
        public BooleanOption SuppressWarnings { get; private set; }
        public BooleanOption IncludeVirtualEntities { get; private set; }
        public BooleanOption EnableCurvatureViolation { get; private set; }
        public BooleanOption BoundaryConforming { get; private set; }
        public BooleanOption DisableDefaultDesignation { get; private set; }
        public BooleanOption DisableNodalSmoothing { get; private set; }
        public BooleanOption DisableQuadAndHexa { get; private set; }
        public BooleanOption EnableConvexityCheck { get; private set; }

        /// <summary>
        /// Backing field for ElementDegree, needed because its setter has a side effect that an
        /// auto-property could not carry.
        /// </summary>
        private IntegerOption _elementDegree;
        /// <summary>
        /// Element degree is coupled to BoundaryConforming, but only when a whole new IntegerOption
        /// is assigned here. Changing ElementDegree.Value on the existing object, as
        /// DeserializeFrom does, does not run this setter and leaves BoundaryConforming alone.
        /// </summary>
        public IntegerOption ElementDegree 
        {
            get
            {
                return _elementDegree;
            }
            set
            {
                // The boundary flag is recomputed only when SetProperty reports a change, so
                // assigning the same option again leaves a flag the user set by hand untouched.
                if (SetProperty(ref _elementDegree, value))
                {
                    // Degree 2 turns the flag on and any other degree turns it off. For example,
                    // the default degree of 1 from SetDefault leaves BoundaryConforming false.
                    if (_elementDegree.Value == 2)
                    {
                        this.BoundaryConforming.Value = true;
                    }
                    else
                    {
                        this.BoundaryConforming.Value = false;
                    }
                }
            }
        }
        public IntegerOption MidNodesConflict { get; private set; }
        public DoubleOption DefaultMeshSize { get; private set; }
        public DoubleOption UniformMeshSize { get; private set; }
        public DoubleOption DefaultCurvatureRate { get; private set; }
        public DoubleOption CurvatureRateMultFactor { get; private set; }
        public DoubleOption DefaultCurveDensity { get; private set; }
        public DoubleOption MeshSizeMultFactor { get; private set; }
        public DoubleOption UserDefinedEpsilon { get; private set; }
        public FlagsOption<T3dWeighting> Weighting { get; private set; }
        public FlagsOption<T3dMeshQualityReport> MeshQualityReport { get; private set; }

        /// <summary>
        /// Plain enum property rather than an option object, so it is not in optionsList. Serialize
        /// writes it by its enum name.
        /// </summary>
        public T3dGeometryFilter GeometryFilter { get; set; }
        public BooleanOption IncludeReinforcements { get; private set; }
        #endregion

        #region Member functions
        /// <summary>
        /// Replaces every option with a new object holding its default, so earlier references to
        /// option objects no longer point at the live settings. The order of the assignments
        /// matters: BoundaryConforming must exist before ElementDegree is assigned, because the
        /// ElementDegree setter writes to it.
        /// </summary>
        public void SetDefault()
        {
            // Clearing first keeps repeated calls, such as the one at the start of each
            // DeserializeFrom, from piling duplicates into the list.
            optionsList.Clear();
            GeometryFilter = T3dGeometryFilter.AllExceptFrozen;

            this.SilentMode = new BooleanOption(false, "Silent mode", "Suppress all messages except of errors and warnings (-Q)");
            this.SuppressWarnings = new BooleanOption(false, "Suppress warning messages", "Suppress warning messages (-W)");
            this.IncludeVirtualEntities = new BooleanOption(false, "Include virtual entites", "Includes virtual entities into the domain extent (-V)");
            this.EnableCurvatureViolation = new BooleanOption(false, "Enable curvature violation", "Enables curvature violation on surface and shell\n(triangles and quadrilaterals with node normals differing by more than 120°\u000E are allowed). (-C)");
            // Created here, ahead of the ElementDegree assignment below, because that setter sets
            // BoundaryConforming.Value and would fail on a null option.
            this.BoundaryConforming = new BooleanOption(false, "Boundary conforming elements",
                "Generate boundary conforming elements. This option is relevant\nonly for quadratic and quadratic bubble elements. (-B)");

            this.DisableDefaultDesignation = new BooleanOption(false, "Disable default designation", "Disable default designation of boundary model entities (curves, surfaces, patches and shells)\nfor output of boundary associated elements.\nThis option is relevant only if output of boundary associated elements is required. (-A)");
            this.DisableNodalSmoothing = new BooleanOption(false, "Disable nodal smoothing", "Disable nodal smoothing for surface, patch, shell, and region triangulation.\nThis option prevents removing slivers from region triangulation.\nThis option also prevents handling nonplanar patches (an error occurs). (-S)");
            this.DisableQuadAndHexa = new BooleanOption(false, "Disable quad and hexa meshing", "Disable support for quadrilateral and hexahedral meshing.\nNote that this options prevents discretization of interfaces. (-H)");
            this.EnableConvexityCheck = new BooleanOption(false, "Enable convexity check", "Enable convexity check for mapped quadrilateral elements. (-K)");
            this.IncludeReinforcements = new BooleanOption(false, "Include reinforcements", "Include reinforcements to FE mesh / T3d preview.");
            // One local seeds both ElementDegree and MidNodesConflict, so both start at 1.
            int degree = 1;
            // Going through the property setter rather than the field runs the coupling logic, so
            // with degree 1 BoundaryConforming ends up false.
            ElementDegree = new IntegerOption(degree, true, "Element degree", "Midedge nodes on quadratic and quadratic bubble elements and midface nodes on quadratic bubble elements\ndo not follow possible curvature of model boundary unless the Boundary conforming elements is enabled. (-k)");
            this.MidNodesConflict = new IntegerOption(degree, true, "Mid nodes conflict", "Mid nodes conflict can occur on mesh with mixed elements - linear together with quadratic.");
            // 0.2 m
            double target = UnitsConverter.Convert("LENGTH", "m", 0.2, ProjectSettings.Instance.UnitsBaseSystem);
            // The 0.2 m default from the line above is converted into the project's base unit
            // system before it is stored. The label shows the project's distance unit, so the
            // number matches the unit the user sees.
            this.DefaultMeshSize = new DoubleOption(target, NumberRange.Positive, false, "Default mesh size [" + PreProject.Instance.UnitsForDistance + "]", "Default mesh size is assigned to vertices\nand control points with zero mesh size specication. (-d)");
            // The target variable is reused for each converted length. This time it holds the 0.5
            // m uniform mesh size, converted the same way.
            target = UnitsConverter.Convert("LENGTH", "m", 0.5, ProjectSettings.Instance.UnitsBaseSystem);
            this.UniformMeshSize = new DoubleOption(target, NumberRange.Positive, false, "Uniform mesh size [" + PreProject.Instance.UnitsForDistance + "]", "Uniform mesh size is propagated over all model entities. (-u)");
            // Curve density has no unit, so 1.0 is used directly without conversion.
            this.DefaultCurveDensity = new DoubleOption(1.0, NumberRange.Positive, false, "Default curve density", "It is assigned to model curves without density specification.\nDetermines the mesh size as the ratio between the length of the curve and the density.\nZero value disables density based mesh size control for entities that do not specify any density. (-t)");
            // The default epsilon comes from the coordinate tolerance in CcSettings, converted
            // from metres into the project's base units like the mesh sizes above.
            target = UnitsConverter.Convert("LENGTH", "m", CcSettings.CoordinateTolerance, ProjectSettings.Instance.UnitsBaseSystem);
            this.UserDefinedEpsilon = new DoubleOption(target, NumberRange.Positive, true, "User defined epsilon [" + PreProject.Instance.UnitsForDistance + "]", "This value should correspond to the value specified in Coordinate tolerance in Project settings. The value of epsilon is used to resolve the geometrical ambiguity. (-e)");
            this.MeshSizeMultFactor = new DoubleOption(1.0, NumberRange.Positive, true, "Mesh size mult. factor", "Each mesh size specification is multiplied by this factor. (-v)");
            this.DefaultCurvatureRate = new DoubleOption(1.0, NumberRange.Positive, true, "Default curvature rate", "It is assigned to model entities without curvature rate specification.\nControls the ratio between the mesh size and radius of curvature.\nZero value disables curvature based mesh size control for entities that do not specify any curvature rate. (-c)");
            this.CurvatureRateMultFactor = new DoubleOption(1.0, NumberRange.Positive, true, "Curvature rate mult. factor", "Curvature rate specified for each curve and surface is multiplied by this factor.\nZero value disables the curvature based mesh size control. (-w)");
            // Flags-typed options start from an enum member. Weighting begins at None, so no
            // smoothing weighting flag is set by default.
            this.Weighting = new FlagsOption<T3dWeighting>(T3dWeighting.None, "Weighting for smoothing", "Type of weighting applied during the Laplacian smoothing.\nThese options are relevant only if nodal smoothing is enabled. (-s)");

            // The quality report starts with only the ElementQuality flag set.
            this.MeshQualityReport = new FlagsOption<T3dMeshQualityReport>(T3dMeshQualityReport.ElementQuality, "Mesh quality report", "If no from element quality, dihedral angle, or nodal connectivity is included in the mesh quality report type then no report is accomplished.\nFor non-simplicial elements the quality evaluation is not implemented with the exception of quadrilaterals and pyramids.\nImplicitly only model entities designated for output are subjected to the quality report.\nInterface elements are not subjected to quality assessment. Midnodes are ignored for quality evaluation. (-q)");

            // The list order groups booleans first, then the integer and double options, then the
            // flags options. This differs from the property declarations, for example
            // IncludeReinforcements sits before DisableNodalSmoothing here.
            optionsList.Add(this.SilentMode);
            optionsList.Add(this.SuppressWarnings);
            optionsList.Add(this.IncludeVirtualEntities);
            optionsList.Add(this.EnableCurvatureViolation);
            optionsList.Add(this.BoundaryConforming);
            optionsList.Add(this.DisableDefaultDesignation);
            optionsList.Add(this.IncludeReinforcements);
            optionsList.Add(this.DisableNodalSmoothing);
            optionsList.Add(this.DisableQuadAndHexa);
            optionsList.Add(this.EnableConvexityCheck);
            optionsList.Add(this.ElementDegree);
            optionsList.Add(this.MidNodesConflict);
            optionsList.Add(this.DefaultMeshSize);
            optionsList.Add(this.UniformMeshSize);
            optionsList.Add(this.DefaultCurvatureRate);
            optionsList.Add(this.CurvatureRateMultFactor);
            optionsList.Add(this.DefaultCurveDensity);
            optionsList.Add(this.MeshSizeMultFactor);
            optionsList.Add(this.UserDefinedEpsilon);
            optionsList.Add(this.Weighting);
            optionsList.Add(this.MeshQualityReport);
        }

        /// <summary>
        /// Writes one self-closing MeshGenerator element at the writer's current position.
        /// DeserializeFrom reads back the same attribute names.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("MeshGenerator");
            // Boolean values are written with bool.ToString, which DeserializeFrom reads back
            // through ParserHelper.TryParse<bool>.
            writer.WriteAttributeString("SilentMode", this.SilentMode.Value.ToString());
            writer.WriteAttributeString("SuppressWarnings", this.SuppressWarnings.Value.ToString());
            writer.WriteAttributeString("IncludeVirtualEntities", this.IncludeVirtualEntities.Value.ToString());
            writer.WriteAttributeString("EnableCurvatureViolation", this.EnableCurvatureViolation.Value.ToString());
            writer.WriteAttributeString("BoundaryConforming", this.BoundaryConforming.Value.ToString());
            writer.WriteAttributeString("DisableDefaultDesignation", this.DisableDefaultDesignation.Value.ToString());
            writer.WriteAttributeString("DisableNodalSmoothing", this.DisableNodalSmoothing.Value.ToString());
            writer.WriteAttributeString("DisableQuadAndHexa", this.DisableQuadAndHexa.Value.ToString());
            writer.WriteAttributeString("EnableConvexityCheck", this.EnableConvexityCheck.Value.ToString());
            writer.WriteAttributeString("IncludeReinforcements", this.IncludeReinforcements.Value.ToString());
            // Integer and double options are written only when IsEnabled is true. A disabled
            // option therefore leaves no attribute, and on load it keeps the default that
            // SetDefault created.
            if (this.ElementDegree.IsEnabled)
                writer.WriteAttributeString("ElementDegree", this.ElementDegree.Value.ToString());
            if (this.MidNodesConflict.IsEnabled)
                writer.WriteAttributeString("MidNodesConflict", this.MidNodesConflict.Value.ToString());
            // Doubles are written with ToInvariantString rather than ToString, unlike the integers
            // and booleans above.
            if (this.DefaultMeshSize.IsEnabled)
                writer.WriteAttributeString("DefaultMeshSize", this.DefaultMeshSize.Value.ToInvariantString());
            if (this.UniformMeshSize.IsEnabled)
                writer.WriteAttributeString("UniformMeshSize", this.UniformMeshSize.Value.ToInvariantString());
            if (this.DefaultCurvatureRate.IsEnabled)
                writer.WriteAttributeString("DefaultCurvatureRate", this.DefaultCurvatureRate.Value.ToInvariantString());
            if (this.CurvatureRateMultFactor.IsEnabled)
                writer.WriteAttributeString("CurvatureRateMultFactor", this.CurvatureRateMultFactor.Value.ToInvariantString());
            if (this.DefaultCurveDensity.IsEnabled)
                writer.WriteAttributeString("DefaultCurveDensity", this.DefaultCurveDensity.Value.ToInvariantString());
            if (this.MeshSizeMultFactor.IsEnabled)
                writer.WriteAttributeString("MeshSizeMultFactor", this.MeshSizeMultFactor.Value.ToInvariantString());
            if (this.UserDefinedEpsilon.IsEnabled)
                writer.WriteAttributeString("UserDefinedEpsilon", this.UserDefinedEpsilon.Value.ToInvariantString());

            // Flags options are stored as their integer value, so a combination of several flags
            // fits in one number. DeserializeFrom assigns it back through IntValue.
            writer.WriteAttributeString("Weighting", this.Weighting.IntValue.ToString());
            writer.WriteAttributeString("MeshQualityReport", this.MeshQualityReport.IntValue.ToString());

            // The geometry filter is written by enum name and parsed back as T3dGeometryFilter on
            // load.
            writer.WriteAttributeString("GeometryFilter", this.GeometryFilter.ToString());
            

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the MeshGenerator element that Serialize writes; an attribute with any other
        /// name is ignored. Because SetDefault runs first, the result depends only on this element,
        /// not on settings left over from a previously loaded project.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            // Resetting first is what makes a missing or unparsable attribute fall back to its
            // default. It also replaces every option object, including the one the epsilon
            // fallback below checks.
            this.SetDefault();

            // Start deserializing
            if (ActiveState.DeserializingImportingWorker != null)
            {
                // Progress is reported only when a background load or import worker is active. It
                // runs on a 0 to 100 scale, with one report at the start and one at the end.
                ProgressReporter.StartNumericCustom(0, 100, "Loading FE mesh generator parameters...");
                ActiveState.DeserializingImportingWorker.ReportProgress(0);
            }

            // The same attribute variable and parse targets are reused for every option in turn;
            // each is overwritten before it is read.
            XAttribute attribute;


            attribute = element.Attribute("SilentMode");
            bool parsedBoolean;
            // Each boolean is assigned only when the attribute exists and parses. If TryParse
            // fails, the option keeps its SetDefault value.
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.SilentMode.Value = parsedBoolean;

            attribute = element.Attribute("SuppressWarnings");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.SuppressWarnings.Value = parsedBoolean;

            attribute = element.Attribute("IncludeVirtualEntities");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.IncludeVirtualEntities.Value = parsedBoolean;

            attribute = element.Attribute("EnableCurvatureViolation");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.EnableCurvatureViolation.Value = parsedBoolean;

            attribute = element.Attribute("BoundaryConforming");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.BoundaryConforming.Value = parsedBoolean;

            attribute = element.Attribute("DisableDefaultDesignation");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.DisableDefaultDesignation.Value = parsedBoolean;

            attribute = element.Attribute("DisableNodalSmoothing");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.DisableNodalSmoothing.Value = parsedBoolean;

            attribute = element.Attribute("DisableQuadAndHexa");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.DisableQuadAndHexa.Value = parsedBoolean;

            attribute = element.Attribute("IncludeReinforcements");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.IncludeReinforcements.Value = parsedBoolean;

            attribute = element.Attribute("EnableConvexityCheck");
            if ((attribute != null) && (ParserHelper.TryParse<bool>(attribute.Value, out parsedBoolean, MessageDisplayType.MLCenter, true)))
                this.EnableConvexityCheck.Value = parsedBoolean;

            // The degree is written straight into Value on the existing option, so the
            // ElementDegree setter does not run. BoundaryConforming keeps what its own attribute
            // above set, even if the two disagree.
            attribute = element.Attribute("ElementDegree");
            int parsedInteger;
            if ((attribute != null) && (ParserHelper.TryParse<int>(attribute.Value, out parsedInteger, MessageDisplayType.MLCenter, true)))
            {
                this.ElementDegree.Value = parsedInteger;
                // Marking the option enabled after a successful read means the next Serialize
                // writes it out again. The same pattern repeats for each integer and double option
                // below.
                this.ElementDegree.IsEnabled = true;
            }

            attribute = element.Attribute("MidNodesConflict");
            if ((attribute != null) && (ParserHelper.TryParse<int>(attribute.Value, out parsedInteger, MessageDisplayType.MLCenter, true)))
            {
                this.MidNodesConflict.Value = parsedInteger;
                this.MidNodesConflict.IsEnabled = true;
            }

            // Mesh sizes are read as given, with no unit conversion, so they stay in the units
            // they were saved in.
            attribute = element.Attribute("DefaultMeshSize");
            double parsedDouble;
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.DefaultMeshSize.Value = parsedDouble;
                this.DefaultMeshSize.IsEnabled = true;
            }

            attribute = element.Attribute("UniformMeshSize");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.UniformMeshSize.Value = parsedDouble;
                this.UniformMeshSize.IsEnabled = true;
            }

            attribute = element.Attribute("DefaultCurvatureRate");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.DefaultCurvatureRate.Value = parsedDouble;
                this.DefaultCurvatureRate.IsEnabled = true;
            }

            attribute = element.Attribute("CurvatureRateMultFactor");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.CurvatureRateMultFactor.Value = parsedDouble;
                this.CurvatureRateMultFactor.IsEnabled = true;
            }

            attribute = element.Attribute("DefaultCurveDensity");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.DefaultCurveDensity.Value = parsedDouble;
                this.DefaultCurveDensity.IsEnabled = true;
            }

            attribute = element.Attribute("MeshSizeMultFactor");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.MeshSizeMultFactor.Value = parsedDouble;
                this.MeshSizeMultFactor.IsEnabled = true;
            }

            // Epsilon has a fallback: when the attribute is missing or fails to parse, the
            // project's coordinate tolerance is used instead. This happens only if that tolerance
            // is above zero and the option is still disabled after SetDefault. For example, a
            // tolerance of 0.0 keeps the converted default from SetDefault.
            attribute = element.Attribute("UserDefinedEpsilon");
            if ((attribute != null) && (ParserHelper.TryParse<double>(attribute.Value, out parsedDouble, MessageDisplayType.MLCenter, true)))
            {
                this.UserDefinedEpsilon.Value = parsedDouble;
                this.UserDefinedEpsilon.IsEnabled = true;
            }
            else if ((ProjectSettings.Instance.CoordinateTolerance > 0.0) && (this.UserDefinedEpsilon.IsEnabled == false))
            { // This hadles cases when coordinate tolerance is supported, but this option is missing in the project/prj file
                // The tolerance is copied as-is with no unit conversion, and IsEnabled is not
                // changed, so whether Serialize writes this value depends on the option's existing
                // enabled state.
                this.UserDefinedEpsilon.Value = ProjectSettings.Instance.CoordinateTolerance;
            }

            // Flags are restored from their integer form through IntValue, mirroring Serialize. A
            // failed parse keeps the default, which is None for weighting and ElementQuality for
            // the report.
            attribute = element.Attribute("Weighting");
            if ((attribute != null) && (ParserHelper.TryParse<int>(attribute.Value, out parsedInteger, MessageDisplayType.MLCenter, true)))
                this.Weighting.IntValue = parsedInteger;

            attribute = element.Attribute("MeshQualityReport");
            if ((attribute != null) && (ParserHelper.TryParse<int>(attribute.Value, out parsedInteger, MessageDisplayType.MLCenter, true)))
                this.MeshQualityReport.IntValue = parsedInteger;

            // The geometry filter is parsed from its enum name. On a missing or bad value it stays
            // AllExceptFrozen from SetDefault, and the final progress report of 100 follows only
            // when a worker is active.
            attribute = element.Attribute("GeometryFilter");
            T3dGeometryFilter t3dFilter;
            if ((attribute != null) && (ParserHelper.TryParse<T3dGeometryFilter>(attribute.Value, out t3dFilter, MessageDisplayType.MLCenter, true)))
                GeometryFilter = t3dFilter;

            // End deserializing
            if (ActiveState.DeserializingImportingWorker != null)
                ActiveState.DeserializingImportingWorker.ReportProgress(100);
        }
        #endregion
    }
}
