using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Abstract base of every boundary condition and load. It holds the assigned geometry and load
    /// case as object references at run time and as plain ids (_geometryLinkIds, _loadCaseLinkId)
    /// while saving and loading, and Link rebuilds the references from those ids.
    /// </summary>
    [ClassDisplayString("Boundary condition")]
    public abstract class AmCondition : AmObject, ISerializableObject, ILinked, IDrawable, ICreateClone<AmCondition>, ITemplated<AmCondition>, IHasTemplateSubGenerators<AmCondition>
    {
        #region Events
        /// <summary>
        /// These events are static, so one handler sees changes from every condition; the sender is
        /// the condition that changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;
        public static event EventHandler IsVisibleChanged;
        public static event EventHandler IsShownLabelChanged;
        #endregion Events

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AmCondition"/> class.
        /// </summary>
        public AmCondition(ConditionSubject subjectType, ConditionType conditionType) : base(false)
        {
            SubjectType = subjectType;
            ConditionType = conditionType;
            // ConditionType must be set before this line because the automatic name is built from
            // it. For the contact types the name also reads members of the derived class.
            _name = GetAutomaticName();
            SymbolType = GraphicsSymbolType.None;
            _assignedGeometry = new List<GmObject>();

            // copy IsShownLabel status of the last condition
            if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting)
            {
                var lastCondition = DataCenter.Instance.AmConditions.LastOrDefault();
                if (lastCondition != null && lastCondition.IsShownLabel)
                {
                    IsShownLabel = true;
                }
            }

            // SubGenerators must exist before SetDefault runs, since defaults may register
            // sub-generators.
            SubGenerators = new Dictionary<string, TemplateGenerator<AmCondition>>();
            // The unit entries of the defaults follow the project's current units system.
            AmConditionConstants.UpdateUnitsBaseSystems();
            SetDefault();
        }

        /// <summary>
        /// Initializes a new instance of the  <see cref="AmCondition"/> class.
        /// </summary>
        /// <param name="condition">The original condition.</param>
        /// <param name="cloneType">Type of the clone.</param>
        protected AmCondition(AmCondition condition, CloneTypes cloneType) : base(condition, cloneType)
        {
            _isVisible = condition.IsVisible;
            _isFrozen = condition.IsFrozen;
            _isShownLabel = condition.IsShownLabel;
            _isHiglighted = condition.IsHighlighted;
            SymbolType = condition.SymbolType;
            SubjectType = condition.SubjectType;
            ConditionType = condition.ConditionType;
            // Every clone starts with no geometry. Only WithLinks below copies the assignments.
            _assignedGeometry = new List<GmObject>();
            CanAssignOnlyToSelection = condition.CanAssignOnlyToSelection;

            // subgenerators parameters are cloned inside the subgenerator
            SubGenerators = new Dictionary<string, TemplateGenerator<AmCondition>>();
            foreach (var kvp in condition.SubGenerators)
            {
                // Each sub-generator is cloned bound to the new owner, so its parameters no longer
                // refer to the source condition.
                SubGenerators[kvp.Key] = kvp.Value.Clone(this);
            }

            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    // ToList makes a separate list, so changing the clone's assignments leaves the
                    // source unchanged.
                    _assignedGeometry = condition.AssignedGeometry.ToList();
                    _loadCase = condition.LoadCase;
                    UpdateLinkIds();
                    break;
                case CloneTypes.WithLinkIds:
                    // A serializing clone keeps only ids, not references. An empty assignment
                    // gives null, which matches UpdateLinkIds and lets Serialize omit the
                    // attribute.
                    _geometryLinkIds = (condition.AssignedGeometry.Count > 0) ?
                    condition.AssignedGeometry.Select(g => g.Id).ToArray() : null;
                    // Load case id 0 stands for "no load case"; Link then resolves it to null.
                    _loadCaseLinkId = condition.LoadCase != null ? condition.LoadCase.Id : 0;
                    break;
                case CloneTypes.WithoutLinks:
                    // An exporting clone keeps the load case but has no geometry, so its geometry
                    // link ids end up null.
                    _loadCase = condition.LoadCase;
                    UpdateLinkIds();
                    break;
            }
        }
        #endregion Constructor

        #region Abstract members
        /// <summary>
        /// Gets the inp string of this condition.
        /// </summary>
        public abstract string InpString();

        /// <summary>
        /// Creates a clone of this condition.
        /// </summary>
        /// <param name="cloneType">Type of the clone.</param>
        public abstract AmCondition CreateClone(CloneTypes cloneType);
        #endregion Abstract members

        #region Properties

        /// <summary>
        /// Gets the type of the condition.
        /// </summary>
        public ConditionType ConditionType { get; protected set; }

        /// <summary>
        /// Gets the type of the subject.
        /// </summary>
        public ConditionSubject SubjectType { get; protected set; }

        /// <summary>
        /// Graphic symbol representing the symbol in positive direction.
        /// </summary>
        public GraphicsSymbolType SymbolType { get; protected set; }

        /// <summary>
        /// Graphic symbol representing the symbol in negative direction.
        /// Or graphic symbol for moment (which can have positive and negative values, but still be represented by the same model).
        /// </summary>
        public GraphicsSymbolType NegativeSymbolType { get; protected set; }

        /// <summary>
        /// Load case to which this boundary condition is assigned.
        /// </summary>
        public AmLoadCase LoadCase => _loadCase;

        /// <summary>
        /// Determines whether this condition is assigned to at least one geometry
        /// </summary>
        public bool HasAssignedGeometry => _assignedGeometry.Count > 0;

        /// <summary>
        /// Geometries this condition is assigned to.
        /// This list must only contain geometries with the same type as <see cref="SubjectType"/> (e.g. points, curves or surfaces).
        /// </summary>
        public List<GmObject> AssignedGeometry => _assignedGeometry;

        /// <summary>
        /// Return string representing assigned entities.
        /// </summary>
        public string AssignedGeometryText
        {
            get
            {
                if (_assignedGeometry.Count > 0)
                {
                    // Ids are sorted ascending regardless of assignment order, e.g. ids 7 and 3
                    // give a count of 2 followed by 3 and 7.
                    return string.Format("({0}): {1}", _assignedGeometry.Count,
                    _assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
                }

                // Null rather than empty text when nothing is assigned.
                return null;
            }
        }

        /// <summary>
        /// Determines whether graphic symbol is aligned to be shown only in front view.
        /// </summary>
        public virtual bool KeepFrontViewOfSymbol => false;

        /// <summary>
        /// Gets the graphic symbol.
        /// </summary>
        public GraphicsSymbol GraphicsSymbol => GraphicsSymbolsManager.Instance.GetSymbol(SymbolType);

        /// <summary>
        /// Gets the negative graphics symbol, e.g. auxiliary symbol for force or moment.
        /// </summary>
        public GraphicsSymbol NegativeGraphicsSymbol => GraphicsSymbolsManager.Instance.GetSymbol(NegativeSymbolType);

        /// <summary>
        /// Gets all the functions used in this condition.
        /// Since some conditions can use more than one function, this allows getting all of them.
        /// </summary>
        public virtual IEnumerable<AmFunction> AllFunctions => null;

        /// <summary>
        /// Gets the list of generator parameters.
        /// </summary>
        public virtual IEnumerable<GeneratorTemplateParameter<AmCondition>> GeneratorParameters => null;

        /// <summary>
        /// Gets a value indicating whether this condition is scalar (true) or vector (false).
        /// A scalar condition has only its value.
        /// A vector condition has also a direction.
        /// </summary>
        public bool IsScalar => VectorDirections == null || VectorDirections.Count == 0;

        /// <summary>
        /// A list parallel to <see cref="AssignedGeometry"/> of directions for representing vectorial quantities.
        /// </summary>
        public virtual List<CALMENO.GeometryLibrary.CcVector3d> VectorDirections => null;

        /// <summary>
        /// Determines whether the total vector force should be represented with more elementar symbols depending 
        /// on how many entities is the BC assigned and what is the outer normal direction (like e.g. temperature).
        /// </summary>
        public virtual bool RepresentVectorDirectionWithMoreSymbols => false;

        /// <summary>
        /// Represents if BC is defined in LCS.
        /// </summary>
        public virtual bool IsInLCS
        {
            get
            {
                // Only conditions implementing IBcHasLocalLCS can be in a local coordinate system,
                // and only when that system is actually set.
                var condition = this as IBcHasLocalLCS;
                if (condition != null && condition.HasLocalCS())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// When false (by default), the condition can also be assigned to other not yet selected entities.
        /// </summary>
        public bool CanAssignOnlyToSelection { get; set; }

        /// <summary>
        /// Gets the BC string to be exported to the solver, for the non-generated BCs.
        /// </summary>
        public virtual string BaseParameters => string.Empty;

        public bool IsMine { get; } = false;

        /// <summary>
        /// Gets the prototype.
        /// </summary>
        public virtual string Prototype => null;
        #endregion Properties

        #region HitTester Properties
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AmObject"/> is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // SetProperty returns true only on a real change, so the event and the geometry
                // highlighting run once per change, not on every assignment.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                    // Selecting a condition highlights all its geometry; deselecting clears it.
                    // Focus drives the same geometry highlight flag.
                    foreach (var geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public override bool IsValid => base.IsValid && AssignedGeometry.All(g => g.IsValid);

        public bool IsUsed => AssignedGeometry != null;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is focused; otherwise, <c>false</c>.
        /// </value>
        public bool IsFocused
        {
            get => _isFocused;
            private set
            {
                if (SetProperty(ref _isFocused, value))
                {
                    foreach (var geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is higlighted.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is higlighted; otherwise, <c>false</c>.
        /// </value>
        public bool IsHighlighted
        {
            get => _isHiglighted;
            set => SetProperty(ref _isHiglighted, value);
        }

        /// <summary>
        /// Gets as IDrawable.
        /// </summary>
        public IDrawable AsIDrawable => this;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is shown label.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is shown label; otherwise, <c>false</c>.
        /// </value>
        public bool IsShownLabel
        {
            get => _isShownLabel;
            set
            {
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is layer visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is layer visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsLayerVisible => true;
        #endregion HitTester Properties

        #region Fields
        private AmLoadCase _loadCase;

        private List<GmObject> _assignedGeometry;

        /// <summary>
        /// Holds a backup of certain drawing states while running a stress analysis session.
        /// Those states will be later restored to what they were previous to running the stress session.
        /// </summary>
        protected bool _savedIsVisible;
        protected bool _savedIsFrozen;
        protected bool _savedIsFocused;
        protected bool _savedIsHighlighted;
        protected bool _savedIsShownLabel;

        private bool _isVisible = true;
        private bool _isFocused;
        private bool _isHiglighted;
        private bool _isShownLabel;

        private int[] _geometryLinkIds;
        private int _loadCaseLinkId;

        #endregion Fields

        #region Methods
        #region Public methods

        /// <summary>
        /// Sets the frozen.
        /// </summary>
        public bool SetFrozen(bool freezingStatus)
        {
            // The Set* helpers return whether the state actually changed, comparing the field
            // before and after the property setter.
            bool oldFrozenState = _isFrozen;
            IsFrozen = freezingStatus;
            return oldFrozenState != _isFrozen;
        }

        /// <summary>
        /// Freezes this instance.
        /// </summary>
        /// <returns>True if the freeze status has changed</returns>
        public bool Freeze() => SetFrozen(true);

        /// <summary>
        /// Unfreezes this instance.
        /// </summary>
        /// <returns>True if the freeze status has changed</returns>
        public bool Unfreeze() => SetFrozen(false);

        /// <summary>
        /// Sets the visible.
        /// </summary>
        public bool SetVisible(bool visibilityStatus)
        {
            bool oldVisibilityState = _isVisible;
            IsVisible = visibilityStatus;
            return oldVisibilityState != _isVisible;
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        /// <returns>True if the visibility status has changed</returns>
        public bool Show() => SetVisible(true);

        /// <summary>
        /// Hides this instance.
        /// </summary>
        /// <returns>True if the visibility status has changed</returns>
        public bool Hide() => SetVisible(false);

        /// <summary>
        /// Sets the focus.
        /// </summary>
        public bool SetFocused(bool focusStatus)
        {
            bool oldFocusState = _isFocused;
            IsFocused = focusStatus;
            return oldFocusState != _isFocused;
        }

        /// <summary>
        /// Focuses this instance.
        /// </summary>
        /// <returns>True if the focus status has changed</returns>
        public bool Focus() => SetFocused(true);

        /// <summary>
        /// Unfocuses this instance.
        /// </summary>
        /// <returns>True if the focus status has changed</returns>
        public bool Unfocus() => SetFocused(false);

        /// <summary>
        /// Highlights this instance.
        /// </summary>
        /// <returns></returns>
        public bool Highlight() => SetHighlighted(true);

        /// <summary>
        /// Unhighlights this instance.
        /// </summary>
        /// <returns></returns>
        public bool Unhighlight() => SetHighlighted(false);

        /// <summary>
        /// Sets the highlight status.
        /// </summary>
        public bool SetHighlighted(bool highlightStatus)
        {
            var oldHighlightStatus = _isHiglighted;
            IsHighlighted = highlightStatus;
            return oldHighlightStatus != _isHiglighted;
        }

        /// <summary>
        /// Shows the label.
        /// </summary>
        /// <returns></returns>
        public bool ShowLabel() => SetShownLabel(true);

        /// <summary>
        /// Hides the label.
        /// </summary>
        /// <returns></returns>
        public bool HideLabel() => SetShownLabel(false);

        /// <summary>
        /// Sets the shown label.
        /// </summary>
        public bool SetShownLabel(bool showLabelStatus)
        {
            var oldShowLabelStatus = _isShownLabel;
            IsShownLabel = showLabelStatus;
            return oldShowLabelStatus != _isShownLabel;
        }

        /// <summary>
        /// Writes to inp model file a legend.
        /// </summary>
        /// <returns>inp legend</returns>
        public virtual string InpStringBeforeLC() => string.Empty;

        /// <summary>
        /// Adds a layer - used for labels in plot.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public virtual void AddLayer(string parameter)
        {
        }
        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Clearly define the action of setting some properties when a property is modified.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmConditionConstants.CommonRules);
        }

        /// <summary>
        /// Sets well formatted labels.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["IsUsed"] = General.IsUsed;
        }

        /// <summary>
        /// Writes a header comment line of the condition with its assigned geometries to the inp string.
        /// </summary>
        protected void InpStringHeader(ConditionType conditionType, StringBuilder sb)
        {
            // Writes nothing for a condition without geometry. The geometry type word comes from
            // the first assigned geometry only.
            if (AssignedGeometry.Count == 0)
            {
                return;
            }

            var firstGmObject = AssignedGeometry[0];
            var idList = new List<string>();
            foreach (var geometry in AssignedGeometry.OrderBy(g => g.Id))
            {
                if (string.IsNullOrEmpty(geometry.Name))
                {
                    idList.Add(geometry.Id.ToString());
                }
                else
                {
                    // A named geometry is written with its name in quotes, e.g. id 5 named A gives
                    // 5 ("A"); an unnamed one gives just 5.
                    idList.Add($"{geometry.Id} (\"{geometry.Name}\")");
                }
            }
            string idString = idList.ToArray().ToStringSeparatedByComma();
            sb.FormatAppendLine("\n   // Condition \"{0}\", type: {1}, geometry: {2} (id: {3})", Name, conditionType, firstGmObject.GmObjectType.ToString().ToLower(), idString);
        }

        /// <summary>
        /// Method to be unified so that only condition ConstraintsCondition overrides it
        /// Writes to inp model file, an error message to be added to beginning of each string to write.
        /// Since user can see this string also in the script support function, they should not see any id or inp format strings in it.
        /// </summary>
        public void InpStringMissingElType(GmObject geometry, StringBuilder sb, bool strictlyOnEntity = false)
        {
            // The log message goes through RegularMessages, while the inp text gets a comment
            // line, so the solver input still carries a marker.
            RegularMessages.MissingElementTypeInCondition(Name, Id, geometry.GmObjectType.GetName().ToLower(), geometry.Id, strictlyOnEntity);
            sb.FormatInvariantAppendLine("   // Warning!: Missing element type ({0} id: {1}), see the log for more information", geometry.GmObjectType.ToString().ToLower(), geometry.Id);
        }

        /// <summary>
        /// Method to be unified so that only condition ConstraintsCondition overrides it
        /// Writes to inp model file, an error message to be added to beginning of each string to write.
        /// Since user can see this string also in the script support function, they should not see any id or inp format strings in it.
        /// </summary>
        protected void InpStringMissingElType(GmObject geometry, StringBuilder sb, ConditionType conditionType)
        {
            RegularMessages.MissingElementTypeInCondition(Name, Id, conditionType.GetName().ToLower());
            sb.FormatInvariantAppendLine("   // Warning!: Missing element type ({0} id: {1}), see the log for more information", geometry.GmObjectType.ToString().ToLower(), geometry.Id);
        }

        /// <summary>
        /// Gets geometry with element type.
        /// </summary>
        /// <param name="geometry">Geometry.</param>
        /// <returns>geometry</returns>
        protected internal GmObject GetGeometryWithElType(GmObject geometry)
        {
            // A master geometry of a slave/master mesh definition is returned as it is, even if it
            // has no element type itself.
            if (geometry.FEMeshAdvancedParams?.SlaveMasterDef == FEMeshSlaveMasterDefinition.Master)
            {
                return geometry;
            }

            // Geometry whose mesh is fixed to another geometry is searched through that target
            // instead.
            if (geometry.FixedToGeometryMesh != null)
            {
                geometry = geometry.FixedToGeometryMesh;
            }

            GmObject geometryWithElType = null;

            // A point looks upward in this order: parent simple curves, their surfaces, then their
            // solids. The first level that has any element type wins. The result stays null when
            // no level has one. A solid with an element type is its own geometry with element type.
            if (geometry is GmPoint)
            {
                var usingSimpleCurveList = (geometry as GmPoint).ParentCurves.OfType<GmSimpleCurve>();
                if (usingSimpleCurveList.Any(s => s.ElementType != null))
                {
                    geometryWithElType = usingSimpleCurveList.FirstOrDefault(s => s.ElementType != null);
                }
                else if (usingSimpleCurveList.Any(s => s.ParentSurfaces.Any(m => m.ElementType != null)))
                {
                    geometryWithElType = usingSimpleCurveList.SelectMany(s => s.ParentSurfaces).FirstOrDefault(m => m.ElementType != null);
                }
                else if (usingSimpleCurveList.Any(s => s.ParentSurfaces.Any(m => m.ParentSolids.Any(n => n.ElementType != null))))
                {
                    geometryWithElType = usingSimpleCurveList.SelectMany(s => s.ParentSurfaces).SelectMany(m => m.ParentSolids).FirstOrDefault(n => n.ElementType != null);
                }
            }
            else if (geometry is GmSimpleCurve simpleCurve)
            {
                if (simpleCurve.ElementType != null)
                {
                    geometryWithElType = simpleCurve;
                }
                else if (simpleCurve.ParentSurfaces.Any(s => s.ElementType != null))
                {
                    geometryWithElType = simpleCurve.ParentSurfaces.FirstOrDefault(s => s.ElementType != null);
                }
                else if (simpleCurve.ParentSurfaces.Any(s => s.ParentSolids.Any(m => m.ElementType != null)))
                {
                    geometryWithElType = simpleCurve.ParentSurfaces.SelectMany(s => s.ParentSolids).FirstOrDefault(m => m.ElementType != null);
                }
            }
            else if (geometry is GmSurface)
            {
                var surface = geometry as GmSurface;
                if (surface.ElementType != null)
                {
                    geometryWithElType = surface;
                }
                else if (surface.ParentSolids.Any(s => s.ElementType != null))
                {
                    geometryWithElType = surface.ParentSolids.FirstOrDefault(s => s.ElementType != null);
                }
            }
            else if (geometry is GmSolid && geometry.ElementType != null)
            {
                geometryWithElType = geometry;
            }

            return geometryWithElType;
        }

        /// <summary>
        /// Gets geometry with element type on higher entity.
        /// </summary>
        /// <param name="geometry">Geometry.</param>
        /// <returns>geometry</returns>
        protected GmObject GetGeometryWithElTypeOnHigherEntity(GmObject geometry)
        {
            // Unlike GetGeometryWithElType, the geometry's own element type is ignored; only
            // parent surfaces (for a curve) or parent solids (for a surface) are searched. Points
            // and solids give null.
            GmObject geometryWithElType = null;
            if (geometry is GmCurve)
            {
                var simpleCurve = geometry as GmSimpleCurve;
                if (simpleCurve.ParentSurfaces.Any(s => s.ElementType != null))
                {
                    geometryWithElType = simpleCurve.ParentSurfaces.FirstOrDefault(s => s.ElementType != null);
                }
            }
            else if (geometry is GmSurface)
            {
                var surface = geometry as GmSurface;
                if (surface.ParentSolids.Any(s => s.ElementType != null))
                {
                    geometryWithElType = surface.ParentSolids.FirstOrDefault(s => s.ElementType != null);
                }
            }

            return geometryWithElType;
        }
        #endregion Protected methods

        /// <summary>
        /// Returns generated name based on condition type.
        /// </summary>
        public override string GetAutomaticName()
        {
            // Contact names get " M" for master or "   / S" for slave. GetSuitableName compares
            // against all other conditions' names, excluding this one, so renaming does not clash
            // with itself.
            if (ConditionType == ConditionType.FixedContact)
            {
                string contactNameMaster = (this as AmFixedContact).ContactName != null ? (this as AmFixedContact).ContactName : "Contact#";
                string contactType = ((AmFixedContact)this).TypeOfCondition == BcMasterSlave.Slave ? "   / S" : " M";
                return NamesHelper.GetSuitableName(contactNameMaster + contactType,
                DataCenter.Instance.AmConditions.Where(c => c != this).Select(c => c.Name));
            }
            else if (ConditionType == ConditionType.Fixed1dBeamToSolid)
            {
                string contactName = (this as AmFixed1dBeamToSolid).ContactName != null ? (this as AmFixed1dBeamToSolid).ContactName : "Contact#";
                string contactType = (this as AmFixed1dBeamToSolid).SolidCondition ? " M" : "   / S"; //in CalcServer: slave(isSolidCondition=false) | master (isSolidCondition=true)
                return NamesHelper.GetSuitableName(contactName + contactType,
                DataCenter.Instance.AmConditions.Where(c => c != this).Select(c => c.Name));
            }
            else if (ConditionType == ConditionType.Fixed2dShellToSolid)
            {
                string contactName = (this as AmFixed2dShellToSolid).ContactName != null ? (this as AmFixed2dShellToSolid).ContactName : "Contact#";
                string contactType = (this as AmFixed2dShellToSolid).SolidCondition ? " M" : "   / S"; //in CalcServer: slave(isSolidCondition=false) | master (isSolidCondition=true)
                return NamesHelper.GetSuitableName(contactName + contactType,
                DataCenter.Instance.AmConditions.Where(c => c != this).Select(c => c.Name));
            }
            else
            {
                return NamesHelper.GetSuitableName(ConditionType.GetName(),
                    DataCenter.Instance.AmConditions.Where(c => c != this).Select(c => c.Name));
            }
        }

        /// <summary>
        /// Retrieves element group range of specifed geometry.
        /// </summary>
        /// <returns></returns>
        protected string GetElementGroupRange(GmObject geometry)
        {
            var geometryElementType = geometry.ElementType;
            // This placeholder is returned when the element type's geometry matches none of the
            // branches or the group id is not found; curves use "??" instead.
            string strElementGroup = "?? TO ??";
            int elementGroupId;

            if ((geometryElementType.Geometry is Geometry3D) || (geometryElementType.Geometry is GeometryBeam3D) || (geometryElementType.Geometry is GeometryShell3D))
            {
                if (ElementType.ElementGroupSolidDictionary.TryGetValue(geometry.Id, out elementGroupId))
                {
                    // Solid, 3D beam and 3D shell groups span four ids after the stored base, e.g.
                    // base 10 gives "11 TO 14".
                    strElementGroup = $"{elementGroupId + 1} TO {elementGroupId + 4}";
                }
                else
                {
                    ActiveState.Log.Error($"Error writing {ConditionType} to INP file", $"Writing {ConditionType} ended with an error due to unknown GROUP ID for solid (id={geometry.Id}).");
                }
            }
            else if ((geometryElementType.Geometry is Geometry2D) || (geometryElementType.Geometry is GeometryShell2D))
            {
                if (ElementType.ElementGroupSurfaceDictionary.TryGetValue(geometry.Id, out elementGroupId))
                {
                    // Surface groups span two ids, e.g. base 10 gives "11 TO 12".
                    strElementGroup = $"{elementGroupId + 1} TO {elementGroupId + 2}";
                }
                else
                {
                    ActiveState.Log.Error($"Error writing {ConditionType} to INP file", $"Writing {ConditionType} ended with an error due to unknown GROUP ID for surface (id={geometry.Id}).");
                }
            }
            else if ((geometryElementType.Geometry is GeometryBeam1D) || (geometryElementType.Geometry is GeometryTruss) || (geometryElementType.Geometry is GeometryCable))
            {
                if (ElementType.ElementGroupCurveDictionary.TryGetValue(geometry.Id, out elementGroupId))
                {
                    // A curve occupies a single group, e.g. base 10 gives "11".
                    strElementGroup = $"{elementGroupId + 1}";
                }
                else
                {
                    strElementGroup = "??";
                    ActiveState.Log.Error($"Error writing {ConditionType} to INP file", $"Writing {ConditionType} ended with an error due to unknown GROUP ID for curve (id={geometry.Id}).");
                }
            }

            return strElementGroup;
        }

        /// <summary>
        /// Adds loading to a load case and removes it from previous load case if any.
        /// This method shouldn't be directly called, use CommandSetLoadingCase instead.
        /// </summary>
        /// <param name="loadCase">The load case.</param>
        /// <param name="removeOldCrossLink">if set to <c>true</c> [remove old cross link].</param>
        /// <param name="createNewCrossLink">if set to <c>true</c> this condition will automatically create a cross link using the given loadcase.</param>
        public void SetLoadCase(AmLoadCase loadCase, bool removeOldCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                // An undo snapshot is saved only for a condition that already has an id, i.e. one
                // already stored. A new condition is not snapshotted here.
                if (Id > 0)
                {
                    DataCenter.Instance.AmConditions.Save(this, stamp, true);
                }
            }

            if (removeOldCrossLink && _loadCase != null)
            {
                // The cross-link is removed with its own cross-link flag false, so the load case
                // does not call back into this condition.
                _loadCase.RemoveCondition(this, false, stamp);
            }

            _loadCase = loadCase;

            if (createNewCrossLink && _loadCase != null)
            {
                _loadCase.AddCondition(this, false, stamp);
            }

            this.RaisePropertyChanged("LoadCase", true);
            // The link ids are refreshed after the change, so a later serialization sees the new
            // load case id.
            UpdateLinkIds();
        }

        /// <summary>
        /// Adds geometry
        /// </summary>
        /// <param name="geometry">The geometry to add.</param>
        /// <param name="crossLink">if set to <c>true</c> [cross link].</param>
        /// <param name="stamp">The stamp of the command. If null, command will not be recorded.</param>
        public void AddGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                // The snapshot must be taken before the list changes, so undo restores the prior
                // assignment.
                DataCenter.Instance.AmConditions.Save(this, stamp, true);
            }

            AssignedGeometry.Add(geometry);

            if (crossLink)
            {
                // Passing false stops the geometry from calling AddGeometrySubject back, which
                // would add it twice.
                geometry.AddCondition(this, false, stamp);
            }

            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        /// <summary>
        /// Removes geometry.
        /// </summary>
        /// <param name="geometry">The geometry to remove.</param>
        /// <param name="crossLink">if set to <c>true</c> [cross link].</param>
        /// <param name="stamp">The stamp of the command. If null, command will not be recorded.</param>
        public void RemoveGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmConditions.Save(this, stamp, true);
            }

            AssignedGeometry.Remove(geometry);

            if (crossLink)
            {
                geometry.RemoveCondition(this, false, stamp);
            }

            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        /// <summary>
        /// Removes all geometry subjects.
        /// </summary>
        /// <param name="crossLink">if set to <c>true</c> [cross link].</param>
        /// <param name="stamp">The stamp of the command. If null, command will not be recorded.</param>
        public void RemoveAllGeometrySubjects(bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmConditions.Save(this, stamp, true);
            }
            if (crossLink)
            {
                // Cross-links are removed before Clear, while the list still names the geometries
                // to unlink.
                foreach (var geometry in _assignedGeometry)
                {
                    geometry.RemoveCondition(this, false, stamp);
                }
            }
            _assignedGeometry.Clear();
            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        /// <summary>
        /// A list parallel toe <see cref="AssignedGeometry"/> of directions for representing vectorial quantities.
        /// </summary>
        protected List<CALMENO.GeometryLibrary.CcVector3d> SetupVectorDirections(bool activateX, bool activateY, bool activateZ, double? x = null, double? y = null, double? z = null)
        {
            if (AssignedGeometry.Count == 0)
            {
                // Null with no geometry makes IsScalar report true for that condition.
                return null;
            }

            List<CALMENO.GeometryLibrary.CcVector3d> result = new List<CALMENO.GeometryLibrary.CcVector3d>();

            if (!RepresentVectorDirectionWithMoreSymbols)
            {
                CALMENO.GeometryLibrary.CcVector3d direction = new CALMENO.GeometryLibrary.CcVector3d();
                if (activateX)
                {
                    // In single-symbol mode the given component is used unchanged, defaulting to
                    // 1. The same direction is added once per geometry so the result stays
                    // parallel to AssignedGeometry.
                    direction.X = x.HasValue ? x.Value : 1;
                }

                if (activateY)
                {
                    direction.Y = y.HasValue ? y.Value : 1;
                }

                if (activateZ)
                {
                    direction.Z = z.HasValue ? z.Value : 1;
                }

                foreach (GmObject geometry in AssignedGeometry)
                {
                    result.Add(direction);
                }
            }
            else
            {
                foreach (var geometry in AssignedGeometry)
                {
                    CALMENO.GeometryLibrary.CcVector3d? outerNormal = null;
                    if (geometry is GmPoint)
                    {
                        GmPoint p = geometry as GmPoint;
                        // A HashSet keeps a solid reached through several curves or surfaces from
                        // being counted twice in the centroid.
                        HashSet<GmSolid> solids = new HashSet<GmSolid>();
                        foreach (GmSimpleCurve curve in p.ParentCurves.OfType<GmSimpleCurve>())
                        {
                            foreach (GmSurface surface in curve.ParentSurfaces)
                            {
                                foreach (GmSolid solid in surface.ParentSolids)
                                {
                                    solids.Add(solid);
                                }
                            }
                        }

                        if (solids.Count > 0)
                        {
                            CALMENO.GeometryLibrary.CcPoint3d center = CALMENO.GeometryLibrary.CcPoint3d.Zero;
                            foreach (GmSolid solid in solids)
                            {
                                center += solid.CenterPoint;
                            }

                            // The centre is the mean of the distinct parent solids' centre points,
                            // e.g. solids at (0,0,0) and (2,0,0) give (1,0,0). The vector points
                            // from the geometry toward that centre.
                            center /= solids.Count;
                            outerNormal = center - p.Location;
                        }
                    }
                    else if (geometry is GmSimpleCurve)
                    {
                        GmSimpleCurve curve = geometry as GmSimpleCurve;
                        HashSet<GmSolid> solids = new HashSet<GmSolid>();
                        foreach (GmSurface surface in curve.ParentSurfaces)
                        {
                            foreach (GmSolid solid in surface.ParentSolids)
                            {
                                solids.Add(solid);
                            }
                        }

                        if (solids.Count > 0)
                        {
                            CALMENO.GeometryLibrary.CcPoint3d center = CALMENO.GeometryLibrary.CcPoint3d.Zero;
                            foreach (GmSolid solid in solids)
                            {
                                center += solid.CenterPoint;
                            }

                            center /= solids.Count;
                            outerNormal = center - curve.CenterPoint;
                        }
                    }
                    else if (geometry is GmSurface)
                    {
                        GmSurface surface = geometry as GmSurface;
                        HashSet<GmSolid> solids = new HashSet<GmSolid>();
                        foreach (GmSolid solid in surface.ParentSolids)
                        {
                            solids.Add(solid);
                        }

                        if (solids.Count > 0)
                        {
                            CALMENO.GeometryLibrary.CcPoint3d center = CALMENO.GeometryLibrary.CcPoint3d.Zero;
                            foreach (GmSolid solid in solids)
                            {
                                center += solid.CenterPoint;
                            }

                            center /= solids.Count;
                            outerNormal = center - surface.CenterPoint;
                        }
                    }

                    // In multi-symbol mode each geometry gets its own direction with unit
                    // components of only +1 or -1.
                    CALMENO.GeometryLibrary.CcVector3d direction = CALMENO.GeometryLibrary.CcVector3d.Zero;
                    if (activateX)
                    {
                        if (x.HasValue)
                        {
                            // An explicit value fixes the sign only, e.g. -3.5 gives -1. A value
                            // of 0 also gives -1.
                            direction.X = x.Value > 0 ? 1 : -1;
                        }
                        else
                        {
                            // Without an explicit value the sign follows the vector toward the
                            // solids' centre. Geometry with no parent solid gets +1.
                            direction.X = (outerNormal == null || (outerNormal.Value.X > 0)) ? 1 : -1;
                        }
                    }

                    if (activateY)
                    {
                        if (y.HasValue)
                        {
                            direction.Y = y.Value > 0 ? 1 : -1;
                        }
                        else
                        {
                            direction.Y = (outerNormal == null || (outerNormal.Value.Y > 0)) ? 1 : -1;
                        }
                    }

                    if (activateZ)
                    {
                        if (z.HasValue)
                        {
                            direction.Z = z.Value > 0 ? 1 : -1;
                        }
                        else
                        {
                            direction.Z = (outerNormal == null || (outerNormal.Value.Z > 0)) ? 1 : -1;
                        }
                    }

                    result.Add(direction);
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the state of the drawable object.
        /// </summary>
        public void SaveDrawableState()
        {
            // Snapshot of drawing state taken before a stress analysis session;
            // RestoreDrawableState puts it back through the property setters, so change events
            // fire again.
            _savedIsVisible = IsVisible;
            _savedIsFrozen = IsFrozen;
            _savedIsFocused = IsFocused;
            _savedIsHighlighted = IsHighlighted;
            _savedIsShownLabel = IsShownLabel;
        }

        /// <summary>
        /// Restores the state of the drawable object.
        /// </summary>
        public void RestoreDrawableState()
        {
            IsVisible = _savedIsVisible;
            IsFrozen = _savedIsFrozen;
            IsFocused = _savedIsFocused;
            IsHighlighted = _savedIsHighlighted;
            IsShownLabel = _savedIsShownLabel;
        }
        #endregion Methods

        #region ISerializableObject
        /// <summary>
        /// Serializes the object using the XmlWriter.
        /// Decendent objects should always call base.Serialize first and then add its attributes to
        /// the writer.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // The base attributes are written first; derived classes add theirs after calling this
            // method.
            base.Serialize(writer);
            writer.WriteAttributeString("LoadCase", (LoadCase != null ? LoadCase.Id : 0).ToString());
            writer.WriteAttributeString("SubjectType", SubjectType.ToString());
            if (_assignedGeometry.Count > 0)
            {
                // GeometryIds is omitted when empty, so deserialization leaves the link ids null
                // and Link assigns no geometry.
                writer.WriteAttributeString("GeometryIds", _assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }

            writer.WriteAttributeString("CanAssignOnlyToSelection", CanAssignOnlyToSelection.ToString());
        }

        /// <summary>
        /// Deserializes the object using the provided XElement.
        /// Descendent objects must call base.DeserializeFrom first and then deserialize its own members from the element.
        /// </summary>
        /// <param name="element">The xml element.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            XAttribute loadCaseAttribute = element.Attribute("LoadCase");
            int loadCaseId;
            // A missing or unparsable attribute leaves the previous link id, which Link then
            // resolves.
            if (loadCaseAttribute != null && loadCaseAttribute.Value.TryParse(out loadCaseId))
            {
                _loadCaseLinkId = loadCaseId;
            }

            XAttribute attribute = element.Attribute("GeometryIds");
            int[] geometryIds;
            if (attribute != null && attribute.Value.TryParseArraySeparatedByComma(out geometryIds))
            {
                _geometryLinkIds = geometryIds;
            }

            attribute = element.Attribute("CanAssignOnlyToSelection");
            bool canAssignOnlyToSelection;
            if (attribute != null && attribute.Value.TryParse(out canAssignOnlyToSelection))
            {
                CanAssignOnlyToSelection = canAssignOnlyToSelection;
            }
        }

        /// <summary>
        /// Tries to deserialize element of AmBoundaryCondition.
        /// Before calling AmBoundaryCondition constructor.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="conditionSubject">The subject of condition.</param>
        /// <returns></returns>
        public static bool TryDeserializeConstructorParameters(XElement element, out ConditionSubject conditionSubject)
        {
            // Point is returned as a fallback when SubjectType is missing or invalid; the false
            // return value and the logged message mark the failure.
            conditionSubject = ConditionSubject.Point;
            XAttribute attribute = element.Attribute("SubjectType");
            ConditionSubject value;
            if (attribute != null && attribute.Value.TryParse(out value))
            {
                conditionSubject = value;
                return true;
            }
            else
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("SubjectType", element.Name.LocalName);
            }

            return false;
        }

        /// <summary>
        /// Sets references between loaded dependent objects.
        /// </summary>
        public virtual void Link()
        {
            // Geometry is always rebuilt from the stored ids. If the lookup fails the list stays
            // empty, and entities failing GeometryAssignPredicate are dropped.
            _assignedGeometry = new List<GmObject>();
            if (_geometryLinkIds != null && _geometryLinkIds.Length > 0)
            {
                // The condition being linked is published in ActiveState during the lookup and
                // cleared right after, also when there was nothing to link.
                ActiveState.BoundaryCondition = this;
                switch (SubjectType)
                {
                    // Temperature subjects never get geometry here, even when ids were stored.
                    case ConditionSubject.None:
                        break;

                    case ConditionSubject.Point:
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmPoints, out List<GmPoint> points))
                        {
                            _assignedGeometry = points.Where(p => AmConditionConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                        }
                        break;

                    case ConditionSubject.Curve:
                    // Gap loads are attached to curves, like curve conditions.
                    case ConditionSubject.Reinforcement:
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmCurves, out List<GmCurve> curves))
                        {
                            _assignedGeometry = curves.Where(c => AmConditionConstants.GeometryAssignPredicate(c)).OfType<GmObject>().ToList();
                        }
                        break;

                    case ConditionSubject.Surface:
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces))
                        {
                            _assignedGeometry = surfaces.Where(s => AmConditionConstants.GeometryAssignPredicate(s)).OfType<GmObject>().ToList();
                        }
                        break;

                    case ConditionSubject.Solid:
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmSolids, out List<GmSolid> solids))
                        {
                            _assignedGeometry = solids.Where(s => AmConditionConstants.GeometryAssignPredicate(s)).OfType<GmObject>().ToList();
                        }
                        break;
                }
            }

            ActiveState.BoundaryCondition = null;

            // A face or vertex of a solid is linked before its solid and that solid's element
            // type, so its own link refused a strict condition; linked here after all geometry,
            // the condition gives it back its link.
            foreach (var geometry in _assignedGeometry.Where(g => !g.HasCondition(this)))
                geometry.AddCondition(this, false);

            // An id of 0 or an unknown id leaves the condition without a load case.
            if (FindHelper.TryFindEntity(_loadCaseLinkId, DataCenter.Instance.AmLoadCases, out AmLoadCase loadCase))
            {
                _loadCase = loadCase;
            }
            else
            {
                _loadCase = null;
            }

            // Link parameters of the sub-generators are resolved after geometry and load case, so
            // they can refer to the linked objects.
            foreach (var subGenerator in SubGenerators.Values)
            {
                foreach (var parameter in subGenerator.Parameters.Values.OfType<LinkTemplateParameter<AmCondition>>())
                {
                    parameter.Link();
                }
            }

            this.RaisePropertyChanged(() => AssignedGeometry);
            this.RaisePropertyChanged(() => AssignedGeometryText);
            this.RaisePropertyChanged(() => LoadCase);
        }

        public virtual void UpdateLinkIds()
        {
            // Ids keep assignment order here, unlike the sorted ids written by Serialize.
            _geometryLinkIds = (AssignedGeometry.Count > 0) ?
            AssignedGeometry.Select(g => g.Id).ToArray() : null;
            _loadCaseLinkId = LoadCase != null ? LoadCase.Id : 0;
        }
        #endregion ISerializableObject

        #region Creation

        /// <summary>
        /// Creates a new BoundaryCondition based on the ConditionType.
        /// </summary>
        /// <param name="conditionType">Type of the condition.</param>
        /// <param name="subjectType">Subject type.</param>
        public static AmCondition Create(ConditionType conditionType, ConditionSubject subjectType)
        {
            switch (conditionType)
            {
                case ConditionType.Constraint:    return new AmConstraint(subjectType);
                case ConditionType.RotationConstraint:     return new AmRotationConstraint(subjectType);
                case ConditionType.LoadForce:          return new AmLoadForce(subjectType);
                case ConditionType.LoadForceUniversally: return new AmLoadForceUniversally(subjectType);
                case ConditionType.LoadMoment:         return new AmLoadMoment(subjectType);
                case ConditionType.Displacement:            return new AmDisplacement(subjectType);
                case ConditionType.Rotation:                return new AmRotation(subjectType);
                case ConditionType.Weight:                  return new AmWeight(subjectType);
                case ConditionType.FixedContact:            return new AmFixedContact(subjectType);
                case ConditionType.Fixed1dBeamToSolid:           return new AmFixed1dBeamToSolid(subjectType);
                case ConditionType.Fixed2dShellToSolid:           return new AmFixed2dShellToSolid(subjectType);
                case ConditionType.Temperature:              return new AmTemperature(subjectType);
                case ConditionType.Humidity:              return new AmHumidity(subjectType);
                case ConditionType.InitialTemperature:      return new AmInitialTemperature(subjectType);
                case ConditionType.InitialHumidity:         return new AmInitialHumidity(subjectType);
                case ConditionType.InitialGapLoad:          return new AmInitialGapLoad(subjectType);
                case ConditionType.InitialStrain:           return new AmInitialStrain(subjectType);
                case ConditionType.InitialStress:           return new AmInitialStress(subjectType);
                case ConditionType.Chlorides:               return new AmChlorides(subjectType);
                case ConditionType.Carbonation:             return new AmCarbonation(subjectType);
                case ConditionType.ASR:                     return new AmASR(subjectType);
                case ConditionType.Prestressing:            return new AmPrestressing(subjectType);
                case ConditionType.PrestressingByStrain:    return new AmPrestressingByStrain(subjectType);
                case ConditionType.ForcesForNATM:             return new AmForcesForNATM(subjectType);
                case ConditionType.MomentsForNATM:            return new AmMomentsForNATM(subjectType);
                case ConditionType.LumpedMass:              return new AmLumpedMass(subjectType);
                case ConditionType.Acceleration:            return new AmAcceleration(subjectType);
                case ConditionType.MassAcceleration:        return new AmMassAcceleration(subjectType);
                case ConditionType.Velocity:                return new AmVelocity(subjectType);
                case ConditionType.InitialAcceleration:     return new AmInitialAcceleration(subjectType);
                case ConditionType.InitialVelocity:         return new AmInitialVelocity(subjectType);
                case ConditionType.DirichletTemperature:    return new AmDirichletTemperature(subjectType);
                case ConditionType.DirichletHumidity:       return new AmDirichletHumidity(subjectType);
                case ConditionType.NeumannTemperature:      return new AmNeumannTemperature(subjectType);
                case ConditionType.NeumannHumidity:         return new AmNeumannHumidity(subjectType);
                case ConditionType.MoistureTemperatureBoundary:    return new AmMoistureTemperatureBoundary(subjectType);
                case ConditionType.FireBoundary:            return new AmFireBoundary(subjectType);
                case ConditionType.InternalTemperatureSource:            return new AmInternalTemperatureSource(subjectType);
                case ConditionType.GlobalShellNodes:        return new AmGlobalShellNodes(subjectType);
                case ConditionType.ImportTemperature:       return new AmImportTemperature(subjectType);
                // Unlisted condition types give null, so callers must check the result.
                default:                               return null;
            }
        }
        #endregion Creation

        #region SubGenerators / Parameters
        /// <summary>
        /// Gets the generator name.
        /// </summary>
        public string GeneratorName => Generator == null ? string.Empty : Generator.Name;

        /// <summary>
        /// Gets the generator name as displayed in the table.
        /// </summary>
        public string GeneratorNameInTable => Generator == null ? string.Empty : (Generator.Name + (IsModified ? " - modif." : string.Empty));

        /// <summary>
        /// Gets the generator of this condition.
        /// </summary>
        /// <value>TemplateGenerator.</value>
        public TemplateGenerator<AmCondition> Generator { get; set; }

        /// <summary>
        /// Gets the function generators (a generator might have more than one function generator)
        /// </summary>
        /// <value>The function generators</value>
        public Dictionary<string, TemplateGenerator<AmCondition>> SubGenerators { get; protected set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public Dictionary<string, TemplateParameter<AmCondition>> Parameters { get; private set; }

        /// <summary>
        /// Stores if some sections are visible or not in the RibbonTab corresponding to this object.
        /// </summary>
        public Dictionary<string, RichVisibility> TabSections { get; private set; }

        /// <summary>
        /// Marks if the generated condition was modified.
        /// </summary>
        public bool IsModified { get; set; }

        public void RunSubGenerator(TemplateGenerator<AmCondition> subGenerator)
        {
            // The script reads the object and sub-generator it works on from ActiveState; both are
            // cleared afterwards. The script's result value is not used.
            ActiveState.TemplatedObject = this;
            ActiveState.TemplatedSubgenerator = subGenerator;
            object generateResult;
            ScriptingEngine.Instance.Execute(subGenerator.GenerateScript, false, out generateResult);
            ActiveState.TemplatedObject = null;
            ActiveState.TemplatedSubgenerator = null;
        }
        #endregion SubGenerators / Parameters

    }
}
