/*
 * Keeps a bounded history of camera view states for stepping back and forward through earlier
 * views. Records enter through AddUndo and AddRedo. UndoLast and RedoLast pop the newest record
 * from their own stack and pass it to the camera's ApplyUndoRedoRecord, after first calling the
 * camera's SendRedo or SendUndo. Every change to either stack raises CanExecuteChanged on both the
 * view-next and view-previous commands, so anything bound to them re-queries their state.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.WorkingPlane;
using OpenTK;

namespace AtenaStudio.Preprocessor.Graphics
{
    public class ModelViewUndoRedoStack : ObservableObject
    {
        private List<ModelViewUndoRedoRecord> undoStack;
        private List<ModelViewUndoRedoRecord> redoStack;
        private PreCamera camera;

        /// <summary>
        /// Cap per stack: when a stack already holds 50 records, adding another drops the oldest at
        /// index 0, so after 52 additions the first two are gone.
        /// </summary>
        private readonly int maxStackCount = 50;

        public ModelViewUndoRedoStack(PreCamera camera)
        {
            this.camera = camera;
            this.undoStack = new List<ModelViewUndoRedoRecord>();
            this.redoStack = new List<ModelViewUndoRedoRecord>();
        }

        public void AddUndo(ModelViewUndoRedoRecord record)
        {
            if (this.undoStack.Count == this.maxStackCount)
            {
                this.undoStack.RemoveAt(0);
            }
            this.undoStack.Add(record);
            // Both commands are notified because adding a record can change either stack's
            // emptiness check.
            ViewNextCommand.Instance.RaiseCanExecuteChanged();
            ViewPreviousCommand.Instance.RaiseCanExecuteChanged();
        }

        public void AddRedo(ModelViewUndoRedoRecord record)
        {
            if (this.redoStack.Count == this.maxStackCount)
            {
                this.redoStack.RemoveAt(0);
            }
            this.redoStack.Add(record);
            ViewNextCommand.Instance.RaiseCanExecuteChanged();
            ViewPreviousCommand.Instance.RaiseCanExecuteChanged();
        }

        public void UndoLast()
        {
            if (this.CanUndo() == true)
            {
                // SendRedo runs before the popped record is applied, so the camera still shows the
                // view being left at the time of that call.
                this.camera.SendRedo();
                // The last list element is the top of the stack, and removing it from the end does
                // not shift the other records.
                var record = this.undoStack.ElementAt(this.undoStack.Count - 1);
                this.undoStack.RemoveAt(this.undoStack.Count - 1);
                this.camera.ApplyUndoRedoRecord(record);
                ViewNextCommand.Instance.RaiseCanExecuteChanged();
                ViewPreviousCommand.Instance.RaiseCanExecuteChanged();
            }
        }

        public void RedoLast()
        {
            if (this.CanRedo() == true)
            {
                // Mirror of UndoLast: SendUndo runs while the current view is still shown, before
                // the redo record is applied.
                this.camera.SendUndo();
                var record = this.redoStack.ElementAt(this.redoStack.Count - 1);
                this.redoStack.RemoveAt(this.redoStack.Count - 1);
                this.camera.ApplyUndoRedoRecord(record);
                ViewNextCommand.Instance.RaiseCanExecuteChanged();
                ViewPreviousCommand.Instance.RaiseCanExecuteChanged();
            }
        }

        public bool CanUndo()
        {
            return this.undoStack.Count > 0;
        }

        public bool CanRedo()
        {
            return this.redoStack.Count > 0;
        }

        public void Clear()
        {
            this.undoStack.Clear();
            this.redoStack.Clear();
            ViewNextCommand.Instance.RaiseCanExecuteChanged();
            ViewPreviousCommand.Instance.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Snapshot of one camera view. The rotation array is stored by reference, so changing that
    /// array later also changes the record.
    /// </summary>
    public class ModelViewUndoRedoRecord
    {
        public ModelViewUndoRedoRecord(
            float[] rotationMatrix,
            double zoomInFrameScale,
            Matrix4d zoomInFrameMatrix,
            double horizontalScrollPosition,
            double verticalScrollPosition,
            GridPlane workingPlane)
        {
            this.RotationMatrix = rotationMatrix;
            this.ZoomInFrameScale = zoomInFrameScale;
            this.ZoomInFrameMatrix = zoomInFrameMatrix;
            this.HorizontalScrollPosition = horizontalScrollPosition;
            this.VerticalScrollPosition = verticalScrollPosition;
            this.WorkingPlane = workingPlane;
        }

        public float[] RotationMatrix { get; private set; }

        public double ZoomInFrameScale { get; private set; }

        public Matrix4d ZoomInFrameMatrix { get; private set; }

        public double HorizontalScrollPosition { get; private set; }

        public double VerticalScrollPosition { get; private set; }

        public GridPlane WorkingPlane { get; private set; }
    }
}
