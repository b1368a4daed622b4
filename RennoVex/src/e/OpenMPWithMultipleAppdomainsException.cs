/*
 * Exception with no message of its own. It is built either with no arguments or from serialization
 * data.
 */
using System;
using System.Runtime.Serialization;

namespace e;

[Serializable]
internal class OpenMPWithMultipleAppdomainsException : System.Exception
{
	protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	public OpenMPWithMultipleAppdomainsException()
	{
	}
}
