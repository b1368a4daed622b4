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
    /// Dirichlet temperature boundary condition
    /// </summary>
    [SerializeNameAttribute("AmDirichletTemperature")]
    [ClassDisplayStringAttribute("Dirichlet temperature condition")]
    public sealed class AmDirichletTemperature : AmCondition
    {
        /// <summary>
        /// Holds the function id read from a project file or taken from a linked clone; Link
        /// resolves it, and 0 means there is no function.
        /// </summary>
        private Int32 _function1LinkId;
        /// <summary>
        /// Creates dirichlet temperature boundary condition
        /// </summary>
        /// <param name="subjectType">Subject type of boundary condition</param>
        public AmDirichletTemperature(ConditionSubject subjectType) : base(subjectType, ConditionType.DirichletTemperature)
        {
            SymbolType = GraphicsSymbols.GraphicsSymbolType.Temperature;
            // Every new condition gets its own default time function before any loading or
            // linking.
            SetupFunction1();
        }

        /// <summary>
        /// Creates dirichlet temperature boundary condition with elements define by deep copy flux of argument
        /// </summary>
        /// <param name="temperature">Input argument</param>
        /// <param name="cloneType">Type of clone</param>
        public AmDirichletTemperature(AmDirichletTemperature temperature, CloneTypes cloneType) : base(temperature, cloneType)
        {
            _dirichletTemperature = temperature.DirichletTemperature;
            DirichletTemperatureUnit = temperature.DirichletTemperatureUnit;
            _activateFunction1 = temperature.ActivateFunction1;
            // WithLinks and WithoutLinks clones share the source's function object. A WithLinkIds clone keeps
            // only the id until Link runs.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = temperature.Function1;
                    break;
                case CloneTypes.WithLinkIds:
                    _function1LinkId = temperature.Function1 != null ? temperature.Function1.Id : 0;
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
                // Always yields exactly one item, which may be null on a Linked clone before Link
                // has run.
                yield return Function1;
            }
        }

        private Double _dirichletTemperature;
        /// <summary>
        /// Gets or sets numerical value of Dirchlet temperature.
        /// </summary>
        public Double DirichletTemperature
        {
            get { return _dirichletTemperature; }
            set
            {
                if(SetProperty(ref _dirichletTemperature, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private String _dirichletTemperatureUnit;
        /// <summary>
        /// Gets or sets unit of Dirchlet temperature.
        /// </summary>
        public String DirichletTemperatureUnit
        {
            get { return _dirichletTemperatureUnit; }
            set
            {
                if(SetProperty(ref _dirichletTemperatureUnit, value))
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
                // The value is shown in the user's unit. Unlike the humidity unit, the unit text
                // is shown unchanged.
                String value = UnitsConverter.ConvertToUserUnits(DirichletTemperatureUnit, DirichletTemperature, "DELTA_UNIT_TEMPERATURE").ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + DirichletTemperatureUnit;
                return "ΔT=" + value;
            }
        }

        private Boolean _activateFunction1;
        /// <summary>
        /// Gets or sets whether to activate function for Dirichlet temperature.
        /// </summary>
        public Boolean ActivateFunction1
        {
            get { return _activateFunction1; }
            set { SetProperty(ref _activateFunction1, value); }
        }

        private AmFunction _function1;
        /// <summary>
        /// Gets or sets function for Dirichlet temperature.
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
            // For example, id 3 gives "3_Function_for_Temperature", with a suffix added if that
            // name is already taken.
            Int32 id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            String name1 = NamesHelper.GetSuitableName(id.ToString() + "_Function_for_Temperature", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(name1);
            Function1.FunctionType = AmFunctionType.Incremental;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = "sec";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            // The multiplier rises linearly from 0 to 1 over the times 0 to 1 second.
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Sets rules to validators.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesDirichletTemperature);
        }

        /// <summary>
        /// Sets labels to labelproviders.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(DirichletTemperature)] = Localization.Analysis.DirichletTemperature;
            _propertyLabels[nameof(Function1)] = Localization.Analysis.FunctionForDirichletTemperature;
        }

        /// <summary>
        /// Sets default values.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesDirichletTemperature);
        }

        /// <summary>
        /// Creates copy of this entity.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmDirichletTemperature(this, cloneType);
        }

        /// <summary>
        /// Gets inp string for this object, which will be written to INP file.
        /// </summary>
        public override string InpString()
        {
            StringBuilder builder = new StringBuilder();
            InpStringHeader(ConditionType, builder);

            String valuesFormat = ProjectSettings.Instance.InpValuesFormat;
            foreach (GmObject assignedGeomety in AssignedGeometry.OrderBy(g => g.Id))
            {
                builder.FormatInvariantAppend("   SUPPORT ");
                if (ActivateFunction1)
                {
                    // Written only when the function is active; Function1 must then not be null.
                    builder.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                }
                // Non-mechanical conditions use the selection name with "_&T" appended. Mechanical
                // conditions use the plain name.
                String selT = SubjectType == ConditionSubject.Point ? "" : "_&T";
                // Degree of freedom 2 is fixed to the temperature change, converted as a
                // temperature difference rather than an absolute temperature.
                builder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\" dof 2 VALUE {2:" + valuesFormat + "}", assignedGeomety.SelectionName(CanAssignOnlyToSelection), selT, UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", DirichletTemperature));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Serializes current condition to project file.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);
            // The value is converted as a temperature difference, so unit scaling applies but no
            // offset is added. The load path uses the same quantity, so the value survives a save
            // and reload.
            writer.WriteAttributeString(nameof(DirichletTemperature), UnitsConverter.ConvertToUserUnits(DirichletTemperatureUnit, DirichletTemperature, "DELTA_UNIT_TEMPERATURE").ToInvariantString());
            writer.WriteAttributeString("Unit", DirichletTemperatureUnit.ToString());
            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            if (Function1 != null)
            {
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes current condition from project file
        /// </summary>
        public static AmDirichletTemperature DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            if(!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }

            AmDirichletTemperature condition = new AmDirichletTemperature(subject);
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
                // A leading "Δ" is removed from the saved unit before it is used, so such files
                // load with the plain unit name. The attribute value itself is changed as well.
                if (attr.Value.StartsWith("Δ"))
                {
                    attr.Value = attr.Value.Substring(1);
                }
                DirichletTemperatureUnit = attr.Value;
            }

            attr = element.Attribute(nameof(DirichletTemperature));
            Double doubleValue;
            if (attr != null && ParserHelper.TryParse(attr.Value, out doubleValue, MessageDisplayType.MLCenter))
            {
                // Converted from the unit just loaded, which is why the unit must be read first.
                DirichletTemperature = UnitsConverter.ConvertToDefaultUnits(DirichletTemperatureUnit, doubleValue, "DELTA_UNIT_TEMPERATURE");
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
                // Only the id is kept here; Link resolves it after all functions are loaded.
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
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out function))
            {
                Function1 = function;
            }
            else
            {
                // If the id is not found, including id 0, a new default function is created, so
                // Function1 is never null afterwards.
                SetupFunction1();
            }
        }

        /// <summary>
        /// Updates link ids of nessessary properties.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
    }
}
