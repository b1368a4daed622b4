/*
 * Turns IFC cylinders, rectangular pyramids and spheres into geometry-library solids and registers
 * each one in DataCenter.Instance.GmSolids. Advanced breps get their faces converted, and CSG
 * solids and breps with voids get only an error logged; these three paths return null. Each
 * primitive builder first creates key points in the solid's local frame, scaled by
 * IfcImportParams.LengthFactor. It then applies the entity's own Position placement, then the
 * caller's tMatrix, and only after that builds curves, surfaces and the solid from the moved
 * points. Any failure returns null to the caller.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import {

	/// <summary>
	/// IFC importer for shared elements.
	/// </summary>
	public sealed partial class IfcSharedImporter: IfcMainImporter {

		/// <summary>
		/// Imports an IfcRightCircularCylinder solid.
		/// </summary>
		/// <param name="cylinder">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcCylinder(IIfcRightCircularCylinder cylinder, ref CcTMatrix tMatrix) {
			// Create the geometric model instance.
			CcCircle ccCircle = new CcCircle(cylinder.Radius * IfcImportParams.LengthFactor);
			// The circle's four quarter points become the ends of the two profile arcs, and p1 and
			// p2 mark the base and top of the extrusion. For example, Radius 500 and Height 3000
			// with a LengthFactor of 0.001 give a 0.5 radius and p2 = p1 + (0, 0, 3).
			CcPoint3d[] ccPoints = ccCircle.QuarterPoints;
			CcPoint3d p1 = ccCircle.Center;
			CcPoint3d p2 = ccCircle.Center + (CcVector3d.ZAxis * cylinder.Height * IfcImportParams.LengthFactor);
			// Apply the cylinder position transformation matrix.
			if (cylinder.Position != null) {
				// Position is applied before the global tMatrix because matrix products do not
				// commute. p1 and p2 get the same transform as the quarter points, so the
				// extrusion direction turns with the profile.
				CcTMatrix cTMatrix = cylinder.Position.ToCcTMatrix();
				if (cTMatrix.IsPureTranslation) {
					// A pure translation only shifts the points, so adding the translation vector
					// gives the same result as a full matrix transform.
					CcVector3d ccVector3d = cTMatrix.TranslationVector;
					ccPoints = ccPoints.TranslatePoints(ref ccVector3d).ToArray();
					p1.Translate(ref ccVector3d);
					p2.Translate(ref ccVector3d);
				} else {
					ccPoints = ccPoints.TransformPoints(ref cTMatrix).ToArray();
					p1.Transform(ref cTMatrix);
					p2.Transform(ref cTMatrix);
				}
			}
			// Apply the global transformation matrix.
			if (tMatrix != CcTMatrix.Identity) {
				// An identity tMatrix is skipped because it would leave every point where it is.
				if (tMatrix.IsPureTranslation) {
					CcVector3d ccVector3d = tMatrix.TranslationVector;
					ccPoints = ccPoints.TranslatePoints(ref ccVector3d).ToArray();
					p1.Translate(ref ccVector3d);
					p2.Translate(ref ccVector3d);
				} else {
					ccPoints = ccPoints.TransformPoints(ref tMatrix).ToArray();
					p1.Transform(ref tMatrix);
					p2.Transform(ref tMatrix);
				}
			}
			// Build the symmetric profile.
			CcCircularArcCurve ccArc1 = CcCircularArcCurve.Create(ccPoints[0], ccPoints[1], ccPoints[2]);
			// The second arc runs from quarter point 2 through 3 back to 0, so together with the
			// first arc it covers the whole circle.
			CcCircularArcCurve ccArc2 = CcCircularArcCurve.Create(ccPoints[2], ccPoints[3], ccPoints[0]);
			// The second arc's end vertices are swapped for the first arc's end vertices, so the
			// two arcs share their vertices and form one closed loop for CcSurfaceCreator.
			ccArc2.ReplaceStartPoint(ccArc1.VertexAtEnd, true);
			ccArc2.ReplaceEndPoint(ccArc1.VertexAtStart, true);
			// Create the section surface.
			CcSurface outerSurface = CcSurfaceCreator.Create(new CcSimpleCurve[] { ccArc1, ccArc2 });
			// A profile that yields no surface ends the import before any extrusion.
			if (outerSurface == null) return null;
			// Create the solid.
			CcExtrudedSolid ccSolid = CcExtrudedSolid.Create(outerSurface, p2 - p1);
			if (ccSolid != null) {
				// Create the Atena Studio solid.
				GmExtrudedSolid solid = new GmExtrudedSolid(ccSolid) {
					ImportedId = cylinder.EntityLabel
				};
				// Add the geometry on DataCenter.
				DataCenter.Instance.GmSolids.Add(solid);
				// Return the instance.
				return solid;	
			}
			// Exit method.
			System.Diagnostics.Debugger.Break();
			// This path is reached only when CcExtrudedSolid.Create returns null.
			return null;
		}

		/// <summary>
		/// Imports an IfcRectangularPyramid solid.
		/// </summary>
		/// <param name="pyramid">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcPyramid(IIfcRectangularPyramid pyramid, ref CcTMatrix tMatrix) {
			// All three dimensions are scaled into model units before any point is built.
			double xDim = pyramid.XLength * IfcImportParams.LengthFactor;
			double yDim = pyramid.YLength * IfcImportParams.LengthFactor;
			// Points 0 to 3 are the base corners at z = 0 counter-clockwise from the origin, and
			// point 4 is the apex above the base centre. For example, XLength 4, YLength 2 and
			// Height 3 with factor 1 give the apex (2, 1, 3).
			double height = pyramid.Height * IfcImportParams.LengthFactor;
			// Create the geometric model instance.
			CcPoint3d[] ccPoints3d = new CcPoint3d[] {
				new CcPoint3d(0.0, 0.0, 0.0),
				new CcPoint3d(xDim, 0.0, 0.0),
				new CcPoint3d(xDim, yDim, 0.0),
				new CcPoint3d(0.0, yDim, 0.0),
				new CcPoint3d(xDim / 2.0, yDim / 2.0, height)
			};
			// Apply the pyramid position transformation matrix.
			if (pyramid.Position != null) {
				// Position goes first and tMatrix second, the same order as in the cylinder and
				// sphere imports.
				CcTMatrix cTMatrix = pyramid.Position.ToCcTMatrix();
				if (cTMatrix.IsPureTranslation) {
					CcVector3d ccVector3d = cTMatrix.TranslationVector;
					ccPoints3d = ccPoints3d.TranslatePoints(ref ccVector3d).ToArray();
				} else {
					ccPoints3d = ccPoints3d.TransformPoints(ref cTMatrix).ToArray();
				}
			}
			// Apply the global transformation matrix.
			if (tMatrix != CcTMatrix.Identity) {
				if (tMatrix.IsPureTranslation) {
					CcVector3d ccVector3d = tMatrix.TranslationVector;
					ccPoints3d = ccPoints3d.TranslatePoints(ref ccVector3d).ToArray();
				} else {
					ccPoints3d = ccPoints3d.TransformPoints(ref tMatrix).ToArray();
				}
			}
			// Create the geometric points.
			CcPoint[] ccPoints = ccPoints3d.ToCcPoints().ToArray();
			CcLineCurve[] ccLines = new CcLineCurve[] {
				new CcLineCurve(ccPoints[0], ccPoints[1]),
				new CcLineCurve(ccPoints[1], ccPoints[2]),
				new CcLineCurve(ccPoints[2], ccPoints[3]),
				new CcLineCurve(ccPoints[3], ccPoints[0]), // Bottom.
				new CcLineCurve(ccPoints[0], ccPoints[4]),
				new CcLineCurve(ccPoints[1], ccPoints[4]),
				new CcLineCurve(ccPoints[2], ccPoints[4]),
				new CcLineCurve(ccPoints[3], ccPoints[4])
			};
			// Create the solid.
			CcSolid ccSolid = CcSolidCreator.CreateSolid(new CcSurface[] {
				CcSurfaceCreator.Create(new CcSimpleCurve[] {
					ccLines[0], ccLines[1],	ccLines[2], ccLines[3] }),
				CcSurfaceCreator.Create(new CcSimpleCurve[] { ccLines[0], ccLines[5], ccLines[4] }),
				CcSurfaceCreator.Create(new CcSimpleCurve[] { ccLines[1], ccLines[6], ccLines[5] }),
				CcSurfaceCreator.Create(new CcSimpleCurve[] { ccLines[2], ccLines[7], ccLines[6] }),
				CcSurfaceCreator.Create(new CcSimpleCurve[] { ccLines[3], ccLines[4], ccLines[7] })
			});
			// Create the Atena Studio solid.
			if (ccSolid is CcFacetedBrepSolid) {
				// Create the Atena Studio solid.
				GmFacetedBrepSolid solid = new GmFacetedBrepSolid(ccSolid as CcFacetedBrepSolid) {
					ImportedId = pyramid.EntityLabel
				};
				// Add the geometry on DataCenter.
				DataCenter.Instance.GmSolids.Add(solid);
				// Return the instance.
				return solid;
			}
			// Exit method.
			System.Diagnostics.Debugger.Break();
			return null;
		}

		/// <summary>
		/// Imports an IfcSphere solid.
		/// </summary>
		/// <param name="sphere">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcSphere(IIfcSphere sphere, ref CcTMatrix tMatrix) {
			// Create the geometric model instance.
			CcCircle ccCircle = new CcCircle(sphere.Radius * IfcImportParams.LengthFactor);
			// The quarter points lie on the sphere's equator. ccCenter sits at z = +r and ccSouth
			// at z = -r, so with radius 2 the poles are (0, 0, 2) and (0, 0, -2) before any
			// transform.
			CcPoint3d[] ccPoints = ccCircle.QuarterPoints;
			CcPoint3d ccCenter = new CcPoint3d(0.0, 0.0, sphere.Radius * IfcImportParams.LengthFactor);
			CcPoint3d ccSouth = new CcPoint3d(0.0, 0.0, -sphere.Radius * IfcImportParams.LengthFactor);
			// Apply the position transformation matrix.
			if (sphere.Position != null) {
				// Unlike in the other imports, a Position that yields the identity matrix is
				// skipped here.
				CcTMatrix cTMatrix = sphere.Position.ToCcTMatrix();
				if (cTMatrix != CcTMatrix.Identity) {
					if (cTMatrix.IsPureTranslation) {
						CcVector3d ccVector3d = cTMatrix.TranslationVector;
						ccPoints = ccPoints.TranslatePoints(ref ccVector3d).ToArray();
						ccCenter.Translate(ref ccVector3d);
						ccSouth.Translate(ref ccVector3d);
					} else {
						ccPoints = ccPoints.TransformPoints(ref cTMatrix).ToArray();
						ccCenter.Transform(ref cTMatrix);
						ccSouth.Transform(ref cTMatrix);
					}
				}
			}
			// Apply the global transformation matrix.
			if (tMatrix != CcTMatrix.Identity) {
				if (tMatrix.IsPureTranslation) {
					CcVector3d ccVector3d = tMatrix.TranslationVector;
					ccPoints = ccPoints.TranslatePoints(ref ccVector3d).ToArray();
					ccCenter.Translate(ref ccVector3d);
					ccSouth.Translate(ref ccVector3d);
				} else {
					ccPoints = ccPoints.TransformPoints(ref tMatrix).ToArray();
					ccCenter.Transform(ref tMatrix);
					ccSouth.Transform(ref tMatrix);
				}
			}
			// Build the symmetric profile.
			CcPoint ccNorthPole = new CcPoint(ccCenter);
			CcPoint ccSouthPole = new CcPoint(ccSouth);
			CcLine ccAxis = new CcLine(ccSouth, ccCenter);
			// arcPoints holds shared CcPoint versions of the equator points, used where an arc
			// must start or end exactly on the equator.
			CcPoint[] arcPoints = ccPoints.ToCcPoints().ToArray();
			// Create the surfaces.
			CcSurface[] surfaces = null;
			// In every mode the revolution angles add up to 2π around the axis. Two uses 2 × π,
			// FourVertical uses 4 × π/2, Four splits two halves at the equator into 2 lower and 2
			// upper surfaces of π each, and Eight uses 8 × π/2. If SphereImport matches none of
			// the four branches, surfaces is still null when it reaches CreateSolid.
			if (IfcImportSettings.SphereImport == IfcSphereImportEnum.Two) {
				CcCircularArcCurve profileArc1 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[0], ccNorthPole);
				CcCircularArcCurve profileArc2 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[2], ccNorthPole);
				CcRevolvedSurface ccSurface1 = CcRevolvedSurface.Create(profileArc1, ccAxis, Math.PI);
				CcRevolvedSurface ccSurface2 = CcRevolvedSurface.Create(profileArc2, ccAxis, Math.PI);
				// Only the CcSurface items of the Collapse result are kept, and both of its out
				// values are discarded.
				surfaces = CcGeometryOrganizer.Collapse(new CcRevolvedSurface[] { ccSurface1, ccSurface2 }
					, out _, out _).OfType<CcSurface>().ToArray();
			} else if (IfcImportSettings.SphereImport == IfcSphereImportEnum.FourVertical) {
				CcCircularArcCurve profileArc1 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[0], ccNorthPole);
				CcCircularArcCurve profileArc2 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[1], ccNorthPole);
				CcCircularArcCurve profileArc3 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[2], ccNorthPole);
				CcCircularArcCurve profileArc4 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[3], ccNorthPole);
				CcRevolvedSurface ccSurface1 = CcRevolvedSurface.Create(profileArc1, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface ccSurface2 = CcRevolvedSurface.Create(profileArc2, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface ccSurface3 = CcRevolvedSurface.Create(profileArc3, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface ccSurface4 = CcRevolvedSurface.Create(profileArc4, ccAxis, Math.PI / 2.0);
				surfaces = CcGeometryOrganizer.Collapse(new CcRevolvedSurface[] { ccSurface1, ccSurface2, ccSurface3, ccSurface4 }
					, out _, out _).OfType<CcSurface>().ToArray();
			} else if (IfcImportSettings.SphereImport == IfcSphereImportEnum.Four) {
				// Create the surfaces of the profile arcs.
				CcCircularArcCurve profileArc1 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[0], ccNorthPole);
				CcCircularArcCurve profileArc2 = CcCircularArcCurve.Create(ccSouthPole, ccPoints[2], ccNorthPole);
				// The full pole-to-pole profiles are sampled at parameters π/4 and 3π/4 to get one
				// interior point for each lower and each upper sub-arc.
				CcPoint3d ccP1 = profileArc1.PointAt(Math.PI / 4.0);
				CcPoint3d ccQ1 = profileArc2.PointAt(Math.PI / 4.0);
				CcPoint3d ccP2 = profileArc1.PointAt(3 * Math.PI / 4.0);
				CcPoint3d ccQ2 = profileArc2.PointAt(3 * Math.PI / 4.0);
				// The helper profile arcs serve only to sample points, so they are removed as
				// parents of the shared pole points.
				ccNorthPole.RemoveParent(profileArc1); ccNorthPole.RemoveParent(profileArc2);
				ccSouthPole.RemoveParent(profileArc1); ccSouthPole.RemoveParent(profileArc2);
				// Each lower arc runs from the south pole through its sampled point to a shared
				// equator point. The matching upper arc starts at that same equator point, so the
				// lower and upper surfaces meet along a common curve.
				CcCircularArcCurve arc1 = CcCircularArcCurve.Create(ccSouthPole, ccP1, arcPoints[0]);
				CcCircularArcCurve arc2 = CcCircularArcCurve.Create(ccSouthPole, ccQ1, arcPoints[2]);
				CcRevolvedSurface surface1 = CcRevolvedSurface.Create(arc1, ccAxis, Math.PI);
				CcRevolvedSurface surface2 = CcRevolvedSurface.Create(arc2, ccAxis, Math.PI);
				// Create the surfaces of the top arcs.
				CcCircularArcCurve arc3 = CcCircularArcCurve.Create(arcPoints[0], ccP2, ccNorthPole);
				CcCircularArcCurve arc4 = CcCircularArcCurve.Create(arcPoints[2], ccQ2, ccNorthPole);
				CcRevolvedSurface surface3 = CcRevolvedSurface.Create(arc3, ccAxis, Math.PI);
				CcRevolvedSurface surface4 = CcRevolvedSurface.Create(arc4, ccAxis, Math.PI);
				surfaces = CcGeometryOrganizer.Collapse(new CcRevolvedSurface[] { surface1, surface2, surface3, surface4 }
					, out _, out _).OfType<CcSurface>().ToArray();
			} else if (IfcImportSettings.SphereImport == IfcSphereImportEnum.Eight) {
				// The sampling profiles here are built from plain 3D points and not from the
				// shared pole objects, so nothing has to be detached afterwards as in the Four
				// branch.
				CcCircularArc profile1 = new CcCircularArc(ccSouth, ccPoints[0], ccCenter);
				CcCircularArc profile2 = new CcCircularArc(ccSouth, ccPoints[1], ccCenter);
				CcCircularArc profile3 = new CcCircularArc(ccSouth, ccPoints[2], ccCenter);
				CcCircularArc profile4 = new CcCircularArc(ccSouth, ccPoints[3], ccCenter);
				// Create the surfaces of the profile arcs.
				CcPoint3d ccP1 = profile1.PointAt(Math.PI / 4.0);
				CcPoint3d ccP2 = profile2.PointAt(Math.PI / 4.0);
				CcPoint3d ccP3 = profile3.PointAt(Math.PI / 4.0);
				CcPoint3d ccP4 = profile4.PointAt(Math.PI / 4.0);
				CcPoint3d ccQ1 = profile1.PointAt(3 * Math.PI / 4.0);
				CcPoint3d ccQ2 = profile2.PointAt(3 * Math.PI / 4.0);
				CcPoint3d ccQ3 = profile3.PointAt(3 * Math.PI / 4.0);
				CcPoint3d ccQ4 = profile4.PointAt(3 * Math.PI / 4.0);
				// Create the surfaces of the bottom arcs.
				CcCircularArcCurve arc1 = CcCircularArcCurve.Create(ccSouthPole, ccP1, arcPoints[0]);
				CcCircularArcCurve arc2 = CcCircularArcCurve.Create(ccSouthPole, ccP2, arcPoints[1]);
				CcCircularArcCurve arc3 = CcCircularArcCurve.Create(ccSouthPole, ccP3, arcPoints[2]);
				CcCircularArcCurve arc4 = CcCircularArcCurve.Create(ccSouthPole, ccP4, arcPoints[3]);
				CcRevolvedSurface surface1 = CcRevolvedSurface.Create(arc1, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface2 = CcRevolvedSurface.Create(arc2, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface3 = CcRevolvedSurface.Create(arc3, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface4 = CcRevolvedSurface.Create(arc4, ccAxis, Math.PI / 2.0);
				// Create the surfaces of the top arcs.
				CcCircularArcCurve arc5 = CcCircularArcCurve.Create(arcPoints[0], ccQ1, ccNorthPole);
				CcCircularArcCurve arc6 = CcCircularArcCurve.Create(arcPoints[1], ccQ2, ccNorthPole);
				CcCircularArcCurve arc7 = CcCircularArcCurve.Create(arcPoints[2], ccQ3, ccNorthPole);
				CcCircularArcCurve arc8 = CcCircularArcCurve.Create(arcPoints[3], ccQ4, ccNorthPole);
				CcRevolvedSurface surface5 = CcRevolvedSurface.Create(arc5, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface6 = CcRevolvedSurface.Create(arc6, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface7 = CcRevolvedSurface.Create(arc7, ccAxis, Math.PI / 2.0);
				CcRevolvedSurface surface8 = CcRevolvedSurface.Create(arc8, ccAxis, Math.PI / 2.0);
				surfaces = CcGeometryOrganizer.Collapse(new CcRevolvedSurface[] {
						surface1, surface2, surface3, surface4, surface5, surface6, surface7, surface8
					}, out _, out _).OfType<CcSurface>().ToArray();
			}
			// Create the solid.
			CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
			CcSolid solid = CcSolidCreator.CreateSolid(surfaces);
			CcMessageLog.EndBatch();
			// Check errors.
			if (solid == null || CcMessageLog.HasErrors) {
				CcMessageLog.BatchErrorDetails();
				System.Diagnostics.Debugger.Break();
				return null;
			}
			// Create the Atena Studio solid.
			if (solid is CcGeneralBrepSolid) {
				// Create the Atena Studio solid.
				GmGeneralBrepSolid gmSolid = new GmGeneralBrepSolid(solid as CcGeneralBrepSolid) {
					ImportedId = sphere.EntityLabel
				};
				// Add the geometry on DataCenter.
				DataCenter.Instance.GmSolids.Add(gmSolid);
				// Return the instance.
				return gmSolid;
			}
			// Exit method.
			System.Diagnostics.Debugger.Break();
			return null;
		}

		/// <summary>
		/// Imports an IfcCsgSolid solid.
		/// </summary>
		/// <param name="solid">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcCsgSolid(IIfcCsgSolid solid, ref CcTMatrix tMatrix) {
			// No geometry is built: the error is logged and null goes back to the caller.
			ActiveState.Log.Error("IfcCsgSolid solids are not supported yet.");
			return null;
		}

		/// <summary>
		/// Imports an IfcAdvancedBrep solid.
		/// </summary>
		/// <param name="solid">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcAdvancedBrep(IIfcAdvancedBrep solid, ref CcTMatrix tMatrix) {
			// Import the outer shell.
			string msgDetails = $"IfcAdvancedBrep solid ID={solid.EntityLabel} cannot be imported.";
			// The outer shell's entity label goes into IfcSolidOuters before any of its faces is
			// converted.
			IfcSolidOuters.Add(solid.Outer.EntityLabel);
			List<CcSurface> outerSurfaces = new List<CcSurface>();

			// Import the outer surfaces.
			foreach (IIfcFace face in solid.Outer.CfsFaces) {
				// Faces that are not IIfcAdvancedFace are skipped without any log entry.
				IIfcAdvancedFace ifcAdvancedFace = face as IIfcAdvancedFace;
				if (ifcAdvancedFace != null) {
					CcSurface surface = ConvertIfcAdvancedFace(ifcAdvancedFace);
					// An invalid conversion logs an error naming both the brep and the failing
					// face, and the loop goes on with the remaining faces.
					if (surface == null || !surface.IsValid) {
						System.Diagnostics.Debugger.Break();
						ActiveState.Log.Error(msgDetails,
							$"Import of IfcAdvancedBrep ID={solid.EntityLabel} failed, because the conversion of the IfcAdvancedFace ID={ifcAdvancedFace.EntityLabel} is not valid.");
					} else {
						outerSurfaces.Add(surface);
					}
				}
			}
			// Whatever the faces produced, the method ends by logging that this solid type is not
			// supported and returning null.
			ActiveState.Log.Error("IfcAdvancedBrep solids are not supported yet.");
			return null;
		}

		/// <summary>
		/// Imports an IfcAdvancedBrepWithVoids solid.
		/// </summary>
		/// <param name="solid">IFC instance.</param>
		/// <param name="tMatrix">Transformation matrix.</param>
		GmSolid ImportIfcAdvancedBrepWithVoids(IIfcAdvancedBrepWithVoids solid, ref CcTMatrix tMatrix) {
			// Only the error is logged, and null goes back to the caller.
			ActiveState.Log.Error("IfcAdvancedBrepWithVoids solids are not supported yet.");
			return null;
		}

	}

}
