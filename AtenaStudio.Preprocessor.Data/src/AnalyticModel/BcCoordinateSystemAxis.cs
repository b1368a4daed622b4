namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// Axis of the condition's coordinate system that a global direction is taken along.
	/// </summary>
	public enum BcCoordinateSystemAxis
	{
		Axis1,
		Axis2,
		Axis3
	}
}
