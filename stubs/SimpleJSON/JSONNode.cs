// Stand-in for the base of the JSON helper that src/SimpleJSON/JSONCollections.cs extends: the
// node type with the members the collections override, and the lazy creator they hand out. No
// parser or value node: nothing calls one.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a JSON tree.
    /// </summary>
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return aNode;
        }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual void Serialize(BinaryWriter aWriter)
        {
        }

        /// <summary>
        /// Escapes a string for a JSON text: quote, backslash and control characters.
        /// </summary>
        protected static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// Handed out for a missing index or key: carries the node and the key it was made for.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        public readonly JSONNode m_Node;
        public readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }
    }
}
