using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// A node of the save game tree: an element with a name, a text content and child elements.
/// Values are stored as child elements whose content is the value.
/// </summary>
public class XMLNode
{
    protected string _content = string.Empty;

    /// <summary>
    /// Element name (any string, it is escaped when written)
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Text of the node, never null
    /// </summary>
    public string Content
    {
        get { return _content; }
        // null becomes "", so Content is never null.
        set { _content = value ?? string.Empty; }
    }

    /// <summary>
    /// Child nodes in document order
    /// </summary>
    public List<XMLNode> Nodes = new List<XMLNode>();

    public int NodeCount
    {
        get { return Nodes.Count; }
    }

    public XMLNode()
    {
    }

    public XMLNode(string name)
    {
        Name = name;
    }

    #region Lookups
    /// <summary>
    /// Finds a node by name: the direct children first, then (if recursive) the deeper levels
    /// </summary>
    /// <param name="name">Node name</param>
    /// <param name="recursive">Search the whole subtree, not only the children</param>
    /// <returns>The node or null</returns>
    public XMLNode FindNode(string name, bool recursive = true)
    {
        // Breadth-first: a shallower match wins over a deeper one, and document order decides
        // within a level. This node itself is never matched.
        Queue<XMLNode> queue = new Queue<XMLNode>();
        queue.Enqueue(this);
        while (queue.Count > 0)
        {
            XMLNode current = queue.Dequeue();
            foreach (XMLNode n in current.Nodes)
            {
                if (n.Name == name)
                    return n;
                if (recursive)
                    queue.Enqueue(n);
            }
        }

        return null;
    }

    /// <summary>
    /// Content of the named node, or null if there is no such node
    /// </summary>
    public string FindValue(string name, bool recursive = true)
    {
        XMLNode n = FindNode(name, recursive);
        if (n == null)
            return null;

        return n.Content;
    }

    public int FindIntValue(string name, int defaultValue)
    {
        // Recursive: if no direct child has the name, a deeper node with it is used.
        string val = FindValue(name);
        int res;
        // Invariant culture reads the same text in any locale. Missing or unparsable values give
        // the default.
        if (val != null && int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
            return res;

        return defaultValue;
    }

    public float FindFloatValue(string name, float defaultValue = 0)
    {
        string val = FindValue(name);
        float res;
        if (val != null && float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
            return res;

        return defaultValue;
    }
    #endregion

    #region Edits
    /// <summary>
    /// Returns the child with that name, a new child if there is none
    /// </summary>
    public XMLNode FindOrCreateNode(string name)
    {
        // Only direct children are checked.
        XMLNode n = FindNode(name, false);
        if (n == null)
            n = AddNode(name);

        return n;
    }

    /// <summary>
    /// Removes every child with that name
    /// </summary>
    public void DeleteNode(string name)
    {
        Nodes.RemoveAll(n => n.Name == name);
    }

    public void DeleteNode(XMLNode node)
    {
        Nodes.Remove(node);
    }

    /// <summary>
    /// Appends a new child (names may repeat)
    /// </summary>
    /// <returns>The new child</returns>
    public XMLNode AddNode(string name)
    {
        // No duplicate check. A writer that saves again must delete first, or FindNode keeps
        // returning the older child.
        return AddNode(new XMLNode(name));
    }

    public XMLNode AddNode(XMLNode node)
    {
        Nodes.Add(node);
        return node;
    }

    public void AddString(string name, string value)
    {
        AddNode(name).Content = value;
    }

    public void AddInt(string name, int value)
    {
        AddString(name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Seven significant digits, as Unity's runtime writes a float: 0.6 + 0.1 is saved as 0.7.</summary>
    public void AddFloat(string name, float value)
    {
        // G7 can write an exponent, e.g. 1E-08, which NumberStyles.Float reads back.
        AddString(name, value.ToString("G7", CultureInfo.InvariantCulture));
    }
    #endregion

    #region Reading and writing
    /// <summary>
    /// Writes this node as the root element of an XML file
    /// </summary>
    public void SaveToFile(string path)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        // Indentation whitespace goes between child elements. TinyXmlReader drops it for nodes
        // with children.
        settings.Indent = true;
        settings.IndentChars = "\t";
        settings.NewLineHandling = NewLineHandling.Entitize;
        // UTF-8 without a byte order mark.
        settings.Encoding = new UTF8Encoding(false);

        // An existing file at path is overwritten.
        using (XmlWriter writer = XmlWriter.Create(path, settings))
        {
            new XDocument(ToElement()).Save(writer);
        }
    }

    protected XElement ToElement()
    {
        // element names come from game object names, so they are escaped (spaces, brackets, leading digits...)
        XElement el = new XElement(XmlConvert.EncodeLocalName(string.IsNullOrEmpty(Name) ? "_" : Name));
        // Empty content is omitted; the element reads back with Content "".
        if (_content.Length > 0)
            el.Add(new XText(_content));
        foreach (XMLNode n in Nodes)
            el.Add(n.ToElement());

        return el;
    }
    #endregion
}
