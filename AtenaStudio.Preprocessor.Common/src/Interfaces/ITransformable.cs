/*
 * Declares translate, scale and rotate operations on an entity, each taking its own parameter type
 * from the Base namespace.
 */
#region Using directives

using AtenaStudio.Preprocessor.Base;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	
	/// <summary>
	/// Describes transformation options for entities.
	/// </summary>
	public interface ITransformable
	{
		void Translate(TranslationParameters parameters);
		void Scale(ScalingParameters parameters);
		void Rotate(RotationParameters parameters);
	}
}
