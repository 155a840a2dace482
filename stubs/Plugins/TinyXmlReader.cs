// Replacement for TinyXmlReader, a small outside XML reader, written from its callers:
// Read() moves to the next tag; Read(name) does the same until it reaches the closing tag name.
using System.IO;
using System.Xml;

public class TinyXmlReader
{
	public string tagName;
	public bool isOpeningTag;
	public string content;

	readonly XmlReader reader;
	bool peeked;

	public TinyXmlReader(string text)
	{
		reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore });
	}

	public bool Read()
	{
		while (peeked || reader.Read())
		{
			peeked = false;
			if (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement) continue;
			tagName = reader.Name;
			isOpeningTag = reader.NodeType == XmlNodeType.Element;
			content = "";
			if (isOpeningTag && !reader.IsEmptyElement && reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) content = reader.Value;
				else peeked = true;
			}
			return true;
		}
		return false;
	}

	public bool Read(string endTag)
	{
		return Read() && !(tagName == endTag && !isOpeningTag);
	}
}
