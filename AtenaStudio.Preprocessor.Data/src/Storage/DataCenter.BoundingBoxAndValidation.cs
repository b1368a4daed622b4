/*
 * Computes extents of the model and of the current selection, and reports validation results for
 * every project entity. GetBoundingBoxOfSelectedEntities gathers boxes from selected geometry and
 * from geometry reached through selected element types, conditions, materials, mesh parameters,
 * monitors, selections and load cases. When it finds none, it returns the stored BoundingBox.
 * UpdateBoundingBox rebuilds that stored box from geometry listed in its collections and clears
 * NeedToUpdateBoundingBox. ValidateAllEntities walks GetAllEntities and writes warnings or errors
 * to the log, each headed by the text from getEntityIdentification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Storage
{
	/// <summary>
	/// Property container for project entities.
	/// </summary>
	public sealed partial class DataCenter : ObservableObject
	{
		#region Methods

		/// <summary>
		/// Gets the bounding box of all selected entities.
		/// </summary>
		/// <returns></returns>
		public CcBoundingBox GetBoundingBoxOfSelectedEntities()
		{
			// Selected geometric entities add their own boxes. These queries are lazy and only run
			// when AddRange enumerates them below.
			IEnumerable<CcBoundingBox> gmPoints = SelectedGmPoints.Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmCurves = SelectedGmCurves.Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmSurfaces = SelectedGmSurfaces.Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmSolids = SelectedGmSolids.Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmInterface2d = SelectedGmInterfaces2d.Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmInterface3d = SelectedGmInterfaces3d.Select((p) => p.BoundingBox);

			List<CcBoundingBox> bboxes = new List<CcBoundingBox>();
			bboxes.AddRange(gmPoints);
			bboxes.AddRange(gmCurves);
			bboxes.AddRange(gmSurfaces);
			bboxes.AddRange(gmSolids);
			bboxes.AddRange(gmInterface2d);
			bboxes.AddRange(gmInterface3d);

			// Element types, conditions, monitors and selections count only when selected and tied
			// to geometry. A geometric entity reachable by several routes adds its box once per
			// route.
			foreach (ElementType elType in ElementTypes.Where(e => e.IsSelected && e.IsAssignedToGeometry))
				bboxes.AddRange(elType.GeometryEntities.Select(g => g.BoundingBox));
			foreach (AmCondition cond in AmConditions.Where(a => a.IsSelected && a.HasAssignedGeometry))
				bboxes.AddRange(cond.AssignedGeometry.Select(g => g.BoundingBox));
			// A material holds no geometry itself, so its extent comes from the geometry of every
			// element type using it, whether or not those element types are selected.
			foreach (Material mat in Materials.Where(m => m.IsSelected))
				foreach (ElementType elType in mat.ElementTypes)
					bboxes.AddRange(elType.GeometryEntities.Select(g => g.BoundingBox));
			foreach (FEMeshSizeParams feMeshSizeParams in FEMeshSizeParams.Where(fe => fe.IsSelected))
				bboxes.AddRange(feMeshSizeParams.GeometryEntities.Select(g => g.BoundingBox));
			foreach (FEMeshTypeParams feMeshtypeParams in FEMeshTypeParams.Where(fe => fe.IsSelected))
				bboxes.AddRange(feMeshtypeParams.GeometryEntities.Select(g => g.BoundingBox));
			foreach (FEMeshAdvancedParams feMeshSizeParams in FEMeshAdvancedParams.Where(fe => fe.IsSelected))
				bboxes.AddRange(feMeshSizeParams.GeometryEntities.Select(g => g.BoundingBox));
			foreach (FEMeshExtrusionParams feMeshExtrParams in FEMeshExtrusionParams.Where(fe => fe.IsSelected))
				bboxes.AddRange(feMeshExtrParams.GeometryEntities.Select(g => g.BoundingBox));
			foreach (AmMonitor cond in AmMonitors.Where(a => a.IsSelected && a.HasAssignedGeometry))
				bboxes.AddRange(cond.AssignedGeometry.Select(g => g.BoundingBox));
			foreach (AmSelection cond in AmSelections.Where(a => a.IsSelected && a.HasAssignedGeometry))
				bboxes.AddRange(cond.AssignedGeometry.Select(g => g.BoundingBox));
			// A selected load case adds the geometry of all its conditions, without checking each
			// condition's selection or HasAssignedGeometry.
			foreach (var loadCase in AmLoadCases.Where(lc => lc.IsSelected))
			{
				foreach (var condition in loadCase.AllConditions)
				{
					foreach (var geometry in condition.AssignedGeometry)
					{
						bboxes.Add(geometry.BoundingBox);
					}
				}
			}

			// The count is checked before unset boxes are filtered out. If every collected box is
			// unset, the constructor receives an empty sequence instead of this fallback being
			// taken.
			if (bboxes.Count == 0)
				return BoundingBox;

			// Unset boxes are dropped so that only boxes with real extents reach the constructor.
			return new CcBoundingBox(bboxes.Where((b) => !b.IsUnset));
		}

		/// <summary>
		/// Updates the bounding box of all geometric entities.
		/// </summary>
		public void UpdateBoundingBox()
		{
			// Only geometry listed in its collection counts toward the model extent; the hidden
			// inner vertices and segments of compound curves lie within them anyway.
			IEnumerable<CcBoundingBox> gmPoints = GmPoints.Where((p) => p.IsVisibleInCollection).Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmCurves = GmCurves.Where((c) => c.IsVisibleInCollection).Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmSurfaces = GmSurfaces.Where((s) => s.IsVisibleInCollection).Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmSolids = GmSolids.Where((s) => s.IsVisibleInCollection).Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmInterface2d = GmInterfaces2d.Where((s) => s.IsVisibleInCollection).Select((p) => p.BoundingBox);
			IEnumerable<CcBoundingBox> gmInterface3d = GmInterfaces3d.Where((s) => s.IsVisibleInCollection).Select((p) => p.BoundingBox);

			List<CcBoundingBox> bboxes = new List<CcBoundingBox>();
			bboxes.AddRange(gmPoints);
			bboxes.AddRange(gmCurves);
			bboxes.AddRange(gmSurfaces);
			bboxes.AddRange(gmSolids);
			bboxes.AddRange(gmInterface2d);
			bboxes.AddRange(gmInterface3d);

			// The flag is cleared before the box is assigned, on both the empty and the non-empty
			// path.
			NeedToUpdateBoundingBox = false;

			if (bboxes.Count == 0)
			{
				// With no listed geometry, the stored box resets to _defaultBoundingBox instead of
				// keeping its previous extent.
				BoundingBox = _defaultBoundingBox;
				return;
			}

			BoundingBox = new CcBoundingBox(bboxes.Where((b) => !b.IsUnset));
		}

		private string getEntityIdentification(IProjectEntity entity)
		{
			// Falls back to the runtime type name when the class has no display string. For a
			// display string "T", id 5 and name "A", the result is "T id = 5 (name = 'A')". With a
			// blank name it is just "T id = 5".
			string typeName = AttributeHelper.GetClassDisplayString(entity.GetType(), false) ?? entity.GetType().ToString();
			string name = !string.IsNullOrWhiteSpace(entity.Name) ? " (name = '" + entity.Name + "')" : string.Empty;
			return string.Format("{0} id = {1}{2}", typeName, entity.Id, name);
		}

		/// <summary>
		/// Validates all entities and generates error log entries for invalid ones.
		/// </summary>
		/// <param name="log"></param>
		public void ValidateAllEntities(Log log)
		{
			IEnumerable<IProjectEntity> allEntities = GetAllEntities();

			foreach (IProjectEntity entity in allEntities)
			{
				// A valid entity is logged only when it is a ValidatedObject with at least one
				// warning. Valid entities of other kinds produce no entry.
				if (entity.IsValid)
				{
					ValidatedObject obj = entity as ValidatedObject;

					if (obj != null)
					{
						IEnumerable<string> warnings = obj.Warnings;
						// The warnings are enumerated once here to count them and again by the
						// foreach below.
						if (Enumerable.Count<string>(warnings) > 0)
						{
							string heading = string.Format("{0} has following warnings:", this.getEntityIdentification(entity));
							StringBuilder message = new StringBuilder();
							foreach (string warning in warnings)
								message.AppendLine(warning);
							log.Warning(heading, message.ToString());
						}
					}
				}
				else
				{
					// An invalid entity always produces an error entry. If it is not a
					// ValidatedObject, the message body is empty.
					string heading = string.Format("{0} has following errors:", this.getEntityIdentification(entity));
					StringBuilder message = new StringBuilder();
					if (entity is ValidatedObject)
					{
						ValidatedObject validatedObject = entity as ValidatedObject;
						foreach (string error in validatedObject.Errors)
							message.AppendLine(error);
						// Warnings are appended after the errors, so a single error entry carries
						// both.
						foreach (string warning in validatedObject.Warnings)
							message.AppendLine(warning);
					}
					log.Error(heading, message.ToString());
				}
			}
		}

		#endregion
	}
}
