/*
 * Exception for a module that failed to load; its constructors only forward to System.Exception.
 * Nested is a fixed message about a second failure after the first.
 */
using System;
using System.Runtime.Serialization;

namespace e;

[Serializable]
internal class ModuleLoadException : System.Exception
{
	public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

	protected ModuleLoadException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	public ModuleLoadException(string message, System.Exception innerException)
		: base(message, innerException)
	{
	}

	public ModuleLoadException(string message)
		: base(message)
	{
	}
}
