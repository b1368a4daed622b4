/*
 * Groups the beams and shells of one element type by their orientation vectors so each distinct
 * orientation becomes one numbered element geometry, and writes that number back to every curve,
 * surface or solid that uses it. Each method starts numbering from a base taken from the element
 * type and increments only when a new combination appears. A lookup whose key is 0 counts as no
 * match, since FirstOrDefault on a dictionary yields a default pair with Key 0. The 3D variants
 * also report ids of edges or surfaces that define orientation.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CALMENO.GeometryLibrary;
	using Localization;
	using AnalyticModel;
	using GeometricModel;
	using System.ComponentModel.DataAnnotations;
	using Common;
	using AtenaStudio.Preprocessor.Data;
	using Utils;
	using ElementGeometries;
	using AtenaStudio.Preprocessor.Data;
	using ElementTypes;
	using AtenaStudio.Preprocessor.Data;
	using AtenaStudio.Preprocessor.Data;
	using AtenaStudio.Preprocessor.Data;
	using AtenaStudio.Preprocessor.Data;
	using T3d;

	public static class InpGeneratorHelper
	{
		/// <summary>
		/// Keys are signed: a negative key marks a reversed orientation, so the same vector in
		/// opposite orientation gets its own id. With base 100: curve A (v, normal) gets 101, curve
		/// B (v, reversed) gets 102 stored as -102, curve C (v, normal) reuses 101.
		/// </summary>
		public static void CollectBeam1dGeometries(ElementType elType, out Dictionary<int, CcVector3d> beam1dGeometries)
		{
			var geomId = elType.Id * ElementType.GeometryIdMultiplier;
			beam1dGeometries = new();

			var simpleCurves = elType.Curves.OfType<GmSimpleCurve>();
			foreach (var crv in simpleCurves)
			{
				if (crv.HasBeamProperties && crv.HasValidBeamVector)
				{
					var vec = crv.CcSimpleCurve.BeamProperties.VectorV3Normalized;
					if(vec != CcVector3d.Unset)
					{
						var reversed = crv.CcSimpleCurve.BeamProperties.OrientationReversed;
						var sameEntry = beam1dGeometries.Where(g => g.Value == vec && 
						((g.Key < 0 && reversed) || (g.Key > 0 && !reversed))).FirstOrDefault();
						if(sameEntry.Key == 0)
						{
							geomId++;
							crv.ElementGeometryId = geomId;
							beam1dGeometries.Add(reversed ? -geomId : geomId, vec);
						}
						else
						{
							// Math.Abs strips the reversal sign so the curve receives the positive
							// id.
							crv.ElementGeometryId = Math.Abs(sameEntry.Key);
						}
					}
				}
			}
		}

		public static void CollectBeam3dGeometries(ElementType elType,
			out Dictionary<int, Beam3DParams> beam3DGeometries,
			out HashSet<int> rightTopBeamCurves,
			out HashSet<int> rightBottomBeamCurves)
		{
			var geomId = elType.Id * ElementType.GeometryIdMultiplier;
			beam3DGeometries = new();
			rightTopBeamCurves = new();
			rightBottomBeamCurves = new();

			foreach (var sld in elType.Solids)
			{
				var bp = sld.CcSolid.BeamProperties;
				if(bp != null && bp.IsValid)
				{
					if(bp.RightBottomEdge != null && bp.RightTopEdge != null)
					{
						// Reuses the first stored entry flagged DefinedByCurves; orientation for
						// these solids is carried by the edge ids added to the two sets below
						// rather than by vectors.
						var sameEntry = beam3DGeometries.Where(g => g.Value.DefinedByCurves).FirstOrDefault();
						if (sameEntry.Key == 0)
						{
							geomId++;
							sld.ElementGeometryId = geomId;
							beam3DGeometries.Add(geomId, new());
						}
						else
						{
							sld.ElementGeometryId = sameEntry.Key;
						}

						rightTopBeamCurves.Add(sld.CcSolid.BeamProperties.RightTopEdge.Id);
						rightBottomBeamCurves.Add(sld.CcSolid.BeamProperties.RightBottomEdge.Id);
					}
					else
					{
						var v1 = bp.VectorV1Normalized;
						var v3 = bp.VectorV3Normalized;
						// Vector-defined solids share an id only when both V1 and V3 match
						// exactly.
						var sameEntry = beam3DGeometries.Where(g => g.Value.V1 == v1 && g.Value.V3 == v3).FirstOrDefault();
						if (sameEntry.Key == 0)
						{
							geomId++;
							sld.ElementGeometryId = geomId;
							beam3DGeometries.Add(geomId, new(v1, v3));
						}
						else
						{
							sld.ElementGeometryId = sameEntry.Key;
						}
					}
				}
			}
		}

		public static void CollectShell2DGeometries(ElementType elType, out Dictionary<int, CcVector3d> shell2dGeometries)
		{
			// Numbering starts from GeometryInpId, not from Id times GeometryIdMultiplier as in
			// the beam methods.
			var geomId = elType.GeometryInpId;
			shell2dGeometries = new();

			foreach (var srf in elType.Surfaces)
			{
				CcVector3d vector = CcVector3d.Unset;

				var vx = srf.CcSurface.ShellProperties.VectorV1Normalized;
				// Surfaces with an unset V1 vector get no geometry id and no entry; the others
				// follow the same signed key scheme as 1D beams.
				if(vx != CcVector3d.Unset)
				{
					var reversed = srf.CcSurface.ShellProperties.OrientationReversed;
					vector = vx;
					var sameEntry = shell2dGeometries.Where(g => g.Value == vector && ((g.Key < 0 && reversed) || (g.Key > 0 && !reversed))).FirstOrDefault();
					if (sameEntry.Key == 0)
					{
						geomId++;
						srf.ElementGeometryId = geomId;
						shell2dGeometries.Add(reversed ? -geomId : geomId, vector);
					}
					else
					{
						srf.ElementGeometryId = Math.Abs(sameEntry.Key);
					}
				}
			}
		}

		public static void CollectShell3DGeometries(ElementType elType, out Dictionary<int, Shell3DParams> shell3DGeometries, out HashSet<int> topShellSurfaces)
		{
			var geomId = elType.GeometryInpId;
			shell3DGeometries = new();
			topShellSurfaces = new();

			foreach (var sld in elType.Solids)
			{
				var shellProp = sld.CcSolid.ShellProperties;
				if(shellProp != null && shellProp.IsValid)
				{
					var vx = shellProp.VectorV1Normalized;
					if(vx.IsValid)
					{
						// With a top surface, entries match on V1 plus the DefinedByTop flag and
						// the surface id goes into topShellSurfaces; otherwise V3 must also be
						// valid and both vectors must match.
						if(shellProp.TopSurface != null)
						{
							var sameEntry = shell3DGeometries.Where(g => g.Value.V1 == vx && g.Value.DefinedByTop).FirstOrDefault();
							if (sameEntry.Key == 0)
							{
								geomId++;
								sld.ElementGeometryId = geomId;
								shell3DGeometries.Add(geomId, new(vx));
							}
							else
							{
								sld.ElementGeometryId = sameEntry.Key;
							}

							topShellSurfaces.Add(shellProp.TopSurface.Id);
						}
						else
						{
							var vz = shellProp.VectorV3Normalized;
							if (vz.IsValid)
							{
								var sameEntry = shell3DGeometries.Where(g => g.Value.V1 == vx && g.Value.V3 == vz).FirstOrDefault();
								if (sameEntry.Key == 0)
								{
									geomId++;
									sld.ElementGeometryId = geomId;
									shell3DGeometries.Add(geomId, new(vx, vz));
								}
								else
								{
									sld.ElementGeometryId = sameEntry.Key;
								}
							}
						}
					}


				}
			}
		}


		/// <summary>
		/// Static, so its entries persist across calls until some caller clears the list.
		/// </summary>
		public static List<int> WrittenMaterialId = new();
	}
}
