namespace AtenaStudio.Localization {
    /// <summary>
    ///    Une classe de ressource fortement typée pour la recherche de chaînes localisées, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ElementTypes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ElementTypes() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtenaStudio.Localization.Resources.ElementTypes", typeof(ElementTypes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        
        // Attribute arguments need constants, so these texts are not read from the resources.
        public const string CrossSectionAreaP = "Cross-section area";
        
        public const string CrossSectionAreaRangeErrorMsg = "{0} must be between {1} and {2}.";
        
        public const string NameRequiredErrorMsg = "{0} is required.";
        
        public const string NameLengthErrorMsg = "{0} must have at most {1} characters.";
        
        public static string BarDiameter {
            get {
                return ResourceManager.GetString("BarDiameter", resourceCulture);
            }
        }
        
        public static string BarE {
            get {
                return ResourceManager.GetString("BarE", resourceCulture);
            }
        }
        
        public static string Bearing {
            get {
                return ResourceManager.GetString("Bearing", resourceCulture);
            }
        }
        
        public static string BEBeam {
            get {
                return ResourceManager.GetString("BEBeam", resourceCulture);
            }
        }
        
        public static string BEChimney {
            get {
                return ResourceManager.GetString("BEChimney", resourceCulture);
            }
        }
        
        public static string BEColumn {
            get {
                return ResourceManager.GetString("BEColumn", resourceCulture);
            }
        }
        
        public static string BECovering {
            get {
                return ResourceManager.GetString("BECovering", resourceCulture);
            }
        }
        
        public static string BECurtainWall {
            get {
                return ResourceManager.GetString("BECurtainWall", resourceCulture);
            }
        }
        
        public static string BEFooting {
            get {
                return ResourceManager.GetString("BEFooting", resourceCulture);
            }
        }
        
        public static string BEMember {
            get {
                return ResourceManager.GetString("BEMember", resourceCulture);
            }
        }
        
        public static string BEPile {
            get {
                return ResourceManager.GetString("BEPile", resourceCulture);
            }
        }
        
        public static string BEPlate {
            get {
                return ResourceManager.GetString("BEPlate", resourceCulture);
            }
        }
        
        public static string BEProxy {
            get {
                return ResourceManager.GetString("BEProxy", resourceCulture);
            }
        }
        
        public static string BERailing {
            get {
                return ResourceManager.GetString("BERailing", resourceCulture);
            }
        }
        
        public static string BERampFlight {
            get {
                return ResourceManager.GetString("BERampFlight", resourceCulture);
            }
        }
        
        public static string BESlab {
            get {
                return ResourceManager.GetString("BESlab", resourceCulture);
            }
        }
        
        public static string BEStairFlight {
            get {
                return ResourceManager.GetString("BEStairFlight", resourceCulture);
            }
        }
        
        public static string BETypeE {
            get {
                return ResourceManager.GetString("BETypeE", resourceCulture);
            }
        }
        
        public static string BEWall {
            get {
                return ResourceManager.GetString("BEWall", resourceCulture);
            }
        }
        
        public static string BondE {
            get {
                return ResourceManager.GetString("BondE", resourceCulture);
            }
        }
        
        public static string BondHdr {
            get {
                return ResourceManager.GetString("BondHdr", resourceCulture);
            }
        }
        
        public static string BothE {
            get {
                return ResourceManager.GetString("BothE", resourceCulture);
            }
        }
        
        public static string CaissonFoundation {
            get {
                return ResourceManager.GetString("CaissonFoundation", resourceCulture);
            }
        }
        
        public static string CircumBarE {
            get {
                return ResourceManager.GetString("CircumBarE", resourceCulture);
            }
        }
        
        public static string CircumMembraneE {
            get {
                return ResourceManager.GetString("CircumMembraneE", resourceCulture);
            }
        }
        
        public static string Course {
            get {
                return ResourceManager.GetString("Course", resourceCulture);
            }
        }
        
        public static string CyclicBondE {
            get {
                return ResourceManager.GetString("CyclicBondE", resourceCulture);
            }
        }
        
        public static string CyclicBondHdr {
            get {
                return ResourceManager.GetString("CyclicBondHdr", resourceCulture);
            }
        }
        
        public static string DeepFoundation {
            get {
                return ResourceManager.GetString("DeepFoundation", resourceCulture);
            }
        }
        
