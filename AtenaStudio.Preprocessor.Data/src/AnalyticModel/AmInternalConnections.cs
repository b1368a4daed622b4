/*
 * Defines default values, validation rules and a settings class for internal connections of a
 * macro element: lengths with their unit strings, a level range and count, and a flag for
 * splitting lists. A new instance takes the shared defaults and then attaches its rules and
 * labels. In a 3D-printer project the constructor then replaces AcceptOutsideElement with half the
 * printer's layer thickness. Validate publishes the instance through ActiveState.ValidatedObject
 * so the min/max rule can compare both levels at once. Serialize writes values in user units
 * beside their unit names, and DeserializeFrom reads each unit before its value and converts back.
 * InpString emits command text that activates selections and defines a solid-to-solid load case
 * for a parent macro element.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	public static class AmInternalConnectionsConstants
	{
		/// <summary>
		/// Each length default is paired with a *Unit entry. Distance is the only negative default,
		/// and the Rules below contain no entry for Distance or for any unit string.
		/// </summary>
		public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
		{
			{ "MinimalLevel", 0.048D },
			{ "MinimalLevelUnit", "cm" },
			{ "MaximalLevel", 0.24D },
			{ "MaximalLevelUnit", "cm" },
			{ "NumberOfLevels", 17 },
			{ "Distance", -0.001 },
			{ "DistanceUnit", "mm" },
			{ "SearchRadius", 0.3D },
			{ "SearchRadiusUnit", "cm" },
			{ "AcceptOutsideElement", 0.2D },
			{ "AcceptOutsideElementUnit", "cm" },
			{ "SplitLists", false }
		};

		/// <summary>
		/// MinimalLevel and MaximalLevel both run ValidateMinMaxLevel, so editing either one
		/// rechecks their order. The LeftOpen intervals exclude zero, so MaximalLevel,
		/// AcceptOutsideElement, NumberOfLevels and SearchRadius must be strictly positive, while
		/// MinimalLevel may be zero. For example, a SearchRadius of 5 passes the error range (0,
		/// 10] but fails the warning range (0, 1].
		/// </summary>
		public static RulesCollection Rules = new RulesCollection
		{
			{
				"MinimalLevel",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, 
						Rule.MethodCall(ValidateMinMaxLevel)),
					Rule.Record(ErrorType.Error, 
						Rule<double>.Interval(Interval<double>.Closed(0,100))),
					Rule.Record(ErrorType.Warning, 
						Rule<double>.Interval(Interval<double>.Closed(0,10))),
				}
			},
			{
				"MaximalLevel",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error,
						Rule.MethodCall(ValidateMinMaxLevel)),
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0,100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0,10))),
				}
			},
			{
				"AcceptOutsideElement",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0,100))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0,10))),
				}
			},
			{
				"NumberOfLevels",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<int>.Interval(Interval<int>.LeftOpen(0,10000))),
					Rule.Record(ErrorType.Warning, Rule<int>.Interval(Interval<int>.LeftOpen(0,1000))),
				}
			},
			{
				"SearchRadius",
				new HashSet<RuleRecord>()
				{
					Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0,10))),
					Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0,1))),
				}
			}
		};

		/// <summary>
		/// Ignores param and reads the object from ActiveState.ValidatedObject instead, so the
		/// check has an object to compare only while Validate has set that slot; otherwise it
		/// passes. Earlier messages are cleared first, so only this check's message remains.
		/// </summary>
		private static bool ValidateMinMaxLevel(ErrorType errorType, object param)
		{
			Validator.ClearMessages();
			var obj = ActiveState.ValidatedObject as AmInternalConnections;
			if (obj == null)
				return true;
			// Equal levels also fail. For example, MinimalLevel 0.24 with MaximalLevel 0.048
			// produces a message at the errorType the rule was registered with.
			if (obj.MaximalLevel <= obj.MinimalLevel)
			{
				Validator.BuildMessages(errorType,
					string.Format(Validation.MustBeGreaterFmt, obj.MaximalLevel, obj.MinimalLevel));
				return false;
			}
			return true;
		}
	}

	[SerializeName(nameof(AmInternalConnections))]
	[ClassDisplayString("Internal connections")]
	public sealed class AmInternalConnections : ValidatedObject, ISerializableObject
	{
		// constructors
		public AmInternalConnections()
		{
			// Defaults must be applied before the printer override below, or SetDefault would
			// overwrite it.
			SetDefault();
			SetRules();
			SetLabels();

			if (ActiveState.IsPrinter3dProject && ActiveState.Printer3dSettings != null)
			{
				// The value and its unit string are taken together from the printer settings so
				// they stay consistent. For example, a layer thickness of 0.01 gives 0.005 in the
				// layer thickness unit.
				AcceptOutsideElement = ActiveState.Printer3dSettings.CommonProperties.LayerThickness / 2.0;
				AcceptOutsideElementUnit = ActiveState.Printer3dSettings.CommonProperties.LayerThicknessUnit;
			}
		}
		/// <summary>
		/// Copies all twelve property values and units, skips SetDefault and the printer override,
		/// and rebuilds the rules and labels for this instance.
		/// </summary>
		public AmInternalConnections(AmInternalConnections connections, CloneTypes cloneType)
		{
			SplitLists = connections.SplitLists;
			MinimalLevel = connections.MinimalLevel;
			MinimalLevelUnit = connections.MinimalLevelUnit;
			MaximalLevel = connections.MaximalLevel;
			MaximalLevelUnit = connections.MaximalLevelUnit;
			NumberOfLevels = connections.NumberOfLevels;
			Distance = connections.Distance;
			DistanceUnit = connections.DistanceUnit;
			SearchRadius = connections.SearchRadius;
			SearchRadiusUnit = connections.SearchRadiusUnit;
			AcceptOutsideElement = connections.AcceptOutsideElement;
			AcceptOutsideElementUnit = connections.AcceptOutsideElementUnit;
			SetRules();
			SetLabels();
		}
		public bool SplitLists { get; set; }
		/// <summary>
		/// Length properties hold values in default units. Each *Unit string names the unit that
		/// Serialize converts to and DeserializeFrom converts from.
		/// </summary>
		public double MinimalLevel { get; set; }
		public string MinimalLevelUnit { get; set; }
		public double MaximalLevel { get; set; }
		public string MaximalLevelUnit { get; set; }
		public int NumberOfLevels { get; set; }
		public double Distance { get; set; }
		public string DistanceUnit { get; set; }
		public double SearchRadius { get; set; }
		public string SearchRadiusUnit { get; set; }
		public double AcceptOutsideElement { get; set; }
		public string AcceptOutsideElementUnit { get; set; }

		#region Methods
		private void SetDefault()
		{
			this.SetDefaultValues(AmInternalConnectionsConstants.DefaultValues);
		}

		/// <summary>
		/// The class rules are appended after the base rules into the same _rules collection.
		/// </summary>
		protected override void SetRules()
		{
			base.SetRules();
			_rules.Append(AmInternalConnectionsConstants.Rules);
		}

		public override bool Validate(string propertyName, object propertyValue = null)
		{
			// ValidateMinMaxLevel finds this object through this static slot. The slot is reset to
			// null once base validation returns.
			ActiveState.ValidatedObject = this;
			var result = base.Validate(propertyName, propertyValue);
			ActiveState.ValidatedObject = null;
			return result;
        }
        #endregion

        #region Serialization
        public void Serialize(XmlWriter writer)
		{
			// The element name comes from the SerializeName attribute on the runtime type.
			var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
			writer.WriteStartElement(attribute.Name);
			writer.WriteAttributeString("SplitLists", SplitLists.ToString());
			// Lengths are converted to their user unit and written with invariant formatting, so
			// the decimal separator does not depend on the current culture.
			writer.WriteAttributeString("MinimalLevel", UnitsConverter.ConvertToUserUnits(MinimalLevelUnit, MinimalLevel).ToInvariantString());
			writer.WriteAttributeString("MinimalLevelUnit", MinimalLevelUnit.ToString());
			writer.WriteAttributeString("MaximalLevel", UnitsConverter.ConvertToUserUnits(MaximalLevelUnit, MaximalLevel).ToInvariantString());
			writer.WriteAttributeString("MaximalLevelUnit", MaximalLevelUnit.ToString());
			writer.WriteAttributeString("NumberOfLevels", NumberOfLevels.ToInvariantString());
			writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(DistanceUnit, Distance).ToInvariantString());
			writer.WriteAttributeString("DistanceUnit", DistanceUnit.ToString());
			writer.WriteAttributeString("SearchRadius", UnitsConverter.ConvertToUserUnits(SearchRadiusUnit, SearchRadius).ToInvariantString());
			writer.WriteAttributeString("SearchRadiusUnit", SearchRadiusUnit.ToString());
			writer.WriteAttributeString("AcceptOutsideElement", UnitsConverter.ConvertToUserUnits(AcceptOutsideElementUnit, AcceptOutsideElement).ToInvariantString());
			writer.WriteAttributeString("AcceptOutsideElementUnit", AcceptOutsideElementUnit.ToString());
			writer.WriteEndElement();
		}
		/// <summary>
		/// Every attribute is optional. A missing attribute, or one that TryParse rejects, leaves
		/// the property as it was, so values set by the constructor survive.
		/// </summary>
		public void DeserializeFrom(XElement element)
		{
			var attribute = element.Attribute("SplitLists");
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out var splitListsValue, MessageDisplayType.MLCenter, true))
			{
				SplitLists = splitListsValue;
			}

			// Each unit is read before its value because the conversion back to default units uses
			// it. If a file has a value but no unit, the unit already held is used.
			attribute = element.Attribute("MinimalLevelUnit");
			if (attribute != null)
				MinimalLevelUnit = attribute.Value;
			attribute = element.Attribute("MinimalLevel");
            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out var minimalLevelValue, MessageDisplayType.MLCenter, true))
			{
				MinimalLevel = UnitsConverter.ConvertToDefaultUnits(MinimalLevelUnit, minimalLevelValue);
			}

			attribute = element.Attribute("MaximalLevelUnit");
			if (attribute != null)
				MaximalLevelUnit = attribute.Value;
			attribute = element.Attribute("MaximalLevel");
			if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out var maximalLevelValue, MessageDisplayType.MLCenter, true))
			{
				MaximalLevel = UnitsConverter.ConvertToDefaultUnits(MaximalLevelUnit, maximalLevelValue);
			}

            attribute = element.Attribute("NumberOfLevels");
			if (attribute != null && ParserHelper.TryParse<int>(attribute.Value, out var numberOfLevels, MessageDisplayType.MLCenter, true))
			{
				NumberOfLevels = numberOfLevels;
			}

			attribute = element.Attribute("DistanceUnit");
			if (attribute != null)
				DistanceUnit = attribute.Value;
			attribute = element.Attribute("Distance");
			if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out var distanceValue, MessageDisplayType.MLCenter, true))
			{
				Distance = UnitsConverter.ConvertToDefaultUnits(DistanceUnit, distanceValue);
			}

			attribute = element.Attribute("SearchRadiusUnit");
			if (attribute != null)
				SearchRadiusUnit = attribute.Value;
			attribute = element.Attribute("SearchRadius");
			if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out var searchRadiusValue, MessageDisplayType.MLCenter, true))
			{
				SearchRadius = UnitsConverter.ConvertToDefaultUnits(SearchRadiusUnit, searchRadiusValue);
			}

			attribute = element.Attribute("AcceptOutsideElementUnit");
			if (attribute != null)
				AcceptOutsideElementUnit = attribute.Value;
			attribute = element.Attribute("AcceptOutsideElement");
			if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out var acceptOutsideElementValue, MessageDisplayType.MLCenter, true))
			{
				AcceptOutsideElement = UnitsConverter.ConvertToDefaultUnits(AcceptOutsideElementUnit, acceptOutsideElementValue);
			}
		}
        #endregion
        #region Model Export

        /// <summary>
        /// Builds the text for one parent macro element. It activates the element's selections and
        /// prepares its element type, then defines a load case tying a slave nodal list to a master
        /// list. Distance, SearchRadius, AcceptOutsideElement and the levels are written as stored,
        /// without conversion to user units.
        /// </summary>
        public string InpString(GmMacroElementSolid parentMacroElement)
        {
            var sb = new StringBuilder();

			var macroElementTypeId = parentMacroElement.Id;
			var macroElementPropName = GmMacroElementSolid.GetElementPropName(macroElementTypeId);

			sb.FormatAppendLine("SELECTION \"{0}\" CONSTRUCT_TIME_DEPENDENT_ACTIVE GROUP {1}",
				macroElementPropName, parentMacroElement.MacroElementGroupId);

			// hasInterface controls three parts of the output: the extra interface selection with
			// its renames, the ground-plane exclusion that builds the master list, and the
			// SEARCH_MASTER_GROUP_ID line.
			bool hasInterface = parentMacroElement.InterfaceType != null;
			string slaveSelectionName, masterSelectionName, loadCaseName;

			if (hasInterface)
			{
				var interfacePropName = GmMacroElementSolid.GetInterfaceElementPropName(macroElementTypeId);
				sb.FormatAppendLine("SELECTION \"{0}\" CONSTRUCT_TIME_DEPENDENT_ACTIVE GROUP {1}",
					interfacePropName, parentMacroElement.InterfaceMacroElementGroupId);

				sb.AppendLine();
				sb.FormatAppendLine("SELECTION \"{0}\" RENAME \"{1}\"", parentMacroElement.InterfaceSelectionUpNewName, parentMacroElement.InterfaceSelectionUpOldName);
				sb.FormatAppendLine("SELECTION \"{0}\" RENAME \"{1}\"", parentMacroElement.InterfaceSelectionDownNewName, parentMacroElement.InterfaceSelectionDownOldName);
			}

			sb.AppendLine();
			sb.FormatAppendLine("ELEMENT TYPE ID {0} PREPARE_CALCULATION", parentMacroElement.MacroElementTypeId);
			sb.AppendLine();

			if (hasInterface)
			{
				// The three new macro vertices (0,0,z), (0,1,z) and (1,0,z) span the horizontal
				// plane at the lowest vertex Z over all outer faces. For example, if the lowest Z
				// is 0, the plane is z = 0.
				int idVertex1 = InpExport.NewVertexId();
				int idVertex2 = InpExport.NewVertexId();
				int idVertex3 = InpExport.NewVertexId();
				double z = parentMacroElement.OuterBoundary.Faces.Min(f => f.OuterBoundary.Vertices.Min(v => v.Z));
				sb.AppendLine("MACRO_JOINT COORDINATES");
				sb.FormatAppendLine("   {0} 0. 0. {1}", idVertex1, z);
				sb.FormatAppendLine("   {0} 0. 1. {1}", idVertex2, z);
				sb.FormatAppendLine("   {0} 1. 0. {1}", idVertex3, z);
				sb.AppendLine("   ;");
				sb.AppendLine();
				// Nodes within the planarity tolerance of that plane form the ground selection,
				// whose name includes the element id, for example ground3 for id 3.
				string masterGroundName = "ground" + macroElementTypeId;
				double planarityTolerance = CcSettings.PlanarityTolerance;
				sb.FormatAppendLine("SELECTION \"{0}\" GENERATE NODES WITHIN DISTANCE {1} FROM PLANE MACRO NODES {2} {3} {4} EXECUTE",
					masterGroundName, planarityTolerance, idVertex1, idVertex2, idVertex3);
				sb.AppendLine("   ;");
				sb.AppendLine();
				// Selection names 5 to 8 are concatenated into the bottom list. The master list is
				// that bottom list minus the ground nodes, named with a trailing underscore, and
				// the slave list is the renamed upper interface selection.
				var correctedBottom = GmMacroElementSolid.GetSelectionName(macroElementTypeId, 5)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 6)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 7)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 8);
				slaveSelectionName = parentMacroElement.InterfaceSelectionUpNewName;
				masterSelectionName = correctedBottom + "_";
				sb.FormatAppendLine("SELECTION \"{0}\" INSERT \"{1}\" EXCLUDE \"{2}\"", masterSelectionName, correctedBottom, masterGroundName);
				sb.AppendLine("   ;");
				sb.AppendLine();
			}
			else
			{
				// Without an interface, the slave list joins selections 1 to 4 and the master list
				// joins selections 5 to 8 of the same element.
				slaveSelectionName = GmMacroElementSolid.GetSelectionName(macroElementTypeId, 1)
				+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 2)
				+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 3)
				+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 4);

				masterSelectionName = GmMacroElementSolid.GetSelectionName(macroElementTypeId, 5)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 6)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 7)
					+ GmMacroElementSolid.GetSelectionName(macroElementTypeId, 8);
			}

			// load case definition
			loadCaseName = $"Internal connections #{macroElementTypeId}";
			// The load case id comes from the parent element, and its name embeds the element id,
			// for example Internal connections #3.
			sb.FormatAppendLine("LOAD CASE ID {0} NAME \"{1}\"", parentMacroElement.InternalConnectionsLoadCaseId, loadCaseName);
			sb.FormatAppendLine("   SOLID_TO_SOLID SLAVE NODAL LISTS \"{0}\" \"{1}\"", slaveSelectionName, masterSelectionName);

			sb.FormatAppendLine("   DISTANCE {0} SEARCH_RADIUS {1} ACCEPT_OUTSIDE_ELEMENT {2}",
				Distance, SearchRadius, AcceptOutsideElement);
			if (hasInterface)
			{
				sb.FormatAppendLine("   SEARCH_MASTER_GROUP_ID {0}", parentMacroElement.InterfaceMacroElementGroupId);
			}
			// Only when SplitLists is set do MinimalLevel, MaximalLevel and NumberOfLevels reach
			// the output, as a split along the z expression.
			if (SplitLists)
			{
				sb.FormatAppendLine("   SPLIT_LISTS MIN_LEVEL {0} MAX_LEVEL {1} NUMBER_OF_LEVELS {2} SPLIT_LEVEL_EQN \"z\" EXECUTE",
					MinimalLevel, MaximalLevel, NumberOfLevels);
			}

			// Every load case ends with these process flags and the closing ";" line.
			sb.FormatAppendLine("   PROCESS_FLAG USE_REFERENCE_COORDS COPY_DEFORMATION");
			sb.AppendLine("   ;");

			return sb.ToString();
        }

        #endregion
    }
}
