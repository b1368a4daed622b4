namespace AtenaStudio.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Analysis {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Analysis() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtenaStudio.Localization.Resources.Analysis", typeof(Analysis).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AbsoluteE {
            get {
                return ResourceManager.GetString("AbsoluteE", resourceCulture);
            }
        }
        
        public static string AccelerationE {
            get {
                return ResourceManager.GetString("AccelerationE", resourceCulture);
            }
        }
        
        public static string AccelerationsE {
            get {
                return ResourceManager.GetString("AccelerationsE", resourceCulture);
            }
        }
        
        public static string AccelerationX {
            get {
                return ResourceManager.GetString("AccelerationX", resourceCulture);
            }
        }
        
        public static string AccelerationY {
            get {
                return ResourceManager.GetString("AccelerationY", resourceCulture);
            }
        }
        
        public static string AccelerationZ {
            get {
                return ResourceManager.GetString("AccelerationZ", resourceCulture);
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string ActivateBaseHumidity {
            get {
                return ResourceManager.GetString("ActivateBaseHumidity", resourceCulture);
            }
        }
        
        public static string ActivateBaseTemperature {
            get {
                return ResourceManager.GetString("ActivateBaseTemperature", resourceCulture);
            }
        }
        
        public static string ActivateCreepMaterials {
            get {
                return ResourceManager.GetString("ActivateCreepMaterials", resourceCulture);
            }
        }
        
        public static string ActivateE {
            get {
                return ResourceManager.GetString("ActivateE", resourceCulture);
            }
        }
        
        public static string ActivateHeat {
            get {
                return ResourceManager.GetString("ActivateHeat", resourceCulture);
            }
        }
        
        public static string ActivateHeatConvectionRadiation {
            get {
                return ResourceManager.GetString("ActivateHeatConvectionRadiation", resourceCulture);
            }
        }
        
        public static string ActivateMoisture {
            get {
                return ResourceManager.GetString("ActivateMoisture", resourceCulture);
            }
        }
        
        public static string ActivateResistanceInside {
            get {
                return ResourceManager.GetString("ActivateResistanceInside", resourceCulture);
            }
        }
        
        public static string ActivateResistanceOutside {
            get {
                return ResourceManager.GetString("ActivateResistanceOutside", resourceCulture);
            }
        }
        
        public static string AdamsBashforthE {
            get {
                return ResourceManager.GetString("AdamsBashforthE", resourceCulture);
            }
        }
        
        public static string AddAllFC {
            get {
                return ResourceManager.GetString("AddAllFC", resourceCulture);
            }
        }
        
        public static string AddFC {
            get {
                return ResourceManager.GetString("AddFC", resourceCulture);
            }
        }
        
        public static string ADivision {
            get {
                return ResourceManager.GetString("ADivision", resourceCulture);
            }
        }
        
        public static string AdjustmentMethod {
            get {
                return ResourceManager.GetString("AdjustmentMethod", resourceCulture);
            }
        }
        
        public static string AirPressure {
            get {
                return ResourceManager.GetString("AirPressure", resourceCulture);
            }
        }
        
        public static string AirVelocity {
            get {
                return ResourceManager.GetString("AirVelocity", resourceCulture);
            }
        }
        
        public static string AmbienceTemperature {
            get {
                return ResourceManager.GetString("AmbienceTemperature", resourceCulture);
            }
        }
        
        public static string AnalysisHdr {
            get {
                return ResourceManager.GetString("AnalysisHdr", resourceCulture);
            }
        }
        
        public static string AnalysisMethod {
            get {
                return ResourceManager.GetString("AnalysisMethod", resourceCulture);
            }
        }
        
        public static string AnalysisRestartHdr {
            get {
                return ResourceManager.GetString("AnalysisRestartHdr", resourceCulture);
            }
        }
        
        public static string AngularVelocity {
            get {
                return ResourceManager.GetString("AngularVelocity", resourceCulture);
            }
        }
        
        public static string AnotherElementType {
            get {
                return ResourceManager.GetString("AnotherElementType", resourceCulture);
            }
        }
        
        public static string ApplicationMethod {
            get {
                return ResourceManager.GetString("ApplicationMethod", resourceCulture);
            }
        }
        
        public static string ApplyE {
            get {
                return ResourceManager.GetString("ApplyE", resourceCulture);
            }
        }
        
        public static string ApplyInAllSubsteps {
            get {
                return ResourceManager.GetString("ApplyInAllSubsteps", resourceCulture);
            }
        }
        
        public static string ApplyInFirstSubstep {
            get {
                return ResourceManager.GetString("ApplyInFirstSubstep", resourceCulture);
            }
        }
        
        public static string ApplyTemperatureToAllGeometry {
            get {
                return ResourceManager.GetString("ApplyTemperatureToAllGeometry", resourceCulture);
            }
        }
        
        public static string ApplyTo {
            get {
                return ResourceManager.GetString("ApplyTo", resourceCulture);
            }
        }
        
        public static string ArcLengthE {
            get {
                return ResourceManager.GetString("ArcLengthE", resourceCulture);
            }
        }
        
        public static string ArcLengthHdr {
            get {
                return ResourceManager.GetString("ArcLengthHdr", resourceCulture);
            }
        }
        
        public static string AskE {
            get {
                return ResourceManager.GetString("AskE", resourceCulture);
            }
        }
        
        public static string ASRE {
            get {
                return ResourceManager.GetString("ASRE", resourceCulture);
            }
        }
        
        public static string AssignToSelection {
            get {
                return ResourceManager.GetString("AssignToSelection", resourceCulture);
            }
        }
        
        public static string AutomaticE {
            get {
                return ResourceManager.GetString("AutomaticE", resourceCulture);
            }
        }
        
        public static string AutomaticRetardationTimesFrom {
            get {
                return ResourceManager.GetString("AutomaticRetardationTimesFrom", resourceCulture);
            }
        }
        
        public static string AutomaticRetardationTimesTo {
            get {
                return ResourceManager.GetString("AutomaticRetardationTimesTo", resourceCulture);
            }
        }
        
        public static string AvailableElTypes {
            get {
                return ResourceManager.GetString("AvailableElTypes", resourceCulture);
            }
        }
        
        public static string AvailableFC {
            get {
                return ResourceManager.GetString("AvailableFC", resourceCulture);
            }
        }
        
        public static string AverageE {
            get {
                return ResourceManager.GetString("AverageE", resourceCulture);
            }
        }
        
        public static string BCFixed1d2dContacts {
            get {
                return ResourceManager.GetString("BCFixed1d2dContacts", resourceCulture);
            }
        }
        
        public static string BCFixedContacts {
            get {
                return ResourceManager.GetString("BCFixedContacts", resourceCulture);
            }
        }
        
        public static string BDivision {
            get {
                return ResourceManager.GetString("BDivision", resourceCulture);
            }
        }
        
        public static string BerganConstantE {
            get {
                return ResourceManager.GetString("BerganConstantE", resourceCulture);
            }
        }
        
        public static string BestIterationMinId {
            get {
                return ResourceManager.GetString("BestIterationMinId", resourceCulture);
            }
        }
        
        public static string BestIterationSearchRange {
            get {
                return ResourceManager.GetString("BestIterationSearchRange", resourceCulture);
            }
        }
        
        public static string BodyForceE {
            get {
                return ResourceManager.GetString("BodyForceE", resourceCulture);
            }
        }
        
        public static string BondSlipLbl {
            get {
                return ResourceManager.GetString("BondSlipLbl", resourceCulture);
            }
        }
        
        public static string BondStressLbl {
            get {
                return ResourceManager.GetString("BondStressLbl", resourceCulture);
            }
        }
        
        public static string BothE {
            get {
                return ResourceManager.GetString("BothE", resourceCulture);
            }
        }
        
        public static string BothNodeE {
            get {
                return ResourceManager.GetString("BothNodeE", resourceCulture);
            }
        }
        
        public static string BottomE {
            get {
                return ResourceManager.GetString("BottomE", resourceCulture);
            }
        }
        
        public static string BottomMiddleE {
            get {
                return ResourceManager.GetString("BottomMiddleE", resourceCulture);
            }
        }
        
        public static string BottomTopE {
            get {
                return ResourceManager.GetString("BottomTopE", resourceCulture);
            }
        }
        
        public static string BoundaryConditionId {
            get {
                return ResourceManager.GetString("BoundaryConditionId", resourceCulture);
            }
        }
        
        public static string BoundaryConditions {
            get {
                return ResourceManager.GetString("BoundaryConditions", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsCreate {
            get {
                return ResourceManager.GetString("BoundaryConditionsCreate", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsDeleteCmd {
            get {
                return ResourceManager.GetString("BoundaryConditionsDeleteCmd", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsDialogCmd {
            get {
                return ResourceManager.GetString("BoundaryConditionsDialogCmd", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsEdit {
            get {
                return ResourceManager.GetString("BoundaryConditionsEdit", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsNewCmd {
            get {
                return ResourceManager.GetString("BoundaryConditionsNewCmd", resourceCulture);
            }
        }
        
        public static string BoundaryConditionsUpdateCmd {
            get {
                return ResourceManager.GetString("BoundaryConditionsUpdateCmd", resourceCulture);
            }
        }
        
        public static string BreakAfterStep {
            get {
                return ResourceManager.GetString("BreakAfterStep", resourceCulture);
            }
        }
        
        public static string BreakImmediately {
            get {
                return ResourceManager.GetString("BreakImmediately", resourceCulture);
            }
        }
        
        public static string ByConstraintEquation {
            get {
                return ResourceManager.GetString("ByConstraintEquation", resourceCulture);
            }
        }
        
        public static string ByFunction {
            get {
                return ResourceManager.GetString("ByFunction", resourceCulture);
            }
        }
        
        public static string CalculateE {
            get {
                return ResourceManager.GetString("CalculateE", resourceCulture);
            }
        }
        
        public static string CalculateIn {
            get {
                return ResourceManager.GetString("CalculateIn", resourceCulture);
            }
        }
        
        public static string CalculationSettingsHdr {
            get {
                return ResourceManager.GetString("CalculationSettingsHdr", resourceCulture);
            }
        }
        
        public static string CalculationType {
            get {
                return ResourceManager.GetString("CalculationType", resourceCulture);
            }
        }
        
        public static string CanAssignOnlyToSelection {
            get {
                return ResourceManager.GetString("CanAssignOnlyToSelection", resourceCulture);
            }
        }
        
        public static string CanAssignOnlyToSelectionToolTip_C {
            get {
                return ResourceManager.GetString("CanAssignOnlyToSelectionToolTip_C", resourceCulture);
            }
        }
        
        public static string CanAssignOnlyToSelectionToolTip_M {
            get {
                return ResourceManager.GetString("CanAssignOnlyToSelectionToolTip_M", resourceCulture);
            }
        }
        
        public static string CanAssignToBEType {
            get {
                return ResourceManager.GetString("CanAssignToBEType", resourceCulture);
            }
        }
        
        public static string CanAssignToGeometry {
            get {
                return ResourceManager.GetString("CanAssignToGeometry", resourceCulture);
            }
        }
        
        public static string CanAssignToREType {
            get {
                return ResourceManager.GetString("CanAssignToREType", resourceCulture);
            }
        }
        
        public static string CannotCreateNewTaskMsg {
            get {
                return ResourceManager.GetString("CannotCreateNewTaskMsg", resourceCulture);
            }
        }
        
        public static string CannotCreateNewTaskMsgExt {
            get {
                return ResourceManager.GetString("CannotCreateNewTaskMsgExt", resourceCulture);
            }
        }
        
        public static string CarbonationE {
            get {
                return ResourceManager.GetString("CarbonationE", resourceCulture);
            }
        }
        
        public static string CatchExc {
            get {
                return ResourceManager.GetString("CatchExc", resourceCulture);
            }
        }
        
        public static string CementContent {
            get {
                return ResourceManager.GetString("CementContent", resourceCulture);
            }
        }
        
        public static string ChangeElementTypeE {
            get {
                return ResourceManager.GetString("ChangeElementTypeE", resourceCulture);
            }
        }
        
        public static string ChangeElementTypeResetE {
            get {
                return ResourceManager.GetString("ChangeElementTypeResetE", resourceCulture);
            }
        }
        
        public static string ChloridesE {
            get {
                return ResourceManager.GetString("ChloridesE", resourceCulture);
            }
        }
        
        public static string ChloridesIngress {
            get {
                return ResourceManager.GetString("ChloridesIngress", resourceCulture);
            }
        }
        
        public static string CLCrit {
            get {
                return ResourceManager.GetString("CLCrit", resourceCulture);
            }
        }
        
        public static string CloseAfter {
            get {
                return ResourceManager.GetString("CloseAfter", resourceCulture);
            }
        }
        
        public static string CO2 {
            get {
                return ResourceManager.GetString("CO2", resourceCulture);
            }
        }
        
        public static string Component1Lbl {
            get {
                return ResourceManager.GetString("Component1Lbl", resourceCulture);
            }
        }
        
        public static string Component2Lbl {
            get {
                return ResourceManager.GetString("Component2Lbl", resourceCulture);
            }
        }
        
        public static string Component3Lbl {
            get {
                return ResourceManager.GetString("Component3Lbl", resourceCulture);
            }
        }
        
        public static string Component4Lbl {
            get {
                return ResourceManager.GetString("Component4Lbl", resourceCulture);
            }
        }
        
        public static string Component5Lbl {
            get {
                return ResourceManager.GetString("Component5Lbl", resourceCulture);
            }
        }
        
        public static string Component6Lbl {
            get {
                return ResourceManager.GetString("Component6Lbl", resourceCulture);
            }
        }
        
        public static string ConcreteCover {
            get {
                return ResourceManager.GetString("ConcreteCover", resourceCulture);
            }
        }
        
        public static string CondCriteriaHdr {
            get {
                return ResourceManager.GetString("CondCriteriaHdr", resourceCulture);
            }
        }
        
        public static string Condition {
            get {
                return ResourceManager.GetString("Condition", resourceCulture);
            }
        }
        
        public static string Conditions {
            get {
                return ResourceManager.GetString("Conditions", resourceCulture);
            }
        }
        
        public static string ConditionType {
            get {
                return ResourceManager.GetString("ConditionType", resourceCulture);
            }
        }
        
        public static string ConnectDisplacementX {
            get {
                return ResourceManager.GetString("ConnectDisplacementX", resourceCulture);
            }
        }
        
        public static string ConnectDisplacementY {
            get {
                return ResourceManager.GetString("ConnectDisplacementY", resourceCulture);
            }
        }
        
        public static string ConnectDisplacementZ {
            get {
                return ResourceManager.GetString("ConnectDisplacementZ", resourceCulture);
            }
        }
        
        public static string ConnectRotationX {
            get {
                return ResourceManager.GetString("ConnectRotationX", resourceCulture);
            }
        }
        
        public static string ConnectRotationY {
            get {
                return ResourceManager.GetString("ConnectRotationY", resourceCulture);
            }
        }
        
        public static string ConnectRotationZ {
            get {
                return ResourceManager.GetString("ConnectRotationZ", resourceCulture);
            }
        }
        
        public static string ConnectX {
            get {
                return ResourceManager.GetString("ConnectX", resourceCulture);
            }
        }
        
        public static string ConnectY {
            get {
                return ResourceManager.GetString("ConnectY", resourceCulture);
            }
        }
        
        public static string ConnectZ {
            get {
                return ResourceManager.GetString("ConnectZ", resourceCulture);
            }
        }
        
        public static string ConsistentlyLinearisedE {
            get {
                return ResourceManager.GetString("ConsistentlyLinearisedE", resourceCulture);
            }
        }
        
        public static string Constant {
            get {
                return ResourceManager.GetString("Constant", resourceCulture);
            }
        }
        
        public static string ConstantE {
            get {
                return ResourceManager.GetString("ConstantE", resourceCulture);
            }
        }
        
        public static string ConstraintE {
            get {
                return ResourceManager.GetString("ConstraintE", resourceCulture);
            }
        }
        
        public static string ConstraintX {
            get {
                return ResourceManager.GetString("ConstraintX", resourceCulture);
            }
        }
        
        public static string ConstraintY {
            get {
                return ResourceManager.GetString("ConstraintY", resourceCulture);
            }
        }
        
        public static string ConstraintZ {
            get {
                return ResourceManager.GetString("ConstraintZ", resourceCulture);
            }
        }
        
        public static string ConstructionProcess {
            get {
                return ResourceManager.GetString("ConstructionProcess", resourceCulture);
            }
        }
        
        public static string ConstructionProcesses {
            get {
                return ResourceManager.GetString("ConstructionProcesses", resourceCulture);
            }
        }
        
        public static string ConstructionProcessToElementType {
            get {
                return ResourceManager.GetString("ConstructionProcessToElementType", resourceCulture);
            }
        }
        
        public static string ContactDistance {
            get {
                return ResourceManager.GetString("ContactDistance", resourceCulture);
            }
        }
        
        public static string ContactName {
            get {
                return ResourceManager.GetString("ContactName", resourceCulture);
            }
        }
        
        public static string ContactSettings {
            get {
                return ResourceManager.GetString("ContactSettings", resourceCulture);
            }
        }
        
        public static string Convection {
            get {
                return ResourceManager.GetString("Convection", resourceCulture);
            }
        }
        
        public static string ConvectionHeatTransferCoefficient {
            get {
                return ResourceManager.GetString("ConvectionHeatTransferCoefficient", resourceCulture);
            }
        }
        
        public static string ConvectionMoistureTransferCoefficient {
            get {
                return ResourceManager.GetString("ConvectionMoistureTransferCoefficient", resourceCulture);
            }
        }
        
        public static string CoordinateOfPoint {
            get {
                return ResourceManager.GetString("CoordinateOfPoint", resourceCulture);
            }
        }
        
        public static string CoordinateSystem {
            get {
                return ResourceManager.GetString("CoordinateSystem", resourceCulture);
            }
        }
        
        public static string CoordinateUnits {
            get {
                return ResourceManager.GetString("CoordinateUnits", resourceCulture);
            }
        }
        
        public static string CopyDeformationE {
            get {
                return ResourceManager.GetString("CopyDeformationE", resourceCulture);
            }
        }
        
        public static string CopyDeformationOnceE {
            get {
                return ResourceManager.GetString("CopyDeformationOnceE", resourceCulture);
            }
        }
        
        public static string CopyNoDeformationE {
            get {
                return ResourceManager.GetString("CopyNoDeformationE", resourceCulture);
            }
        }
        
        public static string CorrosionE {
            get {
                return ResourceManager.GetString("CorrosionE", resourceCulture);
            }
        }
        
        public static string CorrosionParameter {
            get {
                return ResourceManager.GetString("CorrosionParameter", resourceCulture);
            }
        }
        
        public static string CrackWidthE {
            get {
                return ResourceManager.GetString("CrackWidthE", resourceCulture);
            }
        }
        
        public static string CrankNicholsonE {
            get {
                return ResourceManager.GetString("CrankNicholsonE", resourceCulture);
            }
        }
        
        public static string Creep {
            get {
                return ResourceManager.GetString("Creep", resourceCulture);
            }
        }
        
        public static string CreepSettingsHdr {
            get {
                return ResourceManager.GetString("CreepSettingsHdr", resourceCulture);
            }
        }
        
        public static string CrisfieldE {
            get {
                return ResourceManager.GetString("CrisfieldE", resourceCulture);
            }
        }
        
        public static string CS {
            get {
                return ResourceManager.GetString("CS", resourceCulture);
            }
        }
        
        public static string CurrentE {
            get {
                return ResourceManager.GetString("CurrentE", resourceCulture);
            }
        }
        
        public static string CurrentPsiValuesE {
            get {
                return ResourceManager.GetString("CurrentPsiValuesE", resourceCulture);
            }
        }
        
        public static string CurveConditionCreate {
            get {
                return ResourceManager.GetString("CurveConditionCreate", resourceCulture);
            }
        }
        
        public static string CurveE {
            get {
                return ResourceManager.GetString("CurveE", resourceCulture);
            }
        }
        
        public static string CurveMonitorCreate {
            get {
                return ResourceManager.GetString("CurveMonitorCreate", resourceCulture);
            }
        }
        
        public static string CyclesInSubsteps {
            get {
                return ResourceManager.GetString("CyclesInSubsteps", resourceCulture);
            }
        }
        
        public static string Damping {
            get {
                return ResourceManager.GetString("Damping", resourceCulture);
            }
        }
        
        public static string DampingByCoeff {
            get {
                return ResourceManager.GetString("DampingByCoeff", resourceCulture);
            }
        }
        
        public static string DampingByRegression {
            get {
                return ResourceManager.GetString("DampingByRegression", resourceCulture);
            }
        }
        
        public static string DampingMassCoeff {
            get {
                return ResourceManager.GetString("DampingMassCoeff", resourceCulture);
            }
        }
        
        public static string DampingStiffnessCoeff {
            get {
                return ResourceManager.GetString("DampingStiffnessCoeff", resourceCulture);
            }
        }
        
        public static string DeadLoadE {
            get {
                return ResourceManager.GetString("DeadLoadE", resourceCulture);
            }
        }
        
        public static string DefaultE {
            get {
                return ResourceManager.GetString("DefaultE", resourceCulture);
            }
        }
        
        public static string DefineInsulatingLayers {
            get {
                return ResourceManager.GetString("DefineInsulatingLayers", resourceCulture);
            }
        }
        
        public static string DegreeOfHydrationE {
            get {
                return ResourceManager.GetString("DegreeOfHydrationE", resourceCulture);
            }
        }
        
        public static string DeleteE {
            get {
                return ResourceManager.GetString("DeleteE", resourceCulture);
            }
        }
        
        public static string DeleteFC {
            get {
                return ResourceManager.GetString("DeleteFC", resourceCulture);
            }
        }
        
        public static string DeleteOldResultsAtAnalysisStart {
            get {
                return ResourceManager.GetString("DeleteOldResultsAtAnalysisStart", resourceCulture);
            }
        }
        
        public static string DifferentEndTime {
            get {
                return ResourceManager.GetString("DifferentEndTime", resourceCulture);
            }
        }
        
        public static string DifferentStartTime {
            get {
                return ResourceManager.GetString("DifferentStartTime", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string DirectionX {
            get {
                return ResourceManager.GetString("DirectionX", resourceCulture);
            }
        }
        
        public static string DirectionY {
            get {
                return ResourceManager.GetString("DirectionY", resourceCulture);
            }
        }
        
        public static string DirectionZ {
            get {
                return ResourceManager.GetString("DirectionZ", resourceCulture);
            }
        }
        
        public static string DirichletHumidity {
            get {
                return ResourceManager.GetString("DirichletHumidity", resourceCulture);
            }
        }
        
        public static string DirichletHumidityE {
            get {
                return ResourceManager.GetString("DirichletHumidityE", resourceCulture);
            }
        }
        
        public static string DirichletTemperature {
            get {
                return ResourceManager.GetString("DirichletTemperature", resourceCulture);
            }
        }
        
        public static string DirichletTemperatureE {
            get {
                return ResourceManager.GetString("DirichletTemperatureE", resourceCulture);
            }
        }
        
        public static string DisplacementE {
            get {
                return ResourceManager.GetString("DisplacementE", resourceCulture);
            }
        }
        
        public static string DisplacementError {
            get {
                return ResourceManager.GetString("DisplacementError", resourceCulture);
            }
        }
        
        public static string DisplacementErrorFactor {
            get {
                return ResourceManager.GetString("DisplacementErrorFactor", resourceCulture);
            }
        }
        
        public static string DisplacementsE {
            get {
                return ResourceManager.GetString("DisplacementsE", resourceCulture);
            }
        }
        
        public static string DisplacementX {
            get {
                return ResourceManager.GetString("DisplacementX", resourceCulture);
            }
        }
        
        public static string DisplacementY {
            get {
                return ResourceManager.GetString("DisplacementY", resourceCulture);
            }
        }
        
        public static string DisplacementZ {
            get {
                return ResourceManager.GetString("DisplacementZ", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string DistanceFromLine {
            get {
                return ResourceManager.GetString("DistanceFromLine", resourceCulture);
            }
        }
        
        public static string DistanceFromPlane {
            get {
                return ResourceManager.GetString("DistanceFromPlane", resourceCulture);
            }
        }
        
        public static string DistanceFromPoint {
            get {
                return ResourceManager.GetString("DistanceFromPoint", resourceCulture);
            }
        }
        
        public static string DoBeforeStep {
            get {
                return ResourceManager.GetString("DoBeforeStep", resourceCulture);
            }
        }
        
        public static string DoBeforeStepToolTip {
            get {
                return ResourceManager.GetString("DoBeforeStepToolTip", resourceCulture);
            }
        }
        
        public static string DrawEachIteration {
            get {
                return ResourceManager.GetString("DrawEachIteration", resourceCulture);
            }
        }
        
        public static string DRef {
            get {
                return ResourceManager.GetString("DRef", resourceCulture);
            }
        }
        
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string DxCorrDtSpalling {
            get {
                return ResourceManager.GetString("DxCorrDtSpalling", resourceCulture);
            }
        }
        
        public static string Dynamic {
            get {
                return ResourceManager.GetString("Dynamic", resourceCulture);
            }
        }
        
        public static string DynamicSettingsHdr {
            get {
                return ResourceManager.GetString("DynamicSettingsHdr", resourceCulture);
            }
        }
        
        public static string EachIterationE {
            get {
                return ResourceManager.GetString("EachIterationE", resourceCulture);
            }
        }
        
        public static string EachStepE {
            get {
                return ResourceManager.GetString("EachStepE", resourceCulture);
            }
        }
        
        public static string EarthquakeE {
            get {
                return ResourceManager.GetString("EarthquakeE", resourceCulture);
            }
        }
        
        public static string EditConditionCurveHdrFmt {
            get {
                return ResourceManager.GetString("EditConditionCurveHdrFmt", resourceCulture);
            }
        }
        
        public static string EditConditionPointHdrFmt {
            get {
                return ResourceManager.GetString("EditConditionPointHdrFmt", resourceCulture);
            }
        }
        
        public static string EditConditionReinforcementHdrFmt {
            get {
                return ResourceManager.GetString("EditConditionReinforcementHdrFmt", resourceCulture);
            }
        }
        
        public static string EditConditionSolidHdrFmt {
            get {
                return ResourceManager.GetString("EditConditionSolidHdrFmt", resourceCulture);
            }
        }
        
        public static string EditConditionSurfaceHdrFmt {
            get {
                return ResourceManager.GetString("EditConditionSurfaceHdrFmt", resourceCulture);
            }
        }
        
        public static string EditConstructionProcessHdrFmt {
            get {
                return ResourceManager.GetString("EditConstructionProcessHdrFmt", resourceCulture);
            }
        }
        
        public static string EditIntervalHdrFmt {
            get {
                return ResourceManager.GetString("EditIntervalHdrFmt", resourceCulture);
            }
        }
        
        public static string EditLoadCaseHdrFmt {
            get {
                return ResourceManager.GetString("EditLoadCaseHdrFmt", resourceCulture);
            }
        }
        
        public static string EditMonitorCurveHdrFmt {
            get {
                return ResourceManager.GetString("EditMonitorCurveHdrFmt", resourceCulture);
            }
        }
        
        public static string EditMonitorPointHdrFmt {
            get {
                return ResourceManager.GetString("EditMonitorPointHdrFmt", resourceCulture);
            }
        }
        
        public static string EditMonitorReinforcementHdrFmt {
            get {
                return ResourceManager.GetString("EditMonitorReinforcementHdrFmt", resourceCulture);
            }
        }
        
        public static string EditMonitorSolidHdrFmt {
            get {
                return ResourceManager.GetString("EditMonitorSolidHdrFmt", resourceCulture);
            }
        }
        
        public static string EditMonitorSurfaceHdrFmt {
            get {
                return ResourceManager.GetString("EditMonitorSurfaceHdrFmt", resourceCulture);
            }
        }
        
        public static string EditParametersHdrFmt {
            get {
                return ResourceManager.GetString("EditParametersHdrFmt", resourceCulture);
            }
        }
        
        public static string EditTaskHdrFmt {
            get {
                return ResourceManager.GetString("EditTaskHdrFmt", resourceCulture);
            }
        }
        
        public static string Eigenvalue {
            get {
                return ResourceManager.GetString("Eigenvalue", resourceCulture);
            }
        }
        
        public static string ElasticE {
            get {
                return ResourceManager.GetString("ElasticE", resourceCulture);
            }
        }
        
        public static string ElementsActivityE {
            get {
                return ResourceManager.GetString("ElementsActivityE", resourceCulture);
            }
        }
        
        public static string ElementTypes {
            get {
                return ResourceManager.GetString("ElementTypes", resourceCulture);
            }
        }
        
        public static string ElemTotalTemperatureE {
            get {
                return ResourceManager.GetString("ElemTotalTemperatureE", resourceCulture);
            }
        }
        
        public static string Emissivity {
            get {
                return ResourceManager.GetString("Emissivity", resourceCulture);
            }
        }
        
        public static string EndNodeE {
            get {
                return ResourceManager.GetString("EndNodeE", resourceCulture);
            }
        }
        
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        public static string EndToStartE {
            get {
                return ResourceManager.GetString("EndToStartE", resourceCulture);
            }
        }
        
        public static string EnergyError {
            get {
                return ResourceManager.GetString("EnergyError", resourceCulture);
            }
        }
        
        public static string EnergyErrorFactor {
            get {
                return ResourceManager.GetString("EnergyErrorFactor", resourceCulture);
            }
        }
        
        public static string EvaporationMoistureTransferCoefficient {
            get {
                return ResourceManager.GetString("EvaporationMoistureTransferCoefficient", resourceCulture);
            }
        }
        
        public static string ExplicitOrthogonalE {
            get {
                return ResourceManager.GetString("ExplicitOrthogonalE", resourceCulture);
            }
        }
        
        public static string ExtendAccuracyFactor {
            get {
                return ResourceManager.GetString("ExtendAccuracyFactor", resourceCulture);
            }
        }
        
        public static string ExternalForcesE {
            get {
                return ResourceManager.GetString("ExternalForcesE", resourceCulture);
            }
        }
        
        public static string FatigueApply {
            get {
                return ResourceManager.GetString("FatigueApply", resourceCulture);
            }
        }
        
        public static string FatigueCodLoadCoeff {
            get {
                return ResourceManager.GetString("FatigueCodLoadCoeff", resourceCulture);
            }
        }
        
        public static string FatigueInterval {
            get {
                return ResourceManager.GetString("FatigueInterval", resourceCulture);
            }
        }
        
        public static string FinalMultiplier {
            get {
                return ResourceManager.GetString("FinalMultiplier", resourceCulture);
            }
        }
        
        public static string FinalMultiplierAbbr {
            get {
                return ResourceManager.GetString("FinalMultiplierAbbr", resourceCulture);
            }
        }
        
        public static string FireBoundaryE {
            get {
                return ResourceManager.GetString("FireBoundaryE", resourceCulture);
            }
        }
        
        public static string FireCurveETKE {
            get {
                return ResourceManager.GetString("FireCurveETKE", resourceCulture);
            }
        }
        
        public static string FireE {
            get {
                return ResourceManager.GetString("FireE", resourceCulture);
            }
        }
        
        public static string FireType {
            get {
                return ResourceManager.GetString("FireType", resourceCulture);
            }
        }
        
        public static string FirstE {
            get {
                return ResourceManager.GetString("FirstE", resourceCulture);
            }
        }
        
        public static string FirstStep {
            get {
                return ResourceManager.GetString("FirstStep", resourceCulture);
            }
        }
        
        public static string Fixed1dBeamToSolidE {
            get {
                return ResourceManager.GetString("Fixed1dBeamToSolidE", resourceCulture);
            }
        }
        
        public static string Fixed2dShellToSolidE {
            get {
                return ResourceManager.GetString("Fixed2dShellToSolidE", resourceCulture);
            }
        }
        
        public static string FixedContactE {
            get {
                return ResourceManager.GetString("FixedContactE", resourceCulture);
            }
        }
        
        public static string FixedContacts {
            get {
                return ResourceManager.GetString("FixedContacts", resourceCulture);
            }
        }
        
        public static string FixRotationHorizontally {
            get {
                return ResourceManager.GetString("FixRotationHorizontally", resourceCulture);
            }
        }
        
        public static string FixRotationVertically {
            get {
                return ResourceManager.GetString("FixRotationVertically", resourceCulture);
            }
        }
        
        public static string Force {
            get {
                return ResourceManager.GetString("Force", resourceCulture);
            }
        }
        
        public static string ForcesE {
            get {
                return ResourceManager.GetString("ForcesE", resourceCulture);
            }
        }
        
        public static string ForcesForNATME {
            get {
                return ResourceManager.GetString("ForcesForNATME", resourceCulture);
            }
        }
        
        public static string ForceX {
            get {
                return ResourceManager.GetString("ForceX", resourceCulture);
            }
        }
        
        public static string ForceY {
            get {
                return ResourceManager.GetString("ForceY", resourceCulture);
            }
        }
        
        public static string ForceZ {
            get {
                return ResourceManager.GetString("ForceZ", resourceCulture);
            }
        }
        
        public static string FTCh {
            get {
                return ResourceManager.GetString("FTCh", resourceCulture);
            }
        }
        
        public static string FullNRE {
            get {
                return ResourceManager.GetString("FullNRE", resourceCulture);
            }
        }
        
        public static string Function {
            get {
                return ResourceManager.GetString("Function", resourceCulture);
            }
        }
        
        public static string FunctionDefinition {
            get {
                return ResourceManager.GetString("FunctionDefinition", resourceCulture);
            }
        }
        
        public static string FunctionForAccelerationX {
            get {
                return ResourceManager.GetString("FunctionForAccelerationX", resourceCulture);
            }
        }
        
        public static string FunctionForAccelerationY {
            get {
                return ResourceManager.GetString("FunctionForAccelerationY", resourceCulture);
            }
        }
        
        public static string FunctionForAccelerationZ {
            get {
                return ResourceManager.GetString("FunctionForAccelerationZ", resourceCulture);
            }
        }
        
        public static string FunctionForAirVelocity {
            get {
                return ResourceManager.GetString("FunctionForAirVelocity", resourceCulture);
            }
        }
        
        public static string FunctionForAmbienceTemperature {
            get {
                return ResourceManager.GetString("FunctionForAmbienceTemperature", resourceCulture);
            }
        }
        
        public static string FunctionForDirichletHumidity {
            get {
                return ResourceManager.GetString("FunctionForDirichletHumidity", resourceCulture);
            }
        }
        
        public static string FunctionForDirichletTemperature {
            get {
                return ResourceManager.GetString("FunctionForDirichletTemperature", resourceCulture);
            }
        }
        
        public static string FunctionForDisplacementX {
            get {
                return ResourceManager.GetString("FunctionForDisplacementX", resourceCulture);
            }
        }
        
        public static string FunctionForDisplacementY {
            get {
                return ResourceManager.GetString("FunctionForDisplacementY", resourceCulture);
            }
        }
        
        public static string FunctionForDisplacementZ {
            get {
                return ResourceManager.GetString("FunctionForDisplacementZ", resourceCulture);
            }
        }
        
        public static string FunctionForFireBoundary {
            get {
                return ResourceManager.GetString("FunctionForFireBoundary", resourceCulture);
            }
        }
        
        public static string FunctionForHumidity {
            get {
                return ResourceManager.GetString("FunctionForHumidity", resourceCulture);
            }
        }
        
        public static string FunctionForHumidityFlux {
            get {
                return ResourceManager.GetString("FunctionForHumidityFlux", resourceCulture);
            }
        }
        
        public static string FunctionForInternalTemperatureSource {
            get {
                return ResourceManager.GetString("FunctionForInternalTemperatureSource", resourceCulture);
            }
        }
        
        public static string FunctionForPrestressing {
            get {
                return ResourceManager.GetString("FunctionForPrestressing", resourceCulture);
            }
        }
        
        public static string FunctionForPrestressingByStrain {
            get {
                return ResourceManager.GetString("FunctionForPrestressingByStrain", resourceCulture);
            }
        }
        
        public static string FunctionForRotationX {
            get {
                return ResourceManager.GetString("FunctionForRotationX", resourceCulture);
            }
        }
        
        public static string FunctionForRotationY {
            get {
                return ResourceManager.GetString("FunctionForRotationY", resourceCulture);
            }
        }
        
        public static string FunctionForRotationZ {
            get {
                return ResourceManager.GetString("FunctionForRotationZ", resourceCulture);
            }
        }
        
        public static string FunctionForTemperatureFlux {
            get {
                return ResourceManager.GetString("FunctionForTemperatureFlux", resourceCulture);
            }
        }
        
        public static string FunctionForVelocityX {
            get {
                return ResourceManager.GetString("FunctionForVelocityX", resourceCulture);
            }
        }
        
        public static string FunctionForVelocityY {
            get {
                return ResourceManager.GetString("FunctionForVelocityY", resourceCulture);
            }
        }
        
        public static string FunctionForVelocityZ {
            get {
                return ResourceManager.GetString("FunctionForVelocityZ", resourceCulture);
            }
        }
        
        public static string FunctionFromMaterialE {
            get {
                return ResourceManager.GetString("FunctionFromMaterialE", resourceCulture);
            }
        }
        
        public static string FunctionId {
            get {
                return ResourceManager.GetString("FunctionId", resourceCulture);
            }
        }
        
        public static string FunctionIdAbbr {
            get {
                return ResourceManager.GetString("FunctionIdAbbr", resourceCulture);
            }
        }
        
        public static string Functions {
            get {
                return ResourceManager.GetString("Functions", resourceCulture);
            }
        }
        
        public static string GCode {
            get {
                return ResourceManager.GetString("GCode", resourceCulture);
            }
        }
        
        public static string GeneralE {
            get {
                return ResourceManager.GetString("GeneralE", resourceCulture);
            }
        }
        
        public static string GeneralHdr {
            get {
                return ResourceManager.GetString("GeneralHdr", resourceCulture);
            }
        }
        
        public static string GenerateConstraint {
            get {
                return ResourceManager.GetString("GenerateConstraint", resourceCulture);
            }
        }
        
        public static string GenerateCycles {
            get {
                return ResourceManager.GetString("GenerateCycles", resourceCulture);
            }
        }
        
        public static string GenericE {
            get {
                return ResourceManager.GetString("GenericE", resourceCulture);
            }
        }
        
        public static string GibbsPooleE {
            get {
                return ResourceManager.GetString("GibbsPooleE", resourceCulture);
            }
        }
        
        public static string GlobalConstantE {
            get {
                return ResourceManager.GetString("GlobalConstantE", resourceCulture);
            }
        }
        
        public static string GlobalE {
            get {
                return ResourceManager.GetString("GlobalE", resourceCulture);
            }
        }
        
        public static string GlobalLinearE {
            get {
                return ResourceManager.GetString("GlobalLinearE", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesCurveMessage {
            get {
                return ResourceManager.GetString("GlobalShellNodesCurveMessage", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesE {
            get {
                return ResourceManager.GetString("GlobalShellNodesE", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesPointMessage {
            get {
                return ResourceManager.GetString("GlobalShellNodesPointMessage", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesSurfaceMessage {
            get {
                return ResourceManager.GetString("GlobalShellNodesSurfaceMessage", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesText {
            get {
                return ResourceManager.GetString("GlobalShellNodesText", resourceCulture);
            }
        }
        
        public static string GlobalShellNodesTitle {
            get {
                return ResourceManager.GetString("GlobalShellNodesTitle", resourceCulture);
            }
        }
        
        public static string HeatEvaporation {
            get {
                return ResourceManager.GetString("HeatEvaporation", resourceCulture);
            }
        }
        
        public static string HeatFluxE {
            get {
                return ResourceManager.GetString("HeatFluxE", resourceCulture);
            }
        }
        
        public static string HeatTransfer {
            get {
                return ResourceManager.GetString("HeatTransfer", resourceCulture);
            }
        }
        
        public static string HilberHughesTaylorE {
            get {
                return ResourceManager.GetString("HilberHughesTaylorE", resourceCulture);
            }
        }
        
        public static string HorizontalAxis {
            get {
                return ResourceManager.GetString("HorizontalAxis", resourceCulture);
            }
        }
        
        public static string Humidity {
            get {
                return ResourceManager.GetString("Humidity", resourceCulture);
            }
        }
        
        public static string HumidityE {
            get {
                return ResourceManager.GetString("HumidityE", resourceCulture);
            }
        }
        
        public static string HumidityError {
            get {
                return ResourceManager.GetString("HumidityError", resourceCulture);
            }
        }
        
        public static string HumidityErrorAbsolute {
            get {
                return ResourceManager.GetString("HumidityErrorAbsolute", resourceCulture);
            }
        }
        
        public static string HumidityErrorFactor {
            get {
                return ResourceManager.GetString("HumidityErrorFactor", resourceCulture);
            }
        }
        
        public static string HumidityErrorFactorAbsolute {
            get {
                return ResourceManager.GetString("HumidityErrorFactorAbsolute", resourceCulture);
            }
        }
        
        public static string HumidityIncrement {
            get {
                return ResourceManager.GetString("HumidityIncrement", resourceCulture);
            }
        }
        
        public static string ILCTaskIntLC {
            get {
                return ResourceManager.GetString("ILCTaskIntLC", resourceCulture);
            }
        }
        
        public static string ImmediateUpdateCorrosion {
            get {
                return ResourceManager.GetString("ImmediateUpdateCorrosion", resourceCulture);
            }
        }
        
        public static string ImportTemperatureE {
            get {
                return ResourceManager.GetString("ImportTemperatureE", resourceCulture);
            }
        }
        
        public static string InactivateE {
            get {
                return ResourceManager.GetString("InactivateE", resourceCulture);
            }
        }
        
        public static string InclinedLineE {
            get {
                return ResourceManager.GetString("InclinedLineE", resourceCulture);
            }
        }
        
        public static string InclinedPlaneE {
            get {
                return ResourceManager.GetString("InclinedPlaneE", resourceCulture);
            }
        }
        
        public static string IncrementalE {
            get {
                return ResourceManager.GetString("IncrementalE", resourceCulture);
            }
        }
        
        public static string InitialAccelerationE {
            get {
                return ResourceManager.GetString("InitialAccelerationE", resourceCulture);
            }
        }
        
        public static string InitialAccelerationX {
            get {
                return ResourceManager.GetString("InitialAccelerationX", resourceCulture);
            }
        }
        
        public static string InitialAccelerationY {
            get {
                return ResourceManager.GetString("InitialAccelerationY", resourceCulture);
            }
        }
        
        public static string InitialAccelerationZ {
            get {
                return ResourceManager.GetString("InitialAccelerationZ", resourceCulture);
            }
        }
        
        public static string InitialConditionE {
            get {
                return ResourceManager.GetString("InitialConditionE", resourceCulture);
            }
        }
        
        public static string InitialGapLoadE {
            get {
                return ResourceManager.GetString("InitialGapLoadE", resourceCulture);
            }
        }
        
        public static string InitialHumidity {
            get {
                return ResourceManager.GetString("InitialHumidity", resourceCulture);
            }
        }
        
        public static string InitialHumidityE {
            get {
                return ResourceManager.GetString("InitialHumidityE", resourceCulture);
            }
        }
        
        public static string InitialStepNumber {
            get {
                return ResourceManager.GetString("InitialStepNumber", resourceCulture);
            }
        }
        
        public static string InitialStrainE {
            get {
                return ResourceManager.GetString("InitialStrainE", resourceCulture);
            }
        }
        
        public static string InitialStrainX {
            get {
                return ResourceManager.GetString("InitialStrainX", resourceCulture);
            }
        }
        
        public static string InitialStrainY {
            get {
                return ResourceManager.GetString("InitialStrainY", resourceCulture);
            }
        }
        
        public static string InitialStrainZ {
            get {
                return ResourceManager.GetString("InitialStrainZ", resourceCulture);
            }
        }
        
        public static string InitialStressE {
            get {
                return ResourceManager.GetString("InitialStressE", resourceCulture);
            }
        }
        
        public static string InitialStressX {
            get {
                return ResourceManager.GetString("InitialStressX", resourceCulture);
            }
        }
        
        public static string InitialStressY {
            get {
                return ResourceManager.GetString("InitialStressY", resourceCulture);
            }
        }
        
        public static string InitialStressZ {
            get {
                return ResourceManager.GetString("InitialStressZ", resourceCulture);
            }
        }
        
        public static string InitialTemperature {
            get {
                return ResourceManager.GetString("InitialTemperature", resourceCulture);
            }
        }
        
        public static string InitialTemperatureE {
            get {
                return ResourceManager.GetString("InitialTemperatureE", resourceCulture);
            }
        }
        
        public static string InitialVelocityE {
            get {
                return ResourceManager.GetString("InitialVelocityE", resourceCulture);
            }
        }
        
        public static string InitialVelocityX {
            get {
                return ResourceManager.GetString("InitialVelocityX", resourceCulture);
            }
        }
        
        public static string InitialVelocityY {
            get {
                return ResourceManager.GetString("InitialVelocityY", resourceCulture);
            }
        }
        
        public static string InitialVelocityZ {
            get {
                return ResourceManager.GetString("InitialVelocityZ", resourceCulture);
            }
        }
        
        public static string InpDirectoryName {
            get {
                return ResourceManager.GetString("InpDirectoryName", resourceCulture);
            }
        }
        
        public static string InpFileName {
            get {
                return ResourceManager.GetString("InpFileName", resourceCulture);
            }
        }
        
        public static string InpPreview {
            get {
                return ResourceManager.GetString("InpPreview", resourceCulture);
            }
        }
        
        public static string InpPreviewOutputCmd {
            get {
                return ResourceManager.GetString("InpPreviewOutputCmd", resourceCulture);
            }
        }
        
        public static string InpPreviewOutputHdr {
            get {
                return ResourceManager.GetString("InpPreviewOutputHdr", resourceCulture);
            }
        }
        
        public static string InpRun {
            get {
                return ResourceManager.GetString("InpRun", resourceCulture);
            }
        }
        
        public static string InpSaveAs {
            get {
                return ResourceManager.GetString("InpSaveAs", resourceCulture);
            }
        }
        
        public static string InsideBox {
            get {
                return ResourceManager.GetString("InsideBox", resourceCulture);
            }
        }
        
        public static string InsideLineSegment {
            get {
                return ResourceManager.GetString("InsideLineSegment", resourceCulture);
            }
        }
        
        public static string InsideQuad {
            get {
                return ResourceManager.GetString("InsideQuad", resourceCulture);
            }
        }
        
        public static string IntegrationTime {
            get {
                return ResourceManager.GetString("IntegrationTime", resourceCulture);
            }
        }
        
        public static string InterfaceDisplacementE {
            get {
                return ResourceManager.GetString("InterfaceDisplacementE", resourceCulture);
            }
        }
        
        public static string InterfaceStressE {
            get {
                return ResourceManager.GetString("InterfaceStressE", resourceCulture);
            }
        }
        
        public static string InternalForcesE {
            get {
                return ResourceManager.GetString("InternalForcesE", resourceCulture);
            }
        }
        
        public static string InternalTemperatureSource {
            get {
                return ResourceManager.GetString("InternalTemperatureSource", resourceCulture);
            }
        }
        
        public static string InternalTemperatureSourceE {
            get {
                return ResourceManager.GetString("InternalTemperatureSourceE", resourceCulture);
            }
        }
        
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval", resourceCulture);
            }
        }
        
        public static string IntervalBeginningE {
            get {
                return ResourceManager.GetString("IntervalBeginningE", resourceCulture);
            }
        }
        
        public static string IntervalCreate {
            get {
                return ResourceManager.GetString("IntervalCreate", resourceCulture);
            }
        }
        
        public static string IntervalDeleteCmd {
            get {
                return ResourceManager.GetString("IntervalDeleteCmd", resourceCulture);
            }
        }
        
        public static string IntervalDialogCmd {
            get {
                return ResourceManager.GetString("IntervalDialogCmd", resourceCulture);
            }
        }
        
        public static string IntervalEdit {
            get {
                return ResourceManager.GetString("IntervalEdit", resourceCulture);
            }
        }
        
        public static string IntervalLength {
            get {
                return ResourceManager.GetString("IntervalLength", resourceCulture);
            }
        }
        
        public static string IntervalLoadCases {
            get {
                return ResourceManager.GetString("IntervalLoadCases", resourceCulture);
            }
        }
        
        public static string IntervalMultiplier {
            get {
                return ResourceManager.GetString("IntervalMultiplier", resourceCulture);
            }
        }
        
        public static string IntervalMultiplierAbbr {
            get {
                return ResourceManager.GetString("IntervalMultiplierAbbr", resourceCulture);
            }
        }
        
        public static string IntervalNewCmd {
            get {
                return ResourceManager.GetString("IntervalNewCmd", resourceCulture);
            }
        }
        
        public static string IntervalParameters {
            get {
                return ResourceManager.GetString("IntervalParameters", resourceCulture);
            }
        }
        
        public static string Intervals {
            get {
                return ResourceManager.GetString("Intervals", resourceCulture);
            }
        }
        
        public static string IntervalSteps {
            get {
                return ResourceManager.GetString("IntervalSteps", resourceCulture);
            }
        }
        
        public static string IntervalUpdateCmd {
            get {
                return ResourceManager.GetString("IntervalUpdateCmd", resourceCulture);
            }
        }
        
        public static string IpE {
            get {
                return ResourceManager.GetString("IpE", resourceCulture);
            }
        }
        
        public static string IterationLimit {
            get {
                return ResourceManager.GetString("IterationLimit", resourceCulture);
            }
        }
        
        public static string IterationProcess {
            get {
                return ResourceManager.GetString("IterationProcess", resourceCulture);
            }
        }
        
        public static string KCO2 {
            get {
                return ResourceManager.GetString("KCO2", resourceCulture);
            }
        }
        
        public static string KeepE {
            get {
                return ResourceManager.GetString("KeepE", resourceCulture);
            }
        }
        
        public static string LCFunction {
            get {
                return ResourceManager.GetString("LCFunction", resourceCulture);
            }
        }
        
        public static string LeftMiddleE {
            get {
                return ResourceManager.GetString("LeftMiddleE", resourceCulture);
            }
        }
        
        public static string LeftRightE {
            get {
                return ResourceManager.GetString("LeftRightE", resourceCulture);
            }
        }
        
        public static string LimitOfIterations {
            get {
                return ResourceManager.GetString("LimitOfIterations", resourceCulture);
            }
        }
        
        public static string Linear {
            get {
                return ResourceManager.GetString("Linear", resourceCulture);
            }
        }
        
        public static string LinearArray {
            get {
                return ResourceManager.GetString("LinearArray", resourceCulture);
            }
        }
        
        public static string LinearArrayX {
            get {
                return ResourceManager.GetString("LinearArrayX", resourceCulture);
            }
        }
        
        public static string LinearArrayY {
            get {
                return ResourceManager.GetString("LinearArrayY", resourceCulture);
            }
        }
        
        public static string LinearArrayZ {
            get {
                return ResourceManager.GetString("LinearArrayZ", resourceCulture);
            }
        }
        
        public static string LinearE {
            get {
                return ResourceManager.GetString("LinearE", resourceCulture);
            }
        }
        
        public static string LinearSolver {
            get {
                return ResourceManager.GetString("LinearSolver", resourceCulture);
            }
        }
        
        public static string LineSearchHdr {
            get {
                return ResourceManager.GetString("LineSearchHdr", resourceCulture);
            }
        }
        
        public static string LineVector {
            get {
                return ResourceManager.GetString("LineVector", resourceCulture);
            }
        }
        
        public static string LiveLoadE {
            get {
                return ResourceManager.GetString("LiveLoadE", resourceCulture);
            }
        }
        
        public static string LoadCase {
            get {
                return ResourceManager.GetString("LoadCase", resourceCulture);
            }
        }
        
        public static string LoadCaseCreate {
            get {
                return ResourceManager.GetString("LoadCaseCreate", resourceCulture);
            }
        }
        
        public static string LoadCaseDeleteCmd {
            get {
                return ResourceManager.GetString("LoadCaseDeleteCmd", resourceCulture);
            }
        }
        
        public static string LoadCaseDialogCmd {
            get {
                return ResourceManager.GetString("LoadCaseDialogCmd", resourceCulture);
            }
        }
        
        public static string LoadCaseEdit {
            get {
                return ResourceManager.GetString("LoadCaseEdit", resourceCulture);
            }
        }
        
        public static string LoadCaseMultiplier {
            get {
                return ResourceManager.GetString("LoadCaseMultiplier", resourceCulture);
            }
        }
        
        public static string LoadCaseMultiplierAbbr {
            get {
                return ResourceManager.GetString("LoadCaseMultiplierAbbr", resourceCulture);
            }
        }
        
        public static string LoadCaseNewCmd {
            get {
                return ResourceManager.GetString("LoadCaseNewCmd", resourceCulture);
            }
        }
        
        public static string LoadCases {
            get {
                return ResourceManager.GetString("LoadCases", resourceCulture);
            }
        }
        
        public static string LoadCaseUpdateCmd {
            get {
                return ResourceManager.GetString("LoadCaseUpdateCmd", resourceCulture);
            }
        }
        
        public static string LoadCategory {
            get {
                return ResourceManager.GetString("LoadCategory", resourceCulture);
            }
        }
        
        public static string LoadCategoryMultiplier {
            get {
                return ResourceManager.GetString("LoadCategoryMultiplier", resourceCulture);
            }
        }
        
        public static string LoadCategoryMultiplierAbbr {
            get {
                return ResourceManager.GetString("LoadCategoryMultiplierAbbr", resourceCulture);
            }
        }
        
        public static string LoadDisplacementRatio {
            get {
                return ResourceManager.GetString("LoadDisplacementRatio", resourceCulture);
            }
        }
        
        public static string LoadDisplacementRatioAdjustmentMethod {
            get {
                return ResourceManager.GetString("LoadDisplacementRatioAdjustmentMethod", resourceCulture);
            }
        }
        
        public static string LoadForceE {
            get {
                return ResourceManager.GetString("LoadForceE", resourceCulture);
            }
        }
        
        public static string LoadForceUniversallyE {
            get {
                return ResourceManager.GetString("LoadForceUniversallyE", resourceCulture);
            }
        }
        
        public static string LoadingHistoryHdr {
            get {
                return ResourceManager.GetString("LoadingHistoryHdr", resourceCulture);
            }
        }
        
        public static string LoadMomentE {
            get {
                return ResourceManager.GetString("LoadMomentE", resourceCulture);
            }
        }
        
        public static string LoadType {
            get {
                return ResourceManager.GetString("LoadType", resourceCulture);
            }
        }
        
        public static string LocalConstantE {
            get {
                return ResourceManager.GetString("LocalConstantE", resourceCulture);
            }
        }
        
        public static string LocalE {
            get {
                return ResourceManager.GetString("LocalE", resourceCulture);
            }
        }
        
        public static string LocalLinearE {
            get {
                return ResourceManager.GetString("LocalLinearE", resourceCulture);
            }
        }
        
        public static string LumpedMassE {
            get {
                return ResourceManager.GetString("LumpedMassE", resourceCulture);
            }
        }
        
        public static string LumpedMassX {
            get {
                return ResourceManager.GetString("LumpedMassX", resourceCulture);
            }
        }
        
        public static string LumpedMassY {
            get {
                return ResourceManager.GetString("LumpedMassY", resourceCulture);
            }
        }
        
        public static string LumpedMassZ {
            get {
                return ResourceManager.GetString("LumpedMassZ", resourceCulture);
            }
        }
        
        public static string MassAccelerationE {
            get {
                return ResourceManager.GetString("MassAccelerationE", resourceCulture);
            }
        }
        
        public static string MasterE {
            get {
                return ResourceManager.GetString("MasterE", resourceCulture);
            }
        }
        
        public static string MaterialAge {
            get {
                return ResourceManager.GetString("MaterialAge", resourceCulture);
            }
        }
        
        public static string MaterialIdParameter {
            get {
                return ResourceManager.GetString("MaterialIdParameter", resourceCulture);
            }
        }
        
        public static string MathOperation {
            get {
                return ResourceManager.GetString("MathOperation", resourceCulture);
            }
        }
        
        public static string MaxCorrDt {
            get {
                return ResourceManager.GetString("MaxCorrDt", resourceCulture);
            }
        }
        
        public static string MaxEigenvalError {
            get {
                return ResourceManager.GetString("MaxEigenvalError", resourceCulture);
            }
        }
        
        public static string MaximumE {
            get {
                return ResourceManager.GetString("MaximumE", resourceCulture);
            }
        }
        
        public static string MaximumEta {
            get {
                return ResourceManager.GetString("MaximumEta", resourceCulture);
            }
        }
        
        public static string MaxNumberJacobiIterations {
            get {
                return ResourceManager.GetString("MaxNumberJacobiIterations", resourceCulture);
            }
        }
        
        public static string MaxNumberSubspaceIterations {
            get {
                return ResourceManager.GetString("MaxNumberSubspaceIterations", resourceCulture);
            }
        }
        
        public static string MaxReinfDepth {
            get {
                return ResourceManager.GetString("MaxReinfDepth", resourceCulture);
            }
        }
        
        public static string MCoeff {
            get {
                return ResourceManager.GetString("MCoeff", resourceCulture);
            }
        }
        
        public static string Method {
            get {
                return ResourceManager.GetString("Method", resourceCulture);
            }
        }
        
        public static string MiddleRightE {
            get {
                return ResourceManager.GetString("MiddleRightE", resourceCulture);
            }
        }
        
        public static string MiddleTopE {
            get {
                return ResourceManager.GetString("MiddleTopE", resourceCulture);
            }
        }
        
        public static string MinimumE {
            get {
                return ResourceManager.GetString("MinimumE", resourceCulture);
            }
        }
        
        public static string MinimumEta {
            get {
                return ResourceManager.GetString("MinimumEta", resourceCulture);
            }
        }
        
        public static string ModifiedHCE {
            get {
                return ResourceManager.GetString("ModifiedHCE", resourceCulture);
            }
        }
        
        public static string ModifiedNRE {
            get {
                return ResourceManager.GetString("ModifiedNRE", resourceCulture);
            }
        }
        
        public static string ModifiedWilsonE {
            get {
                return ResourceManager.GetString("ModifiedWilsonE", resourceCulture);
            }
        }
        
        public static string MoistureCemstone {
            get {
                return ResourceManager.GetString("MoistureCemstone", resourceCulture);
            }
        }
        
        public static string MoistureContent {
            get {
                return ResourceManager.GetString("MoistureContent", resourceCulture);
            }
        }
        
        public static string MoistureConvection {
            get {
                return ResourceManager.GetString("MoistureConvection", resourceCulture);
            }
        }
        
        public static string MoistureEvaporation {
            get {
                return ResourceManager.GetString("MoistureEvaporation", resourceCulture);
            }
        }
        
        public static string MoistureTemperatureBoundaryE {
            get {
                return ResourceManager.GetString("MoistureTemperatureBoundaryE", resourceCulture);
            }
        }
        
        public static string MoistureTransfer {
            get {
                return ResourceManager.GetString("MoistureTransfer", resourceCulture);
            }
        }
        
        public static string MomentsForNATME {
            get {
                return ResourceManager.GetString("MomentsForNATME", resourceCulture);
            }
        }
        
        public static string MomentX {
            get {
                return ResourceManager.GetString("MomentX", resourceCulture);
            }
        }
        
        public static string MomentY {
            get {
                return ResourceManager.GetString("MomentY", resourceCulture);
            }
        }
        
        public static string MomentZ {
            get {
                return ResourceManager.GetString("MomentZ", resourceCulture);
            }
        }
        
        public static string Monitor {
            get {
                return ResourceManager.GetString("Monitor", resourceCulture);
            }
        }
        
        public static string MonitorDeleteCmd {
            get {
                return ResourceManager.GetString("MonitorDeleteCmd", resourceCulture);
            }
        }
        
        public static string MonitorDialogCmd {
            get {
                return ResourceManager.GetString("MonitorDialogCmd", resourceCulture);
            }
        }
        
        public static string MonitorNewCmd {
            get {
                return ResourceManager.GetString("MonitorNewCmd", resourceCulture);
            }
        }
        
        public static string Monitors {
            get {
                return ResourceManager.GetString("Monitors", resourceCulture);
            }
        }
        
        public static string MonitorUpdateCmd {
            get {
                return ResourceManager.GetString("MonitorUpdateCmd", resourceCulture);
            }
        }
        
        public static string Multiplier {
            get {
                return ResourceManager.GetString("Multiplier", resourceCulture);
            }
        }
        
        public static string MultiplierDefinition {
            get {
                return ResourceManager.GetString("MultiplierDefinition", resourceCulture);
            }
        }
        
        public static string MultipliersForLoadCategories {
            get {
                return ResourceManager.GetString("MultipliersForLoadCategories", resourceCulture);
            }
        }
        
        public static string NATMSupportE {
            get {
                return ResourceManager.GetString("NATMSupportE", resourceCulture);
            }
        }
        
        public static string NATMSupportForcesE {
            get {
                return ResourceManager.GetString("NATMSupportForcesE", resourceCulture);
            }
        }
        
        public static string NearestElement {
            get {
                return ResourceManager.GetString("NearestElement", resourceCulture);
            }
        }
        
        public static string NearestElementType {
            get {
                return ResourceManager.GetString("NearestElementType", resourceCulture);
            }
        }
        
        public static string NearestNode {
            get {
                return ResourceManager.GetString("NearestNode", resourceCulture);
            }
        }
        
        public static string NegligibleSizeAbsolute {
            get {
                return ResourceManager.GetString("NegligibleSizeAbsolute", resourceCulture);
            }
        }
        
        public static string NegligibleSizeRelative {
            get {
                return ResourceManager.GetString("NegligibleSizeRelative", resourceCulture);
            }
        }
        
        public static string NegligibleSizeType {
            get {
                return ResourceManager.GetString("NegligibleSizeType", resourceCulture);
            }
        }
        
        public static string NeumannHumidityE {
            get {
                return ResourceManager.GetString("NeumannHumidityE", resourceCulture);
            }
        }
        
        public static string NeumannTemperatureE {
            get {
                return ResourceManager.GetString("NeumannTemperatureE", resourceCulture);
            }
        }
        
        public static string NewConditionCurveHdr {
            get {
                return ResourceManager.GetString("NewConditionCurveHdr", resourceCulture);
            }
        }
        
        public static string NewConditionPointHdr {
            get {
                return ResourceManager.GetString("NewConditionPointHdr", resourceCulture);
            }
        }
        
        public static string NewConditionReinforcementHdr {
            get {
                return ResourceManager.GetString("NewConditionReinforcementHdr", resourceCulture);
            }
        }
        
        public static string NewConditionSolidHdr {
            get {
                return ResourceManager.GetString("NewConditionSolidHdr", resourceCulture);
            }
        }
        
        public static string NewConditionSurfaceHdr {
            get {
                return ResourceManager.GetString("NewConditionSurfaceHdr", resourceCulture);
            }
        }
        
        public static string NewConstructionProcessHdr {
            get {
                return ResourceManager.GetString("NewConstructionProcessHdr", resourceCulture);
            }
        }
        
        public static string NewIntervalHdr {
            get {
                return ResourceManager.GetString("NewIntervalHdr", resourceCulture);
            }
        }
        
        public static string NewLoadCaseHdr {
            get {
                return ResourceManager.GetString("NewLoadCaseHdr", resourceCulture);
            }
        }
        
        public static string NewmarkE {
            get {
                return ResourceManager.GetString("NewmarkE", resourceCulture);
            }
        }
        
        public static string NewMonitorCurveHdr {
            get {
                return ResourceManager.GetString("NewMonitorCurveHdr", resourceCulture);
            }
        }
        
        public static string NewMonitorPointHdr {
            get {
                return ResourceManager.GetString("NewMonitorPointHdr", resourceCulture);
            }
        }
        
        public static string NewMonitorReinforcementHdr {
            get {
                return ResourceManager.GetString("NewMonitorReinforcementHdr", resourceCulture);
            }
        }
        
        public static string NewMonitorSolidHdr {
            get {
                return ResourceManager.GetString("NewMonitorSolidHdr", resourceCulture);
            }
        }
        
        public static string NewMonitorSurfaceHdr {
            get {
                return ResourceManager.GetString("NewMonitorSurfaceHdr", resourceCulture);
            }
        }
        
        public static string NewParametersHdr {
            get {
                return ResourceManager.GetString("NewParametersHdr", resourceCulture);
            }
        }
        
        public static string NewTaskHdr {
            get {
                return ResourceManager.GetString("NewTaskHdr", resourceCulture);
            }
        }
        
        public static string NewtonRaphsonE {
            get {
                return ResourceManager.GetString("NewtonRaphsonE", resourceCulture);
            }
        }
        
        public static string NodeE {
            get {
                return ResourceManager.GetString("NodeE", resourceCulture);
            }
        }
        
        public static string NoE {
            get {
                return ResourceManager.GetString("NoE", resourceCulture);
            }
        }
        
        public static string NominalHCE {
            get {
                return ResourceManager.GetString("NominalHCE", resourceCulture);
            }
        }
        
        public static string NoneE {
            get {
                return ResourceManager.GetString("NoneE", resourceCulture);
            }
        }
        
        public static string NormalizeEigenvectors {
            get {
                return ResourceManager.GetString("NormalizeEigenvectors", resourceCulture);
            }
        }
        
        public static string NormalOfLineE {
            get {
                return ResourceManager.GetString("NormalOfLineE", resourceCulture);
            }
        }
        
        public static string NormalOfSurfaceE {
            get {
                return ResourceManager.GetString("NormalOfSurfaceE", resourceCulture);
            }
        }
        
        public static string NormalUpdateE {
            get {
                return ResourceManager.GetString("NormalUpdateE", resourceCulture);
            }
        }
        
        public static string NormalVector {
            get {
                return ResourceManager.GetString("NormalVector", resourceCulture);
            }
        }
        
        public static string NthStepToSave {
            get {
                return ResourceManager.GetString("NthStepToSave", resourceCulture);
            }
        }
        
        public static string NumberOfEigenvalues {
            get {
                return ResourceManager.GetString("NumberOfEigenvalues", resourceCulture);
            }
        }
        
        public static string NumberOfFatigueCycles {
            get {
                return ResourceManager.GetString("NumberOfFatigueCycles", resourceCulture);
            }
        }
        
        public static string NumberOfIntervalsHumidity {
            get {
                return ResourceManager.GetString("NumberOfIntervalsHumidity", resourceCulture);
            }
        }
        
        public static string NumberOfIntervalsTemperature {
            get {
                return ResourceManager.GetString("NumberOfIntervalsTemperature", resourceCulture);
            }
        }
        
        public static string NumberOfSteps {
            get {
                return ResourceManager.GetString("NumberOfSteps", resourceCulture);
            }
        }
        
        public static string NumberProjectionVectors {
            get {
                return ResourceManager.GetString("NumberProjectionVectors", resourceCulture);
            }
        }
        
        public static string NumStepApply {
            get {
                return ResourceManager.GetString("NumStepApply", resourceCulture);
            }
        }
        
        public static string NumStepLoad {
            get {
                return ResourceManager.GetString("NumStepLoad", resourceCulture);
            }
        }
        
        public static string NumStepUnload {
            get {
                return ResourceManager.GetString("NumStepUnload", resourceCulture);
            }
        }
        
        public static string OnlyMoisture {
            get {
                return ResourceManager.GetString("OnlyMoisture", resourceCulture);
            }
        }
        
        public static string OnlyNearestNode {
            get {
                return ResourceManager.GetString("OnlyNearestNode", resourceCulture);
            }
        }
        
        public static string OnlyTemperature {
            get {
                return ResourceManager.GetString("OnlyTemperature", resourceCulture);
            }
        }
        
        public static string OptimalNumberOfIterations {
            get {
                return ResourceManager.GetString("OptimalNumberOfIterations", resourceCulture);
            }
        }
        
        public static string OptimizeBandWidth {
            get {
                return ResourceManager.GetString("OptimizeBandWidth", resourceCulture);
            }
        }
        
        public static string OthersHdr {
            get {
                return ResourceManager.GetString("OthersHdr", resourceCulture);
            }
        }
        
        public static string OutputDataType {
            get {
                return ResourceManager.GetString("OutputDataType", resourceCulture);
            }
        }
        
        public static string OutputDataTypeAbbr {
            get {
                return ResourceManager.GetString("OutputDataTypeAbbr", resourceCulture);
            }
        }
        
        public static string OutsideElement {
            get {
                return ResourceManager.GetString("OutsideElement", resourceCulture);
            }
        }
        
        public static string OverwriteProtocolFiles {
            get {
                return ResourceManager.GetString("OverwriteProtocolFiles", resourceCulture);
            }
        }
        
        public static string ParameterA1 {
            get {
                return ResourceManager.GetString("ParameterA1", resourceCulture);
            }
        }
        
        public static string ParameterA2 {
            get {
                return ResourceManager.GetString("ParameterA2", resourceCulture);
            }
        }
        
        public static string ParameterA3 {
            get {
                return ResourceManager.GetString("ParameterA3", resourceCulture);
            }
        }
        
        public static string ParameterAlpha {
            get {
                return ResourceManager.GetString("ParameterAlpha", resourceCulture);
            }
        }
        
        public static string ParameterB {
            get {
                return ResourceManager.GetString("ParameterB", resourceCulture);
            }
        }
        
        public static string ParameterBeta {
            get {
                return ResourceManager.GetString("ParameterBeta", resourceCulture);
            }
        }
        
        public static string ParameterGamma {
            get {
                return ResourceManager.GetString("ParameterGamma", resourceCulture);
            }
        }
        
        public static string ParameterTheta {
            get {
                return ResourceManager.GetString("ParameterTheta", resourceCulture);
            }
        }
        
        public static string PardisoRequiredAccuracy {
            get {
                return ResourceManager.GetString("PardisoRequiredAccuracy", resourceCulture);
            }
        }
        
        public static string PathToGeometryFile {
            get {
                return ResourceManager.GetString("PathToGeometryFile", resourceCulture);
            }
        }
        
        public static string PathToResultFile {
            get {
                return ResourceManager.GetString("PathToResultFile", resourceCulture);
            }
        }
        
        public static string PlasticStrainLbl {
            get {
                return ResourceManager.GetString("PlasticStrainLbl", resourceCulture);
            }
        }
        
        public static string PointA {
            get {
                return ResourceManager.GetString("PointA", resourceCulture);
            }
        }
        
        public static string PointB {
            get {
                return ResourceManager.GetString("PointB", resourceCulture);
            }
        }
        
        public static string PointConditionCreate {
            get {
                return ResourceManager.GetString("PointConditionCreate", resourceCulture);
            }
        }
        
        public static string PointE {
            get {
                return ResourceManager.GetString("PointE", resourceCulture);
            }
        }
        
        public static string PointMonitorCreate {
            get {
                return ResourceManager.GetString("PointMonitorCreate", resourceCulture);
            }
        }
        
        public static string PrescribedDeformationE {
            get {
                return ResourceManager.GetString("PrescribedDeformationE", resourceCulture);
            }
        }
        
        public static string Prestressing {
            get {
                return ResourceManager.GetString("Prestressing", resourceCulture);
            }
        }
        
        public static string PrestressingByStrain {
            get {
                return ResourceManager.GetString("PrestressingByStrain", resourceCulture);
            }
        }
        
        public static string PrestressingByStrainE {
            get {
                return ResourceManager.GetString("PrestressingByStrainE", resourceCulture);
            }
        }
        
        public static string PrestressingByStressE {
            get {
                return ResourceManager.GetString("PrestressingByStressE", resourceCulture);
            }
        }
        
        public static string PrestressingE {
            get {
                return ResourceManager.GetString("PrestressingE", resourceCulture);
            }
        }
        
        public static string PreviousE {
            get {
                return ResourceManager.GetString("PreviousE", resourceCulture);
            }
        }
        
        public static string PrincipalPlasticStrainE {
            get {
                return ResourceManager.GetString("PrincipalPlasticStrainE", resourceCulture);
            }
        }
        
        public static string PrincipalStrainE {
            get {
                return ResourceManager.GetString("PrincipalStrainE", resourceCulture);
            }
        }
        
        public static string PrincipalStressE {
            get {
                return ResourceManager.GetString("PrincipalStressE", resourceCulture);
            }
        }
        
        public static string ProjectionE {
            get {
                return ResourceManager.GetString("ProjectionE", resourceCulture);
            }
        }
        
        public static string Psi {
            get {
                return ResourceManager.GetString("Psi", resourceCulture);
            }
        }
        
        public static string Radius {
            get {
                return ResourceManager.GetString("Radius", resourceCulture);
            }
        }
        
        public static string RatioConstantE {
            get {
                return ResourceManager.GetString("RatioConstantE", resourceCulture);
            }
        }
        
        public static string RCorr {
            get {
                return ResourceManager.GetString("RCorr", resourceCulture);
            }
        }
        
        public static string ReactionsE {
            get {
                return ResourceManager.GetString("ReactionsE", resourceCulture);
            }
        }
        
        public static string ReduceStepLoadCoefficient {
            get {
                return ResourceManager.GetString("ReduceStepLoadCoefficient", resourceCulture);
            }
        }
        
        public static string ReinfCorr {
            get {
                return ResourceManager.GetString("ReinfCorr", resourceCulture);
            }
        }
        
        public static string ReinforcementConditionCreate {
            get {
                return ResourceManager.GetString("ReinforcementConditionCreate", resourceCulture);
            }
        }
        
        public static string ReinforcementE {
            get {
                return ResourceManager.GetString("ReinforcementE", resourceCulture);
            }
        }
        
        public static string ReinforcementMonitorCreate {
            get {
                return ResourceManager.GetString("ReinforcementMonitorCreate", resourceCulture);
            }
        }
        
        public static string ReinforcingTypeId {
            get {
                return ResourceManager.GetString("ReinforcingTypeId", resourceCulture);
            }
        }
        
        public static string RelativeE {
            get {
                return ResourceManager.GetString("RelativeE", resourceCulture);
            }
        }
        
        public static string RepeatNoConvergedStep {
            get {
                return ResourceManager.GetString("RepeatNoConvergedStep", resourceCulture);
            }
        }
        
        public static string ResetAndCalculateE {
            get {
                return ResourceManager.GetString("ResetAndCalculateE", resourceCulture);
            }
        }
        
        public static string ResetE {
            get {
                return ResourceManager.GetString("ResetE", resourceCulture);
            }
        }
        
        public static string ResiduaErrorAbsolute {
            get {
                return ResourceManager.GetString("ResiduaErrorAbsolute", resourceCulture);
            }
        }
        
        public static string ResidualError {
            get {
                return ResourceManager.GetString("ResidualError", resourceCulture);
            }
        }
        
        public static string ResidualErrorFactor {
            get {
                return ResourceManager.GetString("ResidualErrorFactor", resourceCulture);
            }
        }
        
        public static string ResidualErrorFactorAbsolute {
            get {
                return ResourceManager.GetString("ResidualErrorFactorAbsolute", resourceCulture);
            }
        }
        
        public static string RestartAnalysis {
            get {
                return ResourceManager.GetString("RestartAnalysis", resourceCulture);
            }
        }
        
        public static string RestartCalculationFromCalculatedStep {
            get {
                return ResourceManager.GetString("RestartCalculationFromCalculatedStep", resourceCulture);
            }
        }
        
        public static string RetardationTimesFrom {
            get {
                return ResourceManager.GetString("RetardationTimesFrom", resourceCulture);
            }
        }
        
        public static string RetardationTimesPerDecade {
            get {
                return ResourceManager.GetString("RetardationTimesPerDecade", resourceCulture);
            }
        }
        
        public static string RetardationTimesTo {
            get {
                return ResourceManager.GetString("RetardationTimesTo", resourceCulture);
            }
        }
        
        public static string RH {
            get {
                return ResourceManager.GetString("RH", resourceCulture);
            }
        }
        
        public static string RHAver {
            get {
                return ResourceManager.GetString("RHAver", resourceCulture);
            }
        }
        
        public static string RotationArms {
            get {
                return ResourceManager.GetString("RotationArms", resourceCulture);
            }
        }
        
        public static string RotationConstraintE {
            get {
                return ResourceManager.GetString("RotationConstraintE", resourceCulture);
            }
        }
        
        public static string RotationConstraintX {
            get {
                return ResourceManager.GetString("RotationConstraintX", resourceCulture);
            }
        }
        
        public static string RotationConstraintY {
            get {
                return ResourceManager.GetString("RotationConstraintY", resourceCulture);
            }
        }
        
        public static string RotationConstraintZ {
            get {
                return ResourceManager.GetString("RotationConstraintZ", resourceCulture);
            }
        }
        
        public static string RotationE {
            get {
                return ResourceManager.GetString("RotationE", resourceCulture);
            }
        }
        
        public static string RotationX {
            get {
                return ResourceManager.GetString("RotationX", resourceCulture);
            }
        }
        
        public static string RotationXLbl {
            get {
                return ResourceManager.GetString("RotationXLbl", resourceCulture);
            }
        }
        
        public static string RotationY {
            get {
                return ResourceManager.GetString("RotationY", resourceCulture);
            }
        }
        
        public static string RotationYLbl {
            get {
                return ResourceManager.GetString("RotationYLbl", resourceCulture);
            }
        }
        
        public static string RotationZ {
            get {
                return ResourceManager.GetString("RotationZ", resourceCulture);
            }
        }
        
        public static string RotationZLbl {
            get {
                return ResourceManager.GetString("RotationZLbl", resourceCulture);
            }
        }
        
        public static string SampleTimesPerDecade {
            get {
                return ResourceManager.GetString("SampleTimesPerDecade", resourceCulture);
            }
        }
        
        public static string SaveAllE {
            get {
                return ResourceManager.GetString("SaveAllE", resourceCulture);
            }
        }
        
        public static string SaveEachNthPlusLastOneE {
            get {
                return ResourceManager.GetString("SaveEachNthPlusLastOneE", resourceCulture);
            }
        }
        
        public static string SaveLastOneE {
            get {
                return ResourceManager.GetString("SaveLastOneE", resourceCulture);
            }
        }
        
        public static string SavingMode {
            get {
                return ResourceManager.GetString("SavingMode", resourceCulture);
            }
        }
        
        public static string ScaleConstantE {
            get {
                return ResourceManager.GetString("ScaleConstantE", resourceCulture);
            }
        }
        
        public static string SCMContent {
            get {
                return ResourceManager.GetString("SCMContent", resourceCulture);
            }
        }
        
        public static string SelectionName {
            get {
                return ResourceManager.GetString("SelectionName", resourceCulture);
            }
        }
        
        public static string SelectionNodesE {
            get {
                return ResourceManager.GetString("SelectionNodesE", resourceCulture);
            }
        }
        
        public static string Selections {
            get {
                return ResourceManager.GetString("Selections", resourceCulture);
            }
        }
        
        public static string SelectionType {
            get {
                return ResourceManager.GetString("SelectionType", resourceCulture);
            }
        }
        
        public static string SettingsFromCcsFile {
            get {
                return ResourceManager.GetString("SettingsFromCcsFile", resourceCulture);
            }
        }
        
        public static string SettingsHdr {
            get {
                return ResourceManager.GetString("SettingsHdr", resourceCulture);
            }
        }
        
        public static string SettlementE {
            get {
                return ResourceManager.GetString("SettlementE", resourceCulture);
            }
        }
        
        public static string ShellSolidContactE {
            get {
                return ResourceManager.GetString("ShellSolidContactE", resourceCulture);
            }
        }
        
        public static string ShiftEigenvalues {
            get {
                return ResourceManager.GetString("ShiftEigenvalues", resourceCulture);
            }
        }
        
        public static string ShowAllConditions {
            get {
                return ResourceManager.GetString("ShowAllConditions", resourceCulture);
            }
        }
        
        public static string ShowCurveConditions {
            get {
                return ResourceManager.GetString("ShowCurveConditions", resourceCulture);
            }
        }
        
        public static string ShowPointConditions {
            get {
                return ResourceManager.GetString("ShowPointConditions", resourceCulture);
            }
        }
        
        public static string ShowPoints {
            get {
                return ResourceManager.GetString("ShowPoints", resourceCulture);
            }
        }
        
        public static string ShowReinfConditions {
            get {
                return ResourceManager.GetString("ShowReinfConditions", resourceCulture);
            }
        }
        
        public static string ShowSolidConditions {
            get {
                return ResourceManager.GetString("ShowSolidConditions", resourceCulture);
            }
        }
        
        public static string ShowSurfaceConditions {
            get {
                return ResourceManager.GetString("ShowSurfaceConditions", resourceCulture);
            }
        }
        
        public static string ShrinkageE {
            get {
                return ResourceManager.GetString("ShrinkageE", resourceCulture);
            }
        }
        
        public static string SilentMode {
            get {
                return ResourceManager.GetString("SilentMode", resourceCulture);
            }
        }
        
        public static string SlaveE {
            get {
                return ResourceManager.GetString("SlaveE", resourceCulture);
            }
        }
        
        public static string SloanE {
            get {
                return ResourceManager.GetString("SloanE", resourceCulture);
            }
        }
        
        public static string SnowE {
            get {
                return ResourceManager.GetString("SnowE", resourceCulture);
            }
        }
        
        public static string SolidConditionCreate {
            get {
                return ResourceManager.GetString("SolidConditionCreate", resourceCulture);
            }
        }
        
        public static string SolidE {
            get {
                return ResourceManager.GetString("SolidE", resourceCulture);
            }
        }
        
        public static string SolidMonitorCreate {
            get {
                return ResourceManager.GetString("SolidMonitorCreate", resourceCulture);
            }
        }
        
        public static string SolutionMethod {
            get {
                return ResourceManager.GetString("SolutionMethod", resourceCulture);
            }
        }
        
        public static string SolutionMethodSubtype {
            get {
                return ResourceManager.GetString("SolutionMethodSubtype", resourceCulture);
            }
        }
        
        public static string SolutionParameters {
            get {
                return ResourceManager.GetString("SolutionParameters", resourceCulture);
            }
        }
        
        public static string SolutionParametersCreate {
            get {
                return ResourceManager.GetString("SolutionParametersCreate", resourceCulture);
            }
        }
        
        public static string SolutionParametersDeleteCmd {
            get {
                return ResourceManager.GetString("SolutionParametersDeleteCmd", resourceCulture);
            }
        }
        
        public static string SolutionParametersDialogCmd {
            get {
                return ResourceManager.GetString("SolutionParametersDialogCmd", resourceCulture);
            }
        }
        
        public static string SolutionParametersEdit {
            get {
                return ResourceManager.GetString("SolutionParametersEdit", resourceCulture);
            }
        }
        
        public static string SolutionParametersNewCmd {
            get {
                return ResourceManager.GetString("SolutionParametersNewCmd", resourceCulture);
            }
        }
        
        public static string SolutionParametersUpdateCmd {
            get {
                return ResourceManager.GetString("SolutionParametersUpdateCmd", resourceCulture);
            }
        }
        
        public static string SolverIterationLimit {
            get {
                return ResourceManager.GetString("SolverIterationLimit", resourceCulture);
            }
        }
        
        public static string SpecifyE {
            get {
                return ResourceManager.GetString("SpecifyE", resourceCulture);
            }
        }
        
        public static string SpringE {
            get {
                return ResourceManager.GetString("SpringE", resourceCulture);
            }
        }
        
        public static string SpringStrainE {
            get {
                return ResourceManager.GetString("SpringStrainE", resourceCulture);
            }
        }
        
        public static string SpringStressE {
            get {
                return ResourceManager.GetString("SpringStressE", resourceCulture);
            }
        }
        
        public static string StartExe {
            get {
                return ResourceManager.GetString("StartExe", resourceCulture);
            }
        }
        
        public static string StartNodeE {
            get {
                return ResourceManager.GetString("StartNodeE", resourceCulture);
            }
        }
        
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        public static string StartToEndE {
            get {
                return ResourceManager.GetString("StartToEndE", resourceCulture);
            }
        }
        
        public static string Static {
            get {
                return ResourceManager.GetString("Static", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string StepDuration {
            get {
                return ResourceManager.GetString("StepDuration", resourceCulture);
            }
        }
        
        public static string StepLength {
            get {
                return ResourceManager.GetString("StepLength", resourceCulture);
            }
        }
        
        public static string StepLengthAtNode {
            get {
                return ResourceManager.GetString("StepLengthAtNode", resourceCulture);
            }
        }
        
        public static string StepLengthOnceDirection {
            get {
                return ResourceManager.GetString("StepLengthOnceDirection", resourceCulture);
            }
        }
        
        public static string StepLengthOnceMultiplier {
            get {
                return ResourceManager.GetString("StepLengthOnceMultiplier", resourceCulture);
            }
        }
        
        public static string StepLengthOnceNode {
            get {
                return ResourceManager.GetString("StepLengthOnceNode", resourceCulture);
            }
        }
        
        public static string StepLoadReductionAllowance {
            get {
                return ResourceManager.GetString("StepLoadReductionAllowance", resourceCulture);
            }
        }
        
        public static string StepMultiplier {
            get {
                return ResourceManager.GetString("StepMultiplier", resourceCulture);
            }
        }
        
        public static string StepNumbersText {
            get {
                return ResourceManager.GetString("StepNumbersText", resourceCulture);
            }
        }
        
        public static string Steps {
            get {
                return ResourceManager.GetString("Steps", resourceCulture);
            }
        }
        
        public static string StiffnessMatrixUpdate {
            get {
                return ResourceManager.GetString("StiffnessMatrixUpdate", resourceCulture);
            }
        }
        
        public static string StiffnessType {
            get {
                return ResourceManager.GetString("StiffnessType", resourceCulture);
            }
        }
        
        public static string StoredStepForRestart {
            get {
                return ResourceManager.GetString("StoredStepForRestart", resourceCulture);
            }
        }
        
        public static string StrainE {
            get {
                return ResourceManager.GetString("StrainE", resourceCulture);
            }
        }
        
        public static string StrainLbl {
            get {
                return ResourceManager.GetString("StrainLbl", resourceCulture);
            }
        }
        
        public static string StrainR1E {
            get {
                return ResourceManager.GetString("StrainR1E", resourceCulture);
            }
        }
        
        public static string StrainR2E {
            get {
                return ResourceManager.GetString("StrainR2E", resourceCulture);
            }
        }
        
        public static string StrainR3E {
            get {
                return ResourceManager.GetString("StrainR3E", resourceCulture);
            }
        }
        
        public static string StrainR4E {
            get {
                return ResourceManager.GetString("StrainR4E", resourceCulture);
            }
        }
        
        public static string StrainS1E {
            get {
                return ResourceManager.GetString("StrainS1E", resourceCulture);
            }
        }
        
        public static string StrainS2E {
            get {
                return ResourceManager.GetString("StrainS2E", resourceCulture);
            }
        }
        
        public static string StrainS3E {
            get {
                return ResourceManager.GetString("StrainS3E", resourceCulture);
            }
        }
        
        public static string StrainS4E {
            get {
                return ResourceManager.GetString("StrainS4E", resourceCulture);
            }
        }
        
        public static string StressE {
            get {
                return ResourceManager.GetString("StressE", resourceCulture);
            }
        }
        
        public static string StressLbl {
            get {
                return ResourceManager.GetString("StressLbl", resourceCulture);
            }
        }
        
        public static string StressR1E {
            get {
                return ResourceManager.GetString("StressR1E", resourceCulture);
            }
        }
        
        public static string StressR2E {
            get {
                return ResourceManager.GetString("StressR2E", resourceCulture);
            }
        }
        
        public static string StressR3E {
            get {
                return ResourceManager.GetString("StressR3E", resourceCulture);
            }
        }
        
        public static string StressR4E {
            get {
                return ResourceManager.GetString("StressR4E", resourceCulture);
            }
        }
        
        public static string StressS1E {
            get {
                return ResourceManager.GetString("StressS1E", resourceCulture);
            }
        }
        
        public static string StressS2E {
            get {
                return ResourceManager.GetString("StressS2E", resourceCulture);
            }
        }
        
        public static string StressS3E {
            get {
                return ResourceManager.GetString("StressS3E", resourceCulture);
            }
        }
        
        public static string StressS4E {
            get {
                return ResourceManager.GetString("StressS4E", resourceCulture);
            }
        }
        
        public static string SturmSequence {
            get {
                return ResourceManager.GetString("SturmSequence", resourceCulture);
            }
        }
        
        public static string SubjectType {
            get {
                return ResourceManager.GetString("SubjectType", resourceCulture);
            }
        }
        
        public static string SubStepLength {
            get {
                return ResourceManager.GetString("SubStepLength", resourceCulture);
            }
        }
        
        public static string SummationE {
            get {
                return ResourceManager.GetString("SummationE", resourceCulture);
            }
        }
        
        public static string SupportsE {
            get {
                return ResourceManager.GetString("SupportsE", resourceCulture);
            }
        }
        
        public static string SurfaceConditionCreate {
            get {
                return ResourceManager.GetString("SurfaceConditionCreate", resourceCulture);
            }
        }
        
        public static string SurfaceE {
            get {
                return ResourceManager.GetString("SurfaceE", resourceCulture);
            }
        }
        
        public static string SurfaceMonitorCreate {
            get {
                return ResourceManager.GetString("SurfaceMonitorCreate", resourceCulture);
            }
        }
        
        public static string SurfaceNameIdentifier {
            get {
                return ResourceManager.GetString("SurfaceNameIdentifier", resourceCulture);
            }
        }
        
        public static string TangentialE {
            get {
                return ResourceManager.GetString("TangentialE", resourceCulture);
            }
        }
        
        public static string TangentOfSurfaceE {
            get {
                return ResourceManager.GetString("TangentOfSurfaceE", resourceCulture);
            }
        }
        
        public static string Task {
            get {
                return ResourceManager.GetString("Task", resourceCulture);
            }
        }
        
        public static string TaskCreate {
            get {
                return ResourceManager.GetString("TaskCreate", resourceCulture);
            }
        }
        
        public static string TaskDeleteCmd {
            get {
                return ResourceManager.GetString("TaskDeleteCmd", resourceCulture);
            }
        }
        
        public static string TaskDialogCmd {
            get {
                return ResourceManager.GetString("TaskDialogCmd", resourceCulture);
            }
        }
        
        public static string TaskEdit {
            get {
                return ResourceManager.GetString("TaskEdit", resourceCulture);
            }
        }
        
        public static string TaskIntervals {
            get {
                return ResourceManager.GetString("TaskIntervals", resourceCulture);
            }
        }
        
        public static string TaskNewCmd {
            get {
                return ResourceManager.GetString("TaskNewCmd", resourceCulture);
            }
        }
        
        public static string Tasks {
            get {
                return ResourceManager.GetString("Tasks", resourceCulture);
            }
        }
        
        public static string TaskUpdateCmd {
            get {
                return ResourceManager.GetString("TaskUpdateCmd", resourceCulture);
            }
        }
        
        public static string TAverOffset {
            get {
                return ResourceManager.GetString("TAverOffset", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string TemperatureAndMoisture {
            get {
                return ResourceManager.GetString("TemperatureAndMoisture", resourceCulture);
            }
        }
        
        public static string TemperatureBoundaryE {
            get {
                return ResourceManager.GetString("TemperatureBoundaryE", resourceCulture);
            }
        }
        
        public static string TemperatureE {
            get {
                return ResourceManager.GetString("TemperatureE", resourceCulture);
            }
        }
        
        public static string TemperatureError {
            get {
                return ResourceManager.GetString("TemperatureError", resourceCulture);
            }
        }
        
        public static string TemperatureErrorAbsolute {
            get {
                return ResourceManager.GetString("TemperatureErrorAbsolute", resourceCulture);
            }
        }
        
        public static string TemperatureErrorFactor {
            get {
                return ResourceManager.GetString("TemperatureErrorFactor", resourceCulture);
            }
        }
        
        public static string TemperatureErrorFactorAbsolute {
            get {
                return ResourceManager.GetString("TemperatureErrorFactorAbsolute", resourceCulture);
            }
        }
        
        public static string TemperatureIncrement {
            get {
                return ResourceManager.GetString("TemperatureIncrement", resourceCulture);
            }
        }
        
        public static string TemperatureMax {
            get {
                return ResourceManager.GetString("TemperatureMax", resourceCulture);
            }
        }
        
        public static string TemperatureMin {
            get {
                return ResourceManager.GetString("TemperatureMin", resourceCulture);
            }
        }
        
        public static string ThreadsNum {
            get {
                return ResourceManager.GetString("ThreadsNum", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeDefinition {
            get {
                return ResourceManager.GetString("TimeDefinition", resourceCulture);
            }
        }
        
        public static string TimeDRef {
            get {
                return ResourceManager.GetString("TimeDRef", resourceCulture);
            }
        }
        
        public static string TimeMappingFunction {
            get {
                return ResourceManager.GetString("TimeMappingFunction", resourceCulture);
            }
        }
        
        public static string TimeMCoeff {
            get {
                return ResourceManager.GetString("TimeMCoeff", resourceCulture);
            }
        }
        
        public static string TopE {
            get {
                return ResourceManager.GetString("TopE", resourceCulture);
            }
        }
        
        public static string TotalE {
            get {
                return ResourceManager.GetString("TotalE", resourceCulture);
            }
        }
        
        public static string Transport {
            get {
                return ResourceManager.GetString("Transport", resourceCulture);
            }
        }
        
        public static string TransportE {
            get {
                return ResourceManager.GetString("TransportE", resourceCulture);
            }
        }
        
        public static string TransportHdr {
            get {
                return ResourceManager.GetString("TransportHdr", resourceCulture);
            }
        }
        
        public static string TransportImport {
            get {
                return ResourceManager.GetString("TransportImport", resourceCulture);
            }
        }
        
        public static string TransportSettingsHdr {
            get {
                return ResourceManager.GetString("TransportSettingsHdr", resourceCulture);
            }
        }
        
        public static string TransportUnit {
            get {
                return ResourceManager.GetString("TransportUnit", resourceCulture);
            }
        }
        
        public static string TurboMode {
            get {
                return ResourceManager.GetString("TurboMode", resourceCulture);
            }
        }
        
        public static string TypeOfCondition {
            get {
                return ResourceManager.GetString("TypeOfCondition", resourceCulture);
            }
        }
        
        public static string UnbalancedEnergyLimit {
            get {
                return ResourceManager.GetString("UnbalancedEnergyLimit", resourceCulture);
            }
        }
        
        public static string UndefinedE {
            get {
                return ResourceManager.GetString("UndefinedE", resourceCulture);
            }
        }
        
        public static string UseBestIterationForCriteria {
            get {
                return ResourceManager.GetString("UseBestIterationForCriteria", resourceCulture);
            }
        }
        
        public static string UseCurrentCoordinates {
            get {
                return ResourceManager.GetString("UseCurrentCoordinates", resourceCulture);
            }
        }
        
        public static string UseCustomBreakCriteria {
            get {
                return ResourceManager.GetString("UseCustomBreakCriteria", resourceCulture);
            }
        }
        
        public static string UseIntervalTime {
            get {
                return ResourceManager.GetString("UseIntervalTime", resourceCulture);
            }
        }
        
        public static string UseIterationWithLowestError {
            get {
                return ResourceManager.GetString("UseIterationWithLowestError", resourceCulture);
            }
        }
        
        public static string UseLineSearch {
            get {
                return ResourceManager.GetString("UseLineSearch", resourceCulture);
            }
        }
        
        public static string UserCurveE {
            get {
                return ResourceManager.GetString("UserCurveE", resourceCulture);
            }
        }
        
        public static string UserDefinedPath {
            get {
                return ResourceManager.GetString("UserDefinedPath", resourceCulture);
            }
        }
        
        public static string ValueAtPoint {
            get {
                return ResourceManager.GetString("ValueAtPoint", resourceCulture);
            }
        }
        
        public static string VariableConservativeHalfE {
            get {
                return ResourceManager.GetString("VariableConservativeHalfE", resourceCulture);
            }
        }
        
        public static string VariableConservativeQuarterE {
            get {
                return ResourceManager.GetString("VariableConservativeQuarterE", resourceCulture);
            }
        }
        
        public static string VariableProgressiveE {
            get {
                return ResourceManager.GetString("VariableProgressiveE", resourceCulture);
            }
        }
        
        public static string VelocitiesE {
            get {
                return ResourceManager.GetString("VelocitiesE", resourceCulture);
            }
        }
        
        public static string VelocityE {
            get {
                return ResourceManager.GetString("VelocityE", resourceCulture);
            }
        }
        
        public static string VelocityX {
            get {
                return ResourceManager.GetString("VelocityX", resourceCulture);
            }
        }
        
        public static string VelocityY {
            get {
                return ResourceManager.GetString("VelocityY", resourceCulture);
            }
        }
        
        public static string VelocityZ {
            get {
                return ResourceManager.GetString("VelocityZ", resourceCulture);
            }
        }
        
        public static string WaterContent {
            get {
                return ResourceManager.GetString("WaterContent", resourceCulture);
            }
        }
        
        public static string WaterFluxE {
            get {
                return ResourceManager.GetString("WaterFluxE", resourceCulture);
            }
        }
        
        public static string WD {
            get {
                return ResourceManager.GetString("WD", resourceCulture);
            }
        }
        
        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        
        public static string WeightE {
            get {
                return ResourceManager.GetString("WeightE", resourceCulture);
            }
        }
        
        public static string WeightX {
            get {
                return ResourceManager.GetString("WeightX", resourceCulture);
            }
        }
        
        public static string WeightY {
            get {
                return ResourceManager.GetString("WeightY", resourceCulture);
            }
        }
        
        public static string WeightZ {
            get {
                return ResourceManager.GetString("WeightZ", resourceCulture);
            }
        }
        
        public static string WilsonE {
            get {
                return ResourceManager.GetString("WilsonE", resourceCulture);
            }
        }
        
        public static string WindE {
            get {
                return ResourceManager.GetString("WindE", resourceCulture);
            }
        }
        
        public static string WithIterationsE {
            get {
                return ResourceManager.GetString("WithIterationsE", resourceCulture);
            }
        }
        
        public static string WithoutIterationsE {
            get {
                return ResourceManager.GetString("WithoutIterationsE", resourceCulture);
            }
        }
        
        public static string WithoutSavingE {
            get {
                return ResourceManager.GetString("WithoutSavingE", resourceCulture);
            }
        }
    }
}
