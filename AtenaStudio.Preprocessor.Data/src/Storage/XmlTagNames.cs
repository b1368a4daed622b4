namespace AtenaStudio.Preprocessor.Data.Storage
{
	/// <summary>
	/// Element names of the project file that DataCenter writes and reads.
	/// </summary>
	public static class XmlTagNames
	{
		public const string Data = "Data";
		public const string Geometry = "Geometry";
	}
}
