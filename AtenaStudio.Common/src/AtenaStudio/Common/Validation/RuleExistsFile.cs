using System;
using System.Linq;

using AtenaStudio.Localization;

namespace AtenaStudio.Common.Validation
{
	/// <summary>
	/// A rule which specifies if the file at the inputted string path already exists. 
	/// It's suitable for the format validation rules and for creating a FileStream for deserialisation.
	/// </summary>
	public class RuleExistsFile : Rule
	{
		#region constructor

		/// <summary>
		/// Rule constructor which sets the path and initial directory of the file in the string property.
		/// </summary>
		/// <param name="path">Path to the file.</param>
		/// <param name="initialDirectory">Initial directory where to search the file at path.</param>
		public RuleExistsFile(string path, string initialDirectory, Func<ErrorType, object, bool> condition = null) : base(RuleType.ExistsFile, condition)
		{
			// Path and directory are stored as given; nothing is checked against the file system
			// here.
			this.Path = path;
			this.InitialDirectory = initialDirectory;
		}
		#endregion
		#region properties

		/// <summary>
		/// Initial directory where to search the file at path.
		/// </summary>
		public string InitialDirectory { get; private set; }
		/// <summary>
		/// Path to the file.
		/// </summary>
		public string Path { get; private set; }
		#endregion
		#region methods
		public override string Dump()
		{
			// The layout reads "path from directory", so an empty InitialDirectory still prints
			// the word "from".
			return string.Format("{0}  {1} from {2} ",
				base.Dump(),
				Path,
				InitialDirectory);
		}
		#endregion
	}
}
