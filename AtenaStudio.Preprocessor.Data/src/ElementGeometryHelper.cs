/*
 * Maps each element geometry kind to a new geometry object built for the given element type, with
 * one constructor per kind.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using System;
	using ElementTypes;

	public static class ElementGeometryHelper
	{
		/// <summary>
		/// Each of the eleven handled kinds passes elementType unchanged to its own constructor, so
		/// the returned object's concrete class is fixed by the geometry argument alone.
		/// </summary>
		public static ElementGeometry CreateGeometry(ElementGeometryType geometry, ElementType elementType)
		{
			switch (geometry)
			{
				case ElementGeometryType.Geometry2D:
					return new Geometry2D(elementType);
				case ElementGeometryType.Geometry3D:
					return new Geometry3D(elementType);
				case ElementGeometryType.GeometryBeam1D:
					return new GeometryBeam1D(elementType);
				case ElementGeometryType.GeometryBeam3D:
					return new GeometryBeam3D(elementType);
				case ElementGeometryType.GeometryShell2D:
					return new GeometryShell2D(elementType);
				case ElementGeometryType.GeometryShell3D:
					return new GeometryShell3D(elementType);
				case ElementGeometryType.GeometryPointSpring:
					return new GeometryPointSpring(elementType);
				case ElementGeometryType.GeometryCurveSpring:
					return new GeometryCurveSpring(elementType);
				case ElementGeometryType.GeometrySurfaceSpring:
					return new GeometrySurfaceSpring(elementType);
				case ElementGeometryType.GeometryCable:
					return new GeometryCable(elementType);
				case ElementGeometryType.GeometryTruss:
					return new GeometryTruss(elementType);
				// Any other enum value throws NotImplementedException instead of returning null,
				// so callers never receive an empty geometry.
				default:
					throw new NotImplementedException();
			}
		}
	}
}
