using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.Materials
{
	/// <summary>
	/// 材料類型
	/// </summary>
	public enum MaterialType
	{
		/// <summary>
		/// なし
		/// </summary>
		None,
		/// <summary>
		/// 材料リソース
		/// </summary>
		Resource,
		/// <summary>
		/// 弾性
		/// </summary>
		[Display(Name = "ElasticE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Elastic,
		/// <summary>
		/// コンクリート
		/// </summary>
		[Display(Name = "ConcreteE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Concrete,
		/// <summary>
		/// 鋼材
		/// </summary>
		[Display(Name = "SteelE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Steel,
		/// <summary>
		/// 土・岩
		/// </summary>
		[Display(Name = "SoilRockE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		SoilRock,
		/// <summary>
		/// 鉄筋
		/// </summary>
		[Display(Name = "ReinforcementE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Reinforcement,
		/// <summary>
		/// 接合面
		/// </summary>
		[Display(Name = "InterfaceE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Interface,
		/// <summary>
		/// バネ
		/// </summary>
		[Display(Name = "SpringE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Spring,
		/// <summary>
		/// 物質移動
		/// </summary>
		[Display(Name = "TransportE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Transport,
		/// <summary>
		/// クリープ
		/// </summary>
		[Display(Name = "CreepE", ResourceType = typeof(AtenaStudio.Localization.Materials))]
		Creep,
		SectionMaterials,
		// Material kinds the material dialog shortcuts name; a kind with no template gets the
		// dialog's "not found material type" message.
		LinElastOrthotropic,
		Solid3D,
		Oofem,
		Elastoplastic,
		Plastic3d,
		PorousIsotropic,
		Poroelastic2d,
	};
}
