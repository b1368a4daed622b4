/*
 * A module-load exception that carries two causes: the primary failure as InnerException and a
 * later failure as NestedException. Serialization writes the nested exception under a
 * "NestedException" entry, and the protected constructor reads it back. ToString prints the type,
 * the message and both exceptions between start and end markers. GC.KeepAlive keeps the object
 * reachable until each method's work is done.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;

namespace e;

[Serializable]
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
	private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

	private System.Exception nestedException;

	protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		string propertyName;
		propertyName = "NestedException";
		// The key must match the one written in GetObjectData, or deserialization cannot find the
		// value.
		NestedException = (System.Exception)info.GetValue(propertyName, typeof(System.Exception));
		GC.KeepAlive(this);
	}

	public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
		: base(message, innerException)
	{
		NestedException = nestedException;
	}

	public System.Exception NestedException
	{
		get
		{
			return nestedException;
		}
		set
		{
			nestedException = value;
		}
	}

	/// <summary>
	/// A null inner or nested exception prints as empty text, so both marked sections always
	/// appear.
	/// </summary>
	public override string ToString()
	{
		string innerExceptionString;
		if (InnerException != null)
		{
			innerExceptionString = InnerException.ToString();
		}
		else
		{
			innerExceptionString = string.Empty;
		}
		string nestedExceptionString;
		if (NestedException != null)
		{
			nestedExceptionString = NestedException.ToString();
		}
		else
		{
			nestedExceptionString = string.Empty;
		}
		string text = string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", GetType(), Message ?? string.Empty, innerExceptionString ?? string.Empty, nestedExceptionString ?? string.Empty);
		GC.KeepAlive(this);
		return text;
	}

	[SecurityCritical]
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("NestedException", (object)NestedException, typeof(System.Exception));
		GC.KeepAlive(this);
	}
}
