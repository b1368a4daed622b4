using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
    /// <summary>
    /// Holds geometric solids and keeps each new solid linked to the active layer.
    /// </summary>
    [SerializeName("Solids")]
    [ClassDisplayString("GmSolids", ResourceType = typeof(Localization.Collections))]
    public sealed class GmSolidsCollection : PreprocessorCollection<GmSolid>
    {
        public GmSolidsCollection()
            : base(CollectionDataTypes.GmSolid)
        {
        }

        //The Add function adds a GmSolid to a collection.
        public override int Add(GmSolid instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // In demo mode the limit check can refuse the add; 0 is returned then, the same value
            // as a failed base add.
            if (!DataCenter.CheckDemoModeLimits())
            {
                return 0;
            }

            int result = base.Add(instance, enableUndo, commandStamp);

            // A result of 0 means nothing was added, so the layer is left alone.
            if (result != 0)
            {
                //1. Check whether this operation is undo/redo, or whether newItem is deserialized.
                //2. If not, try to add this solid to layer for updating the "GmObjects" ZCollection of that layer.
                Layer layer = ActiveState.Layer as Layer;
                // During undo/redo or loading, layer membership is restored from its own history
                // or saved data, so adding it again here would duplicate it.
                if (layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }

            return result;
        }

        /// <summary>
        /// Same rules as the add without an id; only the id passed to the base differs.
        /// </summary>
        public override int Add(int id, GmSolid instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            if (!DataCenter.CheckDemoModeLimits())
            {
                return 0;
            }

            int result = base.Add(id, instance, enableUndo, commandStamp);

            if (result != 0)
            {
                //1. Check whether this operation is undo/redo, or whether newItem is deserialized.
                //2. If not, try to add this solid to layer for updating the "GmObjects" ZCollection of that layer.
                Layer layer = ActiveState.Layer as Layer;
                if (layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }

            return result;
        }

        //The Remove function removes a GmSolid from its layer as well.
        public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            //Get the removed item first
            GmSolid item = this[id];

            bool result = base.Remove(id, enableUndo, commandStamp);

            // Layer membership is left alone during undo/redo or loading, for the same reason as
            // in Add.
            if (result && item.Layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
            {
                // The removal from the layer shares the command stamp, so it is grouped with the
                // solid removal.
                item.Layer.RemoveGmObject(item, false, commandStamp);
            }

            return result;
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(GmObjectConstants.GetAvailableGmSolidTypes()));
        }

        /// <summary>
        /// Returns every solid that holds the point inside or on its boundary; an empty list when
        /// none match.
        /// </summary>
        public List<GmSolid> FindSolidsSurroundingPoint(GmPoint point, double tolerance)
        {
            List<GmSolid> result = new List<GmSolid>();
            foreach (GmSolid item in this)
            {
                CALMENO.GeometryLibrary.PointRelation pointRelation = item.GetPointRelation(point, tolerance);
                // A point on a face, edge or vertex counts as surrounded, as well as an inner one.
                if (pointRelation == CALMENO.GeometryLibrary.PointRelation.Inside
                    || pointRelation == CALMENO.GeometryLibrary.PointRelation.OnSurface
                        || pointRelation == CALMENO.GeometryLibrary.PointRelation.OnEdge
                          || pointRelation == CALMENO.GeometryLibrary.PointRelation.OnVertex)
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }
}
