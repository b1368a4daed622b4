/*
 * Models a Neumann temperature (heat flux) boundary condition: it holds a flux value in default
 * units together with its unit string, plus an optional time function, and turns them into solver
 * input text and XML. Constructing a new condition gives it its own default function. Loading from
 * a project is a two-step process. DeserializeFromProject and DeserializeFrom read the values and
 * keep only the function's id. Link then resolves that id against DataCenter's functions, or
 * builds a fresh default function if the id is not found. UpdateLinkIds copies the current
 * function's id back into the stored id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel {
    [SerializeName("AmNeumannTemperature")]
    [ClassDisplayString("Neumann temperature condition")]
    public sealed class AmNeumannTemperature : AmCondition
    {
        #region non-serialized fields

        /// <summary>
        /// Function id held between deserialization (or a WithLinkIds clone) and Link; it is 0 when
        /// no function is set.
        /// </summary>
        private int _function1LinkId;
        #endregion

        #region fields

        /// <summary>
        /// Kept in default units. DeserializeFrom converts from the stored unit on the way in, and
        /// Serialize and BaseParameters convert back to user units.
        /// </summary>
        private double _temperatureFlux;
        private string _temperatureFluxUnit;
        private bool _activateFunction1;
        private AmFunction _function1;
        #endregion

        #region constructors

        public AmNeumannTemperature(ConditionSubject subjectType)
            : base(subjectType, ConditionType.NeumannTemperature)
        {
            SymbolType = GraphicsSymbolType.NeumannTemperature;
            // Each new condition gets its own default function; for a loaded condition, Link may
            // later replace it with the saved one.
            SetupFunction1();
        }

        public AmNeumannTemperature(AmNeumannTemperature temperature, CloneTypes cloneType)
            : base(temperature, cloneType)
        {
            _temperatureFlux = temperature.TemperatureFlux;
            // Set through the property rather than the field, so change notification and the
            // BaseParameters refresh both fire.
            TemperatureFluxUnit = temperature.TemperatureFluxUnit;
            _activateFunction1 = temperature.ActivateFunction1;

            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    // WithLinks and WithoutLinks clones share the source's function object rather than
                    // copying it.
                    Function1 = temperature.Function1;
                    break;
                case CloneTypes.WithLinkIds:
                    // This constructor never calls SetupFunction1, so only the id is carried over
                    // here; Link turns it back into a function object.
                    _function1LinkId = temperature.Function1 != null ? temperature.Function1.Id : 0;
                    break;
            }
        }
        #endregion

        #region properties

        public override bool KeepFrontViewOfSymbol => true;

        /// <summary>
        /// Yields Function1 whether or not ActivateFunction1 is set, and even when it is null.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                yield return Function1;
            }
        }
        public double TemperatureFlux
        {
            get { return _temperatureFlux; }
            // BaseParameters depends on both flux and unit, so it is re-notified whenever
            // SetProperty reports a real change.
            set { if (SetProperty(ref _temperatureFlux, value, nameof(TemperatureFlux))) RaisePropertyChanged(() => BaseParameters); }
        }

        public string TemperatureFluxUnit
        {
            get { return _temperatureFluxUnit; }
            set { if (SetProperty(ref _temperatureFluxUnit, value, nameof(TemperatureFluxUnit))) RaisePropertyChanged(() => BaseParameters); }
        }

        public override string BaseParameters
        {
            get
            {
                // Builds the display summary: the flux is converted to user units and formatted
                // with the view format, and the unit text gets its power notation replaced; the
                // result is prefixed with "J_T=".
                string pressure = UnitsConverter.ConvertToUserUnits(TemperatureFluxUnit, TemperatureFlux).
                    ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(TemperatureFluxUnit);
                return "J_T=" + pressure;
            }
        }

        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value, nameof(ActivateFunction1)); }
        }

        public AmFunction Function1
        {
            get { return _function1; }
            set { SetProperty(ref _function1, value, nameof(Function1)); }
        }
        #endregion

        #region methods

        #region setup

        private void SetupFunction1()
        {
            // The name is based on the active boundary condition's id when there is one, otherwise
            // on the next free condition id. For example, id 5 gives "5_Function_for_Heat_Flux",
            // which GetSuitableName adjusts if an existing function already uses that name.
            int id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string name = NamesHelper.GetSuitableName(id.ToString() + "_Function_for_Heat_Flux", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(name);
            Function1.FunctionType = AmFunctionType.Incremental;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "sec";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            // The series are cleared before the points are added, so the two defaults replace
            // whatever the new function started with. This gives the points (0 s, 0) and (1 s, 1).
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);
            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        #region rules

        protected override void SetRules()
        {
            base.SetRules();

            // Neumann-specific rules are appended after the base condition's rules.
            _rules.Append(AmConditionConstants.RulesNeumannTemperature);
        }
        #endregion

        #region labels

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(TemperatureFlux)] = AtenaStudio.Localization.Analysis.NeumannTemperatureE;
            _propertyLabels[nameof(Function1)] = AtenaStudio.Localization.Analysis.FunctionForTemperatureFlux;
        }
        #endregion

        #region default

        /// <summary>
        /// Default values come from a shared constant table rather than being set field by field.
        /// </summary>
        protected override void SetDefault() => this.SetDefaultValues(AmConditionConstants.DefaultValuesNeumannTemperature);
        #endregion

        #endregion

        public override AmCondition CreateClone(CloneTypes cloneType) => new AmNeumannTemperature(this, cloneType);
        #region inp

        /// <summary>
        /// Writes the condition header and then one LOAD line per assigned geometry. When the
        /// function is active, the line includes its type and id, followed by the element group,
        /// the converted flux value and the named node selection.
        /// </summary>
        public override string InpString()
        {
            StringBuilder result = new StringBuilder();
            InpStringHeader(ConditionType, result);

            var format = ProjectSettings.Instance.InpValuesFormat;

            // Sorting by id keeps the output order stable, whatever order the geometry was
            // assigned in.
            foreach (GmObject geometry in AssignedGeometry.OrderBy(g => g.Id))
            {
                result.FormatInvariantAppend("   LOAD ");
                if (ActivateFunction1)
                {
                    result.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                }
                // In 3D each assigned object is read as a surface whose parent solid supplies the
                // element group; in 2D it is read as a curve whose parent surface supplies it.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    IEnumerable<GmSolid> solids = ((geometry as GmSurface)).ParentSolids;
                    // The warning is raised once for each shared surface, every time the input
                    // text is generated.
                    if (solids.Count() > 1)
                    {
                        RegularMessages.MessageToMLCenterOrShowBox("Surface shared by two solids", "Heat flux boundary load applied on internal surface shared by two solids. Heat flux will be applied to only one.", MessageDisplayType.Box, MessageType.Warning);
                    }
                    // Parents without an element type are skipped. The load goes to the first
                    // parent that has one, which is why a shared face gets flux on only one side.
                    GmSolid solid = solids.FirstOrDefault(g => g.ElementType != null);
                    if (solid != null)
                    {
                        // The flux is converted to input units and formatted with the project's
                        // input format, and the selection is written as surface nodes.
                        result.FormatInvariantAppend("BOUNDARY GROUP {0} VALUE Y {1:" + format + "} ",
                                                        GetElementGroupRange(solid),
                                                        UnitsConverter.ConvertToInp("K_TEMP_GRAV", TemperatureFlux));

                        result.FormatInvariantAppendLine("NODES \"{0}\" SURFACE NO_ELEM_OUTPUT MULTIPLE YES",
                                                          geometry.SelectionNameT(CanAssignOnlyToSelection, true));
                    }
                    else
                    {
                        // No parent had an element type, so solid is null here; the "   LOAD "
                        // prefix has already been written before the helper adds its output.
                        InpStringMissingElType(solid, result);
                    }
                }
                else
                {
                    // In 2D the assigned geometry is cast to a curve, and its parent surfaces play
                    // the role that solids play in 3D.
                    IEnumerable<GmSurface> surfaces = ((geometry as GmSimpleCurve)).ParentSurfaces;
                    if (surfaces.Count() > 1)
                    {
                        RegularMessages.MessageToMLCenterOrShowBox("Curve shared by multiple surfaces", "Heat flux boundary load applied on internal curve shared by multiple surfaces. Heat flux will be applied to only one.", MessageDisplayType.Box, MessageType.Warning);
                    }
                    GmSurface surface = surfaces.FirstOrDefault(g => g.ElementType != null);
                    if (surface != null)
                    {
                        result.FormatInvariantAppend("BOUNDARY GROUP {0} VALUE Y {1:" + format + "} ",
                                                        GetElementGroupRange(surface),
                                                        UnitsConverter.ConvertToInp("K_TEMP_GRAV", TemperatureFlux));
                        // Same record as the 3D branch, except that the node selection is marked
                        // EDGE instead of SURFACE.
                        result.FormatInvariantAppendLine("NODES \"{0}\" EDGE NO_ELEM_OUTPUT MULTIPLE YES",
                                                          geometry.SelectionNameT(CanAssignOnlyToSelection, true));
                    }
                    else
                    {
                        InpStringMissingElType(surface, result);
                    }
                }

            }
            return result.ToString();
        }
        #endregion

        #region serialization

        public override void Serialize(XmlWriter writer)
        {
            // The element name is taken from the class's SerializeName attribute, so it matches
            // the name the loader expects.
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            // The flux is stored in user units next to its unit, and DeserializeFrom uses that
            // same unit to convert it back to default units.
            writer.WriteAttributeString("HeatFlux", UnitsConverter.ConvertToUserUnits(TemperatureFluxUnit, TemperatureFlux).ToInvariantString());
            writer.WriteAttributeString("Unit", TemperatureFluxUnit.ToString());

            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());

            if (Function1 != null)
            {
                // Only the function's id is written; when there is no function the attribute is
                // omitted, and the stored id then stays at its constructed value on load.
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            }

            writer.WriteEndElement();
        }

        public static AmNeumannTemperature DeserializeFromProject(XElement element)
        {
            ConditionSubject type;
            // Returns null when the constructor's subject type cannot be read from the element.
            if (!TryDeserializeConstructorParameters(element, out type)) return null;

            var neumann = new AmNeumannTemperature(type);
            // The condition is created with a default function first; the saved function is
            // attached only when Link runs.
            neumann.DeserializeFrom(element);

            return neumann;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // The unit is read before HeatFlux because converting the flux to default units needs
            // it. A missing unit leaves the current unit in place.
            XAttribute attribute = element.Attribute("Unit");
            if (attribute != null)
            {
                TemperatureFluxUnit = attribute.Value;
            }

            attribute = element.Attribute("HeatFlux");
            double temp;
            // Missing or unparsable attributes leave the existing values untouched rather than
            // resetting them.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out temp))
            {
                TemperatureFlux = UnitsConverter.ConvertToDefaultUnits(TemperatureFluxUnit, temp);
            }

            attribute = element.Attribute("ActivateFunction");
            bool activateFunction;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out activateFunction))
            {
                ActivateFunction1 = activateFunction;
            }

            attribute = element.Attribute("Function");
            int functionLinkId;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out functionLinkId))
            {
                // Only the id is kept here; Function1 is still the constructor's default until
                // Link resolves it.
                _function1LinkId = functionLinkId;
            }
        }

        /// <summary>
        /// Must run after the functions have been loaded into DataCenter. When no function matches
        /// the stored id, a new default function replaces the current one.
        /// </summary>
        public override void Link()
        {
            base.Link();

            AmFunction function;
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out function))
            {
                Function1 = function;
            }
            else
            {
                SetupFunction1();
            }
        }

        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            // Refreshes the stored id from the live function, writing 0 when there is none, so
            // that a later link step finds the right function.
            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
        #endregion

        #endregion
    }
}
