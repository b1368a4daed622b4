/*
 * Manages which project entities the user can pick in the 3D viewport, then focuses (hovers) or
 * selects them. It supports three picking paths: OpenGL selection-buffer hit records, a frustum
 * test of scene geometry against the camera, and reading back a color-coded render in which each
 * pixel carries an entity id and type. All three paths turn hits into (type, id) pairs and pass
 * them to SelectEntity. SelectEntity looks each id up in the DataCenter collections and focuses or
 * selects it according to the current SelectionMode. A single shared instance holds the
 * allowed-type mask, the depth-ordered hit list used to cycle focus, and lists of focused and
 * selected entities, capped by count limits and kept current through DataCenter change events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Singleton. The constructor is private and subscribes to DataCenter and command events, so
    /// the type's static initializer needs DataCenter.Instance to be usable when the class is first
    /// touched.
    /// </summary>
    public class SelectionManager
    {
        private static SelectionManager _instance = new SelectionManager();
        /// <summary>
        /// Hits from the last ProcessRecordsInSelectionBuffer or CullByFrustumBox, sorted by
        /// ascending depth or distance. The query is lazy, so every Count() and ElementAt() sorts
        /// again, but the source dictionary is a local that is never modified afterwards, so the
        /// order stays the same. Null means there are no hits to cycle through.
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<Tuple<SelectionEntityType, int>, double>> entitiesToSelect_DepthOrdered = null;
        /// <summary>
        /// Position in entitiesToSelect_DepthOrdered of the entity focused by FocusNextEntity or
        /// FocusPreviousEntity. It is reset to -1 after a pass that acted on all hits, or to 0 when
        /// only the nearest hit was used.
        /// </summary>
        private int indexOfFocusedEntity = 0;
        private SelectionEntityType selectionEntityType = SelectionEntityType.None;
        private SelectionMode selectionMode = SelectionMode.Add;
        private bool canSelectMoreEntities = true;
        /// <summary>
        /// Snapshot filled by SaveState and read back by RestoreState. Neither method raises change
        /// events.
        /// </summary>
        private SelectionEntityType savedSelectEntityType = SelectionEntityType.None;
        private SelectionMode savedSelectMode = SelectionMode.Add;
        private bool savedCanSelectMoreEntities = true;

        /// <summary>
        /// Each flag raises its own static event from its property setter, and only when the value
        /// actually changes.
        /// </summary>
        private bool canChangeSelectionPointType = true;
        private bool canChangeSelectionCurveType = true;
        private bool canChangeSelectionSurfaceType = true;
        private bool canChangeSelectionSolidType = true;
        private bool canChangeSelectionInterface2dType = true;
        private bool canChangeSelectionInterface3dType = true;

        /// <summary>
        /// Backing value for SelectionMethod. The getter can override it while the mouse is
        /// dragging.
        /// </summary>
        private SelectionMethod selectionMethod;

        /// <summary>
        /// A value of 0 or less turns off the count limit and the list tracking in
        /// DataCenter_IsSelectedChanged and DataCenter_IsFocusedChanged. The field starts at 0, so
        /// nothing is added to SelectedEntities or FocusedEntities until a positive limit is set.
        /// </summary>
        private int _maxNumberOfSelectedEntities;
        private int _maxNumberOfSelectedEntitiesOfOneType;

        #region SelectEntityType and SelectMode

        public SelectionEntityType SelectionEntityType
        {
            get { return selectionEntityType; }
            // Assigning toggles flags instead of replacing the mask. If every bit of value is
            // already set, those bits are cleared. Otherwise they are added. Example: the mask is
            // Points|Curves; assigning Curves leaves Points, and assigning Curves again gives
            // Points|Curves. Because HasFlag(None) is always true and ~None keeps every bit,
            // assigning None changes nothing. Use SelectOnly or SelectNoEntityType to replace or
            // clear the mask.
            set {
                if (selectionEntityType.HasFlag(value))
                {
                    selectionEntityType &= ~value;
                }
                else
                {
                    selectionEntityType |= value;
                }
                // Raised after every assignment, even when nothing changed (for example when None
                // is assigned).
                SelectionEntityTypeChanged?.Invoke(selectionEntityType);
            }
        }

        public SelectionMode SelectionMode
        {
            get
            {
                return selectionMode;
            }
            set
            {
                if (selectionMode != value)
                {
                    selectionMode = value;
                    SelectionModeChanged?.Invoke(selectionMode);
                }
            }
        }
        /// <summary>
        /// A drag means the two click points differ by more than SelectionSizeUnderCursor on either
        /// axis. Example: size 5, clicks at (10,10) and (13,18); dx is 3 and dy is 8, and 8 &gt; 5,
        /// so the mouse is dragging.
        /// </summary>
        public bool IsMouseDragging
        {
            get
            {
                return Math.Abs(PointClick1.X - PointClick2.X) > ProjectSettings.Instance.SelectionSizeUnderCursor
                    || Math.Abs(PointClick1.Y - PointClick2.Y) > ProjectSettings.Instance.SelectionSizeUnderCursor;
            }
        }
        public bool CanSelectThroughAll { get; set; }
        public Point PointClick1 { get; set; }
        public Point PointClick2 { get; set; }
        /// <summary>
        /// While the mouse is dragging and CanSelectThroughAll is false, color picking is always
        /// returned, so a box selection only reaches visible pixels. In every other case the stored
        /// method is returned.
        /// </summary>
        public SelectionMethod SelectionMethod {
            get
            {
                if (CanSelectThroughAll || !IsMouseDragging)
                {
                    return selectionMethod;
                }
                else
                {
                    return SelectionMethod.ColorPicking;
                }
            }
            set { selectionMethod = value; }
        }

        public int MaxNumberOfSelectedEntities
        {
            get
            {
                return _maxNumberOfSelectedEntities;
            }
            set
            {
                if (_maxNumberOfSelectedEntities != value)
                {
                    _maxNumberOfSelectedEntities = value;
                    // At a limit of 0 or less, only the tracking list is cleared. The entities in
                    // it are not unselected here.
                    if (value <= 0)
                    {
                        SelectedEntities.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Enforced per runtime type in the event handlers. It is checked only when
        /// MaxNumberOfSelectedEntities is not positive, because the overall limit takes precedence.
        /// </summary>
        public int MaxNumberOfSelectedEntitiesOfOneType
        {
            get
            {
                return _maxNumberOfSelectedEntitiesOfOneType;
            }
            set
            {
                if (_maxNumberOfSelectedEntitiesOfOneType != value)
                {
                    _maxNumberOfSelectedEntitiesOfOneType = value;
                    if (value <= 0)
                    {
                        SelectedEntities.Clear();
                    }
                }
            }
        }

        public bool CanChangeSelectionPointType
        {
            get { return canChangeSelectionPointType; }
            set
            {
                if (canChangeSelectionPointType != value)
                {
                    canChangeSelectionPointType = value;
                    CanChangeSelectionPointTypeChanged?.Invoke();
                }
            }
        }
        public bool CanChangeSelectionCurveType
        {
            get { return canChangeSelectionCurveType; }
            set
            {
                if (canChangeSelectionCurveType != value)
                {
                    canChangeSelectionCurveType = value;
                    CanChangeSelectionCurveTypeChanged?.Invoke();
                }
            }
        }
        public bool CanChangeSelectionSurfaceType
        {
            get { return canChangeSelectionSurfaceType; }
            set
            {
                if (canChangeSelectionSurfaceType != value)
                {
                    canChangeSelectionSurfaceType = value;
                    CanChangeSelectionSurfaceTypeChanged?.Invoke();
                }
            }
        }
        public bool CanChangeSelectionSolidType
        {
            get { return canChangeSelectionSolidType; }
            set
            {
                if (canChangeSelectionSolidType != value)
                {
                    canChangeSelectionSolidType = value;
                    CanChangeSelectionSolidTypeChanged?.Invoke();
                }
            }
        }
        public bool CanChangeSelectionInterface2dType
        {
            get { return canChangeSelectionInterface2dType; }
            set
            {
                if (canChangeSelectionInterface2dType != value)
                {
                    canChangeSelectionInterface2dType = value;
                    CanChangeSelectionInterface2dTypeChanged?.Invoke();
                }
            }
        }
        public bool CanChangeSelectionInterface3dType
        {
            get { return canChangeSelectionInterface3dType; }
            set
            {
                if (canChangeSelectionInterface3dType != value)
                {
                    canChangeSelectionInterface3dType = value;
                    CanChangeSelectionInterface3dTypeChanged?.Invoke();
                }
            }
        }




        /// <summary>
        /// Updated on every selection event and every focus event, even when no limit is active and
        /// the lists stay empty.
        /// </summary>
        public IProjectEntity LastSelectedEntity { get; private set; }
        /// <summary>
        /// Holds entities in the order they became selected. Eviction always removes index 0, the
        /// oldest entry.
        /// </summary>
        public List<IProjectEntity> SelectedEntities { get; private set; }
        public IDrawable LastFocusedEntity { get; private set; }
        public List<IDrawable> FocusedEntities { get; private set; }
        #endregion SelectEntityType and SelectMode


        #region UI Events Members

        /// <summary>
        /// The events are static, so handlers subscribe on the type rather than on Instance.
        /// </summary>
        public static event Action<SelectionEntityType> SelectionEntityTypeChanged;
        public static event Action<SelectionMode> SelectionModeChanged;
        public static event Action CanChangeSelectionPointTypeChanged;
        public static event Action CanChangeSelectionCurveTypeChanged;
        public static event Action CanChangeSelectionSurfaceTypeChanged;
        public static event Action CanChangeSelectionSolidTypeChanged;
        public static event Action CanChangeSelectionInterface2dTypeChanged;
        public static event Action CanChangeSelectionInterface3dTypeChanged;

        #endregion UI Events Members

        /// <summary>
        /// Created eagerly by the static field initializer.
        /// </summary>
        public static SelectionManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Packs an entity id and type into an RGBA color for color picking. The three low bytes of
        /// the id go to r, g and b, and the type value goes to alpha, each divided by 255. Example:
        /// id 258 (0x000102) gives r=2/255, g=1/255, b=0. Only ids up to 0xFFFFFF and type values
        /// up to 255 survive the byte-per-channel read-back in getIdAndTypeFromColor.
        /// </summary>
        public static void GetColorFromId(int id, SelectionEntityType entityType, out float r, out float g, out float b, out float a)
        {
            var lowByte = (id & 0xFF);
            var middleByte = (id & 0xFF00) >> 8;
            var highByte = (id & 0xFF0000) >> 16;
            var typeValue = (int)entityType;
            r = lowByte / 255.0f;
            g = middleByte / 255.0f;
            b = highByte / 255.0f;
            a = typeValue / 255.0f;
        }

        /// <summary>
        /// Any geometric object type without a matching case maps to None, and SelectEntity then
        /// rejects it because None never overlaps the mask.
        /// </summary>
        public static SelectionEntityType MapToSelectionEntityType(GmObjectType gmObjectType)
        {
            switch (gmObjectType)
            {
                case GmObjectType.Point:
                    return SelectionEntityType.Points;
                case GmObjectType.Curve:
                    return SelectionEntityType.Curves;
                case GmObjectType.Surface:
                    return SelectionEntityType.Surfaces;
                case GmObjectType.Solid:
                    return SelectionEntityType.Solids;
                case GmObjectType.Interface2d:
                    return SelectionEntityType.Interfaces2d;
                case GmObjectType.Interface3d:
                    return SelectionEntityType.Interfaces3d;
                default:
                    return SelectionEntityType.None;
            }
        }

        #region Constructors, Event Handlers

        /// <summary>
        /// The selection type is written to the field directly, so no SelectionEntityTypeChanged
        /// event fires during construction.
        /// </summary>
        private SelectionManager()
        {
            this.selectionEntityType = SelectionEntityType.None;
            // The field already holds Add, so the setter sees no change and raises no event.
            this.SelectionMode = SelectionMode.Add;
            // ProjectSettings may not be ready yet. In that case SelectionMethod keeps its default
            // until a model is loaded, when Instance_ModelWasLoaded copies it again.
            if (ProjectSettings.Instance != null)
            {
                this.SelectionMethod = ProjectSettings.Instance.SelectionMethod;
            }
            this.CanSelectThroughAll = true;
            this.indexOfFocusedEntity = 0;

            this.SelectedEntities = new List<IProjectEntity>();
            this.FocusedEntities = new List<IDrawable>();

            // These subscriptions keep SelectedEntities, FocusedEntities and the Last* properties
            // current, however an entity's state was changed.
            DataCenter.Instance.IsSelectedChanged += DataCenter_IsSelectedChanged;
            DataCenter.Instance.IsFocusedChanged += DataCenter_IsFocusedChanged;
            DataCenter.Instance.ModelWasLoaded += Instance_ModelWasLoaded;

            // When an interactive command ends, the limits, type-locks and selection mask it may
            // have set are reset.
            InteractiveCommand.WasExited += CADCommand_WasExited;
        }

        private void Instance_ModelWasLoaded()
        {
            this.SelectionMethod = ProjectSettings.Instance.SelectionMethod;
        }

        /// <summary>
        /// Setting both limits to -1 turns off count limiting and list tracking. SelectNoEntityType
        /// then clears the mask and raises SelectionEntityTypeChanged.
        /// </summary>
        private void CADCommand_WasExited(object sender, EventArgs e)
        {
            Scene.ControlMode = SceneControlMode.None;
            this.MaxNumberOfSelectedEntities = -1;
            this.MaxNumberOfSelectedEntitiesOfOneType = -1;
            this.SetCanChangeSelectionEntityType(true);
            this.SelectNoEntityType();
        }

        /// <summary>
        /// Keeps FocusedEntities as a first-in-first-out window. When a new focus pushes the list
        /// over the limit, the oldest entry is unfocused and dropped. Example: limit 2; focus A, B,
        /// C; the list becomes [A,B,C], 3 &gt; 2, so A is unfocused and the list is [B,C]. With no
        /// positive limit, the list is left untouched.
        /// </summary>
        private void DataCenter_IsFocusedChanged(IDrawable obj)
        {
            // The overall limit is checked first. The per-type branch runs only when the overall
            // limit is 0 or less.
            if (this.MaxNumberOfSelectedEntities > 0)
            {
                if (obj.IsFocused)
                {
                    this.FocusedEntities.Add(obj);
                    if (this.MaxNumberOfSelectedEntities < this.FocusedEntities.Count)
                    {
                        var firstEnt = this.FocusedEntities[0];
                        firstEnt.Unfocus();
                        this.FocusedEntities.Remove(firstEnt);
                    }
                }
                else
                {
                    var entToRemove = this.FocusedEntities.FirstOrDefault(e => e == obj);
                    if (entToRemove != null)
                    {
                        this.FocusedEntities.Remove(entToRemove);
                    }
                }
            }
            else if (this.MaxNumberOfSelectedEntitiesOfOneType > 0)
            {
                if (obj.IsFocused)
                {
                    this.FocusedEntities.Add(obj);
                    // Counts entries whose runtime type is the new entity's type or a base of it,
                    // including the entity just added. When over the limit, the oldest entry is
                    // evicted whatever its type.
                    var countOfSameEntitiesAsSelected = this.FocusedEntities.Count(f => f.GetType().IsAssignableFrom(obj.GetType()));

                    if (this.MaxNumberOfSelectedEntitiesOfOneType < countOfSameEntitiesAsSelected)
                    {
                        var firstEnt = this.FocusedEntities[0];
                        firstEnt.Unfocus();
                        this.FocusedEntities.Remove(firstEnt);
                    }
                }
                else
                {
                    var entToRemove = this.FocusedEntities.FirstOrDefault(e => e == obj);
                    if (entToRemove != null)
                    {
                        this.FocusedEntities.Remove(entToRemove);
                    }
                }
            }

            // Updated whatever the limits, so LastFocusedEntity works even when no list is kept.
            if (obj.IsFocused)
            {
                this.LastFocusedEntity = obj;
            }
        }

        /// <summary>
        /// Same first-in-first-out capping as DataCenter_IsFocusedChanged, applied to
        /// SelectedEntities. Over the limit, the oldest entry is unselected through Unselect() and
        /// removed. Example: overall limit 1; selecting X and then Y unselects X and leaves [Y].
        /// </summary>
        private void DataCenter_IsSelectedChanged(IProjectEntity obj)
        {

            if (this.MaxNumberOfSelectedEntities > 0)
            {
                if (obj.IsSelected)
                {
                    this.SelectedEntities.Add(obj);
                    if (this.MaxNumberOfSelectedEntities < this.SelectedEntities.Count)
                    {
                        var firstEnt = this.SelectedEntities[0];
                        firstEnt.Unselect();
                        this.SelectedEntities.Remove(firstEnt);
                    }
                }
                else
                {
                    var entToRemove = this.SelectedEntities.FirstOrDefault(e => e == obj);
                    if (entToRemove != null)
                    {
                        this.SelectedEntities.Remove(entToRemove);
                    }
                }
            }
            else if (this.MaxNumberOfSelectedEntitiesOfOneType > 0)
            {
                if (obj.IsSelected)
                {
                    this.SelectedEntities.Add(obj);
                    // The count includes obj itself. With a per-type limit of 2 and two entries of
                    // the same type already listed, a third one gives 3 > 2 and evicts index 0.
                    var countOfSameEntitiesAsSelected = this.SelectedEntities.Count(f => f.GetType().IsAssignableFrom(obj.GetType()));

                    if (this.MaxNumberOfSelectedEntitiesOfOneType < countOfSameEntitiesAsSelected)
                    {
                        var firstEnt = this.SelectedEntities[0];
                        firstEnt.Unselect();
                        this.SelectedEntities.Remove(firstEnt);
                    }
                }
                else
                {
                    var entToRemove = this.SelectedEntities.FirstOrDefault(e => e == obj);
                    if (entToRemove != null)
                    {
                        this.SelectedEntities.Remove(entToRemove);
                    }
                }
            }

            // Recorded only on selection, so unselecting an entity leaves LastSelectedEntity
            // unchanged.
            if (obj.IsSelected)
            {
                this.LastSelectedEntity = obj;
            }
        }

        #endregion Constructors, Event Handlers

        #region PickBox
        /// <summary>
        /// Inverse of GetColorFromId for one pixel read back as bytes. Example: r=2, g=1, b=0 gives
        /// 2 + 1*256 + 0 = 258, and the alpha byte becomes the type.
        /// </summary>
        private void getIdAndTypeFromColor(byte r, byte g, byte b, byte a, out SelectionEntityType entityType, out int id)
        {
            id = r + (g * 256) + (b * 256 * 256);
            entityType = (SelectionEntityType)a;
        }
        #endregion PickBox

        /// <summary>
        /// Gives the new selected state for an entity under the current mode. Add always selects,
        /// Remove always unselects, and Invert flips the current state. Any other mode value throws
        /// InvalidOperationException.
        /// </summary>
        public bool CreateNewSelectionStatus(IProjectEntity entityToSelect)
        {
            switch (this.SelectionMode)
            {
                case SelectionMode.Add:
                    return true;
                case SelectionMode.Invert:
                    return !entityToSelect.IsSelected;
                case SelectionMode.Remove:
                    return false;
                default:
                    throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Same rule as CreateNewSelectionStatus, but Invert reads the local-coordinate-system
        /// selection flag instead of the entity's own flag.
        /// </summary>
        public bool CreateNewSelectionStatusOfLCS(IHasLCSs entityToSelect)
        {
            switch (this.SelectionMode)
            {
                case SelectionMode.Add:
                    return true;
                case SelectionMode.Invert:
                    return !entityToSelect.IsSelectedLCSs;
                case SelectionMode.Remove:
                    return false;
                default:
                    throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Same rule for a NURBS control point, with Invert reading the point's own IsSelected.
        /// </summary>
        public bool CreateNewSelectionStatusOfControlPoint(Data.GeometricModel.GmControlPoint point)
        {
            switch (this.SelectionMode)
            {
                case SelectionMode.Add:
                    return true;
                case SelectionMode.Invert:
                    return !point.IsSelected;
                case SelectionMode.Remove:
                    return false;
                default:
                    throw new InvalidOperationException();
            }
        }


        #region SelectOnly

        /// <summary>
        /// Each setter raises its event only when its flag actually changes, so calling this with
        /// the current value raises nothing.
        /// </summary>
        public void SetCanChangeSelectionEntityType(bool canChange)
        {
            this.CanChangeSelectionPointType = canChange;
            this.CanChangeSelectionCurveType = canChange;
            this.CanChangeSelectionSurfaceType = canChange;
            this.CanChangeSelectionSolidType = canChange;
            this.CanChangeSelectionInterface2dType = canChange;
            this.CanChangeSelectionInterface3dType = canChange;
        }
        public void SaveState()
        {
            this.savedCanSelectMoreEntities = this.canSelectMoreEntities;
            this.savedSelectMode = this.selectionMode;
            this.savedSelectEntityType = this.selectionEntityType;
        }
        /// <summary>
        /// Writes the fields directly. UI bound to SelectionEntityTypeChanged or
        /// SelectionModeChanged is not notified of the restored values.
        /// </summary>
        public void RestoreState()
        {
            this.canSelectMoreEntities = this.savedCanSelectMoreEntities;
            this.selectionMode = this.savedSelectMode;
            this.selectionEntityType = this.savedSelectEntityType;
        }
        /// <summary>
        /// Replaces the whole mask, unlike the toggling setter. Passing invokeUpdate=false lets a
        /// caller change the mask without notifying listeners.
        /// </summary>
        public void SelectOnly(SelectionEntityType type, bool invokeUpdate = true)
        {
            this.selectionEntityType = type;
            if (invokeUpdate)
            {
                SelectionEntityTypeChanged?.Invoke(type);
            }
        }
        /// <summary>
        /// Replaces the mask with the composite GmObjects value and always raises the change event.
        /// </summary>
        public void SelectOnlyGeometry()
        {
            this.selectionEntityType = SelectionEntityType.GmObjects;
            SelectionEntityTypeChanged?.Invoke(selectionEntityType);
        }
        /// <summary>
        /// Builds the mask from the group's collections. Each non-null collection turns on its flag
        /// even if it is empty. The return value reports whether the group holds any entities at
        /// all, not whether the mask is non-empty.
        /// </summary>
        public bool SelectAccordingToSetEntities(EntitiesGroup Group)
        {
            this.selectionEntityType = SelectionEntityType.None;
            if (Group.Points != null)
            {
                this.selectionEntityType |= SelectionEntityType.Points;
            }
            if (Group.Curves != null)
            {
                this.selectionEntityType |= SelectionEntityType.Curves;
            }
            if (Group.Surfaces != null)
            {
                this.selectionEntityType |= SelectionEntityType.Surfaces;
            }
            if (Group.Solids != null)
            {
                this.selectionEntityType |= SelectionEntityType.Solids;
            }
            if (Group.Materials != null)
            {
                this.selectionEntityType |= SelectionEntityType.Materials;
            }
            if (Group.Monitors != null)
            {
                this.selectionEntityType |= SelectionEntityType.Monitors;
            }
            if (Group.BoundaryConditions != null)
            {
                this.selectionEntityType |= SelectionEntityType.BoundaryConditions;
            }
            if (Group.LoadCases != null)
            {
                this.selectionEntityType |= SelectionEntityType.LoadCases;
            }
            if (Group.ElementTypes != null)
            {
                this.selectionEntityType |= SelectionEntityType.ElementTypes;
            }
            if (Group.Interfaces2d != null)
            {
                this.selectionEntityType |= SelectionEntityType.Interfaces2d;
            }
            if (Group.Interfaces3d != null)
            {
                this.selectionEntityType |= SelectionEntityType.Interfaces3d;
            }
            SelectionEntityTypeChanged?.Invoke(selectionEntityType);
            return Group.EntitiesCount > 0;
        }
        /// <summary>
        /// Also resets Scene.ControlMode, so clearing the mask leaves any scene interaction mode.
        /// </summary>
        public void SelectNoEntityType()
        {
            selectionEntityType = SelectionEntityType.None;
            Scene.ControlMode = SceneControlMode.None;
            SelectionEntityTypeChanged?.Invoke(this.selectionEntityType);
        }
        #endregion SelectOnly

        #region SelectOrFocus

        /// <summary>
        /// Routes one (type, id) hit to the DataCenter collection for each flag in entityType. It
        /// focuses the entity when isFocusing is true and otherwise applies the selection mode. It
        /// returns true even when the id was not found, and false only when the type does not
        /// overlap the allowed mask or an exception occurs.
        /// </summary>
        public bool SelectEntity(SelectionEntityType entityType, int id, bool isFocusing)
        {
            // Only overlap is required. If entityType carries several flags, each of them is
            // processed below, including flags outside the current mask.
            if ((entityType & SelectionEntityType) == SelectionEntityType.None)
            {
                return false;
            }
            try
            {
                if (entityType.HasFlag(SelectionEntityType.Points))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.GmPoints, id, isFocusing);
                }
                // The local-coordinate-system step runs only when the curve itself was focused or
                // selected successfully, and only for simple curves.
                if (entityType.HasFlag(SelectionEntityType.Curves) && selectOrFocusEntity(DataCenter.Instance.GmCurves, id, isFocusing))
                {
                    if (entityType.HasFlag(SelectionEntityType.LCS) && FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out GmCurve gmCurve, MessageDisplayType.MLCenter, false))
                    {
                        if (gmCurve is GmSimpleCurve)
                        {
                            this.selectOrFocusEntityLCS(gmCurve as GmSimpleCurve, isFocusing);
                        }
                    }
                }
                if (entityType.HasFlag(SelectionEntityType.Surfaces))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.GmSurfaces, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.Solids))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.GmSolids, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.Interfaces2d))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.GmInterfaces2d, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.Interfaces3d))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.GmInterfaces3d, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.Materials))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.Materials, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.LoadCases))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.AmLoadCases, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.Monitors))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.AmMonitors, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.BoundaryConditions))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.AmConditions, id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.ElementTypes))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.ElementTypes, id, isFocusing);
                }
                if (entityType.HasFlag((SelectionEntityType.FEMeshSizeParams)))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.FEMeshSizeParams, id, isFocusing);
                }
                if (entityType.HasFlag((SelectionEntityType.FEMeshTypeParams)))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.FEMeshTypeParams, id, isFocusing);
                }
                if (entityType.HasFlag((SelectionEntityType.FEMeshAdvancedParams)))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.FEMeshAdvancedParams, id, isFocusing);
                }
                if (entityType.HasFlag((SelectionEntityType.FEMeshExtrusionParams)))
                {
                    this.selectOrFocusEntity(DataCenter.Instance.FEMeshExtrusionParams, id, isFocusing);
                }
                // Control-point ids refer to the entity currently being edited, not to a
                // DataCenter collection.
                if (entityType.HasFlag(SelectionEntityType.NurbsSurfaceControlPoints))
                {
                    selectOrFocus_nurbsSurfaceControlPoints(id, isFocusing);
                }
                if (entityType.HasFlag(SelectionEntityType.NurbsCurveControlPoints))
                {
                    selectOrFocus_nurbsCurveControlPoints(id, isFocusing);
                }
            }
            catch (Exception ex)
            {
                // Any exception from lookup or from the entity methods is reported as a
                // non-blocking warning, and the pick counts as failed.
                MessageCenter.Instance.WarningMessage($"Entity of type {entityType} with id {id}, which should be focused or selected,  was probably not found in collections.", ex.Message, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false without throwing when the id is not in the collection.
        /// </summary>
        private bool selectOrFocusEntity<T>(PreprocessorCollection<T> collection, int entityId, bool focus)
            where T : IProjectEntity, ISerializableObject, IDrawable, ICreateClone<T>
        {
            if (collection.ContainsKey(entityId))
            {
                var ent = collection[entityId];
                return this.selectOrFocusEntity(ent, focus);
            }
            return false;
        }
        /// <summary>
        /// Order of checks: the active select predicate can veto the entity, then frozen entities
        /// are skipped, and only then is the entity focused or selected. The result is whatever
        /// Focus or SetSelected reports.
        /// </summary>
        private bool selectOrFocusEntity<T>(T entity, bool focus) where T : IProjectEntity, ISerializableObject, IDrawable
        {
            if (ActiveState.SelectPredicate != null)
            {
                if (!ActiveState.SelectPredicate(entity))
                {
                    return false;
                }
            }

            if (entity.IsFrozen)
            {
                return false;
            }

            bool retValue;
            if (focus)
            {
                retValue = entity.Focus();
            }
            else
            {
                var newSelStatus = this.CreateNewSelectionStatus(entity);
                retValue = entity.SetSelected(newSelStatus);
            }
            return retValue;
        }

        /// <summary>
        /// Control-point ids are 1-based: id n maps to ControlPoints[n-1]. Example: with 4 points,
        /// id 4 is index 3 and id 5 returns false. It also returns false when the edited entity is
        /// not a NURBS surface.
        /// </summary>
        private bool selectOrFocus_nurbsSurfaceControlPoints(int controlPointId, bool focus)
        {
            if (ActiveState.EditedEntity == null || !(ActiveState.EditedEntity is GmNurbsSurface))
            {
                return false;
            }
            var nurbsPlosak = ActiveState.EditedEntity as GmNurbsSurface;
            if (nurbsPlosak.ControlPoints.Count < controlPointId)
            {
                return false;
            }
            var controlPoint = nurbsPlosak.ControlPoints[controlPointId - 1];
            bool retValue;
            if (focus)
            {
                retValue = controlPoint.Focus();
            }
            else
            {
                var newSelStatus = this.CreateNewSelectionStatusOfControlPoint(controlPoint);
                retValue = controlPoint.SetSelectedStatus(newSelStatus);
            }
            return retValue;
        }
        /// <summary>
        /// Same 1-based lookup as for surface control points, but it needs a NURBS curve to be the
        /// edited entity.
        /// </summary>
        private bool selectOrFocus_nurbsCurveControlPoints(int controlPointId, bool focus)
        {
            if (ActiveState.EditedEntity == null || !(ActiveState.EditedEntity is GmNurbsCurve))
            {
                return false;
            }
            var nurbsKrivka = ActiveState.EditedEntity as GmNurbsCurve;
            if (nurbsKrivka.ControlPoints.Count < controlPointId)
            {
                return false;
            }
            var controlPoint = nurbsKrivka.ControlPoints[controlPointId - 1];
            bool retValue;
            if (focus)
            {
                retValue = controlPoint.Focus();
            }
            else
            {
                var newSelStatus = this.CreateNewSelectionStatusOfControlPoint(controlPoint);
                retValue = controlPoint.SetSelectedStatus(newSelStatus);
            }
            return retValue;
        }

        /// <summary>
        /// Acts on the entity's local coordinate systems instead of the entity itself. Frozen
        /// entities are skipped, but ActiveState.SelectPredicate is not consulted here.
        /// </summary>
        private bool selectOrFocusEntityLCS<T>(T entity, bool focus) where T : IProjectEntity, ISerializableObject, IDrawable, IHasLCSs
        {
            if (entity.IsFrozen)
            {
                return false;
            }
            bool retValue;
            if (focus)
            {
                retValue = entity.FocusLCSs();
            }
            else
            {
                var newSelStatus = this.CreateNewSelectionStatusOfLCS(entity);
                retValue = entity.SetSelectedLCSs(newSelStatus);
            }
            return retValue;
        }

        /// <summary>
        /// True only with at least two hits and a current index before the last one. Example: 3
        /// hits at index 1 gives true; at index 2 it gives false.
        /// </summary>
        public bool CanFocusNextEntity()
        {
            return this.entitiesToSelect_DepthOrdered != null
                && this.entitiesToSelect_DepthOrdered.Count() > 1 //mas zmysel iba ked su 2 a viac entit
                && this.indexOfFocusedEntity < (this.entitiesToSelect_DepthOrdered.Count() - 1);
        }
        /// <summary>
        /// With iterateInCircle, advancing past the last hit wraps to index 0. Without it, the call
        /// does nothing at the end. Example: 3 hits, index 2, circular; the index goes to 3, which
        /// is not less than 3, so it becomes 0. After a through-all pass the index is -1, so the
        /// first call focuses index 0.
        /// </summary>
        public void FocusNextEntity(bool iterateInCircle)
        {
            if ((iterateInCircle && this.entitiesToSelect_DepthOrdered != null && this.entitiesToSelect_DepthOrdered.Count() > 1)
                || (!iterateInCircle && CanFocusNextEntity()))
            {
                this.indexOfFocusedEntity++;
                if (iterateInCircle)
                {
                    if (indexOfFocusedEntity >= this.entitiesToSelect_DepthOrdered.Count())
                    {
                        this.indexOfFocusedEntity = 0;
                    }
                }
                // Focuses the entity at the new index through the normal routing, so the mask and
                // predicate checks still apply.
                var focusEntPair = this.entitiesToSelect_DepthOrdered.ElementAt(this.indexOfFocusedEntity);
                SelectEntity(focusEntPair.Key.Item1, focusEntPair.Key.Item2, true);
            }
        }

        /// <summary>
        /// True only with at least two hits and an index above 0, so it stays false at -1 and at 0.
        /// </summary>
        public bool CanFocusPreviousEntity()
        {
            return this.entitiesToSelect_DepthOrdered != null
                && this.entitiesToSelect_DepthOrdered.Count() > 1 //mas zmysel iba ked su 2 a viac entit
                && this.indexOfFocusedEntity > 0;
        }
        /// <summary>
        /// With iterateInCircle, stepping below 0 wraps to the last hit. Example: 3 hits at index 0
        /// go to -1 and then to 2. From the -1 left by a through-all pass, the index goes to -2 and
        /// also wraps to 2.
        /// </summary>
        public void FocusPreviousEntity(bool iterateInCircle)
        {
            if ((iterateInCircle && this.entitiesToSelect_DepthOrdered != null && this.entitiesToSelect_DepthOrdered.Count() > 1)
                || (!iterateInCircle && CanFocusPreviousEntity()))
            {
                this.indexOfFocusedEntity--;
                if (iterateInCircle)
                {
                    if (indexOfFocusedEntity < 0)
                    {
                        this.indexOfFocusedEntity = this.entitiesToSelect_DepthOrdered.Count() - 1;
                    }
                }
                var focusEntPair = this.entitiesToSelect_DepthOrdered.ElementAt(this.indexOfFocusedEntity);
                SelectEntity(focusEntPair.Key.Item1, focusEntPair.Key.Item2, true);
            }
        }
        /// <summary>
        /// Selects (does not focus) the hit at the current index. Nothing happens while the index
        /// is -1, so after a through-all pass Next or Previous must be called first.
        /// </summary>
        public void SelectFocusedEntity()
        {
            if (this.entitiesToSelect_DepthOrdered != null
                && this.entitiesToSelect_DepthOrdered.Count() > 0
                && this.indexOfFocusedEntity >= 0)
            {
                var focusEntPair = this.entitiesToSelect_DepthOrdered.ElementAt(this.indexOfFocusedEntity);
                SelectEntity(focusEntPair.Key.Item1, focusEntPair.Key.Item2, false);
            }
        }

        /// <summary>
        /// Parses OpenGL selection-mode hit records. Each record is a name count, two depth values,
        /// and then names read two at a time as (type, id). Hits are merged by (type, id), sorted
        /// nearest-first, and then either all acted on or only the nearest one, depending on
        /// CanSelectThroughAll.
        /// </summary>
        public void ProcessRecordsInSelectionBuffer(int recordsCount, ref uint[] selectionBuffer, bool isFocusing)
        {
            // When focusing, the previous hover state is cleared first, so only the entities hit
            // by this pass end up focused.
            if (isFocusing)
            {
                if (ActiveState.EditedEntity != null
                    && ActiveState.EditedEntity is IHasInteractiveParts)
                {
                    (ActiveState.EditedEntity as IHasInteractiveParts).UnfocusAllParts();
                }
                this.FocusedEntities.Clear();
            }

            var entitiesToSelect = new Dictionary<Tuple<SelectionEntityType, int>, double>();
            uint bufferIndex = 0;

            for (int i = 0; i < recordsCount; ++i)
            {
                // Example record: [2, 10, 20, 1, 7] has count 2, depths 10 and 20, and one name
                // pair with type value 1 and id 7. The count is the number of name words, and each
                // entity uses two of them.
                uint contentCount = selectionBuffer[bufferIndex++];
                // An empty record still has two depth words, which are skipped so the next record
                // starts at the right place.
                if (contentCount == 0)
                {
                    bufferIndex += 2;
                    continue;
                }
                // The larger of the two depths stands for the whole record.
                uint depth1 = selectionBuffer[bufferIndex++];
                uint depth2 = selectionBuffer[bufferIndex++];
                uint maxDepth = Math.Max(depth1, depth2);
                uint contentMaxIndex = bufferIndex + contentCount;

                while (bufferIndex < contentMaxIndex)
                {
                    var type = (int)selectionBuffer[bufferIndex++];
                    int id = (int)selectionBuffer[bufferIndex++];
                    var key = new Tuple<SelectionEntityType, int>((SelectionEntityType)type, id);
                    double maxDepthOfSameObject;
                    // If the same (type, id) appears in several records, its largest depth is
                    // kept. Example: depths 20 and then 35 give 35.
                    bool isSame = entitiesToSelect.TryGetValue(key, out maxDepthOfSameObject);
                    if (isSame)
                    {
                        entitiesToSelect[key] = Math.Max(maxDepthOfSameObject, maxDepth);
                    }
                    else
                    {
                        entitiesToSelect[key] = maxDepth;
                    }
                }
            }

            // The second OrderBy is a stable sort, so hits with equal depth keep ascending type
            // order. Depth is the main key and type only breaks ties.
            var entitiesToSelect_TypeOrdered = entitiesToSelect.OrderBy(i => i.Key.Item1);
            this.entitiesToSelect_DepthOrdered = entitiesToSelect_TypeOrdered.OrderBy(i => i.Value);
            if (this.entitiesToSelect_DepthOrdered.Count() > 0)
            {
                // Through-all acts on every hit from nearest to farthest, stopping once the count
                // passes MaxNumberOfSelectedEntities when a positive limit is set. Otherwise only
                // the nearest hit is used.
                if (CanSelectThroughAll)
                {
                    int numberOfEntitiesSelected = 0;
                    foreach (var entityToSelect in this.entitiesToSelect_DepthOrdered)
                    {
                        this.SelectEntity(entityToSelect.Key.Item1, entityToSelect.Key.Item2, isFocusing);
                        numberOfEntitiesSelected++;
                        if (MaxNumberOfSelectedEntities > 0 && numberOfEntitiesSelected > MaxNumberOfSelectedEntities)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    var entityToSelect = this.entitiesToSelect_DepthOrdered.First();
                    this.SelectEntity(entityToSelect.Key.Item1, entityToSelect.Key.Item2, isFocusing);
                }
            }
            // -1 makes the next FocusNextEntity call start at the first hit. 0 matches the single
            // nearest hit already handled.
            this.indexOfFocusedEntity = CanSelectThroughAll ? -1 : 0;
        }

        /// <summary>
        /// Coarse culling of a bounding box. Each corner goes through the MVP transform and the w
        /// division, and the box is rejected only when all corners lie on the negative side of one
        /// frustum plane. distanceToNearPlane gets the smallest non-negative corner distance to the
        /// plane at index 4, which the code treats as the near plane.
        /// </summary>
        public bool IsBoxInsideFrustum(CcPolygon[] frustumPolygons, CcBoundingBox box, Matrix4d mvpMatrix, out double distanceToNearPlane)
        {
            distanceToNearPlane = 0;
            int nearPlaneIndex = 4;
            int planeIndex = 0;

            // A box without corners counts as outside.
            var corners3d = box.GetCorners();
            if (corners3d == null)
            {
                return false;
            }

            // The plane index is counted by loop position, so the near plane must be the fifth
            // polygon in the array.
            foreach (var plane in frustumPolygons)
            {
                var plane3d = plane.Plane;
                bool isCornerOutsidePlane = true;

                foreach (var corner3d in corners3d)
                {
                    var vector = Vector4d.Transform(new Vector4d(corner3d.X, corner3d.Y, corner3d.Z, 1), mvpMatrix);
                    divideByW(ref vector);
                    var transformed_corner3d = new CcPoint3d(vector.X, vector.Y, vector.Z);

                    double distance = plane3d.DistanceTo(transformed_corner3d);
                    // One corner on the non-negative side is enough to keep the box for this
                    // plane.
                    if (distance >= 0)
                    {
                        isCornerOutsidePlane = false;
                        if (planeIndex == nearPlaneIndex)
                        {
                            if (distanceToNearPlane == 0 || distance < distanceToNearPlane)
                            {
                                distanceToNearPlane = distance;
                            }
                        }
                    }
                }

                // Rejecting on any single plane is what makes this a cheap prefilter. A box that
                // straddles planes with different corners still passes, and the vertex, segment
                // and triangle tests make the final decision.
                if (isCornerOutsidePlane)
                {
                    return false;
                }
                planeIndex++;
            }
            return true;
        }

        /// <summary>
        /// A point is inside only if its transformed position has a non-negative distance to every
        /// frustum plane. The distance to the plane at index 4 is returned. The planes are compared
        /// with points after the MVP transform and w division, so they must be in that same
        /// transformed space.
        /// </summary>
        public static bool IsPointInsideFrustum(CcPolygon[] frustumPolygons, CcPoint3d point, Matrix4d mvpMatrix, out double distanceToNearPlane)
        {
            distanceToNearPlane = 0;
            int nearPlaneIndex = 4;
            int planeIndex = 0;

            var vector = Vector4d.Transform(new Vector4d(point.X, point.Y, point.Z, 1), mvpMatrix);
            divideByW(ref vector);
            point = new CcPoint3d(vector.X, vector.Y, vector.Z);

            foreach (var plane in frustumPolygons)
            {
                // Returns at the first negative plane. If that happens before index 4,
                // distanceToNearPlane is still 0.
                double distance = plane.Plane.DistanceTo(point);
                if (distance < 0)
                {
                    return false;
                }
                if (planeIndex == nearPlaneIndex)
                {
                    distanceToNearPlane = distance;
                }
                planeIndex++;
            }
            return true;
        }
        /// <summary>
        /// Keeps, for each object, the smallest near-plane distance seen so far. Example: 5, then
        /// 3, then 4 are offered, and 3 is kept.
        /// </summary>
        private void addSelectableGeometry(GmObject geometry, double distance, ref Dictionary<GmObject, double> selectableGeometry)
        {
            if (selectableGeometry.ContainsKey(geometry))
            {
                if (selectableGeometry[geometry] > distance)
                {
                    selectableGeometry[geometry] = distance;
                }
            }
            else
            {
                selectableGeometry[geometry] = distance;
            }
        }

        /// <summary>
        /// Collects one visible geometric object into selectableGeometry together with its nearest
        /// distance. Hidden items and hidden layers are skipped. Non-point objects must pass the
        /// bounding-box prefilter. Each type then tests its vertices, and if not all vertices are
        /// inside, also its segments or triangles, so objects that only cross the frustum are still
        /// caught.
        /// </summary>
        private void gatherSelectableGeometry(GmObject geometry, RenderingProperties renderingProperties, CcPolygon[] frustumPolygons, CcSurfaceMesh[] frustumPolygonMeshes,
            ViewportDisplayStyle displayStyle, Matrix4d mvpMatrix, ref Dictionary<GmObject, double> selectableGeometry)
        {
            if (!renderingProperties.IsItemVisible || !renderingProperties.IsLayerVisible)
            {
                return;
            }

            double distance;
            var bbox = geometry.CcGeometry.BoundingBox;
            // Points skip the box test and are tested exactly below. The distance from the box
            // test is not used.
            if (!(geometry is GmPoint) && !IsBoxInsideFrustum(frustumPolygons, bbox, mvpMatrix, out distance))
            {
                return;
            }

            // Index 4 is the near polygon, the same convention as in the frustum tests.
            var frustumNearPolygon = frustumPolygons[4];

            #region Points
            // A point is recorded only when its own location is inside the frustum. Points never
            // use the edge or triangle tests.
            var pointOriginal = geometry as GmPoint;
            if (pointOriginal != null)
            {
                double vzdialenostPoint;
                if (SelectionManager.IsPointInsideFrustum(frustumPolygons, pointOriginal.Location, mvpMatrix, out vzdialenostPoint))
                {
                    addSelectableGeometry(pointOriginal, vzdialenostPoint, ref selectableGeometry);
                }
                return;
            }
            #endregion Points

            #region Curves

            var curve = geometry as GmCurve;
            if (curve != null)
            {
                // Returns how many vertices lie inside the frustum. The edge-crossing test is
                // needed whenever not all vertices are inside. This includes the case where none
                // are inside, so geometry whose vertices all lie outside while it still passes
                // through the box is gathered.
                int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, curve.CcCurve.CurveMesh.LinesVertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                if (howManyVerticesAreBehind < curve.CcCurve.CurveMesh.LinesVertices.Count)
                {
                    this.gatherSelectableGeometry(geometry, curve.CcCurve.CurveMesh.LineSegments, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                }
                return;
            }

            #endregion Curves

            #region Surfaces

            // Wireframe uses the edge-selection mesh because only edges are drawn. Other styles
            // use the filled triangles. The same pattern repeats for solids and interfaces.
            var surfaceOriginal = geometry as GmSurface;
            if (surfaceOriginal != null)
            {
                if (displayStyle == ViewportDisplayStyle.Wireframe)
                {
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, surfaceOriginal.CcSurface.SurfaceMesh.LinesSelectionVertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < surfaceOriginal.CcSurface.SurfaceMesh.LinesSelectionVertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, surfaceOriginal.CcSurface.SurfaceMesh.LinesSelection, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                else
                {
                    var vertices = surfaceOriginal.CcSurface.SurfaceMesh.TriasVertices;
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, vertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < vertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, surfaceOriginal.CcSurface.SurfaceMesh.Triangles, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                return;
            }

            #endregion Surfaces

            #region Solids

            var solidOriginal = geometry as GmSolid;
            if (solidOriginal != null)
            {
                if (displayStyle == ViewportDisplayStyle.Wireframe)
                {
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, solidOriginal.CcSolid.SolidMesh.LinesSelectionVertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < solidOriginal.CcSolid.SolidMesh.LinesSelectionVertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, solidOriginal.CcSolid.SolidMesh.LinesSelection, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                else
                {
                    var vertices = solidOriginal.CcSolid.SolidMesh.TriasVertices;
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, vertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < vertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, solidOriginal.CcSolid.SolidMesh.Triangles, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                return;
            }


            #endregion Solids

            #region Interfaces2d

            var interface2dOriginal = geometry as GmInterface2d;
            if (interface2dOriginal != null)
            {
                if (displayStyle == ViewportDisplayStyle.Wireframe)
                {
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, interface2dOriginal.CcInterface2d.SurfaceMesh.LinesSelectionVertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < interface2dOriginal.CcInterface2d.SurfaceMesh.LinesSelectionVertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, interface2dOriginal.CcInterface2d.SurfaceMesh.LinesSelection, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                else
                {
                    var vertices = interface2dOriginal.CcInterface2d.SurfaceMesh.TriasVertices;
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, vertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < vertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, interface2dOriginal.CcInterface2d.SurfaceMesh.Triangles, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                return;
            }


            #endregion Interfaces2d

            #region Interfaces3d

            var interface3dOriginal = geometry as GmInterface3d;
            if (interface3dOriginal != null)
            {
                if (displayStyle == ViewportDisplayStyle.Wireframe)
                {
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, interface3dOriginal.CcInterface3d.SolidMesh.LinesSelectionVertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < interface3dOriginal.CcInterface3d.SolidMesh.LinesSelectionVertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, interface3dOriginal.CcInterface3d.SolidMesh.LinesSelection, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                else
                {
                    var vertices = interface3dOriginal.CcInterface3d.SolidMesh.TriasVertices;
                    int howManyVerticesAreBehind = gatherSelectableGeometry(geometry, vertices, frustumPolygons, mvpMatrix, ref selectableGeometry);
                    if (howManyVerticesAreBehind < vertices.Count)
                    {
                        this.gatherSelectableGeometry(geometry, interface3dOriginal.CcInterface3d.SolidMesh.Triangles, frustumPolygonMeshes, frustumNearPolygon, mvpMatrix, ref selectableGeometry);
                    }
                }
                return;
            }


            #endregion Interfaces3d
        }

        /// <summary>
        /// Tests each vertex separately and records the object once per inside vertex.
        /// addSelectableGeometry keeps the minimum distance. The returned count lets the caller
        /// skip the costlier crossing tests when every vertex is inside.
        /// </summary>
        private int gatherSelectableGeometry(GmObject geometry, IEnumerable<CcPoint3d> geometryVertices, CcPolygon[] frustumPolygons, Matrix4d mvpMatrix, ref Dictionary<GmObject, double> selectableGeometry)
        {
            int count = 0;
            foreach (var vert in geometryVertices)
            {
                double distance;
                if (SelectionManager.IsPointInsideFrustum(frustumPolygons, vert, mvpMatrix, out distance))
                {
                    addSelectableGeometry(geometry, distance, ref selectableGeometry);
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Finds segments that pass through the frustum without either end inside it. Each segment
        /// is transformed into the frustum's space and intersected with every frustum face mesh. On
        /// an inside or boundary hit, the first intersection parameter gives the point whose
        /// distance to the near plane is recorded.
        /// </summary>
        private int gatherSelectableGeometry(GmObject geometry, IEnumerable<CcLineSegment> geometrySegments, CcSurfaceMesh[] frustumPolygonMeshes, CcPolygon frustumNearPolygon, Matrix4d mvpMatrix, ref Dictionary<GmObject, double> selectableGeometry)
        {
            int count = 0;
            foreach (var seg in geometrySegments)
            {
                Vector4d transformedPolozkaStart = Vector4d.Transform(new Vector4d(seg.StartPoint.X, seg.StartPoint.Y, seg.StartPoint.Z, 1), mvpMatrix);
                divideByW(ref transformedPolozkaStart);
                var transformedCcSegmentStartPoint = new CcPoint3d(transformedPolozkaStart.X, transformedPolozkaStart.Y, transformedPolozkaStart.Z);
                Vector4d transformedPolozkaEnd = Vector4d.Transform(new Vector4d(seg.EndPoint.X, seg.EndPoint.Y, seg.EndPoint.Z, 1), mvpMatrix);
                divideByW(ref transformedPolozkaEnd);
                var transformedCcSegmentEndPoint = new CcPoint3d(transformedPolozkaEnd.X, transformedPolozkaEnd.Y, transformedPolozkaEnd.Z);

                //prekontrolujeme (pomocou projekcie do pohladu) ci usecka nezasahuje viewport a ak ano, zistime ci pretina nejaku plochu vo frustume.
                var seg2d = new CcLineSegment(transformedCcSegmentStartPoint, transformedCcSegmentEndPoint);
                foreach (var frustumMesh in frustumPolygonMeshes)
                {
                    List<double> paramsOnSeg = null;
                    List<RayIntersectionRelation> ints = null;
                    List<double> paramsOnSeg2 = null;
                    List<double> paramsOnFrustumPoly = null;
                    var relation = frustumMesh.IntersectsLineSegment(seg2d, CcSettings.CoordinateTolerance, out ints, out paramsOnSeg, out paramsOnSeg2, out paramsOnFrustumPoly);
                    if (relation == RayIntersectionRelation.Inside || (relation == RayIntersectionRelation.Boundary))
                    {
                        // An inside or boundary relation can come with no parameters. Such hits
                        // are ignored because they give no point to measure from.
                        if (paramsOnSeg.Count > 0)
                        {
                            var intPointOnSeg2 = seg2d.PointAt(paramsOnSeg.First());
                            var distanceToNearPlane = frustumNearPolygon.Plane.DistanceTo(intPointOnSeg2);
                            addSelectableGeometry(geometry, distanceToNearPlane, ref selectableGeometry);
                            count++;
                        }
                    }
                }
            }
            return count;
        }


        /// <summary>
        /// Perspective divide. Nothing changes when W is already 1 or is near zero, which avoids
        /// dividing by zero. Example: (2, 4, 6, 2) becomes (1, 2, 3).
        /// </summary>
        private static void divideByW(ref Vector4d vector)
        {
            //conversion from homogenous coordinates to cartesian coordinates
            if (vector.W != 1 && !CcMath.IsZero(vector.W))
            {
                vector.X /= vector.W;
                vector.Y /= vector.W;
                vector.Z /= vector.W;
            }
        }
        /// <summary>
        /// Triangle counterpart of the segment test. Each transformed triangle is intersected with
        /// every triangle of every frustum face. The shape of the intersection (point, segment or
        /// polygon) decides which near-plane distance is recorded.
        /// </summary>
        private void gatherSelectableGeometry(GmObject geometry, IEnumerable<CcTriangle> geometryTriangles, CcSurfaceMesh[] frustumPolygonMeshes, CcPolygon frustumNearPolygon, Matrix4d mvpMatrix,
            ref Dictionary<GmObject, double> selectableGeometry)
        {
            foreach (var tri in geometryTriangles)
            {
                Vector4d transformedTri0 = Vector4d.Transform(new Vector4d(tri[0].X, tri[0].Y, tri[0].Z, 1), mvpMatrix);
                divideByW(ref transformedTri0);
                var transformedCcTriangle0 = new CcPoint3d(transformedTri0.X, transformedTri0.Y, transformedTri0.Z);

                Vector4d transformedTri1 = Vector4d.Transform(new Vector4d(tri[1].X, tri[1].Y, tri[1].Z, 1), mvpMatrix);
                divideByW(ref transformedTri1);
                var transformedCcTriangle1 = new CcPoint3d(transformedTri1.X, transformedTri1.Y, transformedTri1.Z);

                Vector4d transformedTri2 = Vector4d.Transform(new Vector4d(tri[2].X, tri[2].Y, tri[2].Z, 1), mvpMatrix);
                divideByW(ref transformedTri2);
                var transformedCcTriangle2 = new CcPoint3d(transformedTri2.X, transformedTri2.Y, transformedTri2.Z);

                //prekontrolujeme (pomocou trojuholnikov do pohladu) ci trojuholnik nezasahuje viewport a ak ano, zistime ci pretina nejaku plochu vo frustume.
                var tri2d = new CcTriangle(transformedCcTriangle0, transformedCcTriangle1, transformedCcTriangle2, 0, 1, 2);
                foreach (var frustumMesh in frustumPolygonMeshes)
                {
                    foreach (var tri3dInFrustumMesh in frustumMesh.Triangles)
                    {
                        CcPoint3d? intPointOnTri = null;
                        CcLineSegment? intSegOnTri = null;
                        CcPolygon intPolyOnTri = null;
                        // At most one of the three outputs is used, checked in the order point,
                        // segment, polygon.
                        if (CcIntersection.TriangleTriangle(tri2d, tri3dInFrustumMesh, CcSettings.CoordinateTolerance, out intPointOnTri, out intSegOnTri, out intPolyOnTri))
                        {
                            if (intPointOnTri != null)
                            {
                                var distanceToNearPlane = frustumNearPolygon.Plane.DistanceTo((CcPoint3d)intPointOnTri);
                                addSelectableGeometry(geometry, distanceToNearPlane, ref selectableGeometry);
                            }
                            else if (intSegOnTri != null)
                            {
                                // For a segment intersection, the closer of its two endpoints
                                // counts.
                                var distanceToNearPlane0 = frustumNearPolygon.Plane.DistanceTo((intSegOnTri?.StartPoint).Value);
                                var distanceToNearPlane1 = frustumNearPolygon.Plane.DistanceTo((intSegOnTri?.EndPoint).Value);
                                var minDistanceToNearPlane = Math.Min(distanceToNearPlane0, distanceToNearPlane1);
                                addSelectableGeometry(geometry, minDistanceToNearPlane, ref selectableGeometry);
                            }
                            else if (intPolyOnTri != null)
                            {
                                // For a polygon intersection, the smallest distance among the
                                // vertices the loop visits is recorded. The loop stops before the
                                // polygon's last entry.
                                double minDistanceToNearPlane = double.MaxValue;
                                for (int i = 0; i < intPolyOnTri.Count - 1; i++)
                                {
                                    var currenDistanceToNearPlane = frustumNearPolygon.Plane.DistanceTo(intPolyOnTri[i]);
                                    if (currenDistanceToNearPlane < minDistanceToNearPlane)
                                    {
                                        minDistanceToNearPlane = currenDistanceToNearPlane;
                                    }
                                }
                                addSelectableGeometry(geometry, minDistanceToNearPlane, ref selectableGeometry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Box or frustum selection against scene geometry. It builds the camera frustum as
        /// polygons and as triangle meshes, gathers every visible object of the allowed types that
        /// the frustum reaches, and orders them by near-plane distance with a small bias per type.
        /// It then focuses or selects them, following the same through-all and nearest-only rules
        /// as ProcessRecordsInSelectionBuffer.
        /// </summary>
        public void CullByFrustumBox(bool isFocusing, PreProcessScene scene)
        {
            var frustumPolygons = CcProjectionMatrix.CreateFrustumBox(scene.Camera.MVPMatrix, scene.Camera.Viewport, scene.Camera.NearLimit, scene.Camera.FarLimit);
            // Triangle meshes of the frustum faces are built once here and reused by every segment
            // and triangle intersection test.
            var frustumMeshes = frustumPolygons.Select(p => p.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles)).ToArray();
            Dictionary<GmObject, double> selectableGeometry = new Dictionary<GmObject, double>();
            var frustumNearPlane = frustumPolygons[4];

            // The previous hover state is cleared before new focus is applied, as in
            // ProcessRecordsInSelectionBuffer.
            if (isFocusing)
            {
                if (ActiveState.EditedEntity != null && ActiveState.EditedEntity is IHasInteractiveParts)
                {
                    (ActiveState.EditedEntity as IHasInteractiveParts).UnfocusAllParts();
                }
                this.FocusedEntities.Clear();
            }

            #region Gather selectable geometry
            // A type is gathered only when it is both in the selection mask and shown in the
            // scene.
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Points)
                && scene.Settings.ShowPoints)
            {
                // Iterating over a copy keeps the enumeration valid if the scene's dictionary
                // changes while entities are processed.
                var pointsCopy = new Dictionary<GmPoint, RenderingProperties>(scene.RenderingObject.Points);
                foreach (var pair in pointsCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Curves)
                && scene.Settings.ShowCurves)
            {
                var curvesCopy = new Dictionary<GmCurve, RenderingProperties>(scene.RenderingObject.Curves);
                foreach (var pair in curvesCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces)
                && scene.Settings.ShowSurfaces)
            {
                var surfacesCopy = new Dictionary<GmSurface, RenderingProperties>(scene.RenderingObject.Surfaces);
                foreach (var pair in surfacesCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Solids)
                && scene.Settings.ShowSolids)
            {
                var solidsCopy = new Dictionary<GmSolid, RenderingProperties>(scene.RenderingObject.Solids);
                foreach (var pair in solidsCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces2d)
                && scene.Settings.ShowInterfaces2d)
            {
                var interface2dCopy = new Dictionary<GmInterface2d, RenderingProperties>(scene.RenderingObject.Interfaces2d);
                foreach (var pair in interface2dCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces3d)
                && scene.Settings.ShowInterfaces3d)
            {
                var interface3dCopy = new Dictionary<GmInterface3d, RenderingProperties>(scene.RenderingObject.Interfaces3d);
                foreach (var pair in interface3dCopy)
                {
                    this.gatherSelectableGeometry(pair.Key, pair.Value, frustumPolygons, frustumMeshes, scene.Settings.DisplayStyle, scene.Camera.MVPMatrix, ref selectableGeometry);
                }
            }
            #endregion Gather selectable geometry

            #region Gather selectable control points
            // Control-point modes act on points directly and return early. The geometry gathered
            // above is discarded, entitiesToSelect_DepthOrdered and the focus index are left
            // unchanged, and curve control points take priority over surface ones.
            if (this.SelectionEntityType.HasFlag(SelectionEntityType.NurbsCurveControlPoints))
            {
                var editedEntity = ActiveState.EditedEntity as GmNurbsCurve;
                if (editedEntity != null)
                {
                    foreach (var controlPoint in editedEntity.ControlPoints)
                    {
                        double zero_vzdialenostNaNearPlane;
                        if (SelectionManager.IsPointInsideFrustum(frustumPolygons, controlPoint.ControlPoint.Location, scene.Camera.MVPMatrix, out zero_vzdialenostNaNearPlane))
                        {
                            this.SelectEntity(SelectionEntityType.NurbsCurveControlPoints, controlPoint.Id, isFocusing);
                        }
                    }
                }
                return;
            }
            else if (this.SelectionEntityType.HasFlag(SelectionEntityType.NurbsSurfaceControlPoints))
            {
                var editedEntity = ActiveState.EditedEntity as GmNurbsSurface;
                if (editedEntity != null)
                {
                    foreach (var controlPoint in editedEntity.ControlPoints)
                    {
                        double zero_vzdialenostNaNearPlane;
                        if (SelectionManager.IsPointInsideFrustum(frustumPolygons, controlPoint.ControlPoint.Location, scene.Camera.MVPMatrix, out zero_vzdialenostNaNearPlane))
                        {
                            this.SelectEntity(SelectionEntityType.NurbsSurfaceControlPoints, controlPoint.Id, isFocusing);
                        }
                    }
                }
                return;
            }
            #endregion Gather selectable control points

            // Keys are unique here because selectableGeometry already holds one entry per object.
            if (selectableGeometry.Count > 0)
            {
                var entitiesToSelect = new Dictionary<Tuple<SelectionEntityType, int>, double>();
                foreach (var pair in selectableGeometry)
                {
                    int id = pair.Key.Id;
                    SelectionEntityType type = MapToSelectionEntityType(pair.Key.GmObjectType);
                    double distanceToNearPlane = pair.Value;

                    // The bias puts types in a fixed order when distances are equal or nearly
                    // equal: points 0, curves one shift, surfaces two, and solids and interfaces
                    // three. Example: if the tolerance were 1e-6, the shift would be 1e-4, so a
                    // curve and a surface both at 0.5 become 0.5001 and 0.5002, and the curve
                    // comes first.
                    var epsilonShift = 100 * CcSettings.CoordinateTolerance; //indexy by mali byt ordered v poradi, v ktorom boli pridane do viewportu. Objekty musime zoradit podla typu aby typy s vacsou storonou tolerancie neprepisali typy s mensou tolerancou.
                    if (pair.Key is GmCurve)
                    {
                        distanceToNearPlane += epsilonShift;
                    }
                    else if (pair.Key is GmSurface)
                    {
                        distanceToNearPlane += 2 * epsilonShift;
                    }
                    else if (pair.Key is GmSolid || pair.Key is GmInterface2d || pair.Key is GmInterface3d)
                    {
                        distanceToNearPlane += 3 * epsilonShift;
                    }
                    entitiesToSelect[new Tuple<SelectionEntityType, int>(type, id)] = distanceToNearPlane;
                }
                // A single sort by biased distance is enough, because the per-type bias already
                // separates the types.
                this.entitiesToSelect_DepthOrdered = entitiesToSelect.OrderBy(i => i.Value);
                if (this.CanSelectThroughAll)
                {
                    int numberOfEntitiesSelected = 0;
                    foreach (var entityToSelect in this.entitiesToSelect_DepthOrdered)
                    {
                        this.SelectEntity(entityToSelect.Key.Item1, entityToSelect.Key.Item2, isFocusing);
                        numberOfEntitiesSelected++;
                        if (MaxNumberOfSelectedEntities > 0 && numberOfEntitiesSelected > MaxNumberOfSelectedEntities)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    var entityToSelect = this.entitiesToSelect_DepthOrdered.First();
                    this.SelectEntity(entityToSelect.Key.Item1, entityToSelect.Key.Item2, isFocusing);
                }
            }
            else
            {
                // With no hits, cycling is turned off so that stale results from an earlier pass
                // cannot be focused.
                this.entitiesToSelect_DepthOrdered = null;
            }
            // Same index reset as ProcessRecordsInSelectionBuffer, so Next and Previous work the
            // same way after either path.
            this.indexOfFocusedEntity = CanSelectThroughAll ? -1 : 0;
        }
        #endregion SelectOrFocus

        #region Select accordingly to colors in backbuffer
        /// <summary>
        /// Color picking. It reads back the rectangle between the two click points from a buffer
        /// rendered with GetColorFromId colors and decodes every pixel that is not background into
        /// (type, id). A drag selects every entity with enough pixels. A click selects the entity
        /// whose pixel is nearest the middle of the read rectangle.
        /// </summary>
        public void ProcessColorsInRenderBuffer(System.Windows.Media.Color backgroundColor, bool isFocusing)
        {
            GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);

            int[] viewport = new int[4];
            // viewport[3] is the viewport height, which is used to flip mouse y into OpenGL's
            // bottom-up rows.
            GL.GetInteger(GetPName.Viewport, viewport);
            //reading started from the bottom left corner
            int startX = Math.Min(PointClick1.X, PointClick2.X);
            // Example: viewport height 600 and clicks at y 100 and 140 give rows 500 and 460, so
            // reading starts at 460.
            int startY = Math.Min(viewport[3] - PointClick1.Y, viewport[3] - PointClick2.Y);
            // The rectangle is at least SelectionSizeUnderCursor on each side. For a plain click
            // both points match, so it extends from the click to the right and upward on screen.
            int width = Math.Max(Math.Abs(PointClick1.X - PointClick2.X), ProjectSettings.Instance.SelectionSizeUnderCursor);
            int height = Math.Max(Math.Abs(PointClick1.Y - PointClick2.Y), ProjectSettings.Instance.SelectionSizeUnderCursor);
            // Four bytes per pixel, matching the RGBA and unsigned-byte format requested from
            // ReadPixels.
            byte[] pixels = new byte[4 * width * height];
            GL.ReadPixels(startX, startY, width, height, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            byte R, G, B, A;
            var colorPositions = new List<Tuple<int, SelectionEntityType, int>>();
            // Pixels come in row order from the bottom row. item is the pixel index, later split
            // into row and column.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                int item = i / 4; //index of 4 bytes of one rgba pixel
                R = pixels[i];
                G = pixels[i + 1];
                B = pixels[i + 2];
                A = pixels[i + 3];
                // Background must match on all four channels. Any other color is treated as an
                // encoded entity.
                if (R == backgroundColor.R && G == backgroundColor.G && B == backgroundColor.B && A == backgroundColor.A)
                {
                    continue;
                }
                SelectionEntityType entityType;
                int id;
                getIdAndTypeFromColor(R, G, B, A, out entityType, out id);
                if ((entityType & SelectionEntityType) != 0) //ostatne entity sa nemaju vyberat
                {
                    colorPositions.Add(new Tuple<int, SelectionEntityType, int>(item, entityType, id));
                }
            }
            // No picked pixels leave the current selection and the focus list as they are.
            if (colorPositions.Count == 0)
            {
                return;
            }
            // A dragged box selects every (type, id) that covers more than
            // SelectionSizeUnderCursor pixels, which ignores entities that only graze the box.
            // Example: size 5; an entity with 6 pixels is picked and one with 5 is not.
            if (this.IsMouseDragging)
            {
                var selectedEntitiesCount = new Dictionary<(SelectionEntityType, int), int>();
                foreach (var cP in colorPositions)
                {
                    if (!selectedEntitiesCount.ContainsKey((cP.Item2, cP.Item3)))
                    {
                        selectedEntitiesCount[(cP.Item2, cP.Item3)] = 1;
                    }
                    else
                    {
                        selectedEntitiesCount[(cP.Item2, cP.Item3)]++;
                    }
                }
                var selSize = ProjectSettings.Instance.SelectionSizeUnderCursor;
                foreach (var ec in selectedEntitiesCount)
                {
                    if (ec.Value > selSize)
                    {
                        this.SelectEntity(ec.Key.Item1, ec.Key.Item2, isFocusing);
                    }
                }
            }
            else
            {
                int width1, width2, height1, height2; //nasiel by sa jedna strednya pointa, ale by nemusela byt uplne stredovou pointou, ak ma byt jej width alebo height parny pocet
                // Gets one middle index per axis when the side length is odd and two when it is
                // even.
                findMiddleIndicesOfArray(width, height, out width1, out width2, out height1, out height2);
                //vyberu sa entity, ktore su najblizsie pri middlepointe pointOfClick, alebo alespon sa pokusi.
                int minimalIndexShiftFromMiddle = int.MaxValue;
                // Nearness is the Manhattan distance to the closest middle row and middle column.
                // Because the comparison is strict, the first pixel found wins a tie.
                Tuple<int, SelectionEntityType, int> colorPositionOfMinimalItem = null;
                for (int i = 0; i < colorPositions.Count; i++)
                {
                    var colorPosition = colorPositions[i];
                    int indexPosition = colorPosition.Item1;
                    // Row and column come from the pixel index and the read width. Rows count from
                    // the bottom of the rectangle.
                    int indexHeight = indexPosition / width;
                    int indexWidth = indexPosition % width;

                    int currentHeightShift = Math.Min(Math.Abs(indexHeight - height1), Math.Abs(indexHeight - height2));
                    int currentWidthShift = Math.Min(Math.Abs(indexWidth - width1), Math.Abs(indexWidth - width2));
                    int currentIndexShift = currentHeightShift + currentWidthShift;
                    if (currentIndexShift < minimalIndexShiftFromMiddle)
                    {
                        colorPositionOfMinimalItem = colorPosition;
                        minimalIndexShiftFromMiddle = currentIndexShift;
                    }
                }
                if (colorPositionOfMinimalItem != null)
                {
                    this.SelectEntity(colorPositionOfMinimalItem.Item2, colorPositionOfMinimalItem.Item3, isFocusing);
                }
            }
        }

        /// <summary>
        /// Odd lengths have one middle index and even lengths have the two central ones. Example:
        /// width 5 gives 2 and 2; width 4 gives a middle of 1.5, so 1 and 2.
        /// </summary>
        private void findMiddleIndicesOfArray(int width, int height, out int widthIndex1, out int widthIndex2, out int heightIndex1, out int heightIndex2)
        {
            double middleIndex = (width - 1) / 2.0;
            if (middleIndex != (int)middleIndex)//index is decimal number, not integer
            {
                //neexistuje stredova pixela, ste 2 a oba su najblizsie
                widthIndex1 = (int)(middleIndex);
                widthIndex2 = (int)(middleIndex + 1);
            }
            else
            {
                //existuje 1 stredovy pixel
                widthIndex1 = widthIndex2 = (int)middleIndex;
            }

            // Same rule for the height.
            middleIndex = (height - 1) / 2.0;
            if (middleIndex != (int)middleIndex)//index is decimal number, not integer
            {
                //neexistuje stredova pixela, ste 2 a oba su najblizsie
                heightIndex1 = (int)(middleIndex);
                heightIndex2 = (int)(middleIndex + 1);
            }
            else
            {
                //existuje 1 stredovy pixel
                heightIndex1 = heightIndex2 = (int)middleIndex;
            }
        }

        #endregion Select accordingly to colors in backbuffer
    }
}
