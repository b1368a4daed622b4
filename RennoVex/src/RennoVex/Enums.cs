using System;

// Enums of the solver interface that the managed classes and the programs use and no file declared.
// Members are the ones their users name.
namespace RennoVex
{
    /// <summary>Where result data is taken from; PostProcess passes the member name as the key.</summary>
    public enum DataLocation
    {
        NONE,
        Nodes,
        Elements,
        Gauss,
        Oedometers,
        OptimizedStrand,
        UserDefined
    }

    /// <summary>Format of a result data type: one value, a vector or a tensor per item.</summary>
    public enum DataFormat
    {
        Native,
        Scalar,
        Vector,
        Tensor
    }

    /// <summary>Kind of result shown; Other stands for none of them.</summary>
    public enum ResultType
    {
        Scalar,
        Evolution,
        Vector,
        Tensor,
        XY_ChartType,
        StaticColor,
        Other
    }

    /// <summary>Entities the post-processor draws of the FE and T3d models.</summary>
    public enum DrawEntityTypes
    {
        DRAW_FE,
        DRAW_T3D_VERTEX,
        DRAW_T3D_CURVE,
        DRAW_T3D_PATCH,
        DRAW_T3D_SURFACE,
        DRAW_T3D_REGION,
        DRAW_T3D_SHELL,
        DRAW_MACRO_NODES,
        DRAW_MACRO_ELEMENTS
    }

    public enum ColorScaleTypes
    {
        Absolute_values_only,
        Negative_to_positive,
        User_defined,
        Standard,
        AllSteps
    }

    public enum ValueFormatTypes
    {
        Automatic,
        General,
        Fixed,
        Exponential
    }

    public enum ValueAlignTypes
    {
        Left,
        Right
    }

    /// <summary>
    /// How a run is asked to stop (None, AfterIteration, AfterStep, ASAP, Force, Immediately,
    /// InternalInterruption) and how it ended (KeepOnGoing, CommandBreak, BreakInFirstRound,
    /// ExceptionFPInstruct, Normally).
    /// </summary>
    public enum StopExecutionMethod
    {
        None,
        AfterIteration,
        AfterStep,
        ASAP,
        Force,
        Immediately,
        InternalInterruption,
        KeepOnGoing,
        CommandBreak,
        BreakInFirstRound,
        ExceptionFPInstruct,
        Normally
    }

    public enum ExecutionState
    {
        Unknown,
        Init,
        Ready,
        Running,
        Paused,
        Interrupted,
        Finished,
        Win32Core
    }

    /// <summary>Task of the kernel a status or location report speaks of.</summary>
    public enum TaskID
    {
        UNKNOWN_TASK,
        SolutionStrategy,
        AnalysisStep,
        IterationStep,
        Results
    }

    public enum TaskStatus
    {
        Started,
        Passed,
        Stopped,
        Finished
    }

    public enum ModelViewStyle
    {
        Filled,
        FilledWithOutline,
        Outline,
        Wireframe,
        Opaque,
        TwoD,
        Invisible
    }

    public enum T3dModelViewStyle
    {
        Wireframe,
        WireFrameSurfaces,
        Surfaces
    }

    public enum DiagramFontWeights
    {
        Normal,
        Bold
    }

    public enum CutPlaneViewStyles
    {
        None,
        Filled,
        Outline
    }

    /// <summary>What a click in the post-processor scene selects.</summary>
    public enum SelectionMode
    {
        None,
        ZoomView,
        SelectNode,
        SelectElement,
        SelectElementIP,
        SelectElementIPInternal,
        Plane,
        Oedometers,
        Elements,
        Shells,
        Solids,
        ShellCrossSections,
        SolidCrossSections,
        BeamCrossSections,
        ZeroLengthElements,
        RigidLinks,
        Posts,
        ConstraintLines,
        Brackets
    }

    /// <summary>Groups of settings a saved scene view carries; flags.</summary>
    [Flags]
    public enum SceneViewGroups
    {
        None = 0,
        General = 1,
        Camera = 2,
        ViewStyle = 4,
        Deformations = 8,
        Cracks = 16,
        Results = 32,
        ColorScales = 64,
        Activities = 128,
        Cuts = 256,
        ValueLimit = 512,
        Clipping = 1024,
        Selections = 2048,
        ALL_OLD = 4096,
        All = General | Camera | ViewStyle | Deformations | Cracks | Results | ColorScales | Activities | Cuts | ValueLimit | Clipping | Selections
    }

    /// <summary>Drawing path of the native test model.</summary>
    public enum OpenGLDrawingMethod
    {
        Immediate,
        DisplayLists,
        VertexArrays,
        VertexBufferObject,
        VBO_and_IBO
    }

    public enum PlaneDefinitionTypes
    {
        ByOriginAndNormal,
        ByTwoVectors,
        ByThreePoints
    }

    public enum ValueLimitsOptions
    {
        CurrentStepMinMax,
        Manual,
        Inverse
    }

    public enum CutPlaneErrorTypes
    {
        PlaneOK,
        NormalVectorIsZero,
        TangentVectorIsZero,
        NormalAndTangent,
        PointsOnTheLine,
        PlanePointsIdentity
    }

    public enum ThreePointsIdentity
    {
        NotIdentical,
        IdentityOfFirstAndSecond,
        IdentityOfFirstAndThird,
        IdentityOfSecondAndThird,
        IdentityOfAll
    }

    public enum PredefinedVectorDirections
    {
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }

    public enum CracksDrawingStyle
    {
        None,
        Invisible,
        WithMultiplier
    }

    public enum SelectMethods
    {
        Rectangle,
        Polygon
    }

    /// <summary>The six forces and moments integrated over a cut plane.</summary>
    public enum IntegratedQuantitiesOnCutPlane
    {
        NormalForce,
        ShearForceY,
        ShearForceZ,
        MomentX,
        MomentY,
        MomentZ
    }

    /// <summary>Options of the kernel's curve fitting.</summary>
    [Flags]
    public enum FittingParams
    {
        None = 0,
        FitNurbsCurveFlag = 1
    }
}

namespace RennoVex
{
    /// <summary>Kind of a selection stored in the kernel's results.</summary>
    public enum SelectionTypes
    {
        slcNodes,
        slcNodesInRegion,
        slcLine,
        slcSurface,
        slcVolume
    }
}
