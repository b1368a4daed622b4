/*
 * Holds the parameters of an ASR load condition in the analytic model. It builds a default
 * time-mapping function and ASR sub-generators, and it turns its values into solver input text and
 * project XML. A new condition creates its function first, then its sub-generators, then its
 * generator parameter. Loading from XML starts from such a default instance and overwrites only
 * the attributes that are present. The function is held as an object for editing but travels as an
 * Id through XML and link-id clones, and Link resolves that Id or rebuilds a default function.
 * Values are kept in internal default units: Serialize writes them in the user's units with the
 * unit name, DeserializeFrom converts them back, and InpString converts them to the solver's
 * units.
 */
using AtenaStudio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Represents an analytic ASR condition.
    /// </summary>
    [SerializeName("AmASR")]
    [ClassDisplayString("ASR condition")]
    public sealed class AmASR: AmCondition
    {
        #region Fields

        /// <summary>
        /// Pending function Id, read only by Link. DeserializeFrom, UpdateLinkIds and a WithLinkIds
        /// clone fill it; otherwise it is not kept in step with Function1, and 0 stands for no
        /// function.
        /// </summary>
        private int _function1LinkId;
        private bool _activateASRKinetics;
        private double _uc;
        private double _ul;
        private double _tauC0;
        private double _tauL0;
        private double _theta0;
        private bool _activateFunction1;
        /// <summary>
        /// The time-mapping function object. After a WithLinks or WithoutLinks clone, this same
        /// object is also referenced by the source condition.
        /// </summary>
        private AmFunction _function1;
        private bool _activateASRSwelling;
        private double _sandMass;
        private double _reqAlkaliPerReactiveSilica;
        private double _proportionReactiveSilica;
        private double _proportionReactiveParticlesInSand;
        private double _asrMeassuredASRStrain;
        private double _tresholdAlkaliInConcrete;
        private double _totalAlkaliInMortar;
        private bool _activateASRSolutionParameters;
        private double _stepTimeINCR;
        private double _maxNumberOfIters;
        private double _betaShapeFactor;
        /// <summary>
        /// Decides what InpString writes after the values of each group: nothing, an APPLY_ALL
        /// line, or the individual flags below.
        /// </summary>
        private ASRMode _asrMode;
        private bool _initStrains;
        private bool _initStresses;
        private bool _initStressesDirect;
        private bool _initStressesIndirect;
        private bool _reductionE;
        private bool _reductionFT;
        private bool _reductionGT;
        /// <summary>
        /// Backing field of the ReductionGF property, despite its different suffix; the copy
        /// constructor fills it from ReductionGF as well.
        /// </summary>
        private bool _reductionAll;
        private bool _activateMaterialDamage;
        private double _sl;
        private double _su;
        private double _betaE;
        private double _betaFT;
        private double _betaGF;
        private bool _activateEnviroment;
        private double _tAverOffset;
        private double _hMin;
        private double _hAver;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new ASR analytic model condition.
        /// </summary>
        public AmASR(ConditionSubject subjectType)
            : base(subjectType, AtenaStudio.Preprocessor.Settings.ConditionType.ASR)
        {
            // Picks the graphics symbol for this condition type before the function and generators
            // are built.
            this.SymbolType = GraphicsSymbolType.ASR;

            // The function is created before sub-generators and generator parameters;
            // setupGenerateParameters reads SubGenerators, so setupSubGenerators must run first.
            SetupFunction1();
            setupSubGenerators();
            setupGenerateParameters();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AmASR(AmASR asr, CloneTypes cloneType)
            : base(asr, cloneType)
        {
            // Values are read through the source's public properties and written straight into
            // backing fields, so no SetProperty call runs for them during the copy.
            _activateASRKinetics = asr.ActivateASRKinetics;
            _uc = asr.UC;
            _ul = asr.UL;
            _tauC0 = asr.TauC0;
            _tauL0 = asr.TauL0;
            _theta0 = asr.Theta0;
            _activateFunction1 = asr.ActivateFunction1;


            // The copy constructor also copies the activation flags for kinetics, swelling,
            // solution parameters, damage and environment, so a clone keeps every switch the
            // source had.
            _activateASRSwelling = asr.ActivateASRSwelling;
            _sandMass = asr.SandMass;
            _reqAlkaliPerReactiveSilica = asr.ReqAlkaliPerReactiveSilica;
            _proportionReactiveSilica = asr.ProportionReactiveSilica;
            _proportionReactiveParticlesInSand = asr.ProportionReactiveParticlesInSand;
            _asrMeassuredASRStrain = asr.ASRMeassuredASRStrain;
            _tresholdAlkaliInConcrete = asr.TresholdAlkaliInConcrete;
            _totalAlkaliInMortar = asr.TotalAlkaliInMortar;

            _activateASRSolutionParameters = asr.ActivateASRSolutionParameters;
            _stepTimeINCR = asr.StepTimeINCR;
            _maxNumberOfIters = asr.MaxNumberOfIters;
            _betaShapeFactor = asr.BetaShapeFactor;

            _asrMode = asr.ASRMode;
            _initStrains = asr.InitStrains;
            _initStresses = asr.InitStresses;
            _initStressesDirect = asr.InitStressesDirect;
            _initStressesIndirect = asr.InitStressesIndirect;
            _reductionE = asr.ReductionE;
            _reductionFT = asr.ReductionFT;
            // Pairs the GF flag of the source with _reductionGT, the same pairing the ReductionGF
            // property uses.
            _reductionGT = asr.ReductionGF;
            _reductionAll = asr.ReductionAll;

            _activateMaterialDamage = asr.ActivateMaterialDamage;
            _sl = asr.SL;
            _su = asr.SU;
            _betaE = asr.BetaE;
            _betaFT = asr.BetaFT;
            _betaGF = asr.BetaGF;

            _activateEnviroment = asr.ActivateEnvironment;
            _tAverOffset = asr.TAverOffset;
            _hMin = asr.HMin;
            _hAver = asr.HAver;


            // Unit names are copied so that Serialize on the copy writes each value in the same
            // user unit as the source.
            this.UCUnit = asr.UCUnit;
            this.ULUnit = asr.ULUnit;
            this.TauC0Unit = asr.TauC0Unit;
            this.TauL0Unit = asr.TauL0Unit;
            this.Theta0Unit = asr.Theta0Unit;

            this.SandMassUnit = asr.SandMassUnit;
            this.ASRMeassuredASRStrainUnit = asr.ASRMeassuredASRStrainUnit;
            this.TresholdAlkaliInConcreteUnit = asr.TresholdAlkaliInConcreteUnit;
            this.TotalAlkaliInMortarUnit = asr.TotalAlkaliInMortarUnit;
            this.StepTimeINCRUnit = asr.StepTimeINCRUnit;

            this.SLUnit = asr.SLUnit;
            this.SUUnit = asr.SUUnit;

            this.TAverOffsetUnit = asr.TAverOffsetUnit;


            // The generator parameter is cloned against this instance so its owner is the copy,
            // not the source condition.
            GenerateASRParameter = asr.GenerateASRParameter.Clone(asr.GenerateASRParameter.Name, this, null) as GeneratorTemplateParameter<AmCondition>;
            // For undo/redo and deep copies the same function object is shared; for link-id
            // storage only its Id is kept, and Link later resolves it (0 when there was no
            // function).
            switch (cloneType)
            {
                // Both link-keeping clone types assign the same function object rather than a new
                // one, so edits to its points show through both conditions.
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    this.Function1 = asr.Function1;
                    break;
                // Function1 stays null in this case until Link runs; InpString and AllFunctions
                // must not be used on such a clone before then.
                case CloneTypes.WithLinkIds:
                    // A zero id will not match any function in Link, which then builds a fresh
                    // default time-mapping function.
                    _function1LinkId = (asr.Function1 != null) ? asr.Function1.Id : 0;
                    break;
            }

        }

        #endregion

        /// <summary>
        /// Always yields exactly one item, which may be null between construction paths and Link.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                yield return Function1;
            }
        }


        /// <summary>
        /// Every value property goes through SetProperty, so edits pass through the base class's
        /// change handling; only the copy constructor writes the backing fields directly.
        /// </summary>
        public bool ActivateASRKinetics
        {
            get { return _activateASRKinetics; }
            set { SetProperty(ref _activateASRKinetics, value); }
        }
        /// <summary>
        /// Held in internal default units; InpString converts it as UNIT_TEMPERATURE, and XML uses
        /// UCUnit.
        /// </summary>
        public double UC
        {
            get { return _uc; }
            set { SetProperty(ref _uc, value); }
        }
        /// <summary>
        /// Same handling as UC: temperature conversion for input, ULUnit for XML.
        /// </summary>
        public double UL
        {
            get { return _ul; }
            set { SetProperty(ref _ul, value); }
        }
        /// <summary>
        /// A time value: converted as TIME for input and through TauC0Unit for XML.
        /// </summary>
        public double TauC0
        {
            get { return _tauC0; }
            set { SetProperty(ref _tauC0, value); }
        }
        public double TauL0
        {
            get { return _tauL0; }
            set { SetProperty(ref _tauL0, value); }
        }
        /// <summary>
        /// Converted as UNIT_TEMPERATURE for input and through Theta0Unit for XML.
        /// </summary>
        public double Theta0
        {
            get { return _theta0; }
            set { SetProperty(ref _theta0, value); }
        }

        /// <summary>
        /// When true, InpString writes TIME_FNC_ID with Function1's Id. When false, the function
        /// still exists and Serialize still stores its Id.
        /// </summary>
        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value); }
        }
        /// <summary>
        /// Assigned by SetupFunction1, by the link-keeping clones and by Link; Serialize keeps only
        /// its Id, never its points.
        /// </summary>
        public AmFunction Function1
        {
            get { return _function1; }
            set { SetProperty(ref _function1, value); }
        }


        public bool ActivateASRSwelling
        {
            get { return _activateASRSwelling; }
            set { SetProperty(ref _activateASRSwelling, value); }
        }
        /// <summary>
        /// Converted as DENSITY for input and through SandMassUnit for XML.
        /// </summary>
        public double SandMass
        {
            get { return _sandMass; }
            set { SetProperty(ref _sandMass, value); }
        }
        /// <summary>
        /// Has no unit property: the value is written to input and XML unconverted, and read back
        /// as written.
        /// </summary>
        public double ReqAlkaliPerReactiveSilica
        {
            get { return _reqAlkaliPerReactiveSilica; }
            set { SetProperty(ref _reqAlkaliPerReactiveSilica, value); }
        }
        public double ProportionReactiveSilica
        {
            get { return _proportionReactiveSilica; }
            set { SetProperty(ref _proportionReactiveSilica, value); }
        }
        public double ProportionReactiveParticlesInSand
        {
            get { return _proportionReactiveParticlesInSand; }
            set { SetProperty(ref _proportionReactiveParticlesInSand, value); }
        }
        /// <summary>
        /// The only value converted as DENSITY_DEPENDENCY for input; XML uses
        /// ASRMeassuredASRStrainUnit.
        /// </summary>
        public double ASRMeassuredASRStrain
        {
            get { return _asrMeassuredASRStrain; }
            set { SetProperty(ref _asrMeassuredASRStrain, value); }
        }
        /// <summary>
        /// Converted as DENSITY for input, like SandMass and TotalAlkaliInMortar.
        /// </summary>
        public double TresholdAlkaliInConcrete
        {
            get { return _tresholdAlkaliInConcrete; }
            set { SetProperty(ref _tresholdAlkaliInConcrete, value); }
        }
        public double TotalAlkaliInMortar
        {
            get { return _totalAlkaliInMortar; }
            set { SetProperty(ref _totalAlkaliInMortar, value); }
        }

        public bool ActivateASRSolutionParameters
        {
            get { return _activateASRSolutionParameters; }
            set { SetProperty(ref _activateASRSolutionParameters, value); }
        }
        /// <summary>
        /// A time increment: converted as TIME for input and through StepTimeINCRUnit for XML.
        /// </summary>
        public double StepTimeINCR
        {
            get { return _stepTimeINCR; }
            set { SetProperty(ref _stepTimeINCR, value); }
        }
        /// <summary>
        /// Stored as a double. It is written with the same numeric format as the other values and
        /// parsed back as a double.
        /// </summary>
        public double MaxNumberOfIters
        {
            get { return _maxNumberOfIters; }
            set { SetProperty(ref _maxNumberOfIters, value); }
        }
        /// <summary>
        /// Has no unit: written and read without conversion.
        /// </summary>
        public double BetaShapeFactor
        {
            get { return _betaShapeFactor; }
            set { SetProperty(ref _betaShapeFactor, value); }
        }

        /// <summary>
        /// Serialized by enum name and parsed back from that name in DeserializeFrom.
        /// </summary>
        public ASRMode ASRMode
        {
            get { return _asrMode; }
            set { SetProperty(ref _asrMode, value); }
        }
        /// <summary>
        /// The init and reduction flags reach the input only when ASRMode is Define; in other modes
        /// they are only serialized.
        /// </summary>
        public bool InitStrains
        {
            get { return _initStrains; }
            set { SetProperty(ref _initStrains, value); }
        }
        public bool InitStresses
        {
            get { return _initStresses; }
            set { SetProperty(ref _initStresses, value); }
        }
        public bool InitStressesDirect
        {
            get { return _initStressesDirect; }
            set { SetProperty(ref _initStressesDirect, value); }
        }
        public bool InitStressesIndirect
        {
            get { return _initStressesIndirect; }
            set { SetProperty(ref _initStressesIndirect, value); }
        }
        public bool ReductionE
        {
            get { return _reductionE; }
            set { SetProperty(ref _reductionE, value); }
        }
        public bool ReductionFT
        {
            get { return _reductionFT; }
            set { SetProperty(ref _reductionFT, value); }
        }
        /// <summary>
        /// Reads and writes _reductionGT; the XML attribute is named ReductionGF, after this
        /// property.
        /// </summary>
        public bool ReductionGF
        {
            get { return _reductionGT; }
            set { SetProperty(ref _reductionGT, value); }
        }
        /// <summary>
        /// Does not clear or override the three specific reduction flags; InpString writes it after
        /// whichever of them are set.
        /// </summary>
        public bool ReductionAll
        {
            get { return _reductionAll; }
            set { SetProperty(ref _reductionAll, value); }
        }

        public bool ActivateMaterialDamage
        {
            get { return _activateMaterialDamage; }
            set { SetProperty(ref _activateMaterialDamage, value); }
        }
        /// <summary>
        /// Converted as STRESS for input and through SLUnit for XML; SU is handled the same way.
        /// </summary>
        public double SL
        {
            get { return _sl; }
            set { SetProperty(ref _sl, value); }
        }
        public double SU
        {
            get { return _su; }
            set { SetProperty(ref _su, value); }
        }
        /// <summary>
        /// The three beta values have no unit and are written as stored.
        /// </summary>
        public double BetaE
        {
            get { return _betaE; }
            set { SetProperty(ref _betaE, value); }
        }
        public double BetaFT
        {
            get { return _betaFT; }
            set { SetProperty(ref _betaFT, value); }
        }
        public double BetaGF
        {
            get { return _betaGF; }
            set { SetProperty(ref _betaGF, value); }
        }

        public bool ActivateEnvironment
        {
            get { return _activateEnviroment; }
            set { SetProperty(ref _activateEnviroment, value); }
        }
        /// <summary>
        /// Converted as UNIT_TEMPERATURE for input and through TAverOffsetUnit for XML.
        /// </summary>
        public double TAverOffset
        {
            get { return _tAverOffset; }
            set { SetProperty(ref _tAverOffset, value); }
        }
        /// <summary>
        /// HMin and HAver are written without unit conversion to both input and XML.
        /// </summary>
        public double HMin
        {
            get { return _hMin; }
            set { SetProperty(ref _hMin, value); }
        }
        public double HAver
        {
            get { return _hAver; }
            set { SetProperty(ref _hAver, value); }
        }



        /// <summary>
        /// Unit names are plain auto-properties outside SetProperty. Each one chooses the user unit
        /// in which Serialize writes, and DeserializeFrom reads, its matching value. Values without
        /// a unit property are stored as is in both directions.
        /// </summary>
        public string UCUnit { get; set; }
        public string ULUnit { get; set; }
        public string TauC0Unit { get; set; }
        public string TauL0Unit { get; set; }
        public string Theta0Unit { get; set; }

        public string SandMassUnit { get; set; }
        public string ASRMeassuredASRStrainUnit { get; set; }
        public string TresholdAlkaliInConcreteUnit { get; set; }
        public string TotalAlkaliInMortarUnit { get; set; }
        public string StepTimeINCRUnit { get; set; }

        public string SLUnit { get; set; }
        public string SUUnit { get; set; }

        public string TAverOffsetUnit { get; set; }


        #region Sub-generator
        /// <summary>
        /// Used both to select sub-generator templates and as the sub-name handed to the generator
        /// parameter, which keeps the two matched.
        /// </summary>
        public string GenerateASRSubName
        {
            get { return "ASR"; }
        }

        /// <summary>
        /// Set in setupGenerateParameters for a new condition and by the copy constructor for a
        /// clone. DeserializeFrom relies on it being set already.
        /// </summary>
        public GeneratorTemplateParameter<AmCondition> GenerateASRParameter { get; private set; }

        /// <summary>
        /// Yields the single parameter that Serialize and DeserializeFrom link to the ASRGenerator
        /// element.
        /// </summary>
        public override IEnumerable<GeneratorTemplateParameter<AmCondition>> GeneratorParameters
        {
            get
            {
                yield return GenerateASRParameter;
            }
        }
        #endregion

        /// <summary>
        /// Condition prototype for parser.
        /// </summary>
        public override string Prototype
        {
            // Also part of every sub-generator key built here, so changing it changes the keys
            // looked up in SubGenerators.
            get { return "ASRCond"; }
        }

        /// <summary>
        /// Builds a default identity mapping of system time to new time over two points, 0 to 0 and
        /// 1 to 1 days. The name is derived from the active boundary condition's Id, or the next
        /// free condition Id, and made unique among existing function names, e.g.
        /// "12_Time_mapping_function".
        /// </summary>
        private void SetupFunction1()
        {
            // The cast assumes the active boundary condition is an AmCondition; any other type
            // yields null and a NullReferenceException on reading Id.
            int conditionId = AtenaStudio.Preprocessor.Settings.ActiveState.BoundaryCondition != null ? (AtenaStudio.Preprocessor.Settings.ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            // The base name combines the condition Id with a fixed suffix. The helper checks it
            // against the current function names and adjusts it if needed.
            string name = NamesHelper.GetSuitableName(conditionId + "_Time_mapping_function", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            // Replaces any existing Function1 through SetProperty; the previous function object is
            // not removed from anywhere by this method.
            this.Function1 = new AmFunction(name);
            Function1.FunctionType = AmFunctionType.Total;
            // The type is fixed to Total and locked, and the values are not scaled by a constant.
            Function1.CanChangeFunctionType = false;
            Function1.IsMultipliedByConstant = false;

            Function1.HorizontalSeries.Name = "System time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "day";
            // The horizontal axis is time and must stay monotone so the mapping can be evaluated
            // as a function of system time.
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            // The list is cleared before the two points are added, so the series holds exactly 0
            // and 1 whatever the new function started with.
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            // Only the first vertical series is set up, so the new function must already hold at
            // least one vertical series.
            Function1.VerticalSeries[0].Quantity = "TIME";
            Function1.VerticalSeries[0].Unit = "day";
            Function1.VerticalSeries[0].Name = "New time";
            // Cleared and refilled the same way, which makes each system time map to itself: 0 to
            // 0 and 1 to 1 day.
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        protected override void SetRules()
        {
            // The base rules are built first, and the ASR rules are appended after them.
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesASR);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            // Set after the base labels, so this label replaces any base entry under the Function1
            // key.
            _propertyLabels["Function1"] = Analysis.TimeMappingFunction;
        }

        /// <summary>
        /// Each sub-generator template whose SubName is "ASR" is cloned for this condition, keyed
        /// by prototype and template name; a repeated key overwrites the earlier clone.
        /// </summary>
        private void setupSubGenerators()
        {
            // Templates are filtered by sub-name, so only those for this condition type are
            // cloned.
            foreach (TemplateGenerator<AmCondition> subGeneratorTempl in AtenaStudio.Preprocessor.Data.Templating.TemplatesManager.AmConditionSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateASRSubName))
            {
                // The key joins Prototype and the template name, the same form that Serialize and
                // DeserializeFrom rebuild from a generator name.
                string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, subGeneratorTempl.Name);
                // Each clone is bound to this condition, so generated content refers to this
                // instance and not to the shared template.
                SubGenerators[subGenKey] = subGeneratorTempl.Clone(this);
            }
        }

        /// <summary>
        /// The first registered sub-generator becomes the default; with none registered the
        /// generator name stays unset and Serialize writes no generator element.
        /// </summary>
        private void setupGenerateParameters()
        {
            // Builds the one generator parameter, owned by this condition and tied to the sub-name
            // that selects the ASR sub-generators.
            GenerateASRParameter = new GeneratorTemplateParameter<AmCondition>("ASR", "ASR", this, null, GenerateASRSubName);
            // The default is whichever entry SubGenerators enumerates first, so the choice follows
            // that collection's order.
            var firstGen = SubGenerators.Values.FirstOrDefault();
            if (firstGen != null)
            {
                GenerateASRParameter.GeneratorName = firstGen.Name;
            }
        }


        protected override void SetDefault()
        {
            // Fills the values from the ASR default table through a shared helper rather than
            // field by field.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesASR);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Every clone goes through the copy constructor, so the clone type decides whether
            // Function1 is shared or reduced to an Id.
            return new AmASR(this, cloneType);
        }

        public override string InpString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The condition header is written once, before any group block.
            InpStringHeader(ConditionType, stringBuilder);

            // The project's format string is inserted into every numeric placeholder below; for
            // example, a format of F3 turns 0.5 into 0.500.
            string format = ProjectSettings.Instance.InpValuesFormat;
            // Used only to decide whether a trailing blank line follows a group; it compares
            // against the last item in the Id order used by the loop below.
            GmObject lastObj = AssignedGeometry.OrderBy(g => g.Id).LastOrDefault();
            // Objects are written sorted by Id so the generated input is stable regardless of the
            // order geometry was assigned.
            foreach (GmObject obj in AssignedGeometry.OrderBy(g => g.Id))
            {
                // When the condition may be assigned to plain geometry, an object without an
                // element type has no element selection to reference and is left out.
                if (!CanAssignOnlyToSelection && obj.ElementType == null)
                {
                    continue;
                }
                // One full parameter block is repeated for every assigned object; every value
                // below is written for each group even when its activation flag is off.
                stringBuilder.FormatInvariantAppendLine("   LOAD ASR GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" ", obj.SelectionNameG(CanAssignOnlyToSelection, false, false), obj.SelectionNameE(CanAssignOnlyToSelection, false, false));

                // The time-mapping function id is emitted only when activated; Function1 must be
                // non-null here, which Link and the constructors keep true by recreating a default
                // function when none is found.
                if (ActivateFunction1)
                {
                    stringBuilder.FormatInvariantAppendLine("      TIME_FNC_ID {0} ", Function1.Id);
                }

                // Values with a physical quantity are converted from internal default units to the
                // solver's input units; dimensionless ratios, humidities, betas and the iteration
                // count are written unchanged.
                stringBuilder.FormatInvariantAppendLine("      U_C {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", UC));
                // U_L uses the same temperature conversion as U_C, from internal to input units.
                stringBuilder.FormatInvariantAppendLine("      U_L {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", UL));

                stringBuilder.FormatInvariantAppendLine("      TAU_C_0 {0:" + format + "} ", UnitsConverter.ConvertToInp("TIME", TauC0));
                stringBuilder.FormatInvariantAppendLine("      TAU_L_0 {0:" + format + "} ", UnitsConverter.ConvertToInp("TIME", TauL0));
                stringBuilder.FormatInvariantAppendLine("      THETA_0 {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", Theta0));

                // Sand mass and both alkali amounts share the DENSITY conversion, while the
                // measured strain uses DENSITY_DEPENDENCY.
                stringBuilder.FormatInvariantAppendLine("      SAND_MASS {0:" + format + "} ", UnitsConverter.ConvertToInp("DENSITY", SandMass));
                // The two proportions and the required alkali ratio have no unit property and are
                // written exactly as stored.
                stringBuilder.FormatInvariantAppendLine("      REQUIRED_ALKALI_PER_REACTIVE_SILICA {0:" + format + "} ", ReqAlkaliPerReactiveSilica);
                stringBuilder.FormatInvariantAppendLine("      PROPORTION_REACTIVE_SILICA {0:" + format + "} ", ProportionReactiveSilica);
                stringBuilder.FormatInvariantAppendLine("      PROPORTION_REACTIVE_PARTICLES_IN_SAND {0:" + format + "} ", ProportionReactiveParticlesInSand);
                stringBuilder.FormatInvariantAppendLine("      ASR_MEASSURED_ASR_STRAIN {0:" + format + "} ", UnitsConverter.ConvertToInp("DENSITY_DEPENDENCY", ASRMeassuredASRStrain));
                stringBuilder.FormatInvariantAppendLine("      THRESHOLD_ALKALI_IN_CONCRETE {0:" + format + "} ", UnitsConverter.ConvertToInp("DENSITY", TresholdAlkaliInConcrete));
                stringBuilder.FormatInvariantAppendLine("      TOTAL_ALKALI_IN_MORTAR {0:" + format + "} ", UnitsConverter.ConvertToInp("DENSITY", TotalAlkaliInMortar));
                // Lines are written in this order, which differs from how the properties are
                // grouped: humidities and the shape factor come before the damage limits, and the
                // solution parameters come near the end.
                stringBuilder.FormatInvariantAppendLine("      H_MIN {0:" + format + "} ", HMin);
                stringBuilder.FormatInvariantAppendLine("      H_AVER {0:" + format + "} ", HAver);
                stringBuilder.FormatInvariantAppendLine("      BETA_SHAPE_FACTOR {0:" + format + "} ", BetaShapeFactor);
                stringBuilder.FormatInvariantAppendLine("      S_L {0:" + format + "} ", UnitsConverter.ConvertToInp("STRESS", SL));
                stringBuilder.FormatInvariantAppendLine("      S_U {0:" + format + "} ", UnitsConverter.ConvertToInp("STRESS", SU));
                stringBuilder.FormatInvariantAppendLine("      BETA_E {0:" + format + "} ", BetaE);
                stringBuilder.FormatInvariantAppendLine("      BETA_FT {0:" + format + "} ", BetaFT);
                stringBuilder.FormatInvariantAppendLine("      BETA_GF {0:" + format + "} ", BetaGF);
                // The step increment is a time and is converted like TAU_C_0; the iteration count
                // on the next line is written as is.
                stringBuilder.FormatInvariantAppendLine("      STEP_TIME_INCR {0:" + format + "} ", UnitsConverter.ConvertToInp("TIME", StepTimeINCR));
                stringBuilder.FormatInvariantAppendLine("      MAX_NUMBER_OF_ITERS {0:" + format + "} ", MaxNumberOfIters);
                stringBuilder.FormatInvariantAppendLine("      T_AVER_OFFSET {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", TAverOffset));

                // The mode block follows the values of each group, so one condition can produce
                // several LOAD ASR blocks, each ending in its mode.
                switch (ASRMode)
                {
                    // The default enum value writes no ASR_MODE line at all, so the solver falls
                    // back to its own behaviour for this group.
                    case default(ASRMode):
                        break;
                    // APPLY_ALL is written as a complete line, so the group ends cleanly without
                    // the extra separator used by Define.
                    case ASRMode.ApplyAll:
                        stringBuilder.FormatInvariantAppendLine("      ASR_MODE APPLY_ALL ");
                        break;
                    case ASRMode.Define:
                        // For example, with InitStrains and ReductionE set, the line reads
                        // ASR_MODE followed by APPLY_INIT_STRAINS and APPLY_REDUCTION_E, each with
                        // its own leading spaces. With no flag set, only ASR_MODE is written.
                        stringBuilder.FormatInvariantAppend("      ASR_MODE ");
                        // Flags are appended on the same line after "ASR_MODE", each with its own
                        // leading spaces, so the order of these checks is the order the solver
                        // reads them.
                        if (InitStrains)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_INIT_STRAINS ");
                        }
                        if (InitStresses)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_INIT_STRESSES ");
                        }
                        if (InitStressesDirect)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_INIT_STRESSES_DIRECT ");
                        }
                        if (InitStressesIndirect)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_INIT_STRESSES_INDIRECT ");
                        }
                        if (ReductionE)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_REDUCTION_E ");
                        }
                        if (ReductionFT)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_REDUCTION_FT ");
                        }
                        if (ReductionGF)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_REDUCTION_GF ");
                        }
                        if (ReductionAll)
                        {
                            stringBuilder.FormatInvariantAppend("      APPLY_REDUCTION_ALL ");
                        }

                        // The blank line separates the flag run of one group from the next LOAD
                        // line; it is skipped after the last object so the condition block ends
                        // without an extra empty line. Only the Define branch adds it, because
                        // only that branch ends with an unterminated Append.
                        if (obj != lastObj)
                        {
                            stringBuilder.AppendLine();
                        }
                        break;
                    default:
                        // Any ASRMode value other than the three handled above is passed, with the
                        // current object, to InpStringMissingElType.
                        this.InpStringMissingElType(obj, stringBuilder);
                        break;
                }
            }
            // With no assigned geometry, or with every object skipped, the result holds only the
            // header.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Unit-bearing values are written converted to the user's chosen unit together with that
        /// unit's name, so DeserializeFrom can convert them back to default units.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the class's SerializeName attribute, so renaming the
            // class keeps the element name AmASR.
            SerializeNameAttribute serializeAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(serializeAttribute.Name);
            // The base attributes are written first, inside the same element as the ASR
            // attributes.
            base.Serialize(writer);

            // Each value is converted to its named user unit before formatting, and the unit name
            // follows it, so the file is read back with the same unit.
            writer.WriteAttributeString("UC", UnitsConverter.ConvertToUserUnits(UCUnit, UC).ToInvariantString());
            writer.WriteAttributeString("UCUnit", UCUnit);
            writer.WriteAttributeString("UL", UnitsConverter.ConvertToUserUnits(ULUnit, UL).ToInvariantString());
            writer.WriteAttributeString("ULUnit", ULUnit);
            writer.WriteAttributeString("TauC0", UnitsConverter.ConvertToUserUnits(TauC0Unit, TauC0).ToInvariantString());
            writer.WriteAttributeString("TauC0Unit", TauC0Unit);
            writer.WriteAttributeString("TauL0", UnitsConverter.ConvertToUserUnits(TauL0Unit, TauL0).ToInvariantString());
            writer.WriteAttributeString("TauL0Unit", TauL0Unit);
            writer.WriteAttributeString("Theta0", UnitsConverter.ConvertToUserUnits(Theta0Unit, Theta0).ToInvariantString());
            writer.WriteAttributeString("Theta0Unit", Theta0Unit);

            // The function is stored by Id only; the object is resolved later in Link.
            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            // With no function the Function attribute is left out, and DeserializeFrom then keeps
            // the link id it already had.
            if (Function1 != null)
            {
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            }


            writer.WriteAttributeString("SandMass", UnitsConverter.ConvertToUserUnits(SandMassUnit, SandMass).ToInvariantString());
            writer.WriteAttributeString("SandMassUnit", SandMassUnit);
            // The ratios have no unit attribute and are written in invariant form only.
            writer.WriteAttributeString("ReqAlkaliPerReactiveSilica", ReqAlkaliPerReactiveSilica.ToInvariantString());
            writer.WriteAttributeString("ProportionReactiveSilica", ProportionReactiveSilica.ToInvariantString());
            writer.WriteAttributeString("ProportionReactiveParticlesInSand", ProportionReactiveParticlesInSand.ToInvariantString());
            writer.WriteAttributeString("ASRMeassuredASRStrain", UnitsConverter.ConvertToUserUnits(ASRMeassuredASRStrainUnit, ASRMeassuredASRStrain).ToInvariantString());
            writer.WriteAttributeString("ASRMeassuredASRStrainUnit", ASRMeassuredASRStrainUnit);
            writer.WriteAttributeString("TresholdAlkaliInConcrete", UnitsConverter.ConvertToUserUnits(TresholdAlkaliInConcreteUnit, TresholdAlkaliInConcrete).ToInvariantString());
            writer.WriteAttributeString("TresholdAlkaliInConcreteUnit", TresholdAlkaliInConcreteUnit);
            writer.WriteAttributeString("TotalAlkaliInMortar", UnitsConverter.ConvertToUserUnits(TotalAlkaliInMortarUnit, TotalAlkaliInMortar).ToInvariantString());
            writer.WriteAttributeString("TotalAlkaliInMortarUnit", TotalAlkaliInMortarUnit);
            writer.WriteAttributeString("StepTimeINCR", UnitsConverter.ConvertToUserUnits(StepTimeINCRUnit, StepTimeINCR).ToInvariantString());
            writer.WriteAttributeString("StepTimeINCRUnit", StepTimeINCRUnit);
            writer.WriteAttributeString("MaxNumberOfIters", MaxNumberOfIters.ToInvariantString());
            writer.WriteAttributeString("BetaShapeFactor", BetaShapeFactor.ToInvariantString());


            // The mode and flags use ToString, giving enum names and True or False, which
            // DeserializeFrom parses back.
            writer.WriteAttributeString("ASRMode", ASRMode.ToString());
            writer.WriteAttributeString("InitStrains", InitStrains.ToString());
            writer.WriteAttributeString("InitStresses", InitStresses.ToString());
            writer.WriteAttributeString("InitStressesDirect", InitStressesDirect.ToString());
            writer.WriteAttributeString("InitStressesIndirect", InitStressesIndirect.ToString());
            writer.WriteAttributeString("ReductionE", ReductionE.ToString());
            writer.WriteAttributeString("ReductionFT", ReductionFT.ToString());
            writer.WriteAttributeString("ReductionGF", ReductionGF.ToString());
            writer.WriteAttributeString("ReductionAll", ReductionAll.ToString());

            // The stress limits follow the same value-then-unit pattern as the kinetic values.
            writer.WriteAttributeString("SL", UnitsConverter.ConvertToUserUnits(SLUnit, SL).ToInvariantString());
            writer.WriteAttributeString("SLUnit", SLUnit);
            writer.WriteAttributeString("SU", UnitsConverter.ConvertToUserUnits(SUUnit, SU).ToInvariantString());
            writer.WriteAttributeString("SUUnit", SUUnit);
            writer.WriteAttributeString("BetaE", BetaE.ToInvariantString());
            writer.WriteAttributeString("BetaFT", BetaFT.ToInvariantString());
            writer.WriteAttributeString("BetaGF", BetaGF.ToInvariantString());


            // The temperature offset carries a unit; the two humidities after it do not.
            writer.WriteAttributeString("TAverOffset", UnitsConverter.ConvertToUserUnits(TAverOffsetUnit, TAverOffset).ToInvariantString());
            writer.WriteAttributeString("TAverOffsetUnit", TAverOffsetUnit);
            writer.WriteAttributeString("HMin", HMin.ToInvariantString());
            writer.WriteAttributeString("HAver", HAver.ToInvariantString());


            #region Sub-generator link
            // The same one-entry table appears in DeserializeFrom, pairing the parameter with its
            // XML element name; both must agree for the generator choice to survive a round trip.
            Tuple<GeneratorTemplateParameter<AmCondition>, string>[] generatorInfo = {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateASRParameter, "ASRGenerator")
                };

            // Only parameters with a chosen generator are written, and the chosen generator must
            // exist in SubGenerators or the dictionary lookup throws.
            foreach (var info in generatorInfo.Where(gi => !string.IsNullOrEmpty(gi.Item1.GeneratorName)))
            {
                // A wrapper element around the generator's own serialization. DeserializeFrom
                // looks for a Name attribute on this element, which nothing in this method writes,
                // so it must come from the generator's Serialize.
                writer.WriteStartElement(info.Item2);
                string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, info.Item1.GeneratorName);
                SubGenerators[subGenKey].Serialize(writer);
                writer.WriteEndElement();
            }

            #endregion
            // Closes the element opened at the start; the base content and the generator element
            // both lie inside it.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the object from an XML string.
        /// </summary>
        public static AmASR DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            // If the base constructor parameters cannot be read, no condition is built and the
            // caller gets null.
            if (!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }

            // The constructor creates a default function and sub-generators first; the values read
            // afterwards overwrite them, and Link later replaces the function.
            AmASR asr = new AmASR(subject);
            // Reading into a fully built instance means that any attribute absent from the file
            // keeps its constructor default.
            asr.DeserializeFrom(element);

            return asr;
        }

        /// <summary>
        /// Every attribute is optional: a missing or unparsable attribute leaves the current value
        /// (defaults from construction) in place. Each unit is read before its value because the
        /// value is converted from that unit to default units.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            // The base attributes are read first; attributes are looked up by name, so their order
            // in the file does not matter.
            base.DeserializeFrom(element);

            XAttribute attribute;
            {
                // A missing unit attribute keeps the earlier unit, and the value that follows is
                // then converted from that unit.
                attribute = element.Attribute("UCUnit");
                if (attribute != null)
                {
                    UCUnit = attribute.Value;
                }
                attribute = element.Attribute("UC");
                // Each group declares its own local value, which is why every group sits in its
                // own braces.
                double value;
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    // For example, UC=20 with a given UCUnit is stored as
                    // ConvertToDefaultUnits(UCUnit, 20), undoing the conversion applied in
                    // Serialize.
                    UC = UnitsConverter.ConvertToDefaultUnits(UCUnit, value);
                }

                attribute = element.Attribute("ULUnit");
                if (attribute != null)
                {
                    ULUnit = attribute.Value;
                }
                attribute = element.Attribute("UL");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    UL = UnitsConverter.ConvertToDefaultUnits(ULUnit, value);
                }

                attribute = element.Attribute("TauC0Unit");
                if (attribute != null)
                {
                    TauC0Unit = attribute.Value;
                }
                attribute = element.Attribute("TauC0");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    TauC0 = UnitsConverter.ConvertToDefaultUnits(TauC0Unit, value);
                }

                attribute = element.Attribute("TauL0Unit");
                if (attribute != null)
                {
                    TauL0Unit = attribute.Value;
                }
                attribute = element.Attribute("TauL0");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    TauL0 = UnitsConverter.ConvertToDefaultUnits(TauL0Unit, value);
                }

                attribute = element.Attribute("Theta0Unit");
                if (attribute != null)
                {
                    Theta0Unit = attribute.Value;
                }
                attribute = element.Attribute("Theta0");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    Theta0 = UnitsConverter.ConvertToDefaultUnits(Theta0Unit, value);
                }
            }

            // ActivateFunction and Function are read independently, so a file holding only one of
            // them changes only that one.
            attribute = element.Attribute("ActivateFunction");
            bool boolValue;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
            {
                ActivateFunction1 = boolValue;
            }
            attribute = element.Attribute("Function");
            int intValue;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out intValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
            {
                // Only the id is stored here since functions may not be loaded yet; Link resolves
                // it.
                _function1LinkId = intValue;
            }

            {
                attribute = element.Attribute("SandMassUnit");
                if (attribute != null)
                {
                    SandMassUnit = attribute.Value;
                }
                attribute = element.Attribute("SandMass");
                double value;
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    SandMass = UnitsConverter.ConvertToDefaultUnits(SandMassUnit, value);
                }

                // Ratios have no unit attribute and are taken as written.
                attribute = element.Attribute("ReqAlkaliPerReactiveSilica");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ReqAlkaliPerReactiveSilica = value;
                }

                attribute = element.Attribute("ProportionReactiveSilica");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ProportionReactiveSilica = value;
                }

                attribute = element.Attribute("ProportionReactiveParticlesInSand");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ProportionReactiveParticlesInSand = value;
                }

                attribute = element.Attribute("ASRMeassuredASRStrainUnit");
                if (attribute != null)
                {
                    ASRMeassuredASRStrainUnit = attribute.Value;
                }
                attribute = element.Attribute("ASRMeassuredASRStrain");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ASRMeassuredASRStrain = UnitsConverter.ConvertToDefaultUnits(ASRMeassuredASRStrainUnit, value);
                }

                attribute = element.Attribute("TresholdAlkaliInConcreteUnit");
                if (attribute != null)
                {
                    TresholdAlkaliInConcreteUnit = attribute.Value;
                }
                attribute = element.Attribute("TresholdAlkaliInConcrete");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    TresholdAlkaliInConcrete = UnitsConverter.ConvertToDefaultUnits(TresholdAlkaliInConcreteUnit, value);
                }

                attribute = element.Attribute("TotalAlkaliInMortarUnit");
                if (attribute != null)
                {
                    TotalAlkaliInMortarUnit = attribute.Value;
                }
                attribute = element.Attribute("TotalAlkaliInMortar");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    TotalAlkaliInMortar = UnitsConverter.ConvertToDefaultUnits(TotalAlkaliInMortarUnit, value);
                }

                attribute = element.Attribute("StepTimeINCRUnit");
                if (attribute != null)
                {
                    StepTimeINCRUnit = attribute.Value;
                }
                attribute = element.Attribute("StepTimeINCR");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    StepTimeINCR = UnitsConverter.ConvertToDefaultUnits(StepTimeINCRUnit, value);
                }

                // Parsed as a double, matching the type the value is stored in.
                attribute = element.Attribute("MaxNumberOfIters");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    MaxNumberOfIters = value;
                }

                attribute = element.Attribute("BetaShapeFactor");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    BetaShapeFactor = value;
                }
            }

            {
                attribute = element.Attribute("ASRMode");
                ASRMode asrMode;
                // Parsed from the enum name that Serialize wrote; an unknown name leaves the
                // constructor's mode in place.
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out asrMode, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ASRMode = asrMode;
                }
                attribute = element.Attribute("InitStrains");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    InitStrains = boolValue;
                }
                attribute = element.Attribute("InitStresses");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    InitStresses = boolValue;
                }
                attribute = element.Attribute("InitStressesDirect");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    InitStressesDirect = boolValue;
                }
                attribute = element.Attribute("InitStressesIndirect");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    InitStressesIndirect = boolValue;
                }
                attribute = element.Attribute("ReductionE");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ReductionE = boolValue;
                }
                attribute = element.Attribute("ReductionFT");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ReductionFT = boolValue;
                }
                attribute = element.Attribute("ReductionGF");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ReductionGF = boolValue;
                }
                attribute = element.Attribute("ReductionAll");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolValue, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    ReductionAll = boolValue;
                }
            }

            {
                attribute = element.Attribute("SLUnit");
                if (attribute != null)
                {
                    SLUnit = attribute.Value;
                }
                attribute = element.Attribute("SL");
                double value;
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    SL = UnitsConverter.ConvertToDefaultUnits(SLUnit, value);
                }

                attribute = element.Attribute("SUUnit");
                if (attribute != null)
                {
                    SUUnit = attribute.Value;
                }
                attribute = element.Attribute("SU");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    SU = UnitsConverter.ConvertToDefaultUnits(SUUnit, value);
                }
                attribute = element.Attribute("BetaE");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    BetaE = value;
                }
                attribute = element.Attribute("BetaFT");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    BetaFT = value;
                }
                attribute = element.Attribute("BetaGF");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    BetaGF = value;
                }
            }

            {
                attribute = element.Attribute("TAverOffsetUnit");
                if (attribute != null)
                {
                    TAverOffsetUnit = attribute.Value;
                }
                attribute = element.Attribute("TAverOffset");
                double value;
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    TAverOffset = UnitsConverter.ConvertToDefaultUnits(TAverOffsetUnit, value);
                }
                attribute = element.Attribute("HMin");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    HMin = value;
                }
                attribute = element.Attribute("HAver");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out value, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.MLCenter))
                {
                    HAver = value;
                }
            }


            #region Sub-generator link
            // Uses GenerateASRParameter as set up by the constructor, so this method needs an
            // instance built by a constructor of this class.
            Tuple<GeneratorTemplateParameter<AmCondition>, string>[] generatorInfo = {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateASRParameter, "ASRGenerator")
                };

            foreach (var info in generatorInfo)
            {
                XElement subGenElement = element.Element(info.Item2);

                // A generator element without a Name attribute is ignored. If the generator
                // itself fails to deserialize, the previous entry stays under that key, and the
                // name is kept only when such an entry exists.
                if (subGenElement != null && subGenElement.Attribute("Name") is XAttribute subGenNameAttr)
                {
                    string subGenName = subGenNameAttr.Value;
                    string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, subGenName);
                    // The loaded generator is bound to this condition and, on success, replaces
                    // the template clone that setupSubGenerators placed under the same key.
                    TemplateGenerator<AmCondition> subGenerator = TemplateGenerator<AmCondition>.DeserializeFromProject(subGenElement, this);
                    if (subGenerator != null)
                    {
                        SubGenerators[subGenKey] = subGenerator;
                    }
                    // For example, a saved name whose template is no longer registered and whose
                    // element fails to load leaves GeneratorName on the default chosen at
                    // construction.
                    if (SubGenerators.ContainsKey(subGenKey))
                        info.Item1.GeneratorName = subGenName;
                }
            }
            #endregion
        }

        /// <summary>
        /// If the stored function id does not match a loaded function, a new default time-mapping
        /// function is created instead, so Function1 is not left null.
        /// </summary>
        public override void Link()
        {
            // Base links are resolved before the function, matching the order in UpdateLinkIds.
            base.Link();

            AmFunction loadFunction;
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out loadFunction))
            {
                // The found function object is assigned directly rather than copied.
                Function1 = loadFunction;
            }
            else
            {
                // The new default replaces whatever function the constructor made. A stored
                // function that cannot be found is dropped, and the time mapping falls back to 0
                // to 0 and 1 to 1 day, while ActivateFunction1 keeps its value.
                SetupFunction1();
            }
        }

        public override void UpdateLinkIds()
        {
            // Base ids are stored first, then this condition's own; call this before a Link that
            // must find the current function again.
            base.UpdateLinkIds();

            // Stores 0 when there is no function, which Link treats as not found.
            _function1LinkId = Function1?.Id ?? 0;
        }
    }
}