        public static string Door {
            get {
                return ResourceManager.GetString("Door", resourceCulture);
            }
        }
        
        public static string EarthworksElement {
            get {
                return ResourceManager.GetString("EarthworksElement", resourceCulture);
            }
        }
        
        public static string EarthworksFill {
            get {
                return ResourceManager.GetString("EarthworksFill", resourceCulture);
            }
        }
        
        public static string EmbeddedReinf {
            get {
                return ResourceManager.GetString("EmbeddedReinf", resourceCulture);
            }
        }
        
        public static string EmbedShortBars {
            get {
                return ResourceManager.GetString("EmbedShortBars", resourceCulture);
            }
        }
        
        public static string EndE {
            get {
                return ResourceManager.GetString("EndE", resourceCulture);
            }
        }
        
        public static string ExternalCableE {
            get {
                return ResourceManager.GetString("ExternalCableE", resourceCulture);
            }
        }
        
        public static string FixedBothE {
            get {
                return ResourceManager.GetString("FixedBothE", resourceCulture);
            }
        }
        
        public static string FixedEndE {
            get {
                return ResourceManager.GetString("FixedEndE", resourceCulture);
            }
        }
        
        public static string FixedNoneE {
            get {
                return ResourceManager.GetString("FixedNoneE", resourceCulture);
            }
        }
        
        public static string FixedStartE {
            get {
                return ResourceManager.GetString("FixedStartE", resourceCulture);
            }
        }
        
        public static string GaussianE {
            get {
                return ResourceManager.GetString("GaussianE", resourceCulture);
            }
        }
        
        public static string GaussianToolTip {
            get {
                return ResourceManager.GetString("GaussianToolTip", resourceCulture);
            }
        }
        
        public static string IgnoreElementTypeException {
            get {
                return ResourceManager.GetString("IgnoreElementTypeException", resourceCulture);
            }
        }
        
        public static string IgnoreNegativeJacobian {
            get {
                return ResourceManager.GetString("IgnoreNegativeJacobian", resourceCulture);
            }
        }
        
        public static string InterfaceTypeE {
            get {
                return ResourceManager.GetString("InterfaceTypeE", resourceCulture);
            }
        }
        
        public static string Kerb {
            get {
                return ResourceManager.GetString("Kerb", resourceCulture);
            }
        }
        
        public static string Linear {
            get {
                return ResourceManager.GetString("Linear", resourceCulture);
            }
        }
        
        public static string LinearE {
            get {
                return ResourceManager.GetString("LinearE", resourceCulture);
            }
        }
        
        public static string Linearity {
            get {
                return ResourceManager.GetString("Linearity", resourceCulture);
            }
        }
        
        public static string LinearToolTip {
            get {
                return ResourceManager.GetString("LinearToolTip", resourceCulture);
            }
        }
        
        public static string MaxSegmentAngle {
            get {
                return ResourceManager.GetString("MaxSegmentAngle", resourceCulture);
            }
        }
        
        public static string MaxSegmentLength {
            get {
                return ResourceManager.GetString("MaxSegmentLength", resourceCulture);
            }
        }
        
        public static string MinSegmentLength {
            get {
                return ResourceManager.GetString("MinSegmentLength", resourceCulture);
            }
        }
        
        public static string MooringDevice {
            get {
                return ResourceManager.GetString("MooringDevice", resourceCulture);
            }
        }
        
        public static string NavigationElement {
            get {
                return ResourceManager.GetString("NavigationElement", resourceCulture);
            }
        }
        
        public static string NewtonCotesE {
            get {
                return ResourceManager.GetString("NewtonCotesE", resourceCulture);
            }
        }
        
        public static string NewtonCotesToolTip {
            get {
                return ResourceManager.GetString("NewtonCotesToolTip", resourceCulture);
            }
        }
        
        public static string NonlinearE {
            get {
                return ResourceManager.GetString("NonlinearE", resourceCulture);
            }
        }
        
        public static string NonlinearToolTip {
            get {
                return ResourceManager.GetString("NonlinearToolTip", resourceCulture);
            }
        }
        
        public static string NumberOfIPsInR {
            get {
                return ResourceManager.GetString("NumberOfIPsInR", resourceCulture);
            }
        }
        
