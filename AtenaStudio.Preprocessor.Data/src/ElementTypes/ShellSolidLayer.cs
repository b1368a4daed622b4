/*
 * Shell layer variant that adds a thickness to the base layer data and stores it as an attribute
 * on its own XML element. The copy constructor and CreateClone carry the thickness over.
 * DeserializeFrom reads it back from the element that Serialize writes.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
	[SerializeName("ShellSolidLayer")]
	public sealed class ShellSolidLayer : ShellLayer
	{
		#region Field Members

		private double _thickness;

		#endregion

		#region Constructors

		public ShellSolidLayer( GeometryShell geometry )
			: base( geometry ) {}

		public ShellSolidLayer( GeometryShell geometry, Material material )
			: base( geometry, material ) {}

		public ShellSolidLayer( ShellSolidLayer layer )
			: base( layer ) { _thickness = layer.Thickness; }

		/// <summary>
		/// Every clone type yields the same full copy through the copy constructor.
		/// </summary>
		public override ShellLayer CreateClone( CloneTypes type )
		{
			return new ShellSolidLayer( this );
		}

		#endregion

		#region Properties

		/// <summary>
		/// Raises change notification only when the value actually differs, so setting the same
		/// thickness again is silent.
		/// </summary>
		public double Thickness
		{ get { return _thickness; } set { if( _thickness != value ) { _thickness = value; RaisePropertyChanged( "Thickness", true ); } } }

		#endregion

		#region Private Methods

		protected override void SetLabels()
        {
            base.SetLabels();

			_propertyLabels["Thickness"] = "Thickness";
        }

        #endregion

		#region Methods

		public override void Serialize( XmlWriter writer )
		{
			// The element name comes from the SerializeName attribute on the runtime type, here
			// ShellSolidLayer. Only Thickness is written, in invariant culture.
			var serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>( GetType(), true );
			writer.WriteStartElement( serializeNameAttribute.Name );
			writer.WriteAttributeString( "Thickness", Thickness.ToInvariantString() );
			writer.WriteEndElement();
		}

		public override void DeserializeFrom( XElement element )
		{
			var attValue = element.Attribute( "Thickness" );
			double thickness;
			// A missing or unparsable attribute leaves the current thickness unchanged, which is
			// zero for a freshly constructed layer.
			if ( attValue != null && ParserHelper.TryParse( attValue.Value, out thickness ) ) Thickness = thickness;
		}

		#endregion
	}
}
