/*
 * Names the model and the input, output, log and error files for a run. The file names start
 * empty, and the shared extension fields are public and can be changed.
 */
namespace RennoVex
{
	public class ExecutionInpParameters : ExecutionParameters
	{
		public string ModelName;

		public string InpFile;

		public string OutFile;

		public string LogFile;

		public string ErrFile;

		public static string InpExtension = ".inp";

		public static string OutExtension = ".out";

		public static string LogExtension = ".msg";

		public static string ErrExtension = ".err";

		public ExecutionInpParameters()
		{
			ModelName = "CCStructures";
			ErrFile = string.Empty;
			LogFile = string.Empty;
			OutFile = string.Empty;
			InpFile = string.Empty;
		}
	}
}
