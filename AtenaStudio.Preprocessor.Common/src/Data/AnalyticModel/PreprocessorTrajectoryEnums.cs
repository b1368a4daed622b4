/*
 * Defines trajectory options: layer coverage and definition format (G-code or CSV), each member
 * carrying a Display label.
 */
#region Using

using System.ComponentModel.DataAnnotations;

#endregion

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	public enum TrajectoryType
	{
		[Display(Name = "All layers")]
		AllLayers,

		[Display(Name = "First layer only")]
		FirstLayerOnly
	}

	public enum TrajectoryDefinition
	{
		[Display(Name = "G-code")]
		GCode,

		[Display(Name = "CSV")]
		CSV,
	}
}
