/*
 * Models a rotation boundary condition that prescribes rotations about the X, Y and Z axes of
 * assigned geometry, with each axis switched on separately and optionally scaled by its own time
 * function. A new instance gets three default ramp functions, while a project load goes through
 * DeserializeFromProject, which reads plain values and function ids, and then needs a later Link
 * call to turn those ids into AmFunction objects. Cloning either carries the function objects
 * across or keeps only their ids for Link. InpString turns the active axes into SUPPORT lines for
 * each assigned geometry, and Serialize and DeserializeFrom convert values between stored units
 * and the per-axis unit strings.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Each axis has the same set of members: an activation flag, a value, a unit string, a
    /// function activation flag and a function. Suffix 1, 2 and 3 on the function members maps to
    /// X, Y and Z everywhere in the class.
    /// </summary>
    [SerializeName("AmRotation"), ClassDisplayString("Rotation condition")]
    public sealed class AmRotation : AmCondition
    {
        #region Private fields

        /// <summary>
        /// Link ids are set by DeserializeFrom, by the WithLinkIds clone and by UpdateLinkIds, and
        /// Link reads them. The clone and UpdateLinkIds store 0 when the function is null.
        /// </summary>
        private int _function1LinkId;                           // AmFunction's ID
        private int _function2LinkId;                           // AmFunction's ID
        private int _function3LinkId;                           // AmFunction's ID

        private Settings.BcCoordinateSystem _coordinateSystem;
        private bool _activateRotationX;
        private bool _activateRotationY;
        private bool _activateRotationZ;
        /// <summary>
        /// Rotation values are kept in default units. Serialize converts them to the axis unit
        /// string, DeserializeFrom converts back, and InpString converts them with the ANGLE
        /// quantity.
        /// </summary>
        private double _rotationX;
        private double _rotationY;
        private double _rotationZ;
        private bool _activateFunction1;
        private bool _activateFunction2;
        private bool _activateFunction3;
        private AmFunction _function1;          // History Data
        private AmFunction _function2;          // History Data
        private AmFunction _function3;          // History Data

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor is called with ConditionType.Rotation. The three default functions
        /// are built here, so a new condition always starts with non-null Function1 to Function3.
        /// </summary>
        public AmRotation(Settings.ConditionSubject subjectType)
            : base(subjectType, Settings.ConditionType.Rotation)
        {
            SymbolType = GraphicsSymbolType.Arrow_OriginAtTop;

            SetupFunction1();
            SetupFunction2();
            SetupFunction3();
        }
        /// <summary>
        /// Flags, values and unit strings are always copied. How functions are copied depends on
        /// cloneType.
        /// </summary>
        public AmRotation(AmRotation rotation, CloneTypes cloneType)
            : base(rotation, cloneType)
        {
            // History Data
            _coordinateSystem = rotation.CoordinateSystem;
            _activateRotationX = rotation.ActivateRotationX;
            _activateRotationY = rotation.ActivateRotationY;
            _activateRotationZ = rotation.ActivateRotationZ;
            _rotationX = rotation.RotationX;
            _rotationY = rotation.RotationY;
            _rotationZ = rotation.RotationZ;
            // Unit strings are auto-properties, so unlike the other settings they are assigned
            // without going through SetProperty.
            RotationXUnit = rotation.RotationXUnit;
            RotationYUnit = rotation.RotationYUnit;
            RotationZUnit = rotation.RotationZUnit;
            _activateFunction1 = rotation.ActivateFunction1;
            _activateFunction2 = rotation.ActivateFunction2;
            _activateFunction3 = rotation.ActivateFunction3;

            // WithLinks and WithoutLinks both assign the source's functions through the
            // properties. WithLinkIds keeps only their Ids, so the clone needs Link before its
            // functions are usable. Any other clone type sets neither the functions nor the link
            // ids.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = rotation.Function1;
                    Function2 = rotation.Function2;
                    Function3 = rotation.Function3;
                    break;
                case CloneTypes.WithLinkIds:
                    _function1LinkId = rotation.Function1 != null ? rotation.Function1.Id : 0;
                    _function2LinkId = rotation.Function2 != null ? rotation.Function2.Id : 0;
                    _function3LinkId = rotation.Function3 != null ? rotation.Function3.Id : 0;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Public properties

        public Settings.BcCoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
            set { SetProperty(ref _coordinateSystem, value); }
        }

        /// <summary>
        /// Yields the three functions in X, Y, Z order whatever the activation flags are, so it can
        /// yield null entries, for example after a clone that set no functions.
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

        public bool ActivateRotationX
        {
            get { return _activateRotationX; }
            set { SetProperty(ref _activateRotationX, value); }
        }
        public bool ActivateRotationY
        {
            get { return _activateRotationY; }
            set { SetProperty(ref _activateRotationY, value); }
        }
        public bool ActivateRotationZ
        {
            get { return _activateRotationZ; }
            set { SetProperty(ref _activateRotationZ, value); }
        }

        public double RotationX
        {
            get { return _rotationX; }
            set { SetProperty(ref _rotationX, value); }
        }
        public double RotationY
        {
            get { return _rotationY; }
            set { SetProperty(ref _rotationY, value); }
        }
        public double RotationZ
        {
            get { return _rotationZ; }
            set { SetProperty(ref _rotationZ, value); }
        }

        public string RotationXUnit { get; set; }
        public string RotationYUnit { get; set; }
        public string RotationZUnit { get; set; }

        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set
            {
                // Named value has to be set even in it is the same
                // for graphic update (VariableBcControl) with listening to set name.
                _activateFunction1 = value;
                SetProperty(ref _activateFunction1, value);
            }
        }
        /// <summary>
        /// Writes the field before SetProperty, the same way as ActivateFunction1 and for the
        /// reason given there.
        /// </summary>
        public bool ActivateFunction2
        {
            get { return _activateFunction2; }
            set
            {
                _activateFunction2 = value;
                SetProperty(ref _activateFunction2, value);
            }
        }
        /// <summary>
        /// Writes the field before SetProperty, the same way as ActivateFunction1.
        /// </summary>
        public bool ActivateFunction3
        {
            get { return _activateFunction3; }
            set
            {
                _activateFunction3 = value;
                SetProperty(ref _activateFunction3, value);
            }
        }

        public AmFunction Function1
        {
            get { return _function1; }
            set { SetProperty(ref _function1, value); }
        }
        public AmFunction Function2
        {
            get { return _function2; }
            set { SetProperty(ref _function2, value); }
        }
        public AmFunction Function3
        {
            get { return _function3; }
            set { SetProperty(ref _function3, value); }
        }

        /// <summary>
        /// Rebuilt from the current flags and values on every read. Nothing is cached, so it always
        /// reflects the latest edits.
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            get
            {
                return SetupVectorDirections(
                    ActivateRotationX, ActivateRotationY, ActivateRotationZ,
                    RotationX, RotationY, RotationZ);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Base rules come first and the rotation rules are appended to the shared _rules builder
        /// after them.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            _rules.Append(AmConditionConstants.RulesRotation);
        }
        /// <summary>
        /// Adds no labels of its own and only defers to the base class.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
        }

        /// <summary>
        /// Called by the constructor and by Link when no function with the stored id exists. The
        /// name prefix is the Id of the active boundary condition or, when there is none,
        /// AmConditions.NextId. With id 7, for example, the name is "7_Function_for_Rotation_X".
        /// The function is a two-point ramp: time 0 and 1 sec against multiplier 0 and 1.
        /// </summary>
        void SetupFunction1()
        {
            var conditionId = Settings.ActiveState.BoundaryCondition != null ?
                (Settings.ActiveState.BoundaryCondition as AmCondition).Id :
                DataCenter.Instance.AmConditions.NextId;
            Function1 = new AmFunction(conditionId + "_Function_for_Rotation_X");
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;

            // Horizontal series
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "sec";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            // Clearing first means the series holds exactly the two points added here, whatever
            // the AmFunction constructor put into it.
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0.0);
            Function1.HorizontalSeries.Values.Add(1.0);

            // Vertical series
            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0.0);
            Function1.VerticalSeries[0].Values.Add(1.0);
        }
        /// <summary>
        /// Same ramp as SetupFunction1, named with the Rotation_Y suffix.
        /// </summary>
        void SetupFunction2()
        {
            var conditionId = Settings.ActiveState.BoundaryCondition != null ?
                (Settings.ActiveState.BoundaryCondition as AmCondition).Id :
                DataCenter.Instance.AmConditions.NextId;
            Function2 = new AmFunction(conditionId + "_Function_for_Rotation_Y");
            Function2.CanChangeFunctionType = true;
            Function2.IsMultipliedByConstant = false;

            // Horizontal series
            Function2.HorizontalSeries.Name = "Time";
            Function2.HorizontalSeries.Quantity = "TIME";
            Function2.HorizontalSeries.Unit = "sec";
            Function2.HorizontalSeries.MustBeMonotone = true;
            Function2.HorizontalSeries.IsMonotone = true;
            Function2.HorizontalSeries.Values.Clear();
            Function2.HorizontalSeries.Values.Add(0.0);
            Function2.HorizontalSeries.Values.Add(1.0);

            // Vertical series
            Function2.VerticalSeries[0].Name = "Multiplier";
            Function2.VerticalSeries[0].Quantity = "PERCENT";
            Function2.VerticalSeries[0].Unit = "-";
            Function2.VerticalSeries[0].Values.Clear();
            Function2.VerticalSeries[0].Values.Add(0.0);
            Function2.VerticalSeries[0].Values.Add(1.0);
        }
        /// <summary>
        /// Same ramp as SetupFunction1, named with the Rotation_Z suffix.
        /// </summary>
        void SetupFunction3()
        {
            var conditionId = Settings.ActiveState.BoundaryCondition != null ?
                (Settings.ActiveState.BoundaryCondition as AmCondition).Id :
                DataCenter.Instance.AmConditions.NextId;
            Function3 = new AmFunction(conditionId + "_Function_for_Rotation_Z");
            Function3.CanChangeFunctionType = true;
            Function3.IsMultipliedByConstant = false;

            // Horizontal series
            Function3.HorizontalSeries.Name = "Time";
            Function3.HorizontalSeries.Quantity = "TIME";
            Function3.HorizontalSeries.Unit = "sec";
            Function3.HorizontalSeries.MustBeMonotone = true;
            Function3.HorizontalSeries.IsMonotone = true;
            Function3.HorizontalSeries.Values.Clear();
            Function3.HorizontalSeries.Values.Add(0.0);
            Function3.HorizontalSeries.Values.Add(1.0);

            // Vertical series
            Function3.VerticalSeries[0].Name = "Multiplier";
            Function3.VerticalSeries[0].Quantity = "PERCENT";
            Function3.VerticalSeries[0].Unit = "-";
            Function3.VerticalSeries[0].Values.Clear();
            Function3.VerticalSeries[0].Values.Add(0.0);
            Function3.VerticalSeries[0].Values.Add(1.0);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fills fields from the rotation default value table through the SetDefaultValues
        /// extension.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesRotation);
        }

        /// <summary>
        /// Delegates to the clone constructor, so the meaning of cloneType is defined there.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmRotation(this, cloneType);
        }

        /// <summary>
        /// Writes the header, then for each assigned geometry either up to three SUPPORT lines or
        /// the missing-element-type text.
        /// </summary>
        public override string InpString()
        {
            var strB = new StringBuilder();
            InpStringHeader(ConditionType, strB);
            var inpFormat = Settings.ProjectSettings.Instance.InpValuesFormat;

            // Sorting by Id makes the output order independent of the order in which geometry was
            // assigned.
            foreach (var geometry in AssignedGeometry.OrderBy(g => g.Id))
            {
                // Lines are written when the condition may only be assigned to a selection or when
                // the geometry has an element type. Otherwise the else branch reports the
                // geometry.
                if (CanAssignOnlyToSelection || GetGeometryWithElType(geometry) != null)
                {
                    // '_&T' - only to supports line and does not have macro elements
                    string postfix = string.Empty;
                    // A point never gets the postfix. A surface with a macro element selection
                    // name gets none either, while other types pass that test because ?. yields
                    // null. For example, a line with no AmSelection gets "_&T".
                    if (geometry.GmObjectType != GmObjectType.Point)
                    {
                        if ((geometry as GmSurface)?.MacroElementSelectionName == null)
                        {
                            if (geometry.AmSelection == null || !CanAssignOnlyToSelection)
                            {
                                postfix = "_&T";
                            }
                        }
                    }

                    // dof 4, 5 and 6 are written for X, Y and Z. The FUNCTION part is inserted
                    // only when that axis function is active, and then the function must be
                    // non-null. inpFormat is joined into the placeholder, so "E6" gives "{2:E6}".
                    // A full line might read: SUPPORT <type> FUNCTION <id> SIMPLE SELECTION
                    // "name_&T" dof 4 VALUE <value>.
                    if (ActivateRotationX)
                    {
                        strB.FormatInvariantAppend("   SUPPORT ");
                        if (ActivateFunction1)
                            strB.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                        strB.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\"" +
                            " dof 4 VALUE {2:" + inpFormat + "}",
                            geometry.SelectionName(CanAssignOnlyToSelection, true), postfix,
                            Preprocessor.Common.UnitsConverter.ConvertToInp("ANGLE", RotationX));
                    }
                    // Same layout as the X branch with Function2, dof 5 and RotationY.
                    if (ActivateRotationY)
                    {
                        strB.FormatInvariantAppend("   SUPPORT ");
                        if (ActivateFunction2)
                            strB.FormatInvariantAppend("{0} FUNCTION {1} ", Function2.FunctionType.GetInpName(), Function2.Id);
                        strB.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\"" +
                            " dof 5 VALUE {2:" + inpFormat + "}",
                            geometry.SelectionName(CanAssignOnlyToSelection, true), postfix,
                            Preprocessor.Common.UnitsConverter.ConvertToInp("ANGLE", RotationY));
                    }
                    // Same layout as the X branch with Function3, dof 6 and RotationZ.
                    if (ActivateRotationZ)
                    {
                        strB.FormatInvariantAppend("   SUPPORT ");
                        if (ActivateFunction3)
                            strB.FormatInvariantAppend("{0} FUNCTION {1} ", Function3.FunctionType.GetInpName(), Function3.Id);
                        strB.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\"" +
                            " dof 6 VALUE {2:" + inpFormat + "}",
                            geometry.SelectionName(CanAssignOnlyToSelection, true), postfix,
                            Preprocessor.Common.UnitsConverter.ConvertToInp("ANGLE", RotationZ));
                    }
                }
                else
                {
                    // Geometry that failed the test above still gets an entry, so it is reported
                    // rather than skipped silently.
                    InpStringMissingElType(geometry, strB);
                }
            }

            return strB.ToString();
        }

        /// <summary>
        /// The element name comes from the SerializeName attribute on the runtime type, and base
        /// attributes are written before this class's own. Each axis writes its activation flag,
        /// its value converted to its unit, the unit string and the function flag. The function id
        /// is written only when the function is non-null.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);

            writer.WriteAttributeString("ActivateX", ActivateRotationX.ToString());
            // Stored values are in default units. ConvertToUserUnits turns them into
            // RotationXUnit, and DeserializeFrom reverses this.
            writer.WriteAttributeString("X", Preprocessor.Common.UnitsConverter.ConvertToUserUnits(RotationXUnit, RotationX).ToInvariantString());
            writer.WriteAttributeString("UnitX", RotationXUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionX", ActivateFunction1.ToString());
            if (Function1 != null)
                writer.WriteAttributeString("FunctionX", Function1.Id.ToString());
            writer.WriteAttributeString("ActivateY", ActivateRotationY.ToString());
            writer.WriteAttributeString("Y", Preprocessor.Common.UnitsConverter.ConvertToUserUnits(RotationYUnit, RotationY).ToInvariantString());
            writer.WriteAttributeString("UnitY", RotationYUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionY", ActivateFunction2.ToString());
            if (Function2 != null)
                writer.WriteAttributeString("FunctionY", Function2.Id.ToString());
            writer.WriteAttributeString("ActivateZ", ActivateRotationZ.ToString());
            writer.WriteAttributeString("Z", Preprocessor.Common.UnitsConverter.ConvertToUserUnits(RotationZUnit, RotationZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", RotationZUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionZ", ActivateFunction3.ToString());
            if (Function3 != null)
                writer.WriteAttributeString("FunctionZ", Function3.Id.ToString());

            writer.WriteEndElement(); // attr.Name
        }
        /// <summary>
        /// For Project saving
        /// </summary>
        public static AmRotation DeserializeFromProject(XElement element)
        {
            if (!TryDeserializeConstructorParameters(element,
                out Settings.ConditionSubject subjectType))
                return null;

            var entity = new AmRotation(subjectType);
            entity.DeserializeFrom(element);
            return entity;
        }
        /// <summary>
        /// An attribute that is missing or fails to parse leaves the current value as it was.
        /// Attributes are looked up by name, so their order in the XML doesn't matter.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attr;
            attr = element.Attribute("ActivateX");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateRotationX = result;
                }
            }
            // The unit is read before the value so that ConvertToDefaultUnits uses the stored
            // unit. If UnitX is missing, the unit already held by the instance is used.
            attr = element.Attribute("UnitX");
            if (attr != null)
            {
                RotationXUnit = attr.Value;
            }
            attr = element.Attribute("X");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out double result))
                {
                    RotationX = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(RotationXUnit, result);
                }
            }
            attr = element.Attribute("ActivateFunctionX");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateFunction1 = result;
                }
            }
            // Only the id is kept here. Link later turns it into the function object.
            attr = element.Attribute("FunctionX");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out int result))
                {
                    _function1LinkId = result;
                }
            }

            attr = element.Attribute("ActivateY");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateRotationY = result;
                }
            }
            attr = element.Attribute("UnitY");
            if (attr != null)
            {
                RotationYUnit = attr.Value;
            }
            attr = element.Attribute("Y");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out double result))
                {
                    RotationY = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(RotationYUnit, result);
                }
            }
            attr = element.Attribute("ActivateFunctionY");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateFunction2 = result;
                }
            }
            attr = element.Attribute("FunctionY");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out int result))
                {
                    _function2LinkId = result;
                }
            }

            attr = element.Attribute("ActivateZ");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateRotationZ = result;
                }
            }
            attr = element.Attribute("UnitZ");
            if (attr != null)
            {
                RotationZUnit = attr.Value;
            }
            attr = element.Attribute("Z");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out double result))
                {
                    RotationZ = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(RotationZUnit, result);
                }
            }
            attr = element.Attribute("ActivateFunctionZ");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out bool result))
                {
                    ActivateFunction3 = result;
                }
            }
            attr = element.Attribute("FunctionZ");
            if (attr != null)
            {
                if (ParserHelper.TryParse(attr.Value, out int result))
                {
                    _function3LinkId = result;
                }
            }
        }
        /// <summary>
        /// Runs after base.Link. Each function is looked up by its link id in
        /// DataCenter.Instance.AmFunctions. If no entity matches, a new default function is built
        /// in its place, so after Link all three functions are non-null.
        /// </summary>
        public override void Link()
        {
            base.Link();

            if (Helpers.FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function1))
            {
                Function1 = function1;
            }
            else
            {
                SetupFunction1();
            }
            if (Helpers.FindHelper.TryFindEntity(_function2LinkId, DataCenter.Instance.AmFunctions, out AmFunction function2))
            {
                Function2 = function2;
            }
            else
            {
                SetupFunction2();
            }
            if (Helpers.FindHelper.TryFindEntity(_function3LinkId, DataCenter.Instance.AmFunctions, out AmFunction function3))
            {
                Function3 = function3;
            }
            else
            {
                SetupFunction3();
            }
        }
        /// <summary>
        /// Refreshes the link ids from the current functions and stores 0 for null, so a later Link
        /// finds the same functions.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            _function1LinkId = Function1 != null ? Function1.Id : 0;
            _function2LinkId = Function2 != null ? Function2.Id : 0;
            _function3LinkId = Function3 != null ? Function3.Id : 0;
        }

        #endregion

    }
}
