/*
 * Models a carbonation condition: a set of material, environment and corrosion values, each paired
 * with a unit string where it has one, plus one time-mapping function and one generator parameter.
 * The constructor builds a default identity time function, clones the template sub-generators
 * whose sub name is "Carbonation", and then points the generator parameter at the first of them.
 * InpString writes one solver block per assigned geometry, and Serialize writes the values as XML
 * attributes in user units. DeserializeFrom reads those attributes back into default units, but
 * keeps the function only as an id; Link must run afterwards to turn that id into Function1.
 * UpdateLinkIds does the reverse and stores the current function's id.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel {
    using AtenaStudio.Common;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.Templating;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Serialize reads this attribute through AttributeHelper to name the XML element it opens, so
    /// renaming it changes the element name written to project files.
    /// </summary>
    [SerializeName("AmCarbonation")]
    [ClassDisplayString("Carbonation condition")]
    public sealed class AmCarbonation : AmCondition {
        /// <summary>
        /// Function id held between DeserializeFrom (or a WithLinkIds clone) and Link, which
        /// resolves it against DataCenter functions; UpdateLinkIds and the clone store 0 when there
        /// is no function.
        /// </summary>
        private int _function1LinkId;

        /// <summary>
        /// Fields that have a matching unit string are kept in default units: DeserializeFrom
        /// converts them with ConvertToDefaultUnits and Serialize converts back with
        /// ConvertToUserUnits. KCO2, CO2, RH, RHAver, RCorr, ParameterB and Psi have no unit and
        /// are stored and written as read.
        /// </summary>
        private double _waterMass;

        private double _cementMass;

        private double _scmMass;

        private double _kCO2;

        private double _co2;

        private double _rh;

        private double _concreteCover;

        /// <summary>
        /// Only controls whether InpString emits the TIME_FNC_ID line; the function object is kept,
        /// serialized and linked regardless of this flag.
        /// </summary>
        private bool _activateFunction1;

        private AmFunction _function1;

        private double _maxReinfDepth;

        private double _rhAver;

        private double _fTCh;

        private double _dxCorrDtSpalling;

        private double _rCorr;

        /// <summary>
        /// When true, InpString adds IMMEDIATE_UPDATE_CORROSION_ON to each geometry block.
        /// </summary>
        private bool _activateImmediateUpdateCorrosion;

        /// <summary>
        /// Gates the A1 through PSI lines in InpString only; Serialize and the copy constructor
        /// carry the advanced values whether or not the flag is set.
        /// </summary>
        private bool _activateAdvancedParameters;

        private double _parameterA1;

        private double _parameterA2;

        private double _parameterA3;

        private double _wD;

        private double _parameterB;

        private double _maxCorrDt;

        private double _psi;

        /// <summary>
        /// The order matters: setupGenerateParameters takes the first entry of SubGenerators, so
        /// setupSubGenerators must fill that collection before it runs. SetupFunction1 gives every
        /// new instance a default time function, even one that DeserializeFromProject will later
        /// relink.
        /// </summary>
        public AmCarbonation(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Carbonation) {
            SymbolType = GraphicsSymbols.GraphicsSymbolType.Carbonation;
            SetupFunction1();
            setupSubGenerators();
            setupGenerateParameters();
        }

        /// <summary>
        /// Copies every value and unit string field by field. This constructor does not call
        /// SetupFunction1, so the function depends on the clone type handled below.
        /// </summary>
        public AmCarbonation(AmCarbonation carbonation, CloneTypes cloneType) : base(carbonation, cloneType) {
            _waterMass = carbonation.WaterMass;
            _cementMass = carbonation.CementMass;
            _scmMass = carbonation.SCMMass;
            _kCO2 = carbonation.KCO2;
            _co2 = carbonation.CO2;
            _rh = carbonation.RH;
            _concreteCover = carbonation.ConcreteCover;
            _activateFunction1 = carbonation.ActivateFunction1;
            _maxReinfDepth = carbonation.MaxReinfDepth;
            _rhAver = carbonation.RHAver;
            _fTCh = carbonation.FTCh;
            _dxCorrDtSpalling = carbonation.DxCorrDtSpalling;
            _rCorr = carbonation.RCorr;
            _activateImmediateUpdateCorrosion = carbonation.ActivateImmediateUpdateCorrosion;
            _activateAdvancedParameters = carbonation.ActivateAdvancedParameters;
            _parameterA1 = carbonation.ParameterA1;
            _parameterA2 = carbonation.ParameterA2;
            _parameterA3 = carbonation.ParameterA3;
            _wD = carbonation.WD;
            _parameterB = carbonation.ParameterB;
            _maxCorrDt = carbonation.MaxCorrDt;
            _psi = carbonation.Psi;
            WaterMassUnit = carbonation.WaterMassUnit;
            CementMassUnit = carbonation.CementMassUnit;
            SCMMassUnit = carbonation.SCMMassUnit;
            ConcreteCoverUnit = carbonation.ConcreteCoverUnit;
            MaxReinfDepthUnit = carbonation.MaxReinfDepthUnit;
            FTChUnit = carbonation.FTChUnit;
            DxCorrDtSpallingUnit = carbonation.DxCorrDtSpallingUnit;
            ParameterA1Unit = carbonation.ParameterA1Unit;
            ParameterA2Unit = carbonation.ParameterA2Unit;
            ParameterA3Unit = carbonation.ParameterA3Unit;
            WDUnit = carbonation.WDUnit;
            MaxCorrDtUnit = carbonation.MaxCorrDtUnit;
            // The parameter is cloned under its own name with this as the owner, so the copy's
            // parameter refers to the copy and not to the source condition.
            GenerateCarbonationParameter = carbonation.GenerateCarbonationParameter.Clone(carbonation.GenerateCarbonationParameter.Name, this, null) as GeneratorTemplateParameter<AmCondition>;

            // Only the WithLinks and WithoutLinks clone types share the source's function object. Any
            // other clone type keeps the function this constructor left in place.
            switch (cloneType) {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = carbonation.Function1;
                    break;
                // Stores only the id, so that a later Link call can resolve it; a source with no
                // function yields 0.
                case CloneTypes.WithLinkIds:
                    _function1LinkId = carbonation.Function1 != null ? carbonation.Function1.Id : 0;
                    break;
            }
        }

        public override bool KeepFrontViewOfSymbol {
            get {
                return true;
            }
        }

        /// <summary>
        /// Yields Function1 as the single element without a null check, so callers get one item
        /// even when no function is set.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions {
            get {
                yield return Function1;
            }
        }

        public double WaterMass {
            get { return _waterMass; }
            set { SetProperty(ref _waterMass, value); }
        }

        public double CementMass {
            get { return _cementMass; }
            set { SetProperty(ref _cementMass, value); }
        }

        public double SCMMass {
            get { return _scmMass; }
            set { SetProperty(ref _scmMass, value); }
        }

        public double KCO2 {
            get { return _kCO2; }
            set { SetProperty(ref _kCO2, value); }
        }

        public double CO2 {
            get { return _co2; }
            set { SetProperty(ref _co2, value); }
        }

        public double RH {
            get { return _rh; }
            set { SetProperty(ref _rh, value); }
        }

        public double ConcreteCover {
            get { return _concreteCover; }
            set { SetProperty(ref _concreteCover, value); }
        }

        public bool ActivateFunction1 {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value); }
        }

        /// <summary>
        /// Assigned by SetupFunction1, by the copy constructor for link-sharing clone types, and by
        /// Link when the stored id is found.
        /// </summary>
        public AmFunction Function1 {
            get { return _function1; }
            set { SetProperty(ref _function1, value); }
        }

        public double MaxReinfDepth {
            get { return _maxReinfDepth; }
            set { SetProperty(ref _maxReinfDepth, value); }
        }

        public double RHAver {
            get { return _rhAver; }
            set { SetProperty(ref _rhAver, value); }
        }

        public double FTCh {
            get { return _fTCh; }
            set { SetProperty(ref _fTCh, value); }
        }

        public double DxCorrDtSpalling {
            get { return _dxCorrDtSpalling; }
            set { SetProperty(ref _dxCorrDtSpalling, value); }
        }

        public double RCorr {
            get { return _rCorr; }
            set { SetProperty(ref _rCorr, value); }
        }

        public bool ActivateImmediateUpdateCorrosion {
            get { return _activateImmediateUpdateCorrosion; }
            set { SetProperty(ref _activateImmediateUpdateCorrosion, value); }
        }

        public bool ActivateAdvancedParameters {
            get { return _activateAdvancedParameters; }
            set { SetProperty(ref _activateAdvancedParameters, value); }
        }

        public double ParameterA1 {
            get { return _parameterA1; }
            set { SetProperty(ref _parameterA1, value); }
        }

        public double ParameterA2 {
            get { return _parameterA2; }
            set { SetProperty(ref _parameterA2, value); }
        }

        public double ParameterA3 {
            get { return _parameterA3; }
            set { SetProperty(ref _parameterA3, value); }
        }

        public double WD {
            get { return _wD; }
            set { SetProperty(ref _wD, value); }
        }

        public double ParameterB {
            get { return _parameterB; }
            set { SetProperty(ref _parameterB, value); }
        }

        public double MaxCorrDt {
            get { return _maxCorrDt; }
            set { SetProperty(ref _maxCorrDt, value); }
        }

        public double Psi {
            get { return _psi; }
            set { SetProperty(ref _psi, value); }
        }

        #region Units

        /// <summary>
        /// The unit strings are plain auto-properties and do not go through SetProperty. They
        /// matter only to Serialize and DeserializeFrom; InpString ignores them and converts from
        /// default units using fixed quantity names.
        /// </summary>
        public string WaterMassUnit { get; set; }

        public string CementMassUnit { get; set; }

        public string SCMMassUnit { get; set; }

        public string ConcreteCoverUnit { get; set; }

        public string MaxReinfDepthUnit { get; set; }

        public string FTChUnit { get; set; }

        public string DxCorrDtSpallingUnit { get; set; }

        public string ParameterA1Unit { get; set; }

        public string ParameterA2Unit { get; set; }

        public string ParameterA3Unit { get; set; }

        public string WDUnit { get; set; }

        public string MaxCorrDtUnit { get; set; }

        #endregion

        /// <summary>
        /// Used as the filter for template sub-generators in setupSubGenerators and passed to the
        /// generator parameter as its sub name, so the two stay matched.
        /// </summary>
        public string GenerateCarbonationSubName {
            get { return "Carbonation"; }
        }

        /// <summary>
        /// Created in setupGenerateParameters for a new instance, or cloned from the source in the
        /// copy constructor.
        /// </summary>
        public GeneratorTemplateParameter<AmCondition> GenerateCarbonationParameter { get; private set; }


        public override IEnumerable<GeneratorTemplateParameter<AmCondition>> GeneratorParameters {
            get {
                yield return GenerateCarbonationParameter;
            }
        }

        /// <summary>
        /// Combined with a generator name by GetGenOrSubGenKey to form every SubGenerators key in
        /// setupSubGenerators, Serialize and DeserializeFrom; changing it changes all those keys
        /// together.
        /// </summary>
        public override string Prototype {
            get { return "CarbonationCond"; }
        }

        // Setup
        private void SetupFunction1() {
            int id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string name = NamesHelper.GetSuitableName(string.Format("{0}_Time_mapping_function", id), DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(name);
            Function1.FunctionType = AmFunctionType.Total;
            Function1.CanChangeFunctionType = false;
            Function1.IsMultipliedByConstant = false;
            Function1.HorizontalSeries.Name = "System time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "day";
            // The horizontal series must stay monotone, and the values 0 and 1 written below are
            // increasing, which keeps IsMonotone true.
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            // Clearing first guarantees exactly two points on each axis, whatever the new
            // AmFunction started with.
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            // Assumes a fresh AmFunction already has at least one vertical series at index 0.
            Function1.VerticalSeries[0].Quantity = "TIME";
            Function1.VerticalSeries[0].Unit = "day";
            Function1.VerticalSeries[0].Name = "New time";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// The carbonation rules are appended after whatever the base condition put in _rules.
        /// </summary>
        protected override void SetRules() {
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesCarbonation);
        }

        protected override void SetLabels() {
            base.SetLabels();

            // Keys come from nameof, so renaming a property keeps its label entry in step with the
            // property name.
            _propertyLabels[nameof(WaterMass)] = Localization.Analysis.WaterContent;
            _propertyLabels[nameof(CementMass)] = Localization.Analysis.CementContent;
            _propertyLabels[nameof(SCMMass)] = Localization.Analysis.SCMContent;
            _propertyLabels[nameof(ConcreteCover)] = Localization.Analysis.ConcreteCover;
            _propertyLabels[nameof(Function1)] = Localization.Analysis.TimeMappingFunction;
            _propertyLabels[nameof(MaxReinfDepth)] = Localization.Analysis.MaxReinfDepth;
            _propertyLabels[nameof(FTCh)] = Localization.Analysis.FTCh;
            _propertyLabels[nameof(DxCorrDtSpalling)] = Localization.Analysis.FTCh;
            _propertyLabels[nameof(ActivateImmediateUpdateCorrosion)] = Localization.Analysis.ImmediateUpdateCorrosion;
            _propertyLabels[nameof(ActivateAdvancedParameters)] = Localization.General.ActivateAdvancedParameters;
            _propertyLabels[nameof(ParameterA1)] = Localization.Analysis.ParameterA1;
            _propertyLabels[nameof(ParameterA2)] = Localization.Analysis.ParameterA2;
            _propertyLabels[nameof(ParameterA3)] = Localization.Analysis.ParameterA3;
            _propertyLabels[nameof(WD)] = Localization.Analysis.WD;
            _propertyLabels[nameof(MaxCorrDt)] = Localization.Analysis.MaxCorrDt;
        }

        /// <summary>
        /// For each template sub-generator whose SubName is "Carbonation", stores a clone owned by
        /// this condition under the Prototype-based key. A clone with the same key overwrites an
        /// earlier one, and if no template matches, SubGenerators is left as it was.
        /// </summary>
        private void setupSubGenerators() {

            foreach (TemplateGenerator<AmCondition> sg in TemplatesManager.AmConditionSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateCarbonationSubName)) {
                var key = TemplatesManager.GetGenOrSubGenKey(Prototype, sg.Name);
                SubGenerators[key] = sg.Clone(this);
            }
        }

        /// <summary>
        /// GeneratorName becomes the name of the first sub-generator that SubGenerators enumerates.
        /// If there is none, the name stays unset, and Serialize then writes no
        /// CarbonationGenerator element.
        /// </summary>
        private void setupGenerateParameters() {
            GenerateCarbonationParameter = new GeneratorTemplateParameter<AmCondition>("Carbonation", "Carbonation", this, null, GenerateCarbonationSubName);

            var generateCarbonation = SubGenerators.Values.FirstOrDefault();
            if (generateCarbonation != null) {
                GenerateCarbonationParameter.GeneratorName = generateCarbonation.Name;
            }
        }

        /// <summary>
        /// Values come from the carbonation default constants through the SetDefaultValues
        /// extension.
        /// </summary>
        protected override void SetDefault() {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesCarbonation);
        }

        public override AmCondition CreateClone(CloneTypes cloneType) {
            return new AmCarbonation(this, cloneType);
        }

        /// <summary>
        /// Writes the header and then one block per assigned geometry, sorted by Id so the output
        /// order is stable. A geometry with no element-type segment and no selection-only
        /// assignment gets a missing-element-type entry instead.
        /// </summary>
        public override string InpString() {
            var sb = new StringBuilder();
            InpStringHeader(ConditionType, sb);

            // Number format from project settings, spliced into each format item; for example, the
            // water mass line becomes "{0:" + spaces + "}".
            string spaces = ProjectSettings.Instance.InpValuesFormat;

            foreach (var reference in AssignedGeometry.OrderBy(g => g.Id)) {
                var geomSegment = GetGeometryWithElTypeOnHigherEntity(reference);

                if (geomSegment != null || CanAssignOnlyToSelection) {
                    // Uses the segment's selection name when a segment was found; otherwise, which
                    // is only the CanAssignOnlyToSelection case, it uses the reference's own name.
                    sb.FormatInvariantAppendLine("   LOAD CARBONATION GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" ", geomSegment != null ? geomSegment.T3dSelectionName() : reference.T3dSelectionName());

                    // The function is referenced by its Id, so the solver input depends on that
                    // function being written elsewhere under the same id.
                    if (ActivateFunction1) { 
                        sb.FormatInvariantAppendLine("      TIME_FNC_ID {0} ", Function1.Id);
                    }

                    // Values are converted from default units by quantity: masses as DENSITY,
                    // depths and cover as LENGTH, FTCh as STRESS and DxCorrDtSpalling as VELOCITY.
                    // KCO2, CO2, RH, RHAver and RCorr are written unconverted.
                    sb.FormatInvariantAppendLine("      WATER_MASS {0:" + spaces + "} ", UnitsConverter.ConvertToInp("DENSITY", WaterMass));
                    sb.FormatInvariantAppendLine("      CEMENT_MASS {0:" + spaces + "} ", UnitsConverter.ConvertToInp("DENSITY", CementMass));
                    sb.FormatInvariantAppendLine("      SCM_MASS {0:" + spaces + "} ", UnitsConverter.ConvertToInp("DENSITY", SCMMass));
                    sb.FormatInvariantAppendLine("      K_CO2 {0:" + spaces + "} ", KCO2);
                    sb.FormatInvariantAppendLine("      CO2 {0:" + spaces + "} ", CO2);
                    sb.FormatInvariantAppendLine("      RH {0:" + spaces + "} ", RH);
                    sb.FormatInvariantAppendLine("      MAX_REINF_DEPTH {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH", MaxReinfDepth));
                    sb.FormatInvariantAppendLine("      CONCRETE_COVER {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH", ConcreteCover));
                    sb.FormatInvariantAppendLine("      RH_AVER {0:" + spaces + "} ", RHAver);
                    sb.FormatInvariantAppendLine("      F_T_CH {0:" + spaces + "} ", UnitsConverter.ConvertToInp("STRESS", FTCh));
                    sb.FormatInvariantAppendLine("      DX_CORR_DT_SPALLING {0:" + spaces + "} ", UnitsConverter.ConvertToInp("VELOCITY", DxCorrDtSpalling));
                    sb.FormatInvariantAppendLine("      R_CORR {0:" + spaces + "} ", RCorr);
                    
                    // A3 uses the LENGTH_STRESS quantity and MAX_CORR_DT uses TIME, while B and
                    // PSI are written raw.
                    if (ActivateAdvancedParameters) {
                        sb.FormatInvariantAppendLine("      A1 {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH", ParameterA1));
                        sb.FormatInvariantAppendLine("      A2 {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH", ParameterA2));
                        sb.FormatInvariantAppendLine("      A3 {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH_STRESS", ParameterA3));
                        sb.FormatInvariantAppendLine("      W_D {0:" + spaces + "} ", UnitsConverter.ConvertToInp("LENGTH", WD));
                        sb.FormatInvariantAppendLine("      B {0:" + spaces + "} ", ParameterB);
                        sb.FormatInvariantAppendLine("      MAX_CORR_DT {0:" + spaces + "} ", UnitsConverter.ConvertToInp("TIME", MaxCorrDt));
                        sb.FormatInvariantAppendLine("      PSI {0:" + spaces + "} ", Psi);
                    }

                    sb.FormatInvariantAppendLine("      MERGE");
                    // The merge string and the NODES selection always use the reference's name
                    // with the true flag, even when the block itself was opened with the segment's
                    // name.
                    sb.FormatInvariantAppendLine("      MERGE_STRING \"{0}\" ", reference.T3dSelectionName(true));

                    if (ActivateImmediateUpdateCorrosion) {
                        sb.FormatInvariantAppendLine("      IMMEDIATE_UPDATE_CORROSION_ON");
                    }

                    // Always the last line of a geometry block, after the optional corrosion flag.
                    sb.FormatInvariantAppendLine("            NODES \"{0}_&T\" ", reference.T3dSelectionName(true));
                } else {
                    InpStringMissingElType(reference, sb, ConditionType);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The element is opened before base.Serialize so the base attributes land on it. Each
        /// unit-bearing value is converted into its stored unit string and written just before that
        /// unit, which is the pairing DeserializeFrom expects.
        /// </summary>
        public override void Serialize(XmlWriter writer) {
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);

            writer.WriteAttributeString("WaterMass", UnitsConverter.ConvertToUserUnits(WaterMassUnit, WaterMass).ToInvariantString());
            writer.WriteAttributeString("WaterMassUnit", WaterMassUnit);

            writer.WriteAttributeString("CementMass", UnitsConverter.ConvertToUserUnits(CementMassUnit, CementMass).ToInvariantString());
            writer.WriteAttributeString("CementMassUnit", CementMassUnit);

            writer.WriteAttributeString("SCMMass", UnitsConverter.ConvertToUserUnits(SCMMassUnit, SCMMass).ToInvariantString());
            writer.WriteAttributeString("SCMMassUnit", SCMMassUnit);

            writer.WriteAttributeString("KCO2", KCO2.ToInvariantString());

            writer.WriteAttributeString("CO2", CO2.ToInvariantString());

            writer.WriteAttributeString("RH", RH.ToInvariantString());

            writer.WriteAttributeString("ConcreteCover", UnitsConverter.ConvertToUserUnits(ConcreteCoverUnit, ConcreteCover).ToInvariantString());
            writer.WriteAttributeString("ConcreteCoverUnit", ConcreteCoverUnit);

            writer.WriteAttributeString("MaxReinfDepth", UnitsConverter.ConvertToUserUnits(MaxReinfDepthUnit, MaxReinfDepth).ToInvariantString());
            writer.WriteAttributeString("MaxReinfDepthUnit", MaxReinfDepthUnit);

            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToInvariantString());
            // Only the id is written; DeserializeFrom stores it in _function1LinkId and Link
            // resolves it. With no function the attribute is omitted and the link id keeps its
            // earlier value.
            if (Function1 != null) { writer.WriteAttributeString("Function", Function1.Id.ToString()); }

            writer.WriteAttributeString("RHAver", RHAver.ToInvariantString());

            writer.WriteAttributeString("FTCh", UnitsConverter.ConvertToUserUnits(FTChUnit, FTCh).ToInvariantString());
            writer.WriteAttributeString("FTChUnit", FTChUnit);

            writer.WriteAttributeString("DxCorrDtSpalling", UnitsConverter.ConvertToUserUnits(DxCorrDtSpallingUnit, DxCorrDtSpalling).ToInvariantString());
            writer.WriteAttributeString("DxCorrDtSpallingUnit", DxCorrDtSpallingUnit);

            writer.WriteAttributeString("RCorr", RCorr.ToInvariantString());

            writer.WriteAttributeString("ActivateImmediateUpdateCorrosion", ActivateImmediateUpdateCorrosion.ToInvariantString());

            writer.WriteAttributeString("ActivateAdvancedParameters", ActivateAdvancedParameters.ToString());

            writer.WriteAttributeString("ParameterA1", UnitsConverter.ConvertToUserUnits(ParameterA1Unit, ParameterA1).ToInvariantString());
            writer.WriteAttributeString("ParameterA1Unit", ParameterA1Unit);

            writer.WriteAttributeString("ParameterA2", UnitsConverter.ConvertToUserUnits(ParameterA2Unit, ParameterA2).ToInvariantString());
            writer.WriteAttributeString("ParameterA2Unit", ParameterA2Unit);

            writer.WriteAttributeString("ParameterA3", UnitsConverter.ConvertToUserUnits(ParameterA3Unit, ParameterA3).ToInvariantString());
            writer.WriteAttributeString("ParameterA3Unit", ParameterA3Unit);

            writer.WriteAttributeString("WD", UnitsConverter.ConvertToUserUnits(WDUnit, WD).ToInvariantString());
            writer.WriteAttributeString("WDUnit", WDUnit);

            writer.WriteAttributeString("ParameterB", ParameterB.ToInvariantString());

            writer.WriteAttributeString("MaxCorrDt", UnitsConverter.ConvertToUserUnits(MaxCorrDtUnit, MaxCorrDt).ToInvariantString());
            writer.WriteAttributeString("MaxCorrDtUnit", MaxCorrDtUnit);

            writer.WriteAttributeString("Psi", Psi.ToInvariantString());

            // A one-entry table pairs the generator parameter with its element name, matching the
            // loop in DeserializeFrom. When a name is set, SubGenerators must hold an entry under
            // the key built from Prototype and that name.
            foreach (var parAttr in new[] {
                    Tuple.Create(GenerateCarbonationParameter, "CarbonationGenerator")}) {

                if (!string.IsNullOrEmpty(parAttr.Item1.GeneratorName)) {
                    writer.WriteStartElement(parAttr.Item2);
                    var key = TemplatesManager.GetGenOrSubGenKey(Prototype, parAttr.Item1.GeneratorName);
                    SubGenerators[key].Serialize(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the constructor parameters cannot be read from the element. Otherwise
        /// it builds a fresh instance, with its default function and template sub-generators, and
        /// overlays the saved values. The caller must still call Link to replace the default
        /// function with the saved one.
        /// </summary>
        public static AmCarbonation DeserializeFromProject(XElement element) {
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType)) {
                return null;
            }

            var carbonation = new AmCarbonation(subjectType);
            carbonation.DeserializeFrom(element);

            return carbonation;
        }

        /// <summary>
        /// Each attribute that is missing or fails to parse leaves the current value in place. The
        /// parse calls pass the MLCenter and Box display flags.
        /// </summary>
        public override void DeserializeFrom(XElement element) {
            base.DeserializeFrom(element);

            // Each unit is read before its value because the value's conversion to default units
            // uses it; a missing unit attribute makes the conversion use whatever unit string the
            // instance already holds.
            var attr = element.Attribute("WaterMassUnit");
            if (attr != null) {
                WaterMassUnit = attr.Value;
            }

            attr = element.Attribute("WaterMass");
            if (attr != null && attr.Value.TryParse(out double waterMass, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                WaterMass = UnitsConverter.ConvertToDefaultUnits(WaterMassUnit, waterMass);
            }

            attr = element.Attribute("CementMassUnit");
            if (attr != null) {
                CementMassUnit = attr.Value;
            }

            attr = element.Attribute("CementMass");
            if (attr != null && attr.Value.TryParse(out double cementMass, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                CementMass = UnitsConverter.ConvertToDefaultUnits(CementMassUnit, cementMass);
            }

            attr = element.Attribute("SCMMassUnit");
            if (attr != null) {
                SCMMassUnit = attr.Value;
            }

            attr = element.Attribute("SCMMass");
            if (attr != null && attr.Value.TryParse(out double scmMass, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                SCMMass = UnitsConverter.ConvertToDefaultUnits(SCMMassUnit, scmMass);
            }

            attr = element.Attribute("KCO2");
            if (attr != null && attr.Value.TryParse(out double kco2, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                KCO2 = kco2;
            }

            attr = element.Attribute("CO2");
            if (attr != null && attr.Value.TryParse(out double co2, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                CO2 = co2;
            }

            attr = element.Attribute("RH");
            if (attr != null && attr.Value.TryParse(out double rh, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                RH = rh;
            }

            attr = element.Attribute("ConcreteCoverUnit");
            if (attr != null) {
                ConcreteCoverUnit = attr.Value;
            }

            attr = element.Attribute("ConcreteCover");
            if (attr != null && attr.Value.TryParse(out double concreteCover, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ConcreteCover = UnitsConverter.ConvertToDefaultUnits(ConcreteCoverUnit, concreteCover);
            }

            attr = element.Attribute("MaxReinfDepthUnit");
            if (attr != null) {
                MaxReinfDepthUnit = attr.Value;
            }

            attr = element.Attribute("MaxReinfDepth");
            if (attr != null && attr.Value.TryParse(out double maxReinfDepth, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                MaxReinfDepth = UnitsConverter.ConvertToDefaultUnits(MaxReinfDepthUnit, maxReinfDepth);
            }

            attr = element.Attribute("ActivateFunction");
            if (attr != null && attr.Value.TryParse(out bool activateFunction, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ActivateFunction1 = activateFunction;
            }

            // Only the id is kept here; Function1 stays the default built by the constructor until
            // Link runs.
            attr = element.Attribute("Function");
            if (attr != null && attr.Value.TryParse(out int function1Id, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                _function1LinkId = function1Id;
            }

            attr = element.Attribute("RHAver");
            if (attr != null && attr.Value.TryParse(out double rhAver, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                RHAver = rhAver;
            }

            attr = element.Attribute("FTChUnit");
            if (attr != null) {
                FTChUnit = attr.Value;
            }

            attr = element.Attribute("FTCh");
            if (attr != null && attr.Value.TryParse(out double ftCh, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                FTCh = UnitsConverter.ConvertToDefaultUnits(FTChUnit, ftCh);
            }

            attr = element.Attribute("DxCorrDtSpallingUnit");
            if (attr != null) {
                DxCorrDtSpallingUnit = attr.Value;
            }

            attr = element.Attribute("DxCorrDtSpalling");
            if (attr != null && attr.Value.TryParse(out double dxCorrDtSpalling, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                DxCorrDtSpalling = UnitsConverter.ConvertToDefaultUnits(DxCorrDtSpallingUnit, dxCorrDtSpalling);
            }

            attr = element.Attribute("RCorr");
            if (attr != null && attr.Value.TryParse(out double rCorr, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                RCorr = rCorr;
            }

            attr = element.Attribute("ActivateImmediateUpdateCorrosion");
            if (attr != null && attr.Value.TryParse(out bool activateImmediateUpdateCorrosion, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ActivateImmediateUpdateCorrosion = activateImmediateUpdateCorrosion;
            }

            attr = element.Attribute("ActivateAdvancedParameters");
            if (attr != null && attr.Value.TryParse(out bool activateAdvancedParameters, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ActivateAdvancedParameters = activateAdvancedParameters;
            }

            attr = element.Attribute("ParameterA1Unit");
            if (attr != null) {
                ParameterA1Unit = attr.Value;
            }

            attr = element.Attribute("ParameterA1");
            if (attr != null && attr.Value.TryParse(out double parameterA1, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ParameterA1 = UnitsConverter.ConvertToDefaultUnits(ParameterA1Unit, parameterA1);
            }

            attr = element.Attribute("ParameterA2Unit");
            if (attr != null) {
                ParameterA2Unit = attr.Value;
            }

            attr = element.Attribute("ParameterA2");
            if (attr != null && attr.Value.TryParse(out double parameterA2, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ParameterA2 = UnitsConverter.ConvertToDefaultUnits(ParameterA2Unit, parameterA2);
            }

            attr = element.Attribute("ParameterA3Unit");
            if (attr != null) {
                ParameterA3Unit = attr.Value;
            }

            attr = element.Attribute("ParameterA3");
            if (attr != null && attr.Value.TryParse(out double parameterA3, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ParameterA3 = UnitsConverter.ConvertToDefaultUnits(ParameterA3Unit, parameterA3);
            }

            attr = element.Attribute("WDUnit");
            if (attr != null) {
                WDUnit = attr.Value;
            }

            attr = element.Attribute("WD");
            if (attr != null && attr.Value.TryParse(out double wD, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                WD = UnitsConverter.ConvertToDefaultUnits(WDUnit, wD);
            }

            attr = element.Attribute("ParameterB");
            if (attr != null && attr.Value.TryParse(out double parameterB, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                ParameterB = parameterB;
            }

            attr = element.Attribute("MaxCorrDtUnit");
            if (attr != null) {
                MaxCorrDtUnit = attr.Value;
            }

            attr = element.Attribute("MaxCorrDt");
            if (attr != null && attr.Value.TryParse(out double maxCorrDt, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                MaxCorrDt = UnitsConverter.ConvertToDefaultUnits(MaxCorrDtUnit, maxCorrDt);
            }

            attr = element.Attribute("Psi");
            if (attr != null && attr.Value.TryParse(out double psi, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) {
                Psi = psi;
            }

            foreach (var parAttr in new[] {
                Tuple.Create(GenerateCarbonationParameter, "CarbonationGenerator")}) {

                // A saved generator replaces the template clone under the same key. If its
                // deserialization returns null, the template clone stays, and the name is set
                // only when an entry exists under the key.
                var genToCloneElement = element.Element(parAttr.Item2);
                if (genToCloneElement != null) {
                    var nameToCloneAttr = genToCloneElement.Attribute("Name");
                    if (nameToCloneAttr != null) {
                        var nameToClone = nameToCloneAttr.Value;
                        // The key is built the same way as in Serialize and setupSubGenerators, so
                        // a saved Name matches the key of the template clone it is meant to
                        // replace.
                        var keyToClone = TemplatesManager.GetGenOrSubGenKey(Prototype, nameToClone);
                        var cpg = TemplateGenerator<AmCondition>.DeserializeFromProject(genToCloneElement, this);
                        if (cpg != null) {
                            SubGenerators[keyToClone] = cpg;
                        }
                        if (SubGenerators.ContainsKey(keyToClone))
                            parAttr.Item1.GeneratorName = nameToClone;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the stored id among DataCenter functions. If the lookup fails, for example when
        /// no function has that id, a new default function is built instead, so Function1 is always
        /// reassigned here.
        /// </summary>
        public override void Link() {
            base.Link();

            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function1, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false)) {
                Function1 = function1;
            } else {
                SetupFunction1();
            }
        }

        /// <summary>
        /// Refreshes the stored id from the current function, or sets 0 when there is none, so that
        /// a later clone or relink sees the function now in use.
        /// </summary>
        public override void UpdateLinkIds() {
            base.UpdateLinkIds();

            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
    }
}
