/*
 * Models a mass-acceleration load condition with separate X, Y and Z components. Each component
 * has an on/off flag, a value kept in default acceleration units, a display unit and an optional
 * time function. The constructor creates three default sine functions, and the clone constructor
 * either shares the source's function objects or keeps only their ids. Reading a project takes two
 * steps: DeserializeFrom stores function ids in link-id fields, and Link later matches them
 * against DataCenter's functions, building a fresh default function for any id it cannot find.
 * InpString writes one LOAD line per active component per assigned geometry, and Serialize and
 * DeserializeFrom round-trip each value through its axis's unit.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CcLib = CALMENO.GeometryLibrary;
using TLoc = AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// The name in this attribute becomes the XML element name that Serialize writes.
    /// </summary>
    [Preprocessor.Attributes.SerializeNameAttribute("AmMassAcceleration")]
    [ClassDisplayString("MassAcceleration condition")]
    public sealed class AmMassAcceleration : AmCondition
    {
        #region Declaration

        /// <summary>
        /// These hold function ids between deserialization or an id-only clone and Link, which
        /// turns them into Function1..3 references. UpdateLinkIds refreshes them from the current
        /// references, using 0 for no function.
        /// </summary>
        int _function1LinkId;   // declaration for deserialization purposes
        int _function2LinkId;   // declaration for deserialization purposes
        int _function3LinkId;   // declaration for deserialization purposes

        /// <summary>
        /// Per-axis switches: an axis whose flag is off writes nothing in InpString, but its value,
        /// unit and function id are still serialized.
        /// </summary>
        bool _activateMassAccelerationX;
        bool _activateMassAccelerationY;
        bool _activateMassAccelerationZ;

        /// <summary>
        /// Component values are stored in default acceleration units. Serialize converts each one
        /// to its axis unit, and DeserializeFrom converts it back.
        /// </summary>
        double _massAccelerationX;
        double _massAccelerationY;
        double _massAccelerationZ;

        /// <summary>
        /// When one of these is set, the matching axis's LOAD line starts with the function type
        /// and id. Function1 pairs with X, Function2 with Y and Function3 with Z.
        /// </summary>
        bool _activateFunction1;
        bool _activateFunction2;
        bool _activateFunction3;

        AmFunction _function1;
        AmFunction _function2;
        AmFunction _function3;

        #endregion

        #region Construction

        /// <summary>
        /// Every new condition gets three default functions at once, so Function1..3 are not null
        /// after construction. For a deserialized condition, Link later reassigns each slot, either
        /// to the stored function or to a fresh default.
        /// </summary>
        public AmMassAcceleration(ConditionSubject subjectType) : base(subjectType, ConditionType.MassAcceleration)
        {
            SymbolType = Data.GraphicsSymbols.GraphicsSymbolType.MassAcceleration;

            // automatically creating a function
            SetupFunction1();
            SetupFunction2();
            SetupFunction3();
        }

        public AmMassAcceleration(AmMassAcceleration massAcceleration, Preprocessor.Base.CloneTypes cloneType)
            : base(massAcceleration, cloneType)
        {
            _activateMassAccelerationX = massAcceleration.ActivateMassAccelerationX;
            _activateMassAccelerationY = massAcceleration.ActivateMassAccelerationY;
            _activateMassAccelerationZ = massAcceleration.ActivateMassAccelerationZ;

            _massAccelerationX = massAcceleration.MassAccelerationX;
            _massAccelerationY = massAcceleration.MassAccelerationY;
            _massAccelerationZ = massAcceleration.MassAccelerationZ;

            // Unit strings go through auto-properties, so unlike the values they don't pass
            // through SetProperty.
            MassAccelerationXUnit = massAcceleration.MassAccelerationXUnit;
            MassAccelerationYUnit = massAcceleration.MassAccelerationYUnit;
            MassAccelerationZUnit = massAcceleration.MassAccelerationZUnit;

            _activateFunction1 = massAcceleration.ActivateFunction1;
            _activateFunction2 = massAcceleration.ActivateFunction2;
            _activateFunction3 = massAcceleration.ActivateFunction3;

            // WithLinks and WithoutLinks both make the clone reference the same AmFunction objects
            // as the source, so a change to one of those functions shows in both conditions.
            // WithLinkIds keeps only the ids (0 for a null function) for a later Link call. Any
            // other clone type leaves the functions null and the link ids 0.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = massAcceleration.Function1;
                    Function2 = massAcceleration.Function2;
                    Function3 = massAcceleration.Function3;
                    break;
                case CloneTypes.WithLinkIds:
                    _function1LinkId = ((massAcceleration.Function1 != null) ? massAcceleration.Function1.Id : 0);
                    _function2LinkId = ((massAcceleration.Function2 != null) ? massAcceleration.Function2.Id : 0);
                    _function3LinkId = ((massAcceleration.Function3 != null) ? massAcceleration.Function3.Id : 0);
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Yields the three slots in X, Y, Z order whatever the activation flags say, so a caller
        /// can get a null entry when a slot is empty.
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

        public string DefaultAccelerationUnit
        {
            // Looked up on each read, so it follows the current units settings.
            get { return UnitsConverter.GetDefaultUnitsFor("ACCELERATION"); }
        }

        public bool ActivateMassAccelerationX
        {
            get { return _activateMassAccelerationX; }
            set { SetProperty(ref _activateMassAccelerationX, value); }
        }

        public bool ActivateMassAccelerationY
        {
            get { return _activateMassAccelerationY; }
            set { SetProperty(ref _activateMassAccelerationY, value); }
        }

        public bool ActivateMassAccelerationZ
        {
            get { return _activateMassAccelerationZ; }
            set { SetProperty(ref _activateMassAccelerationZ, value); }
        }

        public double MassAccelerationX
        {
            get { return _massAccelerationX; }
            set { SetProperty(ref _massAccelerationX, value); }
        }

        /// <summary>
        /// Unit of MassAccelerationX. In this class it is used only to convert the value on
        /// serialization and deserialization; the value itself stays in default units.
        /// </summary>
        public string MassAccelerationXUnit { get; set; }

        public double MassAccelerationY
        {
            get { return _massAccelerationY; }
            set { SetProperty(ref _massAccelerationY, value); }
        }

        public string MassAccelerationYUnit { get; set; }

        public double MassAccelerationZ
        {
            get { return _massAccelerationZ; }
            set { SetProperty(ref _massAccelerationZ, value); }
        }

        public string MassAccelerationZUnit { get; set; }

        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value); }
        }

        public bool ActivateFunction2
        {
            get { return _activateFunction2; }
            set { SetProperty(ref _activateFunction2, value); }
        }

        public bool ActivateFunction3
        {
            get { return _activateFunction3; }
            set { SetProperty(ref _activateFunction3, value); }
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
        /// The base SetupVectorDirections rebuilds the list from the three flags and values on
        /// every read, so it always reflects the current state.
        /// </summary>
        public override List<CcLib.CcVector3d> VectorDirections
        {
            get
            {
                return SetupVectorDirections(ActivateMassAccelerationX, ActivateMassAccelerationY, ActivateMassAccelerationZ,
                    MassAccelerationX, MassAccelerationY, MassAccelerationZ);
            }
        }
        #endregion

        #region Behavior

        protected override void SetRules()
        {
            base.SetRules();
            // Mass-acceleration rules are added after the base condition rules.
            _rules.Append(AmConditionConstants.RulesMassAcceleration);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            // Each value and its activation flag share one localized label, while each function
            // gets its own per-axis label.
            _propertyLabels[nameof(MassAccelerationX)] = TLoc.Analysis.AccelerationX;
            _propertyLabels[nameof(MassAccelerationY)] = TLoc.Analysis.AccelerationY;
            _propertyLabels[nameof(MassAccelerationZ)] = TLoc.Analysis.AccelerationZ;

            _propertyLabels[nameof(ActivateMassAccelerationX)] = TLoc.Analysis.AccelerationX;
            _propertyLabels[nameof(ActivateMassAccelerationY)] = TLoc.Analysis.AccelerationY;
            _propertyLabels[nameof(ActivateMassAccelerationZ)] = TLoc.Analysis.AccelerationZ;

            _propertyLabels[nameof(Function1)] = TLoc.Analysis.FunctionForAccelerationX;
            _propertyLabels[nameof(Function2)] = TLoc.Analysis.FunctionForAccelerationY;
            _propertyLabels[nameof(Function3)] = TLoc.Analysis.FunctionForAccelerationZ;
        }

        /// <summary>
        /// Builds the default X function: a sine equation sampled 20 times from 0 to 2*PI. It is
        /// not a coordinate list, is not multiplied by a constant, and its type can still be
        /// changed. The name prefix is the active boundary condition's id, or the next condition id
        /// when none is active, and GetSuitableName gets the existing function names to choose
        /// from. For example, with no active condition and a next id of 7, the requested name is
        /// 7_Function_for_MassAcceleration_X.
        /// </summary>
        void SetupFunction1()
        {
            int bcId = (Settings.ActiveState.BoundaryCondition != null) ? (Settings.ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;

            string name = NamesHelper.GetSuitableName(bcId.ToString() + "_Function_for_MassAcceleration_X", DataCenter.Instance.AmFunctions.Select(c => c.Name));

            Function1 = new AmFunction(name);
            Function1.IsDefinedByListOfCoords = false;
            Function1.IsMultipliedByConstant = false;
            Function1.CanChangeFunctionType = true;
            Function1.Equation = "sin(x)";
            Function1.EquationSamplesCount = 20;
            Function1.EquationFrom = "0";
            Function1.EquationTo = "2*PI";
        }

        /// <summary>
        /// Same defaults as SetupFunction1 but with a _Y suffix; it replaces whatever Function2
        /// held before.
        /// </summary>
        void SetupFunction2()
        {
            int bcId = (ActiveState.BoundaryCondition != null) ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;

            string name = NamesHelper.GetSuitableName(bcId.ToString() + "_Function_for_MassAcceleration_Y", DataCenter.Instance.AmFunctions.Select(c => c.Name));

            Function2 = new AmFunction(name);
            Function2.IsDefinedByListOfCoords = false;
            Function2.IsMultipliedByConstant = false;
            Function2.CanChangeFunctionType = true;
            Function2.Equation = "sin(x)";
            Function2.EquationSamplesCount = 20;
            Function2.EquationFrom = "0";
            Function2.EquationTo = "2*PI";
        }

        /// <summary>
        /// Same defaults as SetupFunction1 but with a _Z suffix; it replaces whatever Function3
        /// held before.
        /// </summary>
        void SetupFunction3()
        {
            int bcId = (ActiveState.BoundaryCondition != null) ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;

            string name = NamesHelper.GetSuitableName(bcId.ToString() + "_Function_for_MassAcceleration_Z", DataCenter.Instance.AmFunctions.Select(c => c.Name));

            Function3 = new AmFunction(name);
            Function3.IsDefinedByListOfCoords = false;
            Function3.IsMultipliedByConstant = false;
            Function3.CanChangeFunctionType = true;
            Function3.Equation = "sin(x)";
            Function3.EquationSamplesCount = 20;
            Function3.EquationFrom = "0";
            Function3.EquationTo = "2*PI";
        }

        protected override void SetDefault()
        {
            // The reset values come from a shared constants table, which the SetDefaultValues
            // extension applies.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesMassAcceleration);
        }

        /// <summary>
        /// Delegates to the copy constructor, so cloneType decides whether functions are shared or
        /// only their ids are copied.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmMassAcceleration(this, cloneType);
        }

        /// <summary>
        /// Builds this condition's input-file block. It writes the common header, then takes every
        /// assigned geometry in ascending Id order and writes one LOAD line for each active axis,
        /// in X, Y, Z order.
        /// </summary>
        public override string InpString()
        {
            StringBuilder result = new StringBuilder();

            InpStringHeader(ConditionType, result);

            string valueFormat = ProjectSettings.Instance.InpValuesFormat;

            // determine subject
            foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
            {
                // A geometry item is written when the condition may target only a selection or
                // when the item has an element type. Any other item goes to InpStringMissingElType
                // and gets no LOAD lines.
                if (CanAssignOnlyToSelection || item.ElementType != null)
                {
                    if (ActivateMassAccelerationX)
                    {
                        // Example: X is active, Function1 is active with id 5, and the selection
                        // name is S. The line then holds LOAD, the function's inp type name,
                        // FUNCTION 5, MASS_ACCELERATION GROUP SELECTION "S_&G" ELEMENT SELECTION
                        // "S" VALUE X and the converted value. With Function1 inactive, the type
                        // and FUNCTION part is left out.
                        result.FormatInvariantAppend("   LOAD ");
                        // Function1 is dereferenced here, so it must be set whenever both
                        // ActivateMassAccelerationX and ActivateFunction1 are true.
                        if (ActivateFunction1)
                        {
                            result.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                        }
                        // The format string is joined at run time so the project's InpValuesFormat
                        // applies to the value. ConvertToInp converts the value from default units
                        // for the ACCELERATION quantity. {0} appears twice, so the group and
                        // element selections share one name.
                        result.FormatInvariantAppendLine("MASS_ACCELERATION GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" VALUE X {1:" + valueFormat + "}",
                                                         item.T3dSelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", MassAccelerationX));
                    }
                    if (ActivateMassAccelerationY)
                    {
                        result.FormatInvariantAppend("   LOAD ");
                        if (ActivateFunction2)
                        {
                            result.FormatInvariantAppend("{0} FUNCTION {1} ", Function2.FunctionType.GetInpName(), Function2.Id);
                        }
                        result.FormatInvariantAppendLine("MASS_ACCELERATION GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" VALUE Y {1:" + valueFormat + "}",
                            item.T3dSelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", MassAccelerationY));
                    }
                    if (ActivateMassAccelerationZ)
                    {
                        result.FormatInvariantAppend("   LOAD ");
                        if (ActivateFunction3)
                        {
                            result.FormatInvariantAppend("{0} FUNCTION {1} ", Function3.FunctionType.GetInpName(), Function3.Id);
                        }
                        result.FormatInvariantAppendLine("MASS_ACCELERATION GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" VALUE Z {1:" + valueFormat + "}",
                            item.T3dSelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", MassAccelerationZ));
                    }
                }
                else
                {
                    InpStringMissingElType(item, result, true);
                }
            }

            return result.ToString();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Writes one element with the base attributes first, then the attributes for each axis. A
        /// function id is written only when that function is not null, so a missing FunctionX
        /// attribute means no X function was saved.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttribute = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(serializeNameAttribute.Name);

            base.Serialize(writer);

            writer.WriteAttributeString("ActivateX", ActivateMassAccelerationX.ToString());
            // The value is saved in the axis's own unit rather than default units, which is why
            // DeserializeFrom reads UnitX before X. ToString is called on the unit here, so the
            // unit must be non-null.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(MassAccelerationXUnit, MassAccelerationX).ToInvariantString());
            writer.WriteAttributeString("UnitX", MassAccelerationXUnit.ToString());

            writer.WriteAttributeString("ActivateFunctionX", ActivateFunction1.ToString());
            if (Function1 != null)
            {
                writer.WriteAttributeString("FunctionX", Function1.Id.ToString());
            }

            writer.WriteAttributeString("ActivateY", ActivateMassAccelerationY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(MassAccelerationYUnit, MassAccelerationY).ToInvariantString());
            writer.WriteAttributeString("UnitY", MassAccelerationYUnit.ToString());

            writer.WriteAttributeString("ActivateFunctionY", ActivateFunction2.ToString());
            if (Function2 != null)
            {
                writer.WriteAttributeString("FunctionY", Function2.Id.ToString());
            }

            writer.WriteAttributeString("ActivateZ", ActivateMassAccelerationZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(MassAccelerationZUnit, MassAccelerationZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", MassAccelerationZUnit.ToString());

            writer.WriteAttributeString("ActivateFunctionZ", ActivateFunction3.ToString());
            if (Function3 != null)
            {
                writer.WriteAttributeString("FunctionZ", Function3.Id.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base constructor parameters cannot be read. Otherwise the new
        /// condition keeps its constructor-made default functions until Link resolves the stored
        /// ids.
        /// </summary>
        public static new AmMassAcceleration DeserializeFromProject(XElement element)
        {
            AmMassAcceleration result;
            ConditionSubject subjectType;

            if (!TryDeserializeConstructorParameters(element, out subjectType))
            {
                return null;
            }

            result = new AmMassAcceleration(subjectType);
            result.DeserializeFrom(element);

            return result;
        }

        /// <summary>
        /// Any attribute that is missing or fails to parse leaves the current property value as it
        /// was, so an incomplete element keeps the state the constructor set up.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attribute;
            attribute = element.Attribute("ActivateX");
            bool outActivateMassAccelerationX;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateMassAccelerationX))
            {
                ActivateMassAccelerationX = outActivateMassAccelerationX;
            }

            // UnitX is read before X because X was written in this unit and is converted back to
            // default units with it. Reading X first would convert it with the previous unit.
            attribute = element.Attribute("UnitX");
            if (attribute != null)
            {
                MassAccelerationXUnit = attribute.Value;
            }

            attribute = element.Attribute("X");
            double outMassAccelerationX;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outMassAccelerationX))
            {
                MassAccelerationX = UnitsConverter.ConvertToDefaultUnits(MassAccelerationXUnit, outMassAccelerationX);
            }

            attribute = element.Attribute("ActivateFunctionX");
            bool outActivateFunction1;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateFunction1))
            {
                ActivateFunction1 = outActivateFunction1;
            }

            // Only the id is kept here; Link later turns it into a function object by searching
            // DataCenter's function list.
            attribute = element.Attribute("FunctionX");
            int outFunction1;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outFunction1))
            {
                _function1LinkId = outFunction1;
            }

            attribute = element.Attribute("ActivateY");
            bool outActivateMassAccelerationY;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateMassAccelerationY))
            {
                ActivateMassAccelerationY = outActivateMassAccelerationY;
            }
            // Same unit-before-value order as for X.
            attribute = element.Attribute("UnitY");
            if (attribute != null)
            {
                MassAccelerationYUnit = attribute.Value;
            }

            attribute = element.Attribute("Y");
            double outMassAccelerationY;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outMassAccelerationY))
            {
                MassAccelerationY = UnitsConverter.ConvertToDefaultUnits(MassAccelerationYUnit, outMassAccelerationY);
            }
            attribute = element.Attribute("ActivateFunctionY");
            bool outActivateFunction2;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateFunction2))
            {
                ActivateFunction2 = outActivateFunction2;
            }

            attribute = element.Attribute("FunctionY");
            int outFunction2;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outFunction2))
            {
                _function2LinkId = outFunction2;
            }

            attribute = element.Attribute("ActivateZ");
            bool outActivateMassAccelerationZ;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateMassAccelerationZ))
            {
                ActivateMassAccelerationZ = outActivateMassAccelerationZ;
            }

            // Same unit-before-value order as for X.
            attribute = element.Attribute("UnitZ");
            if (attribute != null)
            {
                MassAccelerationZUnit = attribute.Value;
            }

            attribute = element.Attribute("Z");
            double outMassAccelerationZ;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outMassAccelerationZ))
            {
                MassAccelerationZ = UnitsConverter.ConvertToDefaultUnits(MassAccelerationZUnit, outMassAccelerationZ);
            }
            attribute = element.Attribute("ActivateFunctionZ");
            bool outActivateFunction3;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outActivateFunction3))
            {
                ActivateFunction3 = outActivateFunction3;
            }

            attribute = element.Attribute("FunctionZ");
            int outFunction3;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out outFunction3))
            {
                _function3LinkId = outFunction3;
            }
        }

        /// <summary>
        /// Looks up each stored function id among DataCenter's functions; when no match is found, a
        /// new default function is built instead, so every slot is reassigned. Example: if
        /// FunctionY held id 12 and no function has id 12, SetupFunction2 builds a new sine
        /// function for Y while X and Z link normally.
        /// </summary>
        public override void Link()
        {
            base.Link();

            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function1))
            {
                Function1 = function1;
            }
            else
            {
                SetupFunction1();
            }
            if (FindHelper.TryFindEntity(_function2LinkId, DataCenter.Instance.AmFunctions, out AmFunction function2))
            {
                Function2 = function2;
            }
            else
            {
                SetupFunction2();
            }
            if (FindHelper.TryFindEntity(_function3LinkId, DataCenter.Instance.AmFunctions, out AmFunction function3))
            {
                Function3 = function3;
            }
            else
            {
                SetupFunction3();
            }
        }

        /// <summary>
        /// The inverse of Link: it records the current function ids, or 0 for null, so a later Link
        /// can restore the references.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _function1LinkId = (Function1 != null) ? Function1.Id : 0;
            _function2LinkId = (Function2 != null) ? Function2.Id : 0;
            _function3LinkId = (Function3 != null) ? Function3.Id : 0;
        }
        #endregion
    }
}
