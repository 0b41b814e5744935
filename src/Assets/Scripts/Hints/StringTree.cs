using System.Collections.Generic;

/// <summary>
/// A tree of text lines built from their indentation: a line is a child of the
/// nearest line above it that is indented less. Empty lines and comments are dropped.
/// </summary>
public class StringTree
{
	public string Value;
	public List<StringTree> Children = new List<StringTree>();

	protected int indent = -1;

	protected StringTree(string value)
	{
		Value = value;
	}

	/// <summary>
	/// Parses an indented text. A tab counts as 4 spaces.
	/// </summary>
	/// <param name="text">The text</param>
	/// <param name="commentMarker">Everything from this marker to the end of a line is a comment</param>
	/// <returns>Root node (empty value) whose children are the top-level lines</returns>
	public static StringTree ParseString(string text, string commentMarker)
	{
		StringTree root = new StringTree(string.Empty);
		List<StringTree> stack = new List<StringTree>();
		stack.Add(root);

		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine;
			if (!string.IsNullOrEmpty(commentMarker))
			{
				int comment = line.IndexOf(commentMarker);
				if (comment >= 0)
				{
					line = line.Substring(0, comment);
				}
			}

			string value = line.Trim();
			if (value.Length == 0)
			{
				continue;
			}

			int indent = 0;
			for (int i = 0; i < line.Length && (line[i] == ' ' || line[i] == '\t'); i++)
			{
				indent = line[i] == '\t' ? (indent / 4 + 1) * 4 : indent + 1;
			}

			while (stack[stack.Count - 1].indent >= indent)
			{
				stack.RemoveAt(stack.Count - 1);
			}

			StringTree node = new StringTree(value);
			node.indent = indent;
			stack[stack.Count - 1].Children.Add(node);
			stack.Add(node);
		}

		return root;
	}
}
