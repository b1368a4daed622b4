/*
 * Creates an empty interface element type for a 2D or 3D main type, returning null for any other
 * value, so callers must check.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using ElementTypes;


	public static class InterfaceTypeHelper
	{
		public static InterfaceType CreateInterfaceType(InterfaceMainType mainType)
		{
			switch (mainType)
			{
				case InterfaceMainType.Interface2D:
					return new Interface2DType();

				case InterfaceMainType.Interface3D:
					return new Interface3DType();

				default:
					return null;
			}
		}
	}
}
