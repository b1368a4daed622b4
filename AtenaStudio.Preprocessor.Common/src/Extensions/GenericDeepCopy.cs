/*
 * Deep-copies an object graph by binary-serializing it into memory and reading it back as T.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class GenericDeepCopy<T>
	{
		public static T DeepCopy(object objectToCopy)
		{
			using (var stream = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				formatter.Serialize(stream, objectToCopy);
				// The stream is rewound so Deserialize starts reading at the first written byte.
				stream.Seek(0, SeekOrigin.Begin);
				return (T)formatter.Deserialize(stream);
			}
		}
	}
}
