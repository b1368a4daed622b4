/*
 * Models an analysis monitor that is tied to a list of geometry objects (points, curves, surfaces,
 * solids or reinforcement curves) and turns its settings into INP command text. InpString writes a
 * header comment and then picks one of two writers. With one geometry, WriteInpString builds an
 * OUTPUT block for it alone. With several, WriteInpStringMathMonitor first merges them into a
 * macro selection and writes one OUTPUT block on that selection. OutputCommandString emits a
 * separate DATA LIST reference built from the same name and the same iteration/step choice. The
 * geometry list and the id array _geometryLinkId are kept in step by UpdateLinkIds. Serialization
 * writes the ids, DeserializeFromProject stores them without resolving them, and Link must be
 * called afterwards to turn them back into geometry objects.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using AtenaStudio.Common;
    using AtenaStudio.Localization;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using Color = System.Windows.Media.Color;

    /// <summary>
    /// Serialize reads the SerializeName value through AttributeHelper and uses it as the XML
    /// element name, so changing it changes the element written for every monitor.
    /// </summary>
    [SerializeName("AmMonitor")]
    [ClassDisplayString("Monitor")]
    public sealed class AmMonitor : AmObject, ISerializableObject, ILinked, IDrawable, ICreateClone<AmMonitor>
    {
        /// <summary>
        /// For a point whose nearest element is IP or Node, WriteInpString fills this template with
        /// the point id and its X, Y and Z from DataCenter.GmPoints. It fills the next template
        /// with the same id and the element group id range. The selection NODE_NEAREST_{id} defined
        /// there must match the name that _NODE_NEAREST_SELECTION_NAME_DEF refers to later.
        /// </summary>
        private const string _GENERATE_NODE_CMD_DEF = "MACRO_JOINT COORDINATES {0} {1} {2} {3}";
        private const string _GENERATE_NODE_CMD_EXEC = "SELECTION \"NODE_NEAREST_{0}\" GENERATE GNODE NEAREST MACRO NODES {0} {1} EXECUTE";
        private const string _CMD_OUTPUT = "OUTPUT NAME \"{0}\" ";
        private const string _MONITOR_LOC_EACH_ITERATION = "   MONITOR_1 EACH ITERATION {0}";
        private const string _MONITOR_LOC_EACH_STEP = "   MONITOR_2 EACH STEP {0}";
        private const string _SELECTION_NAME_FOR_EMBEDDED_POINT = "   LOCATION NODES NODE AT SELECTION \"$N$BR{0}\"";
        private const string _NODE_NEAREST_SELECTION_NAME_DEF = "   LOCATION NODES NODE MULTI_SELECTION AT \"NODE_NEAREST_{0}\"";
        private const string _SELECTION_NAME_DEF = "   LOCATION NODES NODE AT SELECTION \"{0}\"";
        /// <summary>
        /// This suffix is appended to T3D selection names for every subject except points. For
        /// example, a selection "S1" becomes "S1_&amp;T" for a curve monitor, while a point monitor
        /// keeps "S1".
        /// </summary>
        private const string _MONITOR_SELECTION_SUFFIX = "_&T";
        private const string _DATA_LIST_PLACEHOLDER = "   DATA LIST";
        private const string _DATA_LIST_END = "   END ; ";
        /// <summary>
        /// The macro selection is named after the monitor, and _MONITOR_LOC_MACRO_SELECTION refers
        /// to it by the same pattern. If one of the two texts changes, the other must change with
        /// it, or the LOCATION line will name a selection that was never defined.
        /// </summary>
        private const string _MACRO_SELECTION = "SELECTION \"MonitorSelection - {0}\"";
        private const string _SOFT_INSERT_MACRO_SELECTION_FOR_EMBEDDED_POINT = "   SOFT INSERT \"$N$BR{0}\"";
        private const string _SOFT_INSERT_MACRO_SELECTION = "   SOFT INSERT \"{0}\"";
        private const string _MONITOR_LOC_MACRO_SELECTION = "   LOCATION NODES NODE AT SELECTION \"MonitorSelection - {0}\"";
        /// <summary>
        /// OutputCommandString concatenates this text, one seed prefix and the monitor name. For
        /// example, a monitor "M1" with DrawEachIteration set gives the data list name
        /// MONITOR_SET_1_M1, and one without it gives MONITOR_SET_2_M1.
        /// </summary>
        private const string _CMD_DATA_LIST_PLACEHOLDER = "OUTPUT LOCATION OUTPUT_DATA DATA LIST \"";
        private const string _SEED_PREFIX_EACH_ITERATION = "MONITOR_SET_1_";
        private const string _SEED_PREFIX_EACH_STEP = "MONITOR_SET_2_";

        /// <summary>
        /// These snapshot fields are filled by SaveDrawableState and read back by
        /// RestoreDrawableState. Nothing else reads or writes them.
        /// </summary>
        private bool _savedIsVisible;     
        private bool _savedIsFrozen;
        private bool _savedIsFocused;
        private bool _savedIsHighlighted;
        private bool _savedIsShownLabel;

        /// <summary>
        /// Gets the subjects
        /// </summary>
        private List<GmObject> _assignedGeometry;

        /// <summary>
        /// Gets or sets nearest element
        /// </summary>
        private NearestElement _nearestElement;

        /// <summary>
        /// Gets or sets nearest element type
        /// </summary>
        private NearestElementType _nearestElementType;

        /// <summary>
        /// Gets or sets output data type
        /// </summary>
        private OutputDataType _outputDataType;

        /// <summary>
        /// Gets or sets information if it will be drawn in each iteration
        /// </summary>
        private bool _drawEachIteration;

        /// <summary>
        /// Gets or sets a value indicating whether component 1
        /// </summary>
        private bool _component1;

        /// <summary>
        /// Gets or sets a value indicating whether component 2
        /// </summary>
        private bool _component2;

        /// <summary>
        /// Gets or sets a value indicating whether component 3
        /// </summary>
        private bool _component3;

        /// <summary>
        /// Gets or sets a value indicating whether component 4
        /// </summary>
        private bool _component4;

        /// <summary>
        /// Gets or sets a value indicating whether component 5
        /// </summary>
        private bool _component5;

        /// <summary>
        /// Gets or sets a value indicating whether component 6
        /// </summary>
        private bool _component6;

        /// <summary>
        /// Gets or sets math operation
        /// </summary>
        private MathOperation _mathOperation;

        /// <summary>
        /// These are the backing fields for IsFocused, IsHighlighted and IsShownLabel. The matching
        /// Set* methods read them before and after setting the property to report whether the value
        /// changed.
        /// </summary>
        private bool _isFocused;
        private bool _isHiglighted;
        private bool _isShownLabel;

        /// <summary>
        /// Gets or sets the IDs of geometry which will be linked after deserialization.
        /// </summary>
        private int[] _geometryLinkId;

        /// <summary>
        /// Get INP as string
        /// </summary>
        /// <returns>string representation of monitor</returns>
        public string InpString()
        {
            // With no geometry nothing is written, not even the header comment. This check also
            // keeps First() on the header line from running on an empty list.
            if (AssignedGeometry.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder stringBuilder = new StringBuilder();
            List<string> formattedIds = new List<string>();
            foreach (GmObject geometry in AssignedGeometry)
            {
                // An unnamed geometry is listed by its id and a named one by its id and quoted
                // name. For example, id 7 named Top and unnamed id 8 give the entries 7 ("Top")
                // and 8, which are then joined with commas.
                if (string.IsNullOrEmpty(geometry.Name))
                {
                    formattedIds.Add(geometry.Id.ToString());
                }
                else
                {
                    formattedIds.Add(string.Format("{0} (\"{1}\")", geometry.Id, geometry.Name));
                }
            }
            string idsString = formattedIds.ToArray().ToStringSeparatedByComma();
            // The geometry subject shown in the header comes from the first geometry only.
            stringBuilder.FormatAppendLine("// Monitor \"{0}\": Geometry subject = {1}, Geometry IDs (Names) = {2}", this.Name, this.AssignedGeometry.First().GmObjectType.ToString(), idsString);

            // Two or more geometries go through one merged macro selection and a single OUTPUT
            // block. Exactly one goes through WriteInpString, so the loop below runs once.
            if (this.AssignedGeometry.Count() > 1)
            {
                stringBuilder.Append(WriteInpStringMathMonitor());
            }
            else
            {
                foreach (GmObject geometry in AssignedGeometry)
                {
                    stringBuilder.Append(WriteInpString(geometry));
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds one OUTPUT block for a single geometry in this order: the optional nearest-node
        /// generation for points, the OUTPUT name line, the MONITOR line with the math operation,
        /// one LOCATION line, then a DATA LIST with one ITEM per enabled component and a closing
        /// END.
        /// </summary>
        private string WriteInpString(GmObject geometry)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int geometryId = geometry.Id;

            if (SubjectType == MonitorSubject.Point)
            {
                // The nearest-node generation runs only for point subjects whose NearestElement is
                // IP or Node. It must come before the LOCATION line, because that line refers to
                // the NODE_NEAREST_{id} selection defined here.
                if (NearestElement == NearestElement.IP || NearestElement == NearestElement.Node)
                    {
                    stringBuilder.FormatInvariantAppendLine(_GENERATE_NODE_CMD_DEF, geometryId, DataCenter.Instance.GmPoints[geometryId].X, DataCenter.Instance.GmPoints[geometryId].Y, DataCenter.Instance.GmPoints[geometryId].Z);
                    stringBuilder.FormatInvariantAppendLine(_GENERATE_NODE_CMD_EXEC, geometryId, ElementType.GetElementGroupIdRange());
                stringBuilder.FormatAppendLine("");
            }
            }

            stringBuilder.FormatInvariantAppendLine(_CMD_OUTPUT, this.Name);
            // DrawEachIteration chooses between MONITOR_1 EACH ITERATION and MONITOR_2 EACH STEP.
            // OutputCommandString makes the same choice for its seed prefix (set 1 versus set 2),
            // so the two writers follow the same flag.
            if (DrawEachIteration)
            {
                stringBuilder.FormatInvariantAppendLine(_MONITOR_LOC_EACH_ITERATION, MathOperation.GetInpName());
            }
            else
            {
                stringBuilder.FormatInvariantAppendLine(_MONITOR_LOC_EACH_STEP, MathOperation.GetInpName());
            }

            // The LOCATION line is chosen in this order: reinforcement bar, then nearest IP/Node,
            // then the geometry's AmSelection, then its T3D selection name. The nearest IP/Node
            // branch is reached for every non-reinforcement subject, while the node generation
            // above runs only for points.
            if (this.SubjectType == MonitorSubject.Reinforcement)
            {
                // ElementGroupCurveDictionary maps a curve id to a bar index, which is written one
                // higher. For example, a stored value of 0 becomes selection $N$BR1.
                if (ElementType.ElementGroupCurveDictionary.TryGetValue(geometry.Id, out int bar))
                {
                    stringBuilder.FormatInvariantAppendLine(_SELECTION_NAME_FOR_EMBEDDED_POINT, bar + 1);
                }
                else
                {
                    // For a curve with no group entry, the block still gets a LOCATION line with
                    // question marks in place of the selection name, and the error goes to the
                    // log.
                    stringBuilder.FormatInvariantAppendLine("   LOCATION NODES NODE AT SELECTION ??");
                    ActiveState.Log.Error("Error writing monitor to INP file", $"Writing monitor ended with an error due to unknown GROUP ID for curve (id={geometry.Id}).");
                }
            }
                else if (NearestElement == NearestElement.IP || NearestElement == NearestElement.Node)
                {
                stringBuilder.FormatInvariantAppendLine(_NODE_NEAREST_SELECTION_NAME_DEF, geometryId);   
                }
                        else if (geometry.AmSelection != null)
                        {
                stringBuilder.FormatInvariantAppendLine(_SELECTION_NAME_DEF, geometry.GetAmSelectionName());
                        }
                        else
                        {
                    // An empty T3D selection name means the geometry has no selection to refer to.
                    // In that case only the error is logged, and the block continues without any
                    // LOCATION line.
                    var selection = geometry.T3dSelectionName();
                            if (selection != string.Empty)
                            {                         
                    stringBuilder.FormatInvariantAppendLine(_SELECTION_NAME_DEF, selection + (SubjectType == MonitorSubject.Point ? "" : _MONITOR_SELECTION_SUFFIX));
                            }
                            else
                            {
                                ActiveState.Log.Error("Vertex is not fixed to geometry", $"Vertex (id={geometry.Id}) must be fixed to curve, surface or solid. If there is a monitor, use the nearest IP/node.");
                            }
                        }

                    // Each enabled component adds one ITEM line, always in the order 1 to 6. For
                    // example, with Component1 and Component3 set and an output name X, the list
                    // holds "X" ITEM AT 1 and "X" ITEM AT 3. With none set, DATA LIST is followed
                    // directly by END.
                    string name = OutputDataType.GetInpName();
                    stringBuilder.AppendLine(_DATA_LIST_PLACEHOLDER);
                    if (Component1)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 1 ");
                    }

                    if (Component2)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 2 ");
                    }

                    if (Component3)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 3 ");
                    }

                    if (Component4)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 4 ");
                    }

                    if (Component5)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 5 ");
                    }

                    if (Component6)
                    {
                        stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 6 ");
                    }

            // END closes both the DATA LIST and the OUTPUT block, and it is written even when no
            // component line was added.
            stringBuilder.AppendLine(_DATA_LIST_END); 
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gathers all assigned geometry into one macro selection with SOFT INSERT lines and
        /// applies REMOVE_DUPLICATES to it. It then writes one OUTPUT block whose LOCATION is that
        /// selection. Unlike the single-geometry path, NearestElement is never consulted here, so
        /// no nearest nodes are generated.
        /// </summary>
        private string WriteInpStringMathMonitor()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            stringBuilder.FormatInvariantAppendLine(_MACRO_SELECTION, this.Name.ToString());
            // Each geometry is resolved the same way as in WriteInpString: the reinforcement bar
            // first, then AmSelection, then the T3D name with the non-point suffix.
            foreach (GmObject geometry in AssignedGeometry)
            {
                if (this.SubjectType == MonitorSubject.Reinforcement)
                {
                    if (ElementType.ElementGroupCurveDictionary.TryGetValue(geometry.Id, out int bar))
                    {
                        stringBuilder.FormatInvariantAppendLine(_SOFT_INSERT_MACRO_SELECTION_FOR_EMBEDDED_POINT, bar + 1);
                    }
                    else
                    {
                        // An unknown curve still leaves a SOFT INSERT line, with question marks in
                        // place of the name, next to the logged error.
                        stringBuilder.FormatInvariantAppendLine("   SOFT INSERT ??");
                        ActiveState.Log.Error("Error writing monitor to INP file", $"Writing monitor ended with an error due to unknown GROUP ID for curve (id={geometry.Id}).");
                    }
                }
                else if (geometry.AmSelection != null)
                {
                    stringBuilder.FormatInvariantAppendLine(_SOFT_INSERT_MACRO_SELECTION, geometry.GetAmSelectionName());
                }
                else
                {
                    var selection = geometry.T3dSelectionName();
                    if (selection != string.Empty)
                    {
                        // An empty T3D name logs an error and inserts nothing for that geometry,
                        // so the merged selection simply lacks it.
                        stringBuilder.FormatInvariantAppendLine(_SOFT_INSERT_MACRO_SELECTION, selection + (SubjectType == MonitorSubject.Point ? "" : _MONITOR_SELECTION_SUFFIX));
                    }
                    else
                    {
                        ActiveState.Log.Error("Vertex is not fixed to geometry", $"Vertex (id={geometry.Id}) must be fixed to curve, surface or solid. If there is a monitor, use the nearest IP/node.");
                    }
                }
            }

            stringBuilder.AppendLine();
            // REMOVE_DUPLICATES follows all inserts, so geometries that share a selection name or
            // overlapping nodes end up once in the merged selection.
            stringBuilder.AppendLine("   REMOVE_DUPLICATES");
            stringBuilder.AppendLine();
            stringBuilder.FormatInvariantAppendLine(_CMD_OUTPUT, this.Name.ToString());

            if (DrawEachIteration)
            {
                stringBuilder.FormatInvariantAppendLine(_MONITOR_LOC_EACH_ITERATION, MathOperation.GetInpName());
            }
            else
            {
                stringBuilder.FormatInvariantAppendLine(_MONITOR_LOC_EACH_STEP, MathOperation.GetInpName());
            }

            // This LOCATION line refers to the macro selection opened above under the same monitor
            // name. The DATA LIST that follows is built exactly as in WriteInpString.
            stringBuilder.FormatInvariantAppendLine(_MONITOR_LOC_MACRO_SELECTION, this.Name.ToString());
            stringBuilder.AppendLine(_DATA_LIST_PLACEHOLDER);

            string name = OutputDataType.GetInpName();

            if (Component1)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 1 ");
            }

            if (Component2)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 2 ");
            }

            if (Component3)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 3 ");
            }

            if (Component4)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 4 ");
            }

            if (Component5)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 5 ");
            }

            if (Component6)
            {
                stringBuilder.AppendLine("      \"" + name + "\" ITEM AT 6 ");
            }

            stringBuilder.AppendLine(_DATA_LIST_END); 
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Get INP as string
        /// </summary>
        /// <returns>string representation of output command</returns>
        public string OutputCommandString()
        {
            // The output is independent of the assigned geometry: a blank line and then one OUTPUT
            // line that names the data list through the seed prefix and the monitor name.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("");
            stringBuilder.FormatInvariantAppend(_CMD_DATA_LIST_PLACEHOLDER);
            if (DrawEachIteration)
            {
                stringBuilder.Append($"{_SEED_PREFIX_EACH_ITERATION}");
            }
            else
            {
                stringBuilder.Append($"{_SEED_PREFIX_EACH_STEP}");
            }

            stringBuilder.FormatInvariantAppendLine("{0}\" End ; ", this.Name.ToString());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// These events are static, so one subscription hears every monitor. The sender is the
        /// monitor that changed and the event args are null.
        /// </summary>
        public static event EventHandler IsSelectedChanged;
        public static event EventHandler IsVisibleChanged;
        public static event EventHandler IsShownLabelChanged;
        public static event EventHandler ColorChanged;

        #region Static
        public static readonly string RootName = "Monitor";

        /// <summary>
        /// Prototype returns index 1 for a point monitor with exactly one geometry and index 0 in
        /// every other case.
        /// </summary>
        public static string[] PrototypesConst = new[]{ "CcMonitor", "CcOnePointMonitor" };
        #endregion
        #region Fields
        /// <summary>
        /// Gets the color of item
        /// </summary>
        private Color _color = System.Windows.Media.Colors.DarkOrange;

        /// <summary>
        /// New monitors start visible. A second, deserialized monitor gets its visibility from
        /// whatever code sets IsVisible, since DeserializeFromProject does not read it.
        /// </summary>
        private bool _isVisible = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Unless a project is being deserialized, imported or scripted, a new monitor copies the
        /// label setting from the last monitor in DataCenter.AmMonitors. The copy can only switch
        /// the label on; a missing last monitor, or one with its label hidden, leaves the default.
        /// </summary>
        public AmMonitor(MonitorSubject subjectType, string name = null) : base(true)
        {
            if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting)
            {
                // set value from last monitor (last monitor in list)
                AmMonitor lastMonitor = DataCenter.Instance.AmMonitors.LastOrDefault();
                if (lastMonitor != null && lastMonitor.IsShownLabel)
                {
                    this.IsShownLabel = true;
                }
            }

            this.SubjectType = subjectType;

            // A null name leaves _name as the base constructor set it.
            if (name != null)
            {
                _name = name;
            }

            // The list is created last, so geometry is added later through AddGeometrySubject or
            // Link.
            _assignedGeometry = new List<GmObject>();
        }

        // copy constructor
        public AmMonitor(AmMonitor monitor, CloneTypes cloneType) : base(monitor, cloneType)
        {
            // Copies every monitor setting and starts with an empty geometry list. The clone type
            // then decides whether the geometry itself, only its ids, or nothing is carried over.
            this.SubjectType = monitor.SubjectType;
        
                    _nearestElement = monitor.NearestElement;
                    _nearestElementType = monitor.NearestElementType;
                    _outputDataType = monitor.OutputDataType;
                    _drawEachIteration = monitor.DrawEachIteration;
                    _assignedGeometry = new List<GmObject>();
                    _component1 = monitor.Component1;
                    _component2 = monitor.Component2;
                    _component3 = monitor.Component3;
                    _component4 = monitor.Component4;
                    _component5 = monitor.Component5;
                    _component6 = monitor.Component6;
                    _mathOperation = monitor.MathOperation;
            this.CanAssignOnlyToSelection = monitor.CanAssignOnlyToSelection;

            switch (cloneType)
                    {
                        // WithLinks copies the list into a new one that holds the same geometry
                        // objects. The geometry side is not told about the new monitor, so only
                        // this side holds the link.
                        case CloneTypes.WithLinks:
                            _assignedGeometry = monitor.AssignedGeometry.ToList();
                            this.UpdateLinkIds();
                            break;

                        // WithLinkIds keeps only the ids, null when there are none, and leaves the
                        // list empty. Link must run later to resolve them against DataCenter.
                        case CloneTypes.WithLinkIds:
                            _geometryLinkId = monitor.AssignedGeometry.Count > 0 ? monitor.AssignedGeometry.Select(g => g.Id).ToArray() : null;
                            break;

                // WithoutLinks leaves the list empty, so UpdateLinkIds sets _geometryLinkId to
                // null and a later Link finds nothing.
                case CloneTypes.WithoutLinks:
                    this.UpdateLinkIds();
                    break;
            }
        }
        #endregion

        #region Properties

        public string Prototype
        {
            get
            {
                if (this.SubjectType == MonitorSubject.Point &&
                     AssignedGeometry.Count == 1)
                {
                    return PrototypesConst[1];
                }

                return PrototypesConst[0];
            }
        }

        public bool IsModified { get; set; }

        public bool IsMine { get; set; }

        /// <summary>
        /// Gets the subject type
        /// </summary>
        public MonitorSubject SubjectType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether there is assigned geometry.
        /// </summary>
        public bool HasAssignedGeometry
        {
            get
            {
                // This reads the field directly and gives the same result as checking
                // AssignedGeometry.Count.
                return this._assignedGeometry.Count > 0;
            }
        }

        /// <summary>
        /// Gets the subjects
        /// </summary>
        public List<GmObject> AssignedGeometry
        {
            get { return this._assignedGeometry; }
        }

        /// <summary>
        /// Gets string with assigned geometry ids.
        /// </summary>
        public string AssignedGeometryText
        {
            get
            {
                if (this._assignedGeometry.Count <= 0)
                {
                    return null;
                }

                // The text is null when there is no geometry. Otherwise it shows the count in
                // parentheses and the ids in ascending order. For example, ids 9, 2 and 5 give
                // "(3): " followed by 2, 5 and 9, separated by commas.
                return string.Format("({0}): {1}", this._assignedGeometry.Count, this._assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }
        }

        /// <summary>
        /// Get graphic symbol
        /// </summary>
        public GraphicsSymbol GraphicsSymbol
        {
            get { return GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.Monitor); }
        }

        /// <summary>
        /// Gets or sets color
        /// </summary>
        public Color Color
        {
            get { return this._color; }
            set
            {
                // ColorChanged fires only when SetProperty reports a change, so setting the same
                // color again raises no event.
                if (SetProperty(ref this._color, value))
                {
                    ColorChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets standard color.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> StandardColors
        {
            get { return AtenaStudio.Graphics.ColorScale.ColorScale.StandardColors; }
        }

        /// <summary>
        /// Gets or sets nearest element
        /// </summary>
        public NearestElement NearestElement
        {
            get { return this._nearestElement; }
            set { this.SetProperty(ref this._nearestElement, value); }
        }

        /// <summary>
        /// Gets or sets nearest element type
        /// </summary>
        public NearestElementType NearestElementType
        {
            get { return this._nearestElementType; }
            set { this.SetProperty(ref this._nearestElementType, value); }
        }

        /// <summary>
        /// Gets or sets output data type
        /// </summary>
        public OutputDataType OutputDataType
        {
            get { return this._outputDataType; }
            set { this.SetProperty(ref this._outputDataType, value); }
        }

        /// <summary>
        /// Gets or sets information if it will be drawn in each iteration
        /// </summary>
        public bool DrawEachIteration
        {
            get { return this._drawEachIteration; }
            set { this.SetProperty(ref this._drawEachIteration, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it can be assigned only to a selection.
        /// </summary>
        public bool CanAssignOnlyToSelection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 1
        /// </summary>
        public bool Component1
        {
            get { return this._component1; }
            set { this.SetProperty(ref this._component1, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 2
        /// </summary>
        public bool Component2
        {
            get { return this._component2; }
            set { this.SetProperty(ref this._component2, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 3
        /// </summary>
        public bool Component3
        {
            get { return this._component3; }
            set { this.SetProperty(ref this._component3, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 4
        /// </summary>
        public bool Component4
        {
            get { return this._component4; }
            set { this.SetProperty(ref this._component4, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 5
        /// </summary>
        public bool Component5
        {
            get { return this._component5; }
            set { this.SetProperty(ref this._component5, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether component 6
        /// </summary>
        public bool Component6
        {
            get { return this._component6; }
            set { this.SetProperty(ref this._component6, value); }
        }

        /// <summary>
        /// Gets or sets math operation
        /// </summary>
        public MathOperation MathOperation
        {
            get { return this._mathOperation; }
            set { this.SetProperty(ref this._mathOperation, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is selected
        /// </summary>
        public override bool IsSelected
        {
            get { return this._isSelected; }
            protected set
            {
                // A change in selection is pushed to the highlight of each assigned geometry.
                // IsFocused writes the same geometry highlight flag, so whichever of the two
                // changes last decides the geometry's state.
                if (SetProperty(ref this._isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);

                    foreach (GmObject geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }
        #endregion

        #region Dynamic properties
        /// <inheritdoc />
        public override bool IsValid
        {
            // A monitor is valid only when the base check passes and each assigned geometry is
            // valid. With an empty list, All returns true for the geometry part.
            get { return base.IsValid && IsUsed && this.AssignedGeometry.All(g => g.IsValid); }
        }

        /// <summary>
        /// Gets a value indicating whether is used
        /// </summary>
        public bool IsUsed
        {
            get { return this.AssignedGeometry != null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether item is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return this._isVisible; }
            set
            {
                if (SetProperty(ref this._isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether item is focused
        /// </summary>
        public bool IsFocused
        {
            get { return this._isFocused; }
            private set
            {
                // Like IsSelected, a change in focus sets the highlight of each assigned geometry.
                // Unlike the other flags, focus raises no static event.
                if (SetProperty(ref this._isFocused, value))
                {
                    foreach (GmObject geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether item is highlighted.
        /// </summary>
        public bool IsHighlighted
        {
            get { return this._isHiglighted; }
            // Highlighting touches only this monitor. It raises no static event and does not reach
            // the geometry.
            set { SetProperty(ref this._isHiglighted, value); }
        }

        /// <summary>
        /// Gets object as IDrawable
        /// </summary>
        public IDrawable AsIDrawable
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether label is visible.
        /// </summary>
        public bool IsShownLabel
        {
            get { return this._isShownLabel; }
            set
            {
                if (SetProperty(ref this._isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Get a value indicating whether layer is visible.
        /// No layers for monitors yet, therefore IsLayerVisible is always true.
        /// </summary>
        public bool IsLayerVisible
        {
            get { return true; }
        }
        #endregion

        /// <inheritdoc />
        protected override void SetLabels()
        {
            base.SetLabels();

            // These lines map each property name to its localized label from the Analysis
            // resources, after the base labels have been filled.
            _propertyLabels[nameof(NearestElement)] = Analysis.NearestElement;
            _propertyLabels[nameof(NearestElementType)] = Analysis.NearestElementType;
            _propertyLabels[nameof(OutputDataType)] = Analysis.OutputDataType;
            _propertyLabels[nameof(MathOperation)] = Analysis.MathOperation;
            _propertyLabels[nameof(DrawEachIteration)] = Analysis.DrawEachIteration;
        }

        /// <inheritdoc />
        protected override void SetRules()
        {
            base.SetRules();

            // The monitor-specific rules are appended after the base rules.
            _rules.Append(AmMonitorConstants.Rules);
        }

        /// <inheritdoc />
        public override string GetAutomaticName()
        {
            // The name is chosen from the Monitor prefix while leaving out this monitor's own
            // name, so renaming a monitor does not collide with itself.
            return NamesHelper.GetSuitableName(Analysis.Monitor, DataCenter.Instance.AmMonitors.Where(c => c != this).Select(m => m.Name));
        }

        /// <inheritdoc />
        protected override void SetDefault()
        {
            // The common defaults are applied first and the set for the analysis type second.
            // Transport analysis takes DefaultValuesT, and every other analysis type takes
            // DefaultValuesCDS.
            this.SetDefaultValues(AmMonitorConstants.DefaultValues);

            if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                this.SetDefaultValues(AmMonitorConstants.DefaultValuesT);
            }
            else
            {
                this.SetDefaultValues(AmMonitorConstants.DefaultValuesCDS);
            }
        }

        /// <summary>
        /// Adds subject
        /// </summary>
        /// <param name="geometry">geometry</param>
        /// <param name="crossLink">set cross link</param>
        /// <param name="stamp">undo-redo</param>
        public void AddGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            // When a stamp is given, the monitor's state is saved through AmMonitors before the
            // list changes, so the undo data records the state from before the addition.
            if (stamp != null)
            {
                DataCenter.Instance.AmMonitors.Save(this, stamp);
            }

            // The list does no duplicate check: adding the same geometry twice lists it twice, and
            // its id appears twice in _geometryLinkId.
            this._assignedGeometry.Add(geometry);

            if (crossLink)
            {
                // With crossLink set, the geometry is told about this monitor too. The call passes
                // false for the geometry's own crossLink argument and the same stamp.
                geometry.AddMonitor(this, false, stamp);
            }

            // This refreshes _geometryLinkId from the list, so a later Link rebuilds the same set
            // of geometry.
            this.UpdateLinkIds();

            this.RaisePropertyChanged(() => this.AssignedGeometryText);
        }

        /// <summary>
        /// Removes subject
        /// </summary>
        /// <param name="geometry">geometry</param>
        /// <param name="crossLink">set cross link</param>
        /// <param name="stamp">undo-redo</param>
        public void RemoveGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmMonitors.Save(this, stamp);
            }

            // List.Remove drops only the first occurrence and does nothing if the geometry is
            // absent. The cross-link call below still runs in that case.
            this._assignedGeometry.Remove(geometry);

            if (crossLink)
            {
                geometry.RemoveMonitor(this, false, stamp);
            }

            this.UpdateLinkIds();

            this.RaisePropertyChanged(() => this.AssignedGeometryText);
        }

        /// <summary>
        /// Removes all geometry subjects
        /// </summary>
        /// <param name="crossLink">set cross link</param>
        /// <param name="stamp">undo-redo state manager</param>
        public void RemoveAllGeometrySubjects(bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmMonitors.Save(this, stamp);
            }

            if (crossLink)
            {
                // The loop runs before Clear, so each geometry can still be reached while it is
                // being unlinked.
                foreach (GmObject geometry in this._assignedGeometry)
                {
                    geometry.RemoveMonitor(this, false, stamp);
                }
            }

            this._assignedGeometry.Clear();
            this.UpdateLinkIds();

            this.RaisePropertyChanged(() => this.AssignedGeometryText);
        }

        #region IDrawable implementation

        /// <summary>
        /// Saves drawable state.
        /// </summary>
        public void SaveDrawableState()
        {
            // This records the five display flags so that RestoreDrawableState can bring them back
            // after a temporary change.
            this._savedIsVisible = this.IsVisible;
            this._savedIsFrozen = this.IsFrozen;
            this._savedIsFocused = this.IsFocused;
            this._savedIsHighlighted = this.IsHighlighted;
            this._savedIsShownLabel = this.IsShownLabel;
        }

        /// <summary>
        /// Restores drawable state.
        /// </summary>
        public void RestoreDrawableState()
        {
            // The values are restored through the property setters. Any flag that differs
            // therefore raises its change notification, its static event and, for focus, the
            // geometry highlight update.
            this.IsVisible = this._savedIsVisible;
            this.IsFrozen = this._savedIsFrozen;
            this.IsFocused = this._savedIsFocused;
            this.IsHighlighted = this._savedIsHighlighted;
            this.IsShownLabel = this._savedIsShownLabel;
        }

        /// <summary>
        /// Sets frozen status.
        /// </summary>
        /// <param name="freezingStatus">freezing status to set</param>
        /// <returns>The value indicating whether is frozen has changed.</returns>
        public bool SetFrozen(bool freezingStatus)
        {
            // Returns true only if the frozen state actually changed. For example, calling
            // SetFrozen(true) on a frozen monitor returns false.
            bool originalIsFrozen = this._isFrozen;
            this.IsFrozen = freezingStatus;

            return originalIsFrozen != this._isFrozen;
        }

        /// <summary>
        /// Freeze item.
        /// </summary>
        /// <returns>The value indicating whether is frozen has changed.</returns>
        public bool Freeze()
        {
            return this.SetFrozen(true);
        }

        /// <summary>
        /// Unfreeze item.
        /// </summary>
        /// <returns>The value indicating whether is frozen has changed.</returns>
        public bool Unfreeze()
        {
            return this.SetFrozen(false);
        }

        /// <summary>
        /// Sets visible status.
        /// </summary>
        /// <param name="visibilityStatus">visibility status to set</param>
        /// <returns>The value indicating whether is visible has changed.</returns>
        public bool SetVisible(bool visibilityStatus)
        {
            // Works the same way as SetFrozen: it compares _isVisible before and after, and the
            // IsVisibleChanged event fires only when the two differ.
            bool originalIsVisible = this._isVisible;
            this.IsVisible = visibilityStatus;

            return originalIsVisible != this._isVisible;
        }

        /// <summary>
        /// Show item.
        /// </summary>
        /// <returns>The value indicating whether is visible has changed.</returns>
        public bool Show()
        {
            return this.SetVisible(true);
        }

        /// <summary>
        /// Hide item.
        /// </summary>
        /// <returns>The value indicating whether is visible has changed.</returns>
        public bool Hide()
        {
            return this.SetVisible(false);
        }

        /// <summary>
        /// Sets focused status.
        /// </summary>
        /// <param name="focusStatus">focused status to set</param>
        /// <returns>The value indicating whether is focused has changed.</returns>
        public bool SetFocused(bool focusStatus)
        {
            // Setting focus through IsFocused also updates the highlight of each assigned
            // geometry. The return value is true only when _isFocused actually changed.
            bool originalIsFocused = this._isFocused;
            this.IsFocused = focusStatus;

            return originalIsFocused != this._isFocused;
        }

        /// <summary>
        /// Focus item.
        /// </summary>
        /// <returns>The value indicating whether is focused has changed.</returns>
        public bool Focus()
        {
            return this.SetFocused(true);
        }

        /// <summary>
        /// Unfocus item.
        /// </summary>
        /// <returns>The value indicating whether is focused has changed.</returns>
        public bool Unfocus()
        {
            return this.SetFocused(false);
        }
        
        /// <summary>
        /// Highlight item.
        /// </summary>
        /// <returns>The value indicating whether is highlighted has changed.</returns>
        public bool Highlight()
        {
            return this.SetHighlighted(true);
        }

        /// <summary>
        /// Unhighlight item.
        /// </summary>
        /// <returns>The value indicating whether is highlighted has changed.</returns>
        public bool Unhighlight()
        {
            return this.SetHighlighted(false);
        }

        /// <summary>
        /// Sets highlighted status.
        /// </summary>
        /// <param name="highlightStatus">highlighted status to set</param>
        /// <returns>The value indicating whether is highlighted has changed.</returns>
        public bool SetHighlighted(bool highlightStatus)
        {
            // This compares the monitor's own highlight field before and after setting it.
            // Assigned geometry is not touched here.
            bool originalIsHighlighted = this._isHiglighted;
            this.IsHighlighted = highlightStatus;

            return originalIsHighlighted != this._isHiglighted;
        }
        
        /// <summary>
        /// Show label of item.
        /// </summary>
        /// <returns>The value indicating whether is shown label has changed.</returns>
        public bool ShowLabel()
        {
            return this.SetShownLabel(true);
        }

        /// <summary>
        /// Hide label of item.
        /// </summary>
        /// <returns>The value indicating whether is shown label has changed.</returns>
        public bool HideLabel()
        {
            return this.SetShownLabel(false);
        }

        /// <summary>
        /// Sets shown label status.
        /// </summary>
        /// <param name="showLabelStatus">shown label status to set</param>
        /// <returns>The value indicating whether is shown label has changed.</returns>
        public bool SetShownLabel(bool showLabelStatus)
        {
            // Returns true only when the label state flips, which is also the only case in which
            // IsShownLabelChanged fires.
            bool originalIsShownLabel = this._isShownLabel;
            this.IsShownLabel = showLabelStatus;

            return originalIsShownLabel != this._isShownLabel;
        }
        #endregion

        /// <inheritdoc />
        public override void Serialize(XmlWriter writer)
        {
            // Writes the element named by the class attribute, then the base attributes, then this
            // monitor's own values. The geometry ids are sorted in ascending order and omitted
            // when empty. Enums and bools are written as their ToString text, under the same
            // attribute names that DeserializeFromProject reads.
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(atr.Name);

            base.Serialize(writer);

            writer.WriteAttributeString("SubjectType", this.SubjectType.ToString());

            if (this._assignedGeometry.Count > 0)
            {
                writer.WriteAttributeString("GeometryIds", this._assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }

            writer.WriteAttributeString("CanAssignOnlyToSelection", this.CanAssignOnlyToSelection.ToString());
                        writer.WriteAttributeString("NearestElement", this.NearestElement.ToString());
            writer.WriteAttributeString("NearestElementType", this.NearestElementType.ToString());
            writer.WriteAttributeString("OutputDataType", this.OutputDataType.ToString());
            writer.WriteAttributeString("DrawEachIteration", this.DrawEachIteration.ToString());
            
            writer.WriteAttributeString("Component1", this.Component1.ToString());
            writer.WriteAttributeString("Component2", this.Component2.ToString());
            writer.WriteAttributeString("Component3", this.Component3.ToString());
            writer.WriteAttributeString("Component4", this.Component4.ToString());
            writer.WriteAttributeString("Component5", this.Component5.ToString());
            writer.WriteAttributeString("Component6", this.Component6.ToString());            
            writer.WriteAttributeString("MathOperation", this.MathOperation.ToString());
            writer.WriteEndElement();
        }

        public static AmMonitor DeserializeFromProject(XElement element)
        {
            // can not be empty
            XAttribute attribute = element.Attribute("SubjectType");
            // SubjectType is the only required attribute. If it is missing or cannot be parsed, an
            // error message is reported and null is returned, so callers must expect a null
            // result.
            if (attribute == null || !ParserHelper.TryParse(attribute.Value, out MonitorSubject subject, MessageDisplayType.MLCenter, true))
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("SubjectType", element.Name.LocalName, MessageDisplayType.MLCenter);
                return null;
            }

            // The subject comes from the attribute, and the common base data is read by
            // DeserializeFrom before the monitor's own attributes.
            AmMonitor monitor = new AmMonitor(subject);
            monitor.DeserializeFrom(element);
                       
            // parsing subjects
            attribute = element.Attribute("GeometryIds");
            // The ids are only stored at this point, and the geometry list stays empty until Link
            // resolves them. A missing or unparsable attribute leaves _geometryLinkId null.
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] ids, MessageDisplayType.MLCenter))
            {
                monitor._geometryLinkId = ids;
            }

            attribute = element.Attribute("CanAssignOnlyToSelection");
            // Each optional attribute below follows the same rule: if it is missing or cannot be
            // parsed, the value set at construction is kept. Parsed values go through the property
            // setters.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool canAssignOnlyToSelection, MessageDisplayType.MLCenter, true))
            {
                monitor.CanAssignOnlyToSelection = canAssignOnlyToSelection;
            }

            attribute = element.Attribute("NearestElement");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out NearestElement nearestElement, MessageDisplayType.MLCenter, true))
            {
                monitor.NearestElement = nearestElement;
            }

            attribute = element.Attribute("NearestElementType");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out NearestElementType nearestElementType, MessageDisplayType.MLCenter, true))
            {
                monitor.NearestElementType = nearestElementType;
            }

            attribute = element.Attribute("OutputDataType");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out OutputDataType outputDataType, MessageDisplayType.MLCenter, true))
            {
                monitor.OutputDataType = outputDataType;
            }

            attribute = element.Attribute("DrawEachIteration");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool drawEachIteration, MessageDisplayType.MLCenter, true))
            {
                monitor.DrawEachIteration = drawEachIteration;
            }

            attribute = element.Attribute("Component1");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component1, MessageDisplayType.MLCenter, true))
            {
                monitor.Component1 = component1;
            }

            attribute = element.Attribute("Component2");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component2, MessageDisplayType.MLCenter, true))
            {
                monitor.Component2 = component2;
            }

            attribute = element.Attribute("Component3");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component3, MessageDisplayType.MLCenter, true))
            {
                monitor.Component3 = component3;
            }

            attribute = element.Attribute("Component4");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component4, MessageDisplayType.MLCenter, true))
            {
                monitor.Component4 = component4;
            }

            attribute = element.Attribute("Component5");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component5, MessageDisplayType.MLCenter, true))
            {
                monitor.Component5 = component5;
            }

            attribute = element.Attribute("Component6");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool component6, MessageDisplayType.MLCenter, true))
            {
                monitor.Component6 = component6;
            }

            attribute = element.Attribute("MathOperation");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out MathOperation mathOperation, MessageDisplayType.MLCenter, true))
            {
                monitor.MathOperation = mathOperation;
            }

            return monitor;
        }

        public void Link()
        {
            // The list is reset before anything else. A monitor whose _geometryLinkId is null
            // therefore ends up with no geometry, even if it had some before.
            _assignedGeometry = new List<GmObject>();
            if (_geometryLinkId != null)
            {
                // ActiveState.Monitor points to this monitor while the ids are looked up and is
                // cleared afterwards. The lookup reads the DataCenter collection that matches the
                // subject type.
                ActiveState.Monitor = this;
                switch (SubjectType)
            {
                case MonitorSubject.Point:
                        if (FindHelper.TryFindEntities(this._geometryLinkId, DataCenter.Instance.GmPoints, out List<GmPoint> points))
                                {
                            // Only entities that pass GeometryAssignPredicate are kept. If
                            // TryFindEntities fails, the list stays empty.
                            this._assignedGeometry = points.Where(p => AmMonitorConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                                }

                            break;

                case MonitorSubject.Curve:
                // Reinforcement monitors are stored as curves and are looked up in the curve
                // collection.
                case MonitorSubject.Reinforcement:
                        if (FindHelper.TryFindEntities(this._geometryLinkId, DataCenter.Instance.GmCurves, out List<GmCurve> curves))
                                {
                            this._assignedGeometry = curves.Where(p => AmMonitorConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                                }

                            break;

                case MonitorSubject.Surface:
                        if (FindHelper.TryFindEntities(this._geometryLinkId, DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces))
                                {
                            this._assignedGeometry = surfaces.Where(p => AmMonitorConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                                }

                            break;

                case MonitorSubject.Solid:
                        if (FindHelper.TryFindEntities(this._geometryLinkId, DataCenter.Instance.GmSolids, out List<GmSolid> solids))
                                {
                            this._assignedGeometry = solids.Where(p => AmMonitorConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                                }

                            break;

                        // A None subject resolves nothing and leaves the list empty.
                        case MonitorSubject.None:
                            break;
                    }

                    ActiveState.Monitor = null;
                }

                // These notifications are raised on every call, including when no ids were
                // present.
                this.RaisePropertyChanged(() => this.AssignedGeometry);
                this.RaisePropertyChanged(() => this.AssignedGeometryText);
            }

        public void UpdateLinkIds()
        {
            // An empty list gives null rather than an empty array, the same convention the copy
            // constructor uses for WithLinkIds.
            this._geometryLinkId = this.AssignedGeometry.Count > 0 ? this.AssignedGeometry.Select(g => g.Id).ToArray() : null;
        }

        /// <summary>
        /// Creates a clone of the given clone type
        /// </summary>
        /// <returns>cloned AmMonitor</returns>
        public AmMonitor CreateClone(CloneTypes cloneType)
        {
            // The clone type is passed through to the copy constructor, which decides whether the
            // clone holds the geometry, only its ids, or nothing.
            return new AmMonitor(this, cloneType);
        }
    }
}
