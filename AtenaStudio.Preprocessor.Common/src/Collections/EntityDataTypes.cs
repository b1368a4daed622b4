/*
 * Enumerates the kinds of project entity in contiguous runs: geometry (Gm), mesh parameters
 * (FEMesh), profiles, element types (BE, RE, Spring, Interface), materials, analytic-model items
 * (Am), global parameters, layers and plugins. Most geometry members carry a short code through
 * SerializeShortName. GmObject, GmCurve, GmSurface, GmSolid, GmInterface2d, GmInterface3d, GmGroup
 * and every non-geometry member carry none. No member has an explicit value, so None is 0 and each
 * later member is one more than the member before it.
 */
#region Using directives

using AtenaStudio.Preprocessor.Attributes;

#endregion

namespace AtenaStudio.Preprocessor.Collections
{
	
	/// <summary>
	/// Enum for list of entity data types.
	/// </summary>
	public enum EntityDataTypes
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		None,

		/// <summary>
		/// GmObject is 1 and GmPoint is 2. Every later value depends on position, so inserting or
		/// reordering a member shifts the value of every member after it.
		/// </summary>
		GmObject,
		[SerializeShortName("P")]
		GmPoint,
		GmCurve,
		[SerializeShortName("CC")]
		GmCircleCurve,
		[SerializeShortName("CAC")]
		GmCircularArcCurve,
		[SerializeShortName("EC")]
		GmEllipseCurve,
		[SerializeShortName("EAC")]
		GmEllipticArcCurve,
		[SerializeShortName("LC")]
		GmLineCurve,
		[SerializeShortName("NC")]
		GmNurbsCurve,
		[SerializeShortName("PC")]
		GmPolyCurve,
		[SerializeShortName("RPC")]
		GmRoundedPolylineCurve,
		[SerializeShortName("PYC")]
		GmPolylineCurve,
		GmSurface,
		[SerializeShortName("CS")]
		GmCircularSurface,
		[SerializeShortName("ElS")]
		GmEllipticSurface,
		[SerializeShortName("ExS")]
		GmExtrudedSurface,
		[SerializeShortName("NbS")]
		GmNurbsSurface,
		[SerializeShortName("PlS")]
		GmPlanarSurface,
		[SerializeShortName("PgS")]
		GmPolygonalSurface,
		[SerializeShortName("RcS")]
		GmRectangularSurface,
		[SerializeShortName("RpS")]
		GmRegularPolygonalSurface,
		[SerializeShortName("RvS")]
		GmRevolvedSurface,
		[SerializeShortName("RlS")]
		GmRuledSurface,
		[SerializeShortName("TS")]
		GmTrimSurface,
		[SerializeShortName("HS")]
		GmHoleSurface,
		GmSolid,
		[SerializeShortName("BLS")]
		GmBlockSolid,
		[SerializeShortName("FBS")]
		GmFacetedBrepSolid,
		[SerializeShortName("GBS")]
		GmGeneralBrepSolid,
		/// <summary>
		/// EXS here and ExS on GmExtrudedSurface differ only in letter case, as do RVS and RvS.
		/// They stay distinct only where codes are compared case-sensitively.
		/// </summary>
		[SerializeShortName("EXS")]
		GmExtrudedSolid,
		[SerializeShortName("RVS")]
		GmRevolvedSolid,
		[SerializeShortName("RUS")]
		GmRuledSolid,
		[SerializeShortName("MES")]
		GmMacroElementSolid,
		GmInterface2d,
		GmInterface3d,
		GmGroup,

		/// <summary>
		/// No member from this mesh-parameter run to the end of the enum has a short code.
		/// </summary>
		FEMeshParams,
		FEMeshSizeParams,
		FEMeshSizePointParams,
		FEMeshSizeCurveParams,
		FEMeshSizeSurfaceParams,
		FEMeshSizeSolidParams,
		FEMeshTypeParams,
		FEMeshTypeSurfaceParams,
		FEMeshTypeSolidParams,
		FEMeshAdvancedParams,
		FEMeshAdvancedPointParams,
		FEMeshAdvancedCurveParams,
		FEMeshAdvancedSurfaceParams,
		FEMeshAdvancedSolidParams,
		FEMeshExtrusionParams,
		FEMeshExtrusionSolidParams,

		Profile,
		CircleProfile,
		ParametrizedProfile,
		RectangleProfile,
		RectangleHollowProfile,

		ElementType,

		BEType,
		BEBeamType,
		BEChimneyType,
		BEColumnType,
		BECoveringType,
		BECurtainWallType,
		BEFootingType,
		BEMemberType,
		BEPileType,
		BEPlateType,
		BEProxyType,
		BERailingType,
		BERampFlightType,
		BESlabType,
		BEStairFlightType,
		BEWallType,

		REType,
		REBarType,
		REMeshType,
		RETendonType,
		RECircumferentialBarType,
		RECircumferentialMembraneType,
		RERadialMembraneType,

		SpringType,
		SpringPointType,
		SpringCurveType,
		SpringSurfaceType,

		InterfaceType,
		Interface2DType,
		Interface3DType,

		Material,
		ConcreteMaterial,
		CreepMaterial,
		ElasticMaterial,
		InterfaceMaterial,
		ReinforcementMaterial,
		SoilRockMaterial,
		SpringMaterial,
		SteelMaterial,
		TransportMaterial,
		ResourceMaterial,

		AmObject,
		AmCondition,
		AmConstraint,
		AmRotationConstraint,
		AmDisplacement,
		AmRotation,
		AmLoadForce,
		AmLoadForceUniversally,
		AmLoadMoment,
		AmWeight,
		AmFixedContact,
		AmFixed1dBeamToSolid,
		AmFixed2dShellToSolid,
		AmTemperature,
		AmHumidity,
		AmInitialTemperature,
		AmInitialHumidity,
		AmInitialStrain,
		AmInitialStress,
		AmChlorides,
		AmCarbonation,
		AmASR,
		AmPrestressingByStrain,
		AmPrestressing,
		AmForcesForNATM,
		AmMomentsForNATM,
		AmLumpedMass,
		AmAccelaration,
		AmMassAccelaration,
		AmVelocity,
		AmInitialAcceleration,
		AmInitialVelocity,
		AmDirichletTemperature,
		AmDirichletHumidity,
		AmNeumannTemperature,
		AmNeumannHumidity,
		AmMoistureTemperatureBoundary,
		AmFireBoundary,
		AmInternalTemperatureSource,
		AmGlobalShellNodes,
		AmImport,

		AmFunction,
		AmLoadCase,
		AmMonitor,
		AmParameters,
		AmConstructionProcess,
		AmTask,
		AmTaskStatic,
		AmTaskCreep,
		AmTaskDynamic,
		AmTaskTransport,
		AmSelection,

		GlobalParameter,

		/// <summary>
		/// These four members follow GlobalParameter, outside the Am runs. Moving
		/// AmShellSolidContact or AmInitialGapLoad into those runs would renumber it and every
		/// member after the insertion point.
		/// </summary>
		Layer,
		Plugin,
		AmShellSolidContact,
		AmInitialGapLoad,
	}
}
