/*
 * Holds the shared state and behaviour of one dynamic parameter read from a template XML element
 * for a templated entity type T. That state covers identity (name, key, label), placement in tab
 * sections and grids, styling, visibility and enablement, optional per-row grid cells, and a
 * tri-state activation. A parameter belongs to a generator or a sub-generator, or only to an
 * edited object. That attachment decides its Stage, which on-change script it uses and which image
 * and equation directories it reads from. Template loading dispatches on the element name to a
 * subtype reader, while project loading brackets the subtype reader between StartDeserializing and
 * EndDeserializing so restored activation is not reported as an edit. Changes are published
 * through ParameterChanged and GridRowParameterChanged, and GetErrorResponse turns failing
 * parameters into user-facing message lines.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// Abstract class for parameters dynamically loaded from material template.
    /// </summary>
    public abstract class TemplateParameter<T> : ObservableObject, IDataErrorInfo, ISerializableObject where T : IProjectEntity, ITemplated<T>
    {
        #region Delegates

        /// <summary>
        /// Raised with the parameter, the new value and its unit. When activation changes outside
        /// deserialization, the value is ActivateKeyword or DeactivateKeyword and the unit is null.
        /// </summary>
        public event Action<TemplateParameter<T>, object, string> ParameterChanged;

        /// <summary>
        /// Raised only through OnGridRowParameterChanged, carrying the affected row index as the
        /// second argument.
        /// </summary>
        public event Action<TemplateParameter<T>, int, object, string> GridRowParameterChanged;

        #endregion

        #region Checking and setting whether to add selector for activating optional materials or the selector value

        /// <summary>
        /// Sent as the value of ParameterChanged when IsActivated becomes true, so listeners can
        /// tell an activation change from an ordinary value change; DeactivateKeyword plays the
        /// same role for false.
        /// </summary>
        public static readonly string ActivateKeyword = "_activate_";

        public static readonly string DeactivateKeyword = "_deactivate_";

        /// <summary>
        /// Tri-state activation: null means the activation selector is not used, and true and false
        /// are its two states. GetIsActivated maps these to 0, 1 and -1.
        /// </summary>
        protected bool? _isActivated = null;

        /// <summary>
        /// Checking of the value of IsActivated
        /// </summary>
        public bool? IsActivated
        {
            get { return _isActivated; }
            set
            {
                // Assigning the current value again raises nothing.
                if (_isActivated != value)
                {
                    _isActivated = value;

                    // While a project is being read, restoring the stored state must not look like
                    // a user edit, so no event is raised, although the new value is still stored.
                    if(!Deserializing)
                    {
                        // Only a change to true or false is reported; going to null is silent.
                        // Example: null to true raises ParameterChanged with ActivateKeyword, and
                        // true to null raises no event.
                        if(_isActivated != null && _isActivated.HasValue)
                        {
                            string keyword = _isActivated.GetValueOrDefault() ? ActivateKeyword : DeactivateKeyword;
                            OnParameterChanged(keyword, null);
                        }
                    }
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Generator or editable object
        /// </summary>
        public TemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            // The generator argument is filed by its IsSubGenerator flag into exactly one of
            // ParentSubGenerator or ParentGenerator. A null argument leaves both null, so Stage
            // falls back to Edit or None depending on parentObject.
            Name = name;
            Key = key;

            ParentObject = parentObject;
            if (parentGenOrSubGen != null)
            {
                if (parentGenOrSubGen.IsSubGenerator)
                { ParentSubGenerator = parentGenOrSubGen; }
                else
                { ParentGenerator = parentGenOrSubGen; }
            }

            // Starting state: no label, a placeholder tab section, valid, enabled, and outside any
            // grid because GridName is null. DeserializeCommon can overwrite any of these that the
            // template element supplies.
            Label = null;
            TabSection = "<no name>";
            IsValid = true;
            IsStandardValid = true;
            Deserializing = false;
            IsEnabled = true;
            GridColumn = 0;
            GridRow = 0;
            GridName = null;
            ParentGridParameter = null;
            // _isActivated already starts as null, so this assignment changes nothing and raises
            // no event.
            IsActivated = null;
            ParentGroupParameter = null;
        }

        /// <summary>
        /// Create clone parameter for generator
        /// </summary>
        public TemplateParameter(TemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            // Name, owning object and generator come from the arguments, with the generator filed
            // by IsSubGenerator as in the first constructor; the rest is taken from the source
            // parameter.
            Name = newName;
            ParentObject = newParentObject;
            if (newParentGenOrSubGen != null)
            {
                if (newParentGenOrSubGen.IsSubGenerator)
                { ParentSubGenerator = newParentGenOrSubGen; }
                else
                { ParentGenerator = newParentGenOrSubGen; }
            }

            // ParentGridParameter is copied as the same reference, while ParentGroupParameter is
            // not copied and stays at its null initial value.
            ParentGridParameter = parameter.ParentGridParameter;
            Label = parameter.Label;
            Key = parameter.Key;
            ToolTip = parameter.ToolTip;
            TabSection = parameter.TabSection;
            ImageFilePath = parameter.ImageFilePath;
            ImageToolTip = parameter.ImageToolTip;
            Equation = parameter.Equation;
            EquationToolTip = parameter.EquationToolTip;
            EquationFileName = parameter.EquationFileName;
            OnChangeFunction = parameter.OnChangeFunction;
            // The backing field is copied rather than the Visibility property, because the getter
            // returns Collapsed whenever the current space or analysis type filters the parameter
            // out. Copying the property would freeze that filtered result into the clone.
            _visibility = parameter._visibility;
            IsEnabled = parameter.IsEnabled;
            IsValid = parameter.IsValid;
            IsStandardValid = parameter.IsStandardValid;
            // ToArray gives the clone its own arrays, so changing an element in one parameter's
            // filter does not change the other's; null stays null.
            SpaceTypes = parameter.SpaceTypes != null ? parameter.SpaceTypes.ToArray() : null;
            AnalysisTypes = parameter.AnalysisTypes != null ? parameter.AnalysisTypes.ToArray() : null;

            GridName = parameter.GridName;
            GridColumn = parameter.GridColumn;
            GridRow = parameter.GridRow;
            // Deserializing is still false here, so a non-null state reaches OnParameterChanged,
            // but no handler can be attached yet to an object under construction, so nothing is
            // invoked.
            IsActivated = parameter.IsActivated;
            GridColumnIndex = parameter.GridColumnIndex;
            // Each source cell is passed together with this clone to the GridTemplateCell
            // constructor, so the clone gets a list of its own instead of sharing the source's
            // list.
            if (parameter.GridValues != null)
            {
                GridValues = new List<GridTemplateCell<T>>();
                foreach (var i in parameter.GridValues)
                { GridValues.Add(new GridTemplateCell<T>(i, this)); }
            }
            else
            { GridValues = null; }
            DefaultValue = parameter.DefaultValue;

            MarginLabel = parameter.MarginLabel;
            MarginValue = parameter.MarginValue;
            FontStyle = parameter.FontStyle;
            FontWeight = parameter.FontWeight;
            AlignmentLabel = parameter.AlignmentLabel;
            AlignmentValue = parameter.AlignmentValue;
            Padding = parameter.Padding;
            FontSize = parameter.FontSize;

            // Reset explicitly so a clone is ready to report activation changes straight away.
            Deserializing = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// When a template element has no Name attribute, DeserializeFromTemplate falls back to the
        /// Key value for the name.
        /// </summary>
        public string Name { get; private set; } = null;

        public string Label { get; private set; } = null;

        public string Key { get; private set; } = null;

        /// <summary>
        /// Return stage where is the parameter usable
        /// </summary>
        public TemplateStage Stage
        {
            get
            {
                // Checked in order of precedence: a sub-generator wins over a generator, which
                // wins over the edited object. GetOnChangeScript picks the owner script by this
                // value.
                if (ParentSubGenerator != null)
                { return TemplateStage.SubGenerator; }
                else if (ParentGenerator != null)
                { return TemplateStage.Generator; }
                else if(ParentObject != null)
                { return TemplateStage.Edit; }
                else
                { return TemplateStage.None; }
            }
        }

        /// <summary>
        /// IsValid is the hard check whose failures GetErrorResponse reports as errors.
        /// IsStandardValid is the softer check reported as warnings.
        /// </summary>
        public virtual bool IsValid { get; protected set; }

        public virtual bool IsStandardValid { get; protected set; }

        /// <summary>
        /// Parent generated object generated by this generator.
        /// </summary>
        public T ParentObject { get; private set; } = default(T);

        /// <summary>
        /// Parent generator of this parameter if defined.
        /// May be null.
        /// </summary>
        public TemplateGenerator<T> ParentGenerator { get; private set; } = null;

        /// <summary>
        /// Parent sub generator of this parameter if defined.
        /// May be null.
        /// </summary>
        public TemplateGenerator<T> ParentSubGenerator { get; private set; } = null;

        /// <summary>
        /// Set from outside. When it is not null, GetOnChangeScript takes its script from the
        /// group, and ExecuteOnChangeFunction publishes the group in ActiveState while the script
        /// runs.
        /// </summary>
        public GroupTemplateParameter<T> ParentGroupParameter { get; set; } = null;

        /// <summary>
        /// Name of tabsection where parameter will be shown in material dialog.
        /// </summary>
        public string TabSection { get; set; } = null;

        /// <summary>
        /// File path of image to show near material name in material dialog.
        /// </summary>
        public string ImageFilePath { get; set; } = null;

        /// <summary>
        /// Tooltip of image to show near material name in material dialog.
        /// </summary>
        public string ImageToolTip { get; set; } = null;

        /// <summary>
        /// Equation holds either the Equation attribute text itself or the content of the .txt or
        /// .tex file it names. In the file case, EquationFileName keeps the name as written in the
        /// template.
        /// </summary>
        public string Equation { get; set; } = null;
        public string EquationToolTip { get; set; } = null;
        public string EquationFileName { get; private set; } = null;
        /// <summary>
        /// Name of the script function called on change. GetOnChangeScript appends a call to it
        /// after the owner's script.
        /// </summary>
        public string OnChangeFunction { get; set; } = null;

        /// <summary>
        /// Gets or sets whether the parameter should be enabled (not grayed-out) in template window.
        /// </summary>
        public virtual bool IsEnabled { get; set; } = false;

        /// <summary>
        /// GridName, GridColumn and GridRow place the parameter in a named layout grid. A null
        /// GridName means the parameter is laid out on its own, as IsInsideOfGrid reports.
        /// </summary>
        public string GridName { get; set; }
        public int GridColumn { get; set; }
        public int GridRow { get; set; }
        public bool IsInsideOfGrid
        {
            get { return GridName != null; }
        }

        /// <summary>
        /// Gets or sets whether the parameter should be visible in template window.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                // The space and analysis filters override the stored visibility: a parameter meant
                // for another space or analysis type is Collapsed whatever was assigned. Example:
                // SpaceTypes lists only the 3D type while the project is 2D, so the getter returns
                // Collapsed even after Visible was set.
                if(!IsVisibleInSpace || !IsVisibleInAnalysis)
                { return Visibility.Collapsed; }

                return _visibility;
            }
            set
            { _visibility = value; }
        }

        public bool IsVisibleInSpace
        {
            get
            {
                // A missing or empty filter admits every space type; otherwise the current
                // project's space type must be listed.
                return SpaceTypes == null || SpaceTypes.Length == 0 || SpaceTypes.Contains(ProjectSettings.Instance.SpaceType);
            }
        }

        public bool IsVisibleInAnalysis
        {
            get
            {                
                // Same rule as IsVisibleInSpace, applied to the project's current analysis type.
                return AnalysisTypes == null || AnalysisTypes.Length == 0 || AnalysisTypes.Contains(ProjectSettings.Instance.AnalysisType);
            }
        }

        /// <summary>
        /// Explain meaning of parameter.
        /// </summary>
        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                if (toolTip != value)
                {
                    // Templates write line breaks as a backslash followed by n or r, and these
                    // pairs are turned into real newline and carriage-return characters. Example:
                    // a backslash-n between "a" and "b" becomes "a", a newline, then "b".
                    toolTip = value.Replace("\\n", "\n");
                    toolTip = toolTip.Replace("\\r", "\r");
                }
            }
        }

        /// <summary>
        /// Optional styling taken from the template. Null means the attribute was absent or could
        /// not be parsed.
        /// </summary>
        public Thickness? MarginLabel { get; private set; } = null;
        public Thickness? MarginValue { get; private set; } = null;
        public Thickness? Padding { get; private set; } = null;
        public FontWeight? FontWeight { get; private set; } = null;
        public int? FontSize { get; private set; } = null;
        public FontStyle? FontStyle { get; private set; } = null;   
        public HorizontalAlignment? AlignmentLabel { get; private set; } = null;
        public HorizontalAlignment? AlignmentValue { get; private set; } = null;
        /// <summary>
        /// True between StartDeserializing and EndDeserializing; while it is true, IsActivated
        /// changes are stored without raising ParameterChanged.
        /// </summary>
        public bool Deserializing { get; protected set; } = false;
        public SpaceType[] SpaceTypes { get; set; } = null;
        /// <summary>
        /// Per-row cells of a parameter serving as a grid column; null otherwise. The row-based
        /// getters and setters treat null, or an index outside 0 to Count-1, as a no-op or a
        /// default.
        /// </summary>
        public List<GridTemplateCell<T>> GridValues { get; set; } = null;
        public GridTemplateParameter<T> ParentGridParameter { get; set; } = null;
        public int GridColumnIndex { get; set; } = 0;
        /// <summary>
        /// Set by subclasses. The clone constructor copies the same object reference.
        /// </summary>
        public object DefaultValue { get; protected set; } = null;

        /// <summary>
        /// Gets or sets whether the parameter should be visible in template window.
        /// </summary>
        private Visibility _visibility;

        /// <summary>
        /// Explain meaning of parameter.
        /// </summary>
        private string toolTip;

        /// <summary>
        /// Filled from the AnalysisType or AnalysisTypes attribute. Unknown names are reported and
        /// dropped, so the array can end up empty, which IsVisibleInAnalysis treats as no filter.
        /// </summary>
        public AnalysisType[] AnalysisTypes { get; protected set; } = null;

        public string Error { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Per-property validation hook of IDataErrorInfo. Returning null reports no error; being
        /// virtual, it lets subclasses report messages per property.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                // default implementation means valid value
                return null;
            }
        }

        #endregion

        #region Abstracts

        public abstract void SetValue(object value);

        /// <summary>
        /// Row-level setter for grid cells. The base version ignores the call, so per-row values
        /// are stored only by overrides.
        /// </summary>
        public virtual void SetValue(object value, int rowIndex, bool isBaseValue = true)
        { }

        public abstract object GetValue();

        /// <summary>
        /// Produces a copy under a new name, owning object and generator. The protected copying
        /// constructor handles the shared state.
        /// </summary>
        public abstract TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newGenOrSubGen);

        /// <summary>
        /// When exporting directly dynamic parameters to strings.
        /// ex.:
        /// <Parameter Name="Adhesion 1" Pattern="$p1$"/> -> $p1$
        /// </summary>
        public abstract string GetValueToInp();

        #endregion

        #region Setters

        public void Activate()
        {
            // Goes through the IsActivated setter, so ParameterChanged fires with ActivateKeyword
            // unless the parameter is deserializing or already activated.
            IsActivated = true;
        }

        public void Deactivate()
        {
            // Mirrors Activate, reporting DeactivateKeyword on a real change.
            IsActivated = false;
        }

        /// <summary>
        /// Activated can be 1 (= true), 0 (= null), -1 (= false)
        /// </summary>
        public void SetIsActivated(string activated)
        {
            // Accepts the numeric codes exactly and the words null, true and false in any letter
            // case. Example: "TRUE" sets true, "-1" sets false, and "yes" throws
            // ArgumentException.
            if(activated == "0" || activated.ToLower() == "null")
            { IsActivated = null; }
            else if(activated == "1" || activated.ToLower() == "true")
            { IsActivated = true; }
            else if(activated == "-1" || activated.ToLower() == "false")
            { IsActivated = false; }
            else
            { throw new ArgumentException("SetIsActivated() supports only -1 (=false), 0 (=invisible), 1 (=true) as input parameter"); }
        }

        /// <summary>
        /// Activated can be 1 (= true), 0 (= null), -1 (= false)
        /// </summary>
        public int GetIsActivated()
        {
            // Inverse of SetIsActivated: null gives 0, true gives 1 and false gives -1. These are
            // the same codes DeserializeCommon accepts.
            if (IsActivated == null)
                return 0;
            else if (IsActivated.GetValueOrDefault())
                return 1;
            else
                return -1;
        }

        public virtual void SetIsEnabled(bool isEnabled, int rowIndex)
        {
            // A missing grid or an out-of-range index is ignored rather than thrown.
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return; }

            GridValues[rowIndex].IsEnabled = isEnabled;
        }

        public virtual void SetVisibility(bool isVisible, int rowIndex)
        {
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return; }

            // Maps true to Visible and false to Collapsed, never to Hidden.
            GridValues[rowIndex].Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual void SetVisibility(Visibility visibility, int rowIndex)
        {
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return; }

            GridValues[rowIndex].Visibility = visibility;
        }

        /// <summary>
        /// Returns boolean value indicating whether it is possible to set a value at given row index.
        /// </summary>
        protected virtual bool CanSetValue(int rowIndex)
        {
            // True only for an existing row: with 3 rows, indexes 0 to 2 pass and 3 fails. A null
            // or empty grid never passes.
            return GridValues != null && GridValues.Count > 0 && rowIndex >= 0 && rowIndex < GridValues.Count;
        }

        /// <summary>
        /// The base ignores inserts, and AddValue goes through this method, so in the base class
        /// adding a value does nothing either.
        /// </summary>
        public virtual void InsertValue(object value, int rowIndex)
        { }

        /// <summary>
        /// Returns boolean value indicating whether it is possible to insert a new row at given row index.
        /// </summary>
        protected virtual bool CanInsertValue(int rowIndex)
        {
            // Index 0 is allowed so a first row can go into a null or empty grid. Otherwise any
            // index from 0 to Count passes, where Count means append. Example: with 3 rows, 0 to 3
            // pass and 4 fails.
            return rowIndex == 0 || (GridValues != null && GridValues.Count > 0 && rowIndex >= 0 && rowIndex <= GridValues.Count);
        }

        public virtual void AddValue(object value)
        {
            // Appends by inserting at Count, or at 0 when no grid list exists yet; CanInsertValue
            // accepts both indexes.
            InsertValue(value, GridValues == null ? 0 : GridValues.Count);
        }

        public virtual void RemoveValue(int rowIndex)
        {
            // Out-of-range removals are ignored.
            if(!CanRemoveValue(rowIndex))
            { return; }

            GridValues.RemoveAt(rowIndex);

            // The list was changed in place and its reference did not change, so a change for
            // GridValues is raised explicitly.
            RaisePropertyChanged(() => GridValues);
        }

        public virtual void RemoveAllValues()
        {
            GridValues.Clear();

            RaisePropertyChanged(() => GridValues);
        }

        protected virtual bool CanRemoveValue(int rowIndex)
        {
            return GridValues != null && GridValues.Count > 0 && rowIndex >= 0 && rowIndex < GridValues.Count;
        }

        #endregion

        #region Getters

        public object GetValue(int rowIndex, bool isBaseValue = true)
        {
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return null; }

            // For real parameters, passing isBaseValue as false reads ConvertedValues at the same
            // row instead of the stored cell value. Every other parameter type ignores the flag.
            if(this is RealTemplateParameter<T> && !isBaseValue)
            { return (this as RealTemplateParameter<T>).ConvertedValues[rowIndex]; }

            return GridValues[rowIndex].Value;
        }

        public bool GetIsEnabled(int rowIndex)
        {
            // Outside a grid or out of range, a row counts as enabled.
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return true; }

            return GridValues[rowIndex].IsEnabled;
        }

        public Visibility GetVisibility(int rowIndex)
        {
            // Outside a grid or out of range, a row counts as Visible.
            if(GridValues == null || rowIndex < 0 || rowIndex >= GridValues.Count)
            { return Visibility.Visible; }

            return GridValues[rowIndex].Visibility;
        }

        /// <summary>
        /// Returns value that can be taken by the parameter
        /// for example material unit systems.
        /// Returns null if there is no general way how get available values
        /// (for example list of available material can be taken form the library).
        /// </summary>
        public virtual object[] GetAvailableValues()
        { return null; }

        /// <summary>
        /// In the base class every row passes both checks. GetErrorResponse calls them per row for
        /// grid columns, so a column type reports row failures only by overriding them.
        /// </summary>
        public virtual bool IsValidAt(int rowIndex)
        { return true; }

        public virtual bool IsStandardValidAt(int rowIndex)
        { return true; }

        public bool IsVisible()
        {
            // Visibility already folds in the space and analysis filters; the owner then decides
            // whether the parameter's tab section is shown.
            bool isVisible = Visibility == Visibility.Visible;

            // The owner is checked in the same precedence as Stage. An edited object must
            // implement IHasTemplateParameters, and with no usable owner NotImplementedException
            // is thrown.
            if (ParentSubGenerator != null)
            {
                return isVisible && ParentSubGenerator.IsVisibleTabSection(TabSection);
            }
            else if (ParentGenerator != null)
            {
                return isVisible && ParentGenerator.IsVisibleTabSection(TabSection);
            }
            else if (ParentObject != null && ParentObject is IHasTemplateParameters<T>)
            {
                var parentObject = ParentObject as IHasTemplateParameters<T>;
                return isVisible && parentObject.IsVisibleTabSection(TabSection);
            }
            else
            { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Sets visibility and enabled state in editor from text.
        /// </summary>
        public void SetVisibility(string text)
        {
            // Unlike the Visibility property setter, this raises change notifications for both
            // Visibility and IsEnabled. If the text does not parse, nothing changes.
            if(ParserHelper.TryParseVisibility(text, out Visibility visibility, out bool isEnabled))
            {
                Visibility = visibility;
                IsEnabled = isEnabled;

                RaisePropertyChanged("Visibility");
                RaisePropertyChanged("IsEnabled");
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Project loading brackets reading with StartDeserializing and EndDeserializing.
        /// DeserializeAbstractFromProject calls EndDeserializing in a finally block, so the flag is
        /// cleared even when reading fails.
        /// </summary>
        public void StartDeserializing()
        { Deserializing = true; }

        public void EndDeserializing()
        { Deserializing = false; }      

        public void ExecuteOnChangeFunction()
        {
            // A row and column of -1 mean the change is not tied to a grid cell, so the function
            // is called with no arguments.
            ExecuteOnChangeFunction(-1, -1);
        }

        public void ExecuteOnChangeFunction(int row, int col)
        {
            string script = GetOnChangeScript(row, col);

            if(script != null)
            {
                // The group is published through ActiveState only for the duration of the script
                // run and set back to null afterwards. The script's result is discarded.
                ActiveState.GroupTemplateParameter = ParentGroupParameter;
                ScriptingEngine.Instance.Execute(script, false, out _);
                ActiveState.GroupTemplateParameter = null;
            }
        }

        public string GetOnChangeScript()
        { 
            return GetOnChangeScript(-1, -1);
        }

        public string GetOnChangeScript(int row, int col)
        {
            // With no OnChange function there is no script at all, so ExecuteOnChangeFunction does
            // nothing.
            if (string.IsNullOrWhiteSpace(OnChangeFunction))
                return null;

            string script = null;

            // A parameter inside a group uses the text from the group's GetOnChangeScript, called
            // with the same row and column, as its prefix; this parameter's own call is appended
            // after it.
            if(ParentGroupParameter != null)
            {
                script = ParentGroupParameter.GetOnChangeScript(row, col);
            }
            else
            { 
                // Stage None matches no case and leaves the script null, which is then treated as
                // empty.
                switch (Stage)
                {
                    case TemplateStage.Generator:
                        script = ParentGenerator.OnChangeScript;
                        break;
                    case TemplateStage.SubGenerator:
                        script = ParentSubGenerator.OnChangeScript;
                        break;
                    case TemplateStage.Edit:
                        // In edit mode only materials and plugins supply an on-change script; any
                        // other owner type throws NotImplementedException.
                        if (ParentObject is Materials.Material)
                        { script = (ParentObject as Materials.Material).OnChangeScript; }
                        else if(ParentObject is Plugin)
                        { script = (ParentObject as Plugin).OnChangeScript; }
                        else
                        { throw new NotImplementedException(); }
                        break;
                }
            }

            // A missing owner script becomes empty so the function call can still be appended.
            if (script == null)
            { script = string.Empty; }

            // Example: OnChangeFunction "update" with row 2 and col 1 gives the owner script, a
            // newline, "update(2, 1)" and a newline. If either index is negative, the call is
            // "update()".
            if(row >= 0 && col >= 0)
            { return script + "\n" + OnChangeFunction + "(" + row.ToString() + ", " + col.ToString() + ")\n"; }
            else
            { return script + "\n" + OnChangeFunction + "()\n"; }
        }

        protected void OnParameterChanged(object value, string unit)
        {
            // With no subscribers, nothing happens.
            ParameterChanged?.Invoke(this, value, unit);
        }

        public void OnGridRowParameterChanged(int index, object value, string unit)
        {
            GridRowParameterChanged?.Invoke(this, index, value, unit);
        }

        public void SetParentSubGenerator(TemplateGenerator<T> subGenerator)
        {
            // Moves the parameter under a sub-generator. The generator link is dropped so Stage
            // becomes SubGenerator, and the edited object is taken from the sub-generator, so
            // subGenerator must not be null.
            ParentSubGenerator = subGenerator;
            ParentGenerator = null;
            ParentObject = subGenerator.ParentObject;
        }

        #endregion

        #region Serialization

        public virtual void Serialize(XmlWriter writer)
        {
            // Only the name and, when it is set, the activation state are written here; overrides
            // can add their own attributes. The state is written by bool ToString as True or
            // False, which DeserializeCommon reads back through its case-insensitive check.
            writer.WriteAttributeString("Name", Name);

            if (IsActivated != null)
            { writer.WriteAttributeString("IsActivated", IsActivated.ToString()); }
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// Replace old variable names with their more verbose equivalents
        /// </summary>
        public static readonly Dictionary<string, string> NamesCompatibilityMap = new Dictionary<string, string>()
        {
            { "Activate_Particular_Damping", "Activate particular damping" },
            { "Damping_Mass_Coefficient", "Damping mass coeff" },
            { "Damping_Stiffness_Coefficient", "Damping stiffnes coeff" },
        };

        private static bool tryParseThickness(int[] values, out Thickness thickness)
        {
            // One number gives the same thickness on all sides. Four numbers are taken as left,
            // top, right and bottom. Any other count, for example two, fails, and the attribute is
            // ignored.
            if (values.Length == 1)
            {
                thickness = new Thickness(values[0]);
                return true;
            }
            else if (values.Length == 4)
            {
                thickness = new Thickness(values[0], values[1], values[2], values[3]);
                return true;
            }

            thickness = new Thickness();
            return false;
        }

        private static bool tryParseAlignment(string text, out HorizontalAlignment result)
        {
            // Matching is case-insensitive; Left is assigned first only so the out value is set
            // when parsing fails.
            result = HorizontalAlignment.Left;
            string lower = text.ToLower();

            if (lower == "left")
            { result = HorizontalAlignment.Left; }
            else if (lower == "right")
            { result = HorizontalAlignment.Right; }
            else if (lower == "center")
            { result = HorizontalAlignment.Center; }
            else if (lower == "stretch")
            { result = HorizontalAlignment.Stretch; }
            else
            { return false; }

            return true;
        }

        /// <summary>
        /// Reads the attributes shared by all parameter kinds from a template element into the
        /// parameter. Each attribute is optional, and a missing one leaves the current value. Bad
        /// values are handled per attribute: some are reported through RegularMessages, others are
        /// silently skipped, such as an unparsable GridRow or an unknown FontWeight.
        /// </summary>
        protected static void DeserializeCommon(XElement element, TemplateParameter<T> parameter)
        {
            XAttribute attribute = element.Attribute("Name");
            if (attribute != null)
            { parameter.Name = attribute.Value; }

            // Uses the same codes as SetIsActivated, but an unknown value is reported and the
            // state is left unchanged instead of throwing. The property setter raises
            // ParameterChanged only if Deserializing is false at this point.
            attribute = element.Attribute("IsActivated");
            if (attribute != null)
            {
                var lower = attribute.Value.ToLower();

                if (lower == "0" || lower == "null")
                { parameter.IsActivated = null; }
                else if (lower == "1" || lower == "true")
                { parameter.IsActivated = true; }
                else if (lower == "-1" || lower == "false")
                { parameter.IsActivated = false; }
                else
                { RegularMessages.ErrorCannotParseAs(attribute.Value, "bool?"); }
            }

            attribute = element.Attribute("Label");
            if (attribute != null)
            { parameter.Label = attribute.Value; }

            attribute = element.Attribute("TabSection");
            if (attribute != null)
            { parameter.TabSection = attribute.Value; }

            attribute = element.Attribute("Grid");
            if (attribute != null)
            { parameter.GridName = attribute.Value; }

            attribute = element.Attribute("GridColumn");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int gridColumn))
            { parameter.GridColumn = gridColumn; }

            attribute = element.Attribute("GridRow");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int gridRow))
            { parameter.GridRow = gridRow; }

            attribute = element.Attribute("ToolTip");
            // Goes through the ToolTip setter, which converts escaped line breaks.
            if (attribute != null)
            { parameter.ToolTip = attribute.Value; }

            attribute = element.Attribute("Image");
            if (attribute != null)
            {
                // The image directory depends on the IsMine flag of the owner, found in the same
                // order as Stage. With no owner at all, isMine stays false.
                bool isMine = false;
                if (parameter.ParentGenerator != null)
                { isMine = parameter.ParentGenerator.IsMine; }
                else if (parameter.ParentSubGenerator != null)
                { isMine = parameter.ParentSubGenerator.IsMine; }
                else if (parameter.ParentObject != null )
                {
                    T parentObject = parameter.ParentObject;
                    isMine = parentObject.IsMine;
                }

                // The directory is chosen by the entity type T, and the attribute text is
                // concatenated to that path as is. An unlisted T throws NotImplementedException.
                if (typeof(T) == typeof(Materials.Material))
                { parameter.ImageFilePath = TemplatesManager.GetMaterialImageDirectoryPath(isMine) + attribute.Value; }
                else if (typeof(T) == typeof(ElementTypes.ElementType))
                { parameter.ImageFilePath = TemplatesManager.GetElementTypeImageDirectoryPath(isMine) + attribute.Value; }
                else if (typeof(T) == typeof(Plugin))
                { parameter.ImageFilePath = TemplatesManager.GetPluginImageDirectoryPath(isMine) + attribute.Value; }
                else if (typeof(T) == typeof(AnalyticModel.AmCondition))
                { parameter.ImageFilePath = TemplatesManager.GetAmConditionImageDirectoryPath(isMine) + attribute.Value; }
                else if (typeof(T) == typeof(AnalyticModel.AmTask))
                { parameter.ImageFilePath = TemplatesManager.GetAmTaskImageDirectoryPath(isMine) + attribute.Value; }
                else if (typeof(T) == typeof(AnalyticModel.AmInterval))
                { parameter.ImageFilePath = TemplatesManager.GetAmIntervalImageDirectoryPath(isMine) + attribute.Value; }
                else
                { throw new NotImplementedException(); }
            }

            attribute = element.Attribute("ImageToolTip");
            if (attribute != null)
            { parameter.ImageToolTip = attribute.Value;}

            // The singular name takes priority; AnalysisTypes is read only when AnalysisType is
            // absent.
            attribute = element.Attribute("AnalysisType") ?? element.Attribute("AnalysisTypes");
            if (attribute != null)
            {
                // Names may be separated by commas, semicolons or spaces, and empty pieces are
                // dropped. Example: "A;B C" yields A, B and C, each parsed case-sensitively by
                // Enum.TryParse, which also accepts numeric text.
                string[] values = attribute.Value.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var analysisTypes = new List<AnalysisType>();

                for (int i = 0; i < values.Length; i++)
                {                   
                    if (!Enum.TryParse(values[i], out AnalysisType type))
                    { RegularMessages.ErrorNotTypeOf(values[i], "AnalysisType"); }
                    else
                    { analysisTypes.Add(type); }
                }

                parameter.AnalysisTypes = analysisTypes.ToArray();
            }

            attribute = element.Attribute("Equation");
            if (attribute != null)
            {
                var text = attribute.Value;

                // A value ending in .txt or .tex is a file name, read from the owner's equation
                // directory, chosen by T and IsMine as for images. Any other value is the equation
                // text itself.
                if (isEquationFileName(text))
                { 
                    bool isMine = false;
                    if (parameter.ParentGenerator != null)
                    { isMine = parameter.ParentGenerator.IsMine; }
                    else if (parameter.ParentSubGenerator != null)
                    { isMine = parameter.ParentSubGenerator.IsMine; }
                    else if (parameter.ParentObject != null)
                    {
                        T parentObject = parameter.ParentObject;
                        isMine = parentObject.IsMine;
                    }

                    string filePath;

                    if (typeof(T) == typeof(Materials.Material))
                    { filePath = TemplatesManager.GetMaterialEquationDirectoryPath(isMine) + attribute.Value; }
                    else if (typeof(T) == typeof(ElementTypes.ElementType))
                    { filePath = TemplatesManager.GetElementTypeEquationDirectoryPath(isMine) + attribute.Value; }
                    else if (typeof(T) == typeof(Plugin))
                    { filePath = TemplatesManager.GetPluginEquationDirectoryPath(isMine) + attribute.Value; }
                    else if (typeof(T) == typeof(AnalyticModel.AmCondition))
                    { filePath = TemplatesManager.GetAmConditionEquationDirectoryPath(isMine) + attribute.Value; }
                    else if (typeof(T) == typeof(AnalyticModel.AmTask))
                    { filePath = TemplatesManager.GetAmTaskEquationDirectoryPath(isMine) + attribute.Value; }
                    else if (typeof(T) == typeof(AnalyticModel.AmInterval))
                    { filePath = TemplatesManager.GetAmIntervalEquationDirectoryPath(isMine) + attribute.Value; }
                    else
                    { throw new NotImplementedException(); }

                    // A missing or unreadable file is logged and leaves Equation and
                    // EquationFileName unchanged, so loading continues. The file name is stored
                    // only after the text has been read.
                    if (!File.Exists(filePath))
                    {
                        MessageLoggingCenter.Instance.ErrorMessage($"Equation file path: {filePath} doesn't exist.");
                    }
                    else
                    {
                        try
                        {
                            parameter.Equation = File.ReadAllText(filePath);
                            parameter.EquationFileName = text;
                        }

                        catch (Exception e)
                        {
                            MessageLoggingCenter.Instance.ErrorMessage($"Error during reading text from equation file {filePath}:\n{e.Message}");
                        }
                    }
                }
                else
                { parameter.Equation = attribute.Value; }
            }

            attribute = element.Attribute("EquationToolTip");
            if (attribute != null)
            { parameter.EquationToolTip = attribute.Value; }

            attribute = element.Attribute("MarginLabel");

            // Margins and padding are comma-separated integers. A parse failure, or a count other
            // than one or four, leaves the property unchanged.
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] marginLabels))
            {
                if (TemplateParameter<T>.tryParseThickness(marginLabels, out Thickness thickness))
                { parameter.MarginLabel = thickness; }
            }

            attribute = element.Attribute("MarginValue");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] marginValues))
            {
                if (TemplateParameter<T>.tryParseThickness(marginValues, out Thickness thickness))
                { parameter.MarginValue = thickness; }
            }

            attribute = element.Attribute("Padding");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] paddings))
            {
                if (TemplateParameter<T>.tryParseThickness(paddings, out Thickness thickness))
                { parameter.Padding = thickness; }
            }

            attribute = element.Attribute("FontWeight");
            if (attribute != null)
            {
                var lower = attribute.Value.ToLower();

                // Only normal, bold and semibold are recognised, in any letter case; other values
                // are ignored without a message.
                if (lower == "normal")
                { parameter.FontWeight = System.Windows.FontWeights.Normal; }
                else if (lower == "bold")
                { parameter.FontWeight = System.Windows.FontWeights.Bold; }
                else if (lower == "semibold")
                { parameter.FontWeight = System.Windows.FontWeights.SemiBold; }
            }

            attribute = element.Attribute("FontStyle");

            if (attribute != null)
            {
                var lower = attribute.Value.ToLower();

                // Only normal, italic and oblique are recognised, in any letter case; other values
                // are ignored silently.
                if (lower == "normal")
                { parameter.FontStyle = FontStyles.Normal; }
                else if (lower == "italic")
                { parameter.FontStyle = FontStyles.Italic; }
                else if (lower == "oblique")
                { parameter.FontStyle = FontStyles.Oblique; }
            }

            attribute = element.Attribute("AlignmentLabel");
            if (attribute != null && TemplateParameter<T>.tryParseAlignment(attribute.Value, out HorizontalAlignment labelAlignment))
            { parameter.AlignmentLabel = labelAlignment; }

            attribute = element.Attribute("AlignmentValue");
            if (attribute != null && TemplateParameter<T>.tryParseAlignment(attribute.Value, out HorizontalAlignment valueAlignment))
            { parameter.AlignmentValue = valueAlignment; }

            attribute = element.Attribute("FontSize");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int fontSize))
            { parameter.FontSize = fontSize; }

            attribute = element.Attribute("OnChange");
            if (attribute != null)
            { parameter.OnChangeFunction = attribute.Value; }

            attribute = element.Attribute("Visibility");
            // The visibility text also carries the enabled state. The value goes through the
            // Visibility setter into the backing field and is still subject to the space and
            // analysis filters when read.
            if (attribute != null && ParserHelper.TryParseVisibility(attribute.Value, out Visibility visibility, out bool isEnabled))
            {
                parameter.IsEnabled = isEnabled;
                parameter.Visibility = visibility;
            }

            attribute = element.Attribute("SpaceTypes");
            if (attribute != null)
            {
                var text = attribute.Value.Split(new char[] { ',' });
                var spaceTypes = new List<SpaceType>();

                foreach (var type in text)
                {
                    // Each comma-separated piece is matched case-insensitively against the short
                    // and long names of the 2D, 3D and axisymmetric types. Unknown pieces are
                    // reported and skipped.
                    if (type.ToLower() == "2d" || type.ToLower() == "atena2d")
                    { spaceTypes.Add(SpaceType.Atena2D); }
                    else if (type.ToLower() == "3d" || type.ToLower() == "atena3d")
                    { spaceTypes.Add(SpaceType.Atena3D); }
                    else if (type.ToLower() == "axisymmetric")
                    { spaceTypes.Add(SpaceType.Axisymmetric); }
                    else
                    { RegularMessages.ErrorNotTypeOf(type, "spaceType"); }
                }

                // As with analysis types, a list where every piece is unknown yields an empty
                // array, which IsVisibleInSpace treats as no filter.
                parameter.SpaceTypes = spaceTypes.ToArray();
            }
        }

        private static bool isEquationFileName(string text)
        {
            return text.EndsWith(".txt") || text.EndsWith(".tex");
        }

        /// <summary>
        /// Chooses the subtype reader from the XML element name. An unknown name throws
        /// ArgumentException, which, like any reader failure, is rethrown as an XmlException
        /// carrying the element text and the original as inner exception.
        /// </summary>
        public static TemplateParameter<T> DeserializeAbstractFromTemplate(XElement parameterElement, T parentObject, TemplateGenerator<T> parentGenOrSubGen = null)
        {
            TemplateParameter<T> parameter = default(TemplateParameter<T>);

            try
            {
                switch (parameterElement.Name.ToString())
                {
                    case "EnumParameter":
                        parameter = EnumTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "RealParameter":
                        parameter = RealTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "BoolParameter":
                        parameter = BoolTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "GeneratorParameter":
                        parameter = GeneratorTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "CommentParameter":
                        parameter = CommentTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "LinkParameter":
                        parameter = LinkTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "MultiLinkParameter":
                        parameter = MultiLinkTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "HyperlinkParameter":
                        parameter = HyperlinkTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "FunctionParameter":
                        parameter = FunctionTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "FileParameter":
                        parameter = FileTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "GridParameter":
                        parameter = GridTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "VectorParameter":
                        parameter = VectorTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "ApplyButtonParameter":
                        parameter = ApplyButtonTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "SeparatorParameter":
                        parameter = SeparatorTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "TextParameter":
                        parameter = TextTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "IntegerParameter":
                        parameter = IntegerTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "Grid":
                        parameter = GridViewParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    case "GroupParameter":
                        parameter = GroupTemplateParameter<T>.DeserializeFromTemplate(parameterElement, parentObject, parentGenOrSubGen);
                        break;
                    default:
                        throw new ArgumentException($"Unknown material parameter {parameterElement.Name}");
                }
            }
            catch (Exception e)
            { throw new XmlException($"Xml parse exception in {parameterElement.ToString()}", e); }
            finally
            {
                // A parameter returned by a reader leaves here with Deserializing cleared. When a
                // reader fails, parameter is still null, so there is nothing to reset.
                if (parameter != null)
                { parameter.EndDeserializing(); }
            }

            return parameter;
        }

        /// <summary>
        /// Shared first step for subtype readers. If TemplatesManager finds and clones a resource
        /// parameter for the element and it is a U, the clone is returned while name and key stay
        /// null. Otherwise the key and name are read, and false means the element has neither.
        /// </summary>
        public static bool DeserializeFromTemplate<U>(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen, out string name, out string key, out U clonedResourceParameter) where U : TemplateParameter<T>
        {
            name = null;
            key = null;
            clonedResourceParameter = default(U);

            // **************
            // Resource group
            // **************
            var resourceParam = TemplatesManager.FindAndCloneResourceParameter(element, parentObject, parentGenOrSubGen);

            // A resource match of another type is ignored, and the element is read as a regular
            // parameter.
            if (resourceParam != null && resourceParam is U)
            {
                clonedResourceParameter = resourceParam as U;
                return true;
            }

            // ********************
            // Regular parameter
            // ********************

            key = null;
            XAttribute attribute = element.Attribute("Key");
            if (attribute != null)
            { key = attribute.Value; }

            name = null;
            attribute = element.Attribute("Name");
            // Example: Key "k1" without a Name gives name "k1". Name "Depth" without a Key gives
            // name "Depth" and a null key.
            if (attribute == null)
            {
                if (key != null)
                { name = key; }
                else
                { return false; }
            }
            else
            { name = attribute.Value; }

            return true;
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so a subclass of a listed type matches no branch
        /// and only gets the Deserializing bracket. Errors are wrapped in XmlException as on the
        /// template path.
        /// </summary>
        public static void DeserializeAbstractFromProject(XElement element, TemplateParameter<T> parameter)
        {
            try
            {
                parameter.StartDeserializing();

                Type type = parameter.GetType();

                if (type == typeof(BoolTemplateParameter<T>))
                { BoolTemplateParameter<T>.DeserializeFromProject(element, parameter as BoolTemplateParameter<T>); }
                else if (type == typeof(EnumTemplateParameter<T>))
                { EnumTemplateParameter<T>.DeserializeFromProject(element, parameter as EnumTemplateParameter<T>); }
                else if (type == typeof(RealTemplateParameter<T>))
                { RealTemplateParameter<T>.DeserializeFromProject(element, parameter as RealTemplateParameter<T>); }
                else if (type == typeof(GeneratorTemplateParameter<T>))
                { GeneratorTemplateParameter<T>.DeserializeFromProject(element, parameter as GeneratorTemplateParameter<T>); }
                else if (type == typeof(CommentTemplateParameter<T>))
                { CommentTemplateParameter<T>.DeserializeFromProject(element, parameter as CommentTemplateParameter<T>); }
                else if (type == typeof(LinkTemplateParameter<T>))
                { LinkTemplateParameter<T>.DeserializeFromProject(element, parameter as LinkTemplateParameter<T>); }
                else if (type == typeof(MultiLinkTemplateParameter<T>))
                { MultiLinkTemplateParameter<T>.DeserializeFromProject(element, parameter as MultiLinkTemplateParameter<T>); }
                else if (type == typeof(HyperlinkTemplateParameter<T>))
                { HyperlinkTemplateParameter<T>.DeserializeFromProject(element, parameter as HyperlinkTemplateParameter<T>); }
                else if (type == typeof(FunctionTemplateParameter<T>))
                { FunctionTemplateParameter<T>.DeserializeFromProject(element, parameter as FunctionTemplateParameter<T>); }
                else if (type == typeof(FileTemplateParameter<T>))
                { FileTemplateParameter<T>.DeserializeFromProject(element, parameter as FileTemplateParameter<T>); }
                else if (type == typeof(GridTemplateParameter<T>))
                { GridTemplateParameter<T>.DeserializeFromProject(element, parameter as GridTemplateParameter<T>); }
                else if (type == typeof(VectorTemplateParameter<T>))
                { VectorTemplateParameter<T>.DeserializeFromProject(element, parameter as VectorTemplateParameter<T>); }
                else if (type == typeof(ApplyButtonTemplateParameter<T>))
                { ApplyButtonTemplateParameter<T>.DeserializeFromProject(element, parameter as ApplyButtonTemplateParameter<T>); }
                else if (type == typeof(SeparatorTemplateParameter<T>))
                { SeparatorTemplateParameter<T>.DeserializeFromProject(element, parameter as SeparatorTemplateParameter<T>); }
                else if (type == typeof(TextTemplateParameter<T>))
                { TextTemplateParameter<T>.DeserializeFromProject(element, parameter as TextTemplateParameter<T>); }
                else if (type == typeof(IntegerTemplateParameter<T>))
                { IntegerTemplateParameter<T>.DeserializeFromProject(element, parameter as IntegerTemplateParameter<T>); }
                else if (type == typeof(GridViewParameter<T>))
                { GridViewParameter<T>.DeserializeFromProject(element, parameter as GridViewParameter<T>); }
                else if (type == typeof(GroupTemplateParameter<T>))
                { GroupTemplateParameter<T>.DeserializeFromProject(element, parameter as GroupTemplateParameter<T>); }
            }
            catch (Exception e)
            { throw new XmlException($"Xml parse exception in {element.ToString()}", e); }
            finally
            { parameter.EndDeserializing(); }
        }

        #endregion

        #region Error helper function

        /// <summary>
        /// Builds message lines for the given parameters; the caller chooses which to pass, while
        /// group members are filtered here. Error uses the hard limits and Warning the standard
        /// ones. Parameter kinds not listed below add nothing.
        /// </summary>
        public static List<string> GetErrorResponse(IEnumerable<TemplateParameter<T>> parameters, ErrorType errorType)
        {
            var ret = new List<string>();

            foreach (var parameter in parameters)
            {
                if (parameter is RealTemplateParameter<T>)
                {
                    var rd = parameter as RealTemplateParameter<T>;

                    // The range text comes from the rule matching the error type; a rule of
                    // another kind leaves it empty. Example: a ConvertedValue of 12.345678
                    // formatted with G7 prints 12.34568.
                    var rule = errorType == ErrorType.Error ? rd.LimitRangesRule : rd.StandardRangesRule;
                    string range = string.Empty;

                    if (rule is RuleDistinctIntervals<double>)
                    { range = Interval<double>.ToStringIntervals((rule as RuleDistinctIntervals<double>).Intervals); }
                    else if (rule is RuleInterval<double>)
                    { range = (rule as RuleInterval<double>).ToString(); }

                    ret.Add($"\"{rd.Name}\": {rd.ConvertedValue.ToString("G7")} is not in range {range}");
                }
                else if (parameter is FunctionTemplateParameter<T>)
                {
                    var fd = parameter as FunctionTemplateParameter<T>;
                    string message = $"\"{fd.Label ?? fd.Name}\": some records are out of ";

                    if (errorType == ErrorType.Error)
                        message += "an acceptable range.";
                    else
                        message += "a standard range.";

                    ret.Add(message);
                }
                else if (parameter is LinkTemplateParameter<T>)
                {
                    var ld = parameter as LinkTemplateParameter<T>;
                    ret.Add($"\"{ld.Label}");
                }
                else if (parameter is MultiLinkTemplateParameter<T>)
                {
                    var md = parameter as MultiLinkTemplateParameter<T>;
                    ret.Add($"\"{md.Label}");
                }
                else if (parameter is FileTemplateParameter<T>)
                {
                    var fp = parameter as FileTemplateParameter<T>;
                    ret.Add($"{fp.Label ?? fp.Name}: file path was not found.");
                }
                else if (parameter is GroupTemplateParameter<T>)
                {
                    // Group members are filtered to visible ones, and for warnings to those still
                    // passing the hard check, so a member failing both checks is reported only as
                    // an error. The filtered members are handled recursively.
                    var message = (parameter as GroupTemplateParameter<T>).Parameters.Values.Where(p => p.IsVisible());
                    IEnumerable<TemplateParameter<T>> errorParams;
                    if (errorType == ErrorType.Error)
                    { errorParams = message.Where(p => !p.IsValid); }
                    else
                    { errorParams = message.Where(p => !p.IsStandardValid && p.IsValid); }

                    ret.AddRange(GetErrorResponse(errorParams, errorType));
                }
                else if (parameter is GridTemplateParameter<T>)
                {
                    var grd = parameter as GridTemplateParameter<T>;

                    // A grid that must not be empty and has no rows, judged by the first column's
                    // row count, gets a single error line, and its rows are not listed.
                    if (errorType == ErrorType.Error && grd.CannotBeEmpty && grd.Columns.Count > 0 && grd.Columns[0].GridValues != null && grd.Columns[0].GridValues.Count == 0)
                    {
                        ret.Add($"\"{grd.Label ?? grd.Name}\": grid is empty");
                        continue;
                    }

                    // Then one header line and one indented line per failing cell, with 1-based
                    // row numbers, so a failure at index 0 shows as row=1. Each line takes
                    // Validator.ErrorMessage as it stands when the line is built.
                    ret.Add($"\"{grd.Label ?? grd.Name}\": has following {(errorType == ErrorType.Error ? "errors" : "warnings")}:");

                    foreach (var pr in grd.Columns.Where(c => c.GridValues != null))
                    {
                        for (int i = 0; i < pr.GridValues.Count; i++)
                        {
                            if (errorType == ErrorType.Error)
                            {
                                if (!pr.IsValidAt(i))
                                    ret.Add($"    \"{pr.Name}\", row={i + 1}: {Validator.ErrorMessage}");
                            }
                            else if (errorType == ErrorType.Warning)
                            {
                                if (!pr.IsStandardValidAt(i))
                                    ret.Add($"    \"{pr.Name}\", row={i + 1}: {Validator.ErrorMessage}");
                            }
                        }
                    }
                }
                else if (parameter is VectorTemplateParameter<T>)
                {
                    VectorTemplateParameter<T> vectorParameter = parameter as VectorTemplateParameter<T>;

                    // Vector and integer parameters are listed when either check fails, whatever
                    // errorType is.
                    if (!vectorParameter.IsValid || !vectorParameter.IsStandardValid)
                    { ret.Add($"\"{vectorParameter.Label ?? vectorParameter.Name}\": {Validator.ErrorMessage}"); }
                }
                else if (parameter is IntegerTemplateParameter<T>)
                {
                    IntegerTemplateParameter<T> intParameter = parameter as IntegerTemplateParameter<T>;

                    if (!intParameter.IsValid || !intParameter.IsStandardValid)
                    { ret.Add($"\"{intParameter.Label ?? intParameter.Name}\": {Validator.ErrorMessage}"); }
                }
            }

            return ret;
        }

        #endregion
    }
}
