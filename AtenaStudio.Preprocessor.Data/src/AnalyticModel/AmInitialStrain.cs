/*
 * Holds an initial strain condition with three independent axes (X, Y, Z), each with an activation
 * flag, a strain value, a unit string and an optional linear variation made of a constant and
 * per-coordinate coefficients. Setters for activation, value and unit also raise a change for
 * BaseParameters, so the one-line summary stays current; the linear variation setters do not,
 * because the summary never shows them. InpString turns the active axes into one LOAD INITIAL
 * STRAIN statement per axis for every assigned geometry object, converting percent values and
 * rescaling coordinate coefficients by the coordinate unit. Serialize writes strain values in user
 * units next to their unit, and DeserializeFrom reads each unit before its value so it can convert
 * back with the same unit.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// The SerializeName value is what Serialize looks up through AttributeHelper and uses as the
    /// XML element name, so changing it changes the element written to project files.
    /// </summary>
    [SerializeName("AmInitialStrain")]
    [ClassDisplayString("Initial strain condition")]
    public sealed class AmInitialStrain : AmCondition
    {
        #region Constructors and Destructors
        /// <summary>
        /// Used for new conditions and by DeserializeFromProject; it sets the symbol for positive
        /// strain (arrows pointing out) and the one for negative strain (arrows pointing in), and
        /// leaves all axis data at field defaults until defaults or deserialized values are
        /// applied.
        /// </summary>
        public AmInitialStrain(ConditionSubject subjectType) : base(subjectType, ConditionType.InitialStrain)
        {
            SymbolType = GraphicsSymbolType.SphereWithArrows_Out;
            NegativeSymbolType = GraphicsSymbolType.SphereWithArrows_In;
        }

        /// <summary>
        /// Copies every axis field straight into the backing fields, so these assignments raise no
        /// change notifications; only the three unit properties go through their setters and may
        /// raise a BaseParameters change. Any new per-axis field has to be added here as well, or
        /// clones made through CreateClone will silently lose it.
        /// </summary>
        public AmInitialStrain(AmInitialStrain strain, CloneTypes cloneType) : base(strain, cloneType)
        {
            _activateInitialStrainX = strain.ActivateInitialStrainX;
            _initialStrainX = strain.InitialStrainX;
            _activateLinearArrayX = strain.ActivateLinearArrayX;
            _kXConstant = strain.KXConstant;
            _aXCoefficient = strain.AXCoefficient;
            _bXCoefficient = strain.BXCoefficient;
            _cXCoefficient = strain.CXCoefficient;
            InitialStrainXUnit = strain.InitialStrainXUnit;
            _activateInitialStrainY = strain.ActivateInitialStrainY;
            _initialStrainY = strain.InitialStrainY;
            _activateLinearArrayY = strain.ActivateLinearArrayY;
            _kYConstant = strain.KYConstant;
            _aYCoefficient = strain.AYCoefficient;
            _bYCoefficient = strain.BYCoefficient;
            _cYCoefficient = strain.CYCoefficient;
            InitialStrainYUnit = strain.InitialStrainYUnit;
            _activateInitialStrainZ = strain.ActivateInitialStrainZ;
            _initialStrainZ = strain.InitialStrainZ;
            _activateLinearArrayZ = strain.ActivateLinearArrayZ;
            _kZConstant = strain.KZConstant;
            _aZCoefficient = strain.AZCoefficient;
            _bZCoefficient = strain.BZCoefficient;
            _cZCoefficient = strain.CZCoefficient;
            InitialStrainZUnit = strain.InitialStrainZUnit;

            CoordinateUnits = strain.CoordinateUnits;
        }
        #endregion

        /// <summary>
        /// Jedinica s defaultnom precizijom, pošto vrijednost procenta unosi korisnik u procentima i treba ostati tako prikazana.
        /// </summary>
        public string DefaultPercentUnit => UnitsConverter.GetDefaultUnitsFor("PERCENT");

        #region Initial Strain X
        // Strain X
        private bool _activateInitialStrainX;
        /// <summary>
        /// Turning an axis on or off changes what BaseParameters shows, which axes VectorDirections
        /// reports and which statements InpString writes. The extra notification is only raised
        /// when SetProperty reports that the stored value actually changed.
        /// </summary>
        public bool ActivateInitialStrainX
        {
            get
            {
                return _activateInitialStrainX;
            }
            set
            {
                if (SetProperty(ref _activateInitialStrainX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Kept in default units: DeserializeFrom converts the file value into default units before
        /// storing it, while BaseParameters and Serialize convert back to the user unit named by
        /// InitialStrainXUnit.
        /// </summary>
        private double _initialStrainX;
        public double InitialStrainX
        {
            get
            {
                return _initialStrainX;
            }
            set
            {
                if (SetProperty(ref _initialStrainX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        #endregion
        #region Initial Strain Y
        // Strain Y
        private bool _activateInitialStrainY;
        /// <summary>
        /// Same role as ActivateInitialStrainX, for the Y axis.
        /// </summary>
        public bool ActivateInitialStrainY
        {
            get
            {
                return _activateInitialStrainY;
            }
            set
            {
                if (SetProperty(ref _activateInitialStrainY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private double _initialStrainY;
        /// <summary>
        /// Y counterpart of InitialStrainX, also stored in default units and converted with
        /// InitialStrainYUnit.
        /// </summary>
        public double InitialStrainY
        {
            get
            {
                return _initialStrainY;
            }
            set
            {
                if (SetProperty(ref _initialStrainY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        #endregion
        #region Initial Strain Z
        // Strain Z
        private bool _activateInitialStrainZ;
        /// <summary>
        /// Same role as ActivateInitialStrainX, for the Z axis.
        /// </summary>
        public bool ActivateInitialStrainZ
        {
            get
            {
                return _activateInitialStrainZ;
            }
            set
            {
                if (SetProperty(ref _activateInitialStrainZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private double _initialStrainZ;
        /// <summary>
        /// Z counterpart of InitialStrainX, converted with InitialStrainZUnit.
        /// </summary>
        public double InitialStrainZ
        {
            get
            {
                return _initialStrainZ;
            }
            set
            {
                if (SetProperty(ref _initialStrainZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        #endregion

        #region Linear Arrays
        // Linear array X
        private bool _activateLinearArrayX;
        /// <summary>
        /// InpString only reads this flag inside an active X axis, so it has no effect while
        /// ActivateInitialStrainX is false. It raises no BaseParameters change because the summary
        /// does not include the linear variation.
        /// </summary>
        public bool ActivateLinearArrayX
        {
            get
            {
                return _activateLinearArrayX;
            }
            set
            {
                SetProperty(ref _activateLinearArrayX, value);
            }
        }
        private double _kXConstant;
        /// <summary>
        /// Written as the const term of the X statement after a PERCENT conversion; it is not
        /// multiplied by the coordinate factor.
        /// </summary>
        public double KXConstant
        {
            get { return _kXConstant; }
            set { SetProperty(ref _kXConstant, value); }
        }
        private double _aXCoefficient;
        /// <summary>
        /// Multiplies the x coordinate in the X statement; InpString converts it as PERCENT and
        /// then scales it by the inverse coordinate unit factor.
        /// </summary>
        public double AXCoefficient
        {
            get { return _aXCoefficient; }
            set { SetProperty(ref _aXCoefficient, value); }
        }
        private double _bXCoefficient;
        /// <summary>
        /// Multiplies the y coordinate in the X statement, converted and scaled like AXCoefficient.
        /// </summary>
        public double BXCoefficient
        {
            get { return _bXCoefficient; }
            set { SetProperty(ref _bXCoefficient, value); }
        }
        private double _cXCoefficient;
        /// <summary>
        /// Multiplies the z coordinate in the X statement; InpString writes it only for a 3D
        /// project, so in 2D it is kept and saved but never exported.
        /// </summary>
        public double CXCoefficient
        {
            get { return _cXCoefficient; }
            set { SetProperty(ref _cXCoefficient, value); }
        }

        // Linear array Y
        private bool _activateLinearArrayY;
        /// <summary>
        /// Y axis linear variation flag, only read when ActivateInitialStrainY is true.
        /// </summary>
        public bool ActivateLinearArrayY
        {
            get
            {
                return _activateLinearArrayY;
            }
            set
            {
                SetProperty(ref _activateLinearArrayY, value);
            }
        }
        private double _kYConstant;
        /// <summary>
        /// Y axis counterparts of the X constant and coefficients, with the same conversions and
        /// the same 3D-only rule for CYCoefficient.
        /// </summary>
        public double KYConstant
        {
            get { return _kYConstant; }
            set { SetProperty(ref _kYConstant, value); }
        }
        private double _aYCoefficient;
        public double AYCoefficient
        {
            get { return _aYCoefficient; }
            set { SetProperty(ref _aYCoefficient, value); }
        }
        private double _bYCoefficient;
        public double BYCoefficient
        {
            get { return _bYCoefficient; }
            set { SetProperty(ref _bYCoefficient, value); }
        }
        private double _cYCoefficient;
        public double CYCoefficient
        {
            get { return _cYCoefficient; }
            set { SetProperty(ref _cYCoefficient, value); }
        }

        // Linear array Z
        private bool _activateLinearArrayZ;
        /// <summary>
        /// Z axis linear variation flag, only read when ActivateInitialStrainZ is true.
        /// </summary>
        public bool ActivateLinearArrayZ
        {
            get
            {
                return _activateLinearArrayZ;
            }
            set
            {
                SetProperty(ref _activateLinearArrayZ, value);
            }
        }
        private double _kZConstant;
        /// <summary>
        /// Z axis counterparts of the X constant and coefficients; CZCoefficient is only exported
        /// for a 3D project.
        /// </summary>
        public double KZConstant
        {
            get { return _kZConstant; }
            set { SetProperty(ref _kZConstant, value); }
        }
        private double _aZCoefficient;
        public double AZCoefficient
        {
            get { return _aZCoefficient; }
            set { SetProperty(ref _aZCoefficient, value); }
        }
        private double _bZCoefficient;
        public double BZCoefficient
        {
            get { return _bZCoefficient; }
            set { SetProperty(ref _bZCoefficient, value); }
        }
        private double _cZCoefficient;
        public double CZCoefficient
        {
            get { return _cZCoefficient; }
            set { SetProperty(ref _cZCoefficient, value); }
        }
        #endregion

        #region Initial Strain X, Y, Z Units

        // Units
        private string _initialStrainXUnit;
        /// <summary>
        /// Unit names used by UnitsConverter for the matching strain value: converting to user
        /// units for display and saving, and to default units on load. They are also printed after
        /// each value in BaseParameters, so a unit change raises a summary update.
        /// </summary>
        public string InitialStrainXUnit
        {
            get
            {
                return _initialStrainXUnit;
            }
            set
            {
                if (SetProperty(ref _initialStrainXUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        private string _initialStrainYUnit;
        public string InitialStrainYUnit
        {
            get
            {
                return _initialStrainYUnit;
            }
            set
            {
                if (SetProperty(ref _initialStrainYUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        private string _initialStrainZUnit;
        public string InitialStrainZUnit
        {
            get
            {
                return _initialStrainZUnit;
            }
            set
            {
                if (SetProperty(ref _initialStrainZUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        #endregion
        #region Coordinate Units
        /// <summary>
        /// Length unit of the coordinates in the linear variation. InpString appends "^-1" to it,
        /// so a value of "mm" becomes the unit "mm^-1". It raises no notification, because nothing
        /// shown here depends on it.
        /// </summary>
        public string CoordinateUnits
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Rebuilt on every read from the current activation flags and values, so it needs no cache
        /// invalidation when an axis changes.
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            get { return SetupVectorDirections(ActivateInitialStrainX, ActivateInitialStrainY, ActivateInitialStrainZ, InitialStrainX, InitialStrainY, InitialStrainZ); }
        }
        public override bool RepresentVectorDirectionWithMoreSymbols { get { return true; } }
        public override bool IsInLCS => true;

        #region AbstractCondition overrides

        /// <summary>
        /// Each active axis adds "Axis=value unit, " with the value converted to user units and
        /// formatted with the view format; inactive axes add nothing, and the trailing separators
        /// are trimmed. With X shown as 0.2 and Z as 0.1, both in unit u, and Y off, the parts are
        /// "X=0.2 u, " and "Z=0.1 u,", and the trim gives "X=0.2 u, Z=0.1 u". With no active axis
        /// the result is an empty string.
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                string initStrainX = UnitsConverter.ConvertToUserUnits(InitialStrainXUnit, InitialStrainX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + InitialStrainXUnit;
                string initStrainY = UnitsConverter.ConvertToUserUnits(InitialStrainYUnit, InitialStrainY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + InitialStrainYUnit;
                string initStrainZ = UnitsConverter.ConvertToUserUnits(InitialStrainZUnit, InitialStrainZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + InitialStrainZUnit;

                string x = ActivateInitialStrainX ? "X=" + initStrainX + ", " : string.Empty;
                string y = ActivateInitialStrainY ? "Y=" + initStrainY + ", " : string.Empty;
                string z = ActivateInitialStrainZ ? "Z=" + initStrainZ + "," : string.Empty;

                return string.Format("{0}{1}{2}", x, y, z).TrimEnd(',', ' ');
            }
        }



        /// <summary>
        /// The base rules are added first and the initial strain rules are appended after them.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            _rules.Append(AmConditionConstants.RulesInitialStrain);
        }

        /// <summary>
        /// Keys must match property names exactly, because the map pairs each property name with
        /// its localized label.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels["InitialStrainX"] = Analysis.InitialStrainX;
            _propertyLabels["InitialStrainY"] = Analysis.InitialStrainY;
            _propertyLabels["InitialStrainZ"] = Analysis.InitialStrainZ;
            _propertyLabels["ActivateLinearArrayX"] = Analysis.LinearArrayX;
            _propertyLabels["ActivateLinearArrayY"] = Analysis.LinearArrayY;
            _propertyLabels["ActivateLinearArrayZ"] = Analysis.LinearArrayZ;
            _propertyLabels["CoordinateUnits"] = Analysis.CoordinateUnits;
        }

        /// <summary>
        /// Loads the default values stored for initial strain conditions onto this instance.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialStrain);
        }

        /// <summary>
        /// Goes through the copy constructor, so a clone holds the same axis settings and units as
        /// this instance.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmInitialStrain(this, cloneType);
        }

        /// <summary>
        /// The header is written once, then statements for each assigned object in ascending Id
        /// order, which keeps the output stable between runs. Within one object the order is X, Y,
        /// Z, and only active axes produce a line.
        /// </summary>
        public override string InpString()
        {
            StringBuilder sb = new StringBuilder();

            InpStringHeader(ConditionType, sb);

            string pf = ProjectSettings.Instance.InpValuesFormat;

            foreach (GmObject asg in AssignedGeometry.OrderBy(g => g.Id))
            {
                // An object without an element type is only exported when the condition can be
                // assigned only to a selection; otherwise it goes to InpStringMissingElType
                // instead.
                if (CanAssignOnlyToSelection || asg.ElementType != null)
                {
                    // The CONSIDER_CONSTR_TIME token is appended to every statement for objects
                    // that have a construction process, and is left out for all other objects.
                    string duringConstruction = asg.ConstructionProcess != null ? "CONSIDER_CONSTR_TIME " : string.Empty;

                    // INITIAL_STRAIN X
                    if (ActivateInitialStrainX)
                    {
                        // Each active axis repeats the full group and element selection, so one
                        // object with all three axes active produces three separate statements.
                        sb.FormatInvariantAppend("   LOAD INITIAL STRAIN GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}", asg.SelectionNameG(CanAssignOnlyToSelection), asg.SelectionNameE(CanAssignOnlyToSelection), duringConstruction);
                        // Ako je aktivirano linear array
                        if (ActivateLinearArrayX)
                        {
                            // Converts the value 1 from the inverse coordinate unit into the
                            // project base unit system. The result scales only the coordinate
                            // coefficients, because they are given per unit of coordinate length;
                            // the constant has no length dimension and stays unscaled.
                            double linearArrayCoeff = UnitsConverter.Convert("LENGTH_DEPENDENCY", CoordinateUnits + "^-1", 1, PreProject.Instance.UnitsBaseSystem);
                            double constantCoeff = UnitsConverter.ConvertToInp("PERCENT", KXConstant);
                            double xCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", AXCoefficient);
                            double yCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", BXCoefficient);
                            // The linear part appears between the selection and the VALUE keyword
                            // as "const K coeff_x A coeff_y B " followed, in 3D, by "coeff_z C ".
                            sb.FormatInvariantAppend("const {0:" + pf + "} coeff_x {1:" + pf + "} coeff_y {2:" + pf + "} ", constantCoeff, xCoeff, yCoeff);
                            // In a 2D project there is no z coordinate, so the z coefficient is
                            // left out of the statement entirely.
                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                double zCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", CXCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + pf + "} ", zCoeff);
                            }
                        }
                        // Ends the statement with a line break and is written whether or not the
                        // linear variation is active, so every active axis yields exactly one
                        // line.
                        sb.FormatInvariantAppendLine("VALUE X {0:" + pf + "}", UnitsConverter.ConvertToInp("PERCENT", InitialStrainX));
                    }
                    // INITIAL_STRAIN Y
                    if (ActivateInitialStrainY)
                    {
                        // Same statement as for X; only the coefficient set and the VALUE keyword
                        // differ.
                        sb.FormatInvariantAppend("   LOAD INITIAL STRAIN GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}", asg.SelectionNameG(CanAssignOnlyToSelection), asg.SelectionNameE(CanAssignOnlyToSelection), duringConstruction);
                        // Ako je aktivirano linear array
                        if (ActivateLinearArrayY)
                        {
                            // Recomputed here with the same arguments as for the X axis, so the
                            // factor is identical for all three axes.
                            double linearArrayCoeff = UnitsConverter.Convert("LENGTH_DEPENDENCY", CoordinateUnits + "^-1", 1, PreProject.Instance.UnitsBaseSystem);
                            double constantCoeff = UnitsConverter.ConvertToInp("PERCENT", KYConstant);
                            double xCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", AYCoefficient);
                            double yCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", BYCoefficient);
                            sb.FormatInvariantAppend("const {0:" + pf + "} coeff_x {1:" + pf + "} coeff_y {2:" + pf + "} ", constantCoeff, xCoeff, yCoeff);
                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                double zCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", CYCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + pf + "} ", zCoeff);
                            }
                        }
                        sb.FormatInvariantAppendLine("VALUE Y {0:" + pf + "}", UnitsConverter.ConvertToInp("PERCENT", InitialStrainY));
                    }
                    // INITIAL_STRAIN Z
                    if (ActivateInitialStrainZ)
                    {
                        // Same statement as for X, with the Z coefficient set and the VALUE Z
                        // keyword.
                        sb.FormatInvariantAppend("   LOAD INITIAL STRAIN GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {2}", asg.SelectionNameG(CanAssignOnlyToSelection), asg.SelectionNameE(CanAssignOnlyToSelection), duringConstruction);
                        // Ako je aktivirano linear array
                        if (ActivateLinearArrayZ)
                        {
                            double linearArrayCoeff = UnitsConverter.Convert("LENGTH_DEPENDENCY", CoordinateUnits + "^-1", 1, PreProject.Instance.UnitsBaseSystem);
                            double constantCoeff = UnitsConverter.ConvertToInp("PERCENT", KZConstant);
                            double xCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", AZCoefficient);
                            double yCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", BZCoefficient);
                            sb.FormatInvariantAppend("const {0:" + pf + "} coeff_x {1:" + pf + "} coeff_y {2:" + pf + "} ", constantCoeff, xCoeff, yCoeff);
                            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                            {
                                double zCoeff = linearArrayCoeff * UnitsConverter.ConvertToInp("PERCENT", CZCoefficient);
                                sb.FormatInvariantAppend("coeff_z {0:" + pf + "} ", zCoeff);
                            }
                        }
                        sb.FormatInvariantAppendLine("VALUE Z {0:" + pf + "}", UnitsConverter.ConvertToInp("PERCENT", InitialStrainZ));
                    }
                }
                else
                {
                    // Objects without an element type still add output, through the shared
                    // handler, so a missing element type is reported instead of being skipped
                    // without notice.
                    InpStringMissingElType(asg, sb, true);
                }
            }

            // Holds only the header when no geometry is assigned.
            return sb.ToString();
        }
        #endregion

        #region Serialization
        /// <summary>
        /// The element name comes from the class attribute, and the base class writes its own data
        /// before the axis attributes are added.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute attrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(attrib.Name);
            base.Serialize(writer);

            // Boolean values are written with bool.ToString, which gives "True" or "False", and
            // are read back through ParserHelper.
            writer.WriteAttributeString("ActivateX", ActivateInitialStrainX.ToString());
            // serijaliziraju se u korisničkim jedinicama
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(InitialStrainXUnit, InitialStrainX).ToInvariantString());
            // The unit is stored next to the value because the value is in user units, and loading
            // needs this unit to convert it back to default units.
            writer.WriteAttributeString("UnitX", InitialStrainXUnit.ToString());

            // The constant and the coefficients are written exactly as stored, with no unit
            // conversion, matching the plain assignments in DeserializeFrom.
            writer.WriteAttributeString("ActivateLinearArrayX", ActivateLinearArrayX.ToString());
            writer.WriteAttributeString("KXConstant", KXConstant.ToInvariantString());
            writer.WriteAttributeString("AXCoefficient", AXCoefficient.ToInvariantString());
            writer.WriteAttributeString("BXCoefficient", BXCoefficient.ToInvariantString());
            writer.WriteAttributeString("CXCoefficient", CXCoefficient.ToInvariantString());

            writer.WriteAttributeString("ActivateY", ActivateInitialStrainY.ToString());
            // Y axis attributes, in the same layout as the X attributes.
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(InitialStrainYUnit, InitialStrainY).ToInvariantString());
            writer.WriteAttributeString("UnitY", InitialStrainYUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArrayY", ActivateLinearArrayY.ToString());
            writer.WriteAttributeString("KYConstant", KYConstant.ToInvariantString());
            writer.WriteAttributeString("AYCoefficient", AYCoefficient.ToInvariantString());
            writer.WriteAttributeString("BYCoefficient", BYCoefficient.ToInvariantString());
            writer.WriteAttributeString("CYCoefficient", CYCoefficient.ToInvariantString());

            writer.WriteAttributeString("ActivateZ", ActivateInitialStrainZ.ToString());
            // Z axis attributes, in the same layout as the X attributes.
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(InitialStrainZUnit, InitialStrainZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", InitialStrainZUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArrayZ", ActivateLinearArrayZ.ToString());
            writer.WriteAttributeString("KZConstant", KZConstant.ToInvariantString());
            writer.WriteAttributeString("AZCoefficient", AZCoefficient.ToInvariantString());
            writer.WriteAttributeString("BZCoefficient", BZCoefficient.ToInvariantString());
            writer.WriteAttributeString("CZCoefficient", CZCoefficient.ToInvariantString());

            // Written as plain text, so InpString can rebuild the inverse coordinate unit after
            // loading.
            writer.WriteAttributeString("CoordinateUnits", CoordinateUnits.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base class cannot read the condition subject from the element;
        /// otherwise it builds a new instance for that subject and fills it from the same element.
        /// </summary>
        public static new AmInitialStrain DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            if (!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }

            AmInitialStrain initialStrain = new AmInitialStrain(subject);
            initialStrain.DeserializeFrom(element);
            return initialStrain;

        }
        /// <summary>
        /// Every attribute is optional: a missing or unparsable attribute leaves the current value
        /// in place, so older or partial files load with defaults for the absent parts. Values go
        /// through the property setters, so the usual change notifications fire while loading.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Deserializacija activate
            XAttribute attr = element.Attribute("ActivateX");
            bool actVal;
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateInitialStrainX = actVal;
            }

            // Deserializacija unita
            attr = element.Attribute("UnitX");
            // The unit has to be read before the value, because the value conversion below uses
            // whatever InitialStrainXUnit holds at that moment; if UnitX is missing, the unit
            // already on the instance is used.
            if (attr != null)
            {
                InitialStrainXUnit = attr.Value;
            }

            // Deserializacija X
            attr = element.Attribute("X");
            double val;
            // Reverses Serialize: the file holds the value in the user unit, and it is converted
            // into default units before it is stored.
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                // Vrijednost se deserijaliziraju u korisničkim jedinicama
                InitialStrainX = UnitsConverter.ConvertToDefaultUnits(InitialStrainXUnit, val);
            }

            // Deserializacija linear array
            attr = element.Attribute("ActivateLinearArrayX");
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateLinearArrayX = actVal;
            }

            // Deserializacija kXConstant
            attr = element.Attribute("KXConstant");
            // The constant and the coefficients are stored exactly as read, because Serialize
            // wrote them without conversion.
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                KXConstant = val;
            }

            // Deserializacija AXCoefficient
            attr = element.Attribute("AXCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                AXCoefficient = val;
            }

            // Deserializacija BXCoefficient
            attr = element.Attribute("BXCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                BXCoefficient = val;
            }

            // Deserializacija CXCoefficient
            attr = element.Attribute("CXCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                CXCoefficient = val;
            }

            // Deserializacija activate
            attr = element.Attribute("ActivateY");
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateInitialStrainY = actVal;
            }

            // Deserializacija unita
            attr = element.Attribute("UnitY");
            // As for X, the Y unit is set before the Y value is converted.
            if (attr != null)
            {
                InitialStrainYUnit = attr.Value;
            }

            // Deserializacija Y
            attr = element.Attribute("Y");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                // Vrijednost se deserijaliziraju u korisničkim jedinicama
                InitialStrainY = UnitsConverter.ConvertToDefaultUnits(InitialStrainYUnit, val);
            }

            // Deserializacija linear array
            attr = element.Attribute("ActivateLinearArrayY");
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateLinearArrayY = actVal;
            }

            // Deserializacija kYConstant
            attr = element.Attribute("KYConstant");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                KYConstant = val;
            }

            // Deserializacija AYCoefficient
            attr = element.Attribute("AYCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                AYCoefficient = val;
            }

            // Deserializacija BYCoefficient
            attr = element.Attribute("BYCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                BYCoefficient = val;
            }

            // Deserializacija CYCoefficient
            attr = element.Attribute("CYCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                CYCoefficient = val;
            }

            // Deserializacija activate
            attr = element.Attribute("ActivateZ");
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateInitialStrainZ = actVal;
            }

            // Deserializacija unita
            attr = element.Attribute("UnitZ");
            // As for X, the Z unit is set before the Z value is converted.
            if (attr != null)
            {
                InitialStrainZUnit = attr.Value;
            }

            // Deserializacija Z
            attr = element.Attribute("Z");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                // Vrijednost se deserijaliziraju u korisničkim jedinicama
                InitialStrainZ = UnitsConverter.ConvertToDefaultUnits(InitialStrainZUnit, val);
            }

            // Deserializacija linear array
            attr = element.Attribute("ActivateLinearArrayZ");
            if (attr != null && ParserHelper.TryParse<bool>(attr.Value, out actVal))
            {
                ActivateLinearArrayZ = actVal;
            }

            // Deserializacija kZConstant
            attr = element.Attribute("KZConstant");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                KZConstant = val;
            }

            // Deserializacija AZCoefficient
            attr = element.Attribute("AZCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                AZCoefficient = val;
            }

            // Deserializacija BZCoefficient
            attr = element.Attribute("BZCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                BZCoefficient = val;
            }

            // Deserializacija CZCoefficient
            attr = element.Attribute("CZCoefficient");
            if (attr != null && ParserHelper.TryParse<double>(attr.Value, out val))
            {
                CZCoefficient = val;
            }

            // Deserializacija unita
            attr = element.Attribute("CoordinateUnits");
            // If the attribute is absent, CoordinateUnits keeps its current value.
            if (attr != null)
            {
                CoordinateUnits = attr.Value;
            }
        }
        #endregion
    }
}
