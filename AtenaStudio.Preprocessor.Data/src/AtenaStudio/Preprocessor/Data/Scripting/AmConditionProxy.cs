/*
 * Lets scripts read and edit the analytic-model condition held in ActiveState.TemplatedObject
 * through dynamic member access and calls. Each lookup goes to the base proxy first. Otherwise
 * TryGetMember either returns a plain value, or records which collection or action was named and
 * returns the proxy itself. A following call such as proxy.Parameters("key") or
 * proxy.SetValue("Name", 1.5) then reaches TryInvoke with that state set. All the state fields are
 * cleared on every member lookup, so a call acts only on the member read just before it.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
	public class AmConditionProxy : AbstractCommonProxy
	{

		#region Constructors

		public AmConditionProxy() { }

		#endregion

		#region Methods

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			var xres = base.TryGetMember(binder, out result);
			if (xres) return true;

			// Returning the proxy makes the member callable, and the fields set below tell
			// TryInvoke what that call means.
			result = this;
			var ac = ActiveState.TemplatedObject as Data.AnalyticModel.AmCondition;

			// Clearing all five fields stops a selection made by an earlier member access from
			// leaking into this one.
			_parameters = null;
			_subGenerators = null;
			_tabSections = null;
			isSetValueInUnit = false;
			isSetValue = false;

			switch (binder.Name)
			{
				case "Parameters":
					_parameters = ac.Parameters;
					return true;
				case "GeneratorParameters":
					// GeneratorParameters fills the same field as Parameters, so both are served
					// by the one-argument lookup in TryInvoke.
					_parameters = ac.Generator.Parameters;
					return true;
				case "SubGeneratorParameters":
					_subGenerators = ac.SubGenerators;
					return true;
				case "TabSections":
					_tabSections = ac.TabSections;
					return true;
				case "Id":
					result = ac.Id;
					return true;
				case "Name":
					result = ac.Name;
					return true;
				case "SetValueInUnit":
					this.isSetValueInUnit = true;
					return true;
				case "SetValue":
					this.isSetValue = true;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Expects (property name, number, unit). The condition must have both the named property
		/// and a companion with a "Unit" suffix, e.g. "Pressure" and "PressureUnit". The number is
		/// converted from the given unit into the default unit of that unit's quantity, and the
		/// converted value is stored. The companion records the unit the caller gave. A wrong
		/// argument count, a missing property or an unparsable number returns false without
		/// changing anything.
		/// </summary>
		private bool setValueInUnit(object[] args)
		{
			if (args.Length != 3)
			{
				return false;
			}

			var ac = ActiveState.TemplatedObject as Data.AnalyticModel.AmCondition;
			if (ac == null)
			{
				return false;
			}
			var propertyName = args[0].ToString();
			var property = ac.GetType().GetProperty(propertyName);
			var propertyUnit = ac.GetType().GetProperty(propertyName + "Unit");
			if (property == null || propertyUnit == null)
			{
				return false;
			}

			if (!ParserHelper.TryParse(args[1].ToInvariantString(), out double value))
			{
				return false;
			}

			var unit = args[2].ToString();
			if (property != null && propertyUnit != null)
			{
				var defaultUnit = UnitsConverter.GetDefaultUnitsFor(UnitsConverter.GetQuantityFor(unit));

				var convertedValue = UnitsConverter.Convert(UnitsConverter.GetQuantityFor(unit), unit, defaultUnit, value);

				property.SetValue(ac, convertedValue);
				propertyUnit.SetValue(ac, unit);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expects (property name, value). The value's invariant text is tried as a double first
		/// and only then as a bool, so text that parses as a number is always stored as a double.
		/// </summary>
		private bool setValue(object[] args)
		{
			if (args.Length != 2)
			{
				return false;
			}

			var ac = ActiveState.TemplatedObject as Data.AnalyticModel.AmCondition;
			if (ac == null)
			{
				return false;
			}
			var propertyName = args[0].ToString();
			var property = ac.GetType().GetProperty(propertyName);
			if (property == null)
			{
				return false;
			}

			if (ParserHelper.TryParse(args[1].ToInvariantString(), out double value))
			{
				property.SetValue(ac, value);
				return true;
			}

			var vbool = false;
			if (ParserHelper.TryParse(args[1].ToInvariantString(), out vbool))
			{
				property.SetValue(ac, vbool);
				return true;
			}

			return false;
		}

		public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
		{
			var xres = base.TryInvoke(binder, args, out result);
			if (xres) return true;

			result = null;

			// The SetValueInUnit and SetValue flags are checked before any collection lookup, so
			// they win whenever they were set.
			if (isSetValueInUnit)
			{
				return setValueInUnit(args);
			}

			if (isSetValue)
			{
				return setValue(args);
			}

			if (_parameters != null && _parameters.Count > 0 && args.Length == 1)
			{
				string parameterKey = args[0] as string;
				result = _parameters[parameterKey];
				return true;
			}

			if (_subGenerators != null && args.Length == 2)
			{
				string generatorKey = args[0] as string;
				string parameterKey = args[1] as string;

				var ac = ActiveState.TemplatedObject as Data.AnalyticModel.AmCondition;
				if (ac == null)
				{
					return false;
				}

				// The caller's generator key is combined with the condition's Prototype to form
				// the key that the sub-generator dictionary uses.
				var fullKey = TemplatesManager.GetGenOrSubGenKey(ac.Prototype, generatorKey);

				if (!_subGenerators.ContainsKey(fullKey))
				{
					return false;

				}
				TemplateGenerator<Data.AnalyticModel.AmCondition> template = _subGenerators[fullKey];
				if (template != null && template.Parameters.Count > 0)
				{
					result = template.Parameters[parameterKey];
					return true;
				}
			}
			if (_tabSections != null && _tabSections.Count > 0 && args.Length == 1)
			{
				string tabSectionKey = args[0] as string;
				result = _tabSections[tabSectionKey];
				return true;
			}
			return false;
		}

		#endregion

		#region Data members

		/// <summary>
		/// Holds the collection selected by the latest member access; after each lookup, at most
		/// one of these three is non-null.
		/// </summary>
		private Dictionary<string, TemplateParameter<Data.AnalyticModel.AmCondition>> _parameters;
		private Dictionary<string, TemplateGenerator<Data.AnalyticModel.AmCondition>> _subGenerators;
		private Dictionary<string, RichVisibility> _tabSections;
		private bool isSetValueInUnit;
		private bool isSetValue;

		#endregion
	}
}
