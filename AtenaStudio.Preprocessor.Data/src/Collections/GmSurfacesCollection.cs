/*
 * Keeps the model's geometric surfaces and, on top of the base collection, checks the demo-mode
 * limit before each add, mirrors adds and removes into layers, and answers containment queries.
 * Both Add overloads follow one path: a failed limit check returns 0 without calling the base, and
 * a nonzero base result counts as success. Only after a success is the surface attached to the
 * active layer. Layer syncing is skipped while undo/redo or deserialization is in progress.
 */
using System.Collections.Generic;

using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Collections
{
  [SerializeName("Surfaces")]
  [ClassDisplayString("GmSurfaces", ResourceType = typeof(AtenaStudio.Localization.Collections))]
  public sealed class GmSurfacesCollection : PreprocessorCollection<GmSurface> {
    public GmSurfacesCollection()
      : base(CollectionDataTypes.GmSurface) {
    }

    public override int Add(GmSurface instance, bool enableUndo = true, CommandStamp commandStamp = null) {
      // Returning 0 here means the surface is neither stored nor attached to any layer.
      if (!DataCenter.CheckDemoModeLimits())
        return 0;
      int result = base.Add(instance, enableUndo, commandStamp);
      // The pattern match also requires the active layer to be a Layer; any other value leaves the
      // surface unattached.
      if (result != 0
          && ActiveState.Layer is Layer layer
          && !ActiveState.UndoRedoInProcess
          && !ActiveState.Deserializing)
        layer.AddGmObject(instance, true, commandStamp);
      return result;
    }

    public override int Add(int id, GmSurface instance, bool enableUndo = true, CommandStamp commandStamp = null) {
      if (!DataCenter.CheckDemoModeLimits())
        return 0;
      int result = base.Add(id, instance, enableUndo, commandStamp);
      if (result != 0
          && ActiveState.Layer is Layer layer
          && !ActiveState.UndoRedoInProcess
          && !ActiveState.Deserializing)
        layer.AddGmObject(instance, true, commandStamp);
      return result;
    }

    public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null) {
      // Read before the base removal so the surface, and through it its layer, is still at hand
      // once the item is gone.
      GmSurface gmObject = this[id];
      var result = base.Remove(id, enableUndo, commandStamp);
      if (result && gmObject.Layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
        gmObject.Layer.RemoveGmObject(gmObject, false, commandStamp);
      return result;
    }

    protected override void AddAllSerializableItemTypes() {
      // Clearing first keeps repeated calls from stacking duplicate entries.
      SerializableItemTypes.Clear();
      AddSerializableItemTypes(EntityDataTypesMap.Convert(GmObjectConstants.GetAvailableGmSurfaceTypes()));
    }

    /// <summary>
    /// Collects each surface whose relation to the point, within tolerance, is Inside, OnVertex or
    /// OnEdge; other relations exclude it, and an empty list means none matched.
    /// </summary>
    public List<GmSurface> FindSurfacesSurroundingPoint(GmPoint point, double tolerance) {
      List<GmSurface> surfaces = new List<GmSurface>();
      foreach (GmSurface item in this) {
        switch (item.GetPointRelation(point, tolerance)) {
          case PointRelation.Inside:
          case PointRelation.OnVertex:
          case PointRelation.OnEdge:
            surfaces.Add(item);
            break;
        }
      }
      return surfaces;
    }

    public List<GmSurface> FindSurfacesSurroundingCurve(GmCurve curve, double tolerance) {
      List<GmSurface> surfaces = new List<GmSurface>();
      foreach (GmSurface item in this) {
        // Only Inside counts here; any other relation value excludes the surface.
        if (item.GetCurveRelation(curve, tolerance) == CurveRelation.Inside)
          surfaces.Add(item);
      }
      return surfaces;
    }
  }
}
