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
		Creep = 8,
		// Project type of G-code (3D printing) trajectories; the G-code import menu needs it.
		[Display(Name = "GCode", ResourceType = typeof(Localization.Analysis))]
		GCode = 16,
		// CalculiX fracture-mechanics projects (*.ccx, *.ccxf); their .inp names drop the "CC" prefix.
		[Display(Name = "CalculiX fracture mechanics")]
		CalculixFractureMechanics = 32,
		// Block-fall projects; the element type view hides curves and 2D geometries for them.
		[Display(Name = "Block fall")]
		BlockFall = 64
	}
}
