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
    public class Commands {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Commands() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AtenaStudio.Localization.Resources.Commands", typeof(Commands).Assembly);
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
        
        public static string AngleAndPoint {
            get {
                return ResourceManager.GetString("AngleAndPoint", resourceCulture);
            }
        }
        
        public static string AnglePoint {
            get {
                return ResourceManager.GetString("AnglePoint", resourceCulture);
            }
        }
        
        public static string AxisStartAxisEndStartPitch {
            get {
                return ResourceManager.GetString("AxisStartAxisEndStartPitch", resourceCulture);
            }
        }
        
        public static string AxisStartAxisEndStartTurns {
            get {
                return ResourceManager.GetString("AxisStartAxisEndStartTurns", resourceCulture);
            }
        }
        
        public static string BoundaryCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("BoundaryCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string BoundarySurfacesSeparatedByComma {
            get {
                return ResourceManager.GetString("BoundarySurfacesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string CenterPitchTurnsDirectionStart {
            get {
                return ResourceManager.GetString("CenterPitchTurnsDirectionStart", resourceCulture);
            }
        }
        
        public static string CenterPoint {
            get {
                return ResourceManager.GetString("CenterPoint", resourceCulture);
            }
        }
        
        public static string CenterRotationPoint {
            get {
                return ResourceManager.GetString("CenterRotationPoint", resourceCulture);
            }
        }
        
        public static string CenterStartAngle {
            get {
                return ResourceManager.GetString("CenterStartAngle", resourceCulture);
            }
        }
        
        public static string CircularArcsCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("CircularArcsCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string CircularArcsCreateMenu {
            get {
                return ResourceManager.GetString("CircularArcsCreateMenu", resourceCulture);
            }
        }
        
        public static string CircularArcsCreateStartInformationFmt {
            get {
                return ResourceManager.GetString("CircularArcsCreateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string CircularArcsCreateUndoRedo {
            get {
                return ResourceManager.GetString("CircularArcsCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string CompoundCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("CompoundCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string ConditionToGeometryAssignEndInformation {
            get {
                return ResourceManager.GetString("ConditionToGeometryAssignEndInformation", resourceCulture);
            }
        }
        
        public static string ConditionToGeometryAssignStartInformation {
            get {
                return ResourceManager.GetString("ConditionToGeometryAssignStartInformation", resourceCulture);
            }
        }
        
        public static string ConditionToGeometryAssignUndoRedo {
            get {
                return ResourceManager.GetString("ConditionToGeometryAssignUndoRedo", resourceCulture);
            }
        }
        
        public static string CPToGeometryAssignEndInfo {
            get {
                return ResourceManager.GetString("CPToGeometryAssignEndInfo", resourceCulture);
            }
        }
        
        public static string CPToGeometryAssignStartInfo {
            get {
                return ResourceManager.GetString("CPToGeometryAssignStartInfo", resourceCulture);
            }
        }
        
        public static string CPToGeometryAssignUndoRedo {
            get {
                return ResourceManager.GetString("CPToGeometryAssignUndoRedo", resourceCulture);
            }
        }
        
        public static string CurvesBeamVectorChangeEndInformation {
            get {
                return ResourceManager.GetString("CurvesBeamVectorChangeEndInformation", resourceCulture);
            }
        }
        
        public static string CurvesBeamVectorChangeMenu {
            get {
                return ResourceManager.GetString("CurvesBeamVectorChangeMenu", resourceCulture);
            }
        }
        
        public static string CurvesBeamVectorChangeStartInformation {
            get {
                return ResourceManager.GetString("CurvesBeamVectorChangeStartInformation", resourceCulture);
            }
        }
        
        public static string CurvesBeamVectorChangeUndoRedo {
            get {
                return ResourceManager.GetString("CurvesBeamVectorChangeUndoRedo", resourceCulture);
            }
        }
        
        public static string CurvesComposeEndInformation {
            get {
                return ResourceManager.GetString("CurvesComposeEndInformation", resourceCulture);
            }
        }
        
        public static string CurvesComposeMenu {
            get {
                return ResourceManager.GetString("CurvesComposeMenu", resourceCulture);
            }
        }
        
        public static string CurvesComposeStartInformation {
            get {
                return ResourceManager.GetString("CurvesComposeStartInformation", resourceCulture);
            }
        }
        
        public static string CurvesComposeUndoRedo {
            get {
                return ResourceManager.GetString("CurvesComposeUndoRedo", resourceCulture);
            }
        }
        
        public static string CurvesDecomposeEndInformation {
            get {
                return ResourceManager.GetString("CurvesDecomposeEndInformation", resourceCulture);
            }
        }
        
        public static string CurvesDecomposeMenu {
            get {
                return ResourceManager.GetString("CurvesDecomposeMenu", resourceCulture);
            }
        }
        
        public static string CurvesDecomposeStartInformation {
            get {
                return ResourceManager.GetString("CurvesDecomposeStartInformation", resourceCulture);
            }
        }
        
        public static string CurvesDecomposeUndoRedo {
            get {
                return ResourceManager.GetString("CurvesDecomposeUndoRedo", resourceCulture);
            }
        }
        
        public static string CurvesReverseEndInformationFmt {
            get {
                return ResourceManager.GetString("CurvesReverseEndInformationFmt", resourceCulture);
            }
        }
        
        public static string CurvesReverseMenu {
            get {
                return ResourceManager.GetString("CurvesReverseMenu", resourceCulture);
            }
        }
        
        public static string CurvesReverseStartInformationFmt {
            get {
                return ResourceManager.GetString("CurvesReverseStartInformationFmt", resourceCulture);
            }
        }
        
        public static string CurvesReverseUndoRedo {
            get {
                return ResourceManager.GetString("CurvesReverseUndoRedo", resourceCulture);
            }
        }
        
        public static string CurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("CurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string DirectionAtStart {
            get {
                return ResourceManager.GetString("DirectionAtStart", resourceCulture);
            }
        }
        
        public static string ElementTypeToGeometryAssignEndInformation {
            get {
                return ResourceManager.GetString("ElementTypeToGeometryAssignEndInformation", resourceCulture);
            }
        }
        
        public static string ElementTypeToGeometryAssignStartInformation {
            get {
                return ResourceManager.GetString("ElementTypeToGeometryAssignStartInformation", resourceCulture);
            }
        }
        
        public static string ElementTypeToGeometryAssignUndoRedo {
            get {
                return ResourceManager.GetString("ElementTypeToGeometryAssignUndoRedo", resourceCulture);
            }
        }
        
        public static string EndPoint {
            get {
                return ResourceManager.GetString("EndPoint", resourceCulture);
            }
        }
        
        public static string EndRotationPoint {
            get {
                return ResourceManager.GetString("EndRotationPoint", resourceCulture);
            }
        }
        
        public static string EndTranslationPoint {
            get {
                return ResourceManager.GetString("EndTranslationPoint", resourceCulture);
            }
        }
        
        public static string EnterToConfirm {
            get {
                return ResourceManager.GetString("EnterToConfirm", resourceCulture);
            }
        }
        
        public static string EntitiesCollapseEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesCollapseEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesCollapseMenu {
            get {
                return ResourceManager.GetString("EntitiesCollapseMenu", resourceCulture);
            }
        }
        
        public static string EntitiesCollapseResultMessage {
            get {
                return ResourceManager.GetString("EntitiesCollapseResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesCollapseStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesCollapseStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesCollapseUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesCollapseUndoRedo", resourceCulture);
            }
        }
        
        public static string EntitiesCopyEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesCopyEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesCopyMenu {
            get {
                return ResourceManager.GetString("EntitiesCopyMenu", resourceCulture);
            }
        }
        
        public static string EntitiesCopyResultMessage {
            get {
                return ResourceManager.GetString("EntitiesCopyResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesCopyStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesCopyStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesCopyUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesCopyUndoRedo", resourceCulture);
            }
        }
        
        public static string EntitiesRotateEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesRotateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesRotateMenu {
            get {
                return ResourceManager.GetString("EntitiesRotateMenu", resourceCulture);
            }
        }
        
        public static string EntitiesRotateResultMessage {
            get {
                return ResourceManager.GetString("EntitiesRotateResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesRotateStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesRotateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesRotateUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesRotateUndoRedo", resourceCulture);
            }
        }
        
        public static string EntitiesScaleEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesScaleEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesScaleMenu {
            get {
                return ResourceManager.GetString("EntitiesScaleMenu", resourceCulture);
            }
        }
        
        public static string EntitiesScaleResultMessage {
            get {
                return ResourceManager.GetString("EntitiesScaleResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesScaleStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesScaleStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesScaleUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesScaleUndoRedo", resourceCulture);
            }
        }
        
        public static string EntitiesSeparateEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesSeparateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesSeparateMenu {
            get {
                return ResourceManager.GetString("EntitiesSeparateMenu", resourceCulture);
            }
        }
        
        public static string EntitiesSeparateResultMessage {
            get {
                return ResourceManager.GetString("EntitiesSeparateResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesSeparateStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesSeparateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesSeparateUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesSeparateUndoRedo", resourceCulture);
            }
        }
        
        public static string EntitiesTranslateEndInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesTranslateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesTranslateMenu {
            get {
                return ResourceManager.GetString("EntitiesTranslateMenu", resourceCulture);
            }
        }
        
        public static string EntitiesTranslateResultMessage {
            get {
                return ResourceManager.GetString("EntitiesTranslateResultMessage", resourceCulture);
            }
        }
        
        public static string EntitiesTranslateStartInformationFmt {
            get {
                return ResourceManager.GetString("EntitiesTranslateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string EntitiesTranslateUndoRedo {
            get {
                return ResourceManager.GetString("EntitiesTranslateUndoRedo", resourceCulture);
            }
        }
        
        public static string EntityWasNotPlacedFmt {
            get {
                return ResourceManager.GetString("EntityWasNotPlacedFmt", resourceCulture);
            }
        }
        
        public static string EntityWasPlacedFmt {
            get {
                return ResourceManager.GetString("EntityWasPlacedFmt", resourceCulture);
            }
        }
        
        public static string EscapeToLeave {
            get {
                return ResourceManager.GetString("EscapeToLeave", resourceCulture);
            }
        }
        
        public static string ExtrudableMakeEndInfoFmt {
            get {
                return ResourceManager.GetString("ExtrudableMakeEndInfoFmt", resourceCulture);
            }
        }
        
        public static string ExtrudableMakeMenu {
            get {
                return ResourceManager.GetString("ExtrudableMakeMenu", resourceCulture);
            }
        }
        
        public static string ExtrudableMakeStartInfoFmt {
            get {
                return ResourceManager.GetString("ExtrudableMakeStartInfoFmt", resourceCulture);
            }
        }
        
        public static string ExtrudableMakeUndoRedo {
            get {
                return ResourceManager.GetString("ExtrudableMakeUndoRedo", resourceCulture);
            }
        }
        
        public static string HoleCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("HoleCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string HoleSurfacesSeparatedByComma {
            get {
                return ResourceManager.GetString("HoleSurfacesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string Interfaces2dExtrudableMakeEndInfoFmt {
            get {
                return ResourceManager.GetString("Interfaces2dExtrudableMakeEndInfoFmt", resourceCulture);
            }
        }
        
        public static string Interfaces2dExtrudableMakeMenu {
            get {
                return ResourceManager.GetString("Interfaces2dExtrudableMakeMenu", resourceCulture);
            }
        }
        
        public static string Interfaces2dExtrudableMakeStartInfoFmt {
            get {
                return ResourceManager.GetString("Interfaces2dExtrudableMakeStartInfoFmt", resourceCulture);
            }
        }
        
        public static string Interfaces2dExtrudableMakeUndoRedo {
            get {
                return ResourceManager.GetString("Interfaces2dExtrudableMakeUndoRedo", resourceCulture);
            }
        }
        
        public static string Interfaces2dSeparatedByComma {
            get {
                return ResourceManager.GetString("Interfaces2dSeparatedByComma", resourceCulture);
            }
        }
        
        public static string Interfaces2dSwapEndInfo {
            get {
                return ResourceManager.GetString("Interfaces2dSwapEndInfo", resourceCulture);
            }
        }
        
        public static string Interfaces2dSwapMenu {
            get {
                return ResourceManager.GetString("Interfaces2dSwapMenu", resourceCulture);
            }
        }
        
        public static string Interfaces2dSwapStartInfo {
            get {
                return ResourceManager.GetString("Interfaces2dSwapStartInfo", resourceCulture);
            }
        }
        
        public static string Interfaces2dSwapUndoRedo {
            get {
                return ResourceManager.GetString("Interfaces2dSwapUndoRedo", resourceCulture);
            }
        }
        
        public static string Interfaces3dSeparatedByComma {
            get {
                return ResourceManager.GetString("Interfaces3dSeparatedByComma", resourceCulture);
            }
        }
        
        public static string Interfaces3dSwapEndInfo {
            get {
                return ResourceManager.GetString("Interfaces3dSwapEndInfo", resourceCulture);
            }
        }
        
        public static string Interfaces3dSwapMenu {
            get {
                return ResourceManager.GetString("Interfaces3dSwapMenu", resourceCulture);
            }
        }
        
        public static string Interfaces3dSwapStartInfo {
            get {
                return ResourceManager.GetString("Interfaces3dSwapStartInfo", resourceCulture);
            }
        }
        
        public static string Interfaces3dSwapUndoRedo {
            get {
                return ResourceManager.GetString("Interfaces3dSwapUndoRedo", resourceCulture);
            }
        }
        
        public static string InteriorPoint {
            get {
                return ResourceManager.GetString("InteriorPoint", resourceCulture);
            }
        }
        
        public static string LinesCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("LinesCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string LinesCreateMenu {
            get {
                return ResourceManager.GetString("LinesCreateMenu", resourceCulture);
            }
        }
        
        public static string LinesCreateStartInformationFmt {
            get {
                return ResourceManager.GetString("LinesCreateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string LinesCreateUndoRedo {
            get {
                return ResourceManager.GetString("LinesCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string MonitorToGeometryAssignEndInformation {
            get {
                return ResourceManager.GetString("MonitorToGeometryAssignEndInformation", resourceCulture);
            }
        }
        
        public static string MonitorToGeometryAssignStartInformation {
            get {
                return ResourceManager.GetString("MonitorToGeometryAssignStartInformation", resourceCulture);
            }
        }
        
        public static string MonitorToGeometryAssignUndoRedo {
            get {
                return ResourceManager.GetString("MonitorToGeometryAssignUndoRedo", resourceCulture);
            }
        }
        
        public static string NoGeometryCollapsed {
            get {
                return ResourceManager.GetString("NoGeometryCollapsed", resourceCulture);
            }
        }
        
        public static string NoGeometryCopied {
            get {
                return ResourceManager.GetString("NoGeometryCopied", resourceCulture);
            }
        }
        
        public static string NoGeometryRotated {
            get {
                return ResourceManager.GetString("NoGeometryRotated", resourceCulture);
            }
        }
        
        public static string NoGeometryScaled {
            get {
                return ResourceManager.GetString("NoGeometryScaled", resourceCulture);
            }
        }
        
        public static string NoGeometrySeparated {
            get {
                return ResourceManager.GetString("NoGeometrySeparated", resourceCulture);
            }
        }
        
        public static string NoGeometryTranslated {
            get {
                return ResourceManager.GetString("NoGeometryTranslated", resourceCulture);
            }
        }
        
        public static string NurbsCurveThroughSPsCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("NurbsCurveThroughSPsCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string NurbsCurveThroughSPsCreateMenu {
            get {
                return ResourceManager.GetString("NurbsCurveThroughSPsCreateMenu", resourceCulture);
            }
        }
        
        public static string NurbsCurveThroughSPsCreateUndoRedo {
            get {
                return ResourceManager.GetString("NurbsCurveThroughSPsCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string NurbsCurveThroughSPsStartInformationFmt {
            get {
                return ResourceManager.GetString("NurbsCurveThroughSPsStartInformationFmt", resourceCulture);
            }
        }
        
        public static string OppositeCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("OppositeCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string OppositeSurfacesSeparatedByComma {
            get {
                return ResourceManager.GetString("OppositeSurfacesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string Point {
            get {
                return ResourceManager.GetString("Point", resourceCulture);
            }
        }
        
        public static string PointsCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("PointsCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string PointsCreateMenu {
            get {
                return ResourceManager.GetString("PointsCreateMenu", resourceCulture);
            }
        }
        
        public static string PointsCreateStartInformationFmt {
            get {
                return ResourceManager.GetString("PointsCreateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string PointsCreateUndoRedo {
            get {
                return ResourceManager.GetString("PointsCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string PointsSeparatedByComma {
            get {
                return ResourceManager.GetString("PointsSeparatedByComma", resourceCulture);
            }
        }
        
        public static string RadiusAndPoint {
            get {
                return ResourceManager.GetString("RadiusAndPoint", resourceCulture);
            }
        }
        
        public static string RadiusPoint {
            get {
                return ResourceManager.GetString("RadiusPoint", resourceCulture);
            }
        }
        
        public static string ReinfCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("ReinfCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string RelativePoint {
            get {
                return ResourceManager.GetString("RelativePoint", resourceCulture);
            }
        }
        
        public static string RuledSolidsCreateEndInformation {
            get {
                return ResourceManager.GetString("RuledSolidsCreateEndInformation", resourceCulture);
            }
        }
        
        public static string RuledSolidsCreateMenu {
            get {
                return ResourceManager.GetString("RuledSolidsCreateMenu", resourceCulture);
            }
        }
        
        public static string RuledSolidsCreateStartInformation {
            get {
                return ResourceManager.GetString("RuledSolidsCreateStartInformation", resourceCulture);
            }
        }
        
        public static string RuledSolidsCreateUndoRedo {
            get {
                return ResourceManager.GetString("RuledSolidsCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string RuledSurfacesCreateEndInformation {
            get {
                return ResourceManager.GetString("RuledSurfacesCreateEndInformation", resourceCulture);
            }
        }
        
        public static string RuledSurfacesCreateMenu {
            get {
                return ResourceManager.GetString("RuledSurfacesCreateMenu", resourceCulture);
            }
        }
        
        public static string RuledSurfacesCreateStartInformation {
            get {
                return ResourceManager.GetString("RuledSurfacesCreateStartInformation", resourceCulture);
            }
        }
        
        public static string RuledSurfacesCreateUndoRedo {
            get {
                return ResourceManager.GetString("RuledSurfacesCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string ScaleCenterPoint {
            get {
                return ResourceManager.GetString("ScaleCenterPoint", resourceCulture);
            }
        }
        
        public static string SelectGeometryToCollapse {
            get {
                return ResourceManager.GetString("SelectGeometryToCollapse", resourceCulture);
            }
        }
        
        public static string SelectGeometryToCopy {
            get {
                return ResourceManager.GetString("SelectGeometryToCopy", resourceCulture);
            }
        }
        
        public static string SelectGeometryToRotate {
            get {
                return ResourceManager.GetString("SelectGeometryToRotate", resourceCulture);
            }
        }
        
        public static string SelectGeometryToScale {
            get {
                return ResourceManager.GetString("SelectGeometryToScale", resourceCulture);
            }
        }
        
        public static string SelectGeometryToSeparate {
            get {
                return ResourceManager.GetString("SelectGeometryToSeparate", resourceCulture);
            }
        }
        
        public static string SelectGeometryToTranslate {
            get {
                return ResourceManager.GetString("SelectGeometryToTranslate", resourceCulture);
            }
        }
        
        public static string SelectionToGeometryAssignEndInformation {
            get {
                return ResourceManager.GetString("SelectionToGeometryAssignEndInformation", resourceCulture);
            }
        }
        
        public static string SelectionToGeometryAssignStartInformation {
            get {
                return ResourceManager.GetString("SelectionToGeometryAssignStartInformation", resourceCulture);
            }
        }
        
        public static string SelectionToGeometryAssignUndoRedo {
            get {
                return ResourceManager.GetString("SelectionToGeometryAssignUndoRedo", resourceCulture);
            }
        }
        
        public static string SimpleCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("SimpleCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string SolidsBeamVectorsChangeEndInformation {
            get {
                return ResourceManager.GetString("SolidsBeamVectorsChangeEndInformation", resourceCulture);
            }
        }
        
        public static string SolidsBeamVectorsChangeMenu {
            get {
                return ResourceManager.GetString("SolidsBeamVectorsChangeMenu", resourceCulture);
            }
        }
        
        public static string SolidsBeamVectorsChangeStartInformation {
            get {
                return ResourceManager.GetString("SolidsBeamVectorsChangeStartInformation", resourceCulture);
            }
        }
        
        public static string SolidsBeamVectorsChangeUndoRedo {
            get {
                return ResourceManager.GetString("SolidsBeamVectorsChangeUndoRedo", resourceCulture);
            }
        }
        
        public static string SolidsBySurfacesCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("SolidsBySurfacesCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string SolidsBySurfacesCreateMenu {
            get {
                return ResourceManager.GetString("SolidsBySurfacesCreateMenu", resourceCulture);
            }
        }
        
        public static string SolidsBySurfacesCreateStartInformationFmt {
            get {
                return ResourceManager.GetString("SolidsBySurfacesCreateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string SolidsBySurfacesCreateUndoRedo {
            get {
                return ResourceManager.GetString("SolidsBySurfacesCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string SolidsSeparatedByComma {
            get {
                return ResourceManager.GetString("SolidsSeparatedByComma", resourceCulture);
            }
        }
        
        public static string SolidsShellVectorsChangeEndInformation {
            get {
                return ResourceManager.GetString("SolidsShellVectorsChangeEndInformation", resourceCulture);
            }
        }
        
        public static string SolidsShellVectorsChangeMenu {
            get {
                return ResourceManager.GetString("SolidsShellVectorsChangeMenu", resourceCulture);
            }
        }
        
        public static string SolidsShellVectorsChangeStartInformation {
            get {
                return ResourceManager.GetString("SolidsShellVectorsChangeStartInformation", resourceCulture);
            }
        }
        
        public static string SolidsShellVectorsChangeUndoRedo {
            get {
                return ResourceManager.GetString("SolidsShellVectorsChangeUndoRedo", resourceCulture);
            }
        }
        
        public static string StartDirectionAtStartEnd {
            get {
                return ResourceManager.GetString("StartDirectionAtStartEnd", resourceCulture);
            }
        }
        
        public static string StartEndDirectionAtStart {
            get {
                return ResourceManager.GetString("StartEndDirectionAtStart", resourceCulture);
            }
        }
        
        public static string StartEndInterior {
            get {
                return ResourceManager.GetString("StartEndInterior", resourceCulture);
            }
        }
        
        public static string StartEndRadius {
            get {
                return ResourceManager.GetString("StartEndRadius", resourceCulture);
            }
        }
        
        public static string StartInteriorEnd {
            get {
                return ResourceManager.GetString("StartInteriorEnd", resourceCulture);
            }
        }
        
        public static string StartPoint {
            get {
                return ResourceManager.GetString("StartPoint", resourceCulture);
            }
        }
        
        public static string StartRotationPoint {
            get {
                return ResourceManager.GetString("StartRotationPoint", resourceCulture);
            }
        }
        
        public static string StartTranslationPoint {
            get {
                return ResourceManager.GetString("StartTranslationPoint", resourceCulture);
            }
        }
        
        public static string Successfully {
            get {
                return ResourceManager.GetString("Successfully", resourceCulture);
            }
        }
        
        public static string SurfaceId {
            get {
                return ResourceManager.GetString("SurfaceId", resourceCulture);
            }
        }
        
        public static string SurfacesBoundaryRotateEndInfo {
            get {
                return ResourceManager.GetString("SurfacesBoundaryRotateEndInfo", resourceCulture);
            }
        }
        
        public static string SurfacesBoundaryRotateMenu {
            get {
                return ResourceManager.GetString("SurfacesBoundaryRotateMenu", resourceCulture);
            }
        }
        
        public static string SurfacesBoundaryRotateStartInfo {
            get {
                return ResourceManager.GetString("SurfacesBoundaryRotateStartInfo", resourceCulture);
            }
        }
        
        public static string SurfacesBoundaryRotateUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesBoundaryRotateUndoRedo", resourceCulture);
            }
        }
        
        public static string SurfacesByEdgesCreateEndInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesByEdgesCreateEndInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesByEdgesCreateMenu {
            get {
                return ResourceManager.GetString("SurfacesByEdgesCreateMenu", resourceCulture);
            }
        }
        
        public static string SurfacesByEdgesCreateStartInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesByEdgesCreateStartInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesByEdgesCreateUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesByEdgesCreateUndoRedo", resourceCulture);
            }
        }
        
        public static string SurfacesHoleEndInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesHoleEndInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesHoleMenu {
            get {
                return ResourceManager.GetString("SurfacesHoleMenu", resourceCulture);
            }
        }
        
        public static string SurfacesHoleStartInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesHoleStartInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesHoleUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesHoleUndoRedo", resourceCulture);
            }
        }
        
        public static string SurfacesNormalChangeEndInfo {
            get {
                return ResourceManager.GetString("SurfacesNormalChangeEndInfo", resourceCulture);
            }
        }
        
        public static string SurfacesNormalChangeMenu {
            get {
                return ResourceManager.GetString("SurfacesNormalChangeMenu", resourceCulture);
            }
        }
        
        public static string SurfacesNormalChangeStartInfo {
            get {
                return ResourceManager.GetString("SurfacesNormalChangeStartInfo", resourceCulture);
            }
        }
        
        public static string SurfacesNormalChangeUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesNormalChangeUndoRedo", resourceCulture);
            }
        }
        
        public static string SurfacesSeparatedByComma {
            get {
                return ResourceManager.GetString("SurfacesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string SurfacesShellVectorChangeEndInformation {
            get {
                return ResourceManager.GetString("SurfacesShellVectorChangeEndInformation", resourceCulture);
            }
        }
        
        public static string SurfacesShellVectorChangeMenu {
            get {
                return ResourceManager.GetString("SurfacesShellVectorChangeMenu", resourceCulture);
            }
        }
        
        public static string SurfacesShellVectorChangeStartInformation {
            get {
                return ResourceManager.GetString("SurfacesShellVectorChangeStartInformation", resourceCulture);
            }
        }
        
        public static string SurfacesShellVectorChangeUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesShellVectorChangeUndoRedo", resourceCulture);
            }
        }
        
        public static string SurfacesTrimEndInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesTrimEndInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesTrimMenu {
            get {
                return ResourceManager.GetString("SurfacesTrimMenu", resourceCulture);
            }
        }
        
        public static string SurfacesTrimStartInformationFmt {
            get {
                return ResourceManager.GetString("SurfacesTrimStartInformationFmt", resourceCulture);
            }
        }
        
        public static string SurfacesTrimUndoRedo {
            get {
                return ResourceManager.GetString("SurfacesTrimUndoRedo", resourceCulture);
            }
        }
        
        public static string TrimCurvesSeparatedByComma {
            get {
                return ResourceManager.GetString("TrimCurvesSeparatedByComma", resourceCulture);
            }
        }
        
        public static string WithErrorsAndWarnings {
            get {
                return ResourceManager.GetString("WithErrorsAndWarnings", resourceCulture);
            }
        }
        
        public static string WithErrorsOnly {
            get {
                return ResourceManager.GetString("WithErrorsOnly", resourceCulture);
            }
        }
        
        public static string WithWarningsOnly {
            get {
                return ResourceManager.GetString("WithWarningsOnly", resourceCulture);
            }
        }
        
        public static string WriteCoordinatesOrRelativeOrId_2d {
            get {
                return ResourceManager.GetString("WriteCoordinatesOrRelativeOrId_2d", resourceCulture);
            }
        }
        
        public static string WriteCoordinatesOrRelativeOrId_3d {
            get {
                return ResourceManager.GetString("WriteCoordinatesOrRelativeOrId_3d", resourceCulture);
            }
        }
        
        public static string WriteDistanceAndDirection_2d {
            get {
                return ResourceManager.GetString("WriteDistanceAndDirection_2d", resourceCulture);
            }
        }
        
        public static string WriteDistanceAndDirection_3d {
            get {
                return ResourceManager.GetString("WriteDistanceAndDirection_3d", resourceCulture);
            }
        }
        
        public static string WriteVectorCoordinates_2d {
            get {
                return ResourceManager.GetString("WriteVectorCoordinates_2d", resourceCulture);
            }
        }
        
        public static string WriteVectorCoordinates_3d {
            get {
                return ResourceManager.GetString("WriteVectorCoordinates_3d", resourceCulture);
            }
        }
        
        public static string GeometryByGeometrySubdivide {
            get {
                return ResourceManager.GetString("GeometryByGeometrySubdivide", resourceCulture);
            }
        }
        
        public static string GeometryByGeometrySubdivideStartInformation {
            get {
                return ResourceManager.GetString("GeometryByGeometrySubdivideStartInformation", resourceCulture);
            }
        }
        
        public static string GeometryByGeometrySubdivideIntersectionCreated {
            get {
                return ResourceManager.GetString("GeometryByGeometrySubdivideIntersectionCreated", resourceCulture);
            }
        }
        
        public static string GeometryByGeometrySubdivideSubdivided {
            get {
                return ResourceManager.GetString("GeometryByGeometrySubdivideSubdivided", resourceCulture);
            }
        }
        
        public static string SelectFirstCurve {
            get {
                return ResourceManager.GetString("SelectFirstCurve", resourceCulture);
            }
        }
        
        public static string SelectFirstSurface {
            get {
                return ResourceManager.GetString("SelectFirstSurface", resourceCulture);
            }
        }
        
        public static string SelectFirstSolid {
            get {
                return ResourceManager.GetString("SelectFirstSolid", resourceCulture);
            }
        }
        
        public static string SelectSecondCurve {
            get {
                return ResourceManager.GetString("SelectSecondCurve", resourceCulture);
            }
        }
        
        public static string SelectSecondSurface {
            get {
                return ResourceManager.GetString("SelectSecondSurface", resourceCulture);
            }
        }
        
        public static string SelectSecondSolid {
            get {
                return ResourceManager.GetString("SelectSecondSolid", resourceCulture);
            }
        }
    }
}
