/*
 * Creates an empty spring element type for a point, curve or surface main type; any other value
 * returns null, which callers must handle.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using ElementTypes;

	public static class SpringTypeHelper
	{
		public static SpringType CreateSpringType(SpringMainType mainType)
		{
			switch (mainType)
			{
				case SpringMainType.SpringPointType:
					return new SpringPointType();
				case SpringMainType.SpringCurveType:
					return new SpringCurveType();
				case SpringMainType.SpringSurfaceType:
					return new SpringSurfaceType();
				default:
					return null;
			}
		}
	}
}
