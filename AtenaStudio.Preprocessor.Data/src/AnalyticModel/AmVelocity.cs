/*
 * Defines a velocity condition that holds, for each axis X, Y and Z, a constant velocity with its
 * own unit and on/off flag, plus an optional function with its own flag. Constants are kept in
 * default units: Serialize writes them in each axis's unit, and DeserializeFrom converts them
 * back. Functions are held as object references, but the XML and WithLinkIds clones carry only
 * their ids. Link must therefore run afterwards to resolve the ids from
 * DataCenter.Instance.AmFunctions, and it builds a default sin(x) function for any id it cannot
 * find. InpString turns each active axis into one SUPPORT TYPE VELOCITY line per assigned
 * geometry, using dof 1, 2 and 3.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using AtenaStudio.Common;
    using Attributes;
    using Base;
    using CALMENO.GeometryLibrary;
    using Collections;
    using Common;
    using AtenaStudio.Preprocessor.Common;
    using Extensions;
    using GeometricModel;
    using GraphicsSymbols;
    using Helpers;
    using Localization;
    using Settings;
    using Storage;

    /// <summary>
    /// Serialize reads the SerializeName value back at runtime and uses it as the XML element name,
    /// so renaming it changes the element written to project files.
    /// </summary>
    [ClassDisplayString("Velocity condition")]
    [SerializeName("AmVelocity")]
    public sealed class AmVelocity : AmCondition
    {
        // reference ids
        private int _function1LinkId;
        /// <summary>
        /// Like _function1LinkId, these hold a function id between DeserializeFrom or a WithLinkIds
        /// clone and the next Link; 0 stands for no function.
        /// </summary>
        private int _function2LinkId;
        private int _function3LinkId;

        // serialize
        private bool _activateVelocityX;
        private bool _activateVelocityY;
        private bool _activateVelocityZ;
        private double _velocityX;
        private double _velocityY;
        private double _velocityZ;
        private bool _activateFunction1;
        private bool _activateFunction2;
        private bool _activateFunction3;
        // private fields
        private AmFunction _function1;
        /// <summary>
        /// These are the resolved functions used by InpString, Serialize and AllFunctions; the link
        /// id fields above are only a bridge until Link fills these.
        /// </summary>
        private AmFunction _function2;
        private AmFunction _function3;

        /// <summary>
        /// Create an instance of <see cref="AmVelocity"/>.
        /// </summary>
        public AmVelocity(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Velocity)
        {
            SymbolType = GraphicsSymbolType.Velocity;

            // A freshly built condition gets three new default functions, so its Function1 to
            // Function3 are non-null until something replaces them; DeserializeFromProject relies
            // on this, and Link later swaps in stored functions where their ids resolve.
            SetupFunction1();
            SetupFunction2();
            SetupFunction3();
        }

        /// <summary>
        /// Create an instance of <see cref="AmVelocity"/>. (Copy constructor)
        /// </summary>
        public AmVelocity(AmVelocity velocity, CloneTypes cloneType)
            : base(velocity, cloneType)
        {
            // Copies the backing fields and unit strings directly; the functions are handled
            // separately below, depending on the clone type.
            _activateVelocityX = velocity.ActivateVelocityX;
            _activateVelocityY = velocity.ActivateVelocityY;
            _activateVelocityZ = velocity.ActivateVelocityZ;
            _velocityX = velocity.VelocityX;
            _velocityY = velocity.VelocityY;
            _velocityZ = velocity.VelocityZ;
            VelocityXUnit = velocity.VelocityXUnit;
            VelocityYUnit = velocity.VelocityYUnit;
            VelocityZUnit = velocity.VelocityZUnit;
            _activateFunction1 = velocity.ActivateFunction1;
            _activateFunction2 = velocity.ActivateFunction2;
            _activateFunction3 = velocity.ActivateFunction3;

            // Copy and deep copy share the same function instances with the source. WithLinkIds
            // keeps only their ids, with 0 meaning "no function", and leaves the function fields
            // as null until Link resolves them. Any other clone type copies neither.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = velocity.Function1;
                    Function2 = velocity.Function2;
                    Function3 = velocity.Function3;
                    break;

                case CloneTypes.WithLinkIds:
                    _function1LinkId = velocity.Function1?.Id ?? 0;
                    _function2LinkId = velocity.Function2?.Id ?? 0;
                    _function3LinkId = velocity.Function3?.Id ?? 0;
                    break;
            }
        }

        /// <summary>
        /// This always yields exactly three entries in X, Y, Z order, and any of them can be null,
        /// for example after a WithLinkIds clone before Link runs.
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
        /// Gets the default velocity unit.
        /// </summary>
        public string DefaultVelocityUnit => UnitsConverter.GetDefaultUnitsFor("VELOCITY");

        /// <summary>
        /// Gets or sets the X velocity constant activation.
        /// </summary>
        public bool ActivateVelocityX
        {
            // This flag alone decides whether InpString emits the X line, and it also feeds
            // VectorDirections together with VelocityX.
            get { return _activateVelocityX; }

            set { SetProperty(ref _activateVelocityX, value); }
        }

        /// <summary>
        /// Gets or sets the Y velocity constant activation.
        /// </summary>
        public bool ActivateVelocityY
        {
            get { return _activateVelocityY; }

            set { SetProperty(ref _activateVelocityY, value); }
        }

        /// <summary>
        /// Gets or sets the Z velocity constant activation.
        /// </summary>
        public bool ActivateVelocityZ
        {
            get { return _activateVelocityZ; }

            set { SetProperty(ref _activateVelocityZ, value); }
        }

        /// <summary>
        /// Gets or sets the velocity X.
        /// </summary>
        public double VelocityX
        {
            // Stored in default units: Serialize converts it into VelocityXUnit on write, and
            // DeserializeFrom converts it back with the same unit.
            get { return _velocityX; }

            set { SetProperty(ref _velocityX, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Y.
        /// </summary>
        public double VelocityY
        {
            get { return _velocityY; }

            set { SetProperty(ref _velocityY, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Z.
        /// </summary>
        public double VelocityZ
        {
            get { return _velocityZ; }

            set { SetProperty(ref _velocityZ, value); }
        }

        /// <summary>
        /// Gets or sets the velocity X units.
        /// </summary>
        public string VelocityXUnit { get; set; }

        /// <summary>
        /// Gets the velocity X in Inp units.
        /// </summary>
        public double VelocityXInpUnits => UnitsConverter.Convert("VELOCITY", DefaultVelocityUnit, VelocityX, Settings.PreProject.Instance.UnitsBaseSystem);

        /// <summary>
        /// Gets or sets the velocity Y units.
        /// </summary>
        public string VelocityYUnit { get; set; }

        /// <summary>
        /// Gets the velocity Y in Inp units.
        /// </summary>
        public double VelocityYInpUnits => UnitsConverter.Convert("VELOCITY", DefaultVelocityUnit, VelocityY, Settings.PreProject.Instance.UnitsBaseSystem);

        /// <summary>
        /// Gets or sets the velocity Z units.
        /// </summary>
        public string VelocityZUnit { get; set; }

        /// <summary>
        /// Gets the velocity Z in Inp units.
        /// </summary>
        public double VelocityZInpUnits => UnitsConverter.Convert("VELOCITY", DefaultVelocityUnit, VelocityZ, Settings.PreProject.Instance.UnitsBaseSystem);

        /// <summary>
        /// Gets or sets the velocity X function activation.
        /// </summary>
        public bool ActivateFunction1
        {
            // Only has an effect when ActivateVelocityX is also set, because InpString writes the
            // function part inside the X block.
            get { return _activateFunction1; }

            set { SetProperty(ref _activateFunction1, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Y function activation.
        /// </summary>
        public bool ActivateFunction2
        {
            get { return _activateFunction2; }

            set { SetProperty(ref _activateFunction2, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Z function activation.
        /// </summary>
        public bool ActivateFunction3
        {
            get { return _activateFunction3; }

            set { SetProperty(ref _activateFunction3, value); }
        }

        /// <summary>
        /// Gets or sets the velocity X function.
        /// </summary>
        public AmFunction Function1
        {
            // Function1 belongs to dof 1 in InpString and to the FunctionX attribute in Serialize;
            // InpString reads its Id, so it must be resolved before export.
            get { return _function1; }

            set { SetProperty(ref _function1, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Y function.
        /// </summary>
        public AmFunction Function2
        {
            get { return _function2; }

            set { SetProperty(ref _function2, value); }
        }

        /// <summary>
        /// Gets or sets the velocity Z function.
        /// </summary>
        public AmFunction Function3
        {
            get { return _function3; }

            set { SetProperty(ref _function3, value); }
        }

        /// <summary>
        /// The directions are built from both the activation flags and the constants, unlike
        /// InpString, which looks only at the activation flags.
        /// </summary>
        public override List<CcVector3d> VectorDirections => SetupVectorDirections(ActivateVelocityX, ActivateVelocityY, ActivateVelocityZ, VelocityX, VelocityY, VelocityZ);

        protected override void SetRules()
        {
            // Base rules are set first so that the velocity rules are appended after them rather
            // than replacing them.
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesVelocity);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            // Each activation flag gets the same label as its value, so both properties of an axis
            // show under one display name.
            _propertyLabels[nameof(VelocityX)] = Analysis.VelocityX;
            _propertyLabels[nameof(VelocityY)] = Analysis.VelocityY;
            _propertyLabels[nameof(VelocityZ)] = Analysis.VelocityZ;
            _propertyLabels[nameof(ActivateVelocityX)] = Analysis.VelocityX;
            _propertyLabels[nameof(ActivateVelocityY)] = Analysis.VelocityY;
            _propertyLabels[nameof(ActivateVelocityZ)] = Analysis.VelocityZ;
            _propertyLabels[nameof(Function1)] = Analysis.FunctionForVelocityX;
            _propertyLabels[nameof(Function2)] = Analysis.FunctionForVelocityY;
            _propertyLabels[nameof(Function3)] = Analysis.FunctionForVelocityZ;
        }

        protected override void SetDefault()
        {
            // Defaults come from the velocity constants table, not from field initialisers.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesVelocity);
        }

        private void SetupFunction1()
        {
            // The prefix is the id of the active boundary condition if one exists, otherwise the
            // id the next new condition would get; for example, with no active condition and
            // NextId 7, the candidate name is "7_Function_for_Velocity_X".
            var parentConditionId = ActiveState.BoundaryCondition == null ? DataCenter.Instance.AmConditions.NextId : (ActiveState.BoundaryCondition as AmCondition).Id;
            // The candidate name goes to NamesHelper.GetSuitableName together with the names of
            // all existing functions.
            var name = NamesHelper.GetSuitableName(parentConditionId + "_Function_for_Velocity_X", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            // Default function: an equation rather than a coordinate list, not scaled by a
            // constant, with its type changeable, sin(x) sampled 20 times from "0" to "2*PI". The
            // range bounds are stored as expression strings.
            Function1 = new AmFunction(name)
            {
                IsDefinedByListOfCoords = false,
                IsMultipliedByConstant = false,
                CanChangeFunctionType = true,
                Equation = "sin(x)",
                EquationSamplesCount = 20,
                EquationFrom = "0",
                EquationTo = "2*PI",
            };
        }

        private void SetupFunction2()
        {
            // Same as SetupFunction1, except for the Y suffix in the name and the Function2
            // target.
            var parentConditionId = ActiveState.BoundaryCondition == null ? DataCenter.Instance.AmConditions.NextId : (ActiveState.BoundaryCondition as AmCondition).Id;
            var name = NamesHelper.GetSuitableName(parentConditionId + "_Function_for_Velocity_Y", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function2 = new AmFunction(name)
            {
                IsDefinedByListOfCoords = false,
                IsMultipliedByConstant = false,
                CanChangeFunctionType = true,
                Equation = "sin(x)",
                EquationSamplesCount = 20,
                EquationFrom = "0",
                EquationTo = "2*PI",
            };
        }

        private void SetupFunction3()
        {
            // Same as SetupFunction1, except for the Z suffix in the name and the Function3
            // target.
            var parentConditionId = ActiveState.BoundaryCondition == null ? DataCenter.Instance.AmConditions.NextId : (ActiveState.BoundaryCondition as AmCondition).Id;
            var name = NamesHelper.GetSuitableName(parentConditionId + "_Function_for_Velocity_Z", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function3 = new AmFunction(name)
            {
                IsDefinedByListOfCoords = false,
                IsMultipliedByConstant = false,
                CanChangeFunctionType = true,
                Equation = "sin(x)",
                EquationSamplesCount = 20,
                EquationFrom = "0",
                EquationTo = "2*PI",
            };
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // All clone handling, including which function references or ids are carried over,
            // lives in the copy constructor.
            return new AmVelocity(this, cloneType);
        }

        public override string InpString()
        {
            var stringBuilder = new StringBuilder();
            // The header comes from the base class and is written once, before any per-geometry
            // lines.
            InpStringHeader(ConditionType, stringBuilder);
            // fmt is spliced into the composite format item as "{1:" + fmt + "}", so the number
            // format of every VALUE comes from project settings.
            var fmt = ProjectSettings.Instance.InpValuesFormat;
            // Geometry is sorted by Id so that the output order is stable between runs; each
            // geometry yields zero to three lines.
            foreach (var geo in AssignedGeometry.OrderBy(g => g.Id))
            {
                // An axis is written only when its activation flag is set, whatever the sign of
                // its constant.
                if (ActivateVelocityX)
                {
                    stringBuilder.FormatInvariantAppend("   SUPPORT TYPE VELOCITY ");
                    if (ActivateFunction1)
                    {
                        // When the axis function is active, its INP type name and its Id are
                        // inserted between SUPPORT TYPE VELOCITY and SIMPLE SELECTION on the same
                        // line.
                        stringBuilder.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                    }

                    // Ends the line. The selection name is quoted, and the constant is converted
                    // to INP units; the function part, when present, sits before SIMPLE SELECTION.
                    stringBuilder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 1 VALUE {1:" + fmt + "}", geo.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("VELOCITY", VelocityX));
                }

                if (ActivateVelocityY)
                {
                    stringBuilder.FormatInvariantAppend("   SUPPORT TYPE VELOCITY ");
                    if (ActivateFunction2)
                    {
                        stringBuilder.FormatInvariantAppend("{0} FUNCTION {1} ", Function2.FunctionType.GetInpName(), Function2.Id);
                    }

                    // Same as the X line, but with dof 2, Function2 and VelocityY.
                    stringBuilder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 2 VALUE {1:" + fmt + "}", geo.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("VELOCITY", VelocityY));
                }

                if (ActivateVelocityZ)
                {
                    stringBuilder.FormatInvariantAppend("   SUPPORT TYPE VELOCITY ");
                    if (ActivateFunction3)
                    {
                        stringBuilder.FormatInvariantAppend("{0} FUNCTION {1} ", Function3.FunctionType.GetInpName(), Function3.Id);
                    }

                    // Same as the X line, but with dof 3, Function3 and VelocityZ.
                    stringBuilder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 3 VALUE {1:" + fmt + "}", geo.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("VELOCITY", VelocityZ));
                }
            }

            return stringBuilder.ToString();
        }

        public override void Serialize(System.Xml.XmlWriter writer)
        {
            // The lookup includes inherited attributes; this class carries SerializeName itself,
            // so the element is named by its value.
            var serializeNameAttribute = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(serializeNameAttribute.Name);

            // The base attributes are written inside this element before the velocity attributes.
            base.Serialize(writer);

            // Booleans are written with bool.ToString, giving "True" or "False", which
            // DeserializeFrom parses back.
            writer.WriteAttributeString("ActivateX", ActivateVelocityX.ToString());
            // VelocityX is held in default units; converting it into VelocityXUnit makes the file
            // show the number in the unit written next to it in UnitX.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(VelocityXUnit, VelocityX).ToInvariantString());
            writer.WriteAttributeString("UnitX", VelocityXUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionX", ActivateFunction1.ToString());
            // FunctionX is written only for a non-null function. On load, a missing attribute
            // leaves the link id at 0, and Link then creates a default function.
            if (Function1 != null)
            {
                writer.WriteAttributeString("FunctionX", Function1.Id.ToString());
            }

            writer.WriteAttributeString("ActivateY", ActivateVelocityY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(VelocityYUnit, VelocityY).ToInvariantString());
            writer.WriteAttributeString("UnitY", VelocityYUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionY", ActivateFunction2.ToString());
            if (Function2 != null)
            {
                writer.WriteAttributeString("FunctionY", Function2.Id.ToString());
            }

            writer.WriteAttributeString("ActivateZ", ActivateVelocityZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(VelocityZUnit, VelocityZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", VelocityZUnit.ToString());
            writer.WriteAttributeString("ActivateFunctionZ", ActivateFunction3.ToString());
            if (Function3 != null)
            {
                writer.WriteAttributeString("FunctionZ", Function3.Id.ToString());
            }

            // Closes the element opened at the start, after all three axes.
            writer.WriteEndElement();
        }

        public static AmVelocity DeserializeFromProject(System.Xml.Linq.XElement element)
        {
            // If the constructor parameters cannot be read from the element, no condition is
            // built, and the caller gets null.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
            {
                return null;
            }

            // The constructor creates default functions here; DeserializeFrom only records link
            // ids, so the stored functions appear only after Link runs.
            var velocity = new AmVelocity(subjectType);
            velocity.DeserializeFrom(element);
            return velocity;
        }

        /// <inheritdoc/>
        public override void DeserializeFrom(System.Xml.Linq.XElement element)
        {
            // The base condition data is read first; the attributes below are each optional, and a
            // missing or unparsable one leaves the current value as it is.
            base.DeserializeFrom(element);

            var attribute = element.Attribute("ActivateX");
            if (attribute is not null
                && attribute.Value.TryParse<bool>(out var activatevelocityX))
            {
                ActivateVelocityX = activatevelocityX;
            }

            // UnitX must be read before X, because X is converted from this unit into default
            // units; if UnitX is absent, the unit already set is used.
            attribute = element.Attribute("UnitX");
            if (attribute is not null)
            {
                VelocityXUnit = attribute.Value;
            }

            attribute = element.Attribute("X");
            if (attribute is not null
                && attribute.Value.TryParse<double>(out var velocityX))
            {
                // This reverses Serialize: the stored number, given in VelocityXUnit, is converted
                // into the default units kept in memory.
                VelocityX = UnitsConverter.ConvertToDefaultUnits(VelocityXUnit, velocityX);
            }

            attribute = element.Attribute("ActivateFunctionX");
            if (attribute is not null
                && attribute.Value.TryParse(out bool activationvelocityFunctionX))
            {
                ActivateFunction1 = activationvelocityFunctionX;
            }

            // Only the id is kept here; Function1 is left untouched until Link looks the id up.
            attribute = element.Attribute("FunctionX");
            if (attribute is not null
                && attribute.Value.TryParse(out int functionXId))
            {
                _function1LinkId = functionXId;
            }

            attribute = element.Attribute("ActivateY");
            if (attribute is not null
                && attribute.Value.TryParse<bool>(out var activatevelocityY))
            {
                ActivateVelocityY = activatevelocityY;
            }

            attribute = element.Attribute("UnitY");
            if (attribute is not null)
            {
                VelocityYUnit = attribute.Value;
            }

            attribute = element.Attribute("Y");
            if (attribute is not null
                && attribute.Value.TryParse<double>(out var velocityY))
            {
                VelocityY = UnitsConverter.ConvertToDefaultUnits(VelocityYUnit, velocityY);
            }

            attribute = element.Attribute("ActivateFunctionY");
            if (attribute is not null
                && attribute.Value.TryParse(out bool activationvelocityFunctionY))
            {
                ActivateFunction2 = activationvelocityFunctionY;
            }

            attribute = element.Attribute("FunctionY");
            if (attribute is not null
                && attribute.Value.TryParse(out int functionYId))
            {
                _function2LinkId = functionYId;
            }

            attribute = element.Attribute("ActivateZ");
            if (attribute is not null
                && attribute.Value.TryParse<bool>(out var activatevelocityZ))
            {
                ActivateVelocityZ = activatevelocityZ;
            }

            attribute = element.Attribute("UnitZ");
            if (attribute is not null)
            {
                VelocityZUnit = attribute.Value;
            }

            attribute = element.Attribute("Z");
            if (attribute is not null
                && attribute.Value.TryParse<double>(out var velocityZ))
            {
                VelocityZ = UnitsConverter.ConvertToDefaultUnits(VelocityZUnit, velocityZ);
            }

            attribute = element.Attribute("ActivateFunctionZ");
            if (attribute is not null
                && attribute.Value.TryParse(out bool activationvelocityFunctionZ))
            {
                ActivateFunction3 = activationvelocityFunctionZ;
            }

            attribute = element.Attribute("FunctionZ");
            if (attribute is not null
                && attribute.Value.TryParse(out int functionZId))
            {
                _function3LinkId = functionZId;
            }
        }

        /// <inheritdoc />
        public override void Link()
        {
            // Link runs after all functions are in DataCenter.Instance.AmFunctions, since each
            // stored id is looked up there.
            base.Link();

            // When a function with the stored id is found, the shared instance is assigned; it is
            // not copied.
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out var function1))
            {
                Function1 = function1;
            }
            else
            {
                // When no function matches the id, a new default function replaces whatever
                // Function1 held.
                SetupFunction1();
            }

            if (FindHelper.TryFindEntity(_function2LinkId, DataCenter.Instance.AmFunctions, out var function2))
            {
                Function2 = function2;
            }
            else
            {
                SetupFunction2();
            }

            if (FindHelper.TryFindEntity(_function3LinkId, DataCenter.Instance.AmFunctions, out var function3))
            {
                Function3 = function3;
            }
            else
            {
                SetupFunction3();
            }
        }

        /// <inheritdoc />
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            // Refreshes the ids from the current references, with 0 for null, so that a later Link
            // resolves the same functions.
            _function1LinkId = Function1?.Id ?? 0;
            _function2LinkId = Function2?.Id ?? 0;
            _function3LinkId = Function3?.Id ?? 0;
        }
    }
}
