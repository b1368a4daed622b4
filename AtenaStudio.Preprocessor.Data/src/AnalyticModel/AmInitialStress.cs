/*
 * Models an initial stress condition on assigned geometry with three independent components, X, Y
 * and Z. Each component has an on/off flag, a stress value with its own unit string, and an
 * optional linear-array form made of a constant plus three coefficients. Setters for the flags,
 * values and units also announce that the BaseParameters summary text changed. InpString turns the
 * active components into LOAD INITIAL STRESS lines for each assigned object. Serialize writes the
 * same fields as XML attributes, and DeserializeFrom reads them back, taking each unit before its
 * value so the value can be converted into default units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Stress values are held in default units. Deserialization converts into them, while Serialize
    /// and BaseParameters convert out to each component's unit string. The linear-array constants
    /// and coefficients are stored exactly as entered and are converted only when InpString writes
    /// input text.
    /// </summary>
    [SerializeName("AmInitialStress")]
    [ClassDisplayString("Initial stress condition")]
    public sealed class AmInitialStress : AmCondition
    {
        /// <summary>
        /// Only the two symbol types are set here; every stress field keeps its C# default (false,
        /// 0 or null) until it is assigned later.
        /// </summary>
        public AmInitialStress(ConditionSubject subjectType)
            : base(subjectType, ConditionType.InitialStress)
        {
            SymbolType = GraphicsSymbolType.SphereWithArrows_In;
            NegativeSymbolType = GraphicsSymbolType.SphereWithArrows_Out;
        }

        /// <summary>
        /// Copies every component's fields from another instance. Flags, values and coefficients go
        /// straight into the backing fields, so no change notification fires for them. The three
        /// unit strings go through their setters and can raise the BaseParameters notification.
        /// CoordinateUnits is a plain auto-property and is copied without notification.
        /// </summary>
        public AmInitialStress(AmInitialStress stress, CloneTypes cloneType)
            : base(stress, cloneType)
        {
            _activateInitialStressX = stress.ActivateInitialStressX;
            _initialStressX = stress.InitialStressX;
            _activateLinearArrayX = stress.ActivateLinearArrayX;
            _kXConstant = stress.KXConstant;
            _aXCoefficient = stress.AXCoefficient;
            _bXCoefficient = stress.BXCoefficient;
            _cXCoefficient = stress.CXCoefficient;
            InitialStressXUnit = stress.InitialStressXUnit;

            _activateInitialStressY = stress.ActivateInitialStressY;
            _initialStressY = stress.InitialStressY;
            _activateLinearArrayY = stress.ActivateLinearArrayY;
            _kYConstant = stress.KYConstant;
            _aYCoefficient = stress.AYCoefficient;
            _bYCoefficient = stress.BYCoefficient;
            _cYCoefficient = stress.CYCoefficient;
            InitialStressYUnit = stress.InitialStressYUnit;

            _activateInitialStressZ = stress.ActivateInitialStressZ;
            _initialStressZ = stress.InitialStressZ;
            _activateLinearArrayZ = stress.ActivateLinearArrayZ;
            _kZConstant = stress.KZConstant;
            _aZCoefficient = stress.AZCoefficient;
            _bZCoefficient = stress.BZCoefficient;
            _cZCoefficient = stress.CZCoefficient;
            InitialStressZUnit = stress.InitialStressZUnit;

            CoordinateUnits = stress.CoordinateUnits;
        }

        #region Properties

        /// <summary>
        /// Queried from UnitsConverter again on every read; nothing is cached here.
        /// </summary>
        public string DefaultStressUnit { get { return UnitsConverter.GetDefaultUnitsFor(nameof(UnitType.STRESS)); } }

        #region InitialStressX

        /// <summary>
        /// X component flag. InpString and BaseParameters read it to decide whether X appears at
        /// all, and it is passed to SetupVectorDirections. The other X fields are still copied and
        /// serialized while it is false.
        /// </summary>
        private bool _activateInitialStressX;
        public bool ActivateInitialStressX
        {
            get { return _activateInitialStressX; }
            set
            {
                // When SetProperty reports a change, the summary text, which depends on this flag,
                // is announced as changed too.
                if (SetProperty(ref _activateInitialStressX, value, nameof(ActivateInitialStressX)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Stored in default stress units. InitialStressXUnit is only the unit used to show and
        /// save it.
        /// </summary>
        private double _initialStressX;
        public double InitialStressX
        {
            get { return _initialStressX; }
            set
            {
                if (SetProperty(ref _initialStressX, value, nameof(InitialStressX)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Turns on the linear-array terms for X in InpString. Setting it does not refresh
        /// BaseParameters, because the summary text never shows the array terms. The same holds for
        /// the constant and coefficient setters below.
        /// </summary>
        private bool _activateLinearArrayX;
        public bool ActivateLinearArrayX
        {
            get { return _activateLinearArrayX; }
            set { SetProperty(ref _activateLinearArrayX, value, nameof(ActivateLinearArrayX)); }
        }

        /// <summary>
        /// Written after "const" in InpString. It is converted as a stress but, unlike the
        /// coefficients, is not multiplied by the coordinate-unit factor.
        /// </summary>
        private double _kXConstant;
        public double KXConstant
        {
            get { return _kXConstant; }
            set { SetProperty(ref _kXConstant, value, nameof(KXConstant)); }
        }

        /// <summary>
        /// Written as coeff_x and scaled in InpString by the inverse-coordinate-unit factor.
        /// BXCoefficient becomes coeff_y. CXCoefficient becomes coeff_z, which is emitted only for
        /// 3D projects.
        /// </summary>
        private double _aXCoefficient;
        public double AXCoefficient
        {
            get { return _aXCoefficient; }
            set { SetProperty(ref _aXCoefficient, value, nameof(AXCoefficient)); }
        }

        private double _bXCoefficient;
        public double BXCoefficient
        {
            get { return _bXCoefficient; }
            set { SetProperty(ref _bXCoefficient, value, nameof(BXCoefficient)); }
        }

        private double _cXCoefficient;
        public double CXCoefficient
        {
            get { return _cXCoefficient; }
            set { SetProperty(ref _cXCoefficient, value, nameof(CXCoefficient)); }
        }

        /// <summary>
        /// Shown in BaseParameters and saved as UnitX. DeserializeFrom sets it before reading X, so
        /// the saved number is converted from this unit.
        /// </summary>
        private string _initialStressXUnit;
        public string InitialStressXUnit
        {
            get { return _initialStressXUnit; }
            set
            {
                if (SetProperty(ref _initialStressXUnit, value, nameof(InitialStressXUnit)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        #endregion

        #region InitialStressY

        /// <summary>
        /// Y component flag. It follows the same pattern as the X flag and also refreshes the
        /// summary text on change.
        /// </summary>
        private bool _activateInitialStressY;
        public bool ActivateInitialStressY
        {
            get { return _activateInitialStressY; }
            set
            {
                if (SetProperty(ref _activateInitialStressY, value, nameof(ActivateInitialStressY)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private double _initialStressY;
        public double InitialStressY
        {
            get { return _initialStressY; }
            set
            {
                if (SetProperty(ref _initialStressY, value, nameof(InitialStressY)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Enables the Y linear-array terms. The K, A, B and C fields below map to const, coeff_x,
        /// coeff_y and coeff_z, exactly as for X.
        /// </summary>
        private bool _activateLinearArrayY;
        public bool ActivateLinearArrayY
        {
            get { return _activateLinearArrayY; }
            set { SetProperty(ref _activateLinearArrayY, value, nameof(ActivateLinearArrayY)); }
        }

        private double _kYConstant;
        public double KYConstant
        {
            get { return _kYConstant; }
            set { SetProperty(ref _kYConstant, value, nameof(KYConstant)); }
        }

        private double _aYCoefficient;
        public double AYCoefficient
        {
            get { return _aYCoefficient; }
            set { SetProperty(ref _aYCoefficient, value, nameof(AYCoefficient)); }
        }

        private double _bYCoefficient;
        public double BYCoefficient
        {
            get { return _bYCoefficient; }
            set { SetProperty(ref _bYCoefficient, value, nameof(BYCoefficient)); }
        }

        private double _cYCoefficient;
        public double CYCoefficient
        {
            get { return _cYCoefficient; }
            set { SetProperty(ref _cYCoefficient, value, nameof(CYCoefficient)); }
        }

        private string _initialStressYUnit;
        public string InitialStressYUnit
        {
            get { return _initialStressYUnit; }
            set
            {
                if (SetProperty(ref _initialStressYUnit, value, nameof(InitialStressYUnit)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        #endregion

        #region InitialStressZ

        /// <summary>
        /// Z component flag. It follows the same pattern as the X and Y flags.
        /// </summary>
        private bool _activateInitialStressZ;
        public bool ActivateInitialStressZ
        {
            get { return _activateInitialStressZ; }
            set
            {
                if (SetProperty(ref _activateInitialStressZ, value, nameof(ActivateInitialStressZ)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private double _initialStressZ;
        public double InitialStressZ
        {
            get { return _initialStressZ; }
            set
            {
                if (SetProperty(ref _initialStressZ, value, nameof(InitialStressZ)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Enables the Z linear-array terms. The fields below play the same roles as their X and Y
        /// counterparts.
        /// </summary>
        private bool _activateLinearArrayZ;
        public bool ActivateLinearArrayZ
        {
            get { return _activateLinearArrayZ; }
            set { SetProperty(ref _activateLinearArrayZ, value, nameof(ActivateLinearArrayZ)); }
        }

        private double _kZConstant;
        public double KZConstant
        {
            get { return _kZConstant; }
            set { SetProperty(ref _kZConstant, value, nameof(KZConstant)); }
        }

        private double _aZCoefficient;
        public double AZCoefficient
        {
            get { return _aZCoefficient; }
            set { SetProperty(ref _aZCoefficient, value, nameof(AZCoefficient)); }
        }

        private double _bZCoefficient;
        public double BZCoefficient
        {
            get { return _bZCoefficient; }
            set { SetProperty(ref _bZCoefficient, value, nameof(BZCoefficient)); }
        }

        private double _cZCoefficient;
        public double CZCoefficient
        {
            get { return _cZCoefficient; }
            set { SetProperty(ref _cZCoefficient, value, nameof(CZCoefficient)); }
        }

        private string _initialStressZUnit;
        public string InitialStressZUnit
        {
            get { return _initialStressZUnit; }
            set
            {
                if (SetProperty(ref _initialStressZUnit, value, nameof(InitialStressZUnit)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so changes raise no notification. InpString appends "^-1" to it to
        /// name the unit of the linear-array coefficients; a null value gives just "^-1".
        /// </summary>
        public string CoordinateUnits { get; set; }

        /// <summary>
        /// Both overrides return fixed values that do not depend on which components are active.
        /// </summary>
        public override bool RepresentVectorDirectionWithMoreSymbols { get { return true; } }
        public override bool IsInLCS { get { return true; } }

        public override List<CcVector3d> VectorDirections
        {
            get
            {
                // Rebuilt on every read from the three flags and the three stress values, so it
                // always reflects the current properties.
                var vect = SetupVectorDirections(ActivateInitialStressX, ActivateInitialStressY, ActivateInitialStressZ,
                    InitialStressX, InitialStressY, InitialStressZ);
                return vect;
            }
        }

        public override string BaseParameters
        {
            get
            {
                // Each component is converted from default units into its own unit and formatted
                // with the view format. This happens even for an inactive component, which is then
                // dropped.
                var initStressX = $"{UnitsConverter.ConvertToUserUnits(InitialStressXUnit, InitialStressX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} {InitialStressXUnit}";
                var initStressY = $"{UnitsConverter.ConvertToUserUnits(InitialStressYUnit, InitialStressY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} {InitialStressYUnit}";
                var initStressZ = $"{UnitsConverter.ConvertToUserUnits(InitialStressZUnit, InitialStressZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} {InitialStressZUnit}";
                // Each active part ends in a separator, and TrimEnd removes the trailing comma and
                // spaces. Example: with X and Z active, formatted as 2 and 5 in unit u, the text
                // is "X=2 u, Z=5 u," before trimming and "X=2 u, Z=5 u" after. With no component
                // active the result is empty.
                return $"{(ActivateInitialStressX ? $"X={initStressX}, " : string.Empty)}{(ActivateInitialStressY ? $"Y={initStressY}, " : string.Empty)}{(ActivateInitialStressZ ? $"Z={initStressZ}," : string.Empty)}".TrimEnd(',', ' ');
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The base rules are set first and the initial stress rules are appended to _rules after
        /// them, so the base part always comes first.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesInitialStress);
        }

        /// <summary>
        /// Keys are property names written as strings, so a renamed property would no longer match
        /// its label key. No labels are set here for the constants or coefficients.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["InitialStressX"] = Localization.Analysis.InitialStressX;
            _propertyLabels["InitialStressY"] = Localization.Analysis.InitialStressY;
            _propertyLabels["InitialStressZ"] = Localization.Analysis.InitialStressZ;
            _propertyLabels["ActivateLinearArrayX"] = Localization.Analysis.LinearArrayX;
            _propertyLabels["ActivateLinearArrayY"] = Localization.Analysis.LinearArrayY;
            _propertyLabels["ActivateLinearArrayZ"] = Localization.Analysis.LinearArrayZ;
            _propertyLabels["CoordinateUnits"] = Localization.Analysis.CoordinateUnits;
        }

        /// <summary>
        /// Applies the initial-stress defaults table through SetDefaultValues; base.SetDefault is
        /// not called here.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialStress);
        }

        /// <summary>
        /// Delegates to the copy constructor, so every field copied there is carried into the
        /// clone.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmInitialStress(this, cloneType);
        }

        /// <summary>
        /// Writes a header via InpStringHeader, then visits each assigned geometry object in
        /// ascending Id order. An object with an element type, or any object when the condition is
        /// selection-only, gets one line per active component. Any other object goes to
        /// InpStringMissingElType instead. All numbers are formatted with the project's
        /// input-values format.
        /// </summary>
        public override string InpString()
        {
            var sb = new StringBuilder();
            InpStringHeader(ConditionType, sb);

            var format = ProjectSettings.Instance.InpValuesFormat;
            // Sorting by Id gives the same line order whatever order AssignedGeometry holds its
            // objects in.
            var conditionAssignment = AssignedGeometry.OrderBy(g => g.Id);
            foreach (GmObject gmObj in conditionAssignment)
            {
                if (CanAssignOnlyToSelection || gmObj.ElementType != null)
                {
                    // Added to every line for this object when it has a construction process. The
                    // trailing space keeps the next token separate.
                    string considerConstructionTime = gmObj.ConstructionProcess != null ? "CONSIDER_CONSTR_TIME " : string.Empty;

                    if (ActivateInitialStressX)
                    {
                        // Each line has this shape: the selection prefix, then the optional array
                        // terms, then VALUE X. Example with no array, no construction process and
                        // selection names g and e: LOAD INITIAL STRESS GROUP SELECTION "g" ELEMENT
                        // SELECTION "e" VALUE X 3.
                        sb.FormatInvariantAppend("   LOAD INITIAL STRESS GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}",
                            gmObj.SelectionNameG(CanAssignOnlyToSelection), gmObj.SelectionNameE(CanAssignOnlyToSelection), considerConstructionTime);
                        if (ActivateLinearArrayX)
                        {
                            // Converts 1 per coordinate unit into the base unit system, giving the
                            // factor that rescales the a, b and c coefficients. Example: with a
                            // factor of 0.001 and an A coefficient that converts to 2000 as a
                            // stress, the output is coeff_x 2. The constant is not multiplied by
                            // this factor.
                            var conversionFactor = UnitsConverter.Convert(nameof(UnitType.LENGTH_DEPENDENCY), CoordinateUnits + "^-1", 1.0, PreProject.Instance.UnitsBaseSystem);
                            var kConstant = UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), KXConstant);
                            var aCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), AXCoefficient);
                            var bCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), BXCoefficient);
                            sb.FormatInvariantAppend("const {0:" + format + "} coeff_x {1:" + format + "} coeff_y {2:" + format + "} ",
                                kConstant, aCoefficient, bCoefficient);

                            // coeff_z is appended only for Atena3D projects. In any other space
                            // type the C coefficient stays stored but is not written.
                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                var cCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), CXCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + format + "} ", cCoefficient);
                            }
                        }
                        // The appended line break closes this component's line, so each active
                        // component produces its own line.
                        sb.FormatInvariantAppendLine("VALUE X {0:" + format + "}",
                            UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), InitialStressX));
                    }

                    // Same layout as X, built from the Y fields. The conversion factor is computed
                    // again here rather than shared.
                    if (ActivateInitialStressY)
                    {
                        sb.FormatInvariantAppend("   LOAD INITIAL STRESS GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}",
                            gmObj.SelectionNameG(CanAssignOnlyToSelection), gmObj.SelectionNameE(CanAssignOnlyToSelection), considerConstructionTime);
                        if (ActivateLinearArrayY)
                        {
                            var conversionFactor = UnitsConverter.Convert(nameof(UnitType.LENGTH_DEPENDENCY), CoordinateUnits + "^-1", 1.0, PreProject.Instance.UnitsBaseSystem);
                            var kConstant = UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), KYConstant);
                            var aCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), AYCoefficient);
                            var bCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), BYCoefficient);
                            sb.FormatInvariantAppend("const {0:" + format + "} coeff_x {1:" + format + "} coeff_y {2:" + format + "} ",
                                kConstant, aCoefficient, bCoefficient);

                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                var cCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), CYCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + format + "} ", cCoefficient);
                            }
                        }
                        sb.FormatInvariantAppendLine("VALUE Y {0:" + format + "}",
                            UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), InitialStressY));
                    }

                    // Same layout as X, built from the Z fields.
                    if (ActivateInitialStressZ)
                    {
                        sb.FormatInvariantAppend("   LOAD INITIAL STRESS GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}",
                            gmObj.SelectionNameG(CanAssignOnlyToSelection), gmObj.SelectionNameE(CanAssignOnlyToSelection), considerConstructionTime);
                        if (ActivateLinearArrayZ)
                        {
                            var conversionFactor = UnitsConverter.Convert(nameof(UnitType.LENGTH_DEPENDENCY), CoordinateUnits + "^-1", 1.0, PreProject.Instance.UnitsBaseSystem);
                            var kConstant = UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), KZConstant);
                            var aCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), AZCoefficient);
                            var bCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), BZCoefficient);
                            sb.FormatInvariantAppend("const {0:" + format + "} coeff_x {1:" + format + "} coeff_y {2:" + format + "} ",
                                kConstant, aCoefficient, bCoefficient);

                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                var cCoefficient = conversionFactor * UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), CZCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + format + "} ", cCoefficient);
                            }
                        }
                        sb.FormatInvariantAppendLine("VALUE Z {0:" + format + "}",
                            UnitsConverter.ConvertToInp(nameof(UnitType.STRESS), InitialStressZ));
                    }
                }
                else
                {
                    // Hands the object to the base helper. This method writes no LOAD lines for
                    // it.
                    InpStringMissingElType(gmObj, sb, true);
                }
            }
            // An empty AssignedGeometry yields only the header text.
            return sb.ToString();
        }

        /// <summary>
        /// Opens one element named by the class's SerializeName attribute, lets the base write its
        /// part, then adds this class's fields as attributes. Flags are written with bool.ToString.
        /// Constants and coefficients are written as stored, with invariant formatting.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            //Serialize extended parameters
            writer.WriteAttributeString("ActivateX", ActivateInitialStressX.ToString());
            // ConvertToUserUnits turns the stored default-unit value into UnitX units;
            // DeserializeFrom undoes this with ConvertToDefaultUnits and the same unit.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(InitialStressXUnit, InitialStressX).ToInvariantString());
            writer.WriteAttributeString("UnitX", InitialStressXUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArrayX", ActivateLinearArrayX.ToString());
            writer.WriteAttributeString("KXConstant", KXConstant.ToInvariantString());
            writer.WriteAttributeString("AXCoefficient", AXCoefficient.ToInvariantString());
            writer.WriteAttributeString("BXCoefficient", BXCoefficient.ToInvariantString());
            writer.WriteAttributeString("CXCoefficient", CXCoefficient.ToInvariantString());

            writer.WriteAttributeString("ActivateY", ActivateInitialStressY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(InitialStressYUnit, InitialStressY).ToInvariantString());
            writer.WriteAttributeString("UnitY", InitialStressYUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArrayY", ActivateLinearArrayY.ToString());
            writer.WriteAttributeString("KYConstant", KYConstant.ToInvariantString());
            writer.WriteAttributeString("AYCoefficient", AYCoefficient.ToInvariantString());
            writer.WriteAttributeString("BYCoefficient", BYCoefficient.ToInvariantString());
            writer.WriteAttributeString("CYCoefficient", CYCoefficient.ToInvariantString());

            writer.WriteAttributeString("ActivateZ", ActivateInitialStressZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(InitialStressZUnit, InitialStressZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", InitialStressZUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArrayZ", ActivateLinearArrayZ.ToString());
            writer.WriteAttributeString("KZConstant", KZConstant.ToInvariantString());
            writer.WriteAttributeString("AZCoefficient", AZCoefficient.ToInvariantString());
            writer.WriteAttributeString("BZCoefficient", BZCoefficient.ToInvariantString());
            writer.WriteAttributeString("CZCoefficient", CZCoefficient.ToInvariantString());

            // Saved so that InpString can rebuild the coefficient scale factor after the project
            // is loaded.
            writer.WriteAttributeString("CoordinateUnits", CoordinateUnits.ToString());

            // Closes the element opened at the start; the base output and all attributes fall
            // between the two calls.
            writer.WriteEndElement();
        }

        /// <summary>
        /// The new modifier hides the base static factory. Returns null when the subject type
        /// cannot be read; otherwise it builds a fresh instance and fills it through
        /// DeserializeFrom.
        /// </summary>
        public static new AmInitialStress DeserializeFromProject(XElement element)
        {
            ConditionSubject subjType;
            if (!TryDeserializeConstructorParameters(element, out subjType)) return null;

            var condition = new AmInitialStress(subjType);
            condition.DeserializeFrom(element);
            return condition;
        }

        /// <summary>
        /// Every attribute is optional: a missing attribute, or one that fails to parse, leaves the
        /// property unchanged. Values go through the property setters, so change notifications fire
        /// while loading.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            var attribute = element.Attribute("ActivateX");
            if (attribute != null)
            {
                bool resA;
                if (ParserHelper.TryParse(attribute.Value, out resA, MessageDisplayType.MLCenter, true)) ActivateInitialStressX = resA;
            }

            // The unit is read before X so that ConvertToDefaultUnits uses the saved unit. If
            // UnitX is absent, the current InitialStressXUnit is used instead.
            attribute = element.Attribute("UnitX");
            if (attribute != null) InitialStressXUnit = attribute.Value;
            attribute = element.Attribute("X");
            if (attribute != null)
            {
                double resI;
                if (ParserHelper.TryParse(attribute.Value, out resI, MessageDisplayType.MLCenter, true))
                    InitialStressX = UnitsConverter.ConvertToDefaultUnits(InitialStressXUnit, resI);
            }

            attribute = element.Attribute("ActivateLinearArrayX");
            if (attribute != null)
            {
                bool resALA;
                if (ParserHelper.TryParse(attribute.Value, out resALA, MessageDisplayType.MLCenter, true)) ActivateLinearArrayX = resALA;
            }

            // Constants and coefficients are read without unit conversion, matching how Serialize
            // writes them.
            attribute = element.Attribute("KXConstant");
            if (attribute != null)
            {
                double resKXConst;
                if (ParserHelper.TryParse(attribute.Value, out resKXConst, MessageDisplayType.MLCenter, true)) KXConstant = resKXConst;
            }

            attribute = element.Attribute("AXCoefficient");
            if (attribute != null)
            {
                double resAXCoef;
                if (ParserHelper.TryParse(attribute.Value, out resAXCoef, MessageDisplayType.MLCenter, true)) AXCoefficient = resAXCoef;
            }

            attribute = element.Attribute("BXCoefficient");
            if (attribute != null)
            {
                double resBXCoef;
                if (ParserHelper.TryParse(attribute.Value, out resBXCoef, MessageDisplayType.MLCenter, true)) BXCoefficient = resBXCoef;
            }

            attribute = element.Attribute("CXCoefficient");
            if (attribute != null)
            {
                double resCXCoef;
                if (ParserHelper.TryParse(attribute.Value, out resCXCoef, MessageDisplayType.MLCenter, true)) CXCoefficient = resCXCoef;
            }

            attribute = element.Attribute("ActivateY");
            if (attribute != null)
            {
                bool resA;
                if (ParserHelper.TryParse(attribute.Value, out resA, MessageDisplayType.MLCenter, true)) ActivateInitialStressY = resA;
            }

            // Same unit-before-value order as for X.
            attribute = element.Attribute("UnitY");
            if (attribute != null) InitialStressYUnit = attribute.Value;
            attribute = element.Attribute("Y");
            if (attribute != null)
            {
                double resI;
                if (ParserHelper.TryParse(attribute.Value, out resI, MessageDisplayType.MLCenter, true))
                    InitialStressY = UnitsConverter.ConvertToDefaultUnits(InitialStressYUnit, resI);
            }

            attribute = element.Attribute("ActivateLinearArrayY");
            if (attribute != null)
            {
                bool resALA;
                if (ParserHelper.TryParse(attribute.Value, out resALA, MessageDisplayType.MLCenter, true)) ActivateLinearArrayY = resALA;
            }

            attribute = element.Attribute("KYConstant");
            if (attribute != null)
            {
                double resKYConst;
                if (ParserHelper.TryParse(attribute.Value, out resKYConst, MessageDisplayType.MLCenter, true)) KYConstant = resKYConst;
            }

            attribute = element.Attribute("AYCoefficient");
            if (attribute != null)
            {
                double resAYCoef;
                if (ParserHelper.TryParse(attribute.Value, out resAYCoef, MessageDisplayType.MLCenter, true)) AYCoefficient = resAYCoef;
            }

            attribute = element.Attribute("BYCoefficient");
            if (attribute != null)
            {
                double resBYCoef;
                if (ParserHelper.TryParse(attribute.Value, out resBYCoef, MessageDisplayType.MLCenter, true)) BYCoefficient = resBYCoef;
            }

            attribute = element.Attribute("CYCoefficient");
            if (attribute != null)
            {
                double resCYCoef;
                if (ParserHelper.TryParse(attribute.Value, out resCYCoef, MessageDisplayType.MLCenter, true)) CYCoefficient = resCYCoef;
            }

            attribute = element.Attribute("ActivateZ");
            if (attribute != null)
            {
                bool resA;
                if (ParserHelper.TryParse(attribute.Value, out resA, MessageDisplayType.MLCenter, true)) ActivateInitialStressZ = resA;
            }

            // Same unit-before-value order as for X and Y.
            attribute = element.Attribute("UnitZ");
            if (attribute != null) InitialStressZUnit = attribute.Value;
            attribute = element.Attribute("Z");
            if (attribute != null)
            {
                double resI;
                if (ParserHelper.TryParse(attribute.Value, out resI, MessageDisplayType.MLCenter, true))
                    InitialStressZ = UnitsConverter.ConvertToDefaultUnits(InitialStressZUnit, resI);
            }

            attribute = element.Attribute("ActivateLinearArrayZ");
            if (attribute != null)
            {
                bool resALA;
                if (ParserHelper.TryParse(attribute.Value, out resALA, MessageDisplayType.MLCenter, true)) ActivateLinearArrayZ = resALA;
            }

            attribute = element.Attribute("KZConstant");
            if (attribute != null)
            {
                double resKZConst;
                if (ParserHelper.TryParse(attribute.Value, out resKZConst, MessageDisplayType.MLCenter, true)) KZConstant = resKZConst;
            }

            attribute = element.Attribute("AZCoefficient");
            if (attribute != null)
            {
                double resAZCoef;
                if (ParserHelper.TryParse(attribute.Value, out resAZCoef, MessageDisplayType.MLCenter, true)) AZCoefficient = resAZCoef;
            }

            attribute = element.Attribute("BZCoefficient");
            if (attribute != null)
            {
                double resBZCoef;
                if (ParserHelper.TryParse(attribute.Value, out resBZCoef, MessageDisplayType.MLCenter, true)) BZCoefficient = resBZCoef;
            }

            attribute = element.Attribute("CZCoefficient");
            if (attribute != null)
            {
                double resCZCoef;
                if (ParserHelper.TryParse(attribute.Value, out resCZCoef, MessageDisplayType.MLCenter, true)) CZCoefficient = resCZCoef;
            }

            // Read last. No value above depends on it, since only InpString uses it.
            attribute = element.Attribute("CoordinateUnits");
            if (attribute != null) CoordinateUnits = attribute.Value;
        }

        #endregion
    }
}
