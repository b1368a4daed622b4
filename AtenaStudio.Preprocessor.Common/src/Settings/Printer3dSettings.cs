using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Settings {
	/// <summary>
	/// Represents the settings for a 3D printer.
	/// </summary>
	[SerializeName(nameof(Printer3dSettings))]
	public sealed class Printer3dSettings : ValidatedObject {
		/// <summary>
		/// Defaults and rules are applied before the nested property objects are created, and the
		/// name starts as RootName.
		/// </summary>
		public Printer3dSettings() {
			this.SetDefaultValues(Printer3dConstants.DefaultValues);

			SetRules();

			Name = RootName;

			CommonProperties = new MacroElementCommonProperties();
			FEMeshProperties = new MacroElementFEMeshProperties();
		}

		/// <summary>
		/// Copy constructor that deep-copies the nested properties. Unlike the default constructor,
		/// it does not call SetDefaultValues or SetRules.
		/// </summary>
		public Printer3dSettings(Printer3dSettings properties, string newName = null) {
			// Passing null for newName keeps the source name.
			Name = newName ?? properties.Name;

			CommonProperties = new MacroElementCommonProperties(properties.CommonProperties);
			FEMeshProperties = new MacroElementFEMeshProperties(properties.FEMeshProperties);
		}

		/// <summary>
		/// Represents the name of the 3D printer.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Represents the common properties of a macro element in the 3D printer.
		/// </summary>
		public MacroElementCommonProperties CommonProperties { get; set; }
		/// <summary>
		/// Represents the properties of the finite element mesh for the 3D printer.
		/// </summary>
		public MacroElementFEMeshProperties FEMeshProperties { get; set; }
		/// <summary>
		/// Number of levels the body selections of an imported print are split into.
		/// </summary>
		public int SplitNumberOfLevels { get; set; } = 1;

		protected override void SetRules() {
			base.SetRules();
			// Base rules come first, then the printer rules are appended to them.
			_rules.Append(Printer3dConstants.Rules);
		}

		/// <summary>
		/// Writes one element named by the class SerializeName attribute, carrying a Name attribute
		/// and the common then mesh children; DeserializeFrom reads these back by element name.
		/// </summary>
		public void Serialize(XmlWriter writer) {
			var serializeName = AttributeHelper.GetSerializeName(this.GetType());
			writer.WriteStartElement(serializeName);
			writer.WriteAttributeString("Name", Name);

			CommonProperties.Serialize(writer);
			FEMeshProperties.Serialize(writer);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes the properties of the object from the specified XML element.
		/// </summary>
		/// <param name="element">The XML element to deserialize from.</param>
		public void DeserializeFrom(XElement element) {
			// Name
			if (SerializeHelper.TryLoadAttribProperty(element, nameof(Name), out string name, mustExist: false)) {
				// A missing Name attribute keeps the current name instead of throwing.
				Name = name;
			}

			var commonElement = element.Element(AttributeHelper.GetSerializeName(typeof(MacroElementCommonProperties)));
			// A missing child element leaves the existing nested properties unchanged, so older or
			// partial XML still loads.
			if (commonElement != null) {
				CommonProperties.DeserializeFrom(commonElement);
			}
			var FEMeshElement = element.Element(AttributeHelper.GetSerializeName(typeof(MacroElementFEMeshProperties)));
			if (FEMeshElement != null) {
				FEMeshProperties.DeserializeFrom(FEMeshElement);
			}
		}

		public static readonly string RootName = "Printing 3D model";
	}
}
