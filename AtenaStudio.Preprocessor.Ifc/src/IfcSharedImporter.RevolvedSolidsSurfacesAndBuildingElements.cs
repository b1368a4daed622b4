/*
 * Converts IFC revolved solids, swept disk solids and swept or bounded surfaces into
 * geometric-model objects, registers them in DataCenter, and imports the body geometry of building
 * elements. ImportBuildingElementGeometries sets the element's placement and layer for each
 * element, then passes every item of its "Body" representations to ImportBuildingElementItem.
 * ImportBuildingElementItem unfolds mapped items recursively and records each resulting geometry
 * against the element label in PreBuildingElementGeometries. IfcImportParams.IfcBuildingElementId
 * is shared state, set per element, which lets the revolved importers register a second half
 * themselves. Profiles are read from PreProfiles, so they must be filled before any swept solid or
 * surface is imported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Utilities;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
	public sealed partial class IfcSharedImporter : IfcMainImporter {
		#region private operators
		// geometric model import
		private GmSolid ImportIfcRevolvedAreaSolid(IIfcRevolvedAreaSolid solid, ref CcTMatrix tMatrix) {
			// The message is built once and used as the headline of every error logged below.
			string errMessage = $"IFC revolved solid ID={solid.EntityLabel} cannot be imported.";

			// A null profile ends the import with a logged error and a null result, so the caller
			// records nothing for this item.
			var ccProfile = this.GetProfile(solid);
			if(ccProfile == null) {
				ActiveState.Log.Error(errMessage, $"Cannot create revolved solid from missing or unsupported IFC profile ID={solid.SweptArea.EntityLabel} name={solid.SweptArea.ProfileName}");
				return null;
			}

			// The solid's own position and the caller's tMatrix are both handed to the surface
			// builder, which places the profile surface in world coordinates.
			var cctBasicTransform = solid.Position.ToCcLocalPlacement();
			var ccSurface = this.CreateSurfaceFromProfile(ccProfile, cctBasicTransform, ref tMatrix);

			if(ccSurface == null) {
				// The geometry library's collected messages are read here and logged as the error
				// details.
				string errorDetails = CcMessageLog.BatchErrorDetails();
				ActiveState.Log.Error(
					errMessage,
					$"Cannot create surface from IFC profile ID={solid.SweptArea.EntityLabel} name={solid.SweptArea.ProfileName}"
					+ $"\nPROFILE TYPE: {ccProfile.ProfileType}"
					+ $"\nGL ERROR: {errorDetails}"
				);
				System.Diagnostics.Debugger.Break();
				return null;
			}

			// The axis point is scaled into model length units, for example 500 with LengthFactor
			// 0.001 becomes 0.5.
			var dpAxisPoint1 = new CcPoint3d(solid.AxisLine.Pnt.X * IfcImportParams.LengthFactor, solid.AxisLine.Pnt.Y * IfcImportParams.LengthFactor, solid.AxisLine.Pnt.Z * IfcImportParams.LengthFactor);
   		// A point given with only two coordinates yields NaN for Z, so it is put on Z = 0 to keep
   		// the axis finite.
   		if(Double.IsNaN(dpAxisPoint1.Z)) dpAxisPoint1.Z = 0.0;
			// The orientation is not scaled, because it only gives the direction from the first
			// axis point to the second.
			var vZVector = solid.AxisLine.Orientation.ToCcVector3d();
			var dpAxisPoint2 = dpAxisPoint1 + vZVector;
			var CcPlane = ccSurface.ProfilePlane;
			// The axis is given in the coordinates of the profile plane, so both points are mapped
			// to world coordinates to match the surface.
			var wdpAxisPoint1 = CcPlane.PointToWorld(dpAxisPoint1);
			var wdpAxisPoint2 = CcPlane.PointToWorld(dpAxisPoint2);
			var ldRotationAxis = new CcLine(wdpAxisPoint1, wdpAxisPoint2);

			// AngleFactor brings the IFC angle into the units compared below against a full turn
			// in radians.
			var angle = (double)solid.Angle * IfcImportParams.AngleFactor;
			double fullTurn = CcAngle.ToRadians(360d);
			// Sweeps past a full turn are clamped, for example 400° becomes exactly 2π and then
			// takes the full-turn branch.
			if(angle > fullTurn) angle = fullTurn;

			// A full turn, within AngleTolerance, is built as two half-turn solids swept -180° and
			// +180° from the profile instead of as one 360° sweep.
			if(angle.EpsilonEquals(360*CcAngle.DegreesToRadiansFactor, CcSettings.AngleTolerance)) {
				// Library messages are collected in errors-only mode while both halves are
				// created, and are read after EndBatch if either creation fails.
				CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
				var ccSolidPos = CcRevolvedSolid.Create(ccSurface, ldRotationAxis, -180*CcAngle.DegreesToRadiansFactor);
				var ccSolidNeg = CcRevolvedSolid.Create(ccSurface, ldRotationAxis, 180*CcAngle.DegreesToRadiansFactor);
				CcMessageLog.EndBatch();

				// If either half fails, neither one is registered, so no half-built ring is left
				// in DataCenter.
				if(ccSolidPos == null || ccSolidNeg == null) {
					ActiveState.Log.Error(
						errMessage,
						$"Cannot create two revolved solids (360° divided to 2*180°) from IFC profile ID={solid.SweptArea.EntityLabel} name={solid.SweptArea.ProfileName}"
						+ $"\nPROFILE TYPE: {ccProfile.ProfileType}"
						+ $"\nGL ERROR: {CcMessageLog.BatchErrorDetails()}"
					);
					return null;
				}

				Dictionary<CcGeometryBase, List<CcGeometryBase>> solidMap;
				HashSet<CcGeometryBase> solidList;
				// The map and the set that Collapse returns are not read afterwards.
				CcGeometryOrganizer.Collapse(new CcSolid[] { ccSolidPos }, new CcSolid[] { ccSolidNeg }, out solidMap, out solidList);

				// Both halves carry the same ImportedId, so both trace back to the one IFC solid.
				var gmSolidPos = new GmRevolvedSolid(ccSolidPos) { ImportedId = solid.EntityLabel };
				var gmSolidNeg = new GmRevolvedSolid(ccSolidNeg) { ImportedId = solid.EntityLabel };
				DataCenter.Instance.GmSolids.Add(gmSolidPos);
				DataCenter.Instance.GmSolids.Add(gmSolidNeg);
				// Only the negative half is recorded here, because the positive half is returned
				// and ImportBuildingElementItem records it. With an id of 0, outside an element
				// import, neither half is recorded.
				if(IfcImportParams.IfcBuildingElementId != 0) PreBuildingElementGeometries.Add(gmSolidNeg, IfcImportParams.IfcBuildingElementId);

				return gmSolidPos;


			} else {
				CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
				// A partial turn gives a single solid swept by the clamped angle.
				var ccSolid = CcRevolvedSolid.Create(ccSurface, ldRotationAxis, angle);
				CcMessageLog.EndBatch();

				if(ccSolid == null) {
					ActiveState.Log.Error(
						errMessage,
						$"Cannot create revolved solid from IFC profile ID={solid.SweptArea.EntityLabel} name={solid.SweptArea.ProfileName}"
						+ $"\nPROFILE TYPE: {ccProfile.ProfileType}"
						+ $"\nGL ERROR: {CcMessageLog.BatchErrorDetails()}"
					);
					return null;
				}

				var gmSolid = new GmRevolvedSolid(ccSolid) { ImportedId = solid.EntityLabel };

				DataCenter.Instance.GmSolids.Add(gmSolid);

				return gmSolid;
			}
		}

		/// <summary>
		/// Tapered revolved solids are only reported; the null result means nothing is recorded for
		/// the element.
		/// </summary>
		private GmSolid ImportIfcRevolvedAreaSolidTapered(IIfcRevolvedAreaSolidTapered solid, ref CcTMatrix tMatrix) {
			ActiveState.Log.Error("IfcRevolvedAreaSolidTapered solids are not supported yet.");
			return null;
		}

		private GmObject ImportIfcSweptDiskSolid(IIfcSweptDiskSolid solid, ref CcTMatrix tMatrix) {
			// Every mode that is handled imports only the directrix curve. AxesOnly logs it as
			// information, the solid modes log an error first.
			if(IfcImportSettings.SweptDiskSolidImport == IfcSweptDiskSolidImportEnum.AxesOnly) {
				ActiveState.Log.Information(
					"IfcSweptDiskSolid is imported as curve.",
					$"IfcSweptDiskSolid ID={solid.EntityLabel}, radius={(double)solid.Radius * IfcImportParams.LengthFactor * 1000}mm is imported as axis curve."
				);
				return this.ImportIfcSweptDiskSolidDirectrix(solid, ref tMatrix);
			}

			if(IfcImportSettings.SweptDiskSolidImport == IfcSweptDiskSolidImportEnum.AxesAndSolids) {
				ActiveState.Log.Error(
					"Import of IfcSweptDiskSolid as solid is not supported yet.",
					$"IfcSweptDiskSolid ID={solid.EntityLabel}, radius={(double)solid.Radius * IfcImportParams.LengthFactor * 1000}mm is imported as axis curve instead."
				);
				return this.ImportIfcSweptDiskSolidDirectrix(solid, ref tMatrix);
			}

			if(IfcImportSettings.SweptDiskSolidImport == IfcSweptDiskSolidImportEnum.SolidsOnly) {
				ActiveState.Log.Error(
					"Import of IfcSweptDiskSolid as solid is not supported yet.",
					$"IfcSweptDiskSolid ID={solid.EntityLabel}, radius={(double)solid.Radius * IfcImportParams.LengthFactor * 1000}mm is imported as axis curve instead."
				);
				return this.ImportIfcSweptDiskSolidDirectrix(solid, ref tMatrix);
			}

			// ByRadius compares the scaled radius with the minimum setting, for example 0.005
			// against 0.01 logs information, and a radius at or above the minimum logs an error;
			// both then import the axis curve.
			if(IfcImportSettings.SweptDiskSolidImport == IfcSweptDiskSolidImportEnum.ByRadius) {
				if((double)solid.Radius * IfcImportParams.LengthFactor < IfcImportSettings.SweptDiskSolidImportMinRadius) {
					ActiveState.Log.Information(
						"IfcSweptDiskSolid is imported as curve.",
						$"IfcSweptDiskSolid ID={solid.EntityLabel}, radius={(double)solid.Radius * IfcImportParams.LengthFactor * 1000}mm is imported as axis curve."
					);
					return this.ImportIfcSweptDiskSolidDirectrix(solid, ref tMatrix);
				}

				ActiveState.Log.Error(
					"Import of IfcSweptDiskSolid as solid is not supported yet.",
					$"IfcSweptDiskSolid ID={solid.EntityLabel}, radius={(double)solid.Radius * IfcImportParams.LengthFactor * 1000}mm is imported as axis curve instead."
				);
				return this.ImportIfcSweptDiskSolidDirectrix(solid, ref tMatrix);
			}

			// A setting value not matched above returns null without any log entry.
			return null;
		}

		private GmSolid ImportIfcSweptDiskSolidPolygonal(IIfcSweptDiskSolidPolygonal solid, ref CcTMatrix tMatrix) {
			ActiveState.Log.Error("IfcSweptDiskSolidPolygonal solids are not supported yet.");
			return null;
		}

		/// <summary>
		/// Each surface is moved in place by tMatrix before it is wrapped, and a surface that
		/// GmSurface.Create rejects is skipped without a log entry.
		/// </summary>
		private void ImportSurfaces(IEnumerable<CcSurface> ccSurfaces, ref CcTMatrix tMatrix) {
			foreach(var ccSurface in ccSurfaces) {

				//Apply transformation to currently imported CcSurface
				if(!tMatrix.IsIdentity) {
					//Apply just translation if it is only translation
					if(tMatrix.IsPureTranslation) {
						// A pure translation is applied as a plain shift instead of a full matrix
						// transform.
						var transla = tMatrix.TranslationVector;
						ccSurface.Translate(transla);
					} else {
						ccSurface.Transform(ref tMatrix);
					}
				}
				var gmSurface = GmSurface.Create(ccSurface);
				if(gmSurface == null) continue;
				DataCenter.Instance.GmSurfaces.Add(gmSurface);
			}
		}

		private GmSurface ImportIfcCurveBoundedPlane(IIfcCurveBoundedPlane ifcSurface, ref CcTMatrix tMatrix) {
			// The basis surface is taken as a plane; its plane is used to map the boundary points
			// into world coordinates.
			var convertedSurface = (ifcSurface.BasisSurface as IIfcPlane).ToCcPlane();
			// pouze pro plošnou geometrii a jen lomené hrany
			CcSurface ccSurface = null;
			GmSurface gmSurface = null;
			// Only a polyline outer boundary is converted; any other boundary leaves ccSurface
			// null.
			if(ifcSurface.OuterBoundary is IIfcPolyline)
			{
				var gmPoints = convertedSurface.PointsToWorld((ifcSurface.OuterBoundary as IIfcPolyline).ToCcPolygon());
				var ccPolygon = new CcPolygon(gmPoints, false);
				// An invalid polygon also leaves ccSurface null.
				if(ccPolygon.IsValid)
				{
					ccSurface = CcPolygonalSurface.Create(ccPolygon);
					// The caller's transform is applied after the surface is built, and is skipped
					// when it is the identity.
					if(ccSurface != null && !tMatrix.IsIdentity) ccSurface.Transform(ref tMatrix);
				}
			}

			// Only a polygonal surface becomes a GmSurface; every other outcome gives a null
			// result.
			if(ccSurface != null && ccSurface is CcPolygonalSurface)
			{
				gmSurface = GmSurface.Create(ccSurface as CcPolygonalSurface);
			}
			else if(ccSurface == null || !(ccSurface is CcPlanarSurface))
			{
				System.Diagnostics.Debugger.Break();
			}

			// The surface is registered in DataCenter only when it was created.
			if(gmSurface != null)
			{
				DataCenter.Instance.GmSurfaces.Add(gmSurface);
				return gmSurface;
			}

			return null;
		}

		private CcProfile GetProfile(IIfcSweptSurface surface)
		{
			// Profiles are keyed by the entity label of the swept curve, so a profile that was not
			// loaded beforehand gives null.
			var profileId = surface.SweptCurve.EntityLabel;
			if(!this.PreProfiles.ContainsKey(profileId))
			{
				return null;
			}

			return this.PreProfiles[profileId];
		}

		private GmSurface ImportIfcSurfaceOfLinearExtrusion(IIfcSurfaceOfLinearExtrusion ifcSurface, ref CcTMatrix tMatrix) {

			string errMessage = $"IfcSurfaceOfLinearExtrusion surface ID={ifcSurface.EntityLabel} cannot be imported.";
			var ccProfile = this.GetProfile(ifcSurface);
			if(ccProfile == null) {
				ActiveState.Log.Error(errMessage, $"Cannot create extruded surface from missing or unsupported IFC profile ID={ifcSurface.SweptCurve.EntityLabel} name={ifcSurface.SweptCurve.ProfileName}");
				return null;
			}

			// The profile curve is created under tMatrix, and only a simple curve is extruded. Any
			// other curve returns null without a log entry.
			if(ccProfile.CreateCurve(ref tMatrix) is CcSimpleCurve ccCurve) {
				// The extrusion vector is scaled into model length units; its length sets the
				// depth of the surface.
				var vExtrusionVector = ifcSurface.ExtrusionAxis.ToCcVector3d() * IfcImportParams.LengthFactor;
				var ccSurface = CcExtrudedSurface.Create(ccCurve, vExtrusionVector);
				if(ccSurface != null) {
					var gmSurface = new GmExtrudedSurface(ccSurface) { ImportedId = ifcSurface.EntityLabel };
					DataCenter.Instance.GmSurfaces.Add(gmSurface);
					return gmSurface;
				}
			}

			return null;
		}

		private GmSurface ImportIfcSurfaceOfRevolution(IIfcSurfaceOfRevolution ifcSurface, ref CcTMatrix tMatrix) {
			string errMessage = $"IfcSurfaceOfRevolution surface ID={ifcSurface.EntityLabel} cannot be imported.";
			var ccProfile = this.GetProfile(ifcSurface);
			if(ccProfile == null) {
				ActiveState.Log.Error(errMessage, $"Cannot create revolved surface from missing or unsupported IFC profile ID={ifcSurface.SweptCurve.EntityLabel} name={ifcSurface.SweptCurve.ProfileName}");
				return null;
			}

			if(ccProfile.CreateCurve(ref tMatrix) is CcSimpleCurve ccCurve) {
				// The axis is built from the location and the Z direction of AxisPosition as
				// given.
				var ldRotationAxis = new CcLine(ifcSurface.AxisPosition.Location.ToCcPoint3d(), ifcSurface.AxisPosition.Z.ToCcVector3d());

				CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
				// A surface of revolution is always built as a full turn, split into two
				// half-turns as for revolved solids.
				var ccSurfacePos = CcRevolvedSurface.Create(ccCurve, ldRotationAxis, -180 * CcAngle.DegreesToRadiansFactor);
				var ccSurfaceNeg = CcRevolvedSurface.Create(ccCurve, ldRotationAxis, 180 * CcAngle.DegreesToRadiansFactor);
				CcMessageLog.EndBatch();

				if(ccSurfacePos == null || ccSurfaceNeg == null) {
					ActiveState.Log.Error(
						errMessage,
						$"Cannot create two revolved surfaces (360° divided to 2*180°) from IFC profile ID={ifcSurface.SweptCurve.EntityLabel} name={ifcSurface.SweptCurve.ProfileName}"
						+ $"\nPROFILE TYPE: {ccProfile.ProfileType}"
						+ $"\nGL ERROR: {CcMessageLog.BatchErrorDetails()}"
					);
					return null;
				}

				// The map and the set that Collapse returns are not read afterwards.
				CcGeometryOrganizer.Collapse(new CcSurface[] { ccSurfacePos }, new CcSurface[] { ccSurfaceNeg },
					out Dictionary<CcGeometryBase, List<CcGeometryBase>> surfaceMap, out HashSet<CcGeometryBase> surfaceSet);

				var gmSurfacePos = new GmRevolvedSurface(ccSurfacePos) { ImportedId = ifcSurface.EntityLabel };
				var gmSurfaceNeg = new GmRevolvedSurface(ccSurfaceNeg) { ImportedId = ifcSurface.EntityLabel };
				DataCenter.Instance.GmSurfaces.Add(gmSurfacePos);
				DataCenter.Instance.GmSurfaces.Add(gmSurfaceNeg);
				// As for revolved solids, only the negative half is recorded here; the returned
				// positive half is recorded by the caller.
				if(IfcImportParams.IfcBuildingElementId != 0) PreBuildingElementGeometries.Add(gmSurfaceNeg, IfcImportParams.IfcBuildingElementId);
				return gmSurfacePos;
			}

			return null;
		}

		private CcExtrudedSurface ConvertSurface(IIfcSurfaceOfLinearExtrusion ifcSurface) {
			// Only an arbitrary open profile whose curve is a simple curve is converted; anything
			// else returns null.
			var ccProfile = this.PreProfiles[ifcSurface.SweptCurve.EntityLabel] as CcArbitraryOpenProfile;
			if(ccProfile == null) return null;

			var ccCurve = ccProfile.Curve as CcSimpleCurve;
			if(ccCurve == null) return null;

			// The surface's Position is applied to the profile curve, as a plain shift when it is
			// only a translation.
			if(ifcSurface.Position != null) {
				var cctTransform = ifcSurface.Position.ToCcTMatrix();
				if(!cctTransform.IsIdentity) {
					if(cctTransform.IsPureTranslation) {
						var transla = cctTransform.TranslationVector;
						ccCurve.Translate(transla);
					} else {
						ccCurve.Transform(ref cctTransform);
					}
				}


			}

			// The extrusion axis is used as given and is not scaled by LengthFactor.
			var exVector = ifcSurface.ExtrusionAxis.ToCcVector3d();

			return CcExtrudedSurface.Create(ccCurve, exVector);
		}

		/// <summary>
		/// Returns null for every B-spline surface.
		/// </summary>
		private CcNurbsSurface ConvertSurface(IIfcBSplineSurface ifcSurface) {
			return null;
		}

		/// <summary>
		/// Returns null for every elementary surface.
		/// </summary>
		private CcSurface ConvertSurface(IIfcElementarySurface ifcSurface) {
			return null;
		}

		/// <summary>
		/// Returns null for every swept surface passed in as this base type.
		/// </summary>
		private CcSurface ConvertSurface(IIfcSweptSurface ifcSurface) {
			return null;
		}

		private void ImportBuildingElements()
		{
			ProgressReporter.Text("Importing IFC building elements ...");
			// Element types are imported before elements, and each step runs only when its
			// collection exists.
			if(this.IfcBuildingElementTypes != null)
			{
				this.ImportAllBuildingElementTypes();
			}

			if(this.IfcBuildingElements != null)
			{
				this.ImportAllBuildingElements();
			}
		}

		/// <summary>
		/// Imports the "Body" representations of every building element, placed by the element's
		/// global placement, and records each resulting geometry in PreBuildingElementGeometries
		/// under the element's entity label, which LinkBuildingElements resolves to a type. While an
		/// element is imported, IfcImportParams.IfcBuildingElementId holds its label, so importers
		/// that split one item into several geometries can register the extra parts themselves.
		/// Doors and windows are left out and reported once.
		/// </summary>
		private void ImportBuildingElementGeometries()
		{
			if(IfcBuildingElements == null) return;
			ProgressReporter.Text("Importing geometries of IFC building elements ...");
			// Doors and windows are only counted, so that one summary is reported after the loop.
			int doorsCount = 0;
			int windowsCount = 0;
			foreach(var ifcBuildingElement in IfcBuildingElements.Values)
			{
				if(ifcBuildingElement is IIfcDoor)
				{
					++doorsCount;
					continue;
				}
				if(ifcBuildingElement is IIfcWindow)
				{
					++windowsCount;
					continue;
				}
				// An element without a representation is skipped without a log entry.
				if(ifcBuildingElement.Representation == null) continue;

				// As for openings, an element without a known placement is imported with the
				// identity transform, and a grid placement is not supported.
				var elementPlacement = CcTMatrix.Identity;
				if(ifcBuildingElement.ObjectPlacement != null)
				{
					// The placement is looked up by the entity label of the element's placement.
					// When no global placement is found and the placement is not a grid placement,
					// the identity is kept.
					if(GlobalPlacements != null && GlobalPlacements.TryGetValue(ifcBuildingElement.ObjectPlacement.EntityLabel, out var globalPlacement))
					{
						elementPlacement = globalPlacement.ToTMatrix();
					}
					else if(ifcBuildingElement.ObjectPlacement is IIfcGridPlacement)
					{
						ActiveState.Log.Error("Grid placement is not supported",
							$"IfcBuildingElement ID={ifcBuildingElement.EntityLabel}, name={ifcBuildingElement.Name} cannot be imported.");
						continue;
					}
				}

				// The label is set before any item is imported, so the revolved importers can read
				// it and record their extra half.
				IfcImportParams.IfcBuildingElementId = ifcBuildingElement.EntityLabel;
				// Only representations whose identifier is exactly "Body" are imported; other
				// identifiers are ignored.
				foreach(var representation in ifcBuildingElement.Representation.Representations.Where(r => r.RepresentationIdentifier == "Body"))
				{
					// The geometries are created in the layer of the representation, if it has one.
					var layerAssignment = representation.LayerAssignments?.FirstOrDefault();
					// Only the first layer assignment is used. A layer that is not among the
					// loaded layers, or a missing assignment, sets the layer to null.
					ActiveState.Layer = layerAssignment != null && PreLayers.TryGetValue(layerAssignment.EntityLabel, out var layer) ? layer : null;
					foreach(var item in representation.Items)
					{
						// The same placement matrix is passed to every item of the element.
						ImportBuildingElementItem(item, ref elementPlacement, ifcBuildingElement.EntityLabel);
					}
				}
			}
			// The id and the layer are reset after the loop, so later imports are not attached to
			// the last element.
			IfcImportParams.IfcBuildingElementId = 0;
			ActiveState.Layer = null;

			if(doorsCount > 0 || windowsCount > 0)
			{
				ReportUnsupportedDoorsWindows(doorsCount, windowsCount);
			}
		}

		/// <summary>
		/// Imports one representation item of a building element with the importer of its kind.
		/// Subtypes are tested before their base types. A mapped item brings the items of its
		/// source representation under the mapping origin, the mapping target and the element's
		/// placement.
		/// </summary>
		private void ImportBuildingElementItem(IIfcRepresentationItem item, ref CcTMatrix tMatrix, int ifcBuildingElementId)
		{
			GmObject geometry = null;
			switch(item)
			{
				case IIfcMappedItem mappedItem:
					// The item transform composes the mapping origin, then the mapping target,
					// then the placement passed in. For example, a mapped item nested in another
					// mapped item gets the outer composed matrix as its tMatrix.
					var itemTransformation = mappedItem.MappingSource.MappingOrigin.ToCcTMatrix();
					itemTransformation *= mappedItem.MappingTarget.ToCcTMatrix();
					itemTransformation *= tMatrix;
					foreach(var mappedShape in mappedItem.MappingSource.MappedRepresentation.Items)
					{
						ImportBuildingElementItem(mappedShape, ref itemTransformation, ifcBuildingElementId);
					}
					// The mapped item itself produces no geometry; the shapes of its source
					// representation are recorded by the recursive calls.
					return;
				case IIfcBlock ifcBlock: geometry = ImportIfcBlock(ifcBlock, ref tMatrix); break;
				case IIfcRectangularPyramid ifcPyramid: geometry = ImportIfcPyramid(ifcPyramid, ref tMatrix); break;
				case IIfcRightCircularCone ifcCone: geometry = ImportIfcCone(ifcCone, ref tMatrix); break;
				case IIfcRightCircularCylinder ifcCylinder: geometry = ImportIfcCylinder(ifcCylinder, ref tMatrix); break;
				case IIfcSphere ifcSphere: geometry = ImportIfcSphere(ifcSphere, ref tMatrix); break;
				case IIfcCsgSolid ifcCsgSolid: geometry = ImportIfcCsgSolid(ifcCsgSolid, ref tMatrix); break;
				// The switch takes the first case that matches, so a subtype such as
				// IIfcAdvancedBrepWithVoids must come before IIfcAdvancedBrep to reach its own
				// importer.
				case IIfcAdvancedBrepWithVoids ifcAdvancedBrepWithVoids: geometry = ImportIfcAdvancedBrepWithVoids(ifcAdvancedBrepWithVoids, ref tMatrix); break;
				case IIfcAdvancedBrep ifcAdvancedBrep: geometry = ImportIfcAdvancedBrep(ifcAdvancedBrep, ref tMatrix); break;
				case IIfcFacetedBrepWithVoids ifcFacetedBrepWithVoids: geometry = ImportIfcFacetedBrepWithVoids(ifcFacetedBrepWithVoids, ref tMatrix); break;
				case IIfcFacetedBrep ifcFacetedBrep: geometry = ImportIfcFacetedBrep(ifcFacetedBrep, ref tMatrix); break;
				case IIfcExtrudedAreaSolidTapered ifcExtrudedAreaSolidTapered: geometry = ImportIfcExtrudedAreaSolidTapered(ifcExtrudedAreaSolidTapered, ref tMatrix); break;
				case IIfcExtrudedAreaSolid ifcExtrudedAreaSolid: geometry = ImportIfcExtrudedAreaSolid(ifcExtrudedAreaSolid, ref tMatrix); break;
				case IIfcRevolvedAreaSolidTapered ifcRevolvedAreaSolidTapered: geometry = ImportIfcRevolvedAreaSolidTapered(ifcRevolvedAreaSolidTapered, ref tMatrix); break;
				case IIfcRevolvedAreaSolid ifcRevolvedAreaSolid: geometry = ImportIfcRevolvedAreaSolid(ifcRevolvedAreaSolid, ref tMatrix); break;
				case IIfcFixedReferenceSweptAreaSolid ifcFixedReferenceSweptAreaSolid: geometry = ImportIfcFixedReferenceSweptAreaSolid(ifcFixedReferenceSweptAreaSolid, ref tMatrix); break;
				case IIfcSurfaceCurveSweptAreaSolid ifcSurfaceCurveSweptAreaSolid: geometry = ImportIfcSurfaceCurveSweptAreaSolid(ifcSurfaceCurveSweptAreaSolid, ref tMatrix); break;
				case IIfcSweptDiskSolidPolygonal ifcSweptDiskSolidPolygonal: geometry = ImportIfcSweptDiskSolidPolygonal(ifcSweptDiskSolidPolygonal, ref tMatrix); break;
				case IIfcSweptDiskSolid ifcSweptDiskSolid: geometry = ImportIfcSweptDiskSolid(ifcSweptDiskSolid, ref tMatrix); break;
				case IIfcSectionedSolidHorizontal ifcSectionedSolidHorizontal: geometry = ImportIfcSectionedSolidHorizontal(ifcSectionedSolidHorizontal, ref tMatrix); break;
				case IIfcBooleanClippingResult ifcBooleanClippingResult: geometry = ImportIfcBooleanClippingResult(ifcBooleanClippingResult, ref tMatrix); break;
				case IIfcBooleanResult ifcBooleanResult: geometry = ImportIfcBooleanResult(ifcBooleanResult, ref tMatrix); break;
				case IIfcPolygonalFaceSet ifcPolygonalFaceSet: geometry = ImportIfcPolygonalFaceSet(ifcPolygonalFaceSet, ref tMatrix); break;
				case IIfcTriangulatedIrregularNetwork ifcTriangulatedIrregularNetwork: geometry = ImportIfcTriangulatedIrregularNetwork(ifcTriangulatedIrregularNetwork, ref tMatrix); break;
				case IIfcTriangulatedFaceSet ifcTriangulatedFaceSet: geometry = ImportIfcTriangulatedFaceSet(ifcTriangulatedFaceSet, ref tMatrix); break;
				case IIfcFaceBasedSurfaceModel ifcFaceBasedSurfaceModel: geometry = ImportIfcFaceBasedSurfaceModel(ifcFaceBasedSurfaceModel, ref tMatrix); break;
				case IIfcShellBasedSurfaceModel ifcShellBasedSurfaceModel: geometry = ImportIfcShellBasedSurfaceModel(ifcShellBasedSurfaceModel, ref tMatrix); break;
				case IIfcGeometricSet ifcGeometricSet: geometry = ImportIfcGeometricSet(ifcGeometricSet, ref tMatrix); break;
				case IIfcCurveBoundedPlane ifcCurveBoundedPlane: geometry = ImportIfcCurveBoundedPlane(ifcCurveBoundedPlane, ref tMatrix); break;
				case IIfcSurfaceOfLinearExtrusion ifcSurfaceOfLinearExtrusion: geometry = ImportIfcSurfaceOfLinearExtrusion(ifcSurfaceOfLinearExtrusion, ref tMatrix); break;
				case IIfcSurfaceOfRevolution ifcSurfaceOfRevolution: geometry = ImportIfcSurfaceOfRevolution(ifcSurfaceOfRevolution, ref tMatrix); break;
				case IIfcClosedShell ifcClosedShell: geometry = ImportIfcClosedShell(ifcClosedShell, ref tMatrix); break;
				case IIfcOpenShell ifcOpenShell: geometry = ImportIfcOpenShell(ifcOpenShell, ref tMatrix); break;
				case IIfcConnectedFaceSet ifcConnectedFaceSet: geometry = ImportIfcConnectedFaceSet(ifcConnectedFaceSet, ref tMatrix); break;
				// Unsupported item kinds are logged with the item's runtime type name and the
				// element label, and nothing is recorded for them.
				default:
					ActiveState.Log.Error($"{item.GetType().Name} items are not supported yet.",
						$"{item.GetType().Name} item IFC ID={item.EntityLabel} of IfcBuildingElement ID={ifcBuildingElementId} is unsupported.");
					break;
			}

			if(geometry != null)
			{
				// Assignment by key means a geometry that is already present keeps a single entry,
				// which now holds this element's label.
				PreBuildingElementGeometries[geometry] = ifcBuildingElementId;
			}
		}

		#endregion
	}
}
