/*
 * Holds the geometry of a cable element: cross-section, bond, friction and anchoring values, plus
 * eight curve functions for slip, temperature, corrosion, location, time and radiation. A new
 * cable searches the shared DataCenter function store for each curve and reuses a matching one or
 * creates one with default points. A clone or a load keeps only integer link ids until Link
 * resolves them against that store, and UpdateLinkIds turns the current references back into ids.
 * Serialize and DeserializeFrom carry the values through XML in user units, CopyPropertiesTo
 * pushes them onto another cable or a truss, and InpString writes keyword lines chosen by the
 * element type's bond type.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Common.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Localization; // DO NOT DELETE! => It is required for resources!
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {

    /// <summary>
    /// Geometry of a cable whose behaviour follows the owning ElementType. The bar, tendon or mesh
    /// type selects the rules and defaults, a tendon selects a different perimeter label, and the
    /// ReBondType of the element type selects the lines InpString writes. Scalar values are kept in
    /// default units, and curves are references to functions in the shared DataCenter store.
    /// </summary>
    [ClassDisplayString(nameof(GeometryCable))]
    [SerializeName(nameof(GeometryCable))]
    public sealed class GeometryCable : ElementGeometry {

        #region --------------- P R I V A T E   F I E L D S -----------------------------------------------------------

        /// <summary>
        /// These ids hold function references between cloning or loading and Link.
        /// </summary>
        private int                     _functionForBondStrengthLinkId;
        /// <summary>
        /// Like the bond-strength id, each id is 0 when no function is referenced. They are written
        /// by the WithLinkIds copy, by DeserializeFrom and by UpdateLinkIds. Only Link reads them,
        /// and it looks each one up in DataCenter's function store.
        /// </summary>
        private int                     _functionForTemperatureLinkId;
        private int                     _functionForCorrosionLinkId;
        private int                     _functionForLocationLinkId;
        private int                     _functionForAgingLinkId;

        /// <summary>
        /// The three radiation ids have the same life cycle. Serialize writes a radiation function
        /// only when its Id is positive, so after a load an omitted one leaves its id at the value
        /// it already had.
        /// </summary>
        private int                     _functionForRadiationTimeLinkId;
        private int                     _functionForRadiationBondLinkId;
        private int                     _functionForRadiationSlipLinkId;

        /// <summary>
        /// Cross-section area in default units. Serialize converts it to CrossSectionAreaUnit for
        /// the file and DeserializeFrom converts it back. InpString converts it as an AREA
        /// quantity, both for the AREA line and for the unbonded-tendon wobble value.
        /// </summary>
        private double                  _crossSectionArea;
        private string                  _crossSectionAreaUnit;
        /// <summary>
        /// Derived from the cross-section area, and the CrossSectionArea setter is its only writer.
        /// It is neither serialized nor copied, so it is rebuilt whenever a loaded area is assigned
        /// through that setter.
        /// </summary>
        private double                  _overallRadius;
        private double                  _slipUnloadCoefficient;
        /// <summary>
        /// Wobble, friction and deviator values feed only the unbonded-tendon and external-cable
        /// branches of InpString; the Bond and CyclicBond branches write fixed friction values
        /// instead. In the file, wobble and friction coefficient carry no unit, while friction
        /// constant and deviator radius do.
        /// </summary>
        private double                  _wobbleCoefficient;
        private double                  _frictionCoefficient;
        private double                  _frictionConstant;
        private double                  _deviatorRadius;

        private FixedEnds               _fixedEnds;
        private PrestressedEnds         _prestressedEnds;

        private AmFunction              _slipFunction;
        private AmFunction              _locationFunction;

        /// <summary>
        /// Maximum bond strength in default units, kept in step with the constant of
        /// _functionForBondStrength. The MaxBondStrength setter pushes changes into the function,
        /// and Link pulls this value into a linked function that has no constant unit yet.
        /// </summary>
        private double                  _maxBondStrength;
        private string                  _maxBondStrengthUnit;
        private double                  _reinforcementPerimeter;
        private double                  _precisionFactor;
        private AmFunction              _functionForBondStrength;

        /// <summary>
        /// In the Bond and CyclicBond branches of InpString, the temperature, corrosion, location
        /// and aging flags each decide whether the matching FUNCTION line is written, and that line
        /// then dereferences the function. In the XML the flags are stored under element names
        /// without the Is prefix.
        /// </summary>
        private bool                    _isActiveDependencyFunctions;
        private bool                    _isActiveTemperature;
        private bool                    _isActiveCorrosion;
        private bool                    _isActiveLocation;
        private bool                    _isActiveAging;
        private bool                    _isActiveRadiation;

        /// <summary>
        /// These point into the shared DataCenter store rather than holding private copies. The
        /// WithLinks and WithoutLinks copies and CopyPropertiesTo hand the same instances to the
        /// other cable, so editing a curve, as SetFunctionForBondStrengthRadiation does, changes it
        /// for every cable that refers to it.
        /// </summary>
        private AmFunction              _functionForTemperature;
        private AmFunction              _functionForCorrosion;
        private AmFunction              _functionForLocation;
        private AmFunction              _functionForAging;
        private AmFunction              _functionForRadiationTime;
        private AmFunction              _functionForRadiationBond;
        private AmFunction              _functionForRadiationSlip;

        /// <summary>
        /// Carried over by the copy constructor, and by CopyPropertiesTo, which writes this field
        /// directly.
        /// </summary>
        private double                  _dampingFactor;

        #endregion ************ P R I V A T E   F I E L D S *******************************************************

        #region --------------- C O N S T R U C T O R S ---------------------------------------------------------

        /// <summary>
        /// Each setup method either reuses an unused stored function that matches by name and
        /// quantities, or creates a new one with default points.
        /// </summary>
        public GeometryCable(ElementType type) : base(ElementGeometryType.GeometryCable, type) {
            // The setups run in a fixed order. Each one reads ElementType.Id when it has to create
            // a function, so this.ElementType must be non-null here whenever no reusable function
            // exists. Each setup searches the store first, so a new cable can pick up stored
            // functions that IsUsed reports as unused instead of creating new ones.
            this.setupFunctionForBondStrength();
            this.setupFunctionForTemperature();
            this.setupFunctionForCorrosion();
            this.setupFunctionForLocation();
            this.setupFunctionForAging();
            this.setupFunctionsForRadiationTime();
            this.setupFunctionsForRadiationBond();
            this.setupFunctionsForRadiationSlip();
        }

        /// <summary>
        /// A WithLinks or WithoutLinks copy shares the same function instances as the source;
        /// WithLinkIds stores only their ids, and Link must run later to resolve them.
        /// A missing function is stored as id 0.
        /// </summary>
        public GeometryCable(GeometryCable cable, CloneTypes cloneType) : base(cable, cloneType) {
            // Scalar values are copied straight into fields, so the CrossSectionArea setter and
            // the other SetProperty-based setters do not run for them. OverallRadius and the
            // BaseParameters notification are not touched by this copy.
            this._crossSectionArea = cable.CrossSectionArea;
            this._crossSectionAreaUnit = cable.CrossSectionAreaUnit;

            this._slipUnloadCoefficient = cable.SlipUnloadCoefficient;
            // Unit strings are plain auto-properties with no side effects, so the order in which
            // they are assigned relative to the values does not matter here.
            this.SlipUnloadCoefficientUnit = cable.SlipUnloadCoefficientUnit;
            this._wobbleCoefficient = cable.WobbleCoefficient;
            this._frictionCoefficient = cable.FrictionCoefficient;
            this._frictionConstant = cable.FrictionConstant;
            this.FrictionConstantUnit = cable.FrictionConstantUnit;
            this._deviatorRadius = cable.DeviatorRadius;
            this.DeviatorRadiusUnit = cable.DeviatorRadiusUnit;

            this.AnchorType = cable.AnchorType;
            // Setting through the property also updates the constant of the bond-strength function
            // when one is assigned; at this point none has been copied yet.
            this.MaxBondStrength = cable.MaxBondStrength;
            // MaxBondStrengthUnit also goes through its property. No function reference has been
            // copied yet, so only the unit field changes, and the source's shared function keeps
            // its own constant unit.
            this.MaxBondStrengthUnit = cable.MaxBondStrengthUnit;
            this.BondSlipStiffness = cable.BondSlipStiffness;
            this.BondSlipStiffnessUnit = cable.BondSlipStiffnessUnit;

            this.BarEnd = cable.BarEnd;

            // The flags go through SetProperty-based setters. They are copied for every clone
            // type, whether functions or only ids follow.
            this.IsActiveDependencyFunctions = cable.IsActiveDependencyFunctions;
            this.IsActiveTemperature = cable.IsActiveTemperature;
            this.IsActiveCorrosion = cable.IsActiveCorrosion;
            this.IsActiveLocation = cable.IsActiveLocation;
            this.IsActiveAging = cable.IsActiveAging;
            this.IsActiveRadiation = cable.IsActiveRadiation;

            this._reinforcementPerimeter = cable.ReinforcementPerimeter;
            this.ReinforcementPerimeterUnit = cable.ReinforcementPerimeterUnit;

            this._dampingFactor = cable.DampingFactor;

            // The clone type decides only how function references travel; every scalar value above
            // is copied in all cases. A CloneTypes value not listed here leaves every reference
            // null and every link id 0.
            switch (cloneType) {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    // FunctionForBondStrength is assigned after MaxBondStrength, so this copy does
                    // not rewrite the shared function's constant; it keeps whatever value it
                    // already holds.
                    this.FunctionForBondStrength = cable.FunctionForBondStrength;
                    this.FunctionForTemperature = cable.FunctionForTemperature;
                    this.FunctionForCorrosion = cable.FunctionForCorrosion;
                    this.FunctionForLocation = cable.FunctionForLocation;
                    this.FunctionForAging = cable.FunctionForAging;
                    this.FunctionForRadiationTime = cable.FunctionForRadiationTime;
                    this.FunctionForRadiationBond = cable.FunctionForRadiationBond;
                    this.FunctionForRadiationSlip = cable.FunctionForRadiationSlip;
                    break;
                case CloneTypes.WithLinkIds:
                    // Example: if the source's bond function has Id 7, the copy stores 7 and keeps
                    // a null FunctionForBondStrength until Link finds function 7 in the store. A
                    // null source function stores 0.
                    this._functionForBondStrengthLinkId = cable.FunctionForBondStrength != null ? cable.FunctionForBondStrength.Id : 0;
                    this._functionForTemperatureLinkId = cable.FunctionForTemperature != null ? cable.FunctionForTemperature.Id : 0;
                    this._functionForCorrosionLinkId = cable.FunctionForCorrosion != null ? cable.FunctionForCorrosion.Id : 0;
                    this._functionForLocationLinkId = cable.FunctionForLocation != null ? cable.FunctionForLocation.Id : 0;
                    this._functionForAgingLinkId = cable.FunctionForAging != null ? cable.FunctionForAging.Id : 0;
                    this._functionForRadiationTimeLinkId = cable.FunctionForRadiationTime != null ? cable.FunctionForRadiationTime.Id : 0;
                    this._functionForRadiationBondLinkId = cable.FunctionForRadiationBond != null ? cable.FunctionForRadiationBond.Id : 0;
                    this._functionForRadiationSlipLinkId = cable.FunctionForRadiationSlip != null ? cable.FunctionForRadiationSlip.Id : 0;
                    break;
            }
        }

        #endregion ************ C O N S T R U C T O R S ***************************************************************

        #region --------------- P R O P E R T I E S -------------------------------------------------------------

        /// <summary>
        /// A new dictionary is built on every read; entries may hold null functions.
        /// </summary>
        public override Dictionary<string,AmFunction> AvailableFunctions => new Dictionary<string, AmFunction> {
            [nameof(this.FunctionForBondStrength)] = this.FunctionForBondStrength,
            [nameof(this.FunctionForTemperature)] = this.FunctionForTemperature,
            [nameof(this.FunctionForCorrosion)] = this.FunctionForCorrosion,
            [nameof(this.FunctionForLocation)] = this.FunctionForLocation,
            [nameof(this.FunctionForAging)] = this.FunctionForAging,
            [nameof(this.FunctionForRadiationTime)] = this.FunctionForRadiationTime,
            [nameof(this.FunctionForRadiationBond)] = this.FunctionForRadiationBond,
            [nameof(this.FunctionForRadiationSlip)] = this.FunctionForRadiationSlip,
        };

        /// <summary>
        /// Stored in default units. Serialize and DeserializeFrom use CrossSectionAreaUnit to
        /// convert it.
        /// </summary>
        public double CrossSectionArea {
            get => this._crossSectionArea;
            set {
                // SetProperty runs first and its result is not checked. OverallRadius is therefore
                // recomputed, and the notification raised, even when the same area is assigned
                // again.
                this.SetProperty(ref this._crossSectionArea, value);
                // OverallRadius is derived as the radius of a circle with this area, r = sqrt(A /
                // pi); an area of 3.1416e-4 gives 0.01. A negative area gives NaN.
                this.OverallRadius = Math.Sqrt(value / Math.PI);
                // The owning element type is told that its base parameters changed, so views bound
                // to them update.
                this.ElementType.RaisePropertyChanged(() => this.ElementType.BaseParameters);
            }
        }

        /// <summary>
        /// This setter bypasses SetProperty, and the only notification it raises is the element
        /// type's BaseParameters one. The equality check only guards the field write.
        /// </summary>
        public string CrossSectionAreaUnit {
            get => this._crossSectionAreaUnit;
            set {
                if (this._crossSectionAreaUnit != value) {
                    this._crossSectionAreaUnit = value;
                }
                // The notification is raised even when the unit did not change.
                this.ElementType.RaisePropertyChanged(() => this.ElementType.BaseParameters);
            }
        }

        /// <summary>
        /// Read-only outside the class; the CrossSectionArea setter is its only writer. Example: an
        /// area of 0.0002 gives sqrt(0.0002 / pi), about 0.00798.
        /// </summary>
        public double OverallRadius {
            get => this._overallRadius;
            private set => this.SetProperty(ref this._overallRadius, value);
        }

        public string BondCohesionUnit {
            get;
            set;
        }

        /// <summary>
        /// Stored in default units and serialized with SlipUnloadCoefficientUnit. InpString writes
        /// it only for CyclicBond, converted as a STRESS quantity.
        /// </summary>
        public double SlipUnloadCoefficient {
            get => this._slipUnloadCoefficient;
            set => this.SetProperty(ref this._slipUnloadCoefficient, value);
        }

        public string SlipUnloadCoefficientUnit {
            get;
            set;
        }

        /// <summary>
        /// Written to the file without a unit and read back without conversion. InpString uses it
        /// only for an unbonded tendon, converted as LENGTH_DEPENDENCY and scaled by area over
        /// perimeter.
        /// </summary>
        public double WobbleCoefficient {
            get => this._wobbleCoefficient;
            set => this.SetProperty(ref this._wobbleCoefficient, value);
        }

        /// <summary>
        /// Carries no unit in the file. Only the unbonded-tendon branch of InpString uses it,
        /// divided by the converted perimeter.
        /// </summary>
        public double FrictionCoefficient {
            get => this._frictionCoefficient;
            set => this.SetProperty(ref this._frictionCoefficient, value);
        }

        /// <summary>
        /// Stored in default units with FrictionConstantUnit. Only the external-cable branch of
        /// InpString writes it, divided by the converted perimeter. Example: a friction constant of
        /// 200 and a converted perimeter of 0.05 give FRICTION CONSTANT 4000.
        /// </summary>
        public double FrictionConstant {
            get => this._frictionConstant;
            set => this.SetProperty(ref this._frictionConstant, value);
        }

        public string FrictionConstantUnit {
            get;
            set;
        }

        /// <summary>
        /// Written as RADIUS only for an external cable, converted as LENGTH and printed with G5.
        /// The other branches derive RADIUS from the model bounding box instead.
        /// </summary>
        public double DeviatorRadius {
            get => this._deviatorRadius;
            set => this.SetProperty(ref this._deviatorRadius, value);
        }

        public string DeviatorRadiusUnit {
            get;
            set;
        }

        public FixedEnds FixedEnds {
            get => this._fixedEnds;
            set => this.SetProperty(ref this._fixedEnds, value);
        }

        public PrestressedEnds PrestressedEnds {
            get => this._prestressedEnds;
            set => this.SetProperty(ref this._prestressedEnds, value);
        }

        public AmFunction SlipFunction
        {
            get => this._slipFunction;
            set => this.SetProperty(ref this._slipFunction, value);
        }

        public AmFunction LocationFunction {
            get => this._locationFunction;
            set => this.SetProperty(ref this._locationFunction, value);
        }

        /// <summary>
        /// Serialized by its enum name. InpString writes it, through GetInpName, only for an
        /// external cable.
        /// </summary>
        public REAnchorType AnchorType {
            get;
            set;
        }

        /// <summary>
        /// Serialized by its enum name. InpString writes its GetInpName after RESET_SLIPS in the
        /// Bond, CyclicBond and unbonded-tendon branches.
        /// </summary>
        public REBarEnd BarEnd {
            get;
            set;
        }

        /// <summary>
        /// Stored in default units. Serialize converts it to MaxBondStrengthUnit, and
        /// DeserializeFrom converts it back before assigning it here.
        /// </summary>
        public double MaxBondStrength {
            get => this._maxBondStrength;
            set {
                // The constant of the bond-strength function follows MaxBondStrength only when the
                // value really changes.
                if (this.SetProperty(ref this._maxBondStrength, value)) {
                    // A null function is allowed: the value is still stored, and Link later copies
                    // it into a linked function whose constant unit is null. Example: with a
                    // function assigned, changing 2e6 to 3e6 sets the function constant to 3e6,
                    // while assigning 3e6 again leaves it untouched.
                    if (this._functionForBondStrength != null) {
                        this._functionForBondStrength.FunctionConstant = value;
                    }
                }
            }
        }

        /// <summary>
        /// Like MaxBondStrength, the unit is forwarded to the bond function only on a real change.
        /// The function's unit can therefore differ from this one if it is set elsewhere.
        /// </summary>
        public string MaxBondStrengthUnit {
            get => this._maxBondStrengthUnit;
            set {
                // The function's constant unit follows MaxBondStrengthUnit only when the unit
                // really changes.
                if (this.SetProperty(ref this._maxBondStrengthUnit, value)) {
                    if (this._functionForBondStrength != null) {
                        this._functionForBondStrength.FunctionConstantUnit = value;
                    }
                }
            }
        }

        /// <summary>
        /// An auto-property without change notification. It is serialized with
        /// BondSlipStiffnessUnit and converted like the other values that carry a unit.
        /// </summary>
        public double BondSlipStiffness {
            get;
            set;
        }

        public string BondSlipStiffnessUnit {
            get;
            set;
        }

        /// <summary>
        /// Stored in default units and converted as LENGTH for the PERIMETER line in the Bond,
        /// CyclicBond, unbonded-tendon and external-cable branches. SetLabels gives it a tendon or
        /// bar label according to the element type.
        /// </summary>
        public double ReinforcementPerimeter {
            get => this._reinforcementPerimeter;
            set => this.SetProperty(ref this._reinforcementPerimeter, value);
        }

        public string ReinforcementPerimeterUnit {
            get;
            set;
        }

        public double PrecisionFactor {
            get => this._precisionFactor;
            set => this.SetProperty(ref this._precisionFactor, value);
        }

        /// <summary>
        /// Assigning a function here does not copy MaxBondStrength or its unit into it. Only the
        /// MaxBondStrength setters and Link do that, so a function set through this property keeps
        /// its own constant.
        /// </summary>
        public AmFunction FunctionForBondStrength {
            get => this._functionForBondStrength;
            set => this.SetProperty(ref this._functionForBondStrength, value);
        }

        /// <summary>
        /// Serialized as ActiveDependencyFunctions. The flags' element names are literal strings
        /// rather than nameof, so Serialize and DeserializeFrom must use the same text for each
        /// one.
        /// </summary>
        public bool IsActiveDependencyFunctions {
            get => this._isActiveDependencyFunctions;
            set => this.SetProperty(ref this._isActiveDependencyFunctions, value);
        }

        public bool IsActiveTemperature {
            get => this._isActiveTemperature;
            set => this.SetProperty(ref this._isActiveTemperature, value);
        }

        public bool IsActiveCorrosion {
            get => this._isActiveCorrosion;
            set => this.SetProperty(ref this._isActiveCorrosion, value);
        }

        public bool IsActiveLocation {
            get => this._isActiveLocation;
            set => this.SetProperty(ref this._isActiveLocation, value);
        }

        public bool IsActiveAging {
            get => this._isActiveAging;
            set => this.SetProperty(ref this._isActiveAging, value);
        }

        public bool IsActiveRadiation {
            get => this._isActiveRadiation;
            set => this.SetProperty(ref this._isActiveRadiation, value);
        }

        /// <summary>
        /// The dependency functions are serialized only when their Id is positive. A function whose
        /// Id is 0 is left out of the file, and after a load Link is asked to find link id 0 for
        /// it.
        /// </summary>
        public AmFunction FunctionForTemperature {
            get => this._functionForTemperature;
            set => this.SetProperty(ref this._functionForTemperature, value);
        }

        public AmFunction FunctionForCorrosion {
            get => this._functionForCorrosion;
            set => this.SetProperty(ref this._functionForCorrosion, value);
        }

        public AmFunction FunctionForLocation {
            get => this._functionForLocation;
            set => this.SetProperty(ref this._functionForLocation, value);
        }

        public AmFunction FunctionForAging {
            get => this._functionForAging;
            set => this.SetProperty(ref this._functionForAging, value);
        }

        public AmFunction FunctionForRadiationTime {
            get => this._functionForRadiationTime;
            set => this.SetProperty(ref this._functionForRadiationTime, value);
        }

        public AmFunction FunctionForRadiationBond {
            get => this._functionForRadiationBond;
            set => this.SetProperty(ref this._functionForRadiationBond, value);
        }

        public AmFunction FunctionForRadiationSlip {
            get => this._functionForRadiationSlip;
            set => this.SetProperty(ref this._functionForRadiationSlip, value);
        }

        public double DampingFactor {
            get => this._dampingFactor;
            set => this.SetProperty(ref this._dampingFactor, value);
        }

        #endregion ************ P R O P E R T I E S ***********************************************************

        #region --------------- M E T H O D S ---------------------------------------------------------------

        /// <summary>
        /// The rule set is the common cable rules plus those of the bar, tendon or mesh type. Any
        /// other element type throws, and a null element type gets only the common rules.
        /// </summary>
        protected override void SetRules() {
            // A new collection is built on each call, so calling SetRules again replaces the rules
            // instead of adding to them. The common cable rules come first in every case.
            this._rules = new RulesCollection();
            this._rules.Append(ElementGeometryConstants.RulesCable);

            if (this.ElementType != null) {
                if (this.ElementType is REBarType) {
                    this._rules.Append(ElementGeometryConstants.RulesCable_Bar);
                }
                else if (this.ElementType is RETendonType) {
                    this._rules.Append(ElementGeometryConstants.RulesCable_Tendon);
                }
                else if (this.ElementType is REMeshType) {
                    this._rules.Append(ElementGeometryConstants.RulesCable_Mesh);
                }
                else {
                    // When this throws, the collection already holds the common rules and has
                    // already been assigned to _rules.
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// A tendon gets the tendon perimeter label; every other element type gets the bar
        /// perimeter label.
        /// </summary>
        protected override void SetLabels() {
            // Base labels are set first, so an entry below with the same key replaces the base
            // one.
            base.SetLabels();

            if (this.ElementType is RETendonType) {
                this._propertyLabels[nameof(this.ReinforcementPerimeter)] = Geometry.TendonPerimeter;
            }
            else {
                this._propertyLabels[nameof(this.ReinforcementPerimeter)] = Geometry.BarPerimeter;
            }

            // The remaining labels do not depend on the element type. The radiation functions,
            // DampingFactor and the dependency functions other than bond strength get no label
            // here.
            this._propertyLabels[nameof(this.CrossSectionArea)] = Geometry.CrossSectionArea;

            this._propertyLabels[nameof(this.MaxBondStrength)] = Geometry.MaxBondStrength;
            this._propertyLabels[nameof(this.BondSlipStiffness)] = Geometry.BondSlipStiffness;
            this._propertyLabels[nameof(this.SlipUnloadCoefficient)] = Geometry.SlipUnloadCoefficient;
            this._propertyLabels[nameof(this.WobbleCoefficient)] = Geometry.WobbleCoefficient;
            this._propertyLabels[nameof(this.FunctionForBondStrength)] = Geometry.FunctionForBondStrength;

            this._propertyLabels[nameof(this.AnchorType)] = Geometry.AnchorType;

            this._propertyLabels[nameof(this.FrictionCoefficient)] = Geometry.FrictionCoefficient;
            this._propertyLabels[nameof(this.FrictionConstant)] = Geometry.FrictionConstant;
            this._propertyLabels[nameof(this.DeviatorRadius)] = Geometry.DeviatorRadius;

            this._propertyLabels[nameof(this.BarEnd)] = Geometry.BarEnd;

            this._propertyLabels[nameof(this.IsActiveDependencyFunctions)] = Geometry.IsActiveDependencyFunctions;
            this._propertyLabels[nameof(this.IsActiveTemperature)] = Geometry.IsActiveTemperature;
            this._propertyLabels[nameof(this.IsActiveCorrosion)] = Geometry.IsActiveCorrosion;
            this._propertyLabels[nameof(this.IsActiveLocation)] = Geometry.IsActiveLocation;
            this._propertyLabels[nameof(this.IsActiveAging)] = Geometry.IsActiveAging;
            this._propertyLabels[nameof(this.IsActiveRadiation)] = Geometry.IsActiveRadiation;
        }

        /// <summary>
        /// The common cable defaults are applied first, so values for bar, tendon or mesh override
        /// them. Other element types keep only the common defaults.
        /// </summary>
        protected override void SetDefault() {
            // SetDefaultValues applies a table of defaults keyed by property name. The
            // bond-function setup also reads the MaxBondStrength and MaxBondStrengthUnit entries
            // of this same common table.
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesCable);

            if (this.ElementType is REBarType) {
                this.SetDefaultValues(ElementGeometryConstants.DefaultValuesCable_Bar);
            }
            else if (this.ElementType is RETendonType) {
                this.SetDefaultValues(ElementGeometryConstants.DefaultValuesCable_Tendon);
            }
            else if (this.ElementType is REMeshType) {
                this.SetDefaultValues(ElementGeometryConstants.DefaultValuesCable_Mesh);
            }
        }

        #region === Bond-slip functions setup =======================================================

        /// <summary>
        /// An existing function is reused only when it is unused, its name contains the marker
        /// text, it uses a LENGTH axis and it has exactly one PERCENT series.
        /// </summary>
        private void setupFunctionForBondStrength() {
            // Stored functions are scanned in store order and the first match wins.
            // String.Contains is case-sensitive, so a name such as 3_Function_for_Bond_Strength_1
            // matches, while one in a different letter case does not. Each stored function needs a
            // non-null Name, HorizontalSeries and VerticalSeries for this query to run.
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Bond_Strength")
                   && f.HorizontalSeries.Quantity == "LENGTH"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            // A reused function keeps its own points, constant and unit. None of the defaults
            // below are applied to it, and it is not synchronised with MaxBondStrength at this
            // point.
            if (fn != null) {
                this.FunctionForBondStrength = fn;
            }
            else {
                // A new element type without an id yet borrows the next free id, so the function
                // name matches the id the type is about to get.
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                // The name is made unique against every stored function name.
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Bond_Strength",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                // The code below indexes VerticalSeries[0] without adding a series, so a new
                // AmFunction must already have one vertical series. Both value lists are cleared
                // before they are filled, so any points the constructor provides are discarded.
                this.FunctionForBondStrength = new AmFunction(functionName);

                // The constant is parsed from the cable default table, so that table must hold a
                // MaxBondStrength entry that can be parsed as a number.
                this.FunctionForBondStrength.FunctionConstant = double.Parse(ElementGeometryConstants.DefaultValuesCable[nameof(this.MaxBondStrength)].ToString());
                // The unit default is cast to string, so that table entry must hold a string or
                // null.
                this.FunctionForBondStrength.FunctionConstantUnit = (string)ElementGeometryConstants.DefaultValuesCable[nameof(this.MaxBondStrengthUnit)];
                // The plotted curve is a ratio that is multiplied by the constant, which is why
                // the vertical series is stress divided by max bond strength.
                this.FunctionForBondStrength.IsMultipliedByConstant = true;
                this.FunctionForBondStrength.MinAxisY = 0.0;
                this.FunctionForBondStrength.HorizontalSeries.Name = "Slip";
                this.FunctionForBondStrength.HorizontalSeries.Quantity = "LENGTH";
                this.FunctionForBondStrength.HorizontalSeries.Unit = "m";
                // The seven slip points rise strictly from 0 to 0.020, which keeps the series
                // consistent with MustBeMonotone and IsMonotone.
                this.FunctionForBondStrength.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForBondStrength.HorizontalSeries.IsMonotone = true;

                this.FunctionForBondStrength.HorizontalSeries.Values.Clear();
                //0, 0.25, 0.5, 1, 3, 15, 20
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.0);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.00025);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.00050);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.001);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.003);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.015);
                this.FunctionForBondStrength.HorizontalSeries.Values.Add(0.020);

                // Each value is a ratio of the constant. For a constant of 10, the ratio 0.5252 at
                // slip 0.00025 corresponds to 5.252. The curve reaches the full constant at slips
                // 0.001 and 0.003 and then falls to 0.4 of it.
                this.FunctionForBondStrength.VerticalSeries[0].Name = "Stress/Max bond strength";
                this.FunctionForBondStrength.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForBondStrength.VerticalSeries[0].Unit = "-";

                //0.4, 0.5252, 0.758, 1, 1, 0.4, 0.4
                this.FunctionForBondStrength.VerticalSeries[0].Values.Clear();
                // There must be exactly one vertical value per horizontal point, seven here.
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(0.5252);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(0.758);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
                this.FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
            }
        }

        /// <summary>
        /// MaxBondStrength is assigned through its property, so the function constant is updated as
        /// well. FunctionForBondStrength must be non-null or this method throws.
        /// </summary>
        public void SetFunctionForBondStrengthRadiation() {
            // This rewrites the points of whatever function is referenced, including one reused
            // from the store or shared by clones, so every cable pointing at it sees the new
            // curve. The value 3.4e6 is in default units, and MaxBondStrengthUnit is left
            // unchanged.
            MaxBondStrength = 3.4e6;
            FunctionForBondStrength.MinAxisY = 0.0;
            
            // The horizontal and vertical lists are each cleared before refilling, so both end
            // with four entries. The series names and monotone flags set at creation are kept.
            FunctionForBondStrength.HorizontalSeries.Values.Clear();
            // The points at 0.000129 and 0.00013 are very close, which makes a nearly vertical
            // drop from 1.0 back to 0.4.
            FunctionForBondStrength.HorizontalSeries.Values.Add(0.0);
            FunctionForBondStrength.HorizontalSeries.Values.Add(0.000129);
            FunctionForBondStrength.HorizontalSeries.Values.Add(0.00013);
            FunctionForBondStrength.HorizontalSeries.Values.Add(0.004);

            FunctionForBondStrength.VerticalSeries[0].Values.Clear();
            // The four ratios pair with the four slips: 0.4 at 0, 1.0 at 0.000129, and 0.4 from
            // 0.00013 to 0.004. With the constant 3.4e6, the peak corresponds to 3.4e6 and the
            // plateau to 1.36e6.
            FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
            FunctionForBondStrength.VerticalSeries[0].Values.Add(1.0);
            FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
            FunctionForBondStrength.VerticalSeries[0].Values.Add(0.4);
        }

        /// <summary>
        /// Uses the same reuse-or-create scheme as the bond function. It matches an unused function
        /// named with Function_for_Temperature that has a UNIT_TEMPERATURE axis and one PERCENT
        /// series. A new temperature function gets no constant and no IsMultipliedByConstant
        /// setting here.
        /// </summary>
        private void setupFunctionForTemperature() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Temperature")
                   && f.HorizontalSeries.Quantity == "UNIT_TEMPERATURE"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForTemperature = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Temperature",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForTemperature = new AmFunction(functionName);

                this.FunctionForTemperature.HorizontalSeries.Name = "Temperature";
                this.FunctionForTemperature.HorizontalSeries.Quantity = "UNIT_TEMPERATURE";
                // The temperature unit is fixed to °C. The location and aging axes instead take
                // their unit from the project's unit system.
                this.FunctionForTemperature.HorizontalSeries.Unit = "°C";
                this.FunctionForTemperature.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForTemperature.HorizontalSeries.IsMonotone = true;

                this.FunctionForTemperature.HorizontalSeries.Values.Clear();
                //Temperature 0, 200, 300, 400, 500, 600, 700, 800
                this.FunctionForTemperature.HorizontalSeries.Values.Add(0.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(200.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(300.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(400.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(500.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(600.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(700.0);
                this.FunctionForTemperature.HorizontalSeries.Values.Add(800.0);

                this.FunctionForTemperature.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForTemperature.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForTemperature.VerticalSeries[0].Unit = "-";

                this.FunctionForTemperature.VerticalSeries[0].Values.Clear();
                //Coefficient 1, 0.95, 0.85, 0.7, 0.5, 0.35, 0.2, 0.01
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.95);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.85);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.7);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.5);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.35);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.2);
                this.FunctionForTemperature.VerticalSeries[0].Values.Add(0.01);
            }
        }

        /// <summary>
        /// Both axes are PERCENT here, so the name text is what separates a corrosion function from
        /// other PERCENT-by-PERCENT functions in the store.
        /// </summary>
        private void setupFunctionForCorrosion() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Corrosion")
                   && f.HorizontalSeries.Quantity == "PERCENT"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForCorrosion = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Corrosion",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForCorrosion = new AmFunction(functionName);

                this.FunctionForCorrosion.HorizontalSeries.Name = "Corrosion";
                // No unit is set for the corrosion axis, so it keeps whatever the AmFunction
                // constructor gives it.
                this.FunctionForCorrosion.HorizontalSeries.Quantity = "PERCENT";
                this.FunctionForCorrosion.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForCorrosion.HorizontalSeries.IsMonotone = true;

                this.FunctionForCorrosion.HorizontalSeries.Values.Clear();
                //Corrosion 0, 0.015, 0.025, 0.05, 0.1, 0.15, 0.2, 0.25, 0.3, 0.35, 0.4, 1.0
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.0);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.015);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.025);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.05);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.1);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.15);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.2);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.25);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.3);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.35);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(0.4);
                this.FunctionForCorrosion.HorizontalSeries.Values.Add(1.0);

                this.FunctionForCorrosion.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForCorrosion.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForCorrosion.VerticalSeries[0].Unit = "-";

                this.FunctionForCorrosion.VerticalSeries[0].Values.Clear();
                //Coefficient 1, 1, 0.89, 0.664, 0.37, 0.206, 0.115, 0.064, 0.036, 0.02, 0.011, 0.01
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.89);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.664);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.37);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.206);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.115);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.064);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.036);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.02);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.011);
                this.FunctionForCorrosion.VerticalSeries[0].Values.Add(0.01);
            }
        }

        /// <summary>
        /// Matches an unused Function_for_Location function with a LENGTH axis and one PERCENT
        /// series. The bond-strength function has the same axis quantities, so only the name text
        /// keeps the two searches apart.
        /// </summary>
        private void setupFunctionForLocation() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Location")
                   && f.HorizontalSeries.Quantity == "LENGTH"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForLocation = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Location",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForLocation = new AmFunction(functionName);

                this.FunctionForLocation.HorizontalSeries.Name = "Length from start";
                this.FunctionForLocation.HorizontalSeries.Quantity = "LENGTH";
                // The unit of the length axis follows the project's unit system and is not fixed.
                this.FunctionForLocation.HorizontalSeries.Unit = UnitsConverter.GetDefaultUnitsFor(this.FunctionForLocation.HorizontalSeries.Quantity, ProjectSettings.Instance.UnitsBaseSystem);
                this.FunctionForLocation.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForLocation.HorizontalSeries.IsMonotone = true;

                this.FunctionForLocation.HorizontalSeries.Values.Clear();
                // The single point (0, 1) gives a coefficient of 1 everywhere, so a new function
                // has no effect until it is edited.
                this.FunctionForLocation.HorizontalSeries.Values.Add(0.0);

                this.FunctionForLocation.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForLocation.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForLocation.VerticalSeries[0].Unit = "-";

                this.FunctionForLocation.VerticalSeries[0].Values.Clear();
                this.FunctionForLocation.VerticalSeries[0].Values.Add(1.0);
            }
        }

        /// <summary>
        /// The name text is Function_for_Time, not an aging name, and the same text is used when a
        /// function is created, so both must change together. Requiring a PERCENT vertical series
        /// also keeps this search from matching a radiation-time function, which has a TIME axis as
        /// well.
        /// </summary>
        private void setupFunctionForAging() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Time")
                   && f.HorizontalSeries.Quantity == "TIME"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForAging = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Time",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForAging = new AmFunction(functionName);

                this.FunctionForAging.HorizontalSeries.Name = "Time";
                this.FunctionForAging.HorizontalSeries.Quantity = "TIME";
                // As for the location function, the time unit is taken from the project's base
                // unit system when the function is created.
                this.FunctionForAging.HorizontalSeries.Unit = UnitsConverter.GetDefaultUnitsFor(this.FunctionForAging.HorizontalSeries.Quantity, ProjectSettings.Instance.UnitsBaseSystem);
                this.FunctionForAging.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForAging.HorizontalSeries.IsMonotone = true;

                this.FunctionForAging.HorizontalSeries.Values.Clear();
                // The single point (0, 1) gives a neutral coefficient at all times.
                this.FunctionForAging.HorizontalSeries.Values.Add(0.0);

                this.FunctionForAging.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForAging.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForAging.VerticalSeries[0].Unit = "-";

                this.FunctionForAging.VerticalSeries[0].Values.Clear();
                this.FunctionForAging.VerticalSeries[0].Values.Add(1.0);
            }
        }

        /// <summary>
        /// Matches an unused Function_for_Radiation_Time function with a TIME axis and a
        /// RADIATION_DOSE series. It is the only setup whose vertical quantity is not PERCENT.
        /// </summary>
        private void setupFunctionsForRadiationTime() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Radiation_Time")
                   && f.HorizontalSeries.Quantity == "TIME"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "RADIATION_DOSE");

            if (fn != null) {
                this.FunctionForRadiationTime = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Radiation_Time",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForRadiationTime = new AmFunction(functionName);

                this.FunctionForRadiationTime.HorizontalSeries.Name = "Time";
                this.FunctionForRadiationTime.HorizontalSeries.Quantity = "TIME";
                // The time axis is fixed to years, whatever the project's unit system.
                this.FunctionForRadiationTime.HorizontalSeries.Unit = "year"; //The value is taken in years
                this.FunctionForRadiationTime.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForRadiationTime.HorizontalSeries.IsMonotone = true;

                this.FunctionForRadiationTime.HorizontalSeries.Values.Clear();
                //Time 1, 1.95, 3.803, 5, 13.65, 25.859, 38.83, 65.5, 107.31, 170.78, 249.11, 300
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(1.0);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(1.95);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(3.803);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(5.0);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(13.65);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(25.859);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(38.83);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(65.5);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(107.31);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(170.78);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(249.11);
                this.FunctionForRadiationTime.HorizontalSeries.Values.Add(300.0);

                this.FunctionForRadiationTime.VerticalSeries[0].Name = "Radiation dose";
                this.FunctionForRadiationTime.VerticalSeries[0].Quantity = "RADIATION_DOSE";
                this.FunctionForRadiationTime.VerticalSeries[0].Unit = "MGy";
                // Both series must stay monotone, so the dose never decreases as time increases.
                this.FunctionForRadiationTime.VerticalSeries[0].MustBeMonotone = true;
                this.FunctionForRadiationTime.VerticalSeries[0].IsMonotone = true;

                this.FunctionForRadiationTime.VerticalSeries[0].Values.Clear();
                //Radiation dose 0, 3.002, 5.223, 6.684, 7.627, 8.084, 8.487, 8.729, 8.897, 8.971, 8.995, 9
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(0.0);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(3.002);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(5.223);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(6.684);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(7.627);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.084);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.487);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.729);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.897);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.971);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(8.995);
                this.FunctionForRadiationTime.VerticalSeries[0].Values.Add(9);
            }
        }

        /// <summary>
        /// Matches an unused Function_for_Radiation_Bond function whose axis is RADIATION_DOSE and
        /// whose single series is PERCENT.
        /// </summary>
        private void setupFunctionsForRadiationBond() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                   && f.Name.Contains("Function_for_Radiation_Bond")
                   && f.HorizontalSeries.Quantity == "RADIATION_DOSE"
                   && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForRadiationBond = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Radiation_Bond",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForRadiationBond = new AmFunction(functionName);

                this.FunctionForRadiationBond.MinAxisY = 0.0;
                this.FunctionForRadiationBond.HorizontalSeries.Name = "Radiation dose";
                this.FunctionForRadiationBond.HorizontalSeries.Quantity = "RADIATION_DOSE";
                this.FunctionForRadiationBond.HorizontalSeries.Unit = "MGy";
                this.FunctionForRadiationBond.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForRadiationBond.HorizontalSeries.IsMonotone = true;

                this.FunctionForRadiationBond.HorizontalSeries.Values.Clear();
                //Radiation dose 0, 9
                this.FunctionForRadiationBond.HorizontalSeries.Values.Add(0.0);
                this.FunctionForRadiationBond.HorizontalSeries.Values.Add(9.0);

                this.FunctionForRadiationBond.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForRadiationBond.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForRadiationBond.VerticalSeries[0].Unit = "-";
                this.FunctionForRadiationBond.VerticalSeries[0].MustBeMonotone = true;
                this.FunctionForRadiationBond.VerticalSeries[0].IsMonotone = true;

                this.FunctionForRadiationBond.VerticalSeries[0].Values.Clear();
                //Coefficient 1, 1.088
                this.FunctionForRadiationBond.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForRadiationBond.VerticalSeries[0].Values.Add(1.088);
            }
        }

        /// <summary>
        /// Uses the same search as the radiation-bond function apart from the name text. Both have
        /// a RADIATION_DOSE axis and one PERCENT series, so the name alone tells them apart.
        /// </summary>
        private void setupFunctionsForRadiationSlip() {
            var fn = DataCenter.Instance.AmFunctions.FirstOrDefault(f => !f.IsUsed
                    && f.Name.Contains("Function_for_Radiation_Slip")
                    && f.HorizontalSeries.Quantity == "RADIATION_DOSE"
                    && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == "PERCENT");

            if (fn != null) {
                this.FunctionForRadiationSlip = fn;
            }
            else {
                var elementTypeId = this.ElementType.Id > 0 ? this.ElementType.Id : DataCenter.Instance.ElementTypes.NextId;
                var functionName = NamesHelper.GetSuitableName(elementTypeId + "_Function_for_Radiation_Slip",
                    from c in DataCenter.Instance.AmFunctions select c.Name);
                this.FunctionForRadiationSlip = new AmFunction(functionName);

                // Unlike the radiation-bond function, this one gets no MinAxisY setting.
                this.FunctionForRadiationSlip.HorizontalSeries.Name = "Radiation dose";
                this.FunctionForRadiationSlip.HorizontalSeries.Quantity = "RADIATION_DOSE";
                this.FunctionForRadiationSlip.HorizontalSeries.Unit = "MGy";
                this.FunctionForRadiationSlip.HorizontalSeries.MustBeMonotone = true;
                this.FunctionForRadiationSlip.HorizontalSeries.IsMonotone = true;

                this.FunctionForRadiationSlip.HorizontalSeries.Values.Clear();
                //Radiation dose 0, 9
                this.FunctionForRadiationSlip.HorizontalSeries.Values.Add(0.0);
                this.FunctionForRadiationSlip.HorizontalSeries.Values.Add(9.0);

                this.FunctionForRadiationSlip.VerticalSeries[0].Name = "Coefficient";
                this.FunctionForRadiationSlip.VerticalSeries[0].Quantity = "PERCENT";
                this.FunctionForRadiationSlip.VerticalSeries[0].Unit = "-";
                // Unlike the bond function, the vertical series is marked monotone but is not
                // required to be.
                this.FunctionForRadiationSlip.VerticalSeries[0].IsMonotone = true;

                this.FunctionForRadiationSlip.VerticalSeries[0].Values.Clear();
                //Coefficient 1, 1.011
                this.FunctionForRadiationSlip.VerticalSeries[0].Values.Add(1.0);
                this.FunctionForRadiationSlip.VerticalSeries[0].Values.Add(1.011);
            }
        }

        #endregion ======================================================= Bond-slip functions setup ===

        /// <summary>
        /// Values are written in their user units together with the unit name; DeserializeFrom
        /// converts them back to default units.
        /// </summary>
        public override void Serialize(XmlWriter writer) {
            // The outer element name comes from the SerializeName attribute on this class, which
            // here is the class name. base.Serialize writes its own content inside that element,
            // before the cable values.
            var attr = this.GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(attr.Name);

            base.Serialize(writer);

            writer.WriteStartElement("CrossSectionArea");
            // Each value that has a unit is converted from default units to its stored unit and
            // written next to that unit, so DeserializeFrom can convert back with the same unit.
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.CrossSectionAreaUnit, this.CrossSectionArea).ToInvariantString());
            writer.WriteAttributeString("Unit", this.CrossSectionAreaUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("SlipUnloadCoefficient");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.SlipUnloadCoefficientUnit, this.SlipUnloadCoefficient).ToInvariantString());
            writer.WriteAttributeString("Unit", this.SlipUnloadCoefficientUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("WobbleCoefficient");
            // Wobble and friction coefficients have no unit attribute and no conversion, so they
            // round-trip as raw numbers.
            writer.WriteAttributeString("Value", this.WobbleCoefficient.ToInvariantString());
            writer.WriteEndElement();

            writer.WriteStartElement("FrictionCoefficient");
            writer.WriteAttributeString("Value", this.FrictionCoefficient.ToInvariantString());
            writer.WriteEndElement();

            writer.WriteStartElement("FrictionConstant");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.FrictionConstantUnit, this.FrictionConstant).ToInvariantString());
            writer.WriteAttributeString("Unit", this.FrictionConstantUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("DeviatorRadius");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.DeviatorRadiusUnit, this.DeviatorRadius).ToInvariantString());
            writer.WriteAttributeString("Unit", this.DeviatorRadiusUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("AnchorType");
            // Enums are written with ToString, so renaming an enum member changes the file
            // content; files written before the rename hold the old name.
            writer.WriteAttributeString("Value", this.AnchorType.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("BarEnd");
            writer.WriteAttributeString("Value", this.BarEnd.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("ReinforcementPerimeter");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.ReinforcementPerimeterUnit, this.ReinforcementPerimeter).ToInvariantString());
            writer.WriteAttributeString("Unit", this.ReinforcementPerimeterUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("MaxBondStrength");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.MaxBondStrengthUnit, this.MaxBondStrength).ToInvariantString());
            writer.WriteAttributeString("Unit", this.MaxBondStrengthUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("BondSlipStiffness");
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(
                this.BondSlipStiffnessUnit, this.BondSlipStiffness).ToInvariantString());
            writer.WriteAttributeString("Unit", this.BondSlipStiffnessUnit);
            writer.WriteEndElement();


            // The bond-strength id is written even when it is 0, unlike the other functions, which
            // are written only with a positive id.
            if (this._functionForBondStrength != null) {
                writer.WriteStartElement("FunctionForBondStrength");
                writer.WriteAttributeString("Value", this.FunctionForBondStrength.Id.ToString());
                writer.WriteEndElement();
            }


            writer.WriteStartElement("ActiveDependencyFunctions");
            // bool.ToString writes True or False. The flags use element names without the Is
            // prefix, and DeserializeFrom reads them by those literal strings.
            writer.WriteAttributeString("Value", this.IsActiveDependencyFunctions.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("ActiveTemperature");
            writer.WriteAttributeString("Value", this.IsActiveTemperature.ToString());
            writer.WriteEndElement();

            // A temperature function with Id 0 or less is left out, so on load its link id keeps
            // its previous value.
            if (this._functionForTemperature != null && this._functionForTemperature.Id > 0) {
                writer.WriteStartElement("FunctionForTemperature");
                writer.WriteAttributeString("Value", this.FunctionForTemperature.Id.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ActiveCorrosion");
            writer.WriteAttributeString("Value", this.IsActiveCorrosion.ToString());
            writer.WriteEndElement();

            if (this._functionForCorrosion != null && this._functionForCorrosion.Id > 0) {
                writer.WriteStartElement("FunctionForCorrosion");
                writer.WriteAttributeString("Value", this.FunctionForCorrosion.Id.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ActiveLocation");
            writer.WriteAttributeString("Value", this.IsActiveLocation.ToString());
            writer.WriteEndElement();

            if (this._functionForLocation != null && this._functionForLocation.Id > 0) {
                writer.WriteStartElement("FunctionForLocation");
                writer.WriteAttributeString("Value", this.FunctionForLocation.Id.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ActiveAging");
            writer.WriteAttributeString("Value", this.IsActiveAging.ToString());
            writer.WriteEndElement();

            if (this._functionForAging != null && this._functionForAging.Id > 0) {
                writer.WriteStartElement("FunctionForAging");
                writer.WriteAttributeString("Value", this.FunctionForAging.Id.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ActiveRadiation");
            writer.WriteAttributeString("Value", this.IsActiveRadiation.ToString());
            writer.WriteEndElement();

            // The three radiation functions follow the single ActiveRadiation flag. Each is
            // written under its own element, and only with a positive Id.
            if (this._functionForRadiationTime != null && this._functionForRadiationTime.Id > 0) {
                writer.WriteStartElement("FunctionForRadiationTime");
                writer.WriteAttributeString("Value", this.FunctionForRadiationTime.Id.ToString());
                writer.WriteEndElement();
            }

            if (this._functionForRadiationBond != null && this._functionForRadiationBond.Id > 0) {
                writer.WriteStartElement("FunctionForRadiationBond");
                writer.WriteAttributeString("Value", this.FunctionForRadiationBond.Id.ToString());
                writer.WriteEndElement();
            }

            if (this._functionForRadiationSlip != null && this._functionForRadiationSlip.Id > 0) {
                writer.WriteStartElement("FunctionForRadiationSlip");
                writer.WriteAttributeString("Value", this.FunctionForRadiationSlip.Id.ToString());
                writer.WriteEndElement();
            }


            // Closes the element opened with the SerializeName start; every start element above
            // has been closed before this point.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each unit is read before its value, because the value is converted with the unit that
        /// has just been loaded.
        /// </summary>
        public override void DeserializeFrom(XElement element) {
            base.DeserializeFrom(element);

            string unit;
            double value;
            // A property that is absent or unreadable keeps its current value, so values set
            // before this call survive a partial file.
            if (element.TryLoadProperty(nameof(this.CrossSectionArea), "Unit", out unit)) {
                this.CrossSectionAreaUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.CrossSectionArea), "Value", out value)) {
                // The converted area goes through the property, so OverallRadius is rebuilt and
                // BaseParameters is notified. Example: a file value of 2, in a unit that converts
                // by 0.0001, becomes 0.0002 and gives a radius of about 0.00798.
                this.CrossSectionArea = UnitsConverter.ConvertToDefaultUnits(this.CrossSectionAreaUnit, value);
            }

            if (element.TryLoadProperty(nameof(this.SlipUnloadCoefficient), "Unit", out unit)) {
                this.SlipUnloadCoefficientUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.SlipUnloadCoefficient), "Value", out value)) {
                // If the file has a value but no unit, the conversion uses whatever
                // SlipUnloadCoefficientUnit held before this call.
                this.SlipUnloadCoefficient = UnitsConverter.ConvertToDefaultUnits(this.SlipUnloadCoefficientUnit, value);
            }

            // Stored as written, without conversion, matching Serialize.
            if (element.TryLoadProperty(nameof(this.WobbleCoefficient), "Value", out value)) {
                this.WobbleCoefficient = value;
            }

            if (element.TryLoadProperty(nameof(this.FrictionConstant), "Unit", out unit)) {
                this.FrictionConstantUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.FrictionConstant), "Value", out value)) {
                this.FrictionConstant = UnitsConverter.ConvertToDefaultUnits(this.FrictionConstantUnit, value);
            }

            if (element.TryLoadProperty(nameof(this.FrictionCoefficient), "Value", out value)) {
                this.FrictionCoefficient = value;
            }

            if (element.TryLoadProperty(nameof(this.DeviatorRadius), "Unit", out unit)) {
                this.DeviatorRadiusUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.DeviatorRadius), "Value", out value)) {
                this.DeviatorRadius = UnitsConverter.ConvertToDefaultUnits(this.DeviatorRadiusUnit, value);
            }

            REAnchorType anchorType;
            // An absent or unreadable anchor type leaves AnchorType as it was.
            if (element.TryLoadProperty(nameof(this.AnchorType), "Value", out anchorType)) {
                this.AnchorType = anchorType;
            }

            REBarEnd barEnd;
            if (element.TryLoadProperty(nameof(this.BarEnd), "Value", out barEnd)) {
                this.BarEnd = barEnd;
            }

            if (element.TryLoadProperty(nameof(this.ReinforcementPerimeter), "Unit", out unit)) {
                this.ReinforcementPerimeterUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.ReinforcementPerimeter), "Value", out value)) {
                this.ReinforcementPerimeter = UnitsConverter.ConvertToDefaultUnits(this.ReinforcementPerimeterUnit, value);
            }

            if (element.TryLoadProperty(nameof(this.MaxBondStrength), "Unit", out unit)) {
                this.MaxBondStrengthUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.MaxBondStrength), "Value", out value)) {
                // This runs before any link is made, so the bond function constant is updated only
                // when a function is already assigned.
                this.MaxBondStrength = UnitsConverter.ConvertToDefaultUnits(this.MaxBondStrengthUnit, value);
            }

            int intValue;
            // Only the link id is stored here; the function object is resolved later in Link.
            if (element.TryLoadProperty(nameof(this.FunctionForBondStrength), "Value", out intValue)) {
                // The id goes into the field, not into FunctionForBondStrength, so the current
                // reference stays in place until Link replaces it.
                this._functionForBondStrengthLinkId = intValue;
            }

            if (element.TryLoadProperty(nameof(this.BondSlipStiffness), "Unit", out unit)) {
                this.BondSlipStiffnessUnit = unit;
            }
            if (element.TryLoadProperty(nameof(this.BondSlipStiffness), "Value", out value)) {
                this.BondSlipStiffness = UnitsConverter.ConvertToDefaultUnits(this.BondSlipStiffnessUnit, value);
            }


            bool enabled;
            // Flags are read by the literal element names that Serialize writes.
            if (element.TryLoadProperty("ActiveDependencyFunctions", "Value", out enabled)) {
                this.IsActiveDependencyFunctions = enabled;
            }

            if (element.TryLoadProperty("ActiveTemperature", "Value", out enabled)) {
                this.IsActiveTemperature = enabled;
            }

            // When the file omits FunctionForTemperature, the link id keeps its prior value, which
            // is 0 for a cable whose ids were never set.
            if (element.TryLoadProperty(nameof(this.FunctionForTemperature), "Value", out intValue)) {
                this._functionForTemperatureLinkId = intValue;
            }

            if (element.TryLoadProperty("ActiveCorrosion", "Value", out enabled)) {
                this.IsActiveCorrosion = enabled;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForCorrosion), "Value", out intValue)) {
                this._functionForCorrosionLinkId = intValue;
            }

            if (element.TryLoadProperty("ActiveLocation", "Value", out enabled)) {
                this.IsActiveLocation = enabled;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForLocation), "Value", out intValue)) {
                this._functionForLocationLinkId = intValue;
            }

            if (element.TryLoadProperty("ActiveAging", "Value", out enabled)) {
                this.IsActiveAging = enabled;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForAging), "Value", out intValue)) {
                this._functionForAgingLinkId = intValue;
            }

            // Radiation has one flag and three function ids. Each id is stored only as a link id,
            // for Link to resolve.
            if (element.TryLoadProperty("ActiveRadiation", "Value", out enabled)) {
                this.IsActiveRadiation = enabled;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForRadiationTime), "Value", out intValue)) {
                this._functionForRadiationTimeLinkId = intValue;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForRadiationBond), "Value", out intValue)) {
                this._functionForRadiationBondLinkId = intValue;
            }

            if (element.TryLoadProperty(nameof(this.FunctionForRadiationSlip), "Value", out intValue)) {
                this._functionForRadiationSlipLinkId = intValue;
            }
        }

        /// <summary>
        /// Delegates to the copy constructor, so the clone type alone decides whether function
        /// references or only link ids travel with the copy.
        /// </summary>
        public override ElementGeometry CreateClone(CloneTypes type) {
            return new GeometryCable(this, type);
        }

        /// <summary>
        /// The base text starts the block, the cable lines follow, and a terminator closes it.
        /// Which lines are written depends on the ReBondType of the element type.
        /// </summary>
        public override string InpString(int id) {
            var inpString = new StringBuilder(base.InpString(id));
            // InpValuesFormat is spliced into each placeholder as a numeric format string. With
            // E6, for example, BOND_COHESION 1.0 is written as 1.000000E+000.
            var format = ProjectSettings.Instance.InpValuesFormat;

            inpString.AppendLine(" TYPE \"Cable\"");
            // The area is converted as an AREA quantity and is already formatted as a string
            // before it reaches the placeholder.
            inpString.FormatInvariantAppendLine("   AREA {0:" + format + "}", UnitsConverter.ConvertToInp("AREA", this.CrossSectionArea).ToInvariantString(format));
            // A cast with "as" yields null when the element type is not an RECurveType, and
            // reading ReBondType then throws.
            var bondType = (this.ElementType as RECurveType).ReBondType;
            // Bond and CyclicBond write fixed cohesion 1 and zero friction, so the user's friction
            // values are not used in this branch.
            if (bondType == REBondType.Bond || bondType == REBondType.CyclicBond) {
                // Bond and CyclicBond share this branch. PERIMETER is converted as LENGTH and
                // formatted by ToInvariantString with the project format.
                inpString.FormatInvariantAppendLine("   PERIMETER {0}", UnitsConverter.ConvertToInp("LENGTH", this.ReinforcementPerimeter).ToInvariantString(format));
                inpString.FormatInvariantAppendLine("   BOND_COHESION {0:" + format + "}", 1.0);
                inpString.FormatInvariantAppendLine("   FRICTION CONSTANT {0:" + format + "}", 0.0);
                inpString.FormatInvariantAppendLine("   FRICTION COEFFICIENT {0:" + format + "}", 0.0);
                // RADIUS is written as ten times the model bounding-box diagonal, rounded up, so
                // it depends on the whole model and not on this cable; for a diagonal of 12.34 the
                // value is ceil(123.4) = 124.
                var radius = Math.Ceiling(10.0 * DataCenter.Instance.BoundingBox.Diagonal.Length);
                inpString.FormatInvariantAppendLine("   RADIUS {0:" + format + "}", radius);
                // In both Bond and CyclicBond, RESET_SLIPS and the bar-end keyword come before the
                // cyclic-only lines and before FUNCTION SLIP.
                inpString.FormatInvariantAppendLine("   RESET_SLIPS");
                inpString.FormatInvariantAppendLine("   {0}", this.BarEnd.GetInpName());
                // CyclicBond adds a friction unload value fixed at 0, and the slip unload
                // coefficient converted as STRESS.
                if (bondType == REBondType.CyclicBond) {
                    inpString.FormatInvariantAppendLine("   FRICTION UNLOAD COEFFICIENT {0:" + format + "}", 0.0);
                    inpString.FormatInvariantAppendLine("   SLIP_UNLOAD_COEFF {0:" + format + "}", UnitsConverter.ConvertToInp("STRESS", this.SlipUnloadCoefficient).ToInvariantString());
                }
                // FUNCTION SLIP is always written in the bond branches, so FunctionForBondStrength
                // must be non-null here or this line throws.
                inpString.FormatInvariantAppendLine("   FUNCTION SLIP {0:" + format + "}", this.FunctionForBondStrength.Id);
                // Each dependency function is written only when its IsActive flag is set; the
                // function it refers to must then be non-null.
                if (this.IsActiveTemperature) {
                    inpString.FormatInvariantAppendLine("   FUNCTION TEMPERATURE {0:" + format + "}", this.FunctionForTemperature.Id);
                }
                if (this.IsActiveCorrosion) {
                    inpString.FormatInvariantAppendLine("   FUNCTION CORROSION {0:" + format + "}", this.FunctionForCorrosion.Id);
                }
                if (this.IsActiveLocation) {
                    inpString.FormatInvariantAppendLine("   FUNCTION LOCATION {0:" + format + "}", this.FunctionForLocation.Id);
                }
                if (this.IsActiveAging) {
                    inpString.FormatInvariantAppendLine("   FUNCTION AGING {0:" + format + "}", this.FunctionForAging.Id);
                }
            }
            else if (bondType == REBondType.UnbondedTendon) {
                // The perimeter is converted once and reused for PERIMETER and both divisions
                // below. PERIMETER is printed with G5 rather than the project format, so 0.0314159
                // is written as 0.031416.
                var perimeter = UnitsConverter.ConvertToInp("LENGTH", this.ReinforcementPerimeter);
                inpString.FormatInvariantAppendLine("   PERIMETER {0}", perimeter.ToInvariantString("G5"));
                inpString.FormatInvariantAppendLine("   BOND_COHESION {0:" + format + "}", 0.0);
                inpString.FormatInvariantAppendLine("   FRICTION CONSTANT {0:" + format + "}", 0.0);
                // The friction coefficient is divided by the converted perimeter, so a zero
                // perimeter gives an infinite or NaN value in the output.
                inpString.FormatInvariantAppendLine("   FRICTION COEFFICIENT {0:" + format + "}", this.FrictionCoefficient / perimeter);
                // RADIUS is built from the model bounding box exactly as in the bond branch.
                var radius = Math.Ceiling(10.0 * DataCenter.Instance.BoundingBox.Diagonal.Length);
                inpString.FormatInvariantAppendLine("   RADIUS {0:" + format + "}", radius);
                // The wobble coefficient is converted, divided by the perimeter and multiplied by
                // the area; for a converted wobble of 0.002, a perimeter of 0.05 and an area of
                // 0.0001 the written value is 0.002 / 0.05 * 0.0001 = 4e-6.
                var wobbleCoefficient = UnitsConverter.ConvertToInp("LENGTH_DEPENDENCY", this.WobbleCoefficient) / perimeter * UnitsConverter.ConvertToInp("AREA", this.CrossSectionArea);
                inpString.FormatInvariantAppendLine("   WOBBLE_COEFFICIENT {0:" + format + "}", wobbleCoefficient);
                inpString.FormatInvariantAppendLine("   RESET_SLIPS");
                inpString.FormatInvariantAppendLine("   {0}", this.BarEnd.GetInpName());
            }
            else if (bondType == REBondType.ExternalCable) {
                // The external cable applies the project format directly to the converted
                // perimeter and takes RADIUS from DeviatorRadius instead of the bounding box.
                var perimeter = UnitsConverter.ConvertToInp("LENGTH", this.ReinforcementPerimeter);
                inpString.FormatInvariantAppendLine("   PERIMETER {0:" + format + "}", perimeter);
                // The friction constant is divided by the converted perimeter, so a zero perimeter
                // gives an infinite or NaN value here as well.
                inpString.FormatInvariantAppendLine("   FRICTION CONSTANT {0:" + format + "}", this.FrictionConstant / perimeter);
                inpString.FormatInvariantAppendLine("   FRICTION COEFFICIENT {0:" + format + "}", 0.0);
                inpString.FormatInvariantAppendLine("   RADIUS {0}", UnitsConverter.ConvertToInp("LENGTH", this.DeviatorRadius).ToInvariantString("G5"));
                // Bond cohesion is a literal 0, so the project format does not apply. This branch
                // writes no RESET_SLIPS, and it writes the anchor-type keyword instead of the
                // bar-end one.
                inpString.FormatInvariantAppendLine("   BOND_COHESION 0");
                inpString.FormatInvariantAppendLine("   {0}", this.AnchorType.GetInpName());
            }
            // Every branch, and an unmatched bond type, ends the block with the same terminator.
            inpString.FormatInvariantAppendLine("   ;");
            return inpString.ToString();
        }

        /// <summary>
        /// Copying to a truss transfers only the area and its unit. Radiation functions and their
        /// switch are not copied to another cable.
        /// </summary>
        public override void CopyPropertiesTo(ElementGeometry elGeometry) {
            // Base properties are copied first. The cable values then go mostly into fields, so
            // the target's CrossSectionArea setter and its side effects do not run.
            base.CopyPropertiesTo(elGeometry);

            // MaxBondStrength is assigned before FunctionForBondStrength. On a real change, the
            // target's previous bond function therefore gets the new constant before the reference
            // is replaced by this cable's function, which keeps its own constant. A GeometryCable
            // target shares the function instances rather than receiving copies.
            if (elGeometry is GeometryCable) {
                (elGeometry as GeometryCable)._crossSectionArea = this.CrossSectionArea;
                (elGeometry as GeometryCable).CrossSectionAreaUnit = this.CrossSectionAreaUnit;

                (elGeometry as GeometryCable)._slipUnloadCoefficient = this.SlipUnloadCoefficient;
                (elGeometry as GeometryCable).SlipUnloadCoefficientUnit = this.SlipUnloadCoefficientUnit;
                (elGeometry as GeometryCable)._wobbleCoefficient = this.WobbleCoefficient;
                (elGeometry as GeometryCable)._frictionCoefficient = this.FrictionCoefficient;
                (elGeometry as GeometryCable)._frictionConstant = this.FrictionConstant;
                (elGeometry as GeometryCable).FrictionConstantUnit = this.FrictionConstantUnit;
                (elGeometry as GeometryCable)._deviatorRadius = this.DeviatorRadius;
                (elGeometry as GeometryCable).DeviatorRadiusUnit = this.DeviatorRadiusUnit;

                (elGeometry as GeometryCable).AnchorType = this.AnchorType;
                (elGeometry as GeometryCable).MaxBondStrength = this.MaxBondStrength;
                (elGeometry as GeometryCable).MaxBondStrengthUnit = this.MaxBondStrengthUnit;
                (elGeometry as GeometryCable).BondSlipStiffness = this.BondSlipStiffness;
                (elGeometry as GeometryCable).BondSlipStiffnessUnit = this.BondSlipStiffnessUnit;
                (elGeometry as GeometryCable).BarEnd = this.BarEnd;

                (elGeometry as GeometryCable).FunctionForBondStrength = this.FunctionForBondStrength;
                (elGeometry as GeometryCable).FunctionForTemperature = this.FunctionForTemperature;
                (elGeometry as GeometryCable).FunctionForCorrosion = this.FunctionForCorrosion;
                (elGeometry as GeometryCable).FunctionForLocation = this.FunctionForLocation;
                (elGeometry as GeometryCable).FunctionForAging = this.FunctionForAging;
                (elGeometry as GeometryCable).IsActiveDependencyFunctions = this.IsActiveDependencyFunctions;
                (elGeometry as GeometryCable).IsActiveTemperature = this.IsActiveTemperature;
                (elGeometry as GeometryCable).IsActiveCorrosion = this.IsActiveCorrosion;
                (elGeometry as GeometryCable).IsActiveLocation = this.IsActiveLocation;
                (elGeometry as GeometryCable).IsActiveAging = this.IsActiveAging;

                (elGeometry as GeometryCable)._reinforcementPerimeter = this.ReinforcementPerimeter;
                (elGeometry as GeometryCable).ReinforcementPerimeterUnit = this.ReinforcementPerimeterUnit;

                (elGeometry as GeometryCable)._dampingFactor = this.DampingFactor;
            }
            else if (elGeometry is GeometryTruss) {
                (elGeometry as GeometryTruss).CrossSectionArea = this.CrossSectionArea;
                (elGeometry as GeometryTruss).CrossSectionAreaUnit = this.CrossSectionAreaUnit;
            }
        }

        /// <summary>
        /// When an id is not found, a default function is set up, except while deserializing, where
        /// the reference is left as it is.
        /// </summary>
        public override void Link() {
            // Each of the eight lookups runs on its own. A found function replaces the current
            // reference. A failed lookup outside deserialization runs the reuse-or-create setup;
            // during deserialization it leaves the reference unchanged, which is null for a copy
            // made with link ids.
            if (
                FindHelper
                    .TryFindEntity(this._functionForBondStrengthLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction function, MessageDisplayType.Box, false)
            ) {
                // This replaces any reference set by the constructor's setup, so a function
                // created there for a cable that is later linked is no longer referenced by it.
                this.FunctionForBondStrength = function;
                // A linked function with no constant unit takes its constant and unit from this
                // cable.
                if (this.FunctionForBondStrength.FunctionConstantUnit == null) {
                    this.FunctionForBondStrength.FunctionConstantUnit = this.MaxBondStrengthUnit;
                    // The unit is set before the constant. With MaxBondStrength 3.4e6, the linked
                    // function ends with constant 3.4e6 in this cable's MaxBondStrengthUnit. A
                    // function that already has a unit keeps its own constant.
                    this.FunctionForBondStrength.FunctionConstant = this.MaxBondStrength;
                }
            }
            else if (!ActiveState.Deserializing) {
                // Outside deserialization, an id that is not found, such as 0 when no function has
                // that id, leads to the search-or-create setup. Link may therefore attach an
                // unused stored function instead of creating one.
                this.setupFunctionForBondStrength();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForTemperatureLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForTemperature, MessageDisplayType.Box, false)
            ) {
                // The dependency lookups below adjust no constant; a found function is used as it
                // is.
                this.FunctionForTemperature = functionForTemperature;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionForTemperature();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForCorrosionLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForCorrosion, MessageDisplayType.Box, false)
            ) {
                this.FunctionForCorrosion = functionForCorrosion;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionForCorrosion();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForLocationLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForLocation, MessageDisplayType.Box, false)
            ) {
                this.FunctionForLocation = functionForLocation;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionForLocation();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForAgingLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForAging, MessageDisplayType.Box, false)
            ) {
                this.FunctionForAging = functionForAging;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionForAging();
            }

            // The three radiation lookups follow the same pattern, each falling back to its own
            // setup.
            if (
                FindHelper
                    .TryFindEntity(this._functionForRadiationTimeLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForRadiationTime, MessageDisplayType.Box, false)
            ) {
                this.FunctionForRadiationTime = functionForRadiationTime;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionsForRadiationTime();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForRadiationBondLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForRadiationBond, MessageDisplayType.Box, false)
            ) {
                this.FunctionForRadiationBond = functionForRadiationBond;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionsForRadiationBond();
            }

            if (
                FindHelper
                    .TryFindEntity(this._functionForRadiationSlipLinkId, DataCenter.Instance.AmFunctions,
                        out AmFunction functionForRadiationSlip, MessageDisplayType.Box, false)
            ) {
                this.FunctionForRadiationSlip = functionForRadiationSlip;
            }
            else if (!ActiveState.Deserializing) {
                this.setupFunctionsForRadiationSlip();
            }
        }

        /// <summary>
        /// Link ids are taken from the current function references, with 0 for a missing function.
        /// </summary>
        public override void UpdateLinkIds() {
            // Works as the inverse of Link: after it, a Link call against the same store looks up
            // the Id of each current function, and a null reference is stored as 0.
            this._functionForBondStrengthLinkId = this.FunctionForBondStrength != null ? this.FunctionForBondStrength.Id : 0;
            this._functionForTemperatureLinkId = this.FunctionForTemperature != null ? this.FunctionForTemperature.Id : 0;
            this._functionForCorrosionLinkId = this.FunctionForCorrosion != null ? this.FunctionForCorrosion.Id : 0;
            this._functionForLocationLinkId = this.FunctionForLocation != null ? this.FunctionForLocation.Id : 0;
            this._functionForAgingLinkId = this.FunctionForAging != null ? this.FunctionForAging.Id : 0;
            this._functionForRadiationTimeLinkId = this.FunctionForRadiationTime != null ? this.FunctionForRadiationTime.Id : 0;
            this._functionForRadiationBondLinkId = this.FunctionForRadiationBond != null ? this.FunctionForRadiationBond.Id : 0;
            this._functionForRadiationSlipLinkId = this.FunctionForRadiationSlip != null ? this.FunctionForRadiationSlip.Id : 0;
        }

        #endregion ************ M E T H O D S *********************************************************************
    }
}
