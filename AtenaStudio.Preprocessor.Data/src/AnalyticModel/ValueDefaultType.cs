namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// Origin of the values a condition holds: the factory set or the user's own.
	/// </summary>
	public enum ValueDefaultType
	{
		Factory,
		User
	}
}
