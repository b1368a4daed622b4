/*
 * Classifies a boundary condition's coordinate system as local or inclined. For inclined systems
 * it also derives the direction vectors used for its symbol. GetSymbolDirections places two points
 * on the line fixed by the F coefficients and normalises their difference. It then returns the
 * reversed direction for an inclined plane, or two frame axes built from that direction for an
 * inclined line.
 */
using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Interfaces;
using System;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IBcHasLCSExtensions
	{
		public static bool HasLocalCS(this IBcHasLocalLCS lcs)
		{
			return lcs.CoordinateSystem == BcCoordinateSystem.Local || lcs.CoordinateSystem == BcCoordinateSystem.LocalLinear;
		}

		public static bool HasInclinedCS(this IBcHasInclinedLCS lcs)
		{
			return lcs.CoordinateSystem == BcCoordinateSystem.InclinedLine || lcs.CoordinateSystem == BcCoordinateSystem.InclinedPlane;
		}

		public static CcVector3d[] GetSymbolDirections(this IBcHasInclinedLCS lcs)
		{
			if (!HasInclinedCS(lcs))
			{
				return null;
			}

			double x1 = 0;
			double y1 = 0;
			double z1 = 0;

			double x2 = 0;
			double y2 = 0;
			double z2 = 0;

			// The chosen displacement component is fixed at 1 and 2, and the other two components
			// scale by their coefficients. For example, ux with F2 = 0.5 and F3 = 0 gives P1 (1,
			// 0.5, 0) and P2 (2, 1, 0), so the direction is (1, 0.5, 0) before normalising.
			if (lcs.IDisplacementDirection == DisplacementDirection.ux)
			{
				x1 = 1;
				y1 = x1 * lcs.F2Coefficient;
				z1 = x1 * lcs.F3Coefficient;

				x2 = 2;
				y2 = x2 * lcs.F2Coefficient;
				z2 = x2 * lcs.F3Coefficient;
			}
			else if (lcs.IDisplacementDirection == DisplacementDirection.uy)
			{
				y1 = 1;
				x1 = y1 * lcs.F1Coefficient;
				z1 = y1 * lcs.F3Coefficient;

				y2 = 2;
				x2 = y2 * lcs.F1Coefficient;
				z2 = y2 * lcs.F3Coefficient;
			}
			else if (lcs.IDisplacementDirection == DisplacementDirection.uz)
			{
				z1 = 1;
				x1 = z1 * lcs.F1Coefficient;
				y1 = z1 * lcs.F2Coefficient;

				z2 = 2;
				x2 = z2 * lcs.F1Coefficient;
				y2 = z2 * lcs.F2Coefficient;
			}
			else
			{
				throw new NotImplementedException();
			}

			CcPoint3d P1 = new CcPoint3d(x1, y1, z1);
			CcPoint3d P2 = new CcPoint3d(x2, y2, z2);

			// When the normalised vector reports itself invalid, no directions are returned.
			CcVector3d vPos = (P2 - P1).ToUnitVector();
			if (!vPos.IsValid)
			{
				return null;
			}

			if (lcs.CoordinateSystem == BcCoordinateSystem.InclinedPlane)
			{
				return new CcVector3d[] { -vPos };
			}
			else if (lcs.CoordinateSystem == BcCoordinateSystem.InclinedLine)
			{
				// The frame is built from vPos as its Z axis, and its X and Y axes are returned.
				var ON = CcOrthonormalXYZ.CreateFromZ(vPos);
				if (ON.IsValid)
				{
					return new CcVector3d[] { ON.XAxis, ON.YAxis };
				}
			}

			// HasInclinedCS already limits the system to these two kinds, so this line is reached
			// only when the frame for an inclined line is invalid.
			return null;

		}
	}
}
