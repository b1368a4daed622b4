#pragma warning disable 1591

namespace AtenaStudio.Localization {
    
    
    /// <summary>
    ///   Clase de recurso fuertemente tipado, para buscar cadenas traducidas, etc.
    /// </summary>
    // StronglyTypedResourceBuilder generó automáticamente esta clase
    // a través de una herramienta como ResGen o Visual Studio.
    // Para agregar o quitar un miembro, edite el archivo .ResX y, a continuación, vuelva a ejecutar ResGen
    // con la opción de los miembros de /str o recompile su proyecto de VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Collections {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Collections() {
        }
        
        /// <summary>
        ///   Devuelve la instancia de ResourceManager almacenada en caché utilizada por esta clase.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtenaStudio.Localization.Resources.Collections", typeof(Collections).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Reemplaza la propiedad CurrentUICulture del subproceso actual para todas las
        ///   que usan esta clase de recurso fuertemente tipado.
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
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmConditions.
        /// </summary>
        public static string AmConditions {
            get {
                return ResourceManager.GetString("AmConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmConstructionProcesses.
        /// </summary>
        public static string AmConstructionProcesses {
            get {
                return ResourceManager.GetString("AmConstructionProcesses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmFunctions.
        /// </summary>
        public static string AmFunctions {
            get {
                return ResourceManager.GetString("AmFunctions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmLoadCases.
        /// </summary>
        public static string AmLoadCases {
            get {
                return ResourceManager.GetString("AmLoadCases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmMonitors.
        /// </summary>
        public static string AmMonitors {
            get {
                return ResourceManager.GetString("AmMonitors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmParameters.
        /// </summary>
        public static string AmParameters {
            get {
                return ResourceManager.GetString("AmParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmSelections.
        /// </summary>
        public static string AmSelections {
            get {
                return ResourceManager.GetString("AmSelections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a AmTasks.
        /// </summary>
        public static string AmTasks {
            get {
                return ResourceManager.GetString("AmTasks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a ElementTypes.
        /// </summary>
        public static string ElementTypes {
            get {
                return ResourceManager.GetString("ElementTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a FEMeshAdvancedParams.
        /// </summary>
        public static string FEMeshAdvancedParams {
            get {
                return ResourceManager.GetString("FEMeshAdvancedParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a FEMeshExtrusionParams.
        /// </summary>
        public static string FEMeshExtrusionParams {
            get {
                return ResourceManager.GetString("FEMeshExtrusionParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a FEMeshParams.
        /// </summary>
        public static string FEMeshParams {
            get {
                return ResourceManager.GetString("FEMeshParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a FEMeshSizeParams.
        /// </summary>
        public static string FEMeshSizeParams {
            get {
                return ResourceManager.GetString("FEMeshSizeParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a FEMeshTypeParams.
        /// </summary>
        public static string FEMeshTypeParams {
            get {
                return ResourceManager.GetString("FEMeshTypeParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GlobalParameters.
        /// </summary>
        public static string GlobalParameters {
            get {
                return ResourceManager.GetString("GlobalParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmCurves.
        /// </summary>
        public static string GmCurves {
            get {
                return ResourceManager.GetString("GmCurves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmGroups.
        /// </summary>
        public static string GmGroups {
            get {
                return ResourceManager.GetString("GmGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmInterfaces2d.
        /// </summary>
        public static string GmInterfaces2d {
            get {
                return ResourceManager.GetString("GmInterfaces2d", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmInterfaces3d.
        /// </summary>
        public static string GmInterfaces3d {
            get {
                return ResourceManager.GetString("GmInterfaces3d", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmPoints.
        /// </summary>
        public static string GmPoints {
            get {
                return ResourceManager.GetString("GmPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmSolids.
        /// </summary>
        public static string GmSolids {
            get {
                return ResourceManager.GetString("GmSolids", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a GmSurfaces.
        /// </summary>
        public static string GmSurfaces {
            get {
                return ResourceManager.GetString("GmSurfaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a Layers.
        /// </summary>
        public static string Layers {
            get {
                return ResourceManager.GetString("Layers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a Materials.
        /// </summary>
        public static string Materials {
            get {
                return ResourceManager.GetString("Materials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a Plugins.
        /// </summary>
        public static string Plugins {
            get {
                return ResourceManager.GetString("Plugins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a Profiles.
        /// </summary>
        public static string Profiles {
            get {
                return ResourceManager.GetString("Profiles", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
