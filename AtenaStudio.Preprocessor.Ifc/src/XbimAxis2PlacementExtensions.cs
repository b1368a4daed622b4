/*
 * Converts IFC axis placements and plane positions into geometry library planes, transform
 * matrices and local placements. The overloads taking the base placement interface test the
 * runtime type and forward to the 2D or 3D overloads. A null 2D or 3D placement yields WorldXY for
 * planes, Unset for matrices and World for local placements, while the base-interface and
 * IIfcPlane overloads return Unset. The three predicates compare Axis and RefDirection with world
 * Z and X and need a non-null placement. Direction vectors come from the placement's P list, with
 * P[0] as x and P[1] as y.
 */
using CALMENO.GeometryLibrary;
using System;
using Xbim.Ifc;
using Xbim.Common.Geometry;
using AtenaStudio.Preprocessor.Ifc.Shared;
using Xbim.Ifc4.Interfaces;
using System.Diagnostics;
using Xbim.Ifc4.GeometryResource;

namespace AtenaStudio.Preprocessor.Ifc.Import {
	internal static class XbimAxis2PlacementExtensions {

		/// <summary>
		/// A null placement, or one that is neither 2D nor 3D, fails both type tests and returns
		/// Unset.
		/// </summary>
		internal static CcPlane ToCcPlane(this IIfcAxis2Placement ifcPlacement) {
			if (ifcPlacement is IIfcAxis2Placement2D) {
				return (ifcPlacement as IIfcAxis2Placement2D).ToCcPlane();
			}
			if (ifcPlacement is IIfcAxis2Placement3D) {
				return (ifcPlacement as IIfcAxis2Placement3D).ToCcPlane();
			}
			return CcPlane.Unset;
		}

		internal static CcTMatrix ToCcTMatrix(this IIfcAxis2Placement ifcPlacement) {
			if (ifcPlacement is IIfcAxis2Placement2D) {
				return (ifcPlacement as IIfcAxis2Placement2D).ToCcTMatrix();
			}
			if (ifcPlacement is IIfcAxis2Placement3D) {
				return (ifcPlacement as IIfcAxis2Placement3D).ToCcTMatrix();
			}
			return CcTMatrix.Unset;
		}
		// <summary>
		// Converts the IIfcAxis2P1acement2D Xbim Object into a CcPlane (WCS Objekt)
		// </summary>
		// <param name="ifcPlacement"></param>
		// <returns></returns>
		internal static CcPlane ToCcPlane(this IIfcAxis2Placement2D ifcPlacement) {
			CcPlane result = CcPlane.WorldXY;
			if (ifcPlacement != null) {
				CcPoint3d origin = ifcPlacement.Location.ToCcPoint3d();
				CcVector3d x = ifcPlacement.P[0].ToCcVector3d();
				CcVector3d y = ifcPlacement.P[1].ToCcVector3d();
				result = CcPlane.CreateFromXY(origin, x, y);
			}
			return result;
		}

		/// <summary>
		/// Unlike the 2D ToCcPlane, a null placement gives Unset rather than WorldXY.
		/// </summary>
		internal static CcTMatrix ToCcTMatrix(this IIfcAxis2Placement2D ifcPlacement) {
			CcTMatrix result = CcTMatrix.Unset;
			if (ifcPlacement != null) {
				CcPoint3d origin = ifcPlacement.Location.ToCcPoint3d();
				CcVector3d x = ifcPlacement.P[0].ToCcVector3d();
				CcVector3d y = ifcPlacement.P[1].ToCcVector3d();
				result = CcTMatrix.CreateOrthonormalFromXY(origin, x, y);
			}
			return result;
		}

