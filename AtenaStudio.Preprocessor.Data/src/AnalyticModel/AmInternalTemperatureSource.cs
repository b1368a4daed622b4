/*
 * Models a condition that applies an internal temperature source to assigned geometry. The
 * condition holds a scalar source value with its unit and an optional time function that scales
 * it. Construction builds a default function. Cloning either shares the function or keeps only its
 * id, depending on the clone type. Serialize writes the value in user units with the unit, the
 * activation flag and the function id. DeserializeFrom reads them back, and Link must run
 * afterwards to turn the stored id into an AmFunction from DataCenter or to build a fresh default
 * function. InpString writes one load line per assigned geometry and adds the function reference
 * only while ActivateFunction1 is set.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{

    [SerializeName("AmInternalTemperatureSource")]
    [ClassDisplayString("Internal temperature source condition")]
    public sealed class AmInternalTemperatureSource : AmCondition
    {
        /// <summary>
        /// Holds the function id between DeserializeFrom or a WithLinkIds clone and the later Link
        /// call; 0 stands for no function.
        /// </summary>
        private int _function1LinkId;
        private double _internalTemperatureSource;
        private string _internalTemperatureSourceUnit;
        private bool _activateFunction1;
        private AmFunction _function1;

        public AmInternalTemperatureSource(ConditionSubject subjectType) : base(subjectType, ConditionType.InternalTemperatureSource)
        {
            SymbolType = GraphicsSymbolType.InternalTemperatureSource;
            // Gives a new condition a ready-made function, so Function1 is set before any Link
            // call.
            SetupFunction1();
        }

        /// <summary>
        /// Copy constructor used by CreateClone. Under WithLinkIds the function is not shared but kept
        /// as an id, so Link must run later to resolve it; other clone types share the same
        /// AmFunction instance.
        /// </summary>
        public AmInternalTemperatureSource(AmInternalTemperatureSource internalTemperatureSource, CloneTypes cloneType) : base(internalTemperatureSource, cloneType)
        {
            // The value goes straight into the field, while the unit goes through its setter,
            // which can raise the BaseParameters change notification.
            _internalTemperatureSource = internalTemperatureSource.InternalTemperatureSource;
            InternalTemperatureSourceUnit = internalTemperatureSource.InternalTemperatureSourceUnit;
            _activateFunction1 = internalTemperatureSource.ActivateFunction1;

            // When cloneType matches none of these cases, Function1 stays null and the link id
            // stays 0.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks: Function1 = internalTemperatureSource.Function1; break;
                case CloneTypes.WithLinkIds: _function1LinkId = internalTemperatureSource.Function1 != null ? internalTemperatureSource.Function1.Id : 0; break;
            }

        }
        public override bool KeepFrontViewOfSymbol => true;

        /// <summary>
        /// Yields the single Function1, which is null after a WithLinkIds clone until Link runs.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                yield return Function1;
            }
        }

        public double InternalTemperatureSource
        {
            get => _internalTemperatureSource;
            set
            {
                // BaseParameters is raised only when SetProperty reports a change, because the
                // summary text is built from this value.
                if (SetProperty(ref _internalTemperatureSource, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        public string InternalTemperatureSourceUnit
        {
            get => _internalTemperatureSourceUnit;
            set
            {
                if (SetProperty(ref _internalTemperatureSourceUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }



        public override string BaseParameters
        {
            get
            {
                // The value is stored in default units, converted to the user unit and formatted
                // with the view format, and power markers in the unit are replaced for display,
                // giving text such as "Q_T=<value> <unit>".
                var a = UnitsConverter.ConvertToUserUnits(InternalTemperatureSourceUnit, InternalTemperatureSource).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(InternalTemperatureSourceUnit);
                return $"Q_T={a}";
            }
        }

        public bool ActivateFunction1
        {
            get => _activateFunction1;
            set => SetProperty(ref _activateFunction1, value);
        }

        public AmFunction Function1
        {
            get => _function1;
            set => SetProperty(ref _function1, value);
        }

        protected override void SetRules()
        {
            base.SetRules();

            // The base rules must be appended first; the condition-specific rules follow them.
            _rules.Append(AmConditionConstants.RulesInternalTemperatureSource);
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(InternalTemperatureSource)] = AtenaStudio.Localization.Analysis.InternalTemperatureSource;
            _propertyLabels[nameof(Function1)] = AtenaStudio.Localization.Analysis.FunctionForInternalTemperatureSource;
        }

        private void SetupFunction1()
        {
            // The name prefix uses the id of the active boundary condition when there is one,
            // otherwise the next condition id. The candidate name is checked against the names of
            // all existing functions.
            var conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            var name = NamesHelper.GetSuitableName($"{conditionId}_Function_for_Internal_Temperature_Source", DataCenter.Instance.AmFunctions.Select(c => c.Name));

            Function1 = new AmFunction(name);

            // The default is an incremental time function. The points (0 s, 0) and (1 s, 1) form a
            // ramp from 0 to a multiplier of 1 over one second.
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
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesInternalTemperatureSource);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmInternalTemperatureSource(this, cloneType);
        }


        public override string InpString()
        {
            var stringBuilder = new StringBuilder();

            InpStringHeader(ConditionType, stringBuilder);

            string valueFormat = ProjectSettings.Instance.InpValuesFormat;

            // Ordering by id keeps the output order independent of the order of the assignments.
            foreach (var assGeo in AssignedGeometry.OrderBy(g => g.Id))
            {
                // The value is converted to INP units under the "C_TEMP_T" quantity and formatted
                // with the INP format.
                stringBuilder.FormatInvariantAppend("   LOAD BODY GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" VALUE Y {2:" + valueFormat + "}", assGeo.SelectionNameG(CanAssignOnlyToSelection), assGeo.SelectionNameE(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("C_TEMP_T", InternalTemperatureSource));
                if (ActivateFunction1)
                {
                    // Appended to the same load line before the newline; this expects Function1 to
                    // be set whenever ActivateFunction1 is true.
                    stringBuilder.FormatInvariantAppend(" {0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                }
                stringBuilder.AppendLine();
            }
            return stringBuilder.ToString();
        }
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute, which matches the name that
            // DeserializeFromProject is dispatched on.
            var serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            writer.WriteStartElement(serializeNameAttribute.Name);
            base.Serialize(writer);

            // The value is written in user units, so DeserializeFrom must read the unit before it
            // can convert the value back.
            writer.WriteAttributeString("InternalTemperatureSource", UnitsConverter.ConvertToUserUnits(InternalTemperatureSourceUnit, InternalTemperatureSource).ToInvariantString());
            writer.WriteAttributeString("Unit", InternalTemperatureSourceUnit.ToString());

            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            // With no function, the Function attribute is left out and the link id stays at its
            // default after loading.
            if (Function1 != null)
            {
                writer.WriteAttributeString("Function", Function1.Id.ToString());
            }

            writer.WriteEndElement();
        }

        public static AmInternalTemperatureSource DeserializeFromProject(XElement element)
        {
            // Returns null when the condition subject can't be read from the element.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject conditionSubject))
            {
                return null;
            }

            // The constructor creates a default function, which Link replaces when the stored id
            // matches an existing function.
            var result = new AmInternalTemperatureSource(conditionSubject);
            result.DeserializeFrom(element);
            return result;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // The unit is read first because the value conversion below depends on it.
            var attribute = element.Attribute("Unit");
            if (attribute != null)
            {
                InternalTemperatureSourceUnit = attribute.Value;
            }

            attribute = element.Attribute("InternalTemperatureSource");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double value))
            {
                InternalTemperatureSource = UnitsConverter.ConvertToDefaultUnits(InternalTemperatureSourceUnit, value);
            }

            attribute = element.Attribute("ActivateFunction");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bValue))
            {
                ActivateFunction1 = bValue;
            }

            attribute = element.Attribute("Function");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int id))
            {
                // Only the id is kept here; Link resolves it after all functions have been loaded.
                _function1LinkId = id;
            }
        }

        public override void Link()
        {
            base.Link();

            // When no function with the stored id exists, a new default function is built, so
            // Function1 is non-null after Link.
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function1))
            {
                Function1 = function1;
            }
            else
            {
                SetupFunction1();
            }
        }

        /// <summary>
        /// Refreshes the stored id from the current function, for example before cloning with
        /// WithLinkIds or saving.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            // Stores 0 when there is no function, which matches what the copy constructor does.
            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
    }
}
