/*
 * Models a fire boundary condition on assigned geometry. It stores the fire type, convection,
 * emissivity and gas and surface temperatures in default units, and it owns a time function that
 * is used when the fire type is a user curve. Changing FireType loads preset values for most
 * types, and the setters of displayed parameters refresh the BaseParameters summary. InpString
 * writes one LOAD FIRE_BOUNDARY block per assigned geometry, and InpStringETKCurve supplies the
 * fixed-id function block that the ETK branch points to. Project XML keeps values in user units
 * next to their unit names, while loading keeps only the function id, which Link later resolves or
 * replaces with a fresh default function.
 */
using System;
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

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// The element name in project XML comes from this attribute, which Serialize reads back
	/// through reflection.
	/// </summary>
	[SerializeName(nameof(AmFireBoundary))]
	[ClassDisplayString("Fire boundary condition")]
	public sealed class AmFireBoundary : AmCondition
	{
		// Linked values
		private int _function1LinkId;

		// To serialize
		private FireType _fireType;
		/// <summary>
		/// Convection, emissivity and both temperatures are held in default units; BaseParameters
		/// and Serialize convert them to user units on the way out, and DeserializeFrom converts
		/// them back.
		/// </summary>
		private double _convection;
		private double _emissivity;
		private double _temperatureMax;
		private double _temperatureMin;
		/// <summary>
		/// Time function that the input file references by id when FireType is UserCurve.
		/// </summary>
		private AmFunction _function1;

		// Units
		private string _convectionTemperatureUnit;
		/// <summary>
		/// Together with the convection unit field above, these unit names pick the UnitsConverter
		/// conversion for display, project save and project load.
		/// </summary>
		private string _temperatureUnit;

		/// <summary>
		/// Each new condition starts with a default function built by SetupFunction1; during
		/// deserialization Link may replace that function.
		/// </summary>
		public AmFireBoundary(ConditionSubject subjectType)
			: base(subjectType, ConditionType.FireBoundary)
		{
			// Fire condition is only displayed in 2D with 3D geometry assigned
			SymbolType = GraphicsSymbolType.Fire;

			SetupFunction1();
		}

		/// <summary>
		/// Copy constructor used by CreateClone. Scalars are copied straight into fields, so the
		/// FireType setter does not run and the source's values are kept instead of being
		/// overwritten by presets.
		/// </summary>
		public AmFireBoundary(AmFireBoundary fireBoundary, CloneTypes cloneType)
			: base(fireBoundary, cloneType)
		{
			// Fire type
			_fireType = fireBoundary.FireType;

			// Basic parameters + corresponding unit
			_convection = fireBoundary.Convection;
			_emissivity = fireBoundary.Emissivity;
			_temperatureMax = fireBoundary.TemperatureMax;
			_temperatureMin = fireBoundary.TemperatureMin;

			// Units go through their setters, which also notify BaseParameters.
			ConvectionUnit = fireBoundary.ConvectionUnit;
			TemperatureUnit = fireBoundary.TemperatureUnit;

			// WithLinks and WithoutLinks both take the source's function object itself.
			// WithLinkIds keeps only its id, or 0 when there is none, and this constructor leaves
			// Function1 unset until Link resolves it.
			switch (cloneType)
			{
				case CloneTypes.WithLinks:
				case CloneTypes.WithoutLinks:
					Function1 = fireBoundary.Function1;
					break;
				case CloneTypes.WithLinkIds:
					_function1LinkId = fireBoundary.Function1?.Id ?? 0;
					break;
			}
		}

		public override bool KeepFrontViewOfSymbol => true;

		/// <summary>
		/// Yields exactly one item, the current Function1, with no null check.
		/// </summary>
		public override IEnumerable<AmFunction> AllFunctions
		{
			get
			{
				yield return Function1;
			}
		}

		/// <summary>
		/// Whether the values come from the factory set of the fire type or from the user.
		/// </summary>
		public ValueDefaultType ValueDefault { get; private set; }

		/// <summary>
		/// Only the FireType setter calls this, and only with Factory.
		/// </summary>
		private void SetUserDefault(ValueDefaultType valueDefault)
		{
			ValueDefault = valueDefault;
		}

		/// <summary>
		/// Setting a different fire type overwrites the parameters with that type's preset set. For
		/// example, switching from UserCurve to Generic loads the Generic presets and marks
		/// ValueDefault as Factory. Switching to FireCurveETK loads its presets but leaves
		/// ValueDefault unchanged, and switching to UserCurve loads nothing.
		/// </summary>
		public FireType FireType
		{
			get => _fireType;
			set
			{
				// SetProperty reports whether the value changed, so assigning the current type
				// again keeps any edited values.
				if (SetProperty(ref _fireType, value))
				{
					// Update default values on changed fire settings
					if (_fireType == FireType.NominalHC)
					{
						// ETAG
						this.SetDefaultValues(AmConditionConstants.DefaultValuesFireBoundaryNominalHC);

						SetUserDefault(ValueDefaultType.Factory);
					}
					else if (_fireType == FireType.Generic)
					{
						// ISO
						this.SetDefaultValues(AmConditionConstants.DefaultValuesFireBoundaryGeneric);

						SetUserDefault(ValueDefaultType.Factory);
					}
					else if (_fireType == FireType.ModifiedHC)
					{
						// HC
						this.SetDefaultValues(AmConditionConstants.DefaultValuesFireBoundaryModifiedHC);

						SetUserDefault(ValueDefaultType.Factory);
					}
					else if (_fireType == FireType.FireCurveETK)
					{
						this.SetDefaultValues(AmConditionConstants.DefaultValuesFireBoundaryFireCurveETK);
					}
				}
			}
		}

		// Convection heat transfer
		public double Convection
		{
			get => _convection;

			set
			{
				// Convection, Emissivity and TemperatureMax appear in BaseParameters, so their
				// setters also notify it; TemperatureMin is not part of the summary, and its
				// setter notifies only itself.
				if (SetProperty(ref _convection, value))
				{
					RaisePropertyChanged(() => BaseParameters);
				}
			}
		}

		// Emissivity
		public double Emissivity
		{
			get => _emissivity;
			set
			{
				if (SetProperty(ref _emissivity, value))
				{
					RaisePropertyChanged(() => BaseParameters);
				}
			}
		}

		// Gas temperature
		public double TemperatureMax
		{
			get => _temperatureMax;

			set
			{
				if (SetProperty(ref _temperatureMax, value))
				{
					RaisePropertyChanged(() => BaseParameters);
				}
			}
		}

		// Surface temperature
		public double TemperatureMin
		{
			get => _temperatureMin;
			set => SetProperty(ref _temperatureMin, value);
		}

		/// <summary>
		/// True only for UserCurve, the one type whose input output references Function1.
		/// </summary>
		public bool ActivateFunction1
		{
			get => _fireType == FireType.UserCurve;
		}

		public AmFunction Function1
		{
			get => _function1;
			set
			{
				SetProperty(ref _function1, value);
			}
		}

		/// <summary>
		/// Builds the summary shown in the view. Convection and gas temperature are converted to
		/// user units and formatted with the view format, while emissivity is inserted as stored
		/// with default string formatting.
		/// </summary>
		public override string BaseParameters
		{
			get
			{
				string h, Tg;

				// ReplacePowerOfBySpecialChar is applied only to the convection unit, for display;
				// the temperature unit is shown as it is.
				h = UnitsConverter.ConvertToUserUnits(ConvectionUnit, Convection).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvectionUnit.ReplacePowerOfBySpecialChar();
				Tg = UnitsConverter.ConvertToUserUnits(TemperatureUnit, TemperatureMax).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + TemperatureUnit;

				// Set string
				return string.Format("h={0}, ε={1}, Tg={2}", h, Emissivity, Tg);
			}
		}

		// Convection inside "film" module
		public string ConvectionUnit
		{
			get => _convectionTemperatureUnit;

			set
			{
				if (SetProperty(ref _convectionTemperatureUnit, value))
				{
					RaisePropertyChanged(() => BaseParameters);
				}
			}
		}

		// Temperature inside "temp" module
		public string TemperatureUnit
		{
			get => _temperatureUnit;

			set
			{
				if (SetProperty(ref _temperatureUnit, value))
				{
					RaisePropertyChanged(() => BaseParameters);
				}
			}
		}

		protected override void SetRules()
		{
			// Redefine Parameter for value during FireType changes
			base.SetRules();

			// Fire-specific rules are appended after the base rules, so base.SetRules has to run
			// first.
			_rules.Append(AmConditionConstants.RulesFireBoundary);
		}

		protected override void SetLabels()
		{
			base.SetLabels();

			_propertyLabels[nameof(Convection)] = Localization.Analysis.Convection;
			_propertyLabels[nameof(Emissivity)] = Localization.Analysis.Emissivity;
			_propertyLabels[nameof(TemperatureMax)] = Localization.Analysis.TemperatureMax;
			_propertyLabels[nameof(TemperatureMin)] = Localization.Analysis.TemperatureMin;

			_propertyLabels[nameof(Function1)] = Localization.Analysis.FunctionForFireBoundary;
		}

		/// <summary>
		/// Loads the NominalHC preset without touching _fireType or ValueDefault.
		/// </summary>
		protected override void SetDefault()
		{
			// set to ETAG
			this.SetDefaultValues(AmConditionConstants.DefaultValuesFireBoundaryNominalHC);
		}
		public override AmCondition CreateClone(CloneTypes cloneType) => new AmFireBoundary(this, cloneType);

		/// <summary>
		/// Builds a fresh default time function and assigns it to Function1, replacing any previous
		/// reference.
		/// </summary>
		private void SetupFunction1()
		{
			// create name
			int id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
			// The name starts with the id of the active boundary condition, or with the next free
			// condition id when none is active, and is then made unique among existing function
			// names; with id 7 the base name is 7_Function_for_Fire_Boundary.
			string name = NamesHelper.GetSuitableName(id.ToString() + "_Function_for_Fire_Boundary", DataCenter.Instance.AmFunctions.Select(c => c.Name));

			// set defaults
			Function1 = new AmFunction(name);
			// The type is fixed to Total and not scaled by a constant, and the user cannot switch
			// it.
			Function1.FunctionType = AmFunctionType.Total;
			Function1.CanChangeFunctionType = false;
			Function1.IsMultipliedByConstant = false;

			Function1.HorizontalSeries.Name = "Time";
			Function1.HorizontalSeries.Quantity = "TIME";
			Function1.HorizontalSeries.Unit = "sec";
			Function1.HorizontalSeries.MustBeMonotone = true;
			Function1.HorizontalSeries.IsMonotone = true;
			// Both series are cleared before filling, so only these twelve points remain. The
			// times in seconds pair index by index with the temperatures in °C below, from 20 °C
			// at 0 s to 50 °C at 3600 s.
			Function1.HorizontalSeries.Values.Clear();
			Function1.HorizontalSeries.Values.Add(0);
			Function1.HorizontalSeries.Values.Add(60);
			Function1.HorizontalSeries.Values.Add(120);
			Function1.HorizontalSeries.Values.Add(240);
			Function1.HorizontalSeries.Values.Add(360);
			Function1.HorizontalSeries.Values.Add(480);
			Function1.HorizontalSeries.Values.Add(600);
			Function1.HorizontalSeries.Values.Add(720);
			Function1.HorizontalSeries.Values.Add(900);
			Function1.HorizontalSeries.Values.Add(1020);
			Function1.HorizontalSeries.Values.Add(1800);
			Function1.HorizontalSeries.Values.Add(3600);

			Function1.VerticalSeries[0].Name = "Temperature";
			Function1.VerticalSeries[0].Quantity = "UNIT_TEMPERATURE";
			Function1.VerticalSeries[0].Unit = "°C";
			Function1.VerticalSeries[0].Values.Clear();
			Function1.VerticalSeries[0].Values.Add(20);
			Function1.VerticalSeries[0].Values.Add(36);
			Function1.VerticalSeries[0].Values.Add(56);
			Function1.VerticalSeries[0].Values.Add(109);
			Function1.VerticalSeries[0].Values.Add(188);
			Function1.VerticalSeries[0].Values.Add(278);
			Function1.VerticalSeries[0].Values.Add(358);
			Function1.VerticalSeries[0].Values.Add(600);
			Function1.VerticalSeries[0].Values.Add(1040);
			Function1.VerticalSeries[0].Values.Add(1100);
			Function1.VerticalSeries[0].Values.Add(1025);
			Function1.VerticalSeries[0].Values.Add(50);

		}

		/// <summary>
		/// Returns the fixed-id function block for FireCurveETK, or an empty string for any other
		/// fire type.
		/// </summary>
		public string InpStringETKCurve()
		{
			StringBuilder stringBuilder = new StringBuilder();

			if (FireType == FireType.FireCurveETK)
			{
				// This id matches the TIME_FUNCTION id that InpString writes for FireCurveETK.
				stringBuilder.AppendLine("   FUNCTION ID 112233");
				stringBuilder.AppendLine("   NAME \"TEMP USER_CURVE\"");
				stringBuilder.AppendLine("   TYPE \"CCMultiLinearFunction\" REMOVE_ALL");
				stringBuilder.AppendLine("   xvalues 0           2.3         5.3         9.2         14.3        21          29.7        41          56          75.4        101        134         177         234         308         405         530         695         910         1190        1560        2040        2650        3480        4550        5930        7700        8900        10800");
				stringBuilder.AppendLine("   yvalues 0.018022254 0.054136023 0.090193547 0.126102658 0.162084366 0.198267634 0.234236303 0.270049754 0.306433113 0.342427501 0.37876212 0.414615333 0.450441571 0.486790353 0.522878448 0.559072977 0.594810484 0.630956289 0.667006305 0.702966074 0.739318357 0.775385975 0.810593377 0.847290405 0.883418987 0.919132378 0.954358604 0.973895262 1.0");
			}

			return stringBuilder.ToString();
		}
		/// <summary>
		/// Writes the shared header, then one block per assigned geometry in ascending Id order.
		/// </summary>
		public override string InpString()
		{
			var stringBuilder = new StringBuilder();

			InpStringHeader(ConditionType, stringBuilder);

			string format = ProjectSettings.Instance.InpValuesFormat;

			// The last geometry by Id is found first, so that a blank separator line follows every
			// block except the final one.
			GmObject lastGmObject = AssignedGeometry.OrderBy(g => g.Id).LastOrDefault();

			foreach (var element in AssignedGeometry.OrderBy(g => g.Id))
			{
				// Looks for geometry that carries an element type on a higher entity. When there
				// is none and the condition is not limited to selections, the element gets the
				// missing element type output instead.
				GmObject geometry = GetGeometryWithElTypeOnHigherEntity(element);

				if (CanAssignOnlyToSelection || geometry != null)
				{
					// Header (every geometry has separate header)
					stringBuilder.FormatInvariantAppendLine("   LOAD FIRE_BOUNDARY GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" ", (geometry ?? element).T3dSelectionName(false));

					// UserCurve refers to Function1's id, FireCurveETK refers to the fixed id, and
					// every other type writes its own input name.
					if (FireType == FireType.UserCurve)
					{
						// Fire curve
						stringBuilder.FormatInvariantAppendLine("      FIRE TYPE USER_CURVE ");
						stringBuilder.FormatInvariantAppendLine("      TIME_FUNCTION {0} ", Function1.Id);
					}
					else if (FireType == FireType.FireCurveETK)
					{
						// Fire curve
						stringBuilder.FormatInvariantAppendLine("      FIRE TYPE USER_CURVE ");
						stringBuilder.FormatInvariantAppendLine("      TIME_FUNCTION {0} ", 112233);	// FIXED ID REQUIRED BY THE ETK CURVE
					}
					else
					{
						// Type
						stringBuilder.FormatInvariantAppendLine("      FIRE TYPE {0} ", FireType.GetInpName());
					}

					// Semi-variable in time
					stringBuilder.FormatInvariantAppendLine("      SEMIVARIABLE_IN_STEP");

					// Condition parameters
					stringBuilder.FormatInvariantAppendLine("      CONVECTION {0:" + format + "} ", UnitsConverter.ConvertToInp("CONVECTION", Convection));
					// Emissivity is converted as a percent quantity, and the other values by their
					// own quantity names; all of them use the project's input number format.
					stringBuilder.FormatInvariantAppendLine("      EMISSIVITY {0:" + format + "} ", UnitsConverter.ConvertToInp("PERCENT", Emissivity));
					// For UserCurve, the maximum temperature is written as 1 instead of the stored
					// TemperatureMax.
					stringBuilder.FormatInvariantAppendLine("      TEMPERATURE_MAX {0:" + format + "} ", FireType == FireType.UserCurve ? 1 : UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", TemperatureMax));
					stringBuilder.FormatInvariantAppendLine("      TEMPERATURE_MIN {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", TemperatureMin));

					// Nodes
					stringBuilder.FormatInvariantAppendLine("            NODES \"{0}_&T\" ", element.T3dSelectionName(true));

					if (element != lastGmObject)
					{
						stringBuilder.AppendLine();
					}
				}
				else
				{
					InpStringMissingElType(element, stringBuilder, ConditionType.FireBoundary);
				}
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Writes the base attributes first and then the fire attributes. Values go out in user
		/// units next to their unit names, so that DeserializeFrom can convert them back.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute customName = GetType().GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(customName.Name);

			// base parameters
			base.Serialize(writer);

			// specific string parameters
			writer.WriteAttributeString("FireType", FireType.ToInvariantString());
			writer.WriteAttributeString("Convection", UnitsConverter.ConvertToUserUnits(ConvectionUnit, Convection).ToInvariantString());
			writer.WriteAttributeString("ConvectionUnit", ConvectionUnit.ToString());
			// Emissivity has no unit and is written as stored.
			writer.WriteAttributeString("Emissivity", Emissivity.ToInvariantString());
			writer.WriteAttributeString("TemperatureMax", UnitsConverter.ConvertToUserUnits(TemperatureUnit, TemperatureMax).ToInvariantString());
			writer.WriteAttributeString("TemperatureMin", UnitsConverter.ConvertToUserUnits(TemperatureUnit, TemperatureMin).ToInvariantString());
			writer.WriteAttributeString("TemperatureUnit", TemperatureUnit.ToInvariantString());

			// The function is saved only as its id; when there is no function, the attribute is
			// left out.
			if (Function1 != null)
			{
				writer.WriteAttributeString("Function1", Function1.Id.ToString());
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns null when the constructor parameters cannot be read from the element.
		/// </summary>
		public static AmFireBoundary DeserializeFromProject(XElement element)
		{
			if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
			{
				return null;
			}

			// The constructor creates a default function before the stored values are applied.
			var fireBoundary = new AmFireBoundary(subjectType);
			fireBoundary.DeserializeFrom(element);

			return fireBoundary;
		}
		/// <summary>
		/// Each attribute is applied only when it is present and parseable; otherwise the current
		/// value is kept.
		/// </summary>
		public override void DeserializeFrom(XElement element)
		{
			// Base properties
			base.DeserializeFrom(element);

			// Specific properties
			var xAttribute = element.Attribute(nameof(FireType));
			// FireType is applied first because its setter loads presets, and the explicit values
			// read afterwards overwrite them.
			if (xAttribute != null && xAttribute.Value.TryParse(out FireType fireType))
			{
				FireType = fireType;
			}

			// Each unit is read before its values, because the values were saved in that unit. For
			// example, the Convection attribute goes through ConvertToDefaultUnits with the
			// ConvectionUnit read here.
			xAttribute = element.Attribute(nameof(ConvectionUnit));
			if (xAttribute != null)
			{
				ConvectionUnit = xAttribute.Value;
			}

			xAttribute = element.Attribute(nameof(Convection));
			if (xAttribute != null && xAttribute.Value.TryParse(out double convection))
			{
				Convection = UnitsConverter.ConvertToDefaultUnits(ConvectionUnit, convection);
			}

			xAttribute = element.Attribute(nameof(Emissivity));
			if (xAttribute != null && xAttribute.Value.TryParse(out double emissivity))
			{
				Emissivity = emissivity;
			}

			xAttribute = element.Attribute(nameof(TemperatureUnit));
			if (xAttribute != null)
			{
				TemperatureUnit = xAttribute.Value;
			}

			xAttribute = element.Attribute(nameof(TemperatureMax));
			if (xAttribute != null && xAttribute.Value.TryParse(out double tempMax))
			{
				TemperatureMax = UnitsConverter.ConvertToDefaultUnits(TemperatureUnit, tempMax);
			}

			xAttribute = element.Attribute(nameof(TemperatureMin));
			if (xAttribute != null && xAttribute.Value.TryParse(out double tempMin))
			{
				TemperatureMin = UnitsConverter.ConvertToDefaultUnits(TemperatureUnit, tempMin);
			}

			// Only the id is kept here, and Link looks up the function by it later.
			xAttribute = element.Attribute(nameof(Function1));
			if (xAttribute != null && xAttribute.Value.TryParse(out int function1Id))
			{
				_function1LinkId = function1Id;
			}
		}

		/// <summary>
		/// Resolves the stored function id against the project functions; when no function has that
		/// id, a new default function is built instead.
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
		}

		/// <summary>
		/// Stores the current function's id, or 0 when there is none, so that a later Link can
		/// restore the reference.
		/// </summary>
		public override void UpdateLinkIds()
		{
			base.UpdateLinkIds();

			_function1LinkId = Function1?.Id ?? 0;
		}
	}
}
