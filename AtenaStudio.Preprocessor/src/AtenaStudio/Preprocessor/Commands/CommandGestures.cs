using System;
using System.Collections.Generic;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands;

/// <summary>
/// Two-way table between chord text and editor commands. Chord text is compared as whole strings,
/// so "Ctrl+O" and "Ctrl+O, L" are separate entries even though one is a prefix of the other. A
/// comma separates the first chord from the key pressed after it.
/// </summary>
public static class CommandGestures
{
    /// <summary>
    /// Keys are chord strings in the exact form SetupGesture builds, such as "Ctrl+Shift+M, C".
    /// Values are commands, on their own or paired with a parameter. The field is only assigned if
    /// the whole static constructor finishes, so after a failure it stays null.
    /// </summary>
    public static readonly PairDictionary<string, ICommandStruct> Dictionary;

    /// <summary>
    /// Static constructor. Initializes the static CommandGestures class.
    /// </summary>
    static CommandGestures()
    {
        // This runs on first use of the class. Several entries read view models from
        // PreWindowManager.Instance, so those must exist by then. If any of them is missing, the
        // exception goes to the catch below and no table is published.
        try
        {
            // Entries are built in a local and published only at the end, so other code never sees
            // a half-filled table. Entries written as a tuple carry a parameter that is stored
            // with the command. The same command can therefore appear under several chords, one
            // per parameter value (for example EntitiesDeleteCommand with Points, Curves, Surfaces
            // and so on).
            PairDictionary<string, ICommandStruct> gestureDictionary = new PairDictionary<string, ICommandStruct>();

            // New Project
            gestureDictionary.Add("Ctrl+N", ProjectNewCommand.Instance);
            // Open Project
            gestureDictionary.Add("Ctrl+O", ProjectOpenCommand.Instance);
            // Open Recent Project
            gestureDictionary.Add("Ctrl+O, L", ProjectOpenRecentCommand.Instance);
            // Save Project
            gestureDictionary.Add("Ctrl+S", ProjectSaveCommand.Instance);
            // Exit
            gestureDictionary.Add("Ctrl+Q", ExitCommand.Instance);

            // Import ATENA 2D
            gestureDictionary.Add("Ctrl+I, A", (ImportCommand.Instance, "PRE"));
            // Import DXF
            gestureDictionary.Add("Ctrl+I, D", (ImportCommand.Instance, "DXF"));
            // Import 2D MESH
            gestureDictionary.Add("Ctrl+I, E", (ImportCommand.Instance, "ATENA 2D"));
            // Import 3D MESH
            gestureDictionary.Add("Ctrl+I, F", (ImportCommand.Instance, "ATENA 3D"));
            // Import IFC
            gestureDictionary.Add("Ctrl+I, I", (ImportCommand.Instance, "IFC"));
            // Import IGES
            gestureDictionary.Add("Ctrl+I, S", (ImportCommand.Instance, "IGES"));
            // Import GiD project
            gestureDictionary.Add("Ctrl+I, G", (ImportCommand.Instance, "GIDproject"));
            // Import GiD materials
            gestureDictionary.Add("Ctrl+I, M", (ImportCommand.Instance, "GIDmaterials"));
            // Import GiD problem data
            gestureDictionary.Add("Ctrl+I, B", (ImportCommand.Instance, "GIDproblemData"));
            // Import GiD geometry
            gestureDictionary.Add("Ctrl+I, O", (ImportCommand.Instance, "GIDgeometry"));
            // Import GiD condition
            gestureDictionary.Add("Ctrl+I, C", (ImportCommand.Instance, "GIDcondition"));
            // Import 3D Printer
            gestureDictionary.Add("Ctrl+I, P", Printer3dDialogCommand.Instance);
            // Import Last Imported File
            gestureDictionary.Add("Ctrl+I, L", ImportRecentCommand.Instance);

            // Model Undo
            gestureDictionary.Add("Ctrl+Z", UndoCommand.Instance);
            // Model Redo
            gestureDictionary.Add("Ctrl+Y", RedoCommand.Instance);

            // Copy To Clipboard
            gestureDictionary.Add("Ctrl+C", CopyToClipboardCommand.Instance);

            // Model View
            gestureDictionary.Add("Ctrl+W, V", (PreWindowManager.Instance.MainMenuVM.CreateNewWindowCommand, AnchorableWindows.ModelView.ToString()));

            // Points Create
            gestureDictionary.Add("Ctrl+P, N", PointsCreateCommand.Instance);
            // Points From Mesh Release
            gestureDictionary.Add("Ctrl+P, R", PointsFromMeshReleaseCommand.Instance);
            // Points To Curve Mesh Force
            gestureDictionary.Add("Ctrl+P, F", (EntitiesToMeshForceCommand.Instance, ForceMeshMode.PointsToCurveMesh));
            // Entities Delete
            gestureDictionary.Add("Ctrl+P, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmPoint));

            // Lines Create
            gestureDictionary.Add("Ctrl+C, L", LinesCreateCommand.Instance);
            // Circular Arcs Create
            gestureDictionary.Add("Ctrl+C, A", CircularArcsCreateCommand.Instance);
            // Nurbs Curves Through ControlPoints Create
            gestureDictionary.Add("Ctrl+C, N", NurbsCurvesThroughSPsCreateCommand.Instance);
            // Curves Reverse
            gestureDictionary.Add("Ctrl+C, V", CurvesReverseCommand.Instance);
            // Curves Beam Vectors Change
            gestureDictionary.Add("Ctrl+C, B", CurvesBeamVectorChangeCommand.Instance);
            // Curves Subdivide
            gestureDictionary.Add("Ctrl+C, S", CurvesSubdivideCommand.Instance);
            // Curves Compose
            gestureDictionary.Add("Ctrl+C, C", CurvesComposeCommand.Instance);
            // Curves Decompose
            gestureDictionary.Add("Ctrl+C, U", CurvesDecomposeCommand.Instance);
            // Curves To Surface Mesh Force
            gestureDictionary.Add("Ctrl+C, F", (EntitiesToMeshForceCommand.Instance, ForceMeshMode.CurvesToSurfaceMesh));
            // Curves From Mesh Release
            gestureDictionary.Add("Ctrl+C, R", CurvesFromMeshReleaseCommand.Instance);
            // Curves On Surface Project
            gestureDictionary.Add("Ctrl+C, P", CurvesOnSurfaceProjectCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Ctrl+C, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmCurve));

            // Surfaces By Edges Create
            gestureDictionary.Add("Ctrl+S, E", SurfacesByEdgesCreateCommand.Instance);
            // Ruled Surfaces Create
            gestureDictionary.Add("Ctrl+S, R", RuledSurfacesCreateCommand.Instance);
            // Surfaces Hole Add
            gestureDictionary.Add("Ctrl+S, H", SurfacesHoleCommand.Instance);
            // Surfaces Trim
            gestureDictionary.Add("Ctrl+S, T", SurfacesTrimCommand.Instance);
            // Surfaces Shell Vectors Change
            gestureDictionary.Add("Ctrl+S, S", SurfacesShellVectorChangeCommand.Instance);
            // Surfaces Subdivide
            gestureDictionary.Add("Ctrl+S, I", SurfaceSubdivideCommand.Instance);
            // Surfaces Boundary Rotate
            gestureDictionary.Add("Ctrl+S, B", SurfacesBoundaryRotateCommand.Instance);
            // Surfaces Normal Vectors Change
            gestureDictionary.Add("Ctrl+S, N", SurfacesNormalChangeCommand.Instance);
            // Surfaces Editable Show
            gestureDictionary.Add("Ctrl+Shift+S, H", HoleSurfacesTempShowCommand.Instance);
            // Surfaces Non-Editable Show
            gestureDictionary.Add("Ctrl+Shift+S, B", BackgroundSurfacesTempShowCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Ctrl+S, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmSurface));

            // Solids By Surfaces Create
            gestureDictionary.Add("Ctrl+V, F", SolidsBySurfacesCreateCommand.Instance);
            // Ruled Solids Create
            gestureDictionary.Add("Ctrl+V, R", RuledSolidsCreateCommand.Instance);
            // Holes In Solid Create
            gestureDictionary.Add("Ctrl+V, H", HoleInSolidCreateCommand.Instance);
            // Solids Shell Vectors Change
            gestureDictionary.Add("Ctrl+V, S", SolidsShellVectorsChangeCommand.Instance);
            // Solids Beam Vectors Change
            gestureDictionary.Add("Ctrl+V, B", SolidsBeamVectorsChangeCommand.Instance);
            // Extrudable Make
            gestureDictionary.Add("Ctrl+V, E", (ExtrudableMakeCommand.Instance, EntityDataTypes.GmSolid));
            // Solids Editable Show
            gestureDictionary.Add("Ctrl+Shift+V, H", HoleSolidsTempShowCommand.Instance);
            // Shell Top Surfaces Editable Show
            gestureDictionary.Add("Ctrl+Shift+V, S", ShellTopSurfacesTempShowCommand.Instance);
            // Beam Front - Top Surfaces Editable Show
            gestureDictionary.Add("Ctrl+Shift+V, B", BeamFrontTopSurfacesTempShowCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Ctrl+V, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmSolid));

