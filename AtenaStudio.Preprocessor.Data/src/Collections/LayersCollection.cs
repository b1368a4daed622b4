using System;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    /// <summary>
    /// Holds the layers and keeps the layers tree and the active layer in step with edits.
    /// </summary>
    [SerializeName("Layers")]
    [ClassDisplayString("Layers", ResourceType = typeof(Localization.Collections))]
    public sealed class LayersCollection : PreprocessorCollection<Layer>
    {
        public LayersCollection()
            : base(CollectionDataTypes.Layer)
        {
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.Layer));
        }

        public override bool UndoCommand(CommandStamp commandStamp)
        {
            // The tree is flagged for refresh only when the base undo succeeded, so a failed undo
            // leaves the view untouched.
            bool result = base.UndoCommand(commandStamp);

            if (result)
            {
                ActiveState.NeedToUpdateLayersTree = true;
            }

            return result;
        }

        public override bool RedoCommand(CommandStamp commandStamp)
        {
            bool result = base.RedoCommand(commandStamp);

            if (result)
            {
                // Same rule as undo: flag the tree only when the base redo succeeded. A redone add
                // comes back by a plain add, so the active layer in the list is made current again.
                ActiveState.NeedToUpdateLayersTree = true;
                ActiveState.Layer = this.FirstOrDefault(l => l.IsActive);
            }

            return result;
        }

        public override bool Update(Layer instance)
        {
            // A successfully updated layer that is active becomes the current one, so new curves
            // and solids are attached to it.
            bool result = base.Update(instance);

            if (result && instance.IsActive)
            {
                ActiveState.Layer = instance;
            }

            return result;
        }
    }
}
