/*
 * Holds one shared table that maps short command keys to a command class name and one or two
 * CommandType categories, and offers a reverse lookup from class name back to key. The static
 * constructor builds the table once, the first time anything touches the class. If building
 * throws, a debugger break is requested, the exception is swallowed and the field stays null.
 * TryGetKey scans every entry in turn, so it needs the table to have been built and its cost grows
 * with the table's size. Forward lookups by key use the public PairDictionary directly, because no
 * method here wraps them.
 */
namespace AtenaStudio.Preprocessor.Commands {
    using System;
    using System.Collections.Generic;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;

    /// <summary>
    /// A static class cannot be created or subclassed, so the table below is the single copy shared
    /// by every caller in the process. Nothing here locks the table after the constructor finishes,
    /// so it can still be changed by callers.
    /// </summary>
    public static class CommandMap {

        /// <summary>
        /// The readonly modifier only stops the field from being reassigned outside the static
        /// constructor; it does not freeze the collection. The initializer itself fills the table
        /// through Add, so callers can keep adding entries after start-up. Each value holds a
        /// command class name and its category or categories. The field keeps its default null if
        /// building the table throws, and every reader, TryGetKey included, then receives null.
        /// </summary>
        public static readonly PairDictionary<string, CommandTypeObject> Dictionary;

