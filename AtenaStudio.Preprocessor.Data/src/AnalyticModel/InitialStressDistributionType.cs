namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// When an initial stress is distributed into the model.
	/// </summary>
	public enum InitialStressDistributionType
	{
		BeforeLoading
	}
}
