// Stand-in for AvalonEdit's syntax highlighting: XSHD definitions are read and named; the stand-in editor does not colour text.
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

    /// <summary>Knows every definition loaded through it, by name.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> definitions = new Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (definitions)
                return definitions.TryGetValue(name, out var definition) ? definition : null;
        }

        internal void Register(IHighlightingDefinition definition)
        {
            lock (definitions)
                definitions[definition.Name] = definition;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads an XSHD document (a SyntaxDefinition root with a name).</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            XElement root = XElement.Load(reader);
            string name = (string)root.Attribute("name");
            if (root.Name.LocalName != "SyntaxDefinition" || string.IsNullOrEmpty(name))
                throw new XmlException("An XSHD file needs a SyntaxDefinition root with a name.");
            var definition = new XshdDefinition(name);
            (resolver as HighlightingManager)?.Register(definition);
            return definition;
        }

        private sealed class XshdDefinition : IHighlightingDefinition
        {
            public XshdDefinition(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}
