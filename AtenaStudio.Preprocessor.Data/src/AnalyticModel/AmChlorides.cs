/*
 * Models one condition of type Chlorides. It holds a set of numeric parameters, three switches, a
 * time mapping function and one sub-generator, and turns them into input-file text, XML and back.
 * The constructor builds a default identity time mapping and clones the matching sub-generator
 * templates, then picks the first one as the default generator. DeserializeFrom overwrites those
 * defaults only for attributes that are present and parse. It keeps the function only as an id, so
 * Link must run afterwards to resolve it into Function1. Numeric values are stored in default
 * units and converted on the way out: to input units in InpString and to the stored user units in
 * Serialize.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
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
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using ConditionType = AtenaStudio.Preprocessor.Settings.ConditionType;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Serialize looks up the SerializeName value at run time and uses it as the XML element name,
    /// so changing it changes the element written to project files.
    /// </summary>
    [SerializeName("AmChlorides")]
    [ClassDisplayString("Chlorides condition")]
    public sealed class AmChlorides : AmCondition
    {
        /// <summary>
        /// The order of the three setup calls matters. setupGenerateParameters picks its default
        /// generator from SubGenerators, so setupSubGenerators must fill that collection first.
        /// SetupFunction1 only depends on the data center and the active state.
        /// </summary>
        public AmChlorides(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Chlorides)
        {
            SymbolType = GraphicsSymbolType.Chlorides;
            SetupFunction1();
            setupSubGenerators();
            setupGenerateParameters();
        }

        /// <summary>
        /// Copies every parameter and unit string from the source by assigning the backing fields
        /// directly rather than going through the property setters. How Function1 is carried over
        /// depends on cloneType.
        /// </summary>
        public AmChlorides(AmChlorides chlorides, CloneTypes cloneType)
            : base(chlorides, cloneType)
        {
            _dRef = chlorides.DRef;
            _timeDRef = chlorides.TimeDRef;
            _mCoeff = chlorides.MCoeff;
            _timeMCoeff = chlorides.TimeMCoeff;
            _cs = chlorides.CS;
            _clCrit = chlorides.CLCrit;
            _concreteCover = chlorides.ConcreteCover;
            _maxReinfDepth = chlorides.MaxReinfDepth;
            _fTCh = chlorides.FTCh;
            _dxCorrDtSpalling = chlorides.DxCorrDtSpalling;
            _rCorr = chlorides.RCorr;
            _activateFunction1 = chlorides.ActivateFunction1;
            _cementMass = chlorides.CementMass;
            _TAverOffset = chlorides.TAverOffset;
            _activateImmediateUpdateCorrosion = chlorides.ActivateImmediateUpdateCorrosion;
            _activateAdvancedParameters = chlorides.ActivateAdvancedParameters;
            _parameterA1 = chlorides.ParameterA1;
            _parameterA2 = chlorides.ParameterA2;
            _parameterA3 = chlorides.ParameterA3;
            _wD = chlorides.WD;
            _parameterB = chlorides.ParameterB;
            _maxCorrDt = chlorides.MaxCorrDt;
            _psi = chlorides.Psi;

            DRefUnit = chlorides.DRefUnit;
            TimeDRefUnit = chlorides.TimeDRefUnit;
            TimeMCoeffUnit = chlorides.TimeMCoeffUnit;
            ConcreteCoverUnit = chlorides.ConcreteCoverUnit;
            MaxReinfDepthUnit = chlorides.MaxReinfDepthUnit;
            FTChUnit = chlorides.FTChUnit;
            CementMassUnit = chlorides.CementMassUnit;
            DxCorrDtSpallingUnit = chlorides.DxCorrDtSpallingUnit;
            TAverOffsetUnit = chlorides.TAverOffsetUnit;
            ParameterA1Unit = chlorides.ParameterA1Unit;
            ParameterA2Unit = chlorides.ParameterA2Unit;
            ParameterA3Unit = chlorides.ParameterA3Unit;
            WDUnit = chlorides.WDUnit;
            MaxCorrDtUnit = chlorides.MaxCorrDtUnit;

            // The generator parameter is cloned with this new condition as its owner, so it no
            // longer refers to the source condition. The cast uses as, so a Clone result of
            // another type would leave the property null.
            GenerateChloridesParameter = chlorides.GenerateChloridesParameter.Clone(chlorides.GenerateChloridesParameter.Name, this, null) as GeneratorTemplateParameter<AmCondition>;

            // A CloneTypes value not listed below sets neither Function1 nor _function1LinkId.
            switch(cloneType)
            {
                // WithLinks and WithoutLinks share the same AmFunction instance, so editing the
                // mapping function on one condition changes it on the other too.
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = chlorides.Function1;
                    break;
                // WithLinkIds stores only the function id and leaves Function1 to Link. An id of 0
                // stands for no function, so Link then builds a fresh default mapping.
                case CloneTypes.WithLinkIds:
                    _function1LinkId = (chlorides.Function1 != null) ? chlorides.Function1.Id : 0;
                    break;
            }
        }

        #region Serialization Attributes

        /// <summary>
        /// Holds the function id between reading it, in DeserializeFrom or a WithLinkIds clone, and
        /// resolving it in Link. UpdateLinkIds refreshes it from the current Function1.
        /// </summary>
        private int _function1LinkId;
        /// <summary>
        /// Values with a physical dimension are kept in default units. DeserializeFrom converts
        /// into them, Serialize converts out to the matching unit string, and InpString converts
        /// out to input units. MCoeff, CS, CLCrit, RCorr, ParameterB and Psi are never converted.
        /// </summary>
        private double _dRef;
        private double _timeDRef;
        private double _mCoeff;
        private double _timeMCoeff;
        private double _cs;
        private double _clCrit;
        private double _concreteCover;
        private double _maxReinfDepth;
        private double _fTCh;
        private double _dxCorrDtSpalling;
        private double _rCorr;
        private bool _activateFunction1;
        /// <summary>
        /// The time mapping function. It can be shared with clones made WithLinks or WithoutLinks.
        /// </summary>
        private AmFunction _function1;
        private double _cementMass;
        private double _TAverOffset;

        /// <summary>
        /// When set, InpString adds IMMEDIATE_UPDATE_CORROSION_ON between MERGE_STRING and NODES.
        /// </summary>
        private bool _activateImmediateUpdateCorrosion;

        /// <summary>
        /// Gates the A1 to PSI block in InpString. Serialize and DeserializeFrom keep the advanced
        /// values whichever way this is set.
        /// </summary>
        private bool _activateAdvancedParameters;
        private double _parameterA1;
        private double _parameterA2;
        private double _parameterA3;
        private double _wD;
        private double _parameterB;
        private double _maxCorrDt;
        private double _psi;

        #endregion

        /// <summary>
        /// Returns true for every instance, whatever the parameters.
        /// </summary>
        public override bool KeepFrontViewOfSymbol
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Yields exactly one item, Function1, even when it is null or ActivateFunction1 is false.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                yield return Function1;
            }
        }

        /// <summary>
        /// Each setter passes its property name as a string to SetProperty. These strings match the
        /// keys used in SetLabels, so renaming a property means updating both places.
        /// </summary>
        public double DRef
        {
            get { return _dRef; }
            set { SetProperty(ref _dRef, value, "DRef"); }
        }

        public double TimeDRef
        {
            get { return _timeDRef; }
            set { SetProperty(ref _timeDRef, value, "TimeDRef"); }
        }

        public double MCoeff
        {
            get { return _mCoeff; }
            set { SetProperty(ref _mCoeff, value, "MCoeff"); }
        }

        public double TimeMCoeff
        {
            get { return _timeMCoeff; }
            set { SetProperty(ref _timeMCoeff, value, "TimeMCoeff"); }
        }

        public double CS
        {
            get { return _cs; }
            set { SetProperty(ref _cs, value, "CS"); }
        }

        public double CLCrit
        {
            get { return _clCrit; }
            set { SetProperty(ref _clCrit, value, "CLCrit"); }
        }

        public double ConcreteCover
        {
            get { return _concreteCover; }
            set { SetProperty(ref _concreteCover, value, "ConcreteCover"); }
        }

        public double MaxReinfDepth
        {
            get { return _maxReinfDepth; }
            set { SetProperty(ref _maxReinfDepth, value, "MaxReinfDepth"); }
        }

        public double FTCh
        {
            get { return _fTCh; }
            set { SetProperty(ref _fTCh, value, "FTCh"); }
        }

        public double DxCorrDtSpalling
        {
            get { return _dxCorrDtSpalling; }
            set { SetProperty(ref _dxCorrDtSpalling, value, "DxCorrDtSpalling"); }
        }

        public double RCorr
        {
            get { return _rCorr; }
            set { SetProperty(ref _rCorr, value, "RCorr"); }
        }

        /// <summary>
        /// Controls only whether InpString writes TIME_FNC_ID. Function1 is created and serialized
        /// whether or not this is set.
        /// </summary>
        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value, "ActivateFunction1"); }
        }

        /// <summary>
        /// Replaced by Link with the function found by id, or with a freshly built mapping when
        /// none is found.
        /// </summary>
        public AmFunction Function1
        {
            get { return _function1; }
            set { SetProperty(ref _function1, value, "Function1"); }
        }

        public double CementMass
        {
            get { return _cementMass; }
            set { SetProperty(ref _cementMass, value, "CementMass"); }
        }

        public double TAverOffset
        {
            get { return _TAverOffset; }
            set { SetProperty(ref _TAverOffset, value, "TAverOffset"); }
        }

        public bool ActivateImmediateUpdateCorrosion
        {
            get { return _activateImmediateUpdateCorrosion; }
            set { SetProperty(ref _activateImmediateUpdateCorrosion, value, "ActivateImmediateUpdateCorrosion"); }
        }

        /// <summary>
        /// When false, the seven advanced values are still stored and serialized but are left out
        /// of the input text.
        /// </summary>
        public bool ActivateAdvancedParameters
        {
            get { return _activateAdvancedParameters; }
            set { SetProperty(ref _activateAdvancedParameters, value, "ActivateAdvancedParameters"); }
        }

        public double ParameterA1
        {
            get { return _parameterA1; }
            set { SetProperty(ref _parameterA1, value, "ParameterA1"); }
        }

        public double ParameterA2
        {
            get { return _parameterA2; }
            set { SetProperty(ref _parameterA2, value, "ParameterA2"); }
        }

        public double ParameterA3
        {
            get { return _parameterA3; }
            set { SetProperty(ref _parameterA3, value, "ParameterA3"); }
        }

        public double WD
        {
            get { return _wD; }
            set { SetProperty(ref _wD, value, "WD"); }
        }

        public double ParameterB
        {
            get { return _parameterB; }
            set { SetProperty(ref _parameterB, value, "ParameterB"); }
        }

        public double MaxCorrDt
        {
            get { return _maxCorrDt; }
            set { SetProperty(ref _maxCorrDt, value, "MaxCorrDt"); }
        }

        public double Psi
        {
            get { return _psi; }
            set { SetProperty(ref _psi, value, "Psi"); }
        }

        /// <summary>
        /// Unit strings are plain properties without change notification. Only Serialize and
        /// DeserializeFrom use them: each value is converted to and from its unit and written
        /// beside it. InpString ignores them.
        /// </summary>
        public string DRefUnit { get; set; }
        public string TimeDRefUnit { get; set; }
        public string TimeMCoeffUnit { get; set; }
        public string ConcreteCoverUnit { get; set; }
        public string MaxReinfDepthUnit { get; set; }
        public string FTChUnit { get; set; }
        public string DxCorrDtSpallingUnit { get; set; }
        public string CementMassUnit { get; set; }
        public string TAverOffsetUnit { get; set; }
        public string ParameterA1Unit { get; set; }
        public string ParameterA2Unit { get; set; }
        public string ParameterA3Unit { get; set; }
        public string WDUnit { get; set; }
        public string MaxCorrDtUnit { get; set; }

        // GENERATORS

        public string GenerateChloridesSubName { get { return "Chlorides"; } }

        /// <summary>
        /// Set by setupGenerateParameters in the primary constructor, or cloned in the copy
        /// constructor. Serialize and DeserializeFrom use its GeneratorName to pick the entry in
        /// SubGenerators.
        /// </summary>
        public GeneratorTemplateParameter<AmCondition> GenerateChloridesParameter { get; private set; }

        /// <summary>
        /// Yields the single chlorides generator parameter.
        /// </summary>
        public override IEnumerable<GeneratorTemplateParameter<AmCondition>> GeneratorParameters
        {
            get
            {
                yield return GenerateChloridesParameter;
            }
        }

        /// <summary>
        /// Serves as the first part of every SubGenerators key through GetGenOrSubGenKey, so setup,
        /// Serialize and DeserializeFrom must all build keys with this same value.
        /// </summary>
        public override string Prototype { get { return "ChloridesCond"; } }

        #region Overrides

        /// <summary>
        /// Builds a new identity time mapping and assigns it to Function1, replacing any earlier
        /// one. The name comes from a condition id. For example, id 7 gives the candidate
        /// "7_Time_mapping_function", which NamesHelper.GetSuitableName receives together with the
        /// names of all existing functions.
        /// </summary>
        private void SetupFunction1()
        {
            // Uses the id of the active boundary condition when one exists. Otherwise it uses the
            // next id the condition collection would hand out.
            int conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string newName = NamesHelper.GetSuitableName(conditionId + "_Time_mapping_function", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            // The function type is fixed to Total and locked against change, and it is not
            // multiplied by a constant.
            Function1 = new AmFunction(newName) { FunctionType = AmFunctionType.Total, CanChangeFunctionType = false, IsMultipliedByConstant = false};
            Function1.HorizontalSeries.Name = "System time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "day";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            // Clearing before adding makes the series exactly [0, 1], whatever values the new
            // AmFunction started with. Together with the vertical series this maps day 0 to 0 and
            // day 1 to 1.
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            // Relies on AmFunction already containing at least one vertical series, because index
            // 0 is read without a check.
            Function1.VerticalSeries[0].Quantity = "TIME";
            Function1.VerticalSeries[0].Unit = "day";
            Function1.VerticalSeries[0].Name = "New time";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Builds a new collection on each call, so earlier rules are dropped, and fills it only
        /// from the chlorides rule set.
        /// </summary>
        protected override void SetRules()
        {
            _rules = new RulesCollection();
            _rules.Append(AmConditionConstants.RulesChlorides);
        }

        /// <summary>
        /// Base labels are set first, so entries here replace or add to them. Properties without a
        /// key here, such as MCoeff, CS, CLCrit, RCorr, ParameterB, Psi and the switches, keep
        /// whatever label base.SetLabels gave them.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["DRef"] = Analysis.DRef;
            _propertyLabels["TimeDRef"] = Analysis.TimeDRef;
            _propertyLabels["TimeMCoeff"] = Analysis.TimeMCoeff;
            _propertyLabels["ConcreteCover"] = Analysis.ConcreteCover;
            _propertyLabels["MaxReinfDepth"] = Analysis.MaxReinfDepth;
            _propertyLabels["FTCh"] = Analysis.FTCh;
            _propertyLabels["DxCorrDtSpalling"] = Analysis.DxCorrDtSpalling;
            _propertyLabels["Function1"] = Analysis.TimeMappingFunction;
            _propertyLabels["CementMass"] = Analysis.CementContent;
            _propertyLabels["TAverOffset"] = Analysis.TAverOffset;
            _propertyLabels["ParameterA1"] = Analysis.ParameterA1;
            _propertyLabels["ParameterA2"] = Analysis.ParameterA2;
            _propertyLabels["ParameterA3"] = Analysis.ParameterA3;
            _propertyLabels["WD"] = Analysis.WD;
            _propertyLabels["MaxCorrDt"] = Analysis.MaxCorrDt;
        }

        /// <summary>
        /// Clones every sub-generator template whose SubName is "Chlorides", with this condition as
        /// owner. Each clone is stored under the key built from Prototype and the template name, so
        /// two templates with the same name leave only the later one.
        /// </summary>
        private void setupSubGenerators()
        {
            var subgenerators = TemplatesManager.AmConditionSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateChloridesSubName);
            foreach (var generator in subgenerators)
            {
                string key = TemplatesManager.GetGenOrSubGenKey(Prototype, generator.Name);
                SubGenerators[key] = generator.Clone(this);
            }
        }

        /// <summary>
        /// The parameter's GeneratorName is set only when at least one sub-generator exists.
        /// Otherwise it keeps its initial value, and Serialize then writes a generator element only
        /// if that name is non-empty.
        /// </summary>
        private void setupGenerateParameters()
        {
            GenerateChloridesParameter = new GeneratorTemplateParameter<AmCondition>("Chlorides", "Chlorides", this, null, GenerateChloridesSubName);
            var defaultSubGenerator = SubGenerators.Values.FirstOrDefault();
            if (defaultSubGenerator != null)
            {
                GenerateChloridesParameter.GeneratorName = defaultSubGenerator.Name;
            }
        }

        /// <summary>
        /// Applies the chlorides default value set to this instance through an extension method.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesChlorides);
        }

        /// <summary>
        /// Delegates to the copy constructor, so cloneType decides how Function1 is carried over.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmChlorides(this, cloneType);
        }

        /// <summary>
        /// Writes the header, then one LOAD CHLORIDES block per assigned geometry. Inside each
        /// block come the parameter lines, the optional TIME_FNC_ID and advanced lines, then MERGE,
        /// MERGE_STRING, the optional IMMEDIATE_UPDATE_CORROSION_ON and NODES. A geometry gets a
        /// block only when CanAssignOnlyToSelection is set or a higher entity with an element type
        /// exists. Otherwise InpStringMissingElType writes its entry.
        /// </summary>
        public override string InpString()
        {
            var text = new StringBuilder();
            InpStringHeader(ConditionType, text);

            // The project format string is spliced into each placeholder. For example, a format of
            // "F3" turns the placeholder into {0:F3}, which writes 0.5 as 0.500.
            string floatFormat = ProjectSettings.Instance.InpValuesFormat;
            
            // Sorting by Id keeps the output order stable whatever order AssignedGeometry holds.
            foreach(var geometry in AssignedGeometry.OrderBy(g => g.Id))
            {
                var entityHigherInHierarchy = GetGeometryWithElTypeOnHigherEntity(geometry);

                if (CanAssignOnlyToSelection || entityHigherInHierarchy != null)
                {
                    // The same name fills both slots. A selection name S1 gives GROUP SELECTION
                    // "S1_&G" ELEMENT SELECTION "S1". The higher entity's name is used when one
                    // was found, otherwise the geometry's own.
                    text.FormatInvariantAppendLine("   LOAD CHLORIDES GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" ", (entityHigherInHierarchy ?? geometry).T3dSelectionName());
                    // Reads Function1.Id, so Function1 must be non-null whenever ActivateFunction1
                    // is set.
                    if (ActivateFunction1)
                        text.FormatInvariantAppendLine("      TIME_FNC_ID {0} ", Function1.Id);

                    // Each dimensional value is converted from default units to input units by
                    // quantity name before formatting. The quantity names passed here decide the
                    // conversion, so they must match the value's dimension.
                    text.FormatInvariantAppendLine("      D_REF {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("DIFFUSIVITY", DRef));
                    text.FormatInvariantAppendLine("      TIME_D_REF {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("TIME", TimeDRef));
                    text.FormatInvariantAppendLine("      M_COEFF {0:" + floatFormat + "} ", MCoeff); // is in [-] so no convert to inp
                    text.FormatInvariantAppendLine("      TIME_M_COEFF {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("TIME", TimeMCoeff));
                    text.FormatInvariantAppendLine("      CS {0:" + floatFormat + "} ", CS); // is in [-] so no convert to inp
                    text.FormatInvariantAppendLine("      CL_CRIT {0:" + floatFormat + "} ", CLCrit); // is in [-] so no convert to inp
                    text.FormatInvariantAppendLine("      CONCRETE_COVER {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH", ConcreteCover));
                    text.FormatInvariantAppendLine("      MAX_REINF_DEPTH {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH", MaxReinfDepth));
                    text.FormatInvariantAppendLine("      F_T_CH {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("STRESS", FTCh));
                    text.FormatInvariantAppendLine("      DX_CORR_DT_SPALLING {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("VELOCITY", DxCorrDtSpalling));
                    text.FormatInvariantAppendLine("      R_CORR {0:" + floatFormat + "} ", RCorr); // is in [-] so no convert to inp
                    text.FormatInvariantAppendLine("      CEMENT_MASS {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("DENSITY", CementMass));
                    text.FormatInvariantAppendLine("      T_AVER_OFFSET {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", TAverOffset));

                    // The advanced block always writes all seven values together, between
                    // T_AVER_OFFSET and MERGE.
                    if (ActivateAdvancedParameters)
                    {
                        text.FormatInvariantAppendLine("      A1 {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH", ParameterA1));
                        text.FormatInvariantAppendLine("      A2 {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH", ParameterA2));
                        text.FormatInvariantAppendLine("      A3 {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH_STRESS", ParameterA3));
                        text.FormatInvariantAppendLine("      W_D {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("LENGTH", WD));
                        text.FormatInvariantAppendLine("      B {0:" + floatFormat + "} ", ParameterB); // is in [-] so no convert to inp
                        text.FormatInvariantAppendLine("      MAX_CORR_DT {0:" + floatFormat + "} ", UnitsConverter.ConvertToInp("TIME", MaxCorrDt));
                        text.FormatInvariantAppendLine("      PSI {0:" + floatFormat + "} ", Psi); // is in [-] so no convert to inp
                    }
                    
                    // MERGE_STRING and NODES always use the geometry's own name with the true
                    // flag, even when the group selection above used a higher entity.
                    text.FormatInvariantAppendLine("      MERGE");
                    text.FormatInvariantAppendLine("      MERGE_STRING \"{0}\" ", geometry.T3dSelectionName(true));
                    if (ActivateImmediateUpdateCorrosion)
                        text.FormatInvariantAppendLine("      IMMEDIATE_UPDATE_CORROSION_ON");
                    // NODES closes every block, after the optional immediate-update line.
                    text.FormatInvariantAppendLine("            NODES \"{0}_&T\" ", geometry.T3dSelectionName(true));

                }
                else
                    InpStringMissingElType(geometry, text, ConditionType);
            }

            return text.ToString();
        }

        /// <summary>
        /// Opens an element named after the SerializeName attribute and lets the base class write
        /// its part first. All attributes of this class follow before the generator child element,
        /// because XmlWriter accepts attributes only before an element's content.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var serializationName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(serializationName.Name);

            base.Serialize(writer);

            // Each dimensional value is converted to its user unit and written next to that unit's
            // name. DeserializeFrom converts back using the unit read from the same element, so a
            // value and its unit must stay paired.
            writer.WriteAttributeString("DRef", UnitsConverter.ConvertToUserUnits(DRefUnit, DRef).ToInvariantString());
            writer.WriteAttributeString("DRefUnit", DRefUnit);
            writer.WriteAttributeString("TimeDRef", UnitsConverter.ConvertToUserUnits(TimeDRefUnit, TimeDRef).ToInvariantString());
            writer.WriteAttributeString("TimeDRefUnit", TimeDRefUnit);
            writer.WriteAttributeString("MCoeff", MCoeff.ToInvariantString());
            writer.WriteAttributeString("TimeMCoeff", UnitsConverter.ConvertToUserUnits(TimeMCoeffUnit, TimeMCoeff).ToInvariantString());
            writer.WriteAttributeString("TimeMCoeffUnit", TimeMCoeffUnit);
            writer.WriteAttributeString("CS", CS.ToInvariantString());
            writer.WriteAttributeString("CLCrit", CLCrit.ToInvariantString());
            writer.WriteAttributeString("ConcreteCover", UnitsConverter.ConvertToUserUnits(ConcreteCoverUnit, ConcreteCover).ToInvariantString());
            writer.WriteAttributeString("ConcreteCoverUnit", ConcreteCoverUnit);
            writer.WriteAttributeString("MaxReinfDepth", UnitsConverter.ConvertToUserUnits(MaxReinfDepthUnit, MaxReinfDepth).ToInvariantString());
            writer.WriteAttributeString("MaxReinfDepthUnit", MaxReinfDepthUnit);
            writer.WriteAttributeString("FTCh", UnitsConverter.ConvertToUserUnits(FTChUnit, FTCh).ToInvariantString());
            writer.WriteAttributeString("FTChUnit", FTChUnit);
            writer.WriteAttributeString("DxCorrDtSpalling", UnitsConverter.ConvertToUserUnits(DxCorrDtSpallingUnit, DxCorrDtSpalling).ToInvariantString());
            writer.WriteAttributeString("DxCorrDtSpallingUnit", DxCorrDtSpallingUnit);
            writer.WriteAttributeString("RCorr", RCorr.ToInvariantString());
            // The attribute names "ActivateFunction" and "Function" differ from the property
            // names. DeserializeFrom reads these exact names, so both sides must change together.
            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToInvariantString());
            // When Function1 is null, no Function attribute is written, and on reading
            // _function1LinkId keeps its current value.
            if (Function1 != null)
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            writer.WriteAttributeString("CementMass", UnitsConverter.ConvertToUserUnits(CementMassUnit, CementMass).ToInvariantString());
            writer.WriteAttributeString("CementMassUnit", CementMassUnit);
            writer.WriteAttributeString("TAverOffset", UnitsConverter.ConvertToUserUnits(TAverOffsetUnit, TAverOffset).ToInvariantString());
            writer.WriteAttributeString("TAverOffsetUnit", TAverOffsetUnit);
            writer.WriteAttributeString("ActivateImmediateUpdateCorrosion", ActivateImmediateUpdateCorrosion.ToInvariantString());
            // The boolean is written with ToString, while the other booleans use
            // ToInvariantString. DeserializeFrom reads all of them through ParserHelper.TryParse.
            writer.WriteAttributeString("ActivateAdvancedParameters", ActivateAdvancedParameters.ToString());
            // Advanced parameters are written whether or not ActivateAdvancedParameters is set, so
            // switching it off and on again keeps their values.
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

            // Write Generators
            var generatorParams = new[]
            {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateChloridesParameter, "ChloridesGenerator")
            };

            // A generator element is written only when the parameter names a generator. The
            // SubGenerators entry under that key writes the content, inside an element named
            // "ChloridesGenerator", which DeserializeFrom looks for.
            foreach (var param in generatorParams)
            {
                if (!string.IsNullOrEmpty(param.Item1.GeneratorName))
                {
                    writer.WriteStartElement(param.Item2);
                    string key = TemplatesManager.GetGenOrSubGenKey(Prototype, param.Item1.GeneratorName);
                    SubGenerators[key].Serialize(writer);
                    writer.WriteEndElement();
                }
            }
            
            // Closes the element opened at the start of this method.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base constructor parameters cannot be read from the element.
        /// Otherwise it builds a fully set-up instance first, so any attribute the element lacks or
        /// fails to parse keeps its constructor default.
        /// </summary>
        public static AmChlorides DeserializeFromProject(XElement element)
        {
            ConditionSubject subjectType;
            if (!TryDeserializeConstructorParameters(element, out subjectType))
            {
                return null;
            }

            var result = new AmChlorides(subjectType);
            result.DeserializeFrom(element); // call AFTER CTOR !!

            return result;
        }

        /// <summary>
        /// Reads the same attribute names Serialize writes. Each unit attribute is read before its
        /// value, because the conversion to default units uses the unit property. If a unit
        /// attribute is missing, the unit already held is used. A value that is missing or fails to
        /// parse leaves the property unchanged.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            // conditions and input data
            base.DeserializeFrom(element);

            // The unit has to be set before DRef is converted below. Reversing the two reads would
            // convert with the previous unit.
            var attrib = element.Attribute("DRefUnit");
            if (attrib != null)
                DRefUnit = attrib.Value;
            attrib = element.Attribute("DRef");
            double dRef;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out dRef)))
                DRef = UnitsConverter.ConvertToDefaultUnits(DRefUnit, dRef);

            attrib = element.Attribute("TimeDRefUnit");
            if (attrib != null)
                TimeDRefUnit = attrib.Value;
            attrib = element.Attribute("TimeDRef");
            double timeDRef;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out timeDRef)))
                TimeDRef = UnitsConverter.ConvertToDefaultUnits(TimeDRefUnit, timeDRef);

            // Dimensionless values such as MCoeff are assigned as parsed, with no unit conversion.
            attrib = element.Attribute("MCoeff");
            double mCoeff;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out mCoeff)))
                MCoeff = mCoeff;

            attrib = element.Attribute("TimeMCoeffUnit");
            if (attrib != null)
                TimeMCoeffUnit = attrib.Value;
            attrib = element.Attribute("TimeMCoeff");
            double timeMCoeff;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out timeMCoeff)))
                this.TimeMCoeff = UnitsConverter.ConvertToDefaultUnits(TimeMCoeffUnit, timeMCoeff);

            attrib = element.Attribute("CS");
            double cs;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out cs)))
                CS = cs;

            attrib = element.Attribute("CLCrit");
            double clcrit;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out clcrit)))
                CLCrit = clcrit;

            attrib = element.Attribute("ConcreteCoverUnit");
            if (attrib != null)
                ConcreteCoverUnit = attrib.Value;
            attrib = element.Attribute("ConcreteCover");
            double concreteCover;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out concreteCover)))
                ConcreteCover = UnitsConverter.ConvertToDefaultUnits(ConcreteCoverUnit, concreteCover);

            attrib = element.Attribute("MaxReinfDepthUnit");
            if (attrib != null)
                MaxReinfDepthUnit = attrib.Value;
            attrib = element.Attribute("MaxReinfDepth");
            double maxReinfDepth;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out maxReinfDepth)))
                MaxReinfDepth = UnitsConverter.ConvertToDefaultUnits(MaxReinfDepthUnit, maxReinfDepth);

            attrib = element.Attribute("FTChUnit");
            if (attrib != null)
                FTChUnit = attrib.Value;
            attrib = element.Attribute("FTCh");
            double fTCh;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out fTCh)))
                FTCh = UnitsConverter.ConvertToDefaultUnits(FTChUnit, fTCh);

            attrib = element.Attribute("DxCorrDtSpallingUnit");
            if (attrib != null)
                DxCorrDtSpallingUnit = attrib.Value;
            attrib = element.Attribute("DxCorrDtSpalling");
            double dxCorrDtSpalling;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out dxCorrDtSpalling)))
                DxCorrDtSpalling = UnitsConverter.ConvertToDefaultUnits(DxCorrDtSpallingUnit, dxCorrDtSpalling);

            attrib = element.Attribute("RCorr");
            double rCorr;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out rCorr)))
                RCorr = rCorr;

            // The flag is read from "ActivateFunction", the name Serialize uses, not from the
            // property name.
            attrib = element.Attribute("ActivateFunction");
            bool activateFunction1;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out activateFunction1)))
                ActivateFunction1 = activateFunction1;

            // Only the id is kept here. Function1 is not replaced until Link looks this id up
            // among the data center's functions.
            attrib = element.Attribute("Function");
            int function1Id;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out function1Id)))
                _function1LinkId = function1Id;

            attrib = element.Attribute("CementMassUnit");
            if (attrib != null)
                CementMassUnit = attrib.Value;
            attrib = element.Attribute("CementMass");
            double cementMass;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out cementMass)))
                CementMass = UnitsConverter.ConvertToDefaultUnits(CementMassUnit, cementMass);

            attrib = element.Attribute("TAverOffsetUnit");
            if (attrib != null)
                TAverOffsetUnit = attrib.Value;
            attrib = element.Attribute("TAverOffset");
            double tAverOffset;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out tAverOffset)))
                TAverOffset = UnitsConverter.ConvertToDefaultUnits(TAverOffsetUnit, tAverOffset);

            attrib = element.Attribute("ActivateImmediateUpdateCorrosion");
            bool activateImmediateUpdateCorrosion;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out activateImmediateUpdateCorrosion)))
                ActivateImmediateUpdateCorrosion = activateImmediateUpdateCorrosion;

            // Parsed through ParserHelper.TryParse like the other switches, even though Serialize
            // writes this one with ToString.
            attrib = element.Attribute("ActivateAdvancedParameters");
            bool activateAdvancedParameters;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out activateAdvancedParameters)))
                ActivateAdvancedParameters = activateAdvancedParameters;

            attrib = element.Attribute("ParameterA1Unit");
            if (attrib != null)
                ParameterA1Unit = attrib.Value;
            attrib = element.Attribute("ParameterA1");
            double parameterA1;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out parameterA1)))
                ParameterA1 = UnitsConverter.ConvertToDefaultUnits(ParameterA1Unit, parameterA1);

            attrib = element.Attribute("ParameterA2Unit");
            if (attrib != null)
                ParameterA2Unit = attrib.Value;
            attrib = element.Attribute("ParameterA2");
            double parameterA2;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out parameterA2)))
                ParameterA2 = UnitsConverter.ConvertToDefaultUnits(ParameterA2Unit, parameterA2);

            attrib = element.Attribute("ParameterA3Unit");
            if (attrib != null)
                ParameterA3Unit = attrib.Value;
            attrib = element.Attribute("ParameterA3");
            double parameterA3;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out parameterA3)))
                ParameterA3 = UnitsConverter.ConvertToDefaultUnits(ParameterA3Unit, parameterA3);

            attrib = element.Attribute("WDUnit");
            if (attrib != null)
                WDUnit = attrib.Value;
            attrib = element.Attribute("WD");
            double wD;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out wD)))
                WD = UnitsConverter.ConvertToDefaultUnits(WDUnit, wD);

            attrib = element.Attribute("ParameterB");
            double parameterB;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out parameterB)))
                ParameterB = parameterB;

            attrib = element.Attribute("MaxCorrDtUnit");
            if (attrib != null)
                MaxCorrDtUnit = attrib.Value;
            // MaxCorrDt is converted with MaxCorrDtUnit, which must be read just before it.
            attrib = element.Attribute("MaxCorrDt");
            double maxCorrDt;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out maxCorrDt)))
                MaxCorrDt = UnitsConverter.ConvertToDefaultUnits(MaxCorrDtUnit, maxCorrDt);

            attrib = element.Attribute("Psi");
            double psi;
            if ((attrib != null) && (ParserHelper.TryParse(attrib.Value, out psi)))
                Psi = psi;

            // Read Generator
            var generatorParams = new[]
            {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateChloridesParameter, "ChloridesGenerator")
            };

            // The generator name is set only when an entry exists under its key. If the
            // sub-generator cannot be read, the constructor's clone stays under the key.
            foreach (var param in generatorParams)
            {
                // A missing generator element, or one without a Name attribute, leaves the
                // constructor's default generator in place.
                var generatorElement = element.Element(param.Item2);
                if (generatorElement != null)
                {
                    var nameAttribute = generatorElement.Attribute("Name");
                    if (nameAttribute != null)
                    {
                        string generatorName = nameAttribute.Value;
                        string key = TemplatesManager.GetGenOrSubGenKey(Prototype, generatorName);
                        // The sub-generator read from the file, owned by this condition, replaces
                        // any template clone stored under the same key.
                        var subGenerator = TemplateGenerator<AmCondition>.DeserializeFromProject(generatorElement, this);
                        if (subGenerator != null)
                            SubGenerators[key] = subGenerator;
                        // Checking the key after the optional assignment lets a name that failed
                        // to read still be accepted when a template with that name was cloned in
                        // the constructor.
                        if (SubGenerators.ContainsKey(key))
                            param.Item1.GeneratorName = generatorName;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the base linking first. It then resolves _function1LinkId among the data center's
        /// functions, reporting through MLCenter when the lookup fails. When no function is found,
        /// SetupFunction1 builds a new identity mapping with a fresh name, so Function1 is set on
        /// either path.
        /// </summary>
        public override void Link()
        {
            base.Link();
            AmFunction function1;
            if (FindHelper.TryFindEntity<AmFunction>(_function1LinkId, DataCenter.Instance.AmFunctions, out function1, MessageDisplayType.MLCenter))
                Function1 = function1;
            else
                SetupFunction1();
        }

        /// <summary>
        /// Copies the current function's id back into _function1LinkId, storing 0 when Function1 is
        /// null. A later Link then finds the function that is currently assigned rather than one
        /// read earlier.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _function1LinkId = (Function1 != null) ? Function1.Id : 0;
        }
        #endregion
    }
}
