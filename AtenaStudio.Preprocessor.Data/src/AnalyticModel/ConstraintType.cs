namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// How a constrained value is prescribed.
	/// </summary>
	public enum ConstraintType
	{
		Exactly
	}
}
