/*
 * Wraps an AmFunction, which has one horizontal series and a list of vertical series, as a
 * template parameter of a project entity. Script-facing methods, some taking IronPython lists,
 * read and edit the function's records, series and units through UnitsConverter. A template load
 * builds the function from XML and installs it through SetFunction. A project load only stores the
 * function id, which Link later resolves against DataCenter.Instance.AmFunctions. UpdateLinkIds
 * keeps that id equal to the current function's Id after SetFunction or cloning, and OnlyEditable
 * forces IsEnabled to read false.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("FunctionParameter")]
    public class FunctionTemplateParameter<T> : TemplateParameter<T>, ILinked where T : IProjectEntity, ITemplated<T>
    {
        #region Attributes

        /// <summary>
        /// Null after the name-based constructor until SetValue, SetFunction or Link assigns it;
        /// most members dereference it.
        /// </summary>
        private AmFunction function;
        /// <summary>
        /// Set only by the copy constructor or from the OnlyEditable attribute of a template
        /// element.
        /// </summary>
        private bool _onlyEditable ;
        /// <summary>
        /// Id that Link looks up. DeserializeFromProject fills it, and UpdateLinkIds overwrites it
        /// with Function.Id.
        /// </summary>
        private int functionLinkId;

        #endregion

        #region Constructor

        public FunctionTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : 
            base(name, key, parentObject, parentGenOrSubGen)
        {
            _onlyEditable = false;
        }

        public FunctionTemplateParameter(FunctionTemplateParameter<T> parameter, string newName, T newParentObject,
            TemplateGenerator<T> newParentGenOrSubGen) :
            base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            // A function with a positive Id is shared by reference with the source parameter. Any
            // other function is cloned with CloneTypes.WithLinks, so the copy gets its own
            // instance.
            if (parameter.Function.Id > 0)
            {
                function = parameter.Function;
            }
            else
            {
                function = parameter.Function.CreateClone(CloneTypes.WithLinks);
            }

            _onlyEditable = parameter.OnlyEditable;
            // Makes functionLinkId match the function just chosen.
            UpdateLinkIds();
        }

        #endregion

        #region Properties

        public AmFunction Function => function;

        /// <summary> Available functions </summary>
        public IEnumerable<AmFunction> AvailableFunctions
        {
            get
            {
                // A candidate must match the current horizontal quantity and have the same
                // vertical quantities in the same order. For example, a function with vertical
                // quantities [X, Y] rejects one with [Y, X] or with only [X].
                List<AmFunction> available = (from f in DataCenter.Instance.AmFunctions
                                              where f.HorizontalSeries.Quantity == Function.HorizontalSeries.Quantity &&
                                              f.VerticalSeries.Count == Function.VerticalSeries.Count &&
                                              f.VerticalSeries.Select(fs => fs.Quantity).SequenceEqual(Function.VerticalSeries.Select(fs => fs.Quantity))
                                              select f).ToList();
                // The current instance always appears in the result. If no candidate shares its Id
                // it goes first; otherwise it replaces that candidate in place. E.g. candidates
                // with Ids 1, 2, 3 and a current function with Id 2 give [1, current, 3], while a
                // current function with Id 0 gives [current, 1, 2, 3].
                AmFunction selectedFunc = available.FirstOrDefault(f => f.Id == Function.Id);
                if (selectedFunc == null)
                {
                    available.Insert(0, Function);
                }
                else
                {
                    int index = available.IndexOf(selectedFunc);
                    available.RemoveAt(index);
                    available.Insert(index, Function);
                }
                return available;
            }
        }

        /// <summary>
        /// Validity is delegated entirely to the wrapped function's limit and standard checks.
        /// </summary>
        public override bool IsValid => function.IsLimitValid;

        public override bool IsStandardValid => function.IsStandardValid;

        public bool OnlyEditable
        {
            get => _onlyEditable;
        }

        public override bool IsEnabled 
        {
            // OnlyEditable overrides the base flag only on reads; the setter still stores the base
            // value.
            get => !OnlyEditable && base.IsEnabled;
            set => base.IsEnabled = value;
        }

        #endregion

        #region Methods

        public override void SetValue(object value)
        {
            // Values that are not an AmFunction are ignored. Unlike SetFunction, no parent save
            // happens and functionLinkId is not refreshed.
            if (value is AmFunction)
            {
                function = value as AmFunction;
                RaisePropertyChanged(() => AvailableFunctions);
                RaisePropertyChanged(() => Function);
            }
        }

        public override object GetValue()
        {
            return function;
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new FunctionTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override string GetValueToInp()
        {
            // GetValueToInp yields the function's name rather than its data.
            return function.Name;
        }

        public void SetFunction(AmFunction function, CommandStamp stamp = null)
        {
            // The parent is saved only when a stamp is given and the parent's Id is positive, and
            // the save runs before the new function is assigned.
            if (stamp != null)
            {
                if (ParentObject.Id > 0)
                {
                    if (ParentObject is Material)
                    {
                        DataCenter.Instance.Materials.Save(ParentObject as Material, stamp);
                    }
                    else if (ParentObject is REType)
                    {
                        DataCenter.Instance.ElementTypes.Save(ParentObject as REType, stamp);
                    }
                    else if (ParentObject is Plugin)
                    {
                        DataCenter.Instance.Plugins.Save(ParentObject as Plugin, stamp);
                    }
                    else
                    {
                        // A parent other than Material, REType or Plugin throws here, before the
                        // function is replaced.
                        throw new NotSupportedException();
                    }
                }
            }
            this.function = function;

            // AvailableFunctions is derived from Function, so both are notified before the link id
            // is synced.
            RaisePropertyChanged(() => AvailableFunctions);
            RaisePropertyChanged(() => Function);
            UpdateLinkIds();
        }

        public void RemoveAllRecords()
        {
            function.RemoveAllRecords();
        }

        public void AddRecord(double horiz, double vert)
        {
            // The single vertical value is passed as a one-element array.
            function.AddRecord(horiz, new double[] { vert });
        }

        public void AddRecord(double horiz, IronPython.Runtime.PythonList vertValues)
        {
            // A list that fails to convert is reported in a message box, and no record is added.
            if (ConvertHelper.TryIronPythonListToStandardArray(vertValues, out double[] verts, 
                MessageDisplayType.Box))
            {
                function.AddRecord(horiz, verts);
            }
        }

        public void AddRecord(double horizValue, string toHorizUnit, double vertValue, string toVertUnit)
        {
            function.AddRecord(horizValue, new double[] { vertValue }, toHorizUnit, new string[] { toVertUnit });
        }

        public void AddRecord(double horizValue, string horizUnit, IronPython.Runtime.PythonList vertValues, 
            IronPython.Runtime.PythonList vertUnits)
        {
            // Both lists are converted even if the first fails, so each failure is reported. The
            // record is added only when both conversions succeed.
            bool success1 = ConvertHelper.TryIronPythonListToStandardArray(vertValues, out double[] valuesArray,
                MessageDisplayType.Box);
            bool success3 = ConvertHelper.TryIronPythonListToStandardArray(vertUnits, out string[] unitsArray,
                MessageDisplayType.Box);
            if (success1 && success3)
            {
                function.AddRecord(horizValue, valuesArray, horizUnit, unitsArray);
            }
        }

        public double GetValueInUnit(int row, int col, string toUnit)
        {
            return function.GetValueInUnit(row, col, toUnit);
        }

        public void SetValueInUnit(int row, int col, double value, string unit)
        {
            // The change hook runs only when the function reports that the cell was set.
            if (function.SetValueInUnit(row, col, value, unit))
            {
                ExecuteOnChangeFunction(row, col);
            }
        }

        public void SetValue(int row, int col, double value)
        {
            if (function.SetValue(row, col, value))
            {
                ExecuteOnChangeFunction(row, col);
            }
        }

        public double GetValue(int row, int col)
        {
            return function.GetValue(row, col);
        }

        public double FunctionConstant()
        {
            // With a unit, the constant is passed through ConvertToInp using the quantity looked
            // up for that unit; without a unit it is returned as stored.
            if (function.FunctionConstantUnit != null)
            {
                return UnitsConverter.ConvertToInp(UnitsConverter.GetQuantityFor(function.FunctionConstantUnit),
                    function.FunctionConstant);
            }
            else
            {
                return function.FunctionConstant;
            }
        }

        public bool IsMultipliedByConstant()
        {
            return function.IsMultipliedByConstant;
        }

        public double[] GetAllValuesInInpUnits()
        {
            return function.GetAllValuesInInpUnits();
        }

        public string[] GetAllSeriesNames()
        {
            return function.GetAllSeriesNames();
        }

        public double[] GetHorizontalSeriesValues()
        {
            // Builds a new array converted from the series unit to default units; the function's
            // stored values are not changed.
            string unit = function.HorizontalSeries.Unit;
            int count = function.HorizontalSeries.Values.Count();
            double[] values = new double[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = UnitsConverter.ConvertToDefaultUnits(unit, function.HorizontalSeries.Values[i]);
            }
            return values;
        }

        public double[] GetVerticalSeriesValues(int n = 0)
        {
            // n selects the vertical series, the first one by default.
            string unit = function.VerticalSeries[n].Unit;
            int count = function.VerticalSeries[n].Values.Count();
            double[] values = new double[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = UnitsConverter.ConvertToDefaultUnits(unit, function.VerticalSeries[n].Values[i]);
            }
            return values;
        }

        public void SetHorizontalSeries(string name, string unit = null, bool mustBeMonotone = false)
        {
            // Only the series' metadata changes. Existing numbers are kept as they are, so
            // changing the unit here reinterprets them rather than converting them;
            // ConvertHorizontalSeries does the conversion.
            function.HorizontalSeries.Name = name;
            if (unit != null)
            {
                function.HorizontalSeries.Quantity = UnitsConverter.GetQuantityFor(unit);
            }
            else
            {
                // A null unit also clears the quantity, leaving the series without one.
                function.HorizontalSeries.Quantity = null;
            }
            function.HorizontalSeries.Unit = unit;
            function.HorizontalSeries.MustBeMonotone = mustBeMonotone;
        }

        public void ConvertHorizontalSeries(string toUnit)
        {
            // The old unit is captured before the loop, and Unit becomes toUnit only after every
            // value is converted. A second call with the same toUnit therefore converts from
            // toUnit to itself.
            string unit = function.HorizontalSeries.Unit;
            for (int i = 0; i < function.HorizontalSeries.Values.Count; i++)
            {
                function.HorizontalSeries.Values[i] = UnitsConverter.Convert(function.HorizontalSeries.Quantity, unit,
                                                                             toUnit, function.HorizontalSeries.Values[i]);
            }
            function.HorizontalSeries.Unit = toUnit;
        }

        public void ConvertVerticalSeries(string toUnit, int n = 0)
        {
            // Same in-place conversion as ConvertHorizontalSeries, applied to vertical series n.
            string unit = function.VerticalSeries[n].Unit;
            for (int i = 0; i < function.VerticalSeries[n].Values.Count; i++)
            {
                function.VerticalSeries[n].Values[i] = UnitsConverter.Convert(function.VerticalSeries[n].Quantity, unit,
                                                                              toUnit, function.VerticalSeries[n].Values[i]);
            }
            function.VerticalSeries[n].Unit = toUnit;
        }

        public void ClearVerticalSeries()
        {
            // After clearing, the next AddVerticalSeries gets index 0.
            function.VerticalSeries.Clear();
        }

        public void AddVerticalSeries(string name, string unit = null, bool mustBeMonotone = false)
        {
            // The new series takes the current count as its index, e.g. 2 when two series already
            // exist.
            AmFunctionVerticalSeries s = new AmFunctionVerticalSeries(name, function.VerticalSeries.Count);
            s.MustBeMonotone = mustBeMonotone;
            // With a null unit, no quantity is assigned here.
            if (unit != null)
            {
                s.Quantity = UnitsConverter.GetQuantityFor(unit);
            }
            s.Unit = unit;
            function.VerticalSeries.Add(s);
        }

        #region Serialization and deserialization

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);
            // Only a saved function, with a positive Id, gets a Function attribute;
            // DeserializeFromProject reads that id back.
            if (Function.Id > 0)
            {
                writer.WriteAttributeString("Function", Function.Id.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Hides the base static reader, so callers reach this one only by naming this type.
        /// </summary>
        static new public FunctionTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
            TemplateGenerator<T> parentGenOrSubGen)
        {
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out string name, out string key,
                out FunctionTemplateParameter<T> m))
            {
                return null;
            }

            FunctionTemplateParameter<T> parameter = null;
            if (m != null)
            {
                parameter = m;
            }
            else
            {
                parameter = new FunctionTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            parameter.StartDeserializing();

            DeserializeCommon(element, parameter);
            XAttribute enabled = element.Attribute("OnlyEditable");
            // An unparsable OnlyEditable value is reported and leaves the flag as it was.
            if ((enabled != null) && ParserHelper.TryParse(enabled.Value, out bool value,
                MessageDisplayType.Box, true))
            {
                parameter._onlyEditable = value;
            }

            AmFunction function = AmFunction.DeserializeFromTemplate(element);
            if (function != null)
            {
                // A function without records gets one record at horizontal 0.0 with 0.0 for each
                // vertical series. For example, two vertical series give AddRecord(0.0, [0.0,
                // 0.0]).
                if (function.HorizontalSeries.Values.Count == 0)
                {
                    double[] values = Enumerable.Repeat(0.0, function.VerticalSeries.Count).ToArray();
                    function.AddRecord(0.0, values);
                }
                // No stamp is passed, so loading never saves the parent; SetFunction also syncs
                // functionLinkId.
                parameter.SetFunction(function);
            }

            parameter.EndDeserializing();

            return parameter;
        }

        public static void DeserializeFromProject(XElement element, FunctionTemplateParameter<T> parameter)
        {
            // Only the id is stored here. The function itself is assigned later by Link, so on a
            // freshly built parameter Link must run before Function is used.
            DeserializeCommon(element, parameter);
            
            // Deserialize function
            XAttribute attribute = element.Attribute("Function");
            if ((attribute != null) &&
                ParserHelper.TryParse(attribute.Value, out int functionId, MessageDisplayType.Box, true))
            {
                parameter.functionLinkId = functionId;
            }
        }

        public void Link()
        {
            // A failed lookup leaves the current function in place.
            if (FindHelper.TryFindEntity(functionLinkId, DataCenter.Instance.AmFunctions, out AmFunction function,
                MessageDisplayType.Box))
            {
                this.function = function;
                // Because the linked function is multiplied by a constant, each real parameter of
                // the Material whose RefFunction equals this parameter's Name refreshes its
                // function constant.
                if (function.IsMultipliedByConstant && (ParentObject is Material))
                {
                    foreach (RealTemplateParameter<Material> parameter in (ParentObject as Material).Parameters.Values
                                                            .OfType<RealTemplateParameter<Material>>())
                    {
                        if (parameter.RefFunction == Name)
                        {
                            parameter.UpdateFunctionConstant(ParentObject as Material);
                        }
                    }
                }
            }
        }

        public void UpdateLinkIds()
        {
            // SetFunction and the copy constructor call this after replacing the function, so the
            // next save or link uses the new Id.
            functionLinkId = Function.Id;
        }

        #endregion

        #endregion
    }
}
