/*
 * Wraps one AmConstructionProcess in a view model for its create or edit dialog. Each bindable
 * property reads through to the process or to its InternalConnections. Each setter that changes a
 * value writes the model, appends a ConstructionProcessEditCommand script to the shared script
 * history and raises change notifications. A group of read-only properties derives labels,
 * contents and visibilities from whether the process targets a macro element or solids, so the
 * mode setter raises all of them at once. Every notification reaches OnPropertyChanged, which
 * validates that property name against rules merged from the process and its internal connections;
 * reported errors and warnings also include those of the common properties view model.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The class holds no values of its own beyond Model and CommonPropertiesVM. Every getter reads
    /// the model each time, so bound controls stay current only through the notifications this
    /// class raises.
    /// </summary>
    public sealed class AmConstructionProcessViewModel : AmViewModel
    {
        /// <summary>
        /// The placeholder returned by the content getters when nothing is assigned in the current
        /// mode. It is a literal, not one of the localization resources used for the dialog title
        /// and the save label.
        /// </summary>
        private readonly string _noneKeyword = "None";

        #region Constructors

        /// <summary>
        /// The base constructor receives false here and true in the edit constructor, and
        /// SaveButtonLabel branches on EditMode.
        /// </summary>
        public AmConstructionProcessViewModel() : base(false)
        {
            // A new process starts with no owner; its creation is scripted immediately so that
            // every later edit script replays against an existing object.
            Model = new AmConstructionProcess(null);

            // ConstructionProcess is a cast of Model, so Model must be assigned on the line above
            // before the creation script can be built from it.
            var script = ConstructionProcessCreateCommand.Instance.ToScript(ConstructionProcess);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            DialogTitle = Analysis.NewConstructionProcessHdr;
            // The common properties view model is given both the process's CommonProperties and
            // the process itself. The mode and overwrite setters later raise trajectory
            // notifications on it, because its items depend on those settings.
            CommonPropertiesVM = new MacroElementCommonPropertiesViewModel(ConstructionProcess.CommonProperties, Model as AmConstructionProcess);
            // The handler is attached here, but nothing raises a notification until SetRules and
            // SetLabels have filled the rules and labels that Validate uses.
            PropertyChanged += OnPropertyChanged;
            // Rules must exist before any setter runs, because each change notification triggers a
            // Validate call for that property.
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Edit mode: no creation script is written, and the whole model is validated up front so
        /// existing errors show as soon as the dialog opens.
        /// </summary>
        public AmConstructionProcessViewModel(AmConstructionProcess contructionProcess) : base(true)
        {
            Model = contructionProcess;
            // The edit title is formatted with the process id, while a new process gets a fixed
            // header.
            DialogTitle = string.Format(Analysis.EditConstructionProcessHdrFmt, contructionProcess.Id);
            CommonPropertiesVM = new MacroElementCommonPropertiesViewModel(ConstructionProcess.CommonProperties, Model as AmConstructionProcess);
            PropertyChanged += OnPropertyChanged;
            SetRules();
            SetLabels();
            // ValidateAll runs last, after rules and labels are in place, so the first validation
            // already uses this process's merged rules.
            ValidateAll();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Every other member goes through this cast. Both constructors assign an
        /// AmConstructionProcess to Model before anything reads it.
        /// </summary>
        public AmConstructionProcess ConstructionProcess => Model as AmConstructionProcess;
        /// <summary>
        /// This is evaluated on every access, so the internal connection properties below always
        /// act on the process's current InternalConnections object.
        /// </summary>
        public AmInternalConnections InternalConnections => ConstructionProcess.InternalConnections;
        /// <summary>
        /// The private setter is assigned once in each constructor. Errors and Warnings test it for
        /// null, so they can be read before it is set.
        /// </summary>
        public MacroElementCommonPropertiesViewModel CommonPropertiesVM { get; private set; }
        /// <summary>
        /// A process meant for a g-code model can only be assigned when at least one macro element
        /// solid exists; otherwise any solid will do.
        /// </summary>
        public bool CanAssignToGeometry => (ConstructionProcess.AssignableToMacroElement == false) ? DataCenter.Instance.GmSolids.Any() :
                                                                                                     DataCenter.Instance.GmSolids.Any(s => s is GmMacroElementSolid);
        /// <summary>
        /// AssignableToMacroElement raises this label, because CanAssignToGeometry changes with the
        /// mode. Example: a new process in macro element mode, where only plain solids exist, finds
        /// no GmMacroElementSolid, so the label is plain save.
        /// </summary>
        public string SaveButtonLabel
        {
            get
            {
                // Only a new process offers save-and-assign, and only when there is geometry it
                // could be assigned to; edit mode always shows plain save.
                if (EditMode == false)                    
                {
                    //may save and assign
                    if (CanAssignToGeometry == false)                    
                    {
                        return Messages.SaveU;
                    }
                    else
                    {
                        // Example: a new process in solids mode with at least one solid in
                        // DataCenter gets the save-and-assign text.
                        return Messages.SaveAndAssignGeometry;
                    }
                }
                return Messages.SaveU;
            }
        }

        /// <summary>
        /// Errors and warnings include those of the common properties view model, which is null
        /// until the constructor assigns it.
        /// </summary>
        public override bool HasTrueErrors => Errors.Count() > 0;
        /// <summary>
        /// This enumerates the merged Warnings list below, so a warning from the common properties
        /// view model alone is enough to make it true.
        /// </summary>
        public override bool HasWarnings => Warnings.Count() > 0;
        /// <summary>
        /// A new list is built on every read: base errors first, then common properties errors.
        /// HasTrueErrors therefore rebuilds it each time it is evaluated.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> result = new List<string>();
                result.AddRange(base.Errors);
                if (CommonPropertiesVM != null)
                {
                    result.AddRange(CommonPropertiesVM.Errors);
                }
                return result;
            }
        }
        /// <summary>
        /// This mirrors Errors: base warnings, then common properties warnings, in a fresh list on
        /// each read.
        /// </summary>
        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> result = new List<string>();
                result.AddRange(base.Warnings);
                if (CommonPropertiesVM != null)
                {
                    result.AddRange(CommonPropertiesVM.Warnings);
                }
                return result;
            }
        }

        /// <summary>
        /// The model is changed before its script is recorded, the order most setters here follow;
        /// Name is the exception.
        /// </summary>
        public bool AutomaticName
        {
            get { return ConstructionProcess.AutomaticName; }
            set
            {
                // Setting the current value again does nothing, so a binding that writes back an
                // unchanged value adds no duplicate script. Every setter in this class uses the
                // same guard.
                if (ConstructionProcess.AutomaticName != value)
                {
                    ConstructionProcess.AutomaticName = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.AutomaticName), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Switching automatic naming on goes through the Name setter, so the generated
                    // name is validated and scripted as its own step after the AutomaticName
                    // script. Switching it off keeps the current name.
                    if (value)
                        Name = ConstructionProcess.GetAutomaticName();
                    // This is raised after any generated name has already gone through the Name
                    // setter, so a binding refreshed by this notification also sees the new name.
                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// String != is an ordinal comparison, so a change in letter case alone counts as a new
        /// name and is validated and scripted.
        /// </summary>
        public string Name
        {
            get { return ConstructionProcess.Name; }
            set
            {
                if (ConstructionProcess.Name != value)
                {
                    // The name is checked against the load case collection; an invalid name is
                    // dropped without a script or a change notification, so the model keeps its
                    // old name.
                    if (ValidateName<AmLoadCase>(value, DataCenter.Instance.AmLoadCases) == false)
                        return;

                    // Unlike the other setters, the script is recorded before the model is
                    // changed; both happen only after validation passes.
                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                                    nameof(AmConstructionProcess.Name), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    ConstructionProcess.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// There is no validation here. Any string, including empty, is stored, scripted and then
        /// checked only by the merged rules through OnPropertyChanged.
        /// </summary>
        public string Description
        {
            get { return ConstructionProcess.Description; }
            set
            {
                if (ConstructionProcess.Description != value)
                {
                    ConstructionProcess.Description = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.Description), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// This is read-only. The id comes from the model, and nothing in this view model changes
        /// it.
        /// </summary>
        public int Id => ConstructionProcess.Id;
        /// <summary>
        /// The label is a literal chosen by mode. The mode setter raises it on every switch.
        /// </summary>
        public string AssignedSolidsLabel => ConstructionProcess.AssignableToMacroElement ? "Assigned G-code model:" : "Assigned solids:";

        /// <summary>
        /// Example: in solids mode with two solids assigned, Geometry.Count() is 2, so the second
        /// check returns false and the mode is locked. Once the solids are removed, it returns true
        /// again.
        /// </summary>
        public bool CanChangeAssignableTo
        {
            get
            {
                // The assignment target is locked once something is assigned: a g-code model in
                // macro element mode, or at least one solid in solids mode.
                if (ConstructionProcess.AssignableToMacroElement && ConstructionProcess.MacroElement != null)
                {
                    //assigned to macro element
                    return false;
                }
                // Each check looks only at the target of its own mode. Solids left in Geometry do
                // not lock macro element mode, and a set MacroElement does not lock solids mode.
                if (ConstructionProcess.AssignableToMacroElement == false && ConstructionProcess.Geometry.Count() > 0)
                {
                    //assigned to solids
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Shows the macro element id, or a comma-separated list of solid ids, or None when nothing
        /// is assigned in the current mode.
        /// </summary>
        public string AssignedSolidsContent
        {
            get
            {
                // The mode decides which of the two assignments is reported. The other one is
                // ignored even if it is set.
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    if (ConstructionProcess.MacroElement == null)
                        return _noneKeyword;
                    else
                    {
                        //return id of macro element
                        return ConstructionProcess.MacroElement.Id.ToString();
                    }
                }
                else
                {
                    //assigned to solids
                    if (ConstructionProcess.Geometry.Count() == 0)
                        return _noneKeyword;
                    else
                    {
                        //return ids of solids
                        var m = ConstructionProcess.Geometry.Select(s => s.Id).ToArray();                            
                        // Example: solids with ids 4, 7 and 9 give the array {4, 7, 9}, which the
                        // helper joins with commas. The order follows the enumeration of Geometry.
                        return ConvertHelper.ToStringSeparatedByComma(m);                            
                    }
                }
                                
            }
        }
        /// <summary>
        /// The building element type row shows only when something is assigned in the current mode.
        /// This is the same test that makes AssignedSolidsContent return None.
        /// </summary>
        public Visibility AssignedBETypesVisibility
        {
            get
            {
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    if (ConstructionProcess.MacroElement == null)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
                else
                {
                    //assigned to solids
                    if (ConstructionProcess.Geometry.Count() == 0)
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;                    
                }
            }
        }
        /// <summary>
        /// This depends on the mode alone. In solids mode the row is collapsed, which matches
        /// AssignedInterfaceTypesContent returning an empty string there.
        /// </summary>
        public Visibility AssignedInterfaceTypesVisibility
        {
            get
            {
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    return Visibility.Visible;
                }
                else
                {
                    //assigned to solids
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// The note is visible only in macro element mode, when the macro element and its
        /// ElementType are both set. In solids mode it is always collapsed.
        /// </summary>
        public Visibility NoteVisibility
        {
            get
            {
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    if (ConstructionProcess.MacroElement == null || 
                        ConstructionProcess.MacroElement.ElementType == null)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Singular in macro element mode, where one element type is shown, and plural for solids,
        /// where several may be listed.
        /// </summary>
        public string AssignedBETypesLabel => ConstructionProcess.AssignableToMacroElement ? "Building el. type:" : "Building el. types:";
        public string AssignedBETypesContent
        {
            get
            {
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    if (ConstructionProcess.MacroElement == null ||
                        ConstructionProcess.MacroElement.ElementType == null)
                    {
                        return _noneKeyword;
                    }
                    else
                    {
                        //return id of the element type of the macro element
                        return ConstructionProcess.MacroElement.ElementType.Id.ToString();
                    }
                }
                else
                {
                    //assigned to solids
                    HashSet<Data.ElementTypes.ElementType> et = new HashSet<Data.ElementTypes.ElementType>();
                    // A HashSet keeps the element types distinct. Example: three solids typed A, A
                    // and untyped yield one entry, so the id of A is listed once and the untyped
                    // solid is skipped.
                    foreach (GmObject o in ConstructionProcess.Geometry)
                    {
                        if (o.ElementType != null) et.Add(o.ElementType);
                    }
                    // Count cannot be negative, so this is the empty case: no assigned solid
                    // carries an element type, or no solid is assigned.
                    if (et.Count <= 0)
                        return _noneKeyword;
                    else
                    {
                        //return ids of element types of solids
                        return ConvertHelper.ToStringSeparatedByComma(et.Select(e => e.Id).ToArray());
                    }
                }
            }
        }
        public string AssignedInterfaceTypesContent
        {
            get
            {
                if (ConstructionProcess.AssignableToMacroElement)
                {
                    //assigned to macro element
                    if (ConstructionProcess.MacroElement == null ||
                        ConstructionProcess.MacroElement.InterfaceType == null)
                    {
                        return _noneKeyword;
                    }
                    else
                    {
                        //return id of the interface type of the macro element
                        return ConstructionProcess.MacroElement.InterfaceType.Id.ToString();
                    }
                }
                else
                {
                    // In solids mode there is no interface type row, so this row is shown empty
                    // rather than None.
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// This does not check the assignment mode, so in solids mode it still reports a fixed
        /// connection whenever no macro element with an interface type is set.
        /// </summary>
        public string NoteContent
        {
            get 
            { 
                if (ConstructionProcess.MacroElement == null || 
                    ConstructionProcess.MacroElement.InterfaceType == null )
                {
                    return "None (fixed connection)";
                }
                else
                {
                    // Example: an interface type with id 5 yields "ID = 5 (connection using
                    // interface elements)".
                    return string.Format("ID = {0} (connection using interface elements)", ConstructionProcess.MacroElement.InterfaceType.Id);
                }
            }
        }

        /// <summary>
        /// Changing the mode alters almost every derived label, visibility and the save button
        /// text, and the trajectory items of the common properties, so all of them are raised here.
        /// </summary>
        public bool AssignableToMacroElement
        {
            get { return ConstructionProcess.AssignableToMacroElement; }
            set
            {
                if (ConstructionProcess.AssignableToMacroElement != value)
                {
                    // The model is switched before scripting and before any notification, so every
                    // getter raised below already reads the new mode.
                    ConstructionProcess.AssignableToMacroElement = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.AssignableToMacroElement), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    //update CommonPropertiesViewModel properties
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.TrajectoryPath));
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.TrajectoryDefinition));
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.GCodeItemsVisibility));
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.IsEnabledTrajectoryDefinition));
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.CanChangeTrajectoryPath));

                    RaisePropertyChanged(() => AssignableToMacroElement);
                    RaisePropertyChanged(() => AssignedSolidsLabel);
                    RaisePropertyChanged(() => AssignedSolidsContent);

                    RaisePropertyChanged(() => AssignedBETypesVisibility);
                    RaisePropertyChanged(() => AssignedInterfaceTypesVisibility);
                    RaisePropertyChanged(() => NoteVisibility);
                    RaisePropertyChanged(() => AssignedBETypesLabel);
                    RaisePropertyChanged(() => AssignedBETypesContent);
                    RaisePropertyChanged(() => AssignedInterfaceTypesContent);
                    RaisePropertyChanged(() => NoteContent);
                    RaisePropertyChanged(() => SaveButtonLabel);

                    // The overwrite visibility, the enabled state and the internal connections
                    // visibility all read AssignableToMacroElement, so they change with the mode
                    // as well.
                    RaisePropertyChanged(() => OverwriteMacroElementPropertiesVisibility);
                    RaisePropertyChanged(() => IsEnabledMacroElementProperties);

                    RaisePropertyChanged(() => InternalConnectionsVisibility);
                }
            }
        }

        /// <summary>
        /// The value is stored without any range check here. Limits come from the rules merged in
        /// SetRules, which OnPropertyChanged applies for the name "Velocity" right after this
        /// notification.
        /// </summary>
        public double Velocity
        {
            get { return ConstructionProcess.Velocity; }
            set
            {
                if (ConstructionProcess.Velocity != value)
                {
                    ConstructionProcess.Velocity = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.Velocity), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Velocity);
                }
            }
        }
        /// <summary>
        /// A unit change also raises the value, because the displayed number is shown in the new
        /// unit.
        /// </summary>
        public string VelocityUnit
        {
            get { return ConstructionProcess.VelocityUnit; }
            set
            {
                if (ConstructionProcess.VelocityUnit != value)
                {
                    ConstructionProcess.VelocityUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.VelocityUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Velocity);
                    RaisePropertyChanged(() => VelocityUnit);
                }
            }
        }

        /// <summary>
        /// This follows the same order as Velocity: write the model, record the script, notify.
        /// Validation follows the notification.
        /// </summary>
        public double TimeBetweenLayers
        {
            get { return ConstructionProcess.TimeBetweenLayers; }
            set
            {
                if (ConstructionProcess.TimeBetweenLayers != value)
                {
                    ConstructionProcess.TimeBetweenLayers = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.TimeBetweenLayers), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => TimeBetweenLayers);
                }
            }
        }
        /// <summary>
        /// Raising TimeBetweenLayers as well also validates the value again, since
        /// OnPropertyChanged runs Validate once for each property name raised.
        /// </summary>
        public string TimeBetweenLayersUnit
        {
            get { return ConstructionProcess.TimeBetweenLayersUnit; }
            set
            {
                if (ConstructionProcess.TimeBetweenLayersUnit != value)
                {
                    ConstructionProcess.TimeBetweenLayersUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.TimeBetweenLayersUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => TimeBetweenLayers);
                    RaisePropertyChanged(() => TimeBetweenLayersUnit);
                }
            }
        }

        /// <summary>
        /// The value can be edited and scripted in any mode, although its row is shown only when
        /// InterfaceThicknessVisibility is Visible.
        /// </summary>
        public double InterfaceThickness
        {
            get { return ConstructionProcess.InterfaceThickness; }
            set
            {
                if (ConstructionProcess.InterfaceThickness != value)
                {
                    ConstructionProcess.InterfaceThickness = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.InterfaceThickness), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InterfaceThickness);
                }
            }
        }
        /// <summary>
        /// Like the other unit setters, this raises the paired value too, so the value is
        /// redisplayed and validated again.
        /// </summary>
        public string InterfaceThicknessUnit
        {
            get { return ConstructionProcess.InterfaceThicknessUnit; }
            set
            {
                if (ConstructionProcess.InterfaceThicknessUnit != value)
                {
                    ConstructionProcess.InterfaceThicknessUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.InterfaceThicknessUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InterfaceThickness);
                    RaisePropertyChanged(() => InterfaceThicknessUnit);
                }
            }
        }

        /// <summary>
        /// Interface thickness matters only for a g-code model that connects through interface
        /// elements.
        /// </summary>
        public Visibility InterfaceThicknessVisibility
        {
            get
            {
                // Example: macro element mode with a macro element but no InterfaceType collapses
                // the row. The row shows only when all three conditions are met.
                if (ConstructionProcess.AssignableToMacroElement == false || 
                    ConstructionProcess.MacroElement == null || 
                    ConstructionProcess.MacroElement.InterfaceType == null)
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
        /// The script is written only after the confirmation, so a cancelled switch leaves no trace
        /// in the history.
        /// </summary>
        public bool OverwriteMacroElementProperties
        {
            get { return ConstructionProcess.OverwriteMacroElementProperties; }
            set
            {
                if (ConstructionProcess.OverwriteMacroElementProperties != value)
                {
                    // Only switching off can prompt, because the g-code model's properties then
                    // replace the process's own. Switching on proceeds at once.
                    if (value == false)
                    {
                        //before override the macro element properties, perform check                       
                        if (ConstructionProcess.MacroElement != null &&
                        ConstructionProcess.CommonProperties.IsSameAs(ConstructionProcess.MacroElement.Printer3dSettings.CommonProperties) == false)
                        {
                            //override
                            var result = MessageBoxStd.Warning("Current properties will be overwritten by g-code model properties and your changes will be lost.\nDo you agree?", MessageBoxButton.OKCancel);
                            if (result != MessageBoxResult.OK)
                            {
                                // Cancel returns before the model, the script history or any
                                // notification is touched.
                                return;
                            }
                        }                        
                    }

                    ConstructionProcess.OverwriteMacroElementProperties = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmConstructionProcess.OverwriteMacroElementProperties), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    //important! because of override the macro element properties
                    CommonPropertiesVM.RaisePropertyChanged(nameof(MacroElementCommonPropertiesViewModel.TrajectoryPath));

                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// This reads the view model's AssignableToMacroElement, which reads the model, so it
        /// reflects the new mode as soon as the mode setter has written it.
        /// </summary>
        public Visibility OverwriteMacroElementPropertiesVisibility
        {
            get
            {
                if (AssignableToMacroElement == false)
                {
                    //assigned to solids
                    return Visibility.Collapsed;
                }
                else
                {
                    //assigned to macro element
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Properties are editable for solids always, and for a g-code model only when it is set to
        /// overwrite the model's own properties.
        /// </summary>
        public bool IsEnabledMacroElementProperties => OverwriteMacroElementProperties || AssignableToMacroElement == false;

        //=====================================================
        //InternalConnections
        
        public Visibility InternalConnectionsVisibility
        {
            // The internal connection settings are shown only in macro element mode. In solids
            // mode their values stay on the model and their setters still record scripts.
            get
            {
                if (AssignableToMacroElement)
                {
                    //assigned to macro element
                    return Visibility.Visible;
                }
                else
                {
                    //assigned to solids
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The internal connection setters script through the construction process, naming the
        /// property of AmInternalConnections.
        /// </summary>
        public bool SplitLists
        {
            get { return InternalConnections.SplitLists; }
            set
            {
                if (InternalConnections.SplitLists != value)
                {
                    InternalConnections.SplitLists = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.SplitLists), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => SplitLists);
                }
            }
        }

        /// <summary>
        /// This setter does not compare the value with MaximalLevel. Only the merged validation
        /// rules run afterwards for this property name.
        /// </summary>
        public double MinimalLevel
        {
            get { return InternalConnections.MinimalLevel; }
            set
            {
                if (InternalConnections.MinimalLevel != value)
                {
                    InternalConnections.MinimalLevel = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.MinimalLevel), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MinimalLevel);
                }
            }
        }
        /// <summary>
        /// The paired MinimalLevel is raised first, so the value is redisplayed and validated again
        /// under the new unit.
        /// </summary>
        public string MinimalLevelUnit
        {
            get { return InternalConnections.MinimalLevelUnit; }
            set
            {
                if (InternalConnections.MinimalLevelUnit != value)
                {
                    InternalConnections.MinimalLevelUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.MinimalLevelUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MinimalLevel);
                    RaisePropertyChanged(() => MinimalLevelUnit);
                }
            }
        }

        public double MaximalLevel
        {
            get { return InternalConnections.MaximalLevel; }
            set
            {
                if (InternalConnections.MaximalLevel != value)
                {
                    InternalConnections.MaximalLevel = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.MaximalLevel), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MaximalLevel);
                }
            }
        }
        /// <summary>
        /// This mirrors MinimalLevelUnit: the value, then the unit, are raised and each is
        /// validated in turn.
        /// </summary>
        public string MaximalLevelUnit
        {
            get { return InternalConnections.MaximalLevelUnit; }
            set
            {
                if (InternalConnections.MaximalLevelUnit != value)
                {
                    InternalConnections.MaximalLevelUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.MaximalLevelUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MaximalLevel);
                    RaisePropertyChanged(() => MaximalLevelUnit);
                }
            }
        }

        /// <summary>
        /// The count is stored as given. Zero or negative values are not rejected by the setter,
        /// only by whatever the merged rules check.
        /// </summary>
        public int NumberOfLevels
        {
            get { return InternalConnections.NumberOfLevels; }
            set
            {
                if (InternalConnections.NumberOfLevels != value)
                {
                    InternalConnections.NumberOfLevels = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess, 
                                                                                                                          nameof(AmInternalConnections.NumberOfLevels), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => NumberOfLevels);
                }
            }
        }

        /// <summary>
        /// This is a length with its own unit property. It is scripted under the
        /// AmInternalConnections property name with the process as target.
        /// </summary>
        public double Distance
        {
            get { return InternalConnections.Distance; }
            set
            {
                if (InternalConnections.Distance != value)
                {
                    InternalConnections.Distance = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.Distance), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Distance);
                }
            }
        }
        /// <summary>
        /// Changing the unit raises Distance as well as DistanceUnit, so both are validated again.
        /// </summary>
        public string DistanceUnit
        {
            get { return InternalConnections.DistanceUnit; }
            set
            {
                if (InternalConnections.DistanceUnit != value)
                {
                    InternalConnections.DistanceUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.DistanceUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Distance);
                    RaisePropertyChanged(() => DistanceUnit);
                }
            }
        }

        /// <summary>
        /// The value is stored and scripted without a range check. Bounds, if any, come from the
        /// internal connection rules merged in SetRules.
        /// </summary>
        public double SearchRadius
        {
            get { return InternalConnections.SearchRadius; }
            set
            {
                if (InternalConnections.SearchRadius != value)
                {
                    InternalConnections.SearchRadius = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.SearchRadius), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => SearchRadius);
                }
            }
        }
        /// <summary>
        /// The paired SearchRadius is raised first, so it is redisplayed and validated under the
        /// new unit.
        /// </summary>
        public string SearchRadiusUnit
        {
            get { return InternalConnections.SearchRadiusUnit; }
            set
            {
                if (InternalConnections.SearchRadiusUnit != value)
                {
                    InternalConnections.SearchRadiusUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.SearchRadiusUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => SearchRadius);
                    RaisePropertyChanged(() => SearchRadiusUnit);
                }
            }
        }

        /// <summary>
        /// This is stored as a double with its own unit property, like the other lengths in this
        /// group.
        /// </summary>
        public double AcceptOutsideElement
        {
            get { return InternalConnections.AcceptOutsideElement; }
            set
            {
                if (InternalConnections.AcceptOutsideElement != value)
                {
                    InternalConnections.AcceptOutsideElement = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.AcceptOutsideElement), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => AcceptOutsideElement);
                }
            }
        }
        /// <summary>
        /// This raises the value and then the unit, matching every other unit setter in this class.
        /// </summary>
        public string AcceptOutsideElementUnit
        {
            get { return InternalConnections.AcceptOutsideElementUnit; }
            set
            {
                if (InternalConnections.AcceptOutsideElementUnit != value)
                {
                    InternalConnections.AcceptOutsideElementUnit = value;

                    var script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess,
                                                                                                                          nameof(AmInternalConnections.AcceptOutsideElementUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => AcceptOutsideElement);
                    RaisePropertyChanged(() => AcceptOutsideElementUnit);
                }
            }
        }

        #endregion Properties

        #region Methods
        private void writeScript(string parameter, object value)
        {
            string script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess, parameter, value));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Rules of the process and of its internal connections are merged so one validation pass
        /// covers both sets of fields.
        /// </summary>
        protected override void SetRules()
        {
            // A new collection is created on each call, so calling SetRules again does not add the
            // same rules twice.
            _rules = new AtenaStudio.Common.Validation.RulesCollection();
            
            // Process rules are appended first and internal connection rules second, so one
            // validation pass covers the fields of both objects.
            _rules.Append(ConstructionProcess.Rules);
            _rules.Append(ConstructionProcess.InternalConnections.Rules);
        }

        protected override void SetLabels()
        {
            _propertyLabels = ConstructionProcess.PropertyLabels;
        }

        /// <summary>
        /// This runs for every notification raised on this view model, including derived ones such
        /// as AssignedSolidsContent. A single mode switch therefore triggers over a dozen Validate
        /// calls, one per name raised.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raising HasErrors is itself a property change; validating on it would re-enter
            // Validate on every error update, so it is skipped.
            if (e.PropertyName == "HasErrors")
                return;

            // The model is published as the validated object only for the duration of Validate, so
            // rules that consult ActiveState see this construction process; it is cleared
            // afterwards so later validation elsewhere does not pick it up.
            ActiveState.ValidatedObject = this.Model;
            // Validate receives only the property name, so it is the merged rules collection that
            // decides whether that name has any rules to check.
            Validate(e.PropertyName);
            ActiveState.ValidatedObject = null;
        }

        /// <summary>
        /// Detach the handler subscribed in both constructors so the view model does not keep
        /// validating after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PropertyChanged -= OnPropertyChanged;
            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
