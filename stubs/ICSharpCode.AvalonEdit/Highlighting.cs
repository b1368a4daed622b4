// Stand-in for ICSharpCode.AvalonEdit.Highlighting (IHighlightingDefinition, HighlightingManager) and
// .Highlighting.Xshd (HighlightingLoader): definitions read from .xshd files and registered by name and extension.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    internal sealed class XshdHighlightingDefinition : IHighlightingDefinition
    {
        public XshdHighlightingDefinition(string name, XElement definition)
        {
            Name = name;
            Definition = definition;
        }

        public string Name { get; }

        public XElement Definition { get; }

        public override string ToString() => Name;
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> byName = new Dictionary<string, IHighlightingDefinition>();
        private readonly Dictionary<string, IHighlightingDefinition> byExtension = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This manager starts with no definitions in this stub. AvalonEdit's
        /// HighlightingManager.Instance comes with its built-in definitions, such as C# and XML,
        /// already registered.
        /// </summary>
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IEnumerable<IHighlightingDefinition> HighlightingDefinitions => byName.Values;

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (byName) return name != null && byName.TryGetValue(name, out var d) ? d : null;
        }

        public IHighlightingDefinition GetDefinitionByExtension(string extension)
        {
            lock (byName) return extension != null && byExtension.TryGetValue(extension, out var d) ? d : null;
        }

        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            if (highlighting == null) throw new ArgumentNullException(nameof(highlighting));
            lock (byName)
            {
                if (name != null) byName[name] = highlighting;
                if (extensions != null)
                    foreach (var extension in extensions) byExtension[extension] = highlighting;
            }
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads an .xshd syntax definition.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            // Here only the root element's name is checked, the element is kept as read, and the
            // resolver is ignored. AvalonEdit parses the whole file into colors and rule sets,
            // validates it, and resolves imports of other definitions through the resolver.
            var root = XElement.Load(reader);
            if (root.Name.LocalName != "SyntaxDefinition")
                throw new HighlightingDefinitionInvalidException("The root element is not SyntaxDefinition.");
            return new XshdHighlightingDefinition((string)root.Attribute("name"), root);
        }
    }

    public class HighlightingDefinitionInvalidException : Exception
    {
        public HighlightingDefinitionInvalidException(string message) : base(message) { }
    }
}
