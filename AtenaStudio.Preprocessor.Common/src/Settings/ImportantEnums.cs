namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Choice of predictor for each load step of a nonlinear analysis. The explicit values 0 and 1
    /// are the stored numbers, so a member must not be renumbered or reordered once settings have
    /// been saved with it.
    /// </summary>
    public enum PredictorType // type of predictor in the case of non-linear analyses
    {
        /// <summary>
        /// Elastic
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ElasticE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Elastic = 0,
        /// <summary>
        /// Tangential
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "TangentialE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Tangential = 1,
    }

    /// <summary>
    /// How many incremental results are kept. Values 0 to 3 run from keeping the most to keeping
    /// none, and each number is what gets stored, so adding a mode means appending a new value
    /// rather than inserting one.
    /// </summary>
    public enum SavingMode // settings of saving incremental results
    {
        /// <summary>
        /// Save all
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SaveAllE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        SaveAll = 0,

        /// <summary>
        /// Save each n-th + last one
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SaveEachNthPlusLastOneE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        SaveEachNthPlusLastOne = 1,

        /// <summary>
        /// Save last one
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SaveLastOneE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        SaveLastOne = 2,

        /// <summary>
        /// Without saving
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "WithoutSavingE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        WithoutSaving = 3
    }
    
    /// <summary>
    /// Orientation along the defined points in which stresses and strains are evaluated. Each
    /// member carries the same keyword for the input file and for import, so a change to one
    /// attribute must be matched in the other or written and imported files will disagree.
    /// </summary>
    public enum StressStrainDirection // which way the needed stresses and strains are calculated with respect to specified points
    {
        /// <summary>
        /// Start to end
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "START_TO_END")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "START_TO_END")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StartToEndE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StartToEnd = 0,

        /// <summary>
        /// End to start
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "END_TO_START")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "END_TO_START")]
        [System.ComponentModel.DataAnnotations.Display(Name = "EndToStartE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        EndToStart = 1
    }
    
    /// <summary>
    /// Side from which prestressing is applied. The keyword is shared by the input file and import,
    /// and the display label of BothNode differs from its keyword, so the label cannot be used to
    /// build the file text.
    /// </summary>
    public enum PrestressingDirection // Direction in which is the prestraining defined
    {
        /// <summary>
        /// Prestressing direction: Start node
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "START_NODE")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "START_NODE")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StartNodeE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StartNode = 0,

        /// <summary>
        /// Prestressing direction: End node
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "END_NODE")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "END_NODE")]
        [System.ComponentModel.DataAnnotations.Display(Name = "EndNodeE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        EndNode = 1,

        /// <summary>
        /// Prestressing direction: Both nodes - length
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "START_AND_END_NODE")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "START_AND_END_NODE")]
        [System.ComponentModel.DataAnnotations.Display(Name = "BothNodeE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        BothNode = 2
    }

    /// <summary>
    /// Degree of the tetrahedron and triangle elements made by the mesh generator. Numbering starts
    /// at 1 rather than 0, so a default enum value of 0 matches neither member and must be set
    /// explicitly.
    /// </summary>
    public enum T3dElementDegree // Level of individual tetrahedron and triangle elements
    { 
        /// <summary>
        /// Linear elements
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Linear")]
        Linear = 1,

        /// <summary>
        /// Quadratic - 10/6 nodes elements
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Quadratic")]
        Quadratic = 2
    }

    /// <summary>
    /// Bit flags, so MeshSize and Connectivity may be combined; MeshSize | Connectivity gives 3.
    /// None is 0, so testing it with HasFlag is always true and an equality check is needed
    /// instead.
    /// </summary>
    [System.Flags]
    public enum T3dWeighting // Weighting Factors
    {
        /// <summary>
        /// no weighting
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "No weighting")]
        None = 0,

        /// <summary>
        /// w.r.t. mesh size
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Mesh size")]
        MeshSize = 1,

        /// <summary>
        /// w.r.t. connectivity
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Connectivity")]
        Connectivity = 2
    }

    /// <summary>
    /// Bit flags for extra mesh generator output, each member one bit from 1 to 8. Any mix is a
    /// valid value, for example ParametricCoordinates | FacesNormals gives 5, and all four together
    /// give 15.
    /// </summary>
    [System.Flags]
    public enum T3dAdditionalOutput
    {
        /// <summary>
        /// No additional output
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "No additional output")]
        None = 0,

        /// <summary>
        /// Parametric coordinates of the mesh node (uv -> for face, u-> for edge)
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Parametric coordinates")]
        ParametricCoordinates = 1 << 0,

        /// <summary>
        /// Tangent coordinates of each edge at each vertex
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Tangents of curves")]
        CurvesTangents = 1 << 1,

        /// <summary>
        /// Normals of each face at each vertex
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Normals of faces")]
        FacesNormals = 1 << 2,

        /// <summary>
        /// Boundary model entities
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Boundary model entities")]
        BoundaryModelEntities = 1 << 3
    }

    /// <summary>
    /// What becomes of nodes left without display after a conflict over mid nodes. Only the input
    /// file keyword is given, with no import keyword, and numbering starts at 1, so the value 0
    /// names no member.
    /// </summary>
    public enum T3dMidNodesConflict
    {
        /// <summary>
        /// The non-displayed nodes are not erased but they are disconnected from the volume elements
        /// (solids) that they used to belong to. The non-displayed nodes will not be displayed in the
        /// View module
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "ONLY_DISCONNECT_NLIN_NODES")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Disconnect")]
        Disconnect = 1,

        /// <summary>
        /// The non-displayed nodes are not erased, they are disconnected from the volume elements
        /// (solids) that they used to belong to as well as from all pairs of nodes. The non-displayed nodes
        /// will not be displayed in the View module
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "DISCONNECT_NLIN_NODES_AND_FIX_THEM")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Disconnect & Fix")]
        DisconnectAndFix = 2,

        /// <summary>
        /// The non-displayed nodes are erased and removed from the volume elements (solids) that
        /// they used to belong to and they are also removed from the model
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "DISCONNECT_NLIN_NODES_AND_ERASE_THEM")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Disconnect & Erase")]
        DisconnectAndErase = 3
    }

    /// <summary>
    /// Bit flags for the parts of the mesh quality report, each member a distinct power of two up
    /// to 128. They can be combined, for example ElementQuality | NodalConnectivity gives 5, while
    /// None must be tested by equality and not with HasFlag.
    /// </summary>
    [System.Flags]
    public enum T3dMeshQualityReport
    {
        /// <summary>
        /// No additional output
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "No additional output")]
        None = 0,

        /// <summary>
        /// Element quality
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Element quality")]
        ElementQuality = 1,

        /// <summary>
        /// MSH_rep (3d):  DIHEDRAL ANGLE, MSH_rep (2d), MSH_REP: DIHEDRAL  ANGLE Vertex-face dihedral angle (i.e. angle between
        /// surface normal and the tangents defined by the incident edges) in degrees
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Dihedral angle")]
        DihedralAngle = 2,

        /// <summary>
        /// Unlike its neighbours, this member has no summary text; its value 4 keeps the sequence
        /// of single bits unbroken.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Nodal connectivity")]
        NodalConnectivity = 4,

        /// <summary>
        /// MSH_rep (3d) , MSH_rep (2d) MSH_SEL_QUANT: INPUT NAME =  Selected quantities distribution
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Selected quantities distribution")]
        SelectedQuantitiesDistribution = 8,

        /// <summary>
        /// MSH_REP (Only 3d): DISABLE 2D ELEMENT QUALITY
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Disable 2D element quality")]
        Element2DQualityDisabled = 16,

        /// <summary>
        /// MSH_REP (Only 3d): DISABLE TETRAHEDRON QUALITY
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Disable tetrahedron quality")]
        TetrahedronQualityDisabled = 32,

        /// <summary>
        /// MSH_REP (Only 3d):  ALL MODEL ENTITIES
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "All model entities")]
        AllModelEntities = 64,

        /// <summary>
        /// MSH_REP (Only 3d):  PER MODEL ENTITY
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Per model entity")]
        PerModelEntity = 128
    }

    // TransportImport - import of temperature defined by time
    public enum TransportImport
    {
        /// <summary>
        /// Temperatures defined by time are imported once, at the start of each interval.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "IntervalBeginningE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        IntervalBeginning = 0,

        /// <summary>
        /// Temperatures defined by time are imported at every step. This member shares its display
        /// resource key with UpdateStrategy.EachStep, so both show the same label.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "EachStepE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        EachStep = 1
    }

    /// <summary>
    /// The values 1, 2 and 4 are powers of two, yet the type has no Flags attribute, so a
    /// combination such as 3 shows no name and matches no member.
    /// </summary>
    public enum SpaceType
    {
        /// <summary>
        /// The number in the member name is not its value: Atena3D is 1 and Atena2D is 2.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "3D")]
        Atena3D = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "2D")]
        Atena2D = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "Axisymmetric")]
        Axisymmetric = 4
    }

    // StepLengthDirection - directions of acrtlength constant not needed in .inp file
    public enum StepLengthDirection
    {
        /// <summary>
        /// X
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "1")]
        [System.ComponentModel.DataAnnotations.Display(Name = "X")]
        x = 0,

        /// <summary>
        /// Y
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "2")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Y")]
        y = 1,

        /// <summary>
        /// Z
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "3")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Z")]
        z = 2
    }

    // TransientTimeIntegration - numerical scheme of time integration for time-dependent problems
    public enum TransientTimeIntegration
    {
        /// <summary>
        /// Adams - Bashforth
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "AdamsBashforthE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        AdamsBashforth = 0,

        /// <summary>
        /// Crank - Nicholson
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "CrankNicholsonE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        CrankNicholson = 1
    }

    /// <summary>
    /// Bit flags for the snapping targets that are switched on, one bit each from 1 to 16. Grid |
    /// Points gives 3 and all five give 31. No display attribute is present, so any label for these
    /// has to come from elsewhere.
    /// </summary>
    [System.Flags]
    public enum SnapTypes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Grid
        /// </summary>
        Grid = 1 << 0,

        /// <summary>
        /// Points
        /// </summary>
        Points = 1 << 1,

        /// <summary>
        /// Curve mid points
        /// </summary>
        CurveMidPoints = 1 << 2,

        /// <summary>
        /// Surface centers
        /// </summary>
        SurfaceCenters = 1 << 3,

        /// <summary>
        /// Solid centers
        /// </summary>
        SolidCenters = 1 << 4
    }

    /// <summary>
    /// Members have no explicit values, so they take 0 to 3 in the order listed, and inserting a
    /// new member would shift the stored numbers of every later one.
    /// </summary>
    public enum Printer3dDirectionType
    {
        /// <summary>
        /// Plus X
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "+X")]
        X,

        /// <summary>
        /// Plus Y
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "+Y")]
        Y,

        /// <summary>
        /// Plus Z
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "+Z")]
        Z,

        /// <summary>
        /// Vector
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Vector")]
        Vector
    }

    /// <summary>
    /// Solver for the nonlinear steps; the explicit values 0 and 1 are what get stored.
    /// </summary>
    public enum SolutionMethod
    {
        /// <summary>
        /// Newton-Raphson method
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "NewtonRaphsonE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        NewtonRaphson = 0,

        /// <summary>
        /// Arc-length method
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ArcLengthE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        ArcLength = 1
    }
    
    /// <summary>
    /// Variant of the Newton-Raphson method. ModifiedNR is 0, so it is the value an unset field
    /// holds.
    /// </summary>
    public enum SolutionMethodSubtype
    {
        /// <summary>
        /// Modified NR method
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ModifiedNRE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        ModifiedNR = 0,

        /// <summary>
        /// Full NR method
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "FullNRE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        FullNR = 1
    }

    /// <summary>
    /// Result quantities that can be requested. Most members carry the same keyword for the input
    /// file and for import, but SpringStrain has an import keyword only; Reinforcement, HeatFlux,
    /// WaterFlux and TAlphaPairs have an input keyword only; and several keywords such as Q_T
    /// differ from the member name. Any lookup by keyword must therefore allow for a missing
    /// attribute, and the explicit values 0 to 37 must not be renumbered.
    /// </summary>
    public enum OutputDataType
    {
        /// <summary>
        /// Displacements
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "DISPLACEMENTS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "DISPLACEMENTS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "DisplacementsE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Displacements = 0,

        /// <summary>
        /// External forces
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "EXTERNAL_FORCES")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "EXTERNAL_FORCES")]
        [System.ComponentModel.DataAnnotations.Display(Name = "ExternalForcesE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        ExternalForces = 1,

        /// <summary>
        /// Internal forces
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "INTERNAL_FORCES")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "INTERNAL_FORCES")]
        [System.ComponentModel.DataAnnotations.Display(Name = "InternalForcesE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        InternalForces = 2,

        /// <summary>
        /// Reactions
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "REACTIONS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "REACTIONS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "ReactionsE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Reactions = 3,

        /// <summary>
        /// Stress
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Stress = 4,

        /// <summary>
        /// Strain
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Strain = 5,

        /// <summary>
        /// CrackWidth
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "CRACK_WIDTH")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "CRACK_WIDTH")]
        [System.ComponentModel.DataAnnotations.Display(Name = "CrackWidthE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        CrackWidth = 6,

        /// <summary>
        /// PrincipalStress
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "PRINCIPAL_STRESS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "PRINCIPAL_STRESS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "PrincipalStressE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        PrincipalStress = 7,

        /// <summary>
        /// PrincipalStrain
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "PRINCIPAL_STRAIN")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "PRINCIPAL_STRAIN")]
        [System.ComponentModel.DataAnnotations.Display(Name = "PrincipalStrainE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        PrincipalStrain = 8,

        /// <summary>
        /// PrincipalPlasticStrain
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "PRINCIPAL_PLASTIC_STRAIN")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "PRINCIPAL_PLASTIC_STRAIN")]
        [System.ComponentModel.DataAnnotations.Display(Name = "PrincipalPlasticStrainE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        PrincipalPlasticStrain = 9,

        /// <summary>
        /// StressR1
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_R1")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_R1")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressR1E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressR1 = 10,

        /// <summary>
        /// StressR2
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_R2")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_R2")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressR2E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressR2 = 11,

        /// <summary>
        /// StressR3
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_R3")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_R3")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressR3E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressR3 = 12,

        /// <summary>
        /// StressR4
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_R4")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_R4")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressR4E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressR4 = 13,

        /// <summary>
        /// StrainR1
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_R1")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_R1")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainR1E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainR1 = 14,

        /// <summary>
        /// StrainR2
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_R2")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_R2")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainR2E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainR2 = 15,

        /// <summary>
        /// StrainR3
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_R3")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_R3")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainR3E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainR3 = 16,

        /// <summary>
        /// StrainR4
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_R4")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_R4")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainR4E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainR4 = 17,

        /// <summary>
        /// StressS1
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_S1")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_S1")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressS1E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressS1 = 18,

        /// <summary>
        /// StressS2
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_S2")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_S2")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressS2E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressS2 = 19,

        /// <summary>
        /// StressS3
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_S3")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_S3")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressS3E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressS3 = 20,

        /// <summary>
        /// StressS4
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRESS_S4")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRESS_S4")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StressS4E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StressS4 = 21,

        /// <summary>
        /// StrainS1
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_S1")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_S1")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainS1E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainS1 = 22,

        /// <summary>
        /// StrainS2
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_S2")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_S2")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainS2E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainS2 = 23,

        /// <summary>
        /// StrainS3
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_S3")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_S3")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainS3E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainS3 = 24,

        /// <summary>
        /// StrainS4
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "STRAIN_S4")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "STRAIN_S4")]
        [System.ComponentModel.DataAnnotations.Display(Name = "StrainS4E", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        StrainS4 = 25,

        /// <summary>
        /// SpringStress
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "SPRING_STRESS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "SPRING_STRESS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "SpringStressE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        SpringStress = 26,

        /// <summary>
        /// SpringStrain
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "SPRING_STRAIN")]
        [System.ComponentModel.DataAnnotations.Display(Name = "SpringStrainE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        SpringStrain = 27,

        /// <summary>
        /// InterfaceStress
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "INTERFACE_STRESS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "INTERFACE_STRESS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "InterfaceStressE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        InterfaceStress = 28,

        /// <summary>
        /// InterfaceDisplacement
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "INTERFACE_DISPLACEMENTS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "INTERFACE_DISPLACEMENTS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "InterfaceDisplacementE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        InterfaceDisplacement = 29,

        /// <summary>
        /// ElemTotalTemperature
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "ELEM_TOTAL_TEMPERATURE")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "ELEM_TOTAL_TEMPERATURE")]
        [System.ComponentModel.DataAnnotations.Display(Name = "ElemTotalTemperatureE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        ElemTotalTemperature = 30,

        /// <summary>
        /// Accelerations
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "ACCELERATIONS")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "ACCELERATIONS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "AccelerationsE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Accelerations = 31,

        /// <summary>
        /// Velocities
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "VELOCITIES")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "VELOCITIES")]
        [System.ComponentModel.DataAnnotations.Display(Name = "VelocitiesE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Velocities = 32,

        /// <summary>
        /// Reinforcement
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "REINFORCEMNT")]
        [System.ComponentModel.DataAnnotations.Display(Name = "ReinforcementE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Reinforcement = 33,

        /// <summary>
        /// CurrentPsiValues
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "CURRENT_PSI_VALUES")]
        [AtenaStudio.Preprocessor.Attributes.GidImport(Name = "CURRENT_PSI_VALUES")]
        [System.ComponentModel.DataAnnotations.Display(Name = "CurrentPsiValuesE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        CurrentPsiValues = 34,

        /// <summary>
        /// HEAT_FLUX
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "Q_T")]
        [System.ComponentModel.DataAnnotations.Display(Name = "HeatFluxE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        HeatFlux = 35,

        /// <summary>
        /// WATER_FLUX
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "Q_W")]
        [System.ComponentModel.DataAnnotations.Display(Name = "WaterFluxE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        WaterFlux = 36,

        /// <summary>
        /// DEGREE_OF_HYDRATION
        /// </summary>
        [AtenaStudio.Preprocessor.Attributes.Inp(Name = "T_ALPHA_PAIRS")]
        [System.ComponentModel.DataAnnotations.Display(Name = "DegreeOfHydrationE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        TAlphaPairs = 37,
        None,
        DoH,
        ForceAndMomentTendon,
        StressElastic,
        StressPlastic,
        StressTotalOctahedralAndPrincipal,
        StressTotalVonMises,
        StressElasticOctahedralAndPrincipal,
        StressElasticPrincipal,
        StressElasticVonMises,
        StressPlasticOctahedralAndPrincipal,
        StressPlasticPrincipal,
        StressPlasticVonMises,
        StrainOctahedralAndPrincipal,
        StrainVonMises,
        PlasticStrainOctahedralAndPrincipal,
        PlasticStrainVonMises,
        Damage,
        ThermalAbsorption,
        EnergyDissipation,
        Interaction,
        NonprestressingAndPrestressingSteelStress,
        ForceSharpAndTopAndSideAndBottom
    }

    /// <summary>
    /// How often an update is made during the solution. EachStep here and TransportImport.EachStep
    /// are distinct members of different types that share one display resource key.
    /// </summary>
    public enum UpdateStrategy
    {
        /// <summary>
        /// Each step
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "EachStepE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        EachStep = 0,

        /// <summary>
        /// Each iteration
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "EachIterationE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        EachIteration = 1
    }

    /// <summary>
    /// Display styles for the viewport, all placed in the Base group. The values run 0 to 7 in the
    /// order listed, which a list built from these members would follow.
    /// </summary>
    public enum ViewportDisplayStyle
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Wireframe", GroupName = "Base")]
        Wireframe = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "Hidden lines", GroupName = "Base")]
        HiddenLines = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "Solid", GroupName = "Base")]
        Solid = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "Outlined solid", GroupName = "Base")]
        OutlinedSolid = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "Transparent", GroupName = "Base")]
        Transparent = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "Outlined transparent", GroupName = "Base")]
        OutlinedTransparent = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "Surface mesh", GroupName = "Base")]
        SurfaceMesh = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "Wireframe surface mesh", GroupName = "Base")]
        WireframeSurfaceMesh = 7,
    }

    /// <summary>
    /// Members have no explicit values, so they take 0 to 2 in the order listed, and OpenGL as 0 is
    /// what an unset value holds.
    /// </summary>
    public enum SelectionMethod
    {
        /// <summary>
        /// OpenGL
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "OpenGL")]
        OpenGL,

        /// <summary>
        /// Color picking
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Color picking")]
        ColorPicking,

        /// <summary>
        /// Frustum culling
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Frustum culling")]
        FrustumCulling
    }
}
