// Stand-in for the Crestron SDK (namespaces Crestron.SimplSharp.CrestronXml and .CrestronXmlLinq): thin
// wrappers over System.Xml, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Crestron.SimplSharp.CrestronXml
{
    public class XmlReader : IDisposable
    {
        internal readonly System.Xml.XmlReader Inner;

        public XmlReader(CrestronIO.StreamReader reader) { Inner = System.Xml.XmlReader.Create(reader); }

        public bool ReadToDescendant(string name) { return Inner.ReadToDescendant(name); }

        public void Dispose() { Inner.Dispose(); }
    }
}

namespace Crestron.SimplSharp.CrestronXmlLinq
{
    public class XNode
    {
        internal XNode() { }

        public static XNode ReadFrom(CrestronXml.XmlReader reader)
        {
            var node = System.Xml.Linq.XNode.ReadFrom(reader.Inner);
            var element = node as System.Xml.Linq.XElement;
            // Here a node that is not an element comes back as a bare XNode, where System.Xml.Linq
            // gives the typed node, such as XText or XComment.
            return element != null ? new XElement(element) : new XNode();
        }
    }

    public class XElement : XNode
    {
        private readonly System.Xml.Linq.XElement inner;

        internal XElement(System.Xml.Linq.XElement inner) { this.inner = inner; }

        /// <summary>The local name, as text.</summary>
        public string Name { get { return inner.Name.LocalName; } }

        public string Value { get { return inner.Value; } }

        public IEnumerable<XElement> Elements() { return inner.Elements().Select(e => new XElement(e)); }
    }
}
