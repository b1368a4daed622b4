namespace AtenaStudio.Preprocessor.Data.Collections
{
    using AtenaStudio.Preprocessor.GlobalParameters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor;
    using CALMENO.GeometryLibrary;
    using AtenaStudio.Localization;

    /// <summary>
    /// Class for collection of preprocessor interfaces 2d.
    /// </summary>
    [SerializeName("Interfaces2d")]
    [ClassDisplayString("GmInterfaces2d", ResourceType = typeof(Collections))]
    public sealed class GmInterfaces2dCollection : PreprocessorCollection<GmInterface2d>
    {
        public GmInterfaces2dCollection() : base(CollectionDataTypes.GmInterface2d)
        {
        }

        /// <summary>
        /// Adds interface 2d to collection and creates one-to-one link to layer.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override int Add(GmInterface2d instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // Interfaces count as kind 0 in the demo limit check; when the limit is hit nothing is
            // added and 0 is returned.
            if (!DataCenter.CheckDemoModeLimits(0)) { return 0; }

            int id = base.Add(instance, enableUndo, commandStamp);
            if (id != 0)
            {
                // The layer link is made only for user actions; during undo/redo or deserializing
                // the layer links are restored by those processes, so linking here would duplicate
                // them.
                if (ActiveState.Layer is Layer layer && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }
            return id;
        }

        /// <summary>
        /// Adds interface 2d to collection (with a specific Id) and creates one-to-one link to layer.
        /// </summary>
        /// <param name="id">Interface 2d Id.</param>
        /// <param name="instance"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override int Add(int id, GmInterface2d instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            if (!DataCenter.CheckDemoModeLimits(0)) { return 0; }

            int itemId = base.Add(id, instance, enableUndo, commandStamp);
            if (itemId != 0)
            {
                if (ActiveState.Layer is Layer layer && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }
            return itemId;
        }

        /// <summary>
        /// Removes an interface 2d from collection and removes corresponding link from layer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // Taken before removal so its layer is still reachable once the item is gone from the
            // collection.
            GmInterface2d instance = this[id];

            if (base.Remove(id, enableUndo, commandStamp))
            {
                // The layer link is dropped only outside undo/redo and deserializing, matching the
                // rule used when adding.
                if (instance.Layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    instance.Layer.RemoveGmObject(instance, false, commandStamp);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds all the supported serializable items types (instances, basic types has no constructor).
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            SerializableItemTypes.Clear();
            AddSerializableItemTypes(EntityDataTypesMap.Convert(GmObjectConstants.GetAvailableGmInterface2dTypes()));
        }
    }
}
