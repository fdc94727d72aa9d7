using System.Text.RegularExpressions;

/// <summary>
/// Reads tags and their attributes into a tree of XMLNodes; text between tags is skipped. A tag
/// that is never closed, such as the &lt;?xml ...?&gt; declaration, holds the rest of the document.
/// </summary>
public class XMLReader
{
	private static Regex attribute = new Regex("([\\w:.-]+)\\s*=\\s*\"([^\"]*)\"");

	public XMLNode read(string xml)
	{
		XMLNode root = new XMLNode();
		XMLNode current = root;
		int start = xml.IndexOf('<');
		
		while(start >= 0)
		{
			int end = xml.IndexOf('>', start);
			string tag = xml.Substring(start + 1, end - start - 1).Trim();
			start = xml.IndexOf('<', end);
			
			// A closing tag goes back up to the parent
			if(tag.StartsWith("/"))
			{
				current = current.parentNode;
				continue;
			}
			
			bool selfClosing = tag.EndsWith("/");
			
			XMLNode node = new XMLNode();
			node.tagName = Regex.Match(tag, "^[^\\s/>]+").Value;
			node.parentNode = current;
			foreach(Match match in attribute.Matches(tag))
			{
				node.attributes[match.Groups[1].Value] = match.Groups[2].Value;
			}
			current.children.Add(node);
			
			if(!selfClosing)
			{
				current = node;
			}
		}
		
		return root;
	}
	
	/// <summary>
	/// The index-th child of node with the given tag, or null.
	/// </summary>
	public XMLNode getChild(XMLNode node, string tagName, int index)
	{
		foreach(XMLNode child in node.children)
		{
			if(child.tagName == tagName)
			{
				if(index == 0)
				{
					return child;
				}
				index--;
			}
		}
		
		return null;
	}
}
