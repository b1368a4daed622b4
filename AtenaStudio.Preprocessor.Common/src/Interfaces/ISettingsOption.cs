namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes parametes of settings.
	/// </summary>
	public interface ISettingsOption
	{
		/// <summary>
		/// IsDefault reports whether the option equals its default, and SetDefault restores it.
		/// </summary>
		bool IsValid{ get; }
		bool IsDefault { get; }

		void SetDefault();
	}
}
