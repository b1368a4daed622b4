/*
 * Creates finite element mesh parameter objects carrying the given name, choosing the class first
 * by parameter kind (size, element type, advanced, extrusion) and then by the kind of geometric
 * object they apply to. Create dispatches to the four typed factory methods, which can also be
 * called directly.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using System;
	using GeometricModel;
	using T3d;

	public static class FEMeshParamsHelper
	{
		/// <summary>
		/// Unknown parameter kinds throw NotImplementedException; the Extrusion kind ignores gmType
		/// because only a solid variant exists.
		/// </summary>
		public static FEMeshParams Create(FEMeshParamsType meshType, GeometricModel.GmObjectType gmType, string name)
		{
			if (meshType == FEMeshParamsType.Size)
			{
				return CreateFEMeshSizeParams(gmType, name);
			}
			else if (meshType == FEMeshParamsType.Type)
			{
				return CreateFEMeshTypeParams(gmType, name);
			}
			else if (meshType == FEMeshParamsType.Advanced)
			{
				return CreateFEMeshAdvancedParams(gmType, name);
			}
			else if (meshType == FEMeshParamsType.Extrusion)
			{
				return CreateFEMeshExtrusionParams(name);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public static FEMeshSizeParams CreateFEMeshSizeParams(GeometricModel.GmObjectType gmType, string name)
		{
			if (gmType == GmObjectType.Point)
			{
				return new FEMeshSizePointParams(name);
			}
			else if (gmType == GmObjectType.Curve)
			{
				return new FEMeshSizeCurveParams(name);
			}
			else if (gmType == GmObjectType.Surface)
			{
				return new FEMeshSizeSurfaceParams(name);
			}
			else
			{
				return new FEMeshSizeSolidParams(name);
			}
		}

		public static FEMeshTypeParams CreateFEMeshTypeParams(GeometricModel.GmObjectType gmType, string name)
		{
			if (gmType == GmObjectType.Surface)
			{
				return new FEMeshTypeSurfaceParams(name);
			}
			else
			{
				return new FEMeshTypeSolidParams(name);
			}
		}

		public static FEMeshAdvancedParams CreateFEMeshAdvancedParams(GeometricModel.GmObjectType gmType, string name)
		{
			if(gmType == GmObjectType.Point)
			{
				return new FEMeshAdvancedPointParams(name);
			}
			else if(gmType == GmObjectType.Curve)
			{
				return new FEMeshAdvancedCurveParams(name);
			}
			else if(gmType == GmObjectType.Surface)
			{
				return new FEMeshAdvancedSurfaceParams(name);
			}
			else
			{
				return new FEMeshAdvancedSolidParams(name);
			}
		}

		public static FEMeshExtrusionParams CreateFEMeshExtrusionParams(string name)
		{
			return new FEMeshExtrusionSolidParams(name);
		}
	}
}
