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
    public class FEMeshParameters {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FEMeshParameters() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtenaStudio.Localization.Resources.FEMeshParameters", typeof(FEMeshParameters).Assembly);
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
        
        public static string AutomaticE {
            get {
                return ResourceManager.GetString("AutomaticE", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        public static string DefaultE {
            get {
                return ResourceManager.GetString("DefaultE", resourceCulture);
            }
        }
        
        public static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }
        
        public static string DensityDefinition {
            get {
                return ResourceManager.GetString("DensityDefinition", resourceCulture);
            }
        }
        
        public static string Equidistant {
            get {
                return ResourceManager.GetString("Equidistant", resourceCulture);
            }
        }
        
        public static string Factor {
            get {
                return ResourceManager.GetString("Factor", resourceCulture);
            }
        }
        
        public static string FEMeshAdvancedParams {
            get {
                return ResourceManager.GetString("FEMeshAdvancedParams", resourceCulture);
            }
        }
        
        public static string FEMeshExtrusionParams {
            get {
                return ResourceManager.GetString("FEMeshExtrusionParams", resourceCulture);
            }
        }
        
        public static string FEMeshSizeParams {
            get {
                return ResourceManager.GetString("FEMeshSizeParams", resourceCulture);
            }
        }
        
        public static string FEMeshTypeParams {
            get {
                return ResourceManager.GetString("FEMeshTypeParams", resourceCulture);
            }
        }
        
        public static string GlobalSurfaceIdE {
            get {
                return ResourceManager.GetString("GlobalSurfaceIdE", resourceCulture);
            }
        }
        
        public static string IsUsedIso {
            get {
                return ResourceManager.GetString("IsUsedIso", resourceCulture);
            }
        }
        
        public static string IsUsedIsoDir {
            get {
                return ResourceManager.GetString("IsUsedIsoDir", resourceCulture);
            }
        }
        
        public static string NoE {
            get {
                return ResourceManager.GetString("NoE", resourceCulture);
            }
        }
        
        public static string NotUsedE {
            get {
                return ResourceManager.GetString("NotUsedE", resourceCulture);
            }
        }
        
        public static string QuadE {
            get {
                return ResourceManager.GetString("QuadE", resourceCulture);
            }
        }
        
        public static string RelativeSurfaceNumberE {
            get {
                return ResourceManager.GetString("RelativeSurfaceNumberE", resourceCulture);
            }
        }
        
        public static string ShowAllParams {
            get {
                return ResourceManager.GetString("ShowAllParams", resourceCulture);
            }
        }
        
        public static string ShowCurveParams {
            get {
                return ResourceManager.GetString("ShowCurveParams", resourceCulture);
            }
        }
        
        public static string ShowPointParams {
            get {
                return ResourceManager.GetString("ShowPointParams", resourceCulture);
            }
        }
        
        public static string ShowSolidParams {
            get {
                return ResourceManager.GetString("ShowSolidParams", resourceCulture);
            }
        }
        
        public static string ShowSurfaceParams {
            get {
                return ResourceManager.GetString("ShowSurfaceParams", resourceCulture);
            }
        }
        
        public static string SimpleE {
            get {
                return ResourceManager.GetString("SimpleE", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string SizeDefinition {
            get {
                return ResourceManager.GetString("SizeDefinition", resourceCulture);
            }
        }
        
        public static string TriaE {
            get {
                return ResourceManager.GetString("TriaE", resourceCulture);
            }
        }
        
        public static string UniformE {
            get {
                return ResourceManager.GetString("UniformE", resourceCulture);
            }
        }
        
        public static string UserE {
            get {
                return ResourceManager.GetString("UserE", resourceCulture);
            }
        }
        
        public static string WeakE {
            get {
                return ResourceManager.GetString("WeakE", resourceCulture);
            }
        }
        
        public static string YesE {
            get {
                return ResourceManager.GetString("YesE", resourceCulture);
            }
        }
    }
}