        /// <summary>
        /// Because this is an explicit static constructor, the runtime runs it exactly once, right
        /// before the first access to Dictionary or the first call to TryGetKey. Concurrent first
        /// callers wait until it finishes. It cannot be called from code. This guarantees that the
        /// table is fully filled before TryGetKey ever enumerates it.
        /// </summary>
        static CommandMap() {
            // The try stops any exception from building the table from escaping the type
            // initializer. If one escaped, the runtime would wrap it in a
            // TypeInitializationException and throw that again on every later use of CommandMap.
            // Catching it instead keeps the class usable, but with a null table.
            try {
                // The collection initializer runs one Add call per braced pair, in source order,
                // on a fresh instance held in a hidden temporary. The field receives that instance
                // only after the last Add returns, so a failure part way through assigns nothing.
                // Values are tuples of a class name and one CommandType, or a class name and two,
                // such as Layer plus Geometry for addGeometryToLayer. To add a command, add one
                // line with a new key. Whether a repeated key is rejected depends on
                // PairDictionary's Add. If that call throws, the catch below discards the whole
                // table, not just that entry.
                Dictionary = new PairDictionary<string, CommandTypeObject>() {
                    // Key, Data( Command, Type, Type ) 
                    { "delete", ("EntitiesDeleteCommand", CommandType.Delete) },
                    { "translate", ("EntitiesTranslateCommand", CommandType.Geometry) },
                    { "rotate", ("EntitiesRotateCommand", CommandType.Geometry) },
                    { "scale", ("EntitiesScaleCommand", CommandType.Geometry) },
                    { "collapse", ("EntitiesCollapseCommand", CommandType.Geometry) },
                    { "separate", ("EntitiesSeparateCommand", CommandType.Geometry) },
                    { "copy", ("EntitiesCopyCommand", CommandType.Geometry) },
                    { "forceGeometryToMesh", ("EntitiesToMeshForceCommand", CommandType.Geometry) },
                    { "releasePointsFromMesh",( "PointsFromMeshReleaseCommand", CommandType.Geometry) },
                    { "releaseCurvesFromMesh",( "CurvesFromMeshReleaseCommand", CommandType.Geometry) },

                    // Layer commands
                    { "layer", ("RootLayerAddCommand", CommandType.Layer) },
                    { "subLayers", ("SubLayersAddCommand", CommandType.Layer) },
                    { "addGeometryToLayer", ("GeometryToLayerAddCommand", CommandType.Layer, CommandType.Geometry) },
                    { "layersDelete", ("LayersDeleteCommand", CommandType.Layer) },
                    { "layersJoin", ("LayersJoinCommand", CommandType.Layer) },
                    { "layersLevelMoveUp", ("LayersLevelMoveUpCommand", CommandType.Layer) },
                    { "layersMoveIn", ("LayersMoveInCommand", CommandType.Layer) },
                    { "layersSort", ("LayersSortCommand", CommandType.Layer) },
                    { "layerEdit", ("LayerEditCommand", CommandType.Layer) },
                    { "layersAllEdit", ("LayersAllEditCommand", CommandType.Layer) },

                    // geometry generator commands
                    { "point", ("PointsCreateCommand", CommandType.Geometry) },
                    { "line", ("LinesCreateCommand", CommandType.Geometry) },
                    { "polyline", ("PolylinesCreateCommand", CommandType.Geometry) },
                    { "nurbsCurveThroughPoints", ("NurbsCurvesThroughSPsCreateCommand", CommandType.Geometry) },
                    { "circularArc", ("CircularArcsCreateCommand", CommandType.Geometry) },
                    { "nurbsCurvesUsingCPsCreate", ("NurbsCurvesUsingCPsCreateCommand", CommandType.Geometry) },
                    { "surfaceByEdges", ("SurfacesByEdgesCreateCommand", CommandType.Geometry) },
                    { "ruledSurface", ("RuledSurfacesCreateCommand", CommandType.Geometry) },
                    { "solidBrep", ("SolidsBySurfacesCreateCommand", CommandType.Geometry) },
                    { "ruledSolid", ("RuledSolidsCreateCommand", CommandType.Geometry) },
                    { "interface2d", ("Interfaces2dCreateCommand", CommandType.Geometry) },
                    { "interface3d", ("Interfaces3dCreateCommand", CommandType.Geometry) },
                    { "curvesBeamVectorChange", ("CurvesBeamVectorChangeCommand", CommandType.Geometry) },
                    { "surfacesShellVectorChange", ("SurfacesShellVectorChangeCommand", CommandType.Geometry) },
                    { "curvesReverse", ("CurvesReverseCommand", CommandType.Geometry) },
                    { "curvesCompose", ("CurvesComposeCommand", CommandType.Geometry) },
                    { "curvesDecompose", ("CurvesDecomposeCommand", CommandType.Geometry) },
                    { "nurbsCurveEdit", ("NurbsCurveEditCommand", CommandType.Geometry) },
                    { "nurbsSurfaceEdit", ("NurbsSurfaceEditCommand", CommandType.Geometry) },
                    { "solidsShellVectorsChange", ("SolidsShellVectorsChangeCommand", CommandType.Geometry) },
                    { "solidsBeamVectorsChange", ("SolidsBeamVectorsChangeCommand", CommandType.Geometry) },
                    { "profile", ("ProfileCreateCommand", CommandType.Geometry) },
                    { "profileEdit", ("ProfileEditCommand", CommandType.Geometry) },
                    { "surfaceTrim", ("SurfacesTrimCommand", CommandType.Geometry) },
                    { "surfaceHole", ("SurfacesHoleCommand", CommandType.Geometry) },
                    { "curvesOnSurfaceProject", ("CurvesOnSurfaceProjectCommand", CommandType.Geometry) },
                    { "geometryNameSet", ("GeometryNameSetCommand", CommandType.Geometry) },
                    { "solidHole", ("HoleInSolidCreateCommand", CommandType.Geometry) },
                    { "curvesSubdivide", ("CurvesSubdivideCommand", CommandType.Geometry) },
                    { "surfaceSubdivide", ("SurfaceSubdivideCommand", CommandType.Geometry) },
                    { "surfacesBoundaryRotate", ("SurfacesBoundaryRotateCommand", CommandType.Geometry) },
                    { "surfacesNormalChange", ("SurfacesNormalChangeCommand", CommandType.Geometry) },
                    { "extrudableMake", ("ExtrudableMakeCommand", CommandType.Geometry) },
                    { "interfaces2dExtrudableMake", ("Interfaces2dExtrudableMakeCommand", CommandType.Geometry) },
                    { "interfaces2dSwap", ("Interfaces2dSwapCommand", CommandType.Geometry) },
                    { "interfaces3dSwap", ("Interfaces3dSwapCommand", CommandType.Geometry) },
                    { "interfaces2dAuto", ("Interfaces2dAutoCreateCommand", CommandType.Geometry) },
                    { "interfaces3dAuto", ("Interfaces3dAutoCreateCommand", CommandType.Geometry) },
                    { "geometryByGeometrySubdivide", ("GeometryByGeometrySubdivideCommand", CommandType.Geometry) },

                    // material commands
                    { "material", ("MaterialNewCommand", CommandType.Material) },
                    { "materialSetName", ("MaterialNameSetCommand", CommandType.Material) },
                    { "materialEdit", ("MaterialEditCommand", CommandType.Material) },
                    { "materialGridRowEdit", ("MaterialGridRowEditCommand", CommandType.Material) },
                    { "materialGridRowAdd", ("MaterialGridRowAddCommand", CommandType.Material) },
                    { "materialGridRowDelete", ("MaterialGridRowDeleteCommand", CommandType.Material) },
                    { "materialCopy", ("MaterialsCopyCommand", CommandType.Material) },
                    { "materialGeneratorSet", ("MaterialGeneratorSetCommand", CommandType.Material) },
                    { "materialGeneratorEdit", ("MaterialGeneratorEditCommand", CommandType.Material) },
                    { "materialGeneratorRun", ("MaterialGeneratorRunCommand", CommandType.Material) },
                    { "materialSubGeneratorSet", ("MaterialSubGeneratorSetCommand", CommandType.Material) },
                    { "materialSubGeneratorEdit", ("MaterialSubGeneratorEditCommand", CommandType.Material) },
                    { "materialSubGeneratorRun", ("MaterialSubGeneratorRunCommand", CommandType.Material) },
                    { "materialFunctionChange", ("MaterialFunctionChangeCommand", CommandType.Material) },
                    { "materialSubGeneratorGridRowEdit", ("MaterialSubGeneratorGridRowEditCommand", CommandType.Material) },
                    { "materialSubGeneratorGridRowAdd", ("MaterialSubGeneratorGridRowAddCommand", CommandType.Material) },
                    { "materialSubGeneratorGridRowDelete", ("MaterialSubGeneratorGridRowDeleteCommand", CommandType.Material) },
                    { "materialGeneratorGridRowEdit", ("MaterialGeneratorGridRowEditCommand", CommandType.Material) },
                    { "materialGeneratorGridRowAdd", ("MaterialGeneratorGridRowAddCommand", CommandType.Material) },
                    { "materialGeneratorGridRowDelete", ("MaterialGeneratorGridRowDeleteCommand", CommandType.Material) },

                    // elementTypes commands
                    { "elementType", ("ElementTypeCreateCommand", CommandType.ElementType) },
                    { "elementTypeEdit", ("ElementTypeEditCommand", CommandType.ElementType) },
                    { "elementTypeToGeometryAssign", ("ElementTypeToGeometryAssignCommand", CommandType.ElementType, CommandType.Geometry) },
                    { "elementTypeMainTypeChange", ("ElementTypeMainTypeChangeCommand", CommandType.ElementType) },
                    { "elementTypeMaterialSet", ("ElementTypeMaterialSetCommand", CommandType.ElementType) },
                    { "elementTypeFunctionSet", ("ElementTypeFunctionSetCommand", CommandType.ElementType) },
                    { "elementTypeSubGeneratorEdit", ("ElementTypeSubGeneratorEditCommand", CommandType.ElementType) },
                    { "elementTypeSubGeneratorRun", ("ElementTypeSubGeneratorRunCommand", CommandType.ElementType) },
                    { "elementTypeSubGeneratorSet", ("ElementTypeSubGeneratorSetCommand", CommandType.ElementType) },
                    { "elementGeometryChange", ("ElementGeometryChangeCommand", CommandType.ElementType) },
                    { "elementGeometryEdit", ("ElementGeometryEditCommand", CommandType.ElementType) },
                    { "elementGeometryMaterialSet", ("ElementGeometryMaterialSetCommand", CommandType.ElementType) },
                    { "elementGeometryVectorSet", ("ElementGeometryVectorSetCommand", CommandType.ElementType) },
                    { "elementGeometryIsFiberRasterSet", ("ElementGeometryIsFiberRasterSetCommand", CommandType.ElementType) },
                    { "elementGeometryRasterSizeSet", ("ElementGeometryRasterSizeSetCommand", CommandType.ElementType) },
                    { "elementGeometryRebarCoordsAdd", ("ElementGeometryRebarCoordsAddCommand", CommandType.ElementType) },
                    { "elementGeometryRebarCoordsDelete", ("ElementGeometryRebarCoordsDeleteCommand", CommandType.ElementType) },
                    { "elementGeometryRebarCoordsEdit", ("ElementGeometryRebarCoordsEditCommand", CommandType.ElementType) },
                    { "elementGeometrySolidCoordsAdd", ("ElementGeometrySolidCoordsAddCommand", CommandType.ElementType) },
                    { "elementGeometrySolidCoordsDelete", ("ElementGeometrySolidCoordsDeleteCommand", CommandType.ElementType) },
                    { "elementGeometrySolidCoordsEdit", ("ElementGeometrySolidCoordsEditCommand", CommandType.ElementType) },
                    { "elementGeometryMaterialToCellAssign", ("ElementGeometryMaterialToCellAssignCommand", CommandType.ElementType) },
                    { "elementGeometryMaterialToAllCellsAssign", ("ElementGeometryMaterialToAllCellsAssignCommand", CommandType.ElementType) },
                    { "elementGeometryMaterialToAssignedCellsAssign", ("ElementGeometryMaterialToAssignedCellsAssignCommand", CommandType.ElementType) },
                    { "elementGeometryMaterialToEmptyCellsAssign", ("ElementGeometryMaterialToEmptyCellsAssignCommand", CommandType.ElementType) },
                    { "elementGeometryRasterRowColumnSet", ("ElementGeometryRasterRowColumnSetCommand", CommandType.ElementType) },
                    { "elementGeometryRasterRowColumnCheck", ("ElementGeometryRasterRowColumnCheckCommand", CommandType.ElementType) },
                    { "elementGeometryRasterRowSet", ("ElementGeometryRasterRowSetCommand", CommandType.ElementType) },
                    { "elementGeometryRasterRowCheck", ("ElementGeometryRasterRowCheckCommand", CommandType.ElementType) },
                    { "elementGeometryRowsCountSet", ("ElementGeometryRowsCountSetCommand", CommandType.ElementType) },
                    { "elementGeometryReinfLayerAdd", ("ElementGeometryReinfLayerAddCommand", CommandType.ElementType) },
                    { "elementGeometryReinfLayerEdit", ("ElementGeometryReinfLayerEditCommand", CommandType.ElementType) },
                    { "elementGeometryReinfLayerDelete", ("ElementGeometryReinfLayerDeleteCommand", CommandType.ElementType) },
                    { "elementGeometryReinfLayerVectorSet", ("ElementGeometryReinfLayerVectorSetCommand", CommandType.ElementType) },
                    { "elementTypeCopy", ("ElementTypesCopyCommand", CommandType.ElementType) },

                    // functions
                    { "function", ("FunctionCreateDialogCommand", CommandType.AmFunction) },
                    { "functionCopy", ("FunctionsCopyCommand", CommandType.AmFunction) },
                    { "functionImport", ("FunctionImportCommand", CommandType.AmFunction) },
                    { "functionFromFileImport", ("FunctionFromFileImportCommand", CommandType.AmFunction) },
                    { "functionEdit", ("FunctionSettingsEditCommand", CommandType.AmFunction) },
                    { "functionRecord", ("FunctionRecordCreateCommand", CommandType.AmFunction) },
                    { "functionRecordEdit", ("FunctionRecordEditCommand", CommandType.AmFunction) },
                    { "functionRecordsDelete", ("FunctionRecordsDeleteCommand", CommandType.AmFunction) },
                    { "functionRecordsMove", ("FunctionRecordsMoveCommand", CommandType.AmFunction) },
                    { "functionDefinitionChange", ("FunctionDefinitionChangeCommand", CommandType.AmFunction) },
                    { "functionEquation", ("FunctionDefineByEquationCommand", CommandType.AmFunction) },
                    { "functionUnitSwitch", ("FunctionUnitSwitchCommand", CommandType.AmFunction) },
                    { "functionTypeChange", ("FunctionTypeChangeCommand", CommandType.AmFunction) },

                    // global parameters
                    { "globalParameter", ("GlobalParameterCreateCommand", CommandType.GlobalParameter) },

                    // FE mesh parameters
                    { "feMeshParams", ("FEMeshParamsCreateCommand", CommandType.FEMeshParams) },
                    { "feMeshParamsEdit", ("FEMeshParamsEditCommand", CommandType.FEMeshParams) },
                    { "feMeshParamsToGeometryAssign", ("FEMeshParamsToGeometryAssignCommand", CommandType.FEMeshParams, CommandType.Geometry) },
                    { "feMeshParamsCopy", ("FEMeshParamsCopyCommand", CommandType.FEMeshParams) },

                    // load cases
                    { "loadCase", ("LoadCaseCreateCommand", CommandType.AmLoadCase) },
                    { "loadCaseEdit", ("LoadCaseEditCommand", CommandType.AmLoadCase) },
                    { "loadCaseCopy", ("LoadCasesCopyCommand", CommandType.AmLoadCase) },

                    // conditions
                    { "condition", ("BoundaryConditionCreateCommand", CommandType.AmCondition) },
                    { "conditionEdit", ("BoundaryConditionEditCommand", CommandType.AmCondition) },
                    { "conditionMaterialSet", ("BoundaryConditionMaterialSetCommand", CommandType.AmCondition) },
                    { "conditionLoadCaseSet", ("BoundaryConditionLCSetCommand", CommandType.AmCondition) },
                    { "conditionToGeometryAssign", ("BoundaryConditionToGeometryAssignCommand", CommandType.AmCondition, CommandType.Geometry) },
                    { "conditionTypeChange", ("BoundaryConditionTypeChangeCommand", CommandType.AmCondition) },
                    { "conditionVectorSet", ("BoundaryConditionVectorSetCommand", CommandType.AmCondition) },
                    { "conditionFunctionSet", ("BoundaryConditionFunctionSetCommand", CommandType.AmCondition) },
                    { "conditionSubGeneratorEdit", ("BoundaryConditionSubGeneratorEditCommand", CommandType.AmCondition) },
                    { "conditionSubGeneratorRun", ("BoundaryConditionSubGeneratorRunCommand", CommandType.AmCondition) },
                    { "conditionSubGeneratorSet", ("BoundaryConditionSubGeneratorSetCommand", CommandType.AmCondition) },
                    { "conditionCopy", ("BoundaryConditionsCopyCommand", CommandType.AmCondition) },
                    { "conditionLayerAdd", ("BoundaryConditionsLayerAddCommand", CommandType.AmCondition) },
                    { "conditionLayerEdit", ("BoundaryConditionsLayerEditCommand", CommandType.AmCondition) },
                    { "conditionLayerDelete", ("BoundaryConditionsLayerDeleteCommand", CommandType.AmCondition) },

                    // monitors
                    { "monitor", ("MonitorCreateCommand", CommandType.AmMonitor) },
                    { "monitorEdit", ("MonitorEditCommand", CommandType.AmMonitor) },
                    { "monitorToGeometryAssign", ("MonitorToGeometryAssignCommand", CommandType.AmMonitor, CommandType.Geometry) },
                    { "monitorCopy", ("MonitorsCopyCommand", CommandType.AmMonitor) },

                    // selections
                    { "selection", ("SelectionCreateCommand", CommandType.AmSelection) },
                    { "selectionEdit", ("SelectionEditCommand", CommandType.AmSelection) },
                    { "selectionsCopy", ("SelectionsCopyCommand", CommandType.AmSelection) },
                    { "selectionToGeometryAssign", ("SelectionToGeometryAssignCommand", CommandType.AmSelection, CommandType.Geometry) },

                    // solution parameters
                    { "solutionParameters", ("SolutionParametersCreateCommand", CommandType.AmParameters) },
                    { "solutionParametersEdit", ("SolutionParametersEditCommand", CommandType.AmParameters) },
                    { "solutionParametersCopy", ("SolutionParametersCopyCommand", CommandType.AmParameters) },

                    // tasks
                    { "task", ("TaskCreateCommand", CommandType.AmTask) },
                    { "taskEdit", ("TaskEditCommand", CommandType.AmTask) },
                    { "taskRun", ("TaskRunCommand", CommandType.AmTask) },
                    { "taskCopy", ("TasksCopyCommand", CommandType.AmTask) },

                    // task intervals
                    { "interval", ("IntervalCreateCommand", CommandType.AmTask) },
                    { "intervalInsert", ("IntervalInsertCommand", CommandType.AmTask) },
                    { "intervalDelete", ("IntervalDeleteCommand", CommandType.AmTask) },
                    { "intervalUpMove", ("IntervalUpMoveCommand", CommandType.AmTask) },
                    { "intervalDownMove", ("IntervalDownMoveCommand", CommandType.AmTask) },
                    { "intervalEdit", ("IntervalEditCommand", CommandType.AmTask) },
                    { "intervalCopy", ("IntervalCopyCommand", CommandType.AmTask) },
                    { "intervalParametersSet", ("IntervalParametersSetCommand", CommandType.AmTask) },
                    { "intervalLoadCasesAdd", ("IntervalLoadCasesAddCommand", CommandType.AmTask) },
                    { "intervalLoadCaseDelete", ("IntervalLoadCaseDeleteCommand", CommandType.AmTask) },
                    { "intervalLoadCaseEdit", ("IntervalLoadCaseEditCommand", CommandType.AmTask) },
                    { "intervalLoadCaseFunctionSet", ("IntervalLoadCaseFunctionSetCommand", CommandType.AmTask) },
                    { "intervalSubGeneratorEdit", ("IntervalSubGeneratorEditCommand", CommandType.AmTask) },
                    { "intervalSubGeneratorRun", ("IntervalSubGeneratorRunCommand", CommandType.AmTask) },
                    { "intervalSubGeneratorSet", ("IntervalSubGeneratorSetCommand", CommandType.AmTask) },
                    { "intervalConstructionProcessAdd", ("IntervalConstructionProcessAddCommand", CommandType.AmTask) },
                    { "intervalConstructionProcessDelete", ("IntervalConstructionProcessDeleteCommand", CommandType.AmTask) },
                    { "intervalConstructionProcessEdit", ("IntervalConstructionProcessEditCommand", CommandType.AmTask) },
                    { "intervalConstructionDefinitionAdd", ("IntervalConstructionDefinitionAddCommand", CommandType.AmTask) },
                    { "intervalConstructionDefinitionDelete", ("IntervalConstructionDefinitionDeleteCommand", CommandType.AmTask) },
                    { "intervalConstructionDefinitionEdit", ("IntervalConstructionDefinitionEditCommand", CommandType.AmTask) },

                    // regressions
                    { "regression", ("RegressionCreateCommand", CommandType.AmTask) },
                    { "regressionEdit", ("RegressionEditCommand", CommandType.AmTask) },
                    { "regressionInsert", ("RegressionInsertCommand", CommandType.AmTask) },
                    { "regressionDelete", ("RegressionDeleteCommand", CommandType.AmTask) },

                    // task generators
                    { "taskGeneratorSet", ("TaskGeneratorSetCommand", CommandType.AmTask) },
                    { "taskGeneratorEdit", ("TaskGeneratorEditCommand", CommandType.AmTask) },
                    { "taskGeneratorRun", ("TaskGeneratorRunCommand", CommandType.AmTask) },
                    { "taskSubGeneratorSet", ("TaskSubGeneratorSetCommand", CommandType.AmTask) },
                    { "taskSubGeneratorEdit", ("TaskSubGeneratorEditCommand", CommandType.AmTask) },
                    { "taskSubGeneratorRun", ("TaskSubGeneratorRunCommand", CommandType.AmTask) },
                    { "taskSubGeneratorGridRowEdit", ("TaskSubGeneratorGridRowEditCommand", CommandType.AmTask) },
                    { "taskSubGeneratorGridRowAdd", ("TaskSubGeneratorGridRowAddCommand", CommandType.AmTask) },
                    { "taskSubGeneratorGridRowDelete", ("TaskSubGeneratorGridRowDeleteCommand", CommandType.AmTask) },
                    { "taskGeneratorGridRowEdit", ("TaskGeneratorGridRowEditCommand", CommandType.AmTask) },
                    { "taskGeneratorGridRowAdd", ("TaskGeneratorGridRowAddCommand", CommandType.AmTask) },
                    { "taskGeneratorGridRowDelete", ("TaskGeneratorGridRowDeleteCommand", CommandType.AmTask) },

                    // construction process
                    { "constructionProcess", ("ConstructionProcessCreateCommand", CommandType.AmConstructionProcess) },
                    { "constructionProcessEdit", ("ConstructionProcessEditCommand", CommandType.AmConstructionProcess) },
                    { "constructionProcessCopy", ("ConstructionProcessCopyCommand", CommandType.AmConstructionProcess) },
                    { "constructionProcessToGeometryAssign", ("ConstructionProcessToGeometryAssignCommand", CommandType.AmConstructionProcess) },

                    // internal commands
                    { "undo", ("UndoCommand", CommandType.Internal) },
                    { "redo", ("RedoCommand", CommandType.Internal) },
                    { "comment",("CommentToScriptHistoryAddCommand", CommandType.Internal)},
                    { "write", ("ScriptPrintCommand", CommandType.Internal) },

                    // plugins
                    { "plugin", ("PluginNewCommand", CommandType.Plugin) },
                    { "pluginEdit", ("PluginEditCommand", CommandType.Plugin) },
                    { "pluginDelete", ("PluginDeleteCommand", CommandType.Plugin) },
                    { "pluginGridRowEdit", ("PluginGridRowEditCommand", CommandType.Plugin) },
                    { "pluginGridRowAdd", ("PluginGridRowAddCommand", CommandType.Plugin) },
                    { "pluginGridRowDelete", ("PluginGridRowDeleteCommand", CommandType.Plugin) },

                    { "pluginGridAllRowsDelete", ("PluginGridAllRowsDeleteCommand", CommandType.Plugin) },
                    { "pluginFunctionChange", ("PluginFunctionChangeCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorEdit", ("PluginSubGeneratorEditCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorGridRowAdd", ("PluginSubGeneratorGridRowAddCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorGridRowDelete", ("PluginSubGeneratorGridRowDeleteCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorGridRowEdit", ("PluginSubGeneratorGridRowEditCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorRun", ("PluginSubGeneratorRunCommand", CommandType.Plugin) },
                    { "pluginSubGeneratorSet", ("PluginSubGeneratorSetCommand", CommandType.Plugin) },

                    // 3d printers
                    { "printer3d", ("Printer3dDialogCommand", CommandType.Printer3d) },
                    { "printer3dEdit", ("Printer3dEditCommand", CommandType.Printer3d) },
                    { "printer3dRun", ("Printer3dRunCommand", CommandType.Printer3d) },

                    // FE mesh generator commands
                    { "feMeshGeneratorEdit", ("FEMeshGeneratorEditCommand", CommandType.FEMeshGenerator) },

                    // project settings
                    { "projectEdit", ("ProjectEditCommand", CommandType.ProjectSettings) },
                    { "projectFixedContactAdd", ("ProjectFixedContactAddCommand", CommandType.ProjectSettings) },
                    { "projectFixedContactRemove", ("ProjectFixedContactRemoveCommand", CommandType.ProjectSettings) },
                    { "projectFixedContactEdit", ("ProjectFixedContactEditCommand", CommandType.ProjectSettings) },
                    { "projectFixed1dBeam2dShellAdd", ("ProjectFixed1dBeam2dShellAddCommand", CommandType.ProjectSettings) },
                    { "projectFixed1dBeam2dShellRemove", ("ProjectFixed1dBeam2dShellRemoveCommand", CommandType.ProjectSettings) },
                    { "projectFixed1dBeam2dShellEdit", ("ProjectFixed1dBeam2dShellEditCommand", CommandType.ProjectSettings) },
                    { "projectEntityIdsRenumber", ("ProjectEntityIdsRenumberCommand", CommandType.ProjectSettings) },

                    // camera
                    { "fitAll", ("ViewFitAllCommand", CommandType.Camera) },
                    { "viewProjection", ("ViewPredefinedProjectionCommand", CommandType.Camera) }
                };
            } catch {
                // The bare catch accepts every exception type, then this call signals a breakpoint
                // to an attached debugger. Nothing is logged or rethrown, so execution continues
                // and the constructor returns normally. Because the assignment never completed,
                // Dictionary is still null at that point. Later code only sees that null field,
                // not the error that caused it.
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Reverse lookup following the Try pattern: it is given a command class name and finds the
        /// key of the entry that holds it. On a match it returns true and sets key to that entry's
        /// key. When nothing matches it returns false and sets key to null. Both branches assign
        /// key because an out parameter must be set on every path before the method returns.
        /// </summary>
        public static bool TryGetKey(string commandName, out string key) {
            // A plain linear scan of every entry, because the table is indexed by key and offers
            // no index by class name here. The cost therefore grows with the table's size on each
            // call. Entries are visited in whatever order PairDictionary's enumerator produces.
            // The table must have been built, because enumerating a null Dictionary throws
            // NullReferenceException.
            foreach(System.Collections.Generic.KeyValuePair<string, CommandTypeObject> cmd in Dictionary) {
                // String == compares contents ordinally and is case-sensitive, not by reference.
                // So "LayersSortCommand" matches an entry with that exact text, while
                // "layerssortcommand" matches nothing. The check uses each value's command name,
                // never the key, so passing a key such as "rotate" only succeeds if some command
                // name happens to equal it. A null argument matches only an entry whose command
                // name is also null.
                if(cmd.Value.CommandName == commandName) {
                    // The matching entry's key is copied out here. Returning straight away means
                    // that later entries are never examined, so if two entries ever shared a
                    // command name, the first one the enumerator yields decides the result.
                    key = cmd.Key;
                    // Returning at the first match ends the scan early. The average cost of a
                    // successful lookup therefore depends on where the entry sits in the
                    // enumeration order.
                    return true;
                }
            }
            // This line is reached only after every entry has failed to match, including the case
            // of an empty table. The null written here lets callers that ignore the return value
            // still detect that no key was found.
            key = null;
            // False tells the caller that key holds null and that no entry carries the given
            // command name.
            return false;
        }
    }
}
