#region Using

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Messaging;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Description of preprocessor interface for global parameters.
	/// </summary>
	public interface IGlobalParametric
	{
		/// <summary>
		/// Re-evaluates the expressions that depend on global parameters and stores their results
		/// in this entity.
		/// </summary>
		void UpdateExpressionResults();
	}

	/// <summary>
	/// Encapsulates entity behavior.
	/// </summary>
	public interface IGlobalParametricCollection
	{
		/// <summary>
		/// Re-evaluates the global parameter expressions across the whole collection.
		/// </summary>
		void UpdateExpressionResults();
	}
}
