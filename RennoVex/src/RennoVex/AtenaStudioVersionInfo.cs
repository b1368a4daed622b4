namespace RennoVex
{
	public class AtenaStudioVersionInfo
	{
		public const string SvnRevisionRange = "26026";

		public const string SvnLastCommitedRevisionNumber = "26017";

		public const string VersionString = "8.0.0.26017";

		/// <summary>
		/// The build string ends in two spaces, and any code that shows it shows them too.
		/// </summary>
		public const string VersionWithRevisionRangeString = "8.0.0 Build 26026  ";

		public const string VersionYearString = "2026";

		public const string ProductTitleString = "ATENA Studio 2026";

		public const string PreProductTitleString = "ATENA Studio Preprocessor 2026";

		public const string CopyrightString = "2013-2026";

		public const string CompanyString = "Obvatro Consulting";

		public const string DescriptionString = "Advanced Tool for Engineering Nonlinear Analysis. \nATENA Studio 2026 is software for runtime control and visualisation of nonlinear analysis. The program simulates real behavior of concrete and reinforced concrete structures including concrete cracking, crushing and reinforcement yielding.";

		public const string PreDescriptionString = "Preprocessor for ATENA. \nATENA Pre 2026 is software for preparing analysis of concrete and reinforced concrete structures.";
	}
}
