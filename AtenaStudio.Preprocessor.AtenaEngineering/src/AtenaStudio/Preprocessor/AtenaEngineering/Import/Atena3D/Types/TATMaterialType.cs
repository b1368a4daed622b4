/*
 * Public material type enumeration whose members take implicit values 0 through 19 in list order,
 * apart from atmt_None, set to -1.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	public enum TATMaterialType {
		atmt_PlaneStressElastIsotropic,
		atmt_PlaneStrainElastIsotropic,
		atmt_AsymElastIsotropic,
		atmt_3DElastIsotropic,
		atmt_1DElastIsotropic,

		atmt_3DCementitious,
		atmt_3DNonLinCementitious,
		atmt_3DNonLinCementitious2,
		atmt_3DVariableNonLinCementitious,
		atmt_3DNonLinCementitious2User,
		
		atmt_Microplane4,
		atmt_Microplane7,

		atmt_3DDruckerPragerPlasticity,
		atmt_2DInterface,
		atmt_3DInterface,

		atmt_Reinforcement,
		atmt_CyclingReinforcement,
		atmt_ReinforcementBond,
		atmt_3DBilinearSteelVonMises,

		atmt_Spring,
		/// <summary>
		/// Being last, the explicit -1 leaves other numbers unchanged; a member added after it
		/// would become 0.
		/// </summary>
		atmt_None = -1
	};
}
