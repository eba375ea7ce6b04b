using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace App.Banking {
	/* The OFX document reader. Text is fed char by char through WriteChar, which calls StartElement when a
	   start tag's '>' is read and EndElement when an end tag's is; subclasses override these to change what
	   is read (OfxTagWriter closes leaf elements). Reads the 1.x SGML form (header lines KEY:VALUE before the
	   first tag) and the 2.x XML form, and keeps a current element moved by paths:
	   NAME, prefix:NAME, NAME[n] (the n-th child of that name), [n] (the n-th child), "." and ".." joined by
	   '/'; a leading '/' starts at the root element ("/" alone is the root element, "/OFX" names it too).
	   Indexes count from 1. The current element is "."; an empty path names no element, and moving by it
	   leaves the current element where it is. Names compare ignoring case. */
	internal class OfxReader {
		private sealed class Node {
			public string Prefix, Name, Uri, Attributes;
			public ArrayList Declared = new ArrayList();   /* string[] { prefix, uri } */
			public StringBuilder Text = new StringBuilder();
			public ArrayList Children = new ArrayList();
			public Node Parent;

			public string QName() { return Prefix.Length > 0 ? Prefix + ":" + Name : Name; }
		}

		private static readonly Regex AttributePattern = new Regex("([^\\s=]+)\\s*=\\s*(\"([^\"]*)\"|'([^']*)')");

		private object owner, syncRoot;
		private bool trimText, optionalEndTags, namespaces;
		private string charset = "";
		private Node root, current;
		private ArrayList open = new ArrayList();
		/* The parser: in a tag or in text, the quote inside a tag, and what has been read of each. */
		private bool inTag;
		private char quote;
		private StringBuilder tag = new StringBuilder();
		private StringBuilder text = new StringBuilder();
		private StringBuilder header = new StringBuilder();
		private string pendingAttributes = "";
		private ArrayList pendingDeclared = new ArrayList();

		public OfxReader(object owner, object context) {
			this.owner = owner;
			this.syncRoot = context;
		}

		/* Reset the reader: no document, parse options off. */
		public virtual void Reset() {
			trimText = optionalEndTags = namespaces = false;
			StartDocument();
		}

		public void Dispose() { ClearDocument(); }

		/* Parse options: trim the text of elements, make end tags optional (SGML), read namespaces. */
		public void SetTrimText(bool value) { trimText = value; }
		public void SetOptionalEndTags(bool value) { optionalEndTags = value; }
		public void SetReadNamespaces(bool value) { namespaces = value; }

		/* The charset the text was read in. */
		public void SetCharset(string value) { charset = value; }

		/* GuiAvailable: the reader shows nothing, so it has no use for it. */
		public void SetGuiAvailable(object setting) { }

		public object GetSyncRoot() { return syncRoot; }
		public void SetSyncRoot(object value) { syncRoot = value; }

		/* The reader takes no settings: each is unknown, as the connection's unknown ones are. */
		public string Config(string setting) { throw new EngineException(101, "Unknown configuration setting: " + setting); }

		private void ClearDocument() {
			root = current = null;
			open.Clear();
			inTag = false;
			quote = '\0';
			tag.Length = 0;
			text.Length = 0;
			header.Length = 0;
		}

		/* Parse a text as a new document; the current element is then its root. */
		public void Parse(string value) {
			StartDocument();
			if (value != null) {
				for (int index = 0; index < value.Length; index++) WriteChar(value[index]);
			}
			EndDocument();
		}
		/* Parse the file of that name (ReadOFXDataFile) as a new document. */
		public void ParseFile(string fileName) { Parse(ByteText.GetString(System.IO.File.ReadAllBytes(fileName))); }

		/* Begin a new document. */
		public virtual void StartDocument() {
			ClearDocument();
		}

		private void EndDocument() {
			if (inTag) throw new EngineException(207, "Invalid OFX document: it ends inside a tag.");
			FlushText();
			if (open.Count > 0) throw new EngineException(207, "Invalid OFX document: element <" + ((Node)open[open.Count - 1]).QName() + "> is not closed.");
			if (root == null && header.Length > 0) throw new EngineException(207, "Invalid OFX document: no OFX element.");
			current = root;
		}

		/* Read one char of the document. */
		protected internal virtual void WriteChar(char ch) {
			if (!inTag) {
				if (ch == '<') {
					FlushText();
					inTag = true;
					tag.Length = 0;
				} else {
					text.Append(ch);
				}
				return;
			}
			if (quote != '\0') {
				if (ch == quote) quote = '\0';
				tag.Append(ch);
				return;
			}
			if (ch != '>') {
				if ((ch == '"' || ch == '\'') && tag.Length > 0 && tag[0] != '!' && tag[0] != '/') quote = ch;
				tag.Append(ch);
				return;
			}
			string raw = tag.ToString();
			/* A comment or processing instruction goes on to its own end. */
			if ((raw.StartsWith("!--") && (raw.Length < 5 || !raw.EndsWith("--"))) || (raw.StartsWith("?") && (raw.Length < 2 || !raw.EndsWith("?")))) {
				tag.Append(ch);
				return;
			}
			inTag = false;
			tag.Length = 0;
			if (raw.StartsWith("?") || raw.StartsWith("!")) return;
			if (raw.StartsWith("/")) {
				string name = raw.Substring(1).Trim();
				string prefix = SplitPrefix(ref name);
				EndElement(prefix, FindUri(prefix, null), name, false);
				return;
			}
			bool isEmpty = raw.EndsWith("/");
			if (isEmpty) raw = raw.Substring(0, raw.Length - 1);
			raw = raw.Trim();
			int end = 0;
			while (end < raw.Length && !char.IsWhiteSpace(raw[end])) end++;
			string localName = raw.Substring(0, end);
			if (localName.Length == 0) throw new EngineException(207, "Invalid OFX document: empty tag.");
			pendingAttributes = raw.Substring(end).Trim();
			pendingDeclared = new ArrayList();
			if (namespaces) {
				foreach (Match match in AttributePattern.Matches(pendingAttributes)) {
					string attribute = match.Groups[1].Value;
					string uri = match.Groups[3].Success ? match.Groups[3].Value : match.Groups[4].Value;
					if (attribute == "xmlns") pendingDeclared.Add(new string[] { "", uri });
					else if (attribute.StartsWith("xmlns:")) pendingDeclared.Add(new string[] { attribute.Substring(6), uri });
				}
			}
			string startPrefix = SplitPrefix(ref localName);
			string startUri = FindUri(startPrefix, pendingDeclared);
			StartElement(startPrefix, startUri, localName, isEmpty);
			if (isEmpty) EndElement(startPrefix, startUri, localName, true);
		}

		/* Text read up to a tag: an element's text, or the header before the root (KEY:VALUE lines), or
		   blanks after it. */
		private void FlushText() {
			if (text.Length == 0) return;
			string value = text.ToString();
			text.Length = 0;
			if (open.Count > 0) {
				((Node)open[open.Count - 1]).Text.Append(Decode(value));
				return;
			}
			if (root == null) {
				string[] lines = value.Split('\n');
				for (int index = 0; index < lines.Length; index++) {
					if (lines[index].Trim().Length > 0 && lines[index].IndexOf(':') <= 0) throw new EngineException(207, "Invalid OFX document: text before the OFX element.");
				}
				header.Append(value.Trim());
			} else if (value.Trim().Length > 0) {
				throw new EngineException(207, "Invalid OFX document: text after the OFX element.");
			}
		}

		private string SplitPrefix(ref string name) {
			int colon = name.IndexOf(':');
			if (!namespaces || colon < 0) return "";
			string prefix = name.Substring(0, colon);
			name = name.Substring(colon + 1);
			return prefix;
		}

		/* The namespace a prefix is bound to, looking in the declarations given and then up the open elements. */
		private string FindUri(string prefix, ArrayList declared) {
			if (!namespaces) return "";
			if (declared != null) {
				foreach (string[] pair in declared) if (pair[0] == prefix) return pair[1];
			}
			for (int index = open.Count - 1; index >= 0; index--) {
				foreach (string[] pair in ((Node)open[index]).Declared) if (pair[0] == prefix) return pair[1];
			}
			return "";
		}

		/* A start tag has been read. */
		public virtual void StartElement(string prefix, string uri, string name, bool isEmpty) {
			Node parent = open.Count > 0 ? (Node)open[open.Count - 1] : null;
			/* An element holding text ends where another starts, when end tags are optional. */
			if (parent != null && optionalEndTags && parent.Text.ToString().Trim().Length > 0) {
				open.RemoveAt(open.Count - 1);
				parent = parent.Parent;
			}
			if (parent == null && root != null) throw new EngineException(207, "Invalid OFX document: more than one root element.");
			Node node = new Node();
			node.Prefix = prefix;
			node.Name = name;
			node.Uri = uri;
			node.Attributes = pendingAttributes;
			node.Declared = pendingDeclared;
			pendingAttributes = "";
			pendingDeclared = new ArrayList();
			node.Parent = parent;
			if (parent == null) root = node; else parent.Children.Add(node);
			open.Add(node);
			current = node;
		}

		/* An end tag has been read (isEmpty: the start tag closed itself). It closes the open element of its
		   name; with optional end tags, also those left open inside it. */
		public virtual void EndElement(string prefix, string uri, string name, bool isEmpty) {
			string qname = prefix.Length > 0 ? prefix + ":" + name : name;
			int index = open.Count - 1;
			if (optionalEndTags) {
				while (index >= 0 && !Same(((Node)open[index]).QName(), qname)) index--;
			}
			if (index < 0 || !Same(((Node)open[index]).QName(), qname)) throw new EngineException(201, "Unknown or mismatched element tag: </" + qname + ">.");
			/* An element whose end tag was left out holds only text: what was read into it follows it. */
			for (int inner = open.Count - 1; inner > index; inner--) {
				Node node = (Node)open[inner];
				node.Parent.Children.InsertRange(node.Parent.Children.IndexOf(node) + 1, node.Children);
				foreach (Node child in node.Children) child.Parent = node.Parent;
				node.Children.Clear();
			}
			open.RemoveRange(index, open.Count - index);
			current = open.Count > 0 ? (Node)open[open.Count - 1] : root;
		}

		private static bool Same(string first, string second) {
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		private static string Decode(string value) {
			if (value.IndexOf('&') < 0) return value;
			StringBuilder result = new StringBuilder();
			for (int index = 0; index < value.Length; index++) {
				int end = value[index] == '&' ? value.IndexOf(';', index) : -1;
				string entity = end > index ? value.Substring(index + 1, end - index - 1) : null;
				string replacement = null;
				if (entity == "lt") replacement = "<";
				else if (entity == "gt") replacement = ">";
				else if (entity == "amp") replacement = "&";
				else if (entity == "quot") replacement = "\"";
				else if (entity == "apos") replacement = "'";
				else if (entity != null && entity.StartsWith("#")) {
					int code;
					bool hex = entity.StartsWith("#x") || entity.StartsWith("#X");
					if (int.TryParse(entity.Substring(hex ? 2 : 1), hex ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.None, null, out code)) replacement = ((char)code).ToString();
				}
				if (replacement == null) {
					result.Append(value[index]);
				} else {
					result.Append(replacement);
					index = end;
				}
			}
			return result.ToString();
		}

		/* The element a path leads to from the current one, or null. */
		private Node Resolve(string path) {
			if (path == null || path.Length == 0 || root == null) return null;
			Node node = current;
			string[] steps = path.Split('/');
			int first = 0;
			if (path[0] == '/') {
				node = root;
				first = 1;
				/* The first step names the root itself. */
				while (first < steps.Length && steps[first].Length == 0) first++;
				if (first < steps.Length) {
					if (!Matches(steps[first], root, 1)) return null;
					first++;
				}
			}
			for (int index = first; index < steps.Length && node != null; index++) {
				string step = steps[index].Trim();
				if (step.Length == 0 || step == ".") continue;
				if (step == "..") { node = node.Parent; continue; }
				node = Child(node, step);
			}
			return node;
		}

		/* A step: NAME, NAME[n] or [n]. */
		private static bool ParseStep(string step, out string name, out int position) {
			name = step;
			position = 1;
			int bracket = step.IndexOf('[');
			if (bracket < 0) return true;
			name = step.Substring(0, bracket);
			return step.EndsWith("]") && int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), System.Globalization.NumberStyles.None, null, out position) && position > 0;
		}

		private static bool NameMatches(string name, Node node) {
			return name.Length == 0 || Same(name, name.IndexOf(':') >= 0 ? node.QName() : node.Name);
		}

		/* Whether the step names a node that is the count-th of its matches. */
		private static bool Matches(string step, Node node, int count) {
			string name;
			int position;
			return ParseStep(step, out name, out position) && position == count && NameMatches(name, node);
		}

		private static Node Child(Node node, string step) {
			string name;
			int position;
			if (!ParseStep(step, out name, out position)) return null;
			int count = 0;
			foreach (Node child in node.Children) {
				if (NameMatches(name, child) && ++count == position) return child;
			}
			return null;
		}

		/* Whether a path leads to an element; the current element stays. */
		public bool HasElement(string path) { return Resolve(path) != null; }
		public bool HasNode(string path) { return HasElement(path); }

		/* Move the current element by a path. */
		public void MoveTo(string path) {
			if (path == null || path.Length == 0) return;
			Node node = Resolve(path);
			if (node == null) throw new EngineException(207, "XPath does not exist: " + path + ".");
			current = node;
		}
		public void SetXPath(string path) { MoveTo(path); }

		/* The current element's text. */
		public string GetText() { return current == null ? "" : TextOf(current); }

		private string TextOf(Node node) {
			string value = node.Text.ToString();
			return trimText ? value.Trim() : value;
		}

		/* The current element's name, prefix, namespace and its parent's name. */
		public string GetElementName() { return current == null ? "" : current.Name; }
		public string GetElement() { return GetElementName(); }
		public string GetPrefix() { return current == null ? "" : current.Prefix; }
		public string GetNamespace() { return current == null ? "" : current.Uri; }
		public string GetParent() { return current == null || current.Parent == null ? "" : current.Parent.Name; }

		/* The number of the current element's children. */
		public int GetChildCount() { return current == null ? 0 : current.Children.Count; }

		/* The current element's path from the root, which leads back to it. */
		public string GetCurrentPath() {
			string path = "";
			for (Node node = current; node != null; node = node.Parent) {
				string step = node.QName();
				if (node.Parent != null) {
					int count = 0, position = 0;
					foreach (Node sibling in node.Parent.Children) {
						if (NameMatches(node.QName(), sibling)) count++;
						if (sibling == node) position = count;
					}
					if (count > 1) step = step + "[" + position + "]";
				}
				path = "/" + step + path;
			}
			return path;
		}
		public string GetXPath() { return GetCurrentPath(); }

		/* The current element as text, with its children. */
		public string GetMarkup() {
			StringBuilder output = new StringBuilder();
			if (current != null) Write(current, output);
			return output.ToString();
		}

		private void Write(Node node, StringBuilder output) {
			output.Append('<').Append(node.QName());
			if (node.Attributes.Length > 0) output.Append(' ').Append(node.Attributes);
			output.Append('>');
			output.Append(TextOf(node).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
			foreach (Node child in node.Children) Write(child, output);
			output.Append("</").Append(node.QName()).Append('>');
		}

		/* The current element's children, and the namespaces declared for it and its ancestors. */
		public ItemList GetChildren() {
			ItemList list = new ItemList();
			if (current != null) {
				foreach (Node child in current.Children) list.Add(new OfxElementInfo(child.Name, child.Prefix, child.Uri, TextOf(child)));
			}
			return list;
		}

		public ItemList GetNamespaces() {
			ItemList list = new ItemList();
			ArrayList path = new ArrayList();
			for (Node node = current; node != null; node = node.Parent) path.Insert(0, node);
			foreach (Node node in path) {
				foreach (string[] pair in node.Declared) list.Add(new OfxNamespaceInfo(pair[0], pair[1]));
			}
			return list;
		}
	}

	/* An element as GetChildren lists it. */
	internal sealed class OfxElementInfo {
		private string name, prefix, uri, text;
		public OfxElementInfo(string name, string prefix, string uri, string text) {
			this.name = name; this.prefix = prefix; this.uri = uri; this.text = text;
		}
		public string GetName() { return name; }
		public string GetPrefix() { return prefix; }
		public string GetNamespace() { return uri; }
		public string GetText() { return text; }
	}

	/* A namespace declaration as GetNamespaces lists it. */
	internal sealed class OfxNamespaceInfo {
		private string prefix, uri;
		public OfxNamespaceInfo(string prefix, string uri) { this.prefix = prefix; this.uri = uri; }
		public string GetPrefix() { return prefix; }
		public string GetUri() { return uri; }
	}
}
