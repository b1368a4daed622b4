/*
 * Adds an output command, starting empty, and a model cache, starting null, to the execution
 * settings.
 */
namespace RennoVex
{
	public class ExecutionCommandParameters : ExecutionParameters
	{
		public string OutputCommand;

		public FEModelCache CurrentStepFEModel;

		public ExecutionCommandParameters()
		{
			OutputCommand = string.Empty;
			CurrentStepFEModel = null;
		}
	}
}
