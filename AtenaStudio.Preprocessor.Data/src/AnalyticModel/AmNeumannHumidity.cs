/*
 * Holds a moisture (humidity) flux boundary condition: a flux value kept in default units, its
 * display unit, and an optional time function that scales the flux. The value is shown as a
 * summary string, written as LOAD lines for the INP file and stored as XML attributes. When
 * written to XML, the function is kept only as an id. Loading a project needs this order: the
 * constructor builds a default function, DeserializeFrom records the stored id, and Link, run once
 * every object is loaded, swaps in the matching function from DataCenter or builds a new default.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Neumann humidity boundary condition
    /// </summary>
    [SerializeNameAttribute("AmNeumannHumidity")]
    [ClassDisplayStringAttribute("Neumann humidity condition")]
    public sealed class AmNeumannHumidity : AmCondition
    {
        /// <summary>
        /// Function id waiting to be resolved by Link; it is filled by DeserializeFrom, by a
        /// WithLinkIds clone or by UpdateLinkIds, and is 0 when the source had no function.
        /// </summary>
        private int _function1LinkId;
        
        /// <summary>
        /// Creates neumann humidity boundary condition
        /// </summary>
        /// <param name="subjectType">Subject type of boundary condition</param>
        public AmNeumannHumidity(ConditionSubject subjectType) : base(subjectType, ConditionType.NeumannHumidity)
        {
            SymbolType = GraphicsSymbols.GraphicsSymbolType.NeumannHumidity;
            // A new condition gets its own default function straight away, so Function1 is set
            // before any project data or user input arrives.
            SetupFunction1();
        }

        /// <summary>
        /// Creates neumann humidity boundary condition with elements define by deep copy flux of argument
        /// </summary>
        /// <param name="humidity">Input argument</param>
        /// <param name="cloneType">Type of clone</param>
        public AmNeumannHumidity(AmNeumannHumidity humidity, CloneTypes cloneType) : base(humidity, cloneType)
        {
            // The flux is copied into the field, so no change notification is raised for it, while
            // the unit goes through its setter.
            _humidityFlux = humidity.HumidityFlux;
            HumidityFluxUnit = humidity.HumidityFluxUnit;
            _activateFunction1 = humidity.ActivateFunction1;
            // WithLinks and WithoutLinks clones share the source's function object. A WithLinkIds clone stores
            // only its id and needs Link to resolve it. Any other clone type leaves Function1
            // empty.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = humidity.Function1;
                    break;
                case CloneTypes.WithLinkIds:
                    _function1LinkId = humidity.Function1 != null ? humidity.Function1.Id : 0;
                    break;
            }
        }

        /// <summary>
        /// To draw in front of symbols user has set option in ui.propconf
        /// </summary>
        public override Boolean KeepFrontViewOfSymbol { get { return true; } }

        /// <summary>
        /// Returns all functions that are referenced by this object
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                // The sequence has exactly one item, which is null when Function1 was never
                // assigned, for example after a clone type that the copy constructor's switch does
                // not handle.
                yield return Function1;
            }
        }

        private Double _humidityFlux;
        /// <summary>
        /// Gets or sets numerical value of humidity flux.
        /// </summary>
        public Double HumidityFlux
        {
            get { return _humidityFlux; }
            set
            {
                // BaseParameters is built from both the flux and its unit, so a real change to
                // either one also raises a notification for it.
                if (SetProperty(ref _humidityFlux, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private String _humidityFluxUnit;
        /// <summary>
        /// Gets or sets unit of humidity flux.
        /// </summary>
        public String HumidityFluxUnit
        {
            get { return _humidityFluxUnit; }
            set
            {
                if (SetProperty(ref _humidityFluxUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets BaseParameters of boundary condition.
        /// </summary>
        public override String BaseParameters
        {
            get
            {
                // The stored flux is converted to the chosen unit and formatted with the view
                // format, and the unit text has its powers replaced by special characters, giving
                // a summary such as "J_w=" followed by the number and the unit.
                String value = UnitsConverter.ConvertToUserUnits(HumidityFluxUnit, HumidityFlux).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(HumidityFluxUnit);
                return "J_w=" + value;
            }
        }

        private Boolean _activateFunction1;
        /// <summary>
        /// Gets or sets whether to activate function for moisture flux.
        /// </summary>
        public Boolean ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value); }
        }

        private AmFunction _function1;
        /// <summary>
        /// Gets or sets function for moisture flux.
        /// </summary>
        public AmFunction Function1
        {
            get { return _function1; }
            set { SetProperty(ref _function1, value); }

        }

        /// <summary>
        /// Make default function.
        /// </summary>
        private void SetupFunction1()
        {
            // The name prefix uses the id of the active boundary condition when there is one, or
            // else the next free condition id; with NextId 5 the base name is
            // "5_Function_for_Moisture_Flux", checked against the names of existing functions.
            Int32 id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            String name1 = NamesHelper.GetSuitableName(id.ToString() + "_Function_for_Moisture_Flux", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(name1);
            Function1.FunctionType = AmFunctionType.Incremental;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;
            // The horizontal axis is time in seconds and must stay monotone; it is cleared and
            // filled with the two points 0 and 1.
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "sec";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            // The multiplier goes from 0 at time 0 to 1 at time 1, so by default the flux ramps up
            // linearly over the first second.
            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Sets rules to validators.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            // Neumann humidity rules are added after the rules the base class sets up, so both
            // sets apply.
            _rules.Append(AmConditionConstants.RulesNeumannHumidity);
        }

        /// <summary>
        /// Sets labels to labelproviders.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(HumidityFlux)] = Localization.Analysis.NeumannHumidityE;
            _propertyLabels[nameof(Function1)] = Localization.Analysis.FunctionForHumidityFlux;
        }

        /// <summary>
        /// Sets default values.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesNeumannHumidity);
        }

        /// <summary>
        /// Creates copy of this entity.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmNeumannHumidity(this, cloneType);
        }

        /// <summary>
        /// Gets inp string for this object, which will be written to INP file.
        /// </summary>
        public override string InpString()
        {
            StringBuilder builder = new StringBuilder();
            // After the header, one line is written for each assigned geometry in ascending id
            // order, so the output keeps the same order from one run to the next.
            InpStringHeader(ConditionType, builder);

            String valuesFormat = ProjectSettings.Instance.InpValuesFormat;
            foreach (GmObject assignedGeomety in AssignedGeometry.OrderBy(g => g.Id))
            {
                builder.FormatInvariantAppend("   LOAD ");
                // The function prefix is written only when the function is switched on, and it
                // then relies on Function1 being set.
                if (ActivateFunction1)
                {
                    builder.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                }
                // In a 3D model, the assigned geometry is taken to be a surface and the flux goes
                // to a parent solid. Otherwise it is taken to be a curve, and the flux goes to a
                // parent surface.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    IEnumerable<GmSolid> solids = (assignedGeomety as GmSurface).ParentSolids;
                    // A surface shared by several solids only triggers a warning; the load is
                    // still written once, for a single solid.
                    if (solids.Count() > 1)
                    {
                        RegularMessages.MessageToMLCenterOrShowBox("Surface shared by two solids", "Moisture flux boundary load applied on internal surface shared by two solids. Moisture flux will be applied to only one.", MessageDisplayType.MLCenter, MessageType.Warning);
                    }
                    // The first parent solid that has an element type is used; if none has one,
                    // InpStringMissingElType is called with null instead of writing the load.
                    GmSolid parentSolid = solids.FirstOrDefault(g => g.ElementType != null);
                    if (parentSolid != null)
                    {
                        // The flux is converted to INP units as CONVECTION_MOISTURE, and the line
                        // reads "BOUNDARY GROUP <range> VALUE X <flux> NODES "<selection>" SURFACE
                        // NO_ELEM_OUTPUT MULTIPLE YES".
                        builder.FormatInvariantAppend("BOUNDARY GROUP {0} VALUE X {1:" + valuesFormat + "} ", GetElementGroupRange(parentSolid), UnitsConverter.ConvertToInp("CONVECTION_MOISTURE", HumidityFlux));
                        builder.FormatInvariantAppendLine("NODES \"{0}\" SURFACE NO_ELEM_OUTPUT MULTIPLE YES", assignedGeomety.SelectionNameT(CanAssignOnlyToSelection));
                    }
                    else InpStringMissingElType(parentSolid, builder);
                }
                else
                {
                    IEnumerable<GmSurface> surfaces = (assignedGeomety as GmSimpleCurve).ParentSurfaces;
                    if (surfaces.Count() > 1)
                    {
                        RegularMessages.MessageToMLCenterOrShowBox("Curve shared by multiple surfaces", "Moisture flux boundary load applied on internal curve shared by multiple surfaces. Moisture flux will be applied to only one.", MessageDisplayType.MLCenter, MessageType.Warning);
                    }
                    GmSurface parentSurface = surfaces.FirstOrDefault(g => g.ElementType != null);
                    if (parentSurface != null)
                    {
                        // This is the 2D form of the 3D line, using the parent surface's element
                        // group and the EDGE keyword for the curve's nodes.
                        builder.FormatInvariantAppend("BOUNDARY GROUP {0} VALUE X {1:" + valuesFormat + "} ", GetElementGroupRange(parentSurface), UnitsConverter.ConvertToInp("CONVECTION_MOISTURE", HumidityFlux));
                        builder.FormatInvariantAppendLine("NODES \"{0}\" EDGE NO_ELEM_OUTPUT MULTIPLE YES", assignedGeomety.SelectionNameT(CanAssignOnlyToSelection));
                    }
                    else InpStringMissingElType(parentSurface, builder);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Serializes current condition to project file.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, which
            // here is AmNeumannHumidity.
            SerializeNameAttribute attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);
            // The flux is written in the user's unit, and that is why DeserializeFrom has to read
            // the Unit attribute before it can convert the value back.
            writer.WriteAttributeString(nameof(HumidityFlux), UnitsConverter.ConvertToUserUnits(HumidityFluxUnit, HumidityFlux).ToInvariantString());
            writer.WriteAttributeString("Unit", HumidityFluxUnit.ToString());
            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            if (Function1 != null)
            {
                // The Function attribute is left out when there is no function; on load, Link then
                // finds no match and builds a default function.
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes current condition from project file
        /// </summary>
        public static AmNeumannHumidity DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            // Null is returned when the subject type cannot be read, so callers must check for
            // null.
            if(!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }
            
            // The constructor has already made a default function; DeserializeFrom then overwrites
            // the values and stores the saved function id for Link.
            AmNeumannHumidity condition = new AmNeumannHumidity(subject);
            condition.DeserializeFrom(element);

            return condition;
        }

        /// <summary>
        /// Deserializes current condition from project file
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // load unit at first, because value is converted by it
            XAttribute attr = element.Attribute("Unit");
            if (attr != null)
            {
                // The unit text is taken exactly as stored and is used to convert the flux read
                // just below.
                HumidityFluxUnit = attr.Value;
            }

            attr = element.Attribute(nameof(HumidityFlux));
            Double doubleValue;
            // When the text does not parse, the problem is reported to the message center and the
            // flux keeps its earlier value.
            if (attr != null && ParserHelper.TryParse(attr.Value, out doubleValue, MessageDisplayType.MLCenter))
            {
                HumidityFlux = UnitsConverter.ConvertToDefaultUnits(HumidityFluxUnit, doubleValue);
            }

            attr = element.Attribute("ActivateFunction");
            Boolean boolValue;
            if (attr != null && ParserHelper.TryParse(attr.Value, out boolValue, MessageDisplayType.MLCenter))
            {
                ActivateFunction1 = boolValue;
            }

            attr = element.Attribute("Function");
            Int32 intValue;
            if (attr != null && ParserHelper.TryParse(attr.Value, out intValue, MessageDisplayType.MLCenter))
            {
                // Only the id is kept here, because the function objects may not be loaded yet;
                // Link resolves it later.
                _function1LinkId = intValue;
            }
        }

        /// <summary>
        /// Links/finds nested objects links in DataCenter by deserialized ids.
        /// Must be called after Deserialize method had been called on all objects in project.
        /// </summary>
        public override void Link()
        {
            base.Link();
            AmFunction function;
            // When no function with the stored id exists, a fresh default function replaces the
            // one made in the constructor, so Function1 ends up set either way.
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out function))
            {
                Function1 = function;
            }
            else
            {
                SetupFunction1();
            }
        }

        /// <summary>
        /// Updates link ids of nessessary properties.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            // Records the id of the current function, or 0 when there is none, so that a later
            // Link can find it again.
            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
    }
}
