/*
 * Holds the mesh-size settings for solids and adds no values of its own to FEMeshSizeParams. The
 * constructors pass GmObjectType.Solid, or the source instance, to the base. T3dString returns the
 * base text unchanged. Serialize wraps the base attributes in an element named by this class's
 * SerializeName attribute.
 */
using System.Xml;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	[SerializeName("FEMeshSizeSolidParams")]
	[ClassDisplayString("FE mesh size parameters for solids")]
	public sealed class FEMeshSizeSolidParams : FEMeshSizeParams
	{
		#region Constructors
		/// <summary>
		/// konstruktor za kreiranje FEMeshSizeSolidParams iz editora za kreiranje FEMeshSizeSolidParams definicije
		/// </summary>
		public FEMeshSizeSolidParams(string name = null)
			: base(GmObjectType.Solid, name)
		{
		}

		/// <summary>
		/// Konstruktor koji pravi presek originala i onog sto se deserijalizuje
		/// </summary>
		public FEMeshSizeSolidParams(FEMeshSizeSolidParams solid, CloneTypes cloneType)
			: base(solid, cloneType)
		{
		}
		#endregion

		#region Public methods
		public override string T3dString(FeMeshFilter filter)
		{
			return base.T3dString(filter);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// The element name comes from the runtime type's SerializeName attribute; the base writes
		/// every attribute inside it.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute attr = GetType().GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(attr.Name);

			base.Serialize(writer);

			writer.WriteEndElement();
		}

		/// <summary>
		/// The base copies all state according to cloneType.
		/// </summary>
		public override FEMeshSizeParams CreateClone(CloneTypes cloneType)
		{
			return new FEMeshSizeSolidParams(this, cloneType);
		}
		#endregion
	}
}