        public static string NumProfiles {
            get {
                return ResourceManager.GetString("NumProfiles", resourceCulture);
            }
        }
        
        public static string Pavement {
            get {
                return ResourceManager.GetString("Pavement", resourceCulture);
            }
        }
        
        public static string PerfectBondE {
            get {
                return ResourceManager.GetString("PerfectBondE", resourceCulture);
            }
        }
        
        public static string Quadratic {
            get {
                return ResourceManager.GetString("Quadratic", resourceCulture);
            }
        }
        
        public static string RadialMembraneE {
            get {
                return ResourceManager.GetString("RadialMembraneE", resourceCulture);
            }
        }
        
        public static string Rail {
            get {
                return ResourceManager.GetString("Rail", resourceCulture);
            }
        }
        
        public static string Ramp {
            get {
                return ResourceManager.GetString("Ramp", resourceCulture);
            }
        }
        
        public static string RegionE {
            get {
                return ResourceManager.GetString("RegionE", resourceCulture);
            }
        }
        
        public static string ReinforcedSoil {
            get {
                return ResourceManager.GetString("ReinforcedSoil", resourceCulture);
            }
        }
        
        public static string RETypeE {
            get {
                return ResourceManager.GetString("RETypeE", resourceCulture);
            }
        }
        
        public static string Roof {
            get {
                return ResourceManager.GetString("Roof", resourceCulture);
            }
        }
        
        public static string SeminonlinearE {
            get {
                return ResourceManager.GetString("SeminonlinearE", resourceCulture);
            }
        }
        
        public static string SeminonlinearToolTip {
            get {
                return ResourceManager.GetString("SeminonlinearToolTip", resourceCulture);
            }
        }
        
        public static string ShadingDevice {
            get {
                return ResourceManager.GetString("ShadingDevice", resourceCulture);
            }
        }
        
        public static string ShowAllBETypes {
            get {
                return ResourceManager.GetString("ShowAllBETypes", resourceCulture);
            }
        }
        
        public static string ShowAllElTypes {
            get {
                return ResourceManager.GetString("ShowAllElTypes", resourceCulture);
            }
        }
        
        public static string ShowAllInterfaceTypes {
            get {
                return ResourceManager.GetString("ShowAllInterfaceTypes", resourceCulture);
            }
        }
        
        public static string ShowAllRETypes {
            get {
                return ResourceManager.GetString("ShowAllRETypes", resourceCulture);
            }
        }
        
        public static string ShowAllSpringTypes {
            get {
                return ResourceManager.GetString("ShowAllSpringTypes", resourceCulture);
            }
        }
        
        public static string ShowAxiRotationalTypes {
            get {
                return ResourceManager.GetString("ShowAxiRotationalTypes", resourceCulture);
            }
        }
        
        public static string ShowBarTypes {
            get {
                return ResourceManager.GetString("ShowBarTypes", resourceCulture);
            }
        }
        
        public static string ShowReinfRegionTypes {
            get {
                return ResourceManager.GetString("ShowReinfRegionTypes", resourceCulture);
            }
        }
        
        public static string ShowTendonTypes {
            get {
                return ResourceManager.GetString("ShowTendonTypes", resourceCulture);
            }
        }
        
        public static string SpringTypeE {
            get {
                return ResourceManager.GetString("SpringTypeE", resourceCulture);
            }
        }
        
        public static string Stair {
            get {
                return ResourceManager.GetString("Stair", resourceCulture);
            }
        }
        
        public static string StartE {
            get {
                return ResourceManager.GetString("StartE", resourceCulture);
            }
        }
        
        public static string TendonDiameter {
            get {
                return ResourceManager.GetString("TendonDiameter", resourceCulture);
            }
        }
        
        public static string TendonE {
            get {
                return ResourceManager.GetString("TendonE", resourceCulture);
            }
        }
        
        public static string TrackElement {
            get {
                return ResourceManager.GetString("TrackElement", resourceCulture);
            }
        }
        
        public static string UnbondedTendonE {
            get {
                return ResourceManager.GetString("UnbondedTendonE", resourceCulture);
            }
        }
        
        public static string UnbondedTendonHdr {
            get {
                return ResourceManager.GetString("UnbondedTendonHdr", resourceCulture);
            }
        }
        
        public static string Window {
            get {
                return ResourceManager.GetString("Window", resourceCulture);
            }
        }
    }
}
