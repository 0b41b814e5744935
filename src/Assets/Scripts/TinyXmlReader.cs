using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Reads XML documents into XMLNode trees. The returned node is the document:
/// its only child is the root element (e.g. ICARUSSAVEDGAME).
/// </summary>
public static class TinyXmlReader
{
    /// <summary>
    /// Reads an XML file
    /// </summary>
    /// <returns>Document node, or null if the file is missing or not valid XML</returns>
    public static XMLNode ReadDocumentFromFile(string path)
    {
        // A missing file returns null silently. Read errors are logged.
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return null;

        string text;
        try
        {
            text = File.ReadAllText(path);
        }
        catch (IOException ex)
        {
            Debug.LogWarning("Can't read " + path + " : " + ex.Message);
            return null;
        }

        return ReadDocument(text, path);
    }

    /// <summary>
    /// Reads an XML text asset from Resources
    /// </summary>
    /// <returns>Document node, or null if the asset is missing or not valid XML</returns>
    public static XMLNode ReadDocumentFromResource(string resPath)
    {
        TextAsset asset = Resources.Load(resPath, typeof(TextAsset)) as TextAsset;
        if (asset == null)
            return null;

        return ReadDocument(asset.text, resPath);
    }

    private static XMLNode ReadDocument(string text, string source)
    {
        XDocument doc;
        try
        {
            // Whitespace is kept so values keep leading and trailing spaces. ReadElement drops
            // only layout whitespace.
            doc = XDocument.Parse(text, LoadOptions.PreserveWhitespace);
        }
        catch (XmlException ex)
        {
            Debug.LogWarning(source + " : " + ex.Message);
            return null;
        }

        // Callers look the root up by name, e.g. FindNode of the root element's name.
        XMLNode document = new XMLNode();
        document.AddNode(ReadElement(doc.Root));
        return document;
    }

    private static XMLNode ReadElement(XElement el)
    {
        // Undoes XmlConvert.EncodeLocalName from XMLNode.ToElement, so "Piece 1", saved as
        // "Piece_x0020_1", reads back as "Piece 1".
        XMLNode node = new XMLNode(XmlConvert.DecodeName(el.Name.LocalName));
        StringBuilder text = new StringBuilder();
        foreach (XNode child in el.Nodes())
        {
            // Text pieces (CDATA included) are joined. Comments and processing instructions are
            // dropped.
            XText t = child as XText;
            XElement e = child as XElement;
            if (t != null)
                text.Append(t.Value);
            else if (e != null)
                node.AddNode(ReadElement(e));
        }

        // whitespace between child elements is layout, not content
        string content = text.ToString();
        // A node with children keeps its text only if it is more than whitespace. Childless nodes
        // keep whitespace-only values.
        if (node.NodeCount > 0 && content.Trim().Length == 0)
            content = string.Empty;
        node.Content = content;

        return node;
    }
}
