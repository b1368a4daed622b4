/*
 * Models a prestressing condition: a stress value with its unit, two direction settings and an
 * optional function of distance. It follows the same lifecycle of constructor default, clone,
 * serialize, deserialize, then Link to resolve the function id. InpString chooses a line form for
 * each assigned geometry with an element type. An activated function gives a fixed prestressing
 * line that references the function and StressStrainDirection. Otherwise a plain line carries
 * PrestressingDirection and the converted stress value. Geometry without an element type is handed
 * to InpStringMissingElType. StressStrainDirection belongs with the function: it is serialized
 * only when a function exists.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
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
    [SerializeName("AmPrestressing")]
    [ClassDisplayString("Prestressing condition")]
    public sealed class AmPrestressing : AmCondition
    {
        /// <summary>
        /// Function id kept between deserialization or a WithLinkIds clone and Link; 0 stands for
        /// no function.
        /// </summary>
        private int _function1LinkId;
        /// <summary>
        /// Direction written only in the constant-value INP line.
        /// </summary>
        private PrestressingDirection _prestressingDirection;
        private double _prestressing;
        private bool _activateFunction1;
        private AmFunction _function1;
        /// <summary>
        /// Direction written only in the function-driven INP line.
        /// </summary>
        private StressStrainDirection _stressStrainDirection;
        private string _prestressingUnit;

        public AmPrestressing(ConditionSubject subjectType) : base(subjectType, ConditionType.Prestressing)
        {
            // Creates the default function, whose values depend on _prestressing at the time of
            // this call.
            SetupFunction1();
        }


        /// <summary>
        /// Copy constructor used by CreateClone. Under WithLinkIds the function is kept only as an id,
        /// so Link must run later; the other clone types share the same AmFunction instance.
        /// </summary>
        public AmPrestressing(AmPrestressing prestressing, CloneTypes cloneType) : base(prestressing, cloneType)
        {
            _prestressingDirection = prestressing.PrestressingDirection;
            _prestressing = prestressing.Prestressing;
            // The unit goes through its setter, so it can raise the BaseParameters change
            // notification; the other values go straight into their fields.
            PrestressingUnit = prestressing.PrestressingUnit;
            _stressStrainDirection = prestressing.StressStrainDirection;
            _activateFunction1 = prestressing.ActivateFunction1;

            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                // Both clone types share the same AmFunction instance instead of copying it.
                case CloneTypes.WithoutLinks: Function1 = prestressing.Function1; break;
                // A WithLinkIds clone keeps only the id, and Function1 stays null until Link runs.
                case CloneTypes.WithLinkIds: _function1LinkId = prestressing.Function1 != null ? prestressing.Function1.Id : 0; break;
            }
        }

        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                // Yields the single Function1, which can be null before Link runs.
                yield return Function1;
            }
        }

        public PrestressingDirection PrestressingDirection
        {
            get => _prestressingDirection;
            set => SetProperty(ref _prestressingDirection, value);

        }

        public double Prestressing
        {
            get => _prestressing;
            set
            {
                if (SetProperty(ref _prestressing, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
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

        public StressStrainDirection StressStrainDirection
        {
            get => _stressStrainDirection;
            set => SetProperty(ref _stressStrainDirection, value);
        }

        public string PrestressingUnit
        {
            get => _prestressingUnit;
            set
            {
                if (SetProperty(ref _prestressingUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        public override string BaseParameters
        {
            get
            {
                // Converts the stored value to the user unit and appends the unit unchanged,
                // giving text such as "σ_p=<value> <unit>".
                var a = UnitsConverter.ConvertToUserUnits(PrestressingUnit, Prestressing).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + PrestressingUnit;
                return $"σ_p={a}";
            }
        }

        protected override void SetRules()
        {
            base.SetRules();

            _rules.Append(AmConditionConstants.RulesPrestressing);
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(Prestressing)] = AtenaStudio.Localization.Analysis.Prestressing;
            _propertyLabels[nameof(PrestressingDirection)] = AtenaStudio.Localization.Analysis.Direction;
            // Both direction properties use the same label text.
            _propertyLabels[nameof(StressStrainDirection)] = AtenaStudio.Localization.Analysis.Direction;
            _propertyLabels[nameof(Function1)] = AtenaStudio.Localization.Analysis.FunctionForPrestressing;
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesPrestressing);
        }

        private void SetupFunction1()
        {
            // The prefix comes from the active boundary condition's id, or the next condition id
            // when there is none. The candidate name is checked against the names of existing
            // functions.
            var conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            var name = NamesHelper.GetSuitableName($"{conditionId}_Function_for_Prestressing", DataCenter.Instance.AmFunctions.Select(c => c.Name));

            Function1 = new AmFunction(name);

            // The default is a total function over distance, from 0 m to 1 m.
            Function1.FunctionType = AmFunctionType.Total;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;

            Function1.HorizontalSeries.Name = "Distance from start";
            Function1.HorizontalSeries.Quantity = "LENGTH";
            Function1.HorizontalSeries.Unit = "m";
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            Function1.VerticalSeries[0].Name = "Prestressing";
            Function1.VerticalSeries[0].Quantity = "STRESS";
            Function1.VerticalSeries[0].Unit = "MPa";
            Function1.VerticalSeries[0].Values.Clear();
            // With _prestressing at 0 the default height is 100. Otherwise it is the current value
            // converted to the user unit of PrestressingUnit. Both points get the same value, so
            // the function starts flat, for example (0 m, 100) and (1 m, 100).
            var defValue = _prestressing == 0 ? 100 : UnitsConverter.ConvertToUserUnits(PrestressingUnit, _prestressing);
            Function1.VerticalSeries[0].Values.Add(defValue);
            Function1.VerticalSeries[0].Values.Add(defValue);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmPrestressing(this, cloneType);
        }

        public override string InpString()
        {
            var stringBuilder = new StringBuilder();

            InpStringHeader(ConditionType, stringBuilder);
            string valueFormat = ProjectSettings.Instance.InpValuesFormat;

            foreach (var assGeo in AssignedGeometry.OrderBy(g => g.Id))
            {
                // Prestressing needs an element type to build a group range; assignments without
                // one take the fallback below.
                if (assGeo.ElementType != null)
                {
                    string elementRange = GetElementGroupRange(assGeo);
                    if (ActivateFunction1)
                    {
                        // This form carries only the function id and StressStrainDirection;
                        // Prestressing and PrestressingDirection are not written. Function1 must
                        // be set whenever ActivateFunction1 is true.
                        stringBuilder.FormatInvariantAppendLine("   LOAD FIXED_PRESTRESSING GROUP {0} DIRECTION {1} VALUE_FNC {2}", elementRange, StressStrainDirection.GetInpName(), Function1.Id);
                    }
                    else
                    {
                        // The value is converted under the "STRESS" quantity and formatted with
                        // the INP format.
                        stringBuilder.FormatInvariantAppendLine("   LOAD PRESTRESSING GROUP {0} {1} {2:" + valueFormat + "} ", elementRange, PrestressingDirection.GetInpName(), UnitsConverter.ConvertToInp("STRESS", Prestressing));
                    }
                }
                else
                {
                    // Reports the assignment with strictlyOnEntity set, instead of writing a load
                    // line for it.
                    InpStringMissingElType(assGeo, stringBuilder, strictlyOnEntity: true);
                }
            }
            return stringBuilder.ToString();
        }

        public override void Serialize(XmlWriter writer)
        {
            var serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            writer.WriteStartElement(serializeNameAttribute.Name);
            base.Serialize(writer);

            writer.WriteAttributeString("PrestressingDirection", PrestressingDirection.ToString());
            // Written in user units, so loading must read Unit before it converts this value back.
            writer.WriteAttributeString("Prestressing", UnitsConverter.ConvertToUserUnits(PrestressingUnit, Prestressing).ToInvariantString());
            writer.WriteAttributeString("Unit", PrestressingUnit.ToString());

            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            if (Function1 != null)
            {
                writer.WriteAttributeString("Function", Function1.Id.ToString());
                // Written only together with the function id, so a condition saved without a
                // function loads with the direction left by construction.
                writer.WriteAttributeString("StressStrainDirection", StressStrainDirection.ToString());
            }

            writer.WriteEndElement();
        }

        public static AmPrestressing DeserializeFromProject(XElement element)
        {
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject conditionSubject))
            {
                // Returns null when the condition subject can't be read.
                return null;               
            }

            var result = new AmPrestressing(conditionSubject);
            result.DeserializeFrom(element);
            return result;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // The unit is read first because the Prestressing conversion below uses it.
            var attribute = element.Attribute("Unit");
            if (attribute != null)
            {
                PrestressingUnit = attribute.Value;
            }

            attribute = element.Attribute("PrestressingDirection");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out PrestressingDirection prestressingDirection))
            {
                PrestressingDirection = prestressingDirection;
            }

            attribute = element.Attribute("Prestressing");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double value))
            {
                Prestressing = UnitsConverter.ConvertToDefaultUnits(PrestressingUnit, value);
            }


            attribute = element.Attribute("ActivateFunction");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bValue))
            {
                ActivateFunction1 = bValue;
            }

            attribute = element.Attribute("Function");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int id))
            {
                // Only the id is stored; Link resolves it against DataCenter's functions.
                _function1LinkId = id;
            }

            attribute = element.Attribute("StressStrainDirection");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out StressStrainDirection stressStrainDirection))
            {
                StressStrainDirection = stressStrainDirection;
            }
        }

        public override void Link()
        {
            base.Link();

            // When no function with the stored id is found, SetupFunction1 builds a new one from
            // the loaded Prestressing value, so Function1 is non-null afterwards.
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

            // Stores 0 when there is no function, which is the same convention the copy
            // constructor uses.
            _function1LinkId = Function1 != null ? Function1.Id : 0;
        }
    }

}
