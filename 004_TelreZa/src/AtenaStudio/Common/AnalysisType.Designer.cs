using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Common
{
	public enum AnalysisType
	{
		[Display(Name = "Static", ResourceType = typeof(Localization.Analysis))]
		Static = 1,
		[Display(Name = "Dynamic", ResourceType = typeof(Localization.Analysis))]
		Dynamic = 2,
		[Display(Name = "Transport", ResourceType = typeof(Localization.Analysis))]
		Transport = 4,
		[Display(Name = "Creep", ResourceType = typeof(Localization.Analysis))]
		Creep = 8
	}
}
