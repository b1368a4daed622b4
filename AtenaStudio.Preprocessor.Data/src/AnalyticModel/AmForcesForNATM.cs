/*
 * Models a condition with three on/off components, X, Y and Z, and turns them into solver input
 * text. Each flag sets the direction vectors shown for the condition and decides which dof lines
 * InpString and InpString2 write for each assigned geometry. Serialize writes the flags as XML
 * attributes after the base content. DeserializeFromProject builds an instance from the subject
 * type, then DeserializeFrom reads the same attributes back, so the attribute names in both
 * methods must stay in step.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;
	using Attributes;
	using Collections;
	using CALMENO.GeometryLibrary;
	using Common;
	using AtenaStudio.Common;
	using Base;
	using Settings;
	using Extensions;
	using GeometricModel;
	using Helpers;
	using Settings;
	using Messaging;
	using GraphicsSymbols;

	#endregion

	/// <summary>
	/// Class AmForcesForNATM.
	/// </summary>
	[SerializeName("AmForcesForNATM")]
	[ClassDisplayString("Forces for NATM condition")]
	public sealed class AmForcesForNATM : AmCondition
	{
		#region Properties, indexers, fields

		/// <summary>
		/// The flags are false by language default; outside the setters, only the clone constructor
		/// writes these fields.
		/// </summary>
		bool _activateForceX;
		bool _activateForceY;
		bool _activateForceZ;

		public bool ActivateForceX
		{
			get { return _activateForceX; }
			// The setter passes the field by reference to the base SetProperty instead of
			// assigning it, so whatever the base does on a change also happens here.
			set { base.SetProperty(ref _activateForceX, value); }
		}

		public bool ActivateForceY
		{
			get { return _activateForceY; }
			set { base.SetProperty(ref _activateForceY, value); }
		}

		public bool ActivateForceZ
		{
			get { return _activateForceZ; }
			set { base.SetProperty(ref _activateForceZ, value); }
		}

		public override List<CcVector3d> VectorDirections
		{
			// Rebuilt from the three flags on every read, so there is no cached direction list to
			// keep in sync when a flag changes.
			get { return SetupVectorDirections(_activateForceX, _activateForceY, _activateForceZ); }
		}

		public override bool RepresentVectorDirectionWithMoreSymbols { get { return true; } }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AmForcesForNATM"/> class.
		/// </summary>
		public AmForcesForNATM(ConditionSubject subjectType) : base(subjectType, ConditionType.ForcesForNATM) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmForcesForNATM"/> class.
		/// </summary>
		/// <param name="force">The force.</param>
		/// <param name="cloneType">Type of the clone.</param>
		public AmForcesForNATM(AmForcesForNATM force, CloneTypes cloneType) : base(force, cloneType)
		{
			// Writes the fields directly, bypassing SetProperty; the base constructor has already
			// copied the shared condition state.
			this._activateForceX = force.ActivateForceX;
			this._activateForceY = force.ActivateForceY;
			this._activateForceZ = force.ActivateForceZ;
		}

		#endregion

		#region Methods

		protected override void SetRules()
		{
			base.SetRules();

			// The base rules are set first, so the rules for this condition are appended after
			// them.
			this._rules.Append(AmConditionConstants.RulesForcesForNATM);
		}

		protected override void SetLabels()
		{
			base.SetLabels();
			// Keys come from nameof, so renaming a property keeps its label entry matched.
			this._propertyLabels[nameof(ActivateForceX)] = Localization.Analysis.ForceX;
			this._propertyLabels[nameof(ActivateForceY)] = Localization.Analysis.ForceY;
			this._propertyLabels[nameof(ActivateForceZ)] = Localization.Analysis.ForceZ;
		}

		#region Setters - Resetters

		protected override void SetDefault()
		{
			this.SetDefaultValues(AmConditionConstants.DefaultValuesForcesForNATM);
		}

		public override AmCondition CreateClone(CloneTypes cloneType)
		{
			return new AmForcesForNATM(this, cloneType);
		}

		public override string InpString()
		{
			StringBuilder sb = new StringBuilder();
			this.InpStringHeader(this.ConditionType, sb);

			// Read once so the loop can leave out the blank separator after the final geometry:
			// for geometries A and B the output is the header, A's lines, one blank line, then B's
			// lines. With no geometry this is null, the loop does not run and only the header is
			// returned.
			var lastGeometry = this.AssignedGeometry.LastOrDefault();
			foreach (var geometry in this.AssignedGeometry)
			{
				// Each enabled flag adds one line per geometry, mapping X, Y and Z to dof 1, 2 and
				// 3 with constant 0.00.
				if (this.ActivateForceX)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 1 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateForceY)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 2 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateForceZ)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 3 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (geometry != lastGeometry)
				{
					sb.AppendLine();
				}
			}
			return sb.ToString();
		}

		public string InpString2()
		{
			StringBuilder sb = new StringBuilder();
			this.InpStringHeader(this.ConditionType, sb);
			// Unlike InpString, geometries are sorted by Id and no blank lines separate them; X, Y
			// and Z map to dof -1, -2 and -3 with SAVE_LOAD, and names come from T3dSelectionName.
			foreach (var geometry in this.AssignedGeometry.OrderBy(g => g.Id))
			{
				if (this.ActivateForceX)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -1 const 0.00 SAVE_LOAD", geometry.T3dSelectionName(true, false));
				}
				if (this.ActivateForceY)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -2 const 0.00 SAVE_LOAD", geometry.T3dSelectionName(true, false));
				}
				if (this.ActivateForceZ)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -3 const 0.00 SAVE_LOAD", geometry.T3dSelectionName(true, false));
				}
			}
			return sb.ToString();
		}

		public override void Serialize(XmlWriter writer)
		{
			// The element name is read from the SerializeName attribute on the runtime type, and
			// the base content is written inside that element before the flags.
			SerializeNameAttribute serializeElementNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), inherit: true);
			writer.WriteStartElement(serializeElementNameAttribute.Name);
			base.Serialize(writer);
			// bool.ToString writes True or False under the short names that DeserializeFrom looks
			// up.
			writer.WriteAttributeString("ActivateX", this.ActivateForceX.ToString());
			writer.WriteAttributeString("ActivateY", this.ActivateForceY.ToString());
			writer.WriteAttributeString("ActivateZ", this.ActivateForceZ.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes an instance from project.
		/// </summary>
		/// <param name="element">The element.</param>
		public static AmForcesForNATM DeserializeFromProject(XElement element)
		{
			// Returns null when the subject type cannot be read, so callers must handle a missing
			// instance.
			if (!TryDeserializeConstructorParameters(element, out var subjectType))
			{
				return null;
			}

			var clone = new AmForcesForNATM(subjectType);
			clone.DeserializeFrom(element);
			return clone;
		}

		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			// Each attribute is optional: if it is absent or fails to parse, the flag keeps its
			// current value. Values found are assigned through the properties, so SetProperty runs
			// for each.
			XAttribute attributeX = element.Attribute("ActivateX");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateX))
			{
				this.ActivateForceX = activateX;
			}
			attributeX = element.Attribute("ActivateY");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateY))
			{
				this.ActivateForceY = activateY;
			}
			attributeX = element.Attribute("ActivateZ");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateZ))
			{
				this.ActivateForceZ = activateZ;
			}
		}

		#endregion

		#endregion
	}
}
