/*
 * Backs the dialog that creates or edits an analytic-model selection, passing each property edit
 * straight to the wrapped AmSelection and recording a SelectionEditCommand script in the shared
 * script history. Element types from DataCenter are split into four group arrays when the instance
 * is created. Those arrays drive the grouped list shown to the user, the tri-state "select all"
 * flags, and the OK rule. The flags and SelectedElementTypes keep each other in sync. Changing a
 * flag adds or removes a whole group, and changing the collection recomputes the flags through its
 * CollectionChanged handler, unless the _isInternalChange guard is set.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Localization;
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
  /// <summary>
  /// ViewModel for AmSelection.
  /// </summary>
  public sealed class AmSelectionViewModel : AmViewModel
  {
    /// <summary>
    /// Creates a new selection. If no element types exist, only one selection type is offered,
    /// built from a one-element array holding the enum's default value. Otherwise the type last
    /// chosen in any instance (the static _selectionType) is used again.
    /// </summary>
    public AmSelectionViewModel() : base(false)
    {
      DialogTitle = "New selection";

      if (DataCenter.Instance.ElementTypes.Count == 0)
      {
        Model = new AmSelection(AmSelectionType.NearestNode);
        AvailableSelectionTypes = new AmSelectionType[1].GetLocalized().ToList();
      }
      else
      {
        Model = new AmSelection(_selectionType);
        AvailableSelectionTypes = typeof(AmSelectionType).GetLocalized().ToList();
      }

      // Field initializers have already filled the four group arrays at this point, so the list is
      // built from the element types as they were when this instance was created.
      AvailableElementTypes = GetAvailableElementTypes();
      SelectedElementTypes.CollectionChanged += SelectedElementTypes_CollectionChanged;

      // _activateBETypes starts as null, so this assignment always counts as a change. It runs
      // SetBETypes, which preselects every BE type. The handler is already subscribed, so each add
      // is recorded as a script.
      ActivateBETypes = true;

      SetRules();
      SetLabels();
    }

    /// <summary>
    /// AmSelectionViewModel constructor.
    /// </summary>
    /// <param name="selection">Parent model, the AmSelection.</param>
    public AmSelectionViewModel(AmSelection selection) : base(true)
    {
      Model = selection;
      DialogTitle = $"Edit selection {selection.Id}";
      AvailableSelectionTypes = typeof(AmSelectionType).GetLocalized().ToList();

      AvailableElementTypes = GetAvailableElementTypes();
      SelectedElementTypes.CollectionChanged += SelectedElementTypes_CollectionChanged;

      UpdateCheckBoxes();

      SetRules();
      SetLabels();
      ValidateAll();
    }

    public AmSelection Selection => Model as AmSelection;

    /// <summary>
    /// Name of the selection.
    /// </summary>
    public string Name
    {
      get { return Selection.Name; }
      set
      {
        // An invalid name, as judged by ValidateName against the existing selections, is dropped
        // silently. The model keeps its old name and no script is recorded.
        if (Selection.Name != value)
        {
          if (!ValidateName(value, DataCenter.Instance.AmSelections))
          {
            return;
          }
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.Name), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          Selection.Name = value;

          RaisePropertyChanged(() => Name);
        }
      }
    }

    /// <summary>
    /// Whether to generate the name of the selection automatically.
    /// </summary>
    public bool AutomaticName
    {
      get { return Selection.AutomaticName; }
      set
      {
        if (Selection.AutomaticName != value)
        {
          Selection.AutomaticName = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.AutomaticName), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          // Turning automatic naming on assigns through the Name setter, so the generated name is
          // validated and recorded as its own script after the AutomaticName script.
          if (value)
          {
            Name = Selection.GetAutomaticName();
          }

          RaisePropertyChanged(() => AutomaticName);
        }
      }
    }

    /// <summary>
    /// Description of the selection.
    /// </summary>
    public string Description
    {
      get { return Selection.Description; }
      set
      {
        if (Selection.Description != value)
        {
          Selection.Description = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.Description), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
          
          RaisePropertyChanged(() => Description);
        }
      }
    }

    /// <summary>
    /// Whether SelectionType can be modified or not.
    /// </summary>
    public bool CanChangeSelectionType
    {
      get
      {
        // The type can change while the selection is unsaved (Id 0) or has no geometry assigned to
        // it yet.
        return Model.Id == 0 || Selection.AssignedGeometry.Count == 0;
      }
    }

    /// <summary>
    /// Label for the save button.
    /// </summary>
    public string SaveButtonLabel
    {
      get
      {
        // A new selection saves and then assigns geometry, while an edit only saves.
        if (!EditMode)
        {
          return Messages.SaveAndAssignGeometry;
        }

        return Messages.SaveU;
      }
    }

    /// <summary>
    /// Available selection types.
    /// </summary>
    public List<LocalizedEnumItem> AvailableSelectionTypes { get; private set; }

    /// <summary>
    /// Type of the selection.
    /// </summary>
    public AmSelectionType SelectionType
    {
      get { return Selection.SelectionType; }
      set
      {
        if (Selection.SelectionType != value)
        {
          Selection.SelectionType = value;
          // The value is also stored in the static field, so the next new selection starts with
          // this type.
          _selectionType = value;

          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.SelectionType), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          if (AutomaticName)
          {
            // With automatic naming, a name is made from the type's name that differs from every
            // existing selection name, and it passes through the Name setter.
            Name = NamesHelper.GetSuitableName(Selection.SelectionType.GetName(), DataCenter.Instance.AmSelections.Select(s => s.Name));
          }

          // The visibilities, the subject and the OK command all depend on the type, so each is
          // refreshed. For example, NearestNode hides the element-type list and needs no selected
          // types to enable OK.
          RaisePropertyChanged(() => OnlyInsideVisibility);
          RaisePropertyChanged(() => ElementTypeVisibility);
          RaisePropertyChanged(() => DistanceVisibility);
          RaisePropertyChanged(() => SelectionSubject);
          RaisePropertyChanged(() => SelectionType);
          OKCommand.RaiseCanExecuteChanged();
        }
      }
    }

    /// <summary>
    /// Collection of all the available element types.
    /// </summary>
    public ObservableCollection<ElementType> AvailableElementTypes { get; private set; }

    /// <summary>
    /// User-selected element types.
    /// </summary>
    public ObservableCollection<ElementType> SelectedElementTypes
    {
      get { return Selection.SelectedElementTypes; }
      set
      {
        if (Selection.SelectedElementTypes != value)
        {
          // Replacing the collection keeps the CollectionChanged subscription that the constructor
          // attached to the previous instance.
          Selection.SelectedElementTypes = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.SelectedElementTypes), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          RaisePropertyChanged(() => SelectedElementTypes);
        }
      }
    }

    /// <summary>
    /// Subject of the selection.
    /// </summary>
    public AmSelectionSubject SelectionSubject =>  Selection.SelectionSubject;

    /// <summary>
    /// Visibility of the distance of the selection.
    /// </summary>
    public Visibility DistanceVisibility
    {
      get
      {
        // Only the three distance-based selection types use a distance value.
        if (SelectionType == AmSelectionType.DistanceFromLine || SelectionType == AmSelectionType.DistanceFromPoint ||
            SelectionType == AmSelectionType.DistanceFromPlane)
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Collapsed;
        }
      }
    }

    /// <summary>
    /// Distance of the selection.
    /// </summary>
    public double Distance
    {
      get { return Selection.Distance; }
      set
      {
        if (Selection.Distance != value)
        {
          Selection.Distance = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.Distance), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          RaisePropertyChanged(() => Distance);
        }
      }
    }

    /// <summary>
    /// Unit of the distance.
    /// </summary>
    public string DistanceUnit
    {
      get { return Selection.DistanceUnit; }
      set
      {
        if (Selection.DistanceUnit != value)
        {
          Selection.DistanceUnit = value;

          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.DistanceUnit), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          // The Distance notification is raised too, so bound displays of the distance refresh
          // with the new unit.
          RaisePropertyChanged(() => Distance);
          RaisePropertyChanged(() => DistanceUnit);
        }
      }
    }

    /// <summary>
    /// Flag for whether all the BE types are on or off or some of them.
    /// </summary>
    public bool? ActivateBETypes
    {
      // true means every BE type is selected, false means none, and null means some. Setting true
      // or false adds or removes the whole group, while null changes nothing.
      get { return _activateBETypes; }
      set
      {
        if (_activateBETypes != value)
        {
          _activateBETypes = value;
          SetBETypes();

          RaisePropertyChanged(() => ActivateBETypes);
        }
      }
    }

    /// <summary>
    /// Flag for whether all the RE types are on or off or some of them.
    /// </summary>
    public bool? ActivateRETypes
    {
      get { return _activateRETypes; }
      set
      {
        if (_activateRETypes != value)
        {
          _activateRETypes = value;
          SetRETypes();

          RaisePropertyChanged(() => ActivateRETypes);
        }
      }
    }

    /// <summary>
    /// Flag for whether all the Spring types are on or off or some of them.
    /// </summary>
    public bool? ActivateSpringTypes
    {
      get { return _activateSpringTypes; }
      set
      {
        if (_activateSpringTypes != value)
        {
          _activateSpringTypes = value;
          SetSpringTypes();

          RaisePropertyChanged(() => ActivateSpringTypes);
        }
      }
    }

    /// <summary>
    /// Flag for whether all the Interface types are on or off or some of them.
    /// </summary>
    public bool? ActivateInterfaceTypes
    {
      get { return _activateInterfaceTypes; }
      set
      {
        if (_activateInterfaceTypes != value)
        {
          _activateInterfaceTypes = value;
          SetInterfaceTypes();

          RaisePropertyChanged(() => ActivateInterfaceTypes);
        }
      }
    }

    /// <summary>
    /// Flag for whether user-defined types are on or off.
    /// </summary>
    public bool ActivateUserDefined
    {
      get { return Selection.ActivateUserDefined; }
      set
      {
        if (Selection.ActivateUserDefined != value)
        {
          Selection.ActivateUserDefined = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.ActivateUserDefined), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          // The available list and the list box's enabled state are tied to this flag, so bindings
          // re-read both.
          RaisePropertyChanged(() => AvailableElementTypes);
          RaisePropertyChanged(() => ListBoxEnabled);
          RaisePropertyChanged(() => ActivateUserDefined);
        }
      }
    }

    /// <summary>
    /// Visibility of the components related to selection type "Only inside".
    /// </summary>
    public Visibility OnlyInsideVisibility
    {
      get
      {
        if (SelectionType == AmSelectionType.DistanceFromLine)
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Collapsed;
        }
      }
    }

    /// <summary>
    /// Visibility of the components related to element type selection.
    /// </summary>
    public Visibility ElementTypeVisibility
    {
      get
      {
        if (SelectionType == AmSelectionType.NearestNode)
        {
          return Visibility.Collapsed;
        }
        else
        {
          return Visibility.Visible;
        }
      }
    }

    /// <summary>
    /// Flag that determines whether line segments should be only inside, or partially inside a given element.
    /// </summary>
    public bool OnlyInsideLineSegment
    {
      get { return Selection.OnlyInsideLineSegment; }
      set
      {
        if (Selection.OnlyInsideLineSegment != value)
        {
          Selection.OnlyInsideLineSegment = value;
          var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.OnlyInsideLineSegment), value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

          RaisePropertyChanged(() => OnlyInsideLineSegment);
        }
      }
    }

    /// <summary>
    /// Flag for whether there's at least one BE type available to select or not.
    /// </summary>
    public bool BETypesEnabled
    {
      // The group arrays are fixed at construction, so these flags do not follow later changes in
      // DataCenter.
      get { return _beElTypes.Count() > 0; }
    }

    /// <summary>
    /// Flag for whether there's at least one RE type available to select or not.
    /// </summary>
    public bool RETypesEnabled
    {
      get { return _reElTypes.Count() > 0; }
    }

    /// <summary>
    /// Flag for whether there's at least one Spring type available to select or not.
    /// </summary>
    public bool SpringTypesEnabled
    {
      get { return _springElTypes.Count() > 0; }
    }

    /// <summary>
    /// Flag for whether there's at least one InterfaceEl type available to select or not.
    /// </summary>
    public bool InterfaceTypesEnabled
    {
      get { return _interfaceElTypes.Count() > 0; }
    }

    /// <summary>
    /// Flag for whether the list of element types is enabled or not.
    /// </summary>
    public bool ListBoxEnabled
    {
      get { return ActivateUserDefined ? true : false; }
    }

    protected override bool OKCanExecute
    {
      get
      {
        // NearestNode needs no element types. Every other type needs at least one selected before
        // OK is enabled.
        return SelectionType == AmSelectionType.NearestNode || SelectedElementTypes.Count() > 0;
      }
    }

    protected override void SetRules()
    {
      // Validation rules and labels come from the model itself and are not copied into the view
      // model.
      _rules = Selection.Rules;
    }

    protected override void SetLabels()
    {
      _propertyLabels = Selection.PropertyLabels;
    }

    /// <summary>
    /// Every add or remove, including each step of a bulk SetXTypes change, records a script that
    /// carries the whole current collection.
    /// </summary>
    private void SelectedElementTypes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      UpdateCheckBoxes();
      var script = SelectionEditCommand.Instance.ToScript(new Tuple<AmSelection, string, object>(Selection, nameof(Selection.SelectedElementTypes), SelectedElementTypes));
      ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
    }

    /// <summary>
    /// Builds a flat list ordered BE, RE, Spring, Interface. Each group starts with a placeholder
    /// entry of that group's type, created with a marker name, and then lists the real types from
    /// the matching array.
    /// </summary>
    public ObservableCollection<ElementType> GetAvailableElementTypes()
    {
      ObservableCollection<ElementType> alElementTypes = new ObservableCollection<ElementType>();
      alElementTypes.Add(new BEProxyType(BEProxySubtype.UserDefined, "__/BETypes/__"));
      alElementTypes.AddRange(_beElTypes);
      alElementTypes.Add(new RETendonType(RETendonSubtype.UserDefined, "__/REType/__"));
      alElementTypes.AddRange(_reElTypes);
      alElementTypes.Add(new SpringPointType("__/SpringTypes/__"));
      alElementTypes.AddRange(_springElTypes);
      alElementTypes.Add(new Interface2DType("__/InterfaceTypes/__"));
      alElementTypes.AddRange(_interfaceElTypes);

      return alElementTypes;
    }

    /// <summary>
    /// Skipped during SetXTypes bulk edits, so the flags are not recomputed part way through a
    /// group change.
    /// </summary>
    public void UpdateCheckBoxes()
    {
      if (_isInternalChange)
      {
        return;
      }
      // The backing fields are set directly, not through the setters, because the setters would
      // run SetXTypes and change the collection again. Example with 3 BE types: 0 selected gives
      // false, 3 give true, and 2 give null.
      int countOfSelectedBEs = SelectedElementTypes.Count(t => t.ElementMainType == ElementMainType.BEType);

      // The zero check comes first, so an empty group with nothing selected gives false, not true.
      if (countOfSelectedBEs == 0)
      {
        _activateBETypes = false;
      }
      else if (countOfSelectedBEs == _beElTypes.Count())
      {
        _activateBETypes = true;
      }
      else
      {
        _activateBETypes = null;
      }

      int countOfSelectedREs = SelectedElementTypes.Count(t => t.ElementMainType == ElementMainType.REType);

      if (countOfSelectedREs == 0)
      {
        _activateRETypes = false;
      }
      else if (countOfSelectedREs == _reElTypes.Count())
      {
        _activateRETypes = true;
      }
      else
      {
        _activateRETypes = null;
      }

      int countOfSelectedSprings = SelectedElementTypes.Count(t => t.ElementMainType == ElementMainType.SpringType);

      if (countOfSelectedSprings == 0)
      {
        _activateSpringTypes = false;
      }
      else if (countOfSelectedSprings == _springElTypes.Count())
      {
        _activateSpringTypes = true;
      }
      else
      {
        _activateSpringTypes = null;
      }

      int countOfSelectedInterfaces = SelectedElementTypes.Count(t => t.ElementMainType == ElementMainType.InterfaceType);

      if (countOfSelectedInterfaces == 0)
      {
        _activateInterfaceTypes = false;
      }
      else if (countOfSelectedInterfaces == _interfaceElTypes.Count())
      {
        _activateInterfaceTypes = true;
      }
      else
      {
        _activateInterfaceTypes = null;
      }

      RaisePropertyChanged(() => ActivateBETypes);
      RaisePropertyChanged(() => ActivateRETypes);
      RaisePropertyChanged(() => ActivateSpringTypes);
      RaisePropertyChanged(() => ActivateInterfaceTypes);

      // The counts feed OKCanExecute, so the OK command re-evaluates after every recomputation.
      OKCommand.RaiseCanExecuteChanged();
    }

    public void SetBETypes()
    {
      // The guard stops each Add or Remove below from running UpdateCheckBoxes through the
      // CollectionChanged handler. Without it, the flag would be recomputed while the group was
      // only partly changed.
      _isInternalChange = true;

      if (ActivateBETypes == true)
      {
        foreach (var t in _beElTypes)
        {
          // Contains prevents a type that is already selected from being added twice.
          if (!SelectedElementTypes.Contains(t))
          {
            SelectedElementTypes.Add(t);
          }
        }
      }
      else if (ActivateBETypes == false)
      {
        foreach (var t in _beElTypes)
        {
          // Removing a type that is not in the collection does nothing, so no membership check is
          // needed.
          SelectedElementTypes.Remove(t);
        }
      }

      // The flag is cleared before the OK command is refreshed. The setter that called this method
      // raises the change for its own flag.
      _isInternalChange = false;

      OKCommand.RaiseCanExecuteChanged();
    }

    public void SetRETypes()
    {
      // Same pattern as SetBETypes, applied to the RE group.
      _isInternalChange = true;

      if (ActivateRETypes == true)
      {
        foreach (var t in _reElTypes)
        {
          if (!SelectedElementTypes.Contains(t))
          {
            SelectedElementTypes.Add(t);
          }
        }
      }
      else if (ActivateRETypes == false)
      {
        foreach (var t in _reElTypes)
        {
          SelectedElementTypes.Remove(t);
        }
      }

      _isInternalChange = false;

      OKCommand.RaiseCanExecuteChanged();
    }

    public void SetSpringTypes()
    {
      // Same pattern as SetBETypes, applied to the Spring group.
      _isInternalChange = true;

      if (ActivateSpringTypes == true)
      {
        foreach (var t in _springElTypes)
        {
          if (!SelectedElementTypes.Contains(t))
          {
            SelectedElementTypes.Add(t);
          }
        }
      }
      else if (ActivateSpringTypes == false)
      {
        foreach (var t in _springElTypes)
        {
          SelectedElementTypes.Remove(t);
        }
      }

      _isInternalChange = false;

      OKCommand.RaiseCanExecuteChanged();
    }

    public void SetInterfaceTypes()
    {
      // Same pattern as SetBETypes, applied to the Interface group.
      _isInternalChange = true;

      if (ActivateInterfaceTypes == true)
      {
        foreach (var t in _interfaceElTypes)
        {
          if (!SelectedElementTypes.Contains(t))
          {
            SelectedElementTypes.Add(t);
          }
        }
      }
      else if (ActivateInterfaceTypes == false)
      {
        foreach (var t in _interfaceElTypes)
        {
          SelectedElementTypes.Remove(t);
        }
      }

      _isInternalChange = false;

      OKCommand.RaiseCanExecuteChanged();
    }

    protected override void Dispose(bool disposing)
    {
      // Detaches from the collection owned by the model, so a disposed view model no longer
      // records scripts when that collection changes.
      SelectedElementTypes.CollectionChanged -= SelectedElementTypes_CollectionChanged;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Static, so its value is shared by every instance. It holds the last type chosen for use by
    /// the next new selection.
    /// </summary>
    private static AmSelectionType _selectionType = AmSelectionType.NearestNode;

    /// <summary>
    /// True only while a SetXTypes method is changing SelectedElementTypes.
    /// </summary>
    private bool _isInternalChange = false;

    #region Type collections
    /// <summary>
    /// No initializer, so this flag starts as null. The first constructor's assignment of true is
    /// therefore always seen as a change.
    /// </summary>
    private bool? _activateBETypes;
    /// <summary>
    /// Each array is a snapshot taken once per instance, filtered by main type, and is used for the
    /// list, the counts and the bulk add and remove.
    /// </summary>
    private ElementType[] _beElTypes = DataCenter.Instance.ElementTypes.Where(e => e.ElementMainType == ElementMainType.BEType).ToArray();
    private ElementType[] _reElTypes = DataCenter.Instance.ElementTypes.Where(e => e.ElementMainType == ElementMainType.REType).ToArray();
    private ElementType[] _springElTypes = DataCenter.Instance.ElementTypes.Where(e => e.ElementMainType == ElementMainType.SpringType).ToArray();
    private ElementType[] _interfaceElTypes = DataCenter.Instance.ElementTypes.Where(e => e.ElementMainType == ElementMainType.InterfaceType).ToArray();

    private bool? _activateRETypes = false;
    private bool? _activateSpringTypes = false;
    private bool? _activateInterfaceTypes = false;
    #endregion
  }
}
