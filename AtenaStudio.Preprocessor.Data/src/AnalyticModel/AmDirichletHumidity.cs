/*
 * Defines a Dirichlet humidity boundary condition that holds a prescribed humidity value, its unit
 * and an optional time function, and writes them as SUPPORT lines for the solver input. A new
 * condition builds its own default incremental function. Clones either share the source's function
 * or keep only its Id. Saving writes the function Id, and loading reads it into a pending link Id
 * that Link later resolves against the project's function list, building a fresh default function
 * when nothing matches. The humidity is held in default units and converted to user units for
 * display and saving.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Localization;
using AtenaStudio.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AMC = AtenaStudio.Preprocessor.Data.AnalyticModel.AmConditionConstants;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{

    [SerializeName(nameof(AmDirichletHumidity))]
    [ClassDisplayString("Dirichlet humidity condition")]
    public sealed class AmDirichletHumidity : AmCondition
    {
        /// <summary>
        /// Id of the function to attach on the next Link call, filled by DeserializeFrom, a
        /// WithLinkIds clone or UpdateLinkIds; 0 stands for no function.
        /// </summary>
        private int _function1LinkId;

        /// <summary>
        /// Kept in default units; BaseParameters and Serialize convert it to user units using
        /// DirichletHumidityUnit.
        /// </summary>
        private double _dirichletHumidity;
        private string _dirichletHumidityUnit;
        private bool _activateFunction1;
        private AmFunction _function;

        /// <summary>
        /// Every new condition gets its own default function at once, so Function1 is set even
        /// before Link runs; DeserializeFromProject also goes through this constructor.
        /// </summary>
        public AmDirichletHumidity(ConditionSubject subjectType) : base(subjectType, ConditionType.DirichletHumidity)
        {
            SymbolType = GraphicsSymbolType.Humidity;
            SetupFunction1();
        }

        public AmDirichletHumidity(AmDirichletHumidity humidity, CloneTypes cloneType) : base(humidity, cloneType)
        {
            _dirichletHumidity = humidity.DirichletHumidity;
            // The unit is assigned through the property, so unlike the other copied values it
            // raises change notifications for itself and BaseParameters.
            DirichletHumidityUnit = humidity.DirichletHumidityUnit;

            _activateFunction1 = humidity.ActivateFunction1;

            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    // WithLinks and WithoutLinks clones share the same AmFunction instance rather
                    // than copying it.
                    Function1 = humidity.Function1;
                    break;
                case CloneTypes.WithLinkIds:
                    // Only the Id is kept here; Function1 stays unset until Link looks the Id up.
                    _function1LinkId = humidity.Function1 is not null ? humidity.Function1.Id : 0;
                    break;
            }
        }

        public override bool KeepFrontViewOfSymbol => true;

        /// <summary>
        /// Yields Function1 as its single item, even when it is null.
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get { yield return Function1; }
        }

        public double DirichletHumidity
        {
            get => _dirichletHumidity;
            // A real change also refreshes BaseParameters, which displays this value.
            set { if (SetProperty(ref _dirichletHumidity, value, () => DirichletHumidity)) RaisePropertyChanged(() => BaseParameters); }
        }

        public string DirichletHumidityUnit
        {
            get => _dirichletHumidityUnit;
            set { if (SetProperty(ref _dirichletHumidityUnit, value, () => DirichletHumidityUnit)) RaisePropertyChanged(() => BaseParameters); }
        }

        public override string BaseParameters
        {
            get
            {
                // Converts the stored value to user units, formats it with the view format and
                // appends the unit name.
                string v = UnitsConverter.ConvertToUserUnits(DirichletHumidityUnit, DirichletHumidity).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + DirichletHumidityUnit;
                return string.Format("Δh={0}", v);
            }
        }

        public bool ActivateFunction1
        {
            get => _activateFunction1;
            set => SetProperty(ref _activateFunction1, value, () => ActivateFunction1);
        }

        public AmFunction Function1
        {
            get => _function;
            set => SetProperty(ref _function, value, () => Function1);
        }

        private void SetupFunction1()
        {
            // Names the function after the active boundary condition's Id when there is one,
            // otherwise after the Id the next condition will get; GetSuitableName then makes the
            // name differ from every existing function name.
            int functionId = ActiveState.BoundaryCondition is not null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string newFunctionName = NamesHelper.GetSuitableName(functionId.ToString() + "_Function_for_Humidity", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(newFunctionName);
            Function1.FunctionType = AmFunctionType.Incremental;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;
            // The time axis runs from 0 to 1 sec while the multiplier rises from 0 to 1, so the
            // default function is a straight ramp.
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

        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AMC.RulesDirichletHumidity);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(DirichletHumidity)] = Analysis.DirichletHumidity;
            _propertyLabels[nameof(Function1)] = Analysis.FunctionForDirichletHumidity;
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AMC.DefaultValuesDirichletHumidity);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmDirichletHumidity(this, cloneType);
        }

        public override string InpString()
        {
            StringBuilder sb = new StringBuilder();

            InpStringHeader(ConditionType, sb);

            string pattern = ProjectSettings.Instance.InpValuesFormat;

            // Writes one SUPPORT line per assigned geometric object; with no geometry only the
            // header is returned.
            foreach (GmObject gmObject in AssignedGeometry)
            {
                sb.FormatInvariantAppend("   SUPPORT ");
                // With the function active, the line names the function's type as INP text and its
                // Id before the selection.
                if (ActivateFunction1)
                    sb.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);
                // Non-point subjects get the _&T suffix on the selection name; points use the name
                // unchanged.
                var suffix = SubjectType == ConditionSubject.Point ? "" : "_&T";
                // The value passes through ConvertToInp as a PERCENT quantity and is printed with
                // the project's INP number pattern.
                sb.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}{1}\" dof 1 VALUE {2:" + pattern + "}", gmObject.SelectionName(CanAssignOnlyToSelection, true, false), suffix, UnitsConverter.ConvertToInp("PERCENT", DirichletHumidity));
            }

            return sb.ToString();
        }

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(serializeNameAttribute.Name);

            base.Serialize(writer);

            // Saved in user units next to its unit, so DeserializeFrom has to read the unit first
            // to convert back.
            writer.WriteAttributeString(nameof(DirichletHumidity), UnitsConverter.ConvertToUserUnits(DirichletHumidityUnit, DirichletHumidity).ToInvariantString());
            writer.WriteAttributeString("Unit", DirichletHumidityUnit.ToString());
            writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());
            // Without a function no Function attribute is written, and loading then leaves the
            // link Id at 0.
            if (Function1 is not null)
                writer.WriteAttributeString("Function", Function1.Id.ToString());

            writer.WriteEndElement();
        }

        public static AmDirichletHumidity DeserializeFromProject(XElement element)
        {
            // Returns null when the subject type cannot be read, so callers must handle a missing
            // condition.
            bool isModelCopyOne = TryDeserializeConstructorParameters(element, out ConditionSubject subjectType);
            if (!isModelCopyOne)
            {
                return null;
            }
            // The constructor builds a default function, which Link replaces if the saved Id is
            // found.
            AmDirichletHumidity result = new AmDirichletHumidity(subjectType);
            result.DeserializeFrom(element);
            return result;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Read before the value because the conversion to default units uses
            // DirichletHumidityUnit; reversing the order would convert with the previous unit.
            var attribute = element.Attribute("Unit");
            if (attribute is not null)
                DirichletHumidityUnit = attribute.Value;

            attribute = element.Attribute(nameof(DirichletHumidity));
            // A missing or unparsable attribute leaves the current value in place; the same holds
            // for the attributes below.
            if ((attribute is not null) && ParserHelper.TryParse(attribute.Value, out double dirichletHumidityUser, MessageDisplayType.MLCenter))
                DirichletHumidity = UnitsConverter.ConvertToDefaultUnits(DirichletHumidityUnit, dirichletHumidityUser);

            attribute = element.Attribute("ActivateFunction");
            if ((attribute is not null) && ParserHelper.TryParse(attribute.Value, out bool activateFunction1, MessageDisplayType.MLCenter))
                ActivateFunction1 = activateFunction1;

            attribute = element.Attribute("Function");
            // Only the Id is stored here; the function itself is attached in Link.
            if ((attribute is not null) && ParserHelper.TryParse(attribute.Value, out int id, MessageDisplayType.MLCenter))
                _function1LinkId = id;
        }

        public override void Link()
        {
            base.Link();

            // When no function matches the Id, a new default function takes its place, so
            // Function1 is always set after Link.
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function, MessageDisplayType.MLCenter))
                Function1 = function;
            else
                SetupFunction1();
        }

        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            // Refreshes the pending Id from the current function, or 0 when there is none.
            _function1LinkId = Function1 is not null ? Function1.Id : 0;
        }
    }
}
