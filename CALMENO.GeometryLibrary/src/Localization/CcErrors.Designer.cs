namespace CALMENO.GeometryLibrary.Localization {
    using System;
    
    
    /// <summary>
    ///   Класс с определенными типами ресурсов (строго типизированный) для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CcErrors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CcErrors() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALMENO.GeometryLibrary.Localization.CcErrors", typeof(CcErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Batch operations failed for count of objects: {0}.
        /// </summary>
        public static string BatchOperationsFailed {
            get {
                return ResourceManager.GetString("BatchOperationsFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Batch operations successful for count of objects: {0}.
        /// </summary>
        public static string BatchOperationsSuccessful {
            get {
                return ResourceManager.GetString("BatchOperationsSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Batch operations &quot;{0}&quot; has warnings for count of objects: {1}.
        /// </summary>
        public static string BatchOperationsWarnings {
            get {
                return ResourceManager.GetString("BatchOperationsWarnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Boundary surfaces of solid intersect.
        /// </summary>
        public static string BoundarySurfacesIntersect {
            get {
                return ResourceManager.GetString("BoundarySurfacesIntersect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Only open poly curves are allowed for {0}..
        /// </summary>
        public static string ClosedCurvesNotAllowedFmt {
            get {
                return ResourceManager.GetString("ClosedCurvesNotAllowedFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Count of edges adjacent to vertex {0} not equal to count of edges adjacent to other vertices of the list..
        /// </summary>
        public static string DifferentEdgesCountFmt {
            get {
                return ResourceManager.GetString("DifferentEdgesCountFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Duplicate in {0}..
        /// </summary>
        public static string DuplicateInListFmt {
            get {
                return ResourceManager.GetString("DuplicateInListFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Duplicate for {0}.
        /// </summary>
        public static string DuplicateObjectsFmt {
            get {
                return ResourceManager.GetString("DuplicateObjectsFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на List is empty..
        /// </summary>
        public static string EmptyList {
            get {
                return ResourceManager.GetString("EmptyList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Geometric duplicate in {0}..
        /// </summary>
        public static string GeometricDuplicateInListFmt {
            get {
                return ResourceManager.GetString("GeometricDuplicateInListFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Insufficiently count of polygonal surfaces for extrusion..
        /// </summary>
        public static string InsufficientlyCountOfPolygonalSurfaces {
            get {
                return ResourceManager.GetString("InsufficientlyCountOfPolygonalSurfaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Insufficient {0} edges..
        /// </summary>
        public static string InsufficientTwoLinesFmt {
            get {
                return ResourceManager.GetString("InsufficientTwoLinesFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; can not be less than 0 or more than 6.28 (2Pi)..
        /// </summary>
        public static string InvalidAngleRadiansFmt {
            get {
                return ResourceManager.GetString("InvalidAngleRadiansFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; can not be less or equal to 0 or more 6.28 (2Pi)..
        /// </summary>
        public static string InvalidArcAngleRadiansFmt {
            get {
                return ResourceManager.GetString("InvalidArcAngleRadiansFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid arc {0}..
        /// </summary>
        public static string InvalidArcDomainFmt {
            get {
                return ResourceManager.GetString("InvalidArcDomainFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; is invalid. Values must not be infinite or NaN..
        /// </summary>
        public static string InvalidCoordinateFmt {
            get {
                return ResourceManager.GetString("InvalidCoordinateFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid double {0}..
        /// </summary>
        public static string InvalidDoubleFmt {
            get {
                return ResourceManager.GetString("InvalidDoubleFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid in {0}..
        /// </summary>
        public static string InvalidInListFmt {
            get {
                return ResourceManager.GetString("InvalidInListFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; must be greater or equal to 0. Values must not be negative..
        /// </summary>
        public static string InvalidNonNegativeDoubleFmt {
            get {
                return ResourceManager.GetString("InvalidNonNegativeDoubleFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; must not be 0..
        /// </summary>
        public static string InvalidNonZeroDoubleFmt {
            get {
                return ResourceManager.GetString("InvalidNonZeroDoubleFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Object {0} is invalid..
        /// </summary>
        public static string InvalidObjectFmt {
            get {
                return ResourceManager.GetString("InvalidObjectFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; must be 0 or greater..
        /// </summary>
        public static string InvalidPositiveDoubleFmt {
            get {
                return ResourceManager.GetString("InvalidPositiveDoubleFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; must be greater than 0 and less than 6.28 (2Pi)..
        /// </summary>
        public static string InvalidTinyDoubleFmt {
            get {
                return ResourceManager.GetString("InvalidTinyDoubleFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid transform matrix..
        /// </summary>
        public static string InvalidTMatrix {
            get {
                return ResourceManager.GetString("InvalidTMatrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; length incorrect..
        /// </summary>
        public static string InvalidVectorLengthFmt {
            get {
                return ResourceManager.GetString("InvalidVectorLengthFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Missing neighbourhood edge..
        /// </summary>
        public static string MissingEdge {
            get {
                return ResourceManager.GetString("MissingEdge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Missing neighbourhood vertex..
        /// </summary>
        public static string MissingVertex {
            get {
                return ResourceManager.GetString("MissingVertex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No batch operations details available..
        /// </summary>
        public static string NoBatchDetailsAvailable {
            get {
                return ResourceManager.GetString("NoBatchDetailsAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No batch operations record..
        /// </summary>
        public static string NoBatchRecord {
            get {
                return ResourceManager.GetString("NoBatchRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No log details available..
        /// </summary>
        public static string NoLogDetailsAvailable {
            get {
                return ResourceManager.GetString("NoLogDetailsAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nonplanar profiles for Upright extrusion of {0}. In that case{0} shall be object of the (CALMENO.GeometryLibraryNS.SurfaceNS.)CcIfcSweptSurface or (CALMENO.GeometryLibraryNS.SurfaceNS.)CcSweptSurface classes..
        /// </summary>
        public static string NonplanarForUprightExtrusionFmt {
            get {
                return ResourceManager.GetString("NonplanarForUprightExtrusionFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No result..
        /// </summary>
        public static string NoResult {
            get {
                return ResourceManager.GetString("NoResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &apos;{0}&apos; not orthonormal..
        /// </summary>
        public static string NotOrthonormalPlaneFmt {
            get {
                return ResourceManager.GetString("NotOrthonormalPlaneFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Null in {0}..
        /// </summary>
        public static string NullInListFmt {
            get {
                return ResourceManager.GetString("NullInListFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на List is null..
        /// </summary>
        public static string NullList {
            get {
                return ResourceManager.GetString("NullList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Null value {0}..
        /// </summary>
        public static string NullValueFmt {
            get {
                return ResourceManager.GetString("NullValueFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на One surface solid may be from the [Deprecated] library..
        /// </summary>
        public static string OneSurfaceSolid {
            get {
                return ResourceManager.GetString("OneSurfaceSolid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation failed..
        /// </summary>
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation successful..
        /// </summary>
        public static string OperationSuccessful {
            get {
                return ResourceManager.GetString("OperationSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation &quot;{0}&quot; has warnings..
        /// </summary>
        public static string OperationWarning {
            get {
                return ResourceManager.GetString("OperationWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на See highlighted intersections..
        /// </summary>
        public static string SeeHighlightedIntersections {
            get {
                return ResourceManager.GetString("SeeHighlightedIntersections", resourceCulture);
            }
        }
    }
}