		/// <summary>
		/// A missing Axis or RefDirection counts as world Z or X, so a placement needs only a zero
		/// Location to be world; e.g. Axis (0,0,1), no RefDirection and Location (0,0,0) returns
		/// true.
		/// </summary>
		internal static bool IsWorld(this IIfcAxis2Placement3D ifcPlacement) {
			if (ifcPlacement.Axis == null || ifcPlacement.Axis.ToCcVector3d() == CcVector3d.ZAxis) {
				if (ifcPlacement.RefDirection == null || ifcPlacement.RefDirection.ToCcVector3d() == CcVector3d.XAxis) {
					if (ifcPlacement.Location.ToCcPoint3d() == CcPoint3d.Zero) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same direction test as IsWorld but without the Location check, so any origin passes.
		/// </summary>
		internal static bool IsPureTranslation(this IIfcAxis2Placement3D ifcPlacement) {
			if (ifcPlacement.Axis == null || ifcPlacement.Axis.ToCcVector3d() == CcVector3d.ZAxis) {
				if (ifcPlacement.RefDirection == null || ifcPlacement.RefDirection.ToCcVector3d() == CcVector3d.XAxis) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stricter than IsPureTranslation: both directions must be given explicitly, so a
		/// placement with neither returns false here but true there.
		/// </summary>
		internal static bool IsWorldAligned(this IIfcAxis2Placement3D ifcPlacement) {
			if (ifcPlacement.Axis != null && ifcPlacement.Axis.ToCcVector3d() == CcVector3d.ZAxis) {
				if (ifcPlacement.RefDirection != null && ifcPlacement.RefDirection.ToCcVector3d() == CcVector3d.XAxis) {
					return true;
				}
			}
			return false;
		}

		internal static CcLocalPlacement ToCcLocalPlacement(this IIfcAxis2Placement3D ifcPlacement) {
			var result = CcLocalPlacement.World;
			if (ifcPlacement != null) {
				// && binds tighter than ||, so this stops in an attached debugger only when
				// exactly one of RefDirection and Axis is set.
				if (ifcPlacement.RefDirection != null && ifcPlacement.Axis == null || ifcPlacement.RefDirection == null && ifcPlacement.Axis != null) {
					Debugger.Break(); // as per the xbim-spec (yellow)
				}
				CcPoint3d origin = ifcPlacement.Location.ToCcPoint3d();
				// With neither direction set, the placement is a translation to origin only, built
				// without reading P.
				if (ifcPlacement.RefDirection == null && ifcPlacement.Axis == null) {
					return new CcLocalPlacement(origin);
				}
				CcVector3d x = ifcPlacement.P[0].ToCcVector3d();
				CcVector3d y = ifcPlacement.P[1].ToCcVector3d();
				result = CcLocalPlacement.CreateFromXY(origin, x, y);
			}
			return result;
		}

		internal static CcPlane ToCcPlane(this IIfcAxis2Placement3D ifcPlacement) {
			CcPlane result = CcPlane.WorldXY;
			if (ifcPlacement != null) {
				CcPoint3d origin = ifcPlacement.Location.ToCcPoint3d();
				// Four cases by which directions are present: neither gives a plane at origin,
				// both build from P[0] and P[1], and a lone RefDirection or Axis is paired with
				// world Z or world X.
				if (ifcPlacement.RefDirection == null && ifcPlacement.Axis == null) {
					return new CcPlane(origin);
				}
				if (ifcPlacement.RefDirection != null && ifcPlacement.Axis != null) {
					CcVector3d x = ifcPlacement.P[0].ToCcVector3d();
					CcVector3d y = ifcPlacement.P[1].ToCcVector3d();
					CcVector3d d = ifcPlacement.P[2].ToCcVector3d();
					result = CcPlane.CreateFromXY(origin, x, y);
					var zx_Plane = CcPlane.CreateFromZX(origin, ifcPlacement.Axis.ToCcVector3d(), ifcPlacement.RefDirection.ToCcVector3d());
					var xz_Plane = CcPlane.CreateFromXZ(origin, ifcPlacement.RefDirection.ToCcVector3d(), ifcPlacement.Axis.ToCcVector3d());
				}
				else if (ifcPlacement.RefDirection != null && ifcPlacement.Axis == null) {
					result = CcPlane.CreateFromXZ(origin, ifcPlacement.RefDirection.ToCcVector3d(), CcVector3d.ZAxis);
				}
				else if (ifcPlacement.RefDirection == null && ifcPlacement.Axis != null) {
					result = CcPlane.CreateFromZX(origin, ifcPlacement.Axis.ToCcVector3d(), CcVector3d.XAxis);
				}
			}
			return result;
		}

		internal static CcTMatrix ToCcTMatrix(this IIfcAxis2Placement3D ifcPlacement) {
			CcTMatrix result = CcTMatrix.Unset;
			if (ifcPlacement != null) {
				if (ifcPlacement.RefDirection != null && ifcPlacement.Axis == null || ifcPlacement.RefDirection == null && ifcPlacement.Axis != null) {
					Debugger.Break(); // as per the xbim-spec (yellow)
				}
				CcPoint3d origin = ifcPlacement.Location.ToCcPoint3d();
				// P[0] and P[1] are used whichever directions are set, unlike ToCcLocalPlacement
				// and ToCcPlane, which special-case missing ones.
				CcVector3d x = ifcPlacement.P[0].ToCcVector3d();
				CcVector3d y = ifcPlacement.P[1].ToCcVector3d();
				result = CcTMatrix.CreateOrthonormalFromXY(origin, x, y);
			}
			return result;
		}

		/// <summary>
		/// Reads the plane's Position placement; a null plane returns Unset rather than WorldXY.
		/// </summary>
		internal static CcPlane ToCcPlane(this IIfcPlane ifcPlane) {
			if (ifcPlane != null) {
				return ifcPlane.Position.ToCcPlane();
			}
			return CcPlane.Unset;
		}
	}
}
