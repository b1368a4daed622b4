using System.Linq;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing types of boundary and initial conditions available to a Model.
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// None has no Display attribute, so it gets no localized name; as the first member it is
        /// also the default value of an unset ConditionType field.
        /// </summary>
        None,

        ///<summary> Defines constraints for one or more degrees of freedom of nodes. Positive constraints correspond to horizontal or vertical movement to the right and upwards, respectively. To suppress rotation, use condition “Rotation constraint”. </summary>
        [Display(Name = "ConstraintE", ResourceType = typeof(Analysis))]
        Constraint,

        ///<summary> Defines the rotation constraint for a chosen node of the model. The rotation constraint denies the rotation in the plane of the model to a particular finite element mesh node. This condition is used to avoid the singularity of the stiffness matrix for a geometrically missing constraint under membrane elements. This constraint is not active during geometrically nonlinear modelling.</summary>
        [Display(Name = "RotationConstraintE", ResourceType = typeof(Analysis))]
        RotationConstraint,

        ///<summary> Applies a prescribed deformation to a node. Positive constraints correspond to the displacement to the right and upwards, respectively. </summary>
        [Display(Name = "DisplacementE", ResourceType = typeof(Analysis))]
        Displacement,

        ///<summary> Applies a prescribed rotation to a node. </summary>
        [Display(Name = "RotationE", ResourceType = typeof(Analysis))]
        Rotation,

        ///<summary> Defines the point load with global coordinates system. Its value does not vary with the deformation of the model. </summary>
        [Display(Name = "LoadForceE", ResourceType = typeof(Analysis))]
        LoadForce,

        ///<summary> Defines uniformly distributed force per mesh node. The resulting force is the force on one node multiplied by the number of nodes in the support. The force direction is parallel to the axis of the global coordinate system. </summary>
        [Display(Name = "LoadForceUniversallyE", ResourceType = typeof(Analysis))]
        LoadForceUniversally,

        ///<summary> Defines the moment load with global coordinates system. Specifying the sign of the moment value defines the direction of its vector, for example, according to the right-handed rule. </summary>
        [Display(Name = "LoadMomentE", ResourceType = typeof(Analysis))]
        LoadMoment,

        ///<summary> Defines the additional body weight force to a bearing. </summary>
        [Display(Name = "WeightE", ResourceType = typeof(Analysis))]
        Weight,

        ///<summary> Defines the corner hinges for IGA geometry. </summary>
        [Display(Name = "FixedContactE", ResourceType = typeof(Analysis))]
        FixedContact,

        /// <summary>
        /// The beam-to-solid and shell-to-solid couplings carry only a display name, with no
        /// summary; they sit next to FixedContact among the contact-type conditions.
        /// </summary>
        [Display(Name = "Fixed1dBeamToSolidE", ResourceType = typeof(Analysis))]
        Fixed1dBeamToSolid,

        /// <summary>
        /// New members should be appended at the end, because inserting one here would shift the
        /// implicit integer value of every later member and change any stored numeric value.
        /// </summary>
        [Display(Name = "Fixed2dShellToSolidE", ResourceType = typeof(Analysis))]
        Fixed2dShellToSolid,

        ///<summary> Imposes a temperature or a parameter of concrete material to a node or a mapped integration point. </summary>
        [Display(Name = "TemperatureE", ResourceType = typeof(Analysis))]
        Temperature,

        ///<summary> Imposes a moisture content or a parameter of concrete material to a node or a mapped integration point. Using of this condition is similar to using of the condition “Temperature”. </summary>
        [Display(Name = "HumidityE", ResourceType = typeof(Analysis))]
        Humidity,

        ///<summary> Specifies the initial temperature for a chosen IP or node. Can be used in combination with the block of thermal boundary conditions “General Conditions”. </summary>
        [Display(Name = "InitialTemperatureE", ResourceType = typeof(Analysis))]
        InitialTemperature,

        ///<summary> Specifies the initial value of relative moisture for a chosen IP or node. </summary>
        [Display(Name = "InitialHumidityE", ResourceType = typeof(Analysis))]
        InitialHumidity,

        ///<summary> Adds an initial gap load to a reinforcement bar, group, stirrup or entire model reinforcement. </summary>
        [Display(Name = "InitialGapLoadE", ResourceType = typeof(Analysis))]
        InitialGapLoad,

        ///<summary> Defines the strain field in concrete at the beginning of calulation. </summary>
        [Display(Name = "InitialStrainE", ResourceType = typeof(Analysis))]
        InitialStrain,

        ///<summary> Defines the residual stress field in concrete at the beginning of calculation. At the beginning of analysis, the stress state from the file imported by this boundary condition is added to the stress state in the model. </summary>
        [Display(Name = "InitialStressE", ResourceType = typeof(Analysis))]
        InitialStress,

        ///<summary> One nonlinear service life macro defines the chloride profile in concrete near prescribed surfaces. Boundary conditions of this type assign concrete regions with different initial and boundary chloride concentration values. An important part of the macro is boundary chloride concentration definition that can be either constant or time-dependent. </summary>
        [Display(Name = "ChloridesE", ResourceType = typeof(Analysis))]
        Chlorides,

        ///<summary> One nonlinear service life macro defines the concrete carbonation depth progress in concrete near prescribed surfaces. Boundary conditions of this type assign concrete regions with different initial and boundary carbonation concentration values. </summary>
        [Display(Name = "CarbonationE", ResourceType = typeof(Analysis))]
        Carbonation,

        ///<summary> Two alkali–silica reaction (ASR) related macros cover aggregate expansion and progress of ASR reaction. Boundary conditions of this type activate the reaction and monitor its growth in finite elements of a chosen region. </summary>
        [Display(Name = "ASRE", ResourceType = typeof(Analysis))]
        ASR,

        ///<summary> It allows describe a specific prestress or residual strain field in concrete strucutures. The boundary condition “Prestressing” gives opportunity to prestress structure by a predefined strain state. These conditions are applied to finite element nodes. At the beginning of analysis, the strains from load case are directly inserted into the strain tensor input. </summary>
        [Display(Name = "PrestressingByStrainE", ResourceType = typeof(Analysis))]
        PrestressingByStrain,

        ///<summary> By using this condition, a residual stress field can be applied in bodies. The stress state from the load case is directly inserted as initial stress state in finite elements that bear this condition. </summary>
        [Display(Name = "PrestressingByStressE", ResourceType = typeof(Analysis))]
        Prestressing,

        ///<summary> Loads concrete parts in NATM construction stages. Loads are created within the task NATM support. The macro allow to apply the loads with ramp. </summary>
        [Display(Name = "ForcesForNATME", ResourceType = typeof(Analysis))]
        ForcesForNATM,

        ///<summary> Loads elements in hull reinforcement in NATM construction stages. Loads are created within the task NATM support. </summary>
        [Display(Name = "MomentsForNATME", ResourceType = typeof(Analysis))]
        MomentsForNATM,

        ///<summary> Lumped particle mass. </summary>
        [Display(Name = "LumpedMassE", ResourceType = typeof(Analysis))]
        LumpedMass,

        ///<summary> Acceleration of a particle. </summary>
        [Display(Name = "AccelerationE", ResourceType = typeof(Analysis))]
        Acceleration,

        ///<summary> Velocity of a particle. </summary>
        [Display(Name = "VelocityE", ResourceType = typeof(Analysis))]
        Velocity,

        ///<summary> Impose an initial acceleration for a chosen node. Can be used in a dynamic or coupled analysis. </summary>
        [Display(Name = "InitialAccelerationE", ResourceType = typeof(Analysis))]
        InitialAcceleration,

        ///<summary> Impose an initial velocity for a chosen node. Can be used in a dynamic or coupled analysis. </summary>
        [Display(Name = "InitialVelocityE", ResourceType = typeof(Analysis))]
        InitialVelocity,

        ///<summary> Impose boundary conditions of a Dirichlet type to heat conservation equation, field of temperature, in a moisture heat analyses. </summary>
        [Display(Name = "DirichletTemperatureE", ResourceType = typeof(Analysis))]
        DirichletTemperature,

        ///<summary> Impose boundary conditions of a Dirichlet type to diffusion equation, field of humidity, in a moisture heat analyses. </summary>
        [Display(Name = "DirichletHumidityE", ResourceType = typeof(Analysis))]
        DirichletHumidity,

        ///<summary> Impose boundary conditions of a Neumann type to heat conservation equation, field of temperature, in a moisture heat analyses. </summary>
        [Display(Name = "NeumannTemperatureE", ResourceType = typeof(Analysis))]
        NeumannTemperature,

        ///<summary> Impose boundary conditions of a Neumann type to diffusion equation, field of humidity, in a moisture heat analyses. </summary>
        [Display(Name = "NeumannHumidityE", ResourceType = typeof(Analysis))]
        NeumannHumidity,

        ///<summary> The macro defines heat capacity boundary condition for coupled moisture heat analysis. The boundary of the elements with active macro is evaluated with the Robin condition. Can be used for modelling the influence of the air-water layer on the rate of heat exchange. </summary>
        [Display(Name = "MoistureTemperatureBoundaryE", ResourceType = typeof(Analysis))]
        MoistureTemperatureBoundary,

        ///<summary> The macro defines a time dependent air temperature on a convection boundary based on fire load. Formulation uses Robin condition, it is necessary to combine with convection macro. Parameters of fire type should be setup. </summary>
        [Display(Name = "FireBoundaryE", ResourceType = typeof(Analysis))]
        FireBoundary,

        ///<summary> This macro allows to use an internal source of heat or water input. </summary>
        [Display(Name = "InternalTemperatureSourceE", ResourceType = typeof(Analysis))]
        InternalTemperatureSource,

        ///<summary> It activates options of contact between solid and shell elements. </summary>
        [Display(Name = "ShellSolidContactE", ResourceType = typeof(Analysis))]
        ShellSolidContact,

        ///<summary> GID measure tools save the coordinates of selected points to a txt file. The file is used as an input in the macro. </summary>
        [Display(Name = "SelectionNodesE", ResourceType = typeof(Analysis))]
        SelectionNodes,

        ///<summary> GID measure tools save the coordinates of selected point to a datafile. The file is used as an input in the macro. </summary>
        [Display(Name = "GlobalShellNodesE", ResourceType = typeof(Analysis))]
        GlobalShellNodes,

        ///<summary> Import temperatures from custom file. </summary>
        [Display(Name = "ImportTemperatureE", ResourceType = typeof(Analysis))]
        ImportTemperature,

        ///<summary> Set mass and acceleration for coupled spectral analysis. </summary>
        [Display(Name = "MassAccelerationE", ResourceType = typeof(Analysis))]
        MassAcceleration,

        ///<summary> Ground-water and support-settlement conditions of GiD projects; the GiD importer gives each its own load case. </summary>
        Pore_Pressure, Water_Sources, Backwater, Outlet_Pressures, Flux_Discharge, Support_Settlement,
    }
}
