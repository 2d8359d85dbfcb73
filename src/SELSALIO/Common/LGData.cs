using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using UnityEngine;

using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common
{
	/// <summary>
	/// XML element tree: a name, attributes in insertion order and child nodes. Keys may be dotted
	/// paths through child nodes: "user.id" is attribute id of the first child named user.
	/// </summary>
	public class LGData
	{
		protected string						m_name;
		protected List<KeyValuePair<string, string>>	m_attrs;
		protected List<LGData>					m_nodes;

		public LGData() : this("")
		{
		}

		public LGData(string name)
		{
			m_name		= name;
			m_attrs		= new List<KeyValuePair<string, string>>();
			m_nodes		= new List<LGData>();
		}

		public static LGData lgData()
		{
			return new LGData();
		}

		public static LGData lgData(string name)
		{
			return new LGData(name);
		}

		/// <summary>
		/// Null when the text is not XML.
		/// </summary>
		public static LGData lgDataFromString(string str)
		{
			LGData data = new LGData();
			return data.fromString(str) ? data : null;
		}

		/// <summary>
		/// Reads a TextAsset from Resources (path without extension); null when missing or not XML.
		/// </summary>
		public static LGData lgDataFromResource(string path)
		{
			TextAsset asset = Resources.Load<TextAsset>(path);
			return asset == null ? null : lgDataFromString(asset.text);
		}

		// name ==============================================================

		public string name()
		{
			return m_name;
		}

		public void nameSet(string name)
		{
			m_name = name;
		}

		public bool isName(string name)
		{
			return m_name == name;
		}

		// paths =============================================================

		// The node that holds the last part of a dotted key; with create, missing nodes are added.
		protected LGData owner(string path, out string last, bool create)
		{
			last = path;
			LGData cur = this;
			int dot;
			while (cur != null && (dot = last.IndexOf('.')) >= 0)
			{
				string part = last.Substring(0, dot);
				last = last.Substring(dot + 1);
				LGData next = cur.child(part);
				if (next == null && create)
				{
					next = new LGData(part);
					cur.m_nodes.Add(next);
				}
				cur = next;
			}
			return cur;
		}

		protected LGData child(string name)
		{
			for (int i = 0; i < m_nodes.Count; i++)
			{
				if (m_nodes[i].m_name == name) { return m_nodes[i]; }
			}
			return null;
		}

		protected int attrIndex(string name)
		{
			for (int i = 0; i < m_attrs.Count; i++)
			{
				if (m_attrs[i].Key == name) { return i; }
			}
			return -1;
		}

		// attributes ========================================================

		public int attrCount()
		{
			return m_attrs.Count;
		}

		/// <summary>
		/// The name of the i-th attribute (callers read its value with attrStr(name)).
		/// </summary>
		public string attr(int i)
		{
			return (i < 0 || i >= m_attrs.Count) ? null : m_attrs[i].Key;
		}

		public string attrName(int i)
		{
			return attr(i);
		}

		/// <summary>
		/// The value at a dotted key, or null when there is none.
		/// </summary>
		public string attr(string path)
		{
			string last;
			LGData node = owner(path, out last, false);
			if (node == null) { return null; }
			int i = node.attrIndex(last);
			return i < 0 ? null : node.m_attrs[i].Value;
		}

		public bool isAttr(string path)
		{
			return attr(path) != null;
		}

		public string attrStr(string path)
		{
			string v = attr(path);
			return v == null ? "" : v;
		}

		public int attrInt(string path)
		{
			return LGCommon.stringToInt(attr(path));
		}

		public long attrLong(string path)
		{
			return LGCommon.stringToLong(attr(path));
		}

		public double attrDouble(string path)
		{
			return LGCommon.stringToDouble(attr(path));
		}

		public bool attrBool(string path)
		{
			return LGCommon.stringToBool(attr(path));
		}

		/// <summary>
		/// Sets the value at a dotted key, adding the attribute (and missing nodes) when absent.
		/// </summary>
		public void attrAdd(string path, string value)
		{
			string last;
			LGData node = owner(path, out last, true);
			int i = node.attrIndex(last);
			KeyValuePair<string, string> kv = new KeyValuePair<string, string>(last, value == null ? "" : value);
			if (i < 0) { node.m_attrs.Add(kv); } else { node.m_attrs[i] = kv; }
		}

		public void attrAdd(string path, int value)
		{
			attrAdd(path, value.ToString(CultureInfo.InvariantCulture));
		}

		public void attrAdd(string path, long value)
		{
			attrAdd(path, value.ToString(CultureInfo.InvariantCulture));
		}

		public void attrAddStr(string path, string value)
		{
			attrAdd(path, value);
		}

		public void attrAddInt(string path, int value)
		{
			attrAdd(path, value.ToString(CultureInfo.InvariantCulture));
		}

		public void attrAddLong(string path, long value)
		{
			attrAdd(path, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Written as "true"/"false", or as "1"/"0" when text is false; attrBool reads both.
		/// </summary>
		public void attrAddBool(string path, bool value, bool text = true)
		{
			attrAdd(path, text ? (value ? "true" : "false") : (value ? "1" : "0"));
		}

		/// <summary>
		/// Changes an existing attribute only; false when there is none at that key.
		/// </summary>
		public bool attrSet(string path, string value)
		{
			if (!isAttr(path)) { return false; }
			attrAdd(path, value);
			return true;
		}

		public bool attrSet(string path, int value)
		{
			return attrSet(path, value.ToString(CultureInfo.InvariantCulture));
		}

		public bool attrDel(string path)
		{
			string last;
			LGData node = owner(path, out last, false);
			int i = node == null ? -1 : node.attrIndex(last);
			if (i < 0) { return false; }
			node.m_attrs.RemoveAt(i);
			return true;
		}

		// nodes =============================================================

		public int nodeCount()
		{
			return m_nodes.Count;
		}

		public LGData node(int i)
		{
			return (i < 0 || i >= m_nodes.Count) ? null : m_nodes[i];
		}

		/// <summary>
		/// The first node at a dotted path, or null when there is none.
		/// </summary>
		public LGData node(string path)
		{
			string last;
			LGData parent = owner(path, out last, false);
			return parent == null ? null : parent.child(last);
		}

		public bool isNode(string path)
		{
			return node(path) != null;
		}

		/// <summary>
		/// Adds a new empty node under the dotted path's parent and returns it.
		/// </summary>
		public LGData nodeAdd(string path)
		{
			string last;
			LGData parent = owner(path, out last, true);
			LGData n = new LGData(last);
			parent.m_nodes.Add(n);
			return n;
		}

		/// <summary>
		/// Adds the given node itself (not a copy) and returns it.
		/// </summary>
		public LGData nodeAdd(LGData data)
		{
			if (data != null) { m_nodes.Add(data); }
			return data;
		}

		public bool nodeDel(string path)
		{
			string last;
			LGData parent = owner(path, out last, false);
			LGData n = parent == null ? null : parent.child(last);
			return n != null && parent.m_nodes.Remove(n);
		}

		// errors ============================================================

		/// <summary>
		/// An error reply: named error, a nonzero error attribute or an error child node.
		/// </summary>
		public bool isError()
		{
			return isName("error") || attrInt("error") != 0 || isNode("error");
		}

		/// <summary>
		/// The reply's error code: the code of an error node (1 when it has none), else the error
		/// attribute; 0 when this is no error.
		/// </summary>
		public int error()
		{
			if (isName("error")) { return isAttr("code") ? attrInt("code") : 1; }
			if (attrInt("error") != 0) { return attrInt("error"); }
			LGData e = node("error");
			if (e != null) { return e.isAttr("code") ? e.attrInt("code") : 1; }
			return 0;
		}

		// copy ==============================================================

		public LGData clone()
		{
			return clone(m_name);
		}

		public LGData clone(string name)
		{
			LGData c = new LGData(name);
			c.m_attrs.AddRange(m_attrs);
			for (int i = 0; i < m_nodes.Count; i++)
			{
				c.m_nodes.Add(m_nodes[i].clone());
			}
			return c;
		}

		// text ==============================================================

		public string toString()
		{
			StringBuilder sb = new StringBuilder();
			write(sb, -1);
			return sb.ToString();
		}

		public override string ToString()
		{
			return toString();
		}

		/// <summary>
		/// One element a line, indented by depth, for logs.
		/// </summary>
		public string toPrettyString()
		{
			StringBuilder sb = new StringBuilder();
			write(sb, 0);
			return sb.ToString();
		}

		public byte[] toBytes()
		{
			return LGCommon.stringToBytes(toString());
		}

		// depth < 0 writes compact XML
		protected void write(StringBuilder sb, int depth)
		{
			if (depth > 0) { sb.Append(' ', depth * 2); }
			sb.Append('<').Append(m_name);
			for (int i = 0; i < m_attrs.Count; i++)
			{
				sb.Append(' ').Append(m_attrs[i].Key).Append("=\"");
				escape(sb, m_attrs[i].Value);
				sb.Append('"');
			}
			if (m_nodes.Count == 0)
			{
				sb.Append("/>");
				if (depth >= 0) { sb.Append('\n'); }
				return;
			}
			sb.Append('>');
			if (depth >= 0) { sb.Append('\n'); }
			for (int i = 0; i < m_nodes.Count; i++)
			{
				m_nodes[i].write(sb, depth < 0 ? -1 : depth + 1);
			}
			if (depth > 0) { sb.Append(' ', depth * 2); }
			sb.Append("</").Append(m_name).Append('>');
			if (depth >= 0) { sb.Append('\n'); }
		}

		protected static void escape(StringBuilder sb, string s)
		{
			foreach (char c in s)
			{
				switch (c)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\n': sb.Append("&#10;"); break;
					case '\r': sb.Append("&#13;"); break;
					case '\t': sb.Append("&#9;"); break;
					default: sb.Append(c); break;
				}
			}
		}

		/// <summary>
		/// Replaces this node with the root element of the text; false (and unchanged) when the
		/// text is not XML. Text content between elements is not kept.
		/// </summary>
		public bool fromString(string str)
		{
			if (string.IsNullOrEmpty(str)) { return false; }
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(str);
			}
			catch (XmlException)
			{
				return false;
			}
			if (doc.DocumentElement == null) { return false; }
			LGData root = fromElement(doc.DocumentElement);
			m_name	= root.m_name;
			m_attrs	= root.m_attrs;
			m_nodes	= root.m_nodes;
			return true;
		}

		protected static LGData fromElement(XmlElement e)
		{
			LGData d = new LGData(e.Name);
			foreach (XmlAttribute a in e.Attributes)
			{
				d.m_attrs.Add(new KeyValuePair<string, string>(a.Name, a.Value));
			}
			foreach (XmlNode n in e.ChildNodes)
			{
				if (n is XmlElement) { d.m_nodes.Add(fromElement((XmlElement)n)); }
			}
			return d;
		}

		/// <summary>
		/// Loads the XML file at a path beside the page the application was served from; cb gets
		/// this node as the event data, with error 1 when the file could not be read or parsed.
		/// </summary>
		public bool fromWebResource(string path, Action<LGEvent> cb)
		{
			string page = Application.absoluteURL;
			if (string.IsNullOrEmpty(page)) { return false; }
			int q = page.IndexOfAny(new char[] { '?', '#' });
			if (q >= 0) { page = page.Substring(0, q); }
			string url = page.Substring(0, page.LastIndexOf('/') + 1) + path;

			LGHttpString http = new LGHttpString();
			http.queryStr(url, (LGEvent e) =>
			{
				long error = (e.isOk() && fromString(http.responseString())) ? 0 : 1;
				if (cb != null) { cb(LGEvent.lgEvent(e.m_name, error, this, this)); }
			});
			return true;
		}
	}
}