            // Interfaces2d Create
            gestureDictionary.Add("Ctrl+J, N", Interfaces2dCreateCommand.Instance);
            // Interfaces2d AutoCreate
            gestureDictionary.Add("Ctrl+J, A", Interfaces2dAutoCreateCommand.Instance);
            // Interfaces2d Extrudable Make
            gestureDictionary.Add("Ctrl+J, E", Interfaces2dExtrudableMakeCommand.Instance);
            // Interfaces2d Swap
            gestureDictionary.Add("Ctrl+J, S", Interfaces2dSwapCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Ctrl+J, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmInterface2d));

            // Interfaces3d Create
            gestureDictionary.Add("Ctrl+K, N", Interfaces3dCreateCommand.Instance);
            // Interfaces3d AutoCreate
            gestureDictionary.Add("Ctrl+K, A", Interfaces3dAutoCreateCommand.Instance);
            // Interface3d's Solid Extrudable Make
            gestureDictionary.Add("Ctrl+K, E", (ExtrudableMakeCommand.Instance, EntityDataTypes.GmInterface3d));
            // Interfaces3d Swap
            gestureDictionary.Add("Ctrl+K, S", Interfaces3dSwapCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Ctrl+K, D", (EntitiesDeleteCommand.Instance, EntityDataTypes.GmInterface3d));

            // Entities Translate
            gestureDictionary.Add("Ctrl+O, T", EntitiesTranslateCommand.Instance);
            // Entities Scale
            gestureDictionary.Add("Ctrl+O, S", EntitiesScaleCommand.Instance);
            // Entities Rotate
            gestureDictionary.Add("Ctrl+O, R", EntitiesRotateCommand.Instance);
            // Entities Collapse
            gestureDictionary.Add("Ctrl+O, C", EntitiesCollapseCommand.Instance);
            // Entities Copy
            gestureDictionary.Add("Ctrl+O, D", EntitiesCopyCommand.Instance);
            // Entities Separate
            gestureDictionary.Add("Ctrl+O, U", EntitiesSeparateCommand.Instance);
            // Geometry Duplicities Select
            gestureDictionary.Add("Ctrl+Shift+D", GeometryDuplicitiesSelectCommand.Instance);
            // Measure Lenght
            gestureDictionary.Add("Ctrl+O, M", LengthMeasureCommand.Instance);
            // Ray Cast
            gestureDictionary.Add("Ctrl+O, Y", RayCastCommand.Instance);
            // Geometry Information Get
            gestureDictionary.Add("Ctrl+O, I", GeometryInformationGetCommand.Instance);
            // Geometry By Geometry Subdivide
            gestureDictionary.Add("Ctrl+O, P", GeometryByGeometrySubdivideCommand.Instance);
            // Renumber Entity IDs
            gestureDictionary.Add("Ctrl+O, N", ProjectEntityIdsRenumberCommand.Instance);
            // Geometry Topology Check
            gestureDictionary.Add("Ctrl+O, V", GeometryTopologyCheckCommand.Instance);
            // Geometry Topology Repair
            gestureDictionary.Add("Ctrl+O, F", GeometryTopologyRepairCommand.Instance);
            // Entities Delete
            gestureDictionary.Add("Del", EntitiesDeleteCommand.Instance);
            // Geometry By Geometry Subdivide G
            gestureDictionary.Add("Ctrl+O, G", (GeometryByGeometrySubdivideCommand.Instance, false));
            // Geometry By Geometry Subdivide H
            gestureDictionary.Add("Ctrl+O, H", (GeometryByGeometrySubdivideCommand.Instance, true));

            // Liner-elastic Isotropic Material Dialog
            gestureDictionary.Add("Ctrl+M, C", (MaterialDialogCommand.Instance, MaterialType.Elastic));
            // Liner-elastic Orthotropic Material Dialog
            gestureDictionary.Add("Ctrl+M, R", (MaterialDialogCommand.Instance, MaterialType.LinElastOrthotropic));
            // 3D Solid Material Dialog
            gestureDictionary.Add("Ctrl+M, S", (MaterialDialogCommand.Instance, MaterialType.Solid3D));
            // OOFEM
            gestureDictionary.Add("Ctrl+M, O", (MaterialDialogCommand.Instance, MaterialType.Oofem));
            // Liner-elastic Sectional Material Dialog
            gestureDictionary.Add("Ctrl+M, L", (MaterialDialogCommand.Instance, MaterialType.SectionMaterials));
            // Elastoplastic Material Dialog
            gestureDictionary.Add("Ctrl+M, E", (MaterialDialogCommand.Instance, MaterialType.Elastoplastic));
            // 3D Plastic Material Dialog
            gestureDictionary.Add("Ctrl+M, I", (MaterialDialogCommand.Instance, MaterialType.Plastic3d));
            // Porous Isotropic Material Dialog
            gestureDictionary.Add("Ctrl+M, P", (MaterialDialogCommand.Instance, MaterialType.PorousIsotropic));
            // Poroelastic 2D Material Dialog
            gestureDictionary.Add("Ctrl+M, T", (MaterialDialogCommand.Instance, MaterialType.Poroelastic2d));
            // Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M", MaterialsAllTempShowCommand.Instance);
            // Liner-elastic Isotropic Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, C", (MaterialTypeTempShowCommand.Instance, MaterialType.Elastic));
            // Liner-elastic Orthotropic Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, R", (MaterialTypeTempShowCommand.Instance, MaterialType.LinElastOrthotropic));
            // 3D Solid Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, S", (MaterialTypeTempShowCommand.Instance, MaterialType.Solid3D));
            // OOFEM Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, O", (MaterialTypeTempShowCommand.Instance, MaterialType.Oofem));
            // Liner-elastic Sectional Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, L", (MaterialTypeTempShowCommand.Instance, MaterialType.SectionMaterials));
            // Elastoplastic Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, E", (MaterialTypeTempShowCommand.Instance, MaterialType.Elastoplastic));
            // 3D Plastic Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, I", (MaterialTypeTempShowCommand.Instance, MaterialType.Plastic3d));
            // Porous Isotropic Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, P", (MaterialTypeTempShowCommand.Instance, MaterialType.PorousIsotropic));
            // Poroelastic 2D Materials Editable Show
            gestureDictionary.Add("Ctrl+Shift+M, T", (MaterialTypeTempShowCommand.Instance, MaterialType.Poroelastic2d));

            // Element Types All Hided
            gestureDictionary.Add("Ctrl+Shift+E, T", ElementTypesAllTempShowCommand.Instance);
            // Beam Undefined Element Type Create
            gestureDictionary.Add("Ctrl+B, U", (ElementTypeCreateCommand.Instance, BEMainType.ProxyType));
            // Euler-Bernoulli Beam Element Type Create
            gestureDictionary.Add("Ctrl+B, B", (ElementTypeCreateCommand.Instance, BEMainType.BeamType));
            // Plane Stress Membrane Element Type Create
            gestureDictionary.Add("Ctrl+B, C", (ElementTypeCreateCommand.Instance, BEMainType.WallType));
            // Plate Element Type Create
            gestureDictionary.Add("Ctrl+B, P", (ElementTypeCreateCommand.Instance, BEMainType.PlateType));
            // Shell Element Type Create
            gestureDictionary.Add("Ctrl+B, S", (ElementTypeCreateCommand.Instance, BEMainType.SlabType));
            // Solid Undefined Element Type Create
            gestureDictionary.Add("Ctrl+B, W", (ElementTypeCreateCommand.Instance, BEMainType.ProxyType));
            // All Beam Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, A", (ElementTypeMainTypeTempShowCommand.Instance, ElementMainType.BEType));
            // Beam Undefined Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, U", (BETypeMainTypeTempShowCommand.Instance, BEMainType.ProxyType));
            // Euler-Bernoulli Beam Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, B", (BETypeMainTypeTempShowCommand.Instance, BEMainType.BeamType));
            // Undefined Plane Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, C", (BETypeMainTypeTempShowCommand.Instance, BEMainType.WallType));
            // Plate Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, P", (BETypeMainTypeTempShowCommand.Instance, BEMainType.PlateType));
            // Shell Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, S", (BETypeMainTypeTempShowCommand.Instance, BEMainType.SlabType));
            // Solid Undefined Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+B, W", (BETypeMainTypeTempShowCommand.Instance, BEMainType.ProxyType));
            // Reinforcement Undefined Element Type Create
            gestureDictionary.Add("Ctrl+R, B", (ElementTypeCreateCommand.Instance, REMainType.BarType));
            // Embedded Bar or Tendon Element Type Create
            gestureDictionary.Add("Ctrl+R, T", (ElementTypeCreateCommand.Instance, REMainType.TendonType));
            // Embedded Cable Element Type Create
            gestureDictionary.Add("Ctrl+R, C", (ElementTypeCreateCommand.Instance, REMainType.CircumferentialBar));
            // Structural Bar or Tendon Element Type Create
            gestureDictionary.Add("Ctrl+R, M", (ElementTypeCreateCommand.Instance, REMainType.MeshType));
            // Structural Cable Element Type Create
            gestureDictionary.Add("Ctrl+R, R", (ElementTypeCreateCommand.Instance, REMainType.RadialMembrane));
            // All Reinforcement Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, A", (ElementTypeMainTypeTempShowCommand.Instance, ElementMainType.REType));
            // Reinforcement Undefined Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, B", (RETypeMainTypeTempShowCommand.Instance, REMainType.BarType));
            // Embedded Bar or Tendon Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, T", (RETypeMainTypeTempShowCommand.Instance, REMainType.TendonType));
            // Embedded Cable Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, C", (RETypeMainTypeTempShowCommand.Instance, REMainType.CircumferentialBar));
            // Structural Bar or Tendon Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, M", (RETypeMainTypeTempShowCommand.Instance, REMainType.MeshType));
            // Structural Cable Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, R", (RETypeMainTypeTempShowCommand.Instance, REMainType.RadialMembrane));
            // Approximated Inner Reinforcement Editable Show
            gestureDictionary.Add("Ctrl+Shift+R, F", ApproximatedReinfsTempShowCommand.Instance);
            // Spring Point Element Type Create
            gestureDictionary.Add("Ctrl+Z, P", (ElementTypeCreateCommand.Instance, SpringMainType.SpringPointType));
            // Spring Curve Element Type Create
            gestureDictionary.Add("Ctrl+Z, C", (ElementTypeCreateCommand.Instance, SpringMainType.SpringCurveType));
            // Spring Surface Element Type Create
            gestureDictionary.Add("Ctrl+Z, S", (ElementTypeCreateCommand.Instance, SpringMainType.SpringSurfaceType));
            // All Spring Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Z, A", (ElementTypeMainTypeTempShowCommand.Instance, ElementMainType.SpringType));
            // Spring Point Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Z, P", (SpringTypeMainTypeTempShowCommand.Instance, SpringMainType.SpringPointType));
            // Spring Curve Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Z, C", (SpringTypeMainTypeTempShowCommand.Instance, SpringMainType.SpringCurveType));
            // Spring Surface Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Z, S", (SpringTypeMainTypeTempShowCommand.Instance, SpringMainType.SpringSurfaceType));
            // 2D Interface Element Type Create
            gestureDictionary.Add("Ctrl+Y, S", (ElementTypeCreateCommand.Instance, InterfaceMainType.Interface2D));
            // 3D Interface Element Type Create
            gestureDictionary.Add("Ctrl+Y, V", (ElementTypeCreateCommand.Instance, InterfaceMainType.Interface3D));
            // All Interface Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Y, A", (ElementTypeMainTypeTempShowCommand.Instance, ElementMainType.InterfaceType));
            // 2D Interface Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Y, S", (InterfaceTypeMainTypeTempShowCommand.Instance, InterfaceMainType.Interface2D));
            // 3D Interface Elements Editable Show
            gestureDictionary.Add("Ctrl+Shift+Y, V", (InterfaceTypeMainTypeTempShowCommand.Instance, InterfaceMainType.Interface3D));

            // FEMesh2dParams Point Create
            gestureDictionary.Add("Ctrl+E, P", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size)));
            // Curve FEMesh2dParams Create
            gestureDictionary.Add("Ctrl+E, C", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Size)));
            // Surface FEMesh2dParams Create
            gestureDictionary.Add("Ctrl+E, S", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Size)));
            // Solid FEMesh2dParams Create
            gestureDictionary.Add("Ctrl+E, V", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Size)));
            // All T2D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+E, A", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Size)));
            // Point T2D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+E, P", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size)));
            // Curve T2D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+E, C", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Size)));
            // Surface T2D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+E, S", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Size)));
            // Solid T2D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+E, V", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Size)));
            // Surface FEMesh3dParams Long Create
            gestureDictionary.Add("Ctrl+G, S", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Type)));
            // Solid FEMesh3dParams Long Create
            gestureDictionary.Add("Ctrl+G, V", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Type)));
            // All L3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+G, A", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Type)));
            // Surface L3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+G, S", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Type)));
            // Solid L3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+G, V", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Type)));
            // Point H3D FEMeshParams Create
            gestureDictionary.Add("Ctrl+H, P", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Advanced)));
            // Curve H3D FEMeshParams Create
            gestureDictionary.Add("Ctrl+H, C", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Advanced)));
            // Surface H3D FEMeshParams Create
            gestureDictionary.Add("Ctrl+H, S", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Advanced)));
            // Solid H3D FEMeshParams Create
            gestureDictionary.Add("Ctrl+H, V", (FEMeshParamsCreateCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Advanced)));
            // All H3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+H, A", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.All, FEMeshParamsType.Advanced)));
            // Point H3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+H, P", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Advanced)));
            // Curve H3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+H, C", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Advanced)));
            // Surface H3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+H, S", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Advanced)));
            // Solid H3D FEMeshParams Editable Show
            gestureDictionary.Add("Ctrl+Shift+H, V", (FEMeshParamsTypeTempShowCommand.Instance, new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Advanced)));
            // This begins the loads and conditions group under Ctrl+L. Plain "Ctrl+L" is a
            // separate entry further down and does not clash with these two-key chords.
            gestureDictionary.Add("Ctrl+L, N", LoadCaseCreateCommand.Instance);
            // Concentrated Loading Create
            gestureDictionary.Add("Ctrl+L, P", (BoundaryConditionCreateCommand.Instance, ConditionSubject.Point));
            // Constraints Create
            gestureDictionary.Add("Ctrl+L, C", (BoundaryConditionCreateCommand.Instance, ConditionSubject.Curve));
            // Supports Create
            gestureDictionary.Add("Ctrl+L, S", (BoundaryConditionCreateCommand.Instance, ConditionSubject.Surface));
            // Volumes Create
            gestureDictionary.Add("Ctrl+L, V", (BoundaryConditionCreateCommand.Instance, ConditionSubject.Solid));
            // Fluxes Creat
            gestureDictionary.Add("Ctrl+L, R", (BoundaryConditionCreateCommand.Instance, ConditionSubject.Reinforcement));
            // All Editable Loads Show
            gestureDictionary.Add("Ctrl+Shift+L, A", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.All));
            // Concentrated Loading Editable Show
            gestureDictionary.Add("Ctrl+Shift+L, P", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.Point));
            // Constraints Editable Show
            gestureDictionary.Add("Ctrl+Shift+L, C", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.Curve));
            // Supports Editable Show
            gestureDictionary.Add("Ctrl+Shift+L, S", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.Surface));
            // Volumes Editable Show
            gestureDictionary.Add("Ctrl+Shift+L, V", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.Solid));
            // Fluxes Editable Show
            gestureDictionary.Add("Ctrl+Shift+L, R", (BoundaryConditionsTempShowCommand.Instance, ConditionSubject.Reinforcement));
            // Create Selection Set
            gestureDictionary.Add("Ctrl+U, N", SelectionCreateCommand.Instance);
            // Point Results Monitor Create
            gestureDictionary.Add("Ctrl+N, P", (MonitorCreateCommand.Instance, MonitorSubject.Point));
            // Curve Results Monitor Create
            gestureDictionary.Add("Ctrl+N, C", (MonitorCreateCommand.Instance, MonitorSubject.Curve));
            // Surface Results Monitor Create
            gestureDictionary.Add("Ctrl+N, S", (MonitorCreateCommand.Instance, MonitorSubject.Surface));
            // Solid Results Monitor Create
            gestureDictionary.Add("Ctrl+N, V", (MonitorCreateCommand.Instance, MonitorSubject.Solid));
            // Reinforcement Results Monitor Create
            gestureDictionary.Add("Ctrl+N, R", (MonitorCreateCommand.Instance, MonitorSubject.Reinforcement));
            // All Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, A", (MonitorsTempShowCommand.Instance, MonitorSubject.All));
            // Point Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, P", (MonitorsTempShowCommand.Instance, MonitorSubject.Point));
            // Curve Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, C", (MonitorsTempShowCommand.Instance, MonitorSubject.Curve));
            // Surface Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, S", (MonitorsTempShowCommand.Instance, MonitorSubject.Surface));
            // Solid Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, V", (MonitorsTempShowCommand.Instance, MonitorSubject.Solid));
            // Reinforcement Results Monitors Show
            gestureDictionary.Add("Ctrl+Shift+N, R", (MonitorsTempShowCommand.Instance, MonitorSubject.Reinforcement));
            // Solution Parameters Create
            gestureDictionary.Add("Ctrl+T, S", SolutionParametersCreateCommand.Instance);
            // Task Create
            gestureDictionary.Add("Ctrl+T, T", TaskCreateCommand.Instance);
            // Function Create
            gestureDictionary.Add("Ctrl+T, F", FunctionCreateDialogCommand.Instance);
            // Project Settings Dialog
            gestureDictionary.Add("Ctrl+P, S", ProjectSettingsDialogCommand.Instance);
            // User Settings Dialog
            gestureDictionary.Add("Ctrl+U, P", UserPreferencesDialogCommand.Instance);
            // About Dialog
            gestureDictionary.Add("Ctrl+A, D", AboutDialogCommand.Instance);
            // Show Direct Mesh Input in Main View
            gestureDictionary.Add("Ctrl+T, I", (T3dInputViewCommand.Instance, T3dMeshModes.FEMesh));
            // Hide Direct Mesh Input in Main View
            gestureDictionary.Add("Ctrl+F, I", (T3dInputViewCommand.Instance, T3dMeshModes.T3dGeometry));
            // Show Direct Mesh Preview in Main View
            gestureDictionary.Add("Ctrl+T, P", (T3dPreviewCommand.Instance, T3dMeshModes.FEMesh));
            // Hide Direct Mesh Preview in Main View
            gestureDictionary.Add("Ctrl+F, P", (T3dPreviewCommand.Instance, T3dMeshModes.T3dGeometry));

            // Root Layer Add
            gestureDictionary.Add("Ctrl+L", RootLayerAddCommand.Instance);
            // Execute Script: the script window on screen, which Open and Load default layout make anew
            gestureDictionary.Add("Ctrl+E", (new RelayCommand(p => PreWindowManager.Instance.ScriptWindowVM.ExecuteScriptCommand.Execute(p),
                p => PreWindowManager.Instance.ScriptWindowVM?.ExecuteScriptCommand.CanExecute(p) == true), null));
            // Zoom In
            gestureDictionary.Add("Ctrl+Z, I", ViewZoomInCommand.Instance);
            // Zoom Out
            gestureDictionary.Add("Ctrl+Z, O", ViewZoomOutCommand.Instance);
            // Zoom Window
            gestureDictionary.Add("Ctrl+Z, W", ViewZoomWindowCommand.Instance);
            // Fit All
            gestureDictionary.Add("Ctrl+F, A", ViewFitAllCommand.Instance);
            // Fit Selected
            gestureDictionary.Add("Ctrl+F, S", ViewFitSelectedCommand.Instance);
            // Rotate
            gestureDictionary.Add("Ctrl+R", ViewRotateCommand.Instance);
            // Pan
            gestureDictionary.Add("Ctrl+P", ViewPanCommand.Instance);
            // Set Light Position
            gestureDictionary.Add("Ctrl+L, L", LightPositionSetCommand.Instance);

            // Select Points
            gestureDictionary.Add("Ctrl+Shift+P", (SelectCommand.Instance, SelectionEntityType.Points));
            // Select Curves
            gestureDictionary.Add("Ctrl+Shift+C", (SelectCommand.Instance, SelectionEntityType.Curves));
            // Select Surfaces
            gestureDictionary.Add("Ctrl+Shift+S", (SelectCommand.Instance, SelectionEntityType.Surfaces));
            // Select Solids
            gestureDictionary.Add("Ctrl+Shift+V", (SelectCommand.Instance, SelectionEntityType.Solids));
            // Select Interfaces2d
            gestureDictionary.Add("Ctrl+Shift+J", (SelectCommand.Instance, SelectionEntityType.Interfaces2d));
            // Select Interfaces3d
            gestureDictionary.Add("Ctrl+Shift+K", (SelectCommand.Instance, SelectionEntityType.Interfaces3d));

            // This is ProjectOpenCommand with the parameter true. It is a separate entry from the
            // bare "Ctrl+O" binding, so GetGesture returns "Ctrl+D, R" only when asked for exactly
            // that pair.
            gestureDictionary.Add("Ctrl+D, R", (ProjectOpenCommand.Instance, true));

            // Publishing happens only after every Add has succeeded. If any Add throws, the field
            // stays null and every method below fails on its first access to Dictionary.
            Dictionary = gestureDictionary;
        }
        catch
        {
            // This breaks into an attached debugger so a failed table build is noticed during
            // development. Execution then continues with Dictionary unset.
            System.Diagnostics.Debugger.Break();
        }
    }

    /// <summary>
    /// Returns the chord text shown for a command in menus. It first looks for the exact command
    /// and parameter pair. If that is not found, it falls back to the command registered with a
    /// null parameter, so a command bound once without a parameter still shows its chord whatever
    /// parameter the menu passes. It returns an empty string when neither is bound.
    /// </summary>
    public static string GetGesture(ICommand command, object commandParameter)
    {
        // The exact pair wins, so a parameterised binding such as (ImportCommand, "DXF") shows
        // "Ctrl+I, D" rather than any generic chord.
        if (Dictionary.ContainsValue((command, commandParameter)))
            return Dictionary[(command, commandParameter)];
        // This fallback covers entries stored with an explicit null parameter, such as the
        // script-execution binding under "Ctrl+E".
        if (Dictionary.ContainsValue((command, null)))
            return Dictionary[(command, null)];
        // The empty string means "no shortcut", and callers can show it as-is without a null
        // check.
        return string.Empty;
    }

    /// <summary>
    /// Runs the command bound to a complete chord string. It returns true only when the chord is in
    /// the table and the command was started. It returns false for unknown or still-incomplete
    /// chords, so the caller can keep collecting keys or pass the input on.
    /// </summary>
    public static bool ExecuteCommand(string gesture)
    {
        // Only exact matches count. A first chord such as "Ctrl+O" runs its own entry if it has
        // one, even though longer chords start with it.
        if (Dictionary.ContainsKey(gesture))
        {
            // Execute runs on the stored entry, so any bound parameter goes along with it.
            // Exceptions from the command pass through to the caller, and true is not returned in
            // that case.
            Dictionary[gesture].Execute();
            // Reached only after Execute returns normally.
            return true;
        }
        else
            return false;
    }
        
    /// <summary>
    /// Builds chord text from the keys pressed while Ctrl is held. The result always starts with
    /// "Ctrl+". Shift appears once, after Ctrl, and only on the first chord. Keys are joined with
    /// ", ". For example, shiftDown false with keys [O, L] gives "Ctrl+O, L", and shiftDown true
    /// with [M, C] gives "Ctrl+Shift+M, C".
    /// </summary>
    public static string SetupGesture(bool shiftDown, List<Key> keys)
    {
        // Ctrl is assumed to be down, so this builder never produces table entries that lack Ctrl,
        // such as "Del".
        string result = "Ctrl+";

        // Shift is applied to the whole chord. Each listed key gets no modifier of its own.
        if (shiftDown)
        {
            result += "Shift+";
        }

        // With an empty list the result is just "Ctrl+" or "Ctrl+Shift+", which matches no table
        // entry, so ExecuteCommand returns false for it.
        for (int i = 0; i < keys.Count; i++)
        {
            // This uses the WPF Key enum name, so it matches table text only where that name
            // equals the letter used there (A–Z). Other keys produce names like "D1" or "Delete".
            result += keys[i].ToString();
            // No separator after the last key, so the text matches table entries exactly, with no
            // trailing ", ".
            if (i != keys.Count - 1)
            {
                // The comma-space separator must match the spacing used in every table key. For
                // example, "Ctrl+O,L" would not match.
                result += ", ";
            }
        }
        // The result is meant to be passed to ExecuteCommand, or compared with GetGesture output.
        return result;
    }
}
