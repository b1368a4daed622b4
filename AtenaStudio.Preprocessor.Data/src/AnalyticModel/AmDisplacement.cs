/*
 * Models a displacement boundary condition that prescribes up to three translation components (X,
 * Y, Z) in a chosen coordinate system. Each component can be scaled over time by its own function.
 * Values are held in default length units with a separate display unit per axis: BaseParameters
 * and Serialize convert them to user units, while InpString converts them to the project's base
 * unit system for the solver input. Loading has two phases: DeserializeFrom only records function
 * ids in the link-id fields, and Link later resolves those ids against DataCenter's function list,
 * building a fresh default function when a lookup fails. UpdateLinkIds and the WithLinkIds clone
 * fill the same link-id fields from live function objects.
 */
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using System.Text;
using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Settings;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Serialize looks up this SerializeName attribute on GetType() to name its XML element, so the
    /// attribute value is the element name written to project files.
    /// </summary>
    [SerializeName("AmDisplacement")]
    [ClassDisplayString("Displacement condition")]
    public sealed class AmDisplacement : AmCondition
    {
        #region fields
        /// <summary>
        /// Function ids waiting to be resolved by Link, filled by DeserializeFrom, by the
        /// WithLinkIds clone and by UpdateLinkIds; zero when the matching function was null.
        /// </summary>
        private int _function1LinkId;
        private int _function2LinkId;
        private int _function3LinkId;

        /// <summary>
        /// Printed at the start of BaseParameters through its string form.
        /// </summary>
        private BcCoordinateSystem _coordinateSystem;
        private bool _activateDisplacementX;
        private bool _activateDisplacementY;
        private bool _activateDisplacementZ;
        /// <summary>
        /// Stored in default length units: DeserializeFrom converts into them, and the *InpUnits
        /// properties convert out of DefaultLengthUnit.
        /// </summary>
        private double _displacementX;
        private double _displacementY;
        private double _displacementZ;
        /// <summary>
        /// Display units per axis, used by BaseParameters and Serialize to turn the stored
        /// default-unit values into user units.
        /// </summary>
        private string _displacementXUnit;
        private string _displacementYUnit;
        private string _displacementZUnit;
        /// <summary>
        /// When set, InpString prefixes that axis's SUPPORT line with the matching function's type
        /// and id.
        /// </summary>
        private bool _activateFunction1;
        private bool _activateFunction2;
        private bool _activateFunction3;
        private AmFunction _function1;
        private AmFunction _function2;
        private AmFunction _function3;
        #endregion

        #region constructors
        /// <summary>
        /// Each new condition gets three freshly built default functions, one per axis; their names
        /// are checked against the names already in DataCenter, but nothing here adds them to it.
        /// </summary>
        public AmDisplacement(ConditionSubject subjectType) :
            base(subjectType, ConditionType.Displacement)
        {
            SymbolType = GraphicsSymbolType.Displacement;
            SetupFunction1();
            SetupFunction2();
            SetupFunction3();
        }

        /// <summary>
        /// The coordinate system reference and every scalar setting are copied. How the three
        /// functions are carried over depends on the clone type, handled below.
        /// </summary>
        public AmDisplacement(AmDisplacement displacement, CloneTypes cloneType) : base(displacement, cloneType)
        {
            _coordinateSystem = displacement.CoordinateSystem;
            _activateDisplacementX = displacement.ActivateDisplacementX;
            _activateDisplacementY = displacement.ActivateDisplacementY;
            _activateDisplacementZ = displacement.ActivateDisplacementZ;
            _displacementX = displacement.DisplacementX;
            _displacementY = displacement.DisplacementY;
            _displacementZ = displacement.DisplacementZ;
            _displacementXUnit = displacement.DisplacementXUnit;
            _displacementYUnit = displacement.DisplacementYUnit;
            _displacementZUnit = displacement.DisplacementZUnit;
            _activateFunction1 = displacement.ActivateFunction1;
            _activateFunction2 = displacement.ActivateFunction2;
            _activateFunction3 = displacement.ActivateFunction3;

            // With WithLinkIds the functions stay null until Link resolves the copied ids; a null
            // source function gives id 0. A clone type not listed here leaves all three functions
            // null and all link ids zero.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                // WithLinks and WithoutLinks share the source's function objects, so editing a
                // function through either condition changes both.
                case CloneTypes.WithoutLinks:
                    Function1 = displacement.Function1;
                    Function2 = displacement.Function2;
                    Function3 = displacement.Function3;
                    break;
                case CloneTypes.WithLinkIds:
                    _function1LinkId = displacement.Function1?.Id ?? 0;
                    _function2LinkId = displacement.Function2?.Id ?? 0;
                    _function3LinkId = displacement.Function3?.Id ?? 0;
                    break;
            }
        }
        #endregion

        #region properties
        public BcCoordinateSystem CoordinateSystem
        {
            set
            {
                SetProperty(ref _coordinateSystem, value);
            }
            get
            {
                return _coordinateSystem;
            }
        }

        /// <summary>
        /// Yields the three functions in X, Y, Z order without filtering, so entries can be null,
        /// for example on a WithLinkIds clone before Link runs.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                yield return Function1;
                yield return Function2;
                yield return Function3;
            }
        }

        /// <summary>
        /// Looked up from UnitsConverter on every access, not cached.
        /// </summary>
        public string DefaultLengthUnit => UnitsConverter.GetDefaultUnitsFor("LENGTH");

        /// <summary>
        /// The change notification for BaseParameters is raised only when SetProperty reports a
        /// real change, because the summary string lists active axes only.
        /// </summary>
        public bool ActivateDisplacementX
        {
            set
            {
                if (SetProperty(ref _activateDisplacementX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _activateDisplacementX;
            }
        }

        public bool ActivateDisplacementY
        {
            set
            {
                if(SetProperty(ref _activateDisplacementY , value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _activateDisplacementY;
            }
        }

        public bool ActivateDisplacementZ
        {
            set
            {
                if (SetProperty(ref _activateDisplacementZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _activateDisplacementZ;
            }
        }

        /// <summary>
        /// Like the activation flags, value and unit setters notify BaseParameters, since both feed
        /// into the summary text.
        /// </summary>
        public double DisplacementX
        {
            set
            {
                if (SetProperty(ref _displacementX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementX;
            }
        }

        public double DisplacementY
        {
            set
            {
                if (SetProperty(ref _displacementY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementY;
            }
        }

        public double DisplacementZ
        {
            set
            {
                if (SetProperty(ref _displacementZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementZ;
            }
        }

        public string DisplacementXUnit
        {
            set
            {
                if (SetProperty(ref _displacementXUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementXUnit;
            }
        }

        public string DisplacementYUnit
        {
            set
            {
                if (SetProperty(ref _displacementYUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementYUnit;
            }
        }

        public string DisplacementZUnit
        {
            set
            {
                if (SetProperty(ref _displacementZUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
            get
            {
                return _displacementZUnit;
            }
        }

        /// <summary>
        /// Converts the stored default-unit value into the project's base unit system for the
        /// solver input file; InpString reads these rather than the raw values.
        /// </summary>
        public double DisplacementXInpUnits
        {
            get
            {
                return UnitsConverter.Convert("LENGTH", DefaultLengthUnit, DisplacementX, PreProject.Instance.UnitsBaseSystem);
            }
        }

        public double DisplacementYInpUnits
        {
            get
            {
                return UnitsConverter.Convert("LENGTH", DefaultLengthUnit, DisplacementY, PreProject.Instance.UnitsBaseSystem);
            }
        }

        public double DisplacementZInpUnits
        {
            get
            {
                return UnitsConverter.Convert("LENGTH", DefaultLengthUnit, DisplacementZ, PreProject.Instance.UnitsBaseSystem);
            }
        }

        /// <summary>
        /// The function flags raise no BaseParameters notification because the summary string does
        /// not mention functions.
        /// </summary>
        public bool ActivateFunction1
        {
            set
            {
                SetProperty(ref _activateFunction1, value);
            }
            get
            {
                return _activateFunction1;
            }
        }

        public bool ActivateFunction2
        {
            set
            {
                SetProperty(ref _activateFunction2, value);
            }
            get
            {
                return _activateFunction2;
            }
        }

        public bool ActivateFunction3
        {
            set
            {
                SetProperty(ref _activateFunction3, value);
            }
            get
            {
                return _activateFunction3;
            }
        }

        /// <summary>
        /// Assigning a function replaces the reference only; the link-id field is not updated until
        /// UpdateLinkIds runs.
        /// </summary>
        public AmFunction Function1
        {
            set
            {
                SetProperty(ref _function1, value);
            }
            get
            {
                return _function1;
            }
        }

        public AmFunction Function2
        {
            set
            {
                SetProperty(ref _function2, value);
            }
            get
            {
                return _function2;
            }
        }

        public AmFunction Function3
        {
            set
            {
                SetProperty(ref _function3, value);
            }
            get
            {
                return _function3;
            }
        }

        /// <summary>
        /// Passes the activation flags and the signed values to the base helper that builds the
        /// direction vectors for the graphics symbol.
        /// </summary>
        public override List<CcVector3d> VectorDirections => SetupVectorDirections(ActivateDisplacementX, ActivateDisplacementY, ActivateDisplacementZ, DisplacementX, DisplacementY, DisplacementZ);

        /// <summary>
        /// Builds a summary such as "{cs}: X=1 mm, Y=2 mm". With X and Y active the raw format
        /// gives "{cs}: X=1 mm, Y=2 mm, "; Trim drops the trailing space and TrimEnd then drops the
        /// comma. With only Z active the result is "{cs}: Z=3 mm", and with no axis active it is
        /// "{cs}:".
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // All three strings are formatted even for inactive axes; only the ternaries below
                // decide which ones appear.
                string x = UnitsConverter.ConvertToUserUnits(DisplacementXUnit, DisplacementX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + DisplacementXUnit;
                string y = UnitsConverter.ConvertToUserUnits(DisplacementYUnit, DisplacementY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + DisplacementYUnit;
                string z = UnitsConverter.ConvertToUserUnits(DisplacementZUnit, DisplacementZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + DisplacementZUnit;

                string ret = string.Format("{0}: {1}{2}{3}", CoordinateSystem, ActivateDisplacementX ? $"X={x}, " : string.Empty, ActivateDisplacementY ? $"Y={y}, " : string.Empty,
                    ActivateDisplacementZ ? $"Z={z}" : string.Empty).Trim().TrimEnd(',');
                
                return ret;
            }
        }
        #endregion
       
        #region methods
        #region init/augment SetRules(), SetLabels()
        /// <summary>
        /// Base rules come first, then the displacement-specific rules are appended to the same
        /// builder.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesDisplacement);
        }

        /// <summary>
        /// Adds no labels of its own beyond the base set.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
        }
        #endregion

        /// <summary>
        /// The name prefix is the id of ActiveState.BoundaryCondition when one is set, otherwise
        /// the next free condition id. For example, with id 7 the candidate
        /// "7_Function_for_Displacement_X" is passed with every existing function name to
        /// GetSuitableName. The function is reset to two points, time 0 and 1 sec mapped to
        /// multiplier 0 and 1. Clearing both series first drops whatever values the AmFunction
        /// constructor put there, and VerticalSeries[0] relies on that constructor providing at
        /// least one vertical series.
        /// </summary>
        private void SetupFunction1()
        {
            int number = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string functionName = NamesHelper.GetSuitableName(number.ToString() + "_Function_for_Displacement_X", DataCenter.Instance.AmFunctions.Select(c => { return c.Name; }));
            Function1 = new AmFunction(functionName);
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "sec";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0.0);
            Function1.HorizontalSeries.Values.Add(1.0);
            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0.0);
            Function1.VerticalSeries[0].Values.Add(1.0);
        }

        /// <summary>
        /// Same construction as SetupFunction1, but for Function2 with the
        /// "_Function_for_Displacement_Y" suffix.
        /// </summary>
        private void SetupFunction2()
        {
            int number = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string functionName = NamesHelper.GetSuitableName(number.ToString() + "_Function_for_Displacement_Y", DataCenter.Instance.AmFunctions.Select(c => { return c.Name; }));
            Function2 = new AmFunction(functionName);
            Function2.CanChangeFunctionType = true;
            Function2.IsMultipliedByConstant = false;
            Function2.HorizontalSeries.Name = "Time";
            Function2.HorizontalSeries.Quantity = "TIME";
            Function2.HorizontalSeries.Unit = "sec";
            Function2.HorizontalSeries.MustBeMonotone = true;
            Function2.HorizontalSeries.IsMonotone = true;
            Function2.HorizontalSeries.Values.Clear();
            Function2.HorizontalSeries.Values.Add(0.0);
            Function2.HorizontalSeries.Values.Add(1.0);
            Function2.VerticalSeries[0].Name = "Multiplier";
            Function2.VerticalSeries[0].Quantity = "PERCENT";
            Function2.VerticalSeries[0].Unit = "-";
            Function2.VerticalSeries[0].Values.Clear();
            Function2.VerticalSeries[0].Values.Add(0.0);
            Function2.VerticalSeries[0].Values.Add(1.0);
        }

        /// <summary>
        /// Same construction as SetupFunction1, but for Function3 with the
        /// "_Function_for_Displacement_Z" suffix.
        /// </summary>
        private void SetupFunction3()
        {
            int number = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string functionName = NamesHelper.GetSuitableName(number.ToString() + "_Function_for_Displacement_Z", DataCenter.Instance.AmFunctions.Select(c => { return c.Name; }));
            Function3 = new AmFunction(functionName);
            Function3.CanChangeFunctionType = true;
            Function3.IsMultipliedByConstant = false;
            Function3.HorizontalSeries.Name = "Time";
            Function3.HorizontalSeries.Quantity = "TIME";
            Function3.HorizontalSeries.Unit = "sec";
            Function3.HorizontalSeries.MustBeMonotone = true;
            Function3.HorizontalSeries.IsMonotone = true;
            Function3.HorizontalSeries.Values.Clear();
            Function3.HorizontalSeries.Values.Add(0.0);
            Function3.HorizontalSeries.Values.Add(1.0);
            Function3.VerticalSeries[0].Name = "Multiplier";
            Function3.VerticalSeries[0].Quantity = "PERCENT";
            Function3.VerticalSeries[0].Unit = "-";
            Function3.VerticalSeries[0].Values.Clear();
            Function3.VerticalSeries[0].Values.Add(0.0);
            Function3.VerticalSeries[0].Values.Add(1.0);
        }

        /// <summary>
        /// Applies the displacement default-value set through the shared SetDefaultValues
        /// extension.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesDisplacement);
        }
        #endregion

        /// <summary>
        /// Delegates to the copy constructor, so the clone-type handling there decides whether
        /// functions are shared or only referenced by id.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType) => new AmDisplacement(this, cloneType);
        
        #region methods
        /// <summary>
        /// Writes the header, then one SUPPORT line per active axis for each assigned geometry
        /// object. Geometry lacking an element type is reported through InpStringMissingElType
        /// instead.
        /// </summary>
        public override string InpString()
        {
            var sb = new StringBuilder();

            InpStringHeader(ConditionType, sb);

            string format = ProjectSettings.Instance.InpValuesFormat;

            // sort the geometry
            foreach (var element in AssignedGeometry.OrderBy(g => g.Id))
            {
                // A geometry object is written when the condition may only target selections or
                // when an element type exists for it; otherwise the else branch emits the
                // missing-element-type text.
                if (CanAssignOnlyToSelection || GetGeometryWithElType(element) != null)
                {
                    string constraint = string.Empty;

                    // Points never get the suffix. Other geometry gets "_&T" appended to its
                    // selection name unless it is a surface with a macro-element selection name or
                    // carries an AmSelection.
                    if (element.GmObjectType != GmObjectType.Point)
                    {
                        if (!((element as GmSurface)?.MacroElementSelectionName != null || element.AmSelection != null))
                        {
                            constraint = "_&T";
                        }
                    }
                    
                    // Axes map to dof 1, 2 and 3. A line looks like "   SUPPORT SIMPLE SELECTION
                    // \"name_&T\" dof 1 VALUE 0.001", and with the function active it becomes "
                    // SUPPORT <type> FUNCTION 5 SIMPLE ...". The value format is spliced into the
                    // placeholder, so a format of F4 yields {2:F4}.
                    if (ActivateDisplacementX)
                    {
                        sb.FormatInvariantAppend("   SUPPORT ");
                        // Dereferences Function1 whenever the flag is on, so an active flag needs
                        // a non-null function.
                        if (ActivateFunction1)
                        {
                            sb.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                        }
                        sb.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\" dof 1 VALUE {2:" + format + "}", element.SelectionName(CanAssignOnlyToSelection, true), constraint, DisplacementXInpUnits);
                    }

                    if (ActivateDisplacementY)
                    {
                        sb.FormatInvariantAppend("   SUPPORT ");
                        if (ActivateFunction2)
                        {
                            sb.FormatInvariantAppend("{0} FUNCTION {1} ", Function2.FunctionType.GetInpName(), Function2.Id);
                        }
                        sb.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\" dof 2 VALUE {2:" + format + "}", element.SelectionName(CanAssignOnlyToSelection, true), constraint, DisplacementYInpUnits);
                    }

                    if (ActivateDisplacementZ)
                    {
                        sb.FormatInvariantAppend("   SUPPORT ");
                        if (ActivateFunction3)
                        {
                            sb.FormatInvariantAppend("{0} FUNCTION {1} ", Function3.FunctionType.GetInpName(), Function3.Id);
                        }
                        sb.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\" dof 3 VALUE {2:" + format + "}", element.SelectionName(CanAssignOnlyToSelection, true), constraint, DisplacementZInpUnits);
                    }
                }
                else
                {
                    InpStringMissingElType(element, sb, false);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The element name comes from the SerializeName attribute. Base attributes are written
        /// first, then each axis writes its flag, its value converted to user units, its unit and
        /// its function flag. The function id is written only when that function is non-null.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var att = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(att.Name);
            base.Serialize(writer);
            writer.WriteAttributeString("ActivateX", ActivateDisplacementX.ToString());
            // Saved in the user unit named by UnitX; DeserializeFrom reverses this with
            // ConvertToDefaultUnits.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(DisplacementXUnit, DisplacementX).ToInvariantString());
            writer.WriteAttributeString("UnitX", DisplacementXUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionX", ActivateFunction1.ToString());
            if (Function1 != null)
            {
                writer.WriteAttributeString("FunctionX", Function1.Id.ToString());
            }
            writer.WriteAttributeString("ActivateY", ActivateDisplacementY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(DisplacementYUnit, DisplacementY).ToInvariantString());
            writer.WriteAttributeString("UnitY", DisplacementYUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionY", ActivateFunction2.ToString());
            if (Function2 != null)
            {
                writer.WriteAttributeString("FunctionY", Function2.Id.ToString());
            }
            writer.WriteAttributeString("ActivateZ", ActivateDisplacementZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(DisplacementZUnit, DisplacementZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", DisplacementZUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionZ", ActivateFunction3.ToString());
            if (Function3 != null)
            {
                writer.WriteAttributeString("FunctionZ", Function3.Id.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base constructor parameters cannot be read. The constructor builds
        /// default functions, and Link later replaces them with resolved ones.
        /// </summary>
        public new static AmDisplacement DeserializeFromProject(XElement element)
        {
            if (!TryDeserializeConstructorParameters(element, out var subjectType))
            {
                return null;
            }

            var displacement = new AmDisplacement(subjectType);
            displacement.DeserializeFrom(element);
            return displacement;
        }

        /// <summary>
        /// Every attribute is optional: a missing or unparsable value leaves the current setting
        /// untouched. Function ids are only stored here and are resolved later by Link.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            var att = element.Attribute("ActivateX");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateDisplacementX = value;
            }
            // The unit is read before the value so the conversion below uses the saved unit;
            // reversing these two steps would convert with the previous unit.
            att = element.Attribute("UnitX");
            if (att != null)
            {
                DisplacementXUnit = att.Value;
            }
            // The file holds the value in the user unit, so it is converted back to default units
            // before storage.
            att = element.Attribute("X");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out double value))
                    DisplacementX = UnitsConverter.ConvertToDefaultUnits(DisplacementXUnit, value);
            }
            att = element.Attribute("ActivateFunctionX");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateFunction1 = value;
            }
            // Only the id is kept; the function object is looked up in Link, after all functions
            // have been loaded.
            att = element.Attribute("FunctionX");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out int value))
                {
                    _function1LinkId = value;
                }
            }
            att = element.Attribute("ActivateY");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateDisplacementY = value;
            }
            // Same unit-before-value order as for X.
            att = element.Attribute("UnitY");
            if (att != null)
            {
                DisplacementYUnit = att.Value;
            }
            att = element.Attribute("Y");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out double value))
                    DisplacementY = UnitsConverter.ConvertToDefaultUnits(DisplacementYUnit, value);
            }
            att = element.Attribute("ActivateFunctionY");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateFunction2 = value;
            }
            att = element.Attribute("FunctionY");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out int value))
                {
                    _function2LinkId = value;
                }
            }
            att = element.Attribute("ActivateZ");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateDisplacementZ = value;
            }
            // Same unit-before-value order as for X.
            att = element.Attribute("UnitZ");
            if (att != null)
            {
                DisplacementZUnit = att.Value;
            }
            att = element.Attribute("Z");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out double value))
                    DisplacementZ = UnitsConverter.ConvertToDefaultUnits(DisplacementZUnit, value);
            }
            att = element.Attribute("ActivateFunctionZ");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out bool value))
                    ActivateFunction3 = value;
            }
            att = element.Attribute("FunctionZ");
            if (att != null)
            {
                if (ParserHelper.TryParse(att.Value, out int value))
                {
                    _function3LinkId = value;
                }
            }
        }
        /// <summary>
        /// Runs the base linking first, then resolves each stored function id against DataCenter's
        /// functions, reporting failures to the message center. Whenever a lookup fails, that axis
        /// gets a newly built default function instead, so after Link each function is non-null.
        /// </summary>
        public override void Link()
        {
            base.Link();
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function, MessageDisplayType.MLCenter))
            {
                Function1 = function;
            }
            else
            {
                SetupFunction1();
            }

            if (FindHelper.TryFindEntity(_function2LinkId, DataCenter.Instance.AmFunctions, out AmFunction function2, MessageDisplayType.MLCenter))
            {
                Function2 = function2;
            }
            else
            {
                SetupFunction2();
            }

            if (FindHelper.TryFindEntity(_function3LinkId, DataCenter.Instance.AmFunctions, out AmFunction function3, MessageDisplayType.MLCenter))
            {
                Function3 = function3;
            }
            else
            {
                SetupFunction3();
            }
        }
        #endregion

        #region IUpdateReferencies Members

        /// <summary>
        /// Copies the current function ids back into the link-id fields, writing zero for null
        /// functions, so a later Link or WithLinkIds clone sees the present references.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _function1LinkId = Function1?.Id ?? 0;
            _function2LinkId = Function2?.Id ?? 0;
            _function3LinkId = Function3?.Id ?? 0;
        }
        #endregion
    }
}
