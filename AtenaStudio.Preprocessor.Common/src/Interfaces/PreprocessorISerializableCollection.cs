#region Using directives

using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Encapsules entity description and scope.
	/// </summary>
	public interface ISerializableCollection
	{
		/// <summary>
		/// Writes the collection to the supplied writer; the writer is owned by the caller.
		/// </summary>
		void Serialize(XmlWriter writer);

		/// <summary>
		/// Loads the collection from element, with e coming from the BackgroundWorker so progress
		/// and cancellation can be reported.
		/// </summary>
		void DeserializeFrom(XElement element, DoWorkEventArgs e);
	}

	/// <summary>
	/// Encapsules entity description and scope.
	/// </summary>
	public interface ISerializableObject
	{
		/// <summary>
		/// Writes a single object to the supplied writer.
		/// </summary>
		void Serialize(XmlWriter writer);
	}
}
