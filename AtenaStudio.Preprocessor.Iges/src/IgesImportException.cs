/*
 * Exception for IGES import failures that carries a line number and a MessageType severity with
 * the message. The second constructor also keeps the causing exception as InnerException.
 * LineNumber is a non-nullable int here.
 */
using System;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Iges
{
    public class IgesImportException : Exception
    {
        public IgesImportException(string message, int lineNumber, MessageType severity) : base(message)
        {
            LineNumber = lineNumber;
            Severity = severity;
        }

        public IgesImportException(string message, int lineNumber, MessageType severity, Exception inner) : base(message, inner)
        {
            LineNumber = lineNumber;
            Severity = severity;
        }

        public int LineNumber { get; private set; }
        public MessageType Severity { get; private set; }
    }
}
