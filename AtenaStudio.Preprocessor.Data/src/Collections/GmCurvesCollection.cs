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
    /// Holds geometric curves and keeps each new curve linked to the active layer.
    /// </summary>
    [SerializeName("Curves")]
    [ClassDisplayString("GmCurves", ResourceType = typeof(Localization.Collections))]
    public sealed class GmCurvesCollection : PreprocessorCollection<GmCurve>
    {
        public GmCurvesCollection()
            : base(CollectionDataTypes.GmCurve)
        {
        }

        //The Add function adds a GmCurve to a collection.
        public override int Add(GmCurve instance, bool enableUndo = true, CommandStamp commandStamp = null)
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
                //2. If not, try to add this curve to layer for updating the "GmObjects" ZCollection of that layer.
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
        public override int Add(int id, GmCurve instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            if (!DataCenter.CheckDemoModeLimits())
            {
                return 0;
            }

            int result = base.Add(id, instance, enableUndo, commandStamp);

            if (result != 0)
            {
                //1. Check whether this operation is undo/redo, or whether newItem is deserialized.
                //2. If not, try to add this curve to layer for updating the "GmObjects" ZCollection of that layer.
                Layer layer = ActiveState.Layer as Layer;
                if (layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }

            return result;
        }

        //The Remove function removes a GmCurve from its layer as well.
        public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            //Get the removed item first
            GmCurve item = this[id];

            bool result = base.Remove(id, enableUndo, commandStamp);

            // Layer membership is left alone during undo/redo or loading, for the same reason as
            // in Add.
            if (result && item.Layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
            {
                // The removal from the layer shares the command stamp, so it is grouped with the
                // curve removal.
                item.Layer.RemoveGmObject(item, false, commandStamp);
            }
            
            return result;
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(GmObjectConstants.GetAvailableGmCurveTypes()));
        }

        /// <summary>
        /// Returns every curve the point lies on within the tolerance, in collection order; an
        /// empty list when none match.
        /// </summary>
        public List<GmCurve> FindCurvesSurroundingPoint(GmPoint point, double tolerance)
        {
            List<GmCurve> result = new List<GmCurve>();
            foreach (GmCurve item in this)
            {
                CALMENO.GeometryLibrary.PointRelation pointRelation = item.GetPointRelation(point, tolerance);
                // Only these two relations count as "on" the curve; the others mean the point lies
                // off it.
                if (pointRelation == CALMENO.GeometryLibrary.PointRelation.OnEdge
                    || pointRelation == CALMENO.GeometryLibrary.PointRelation.OnVertex)
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }
}
