/*
 * Provides the two container nodes of the JSON tree: JSONArray keeps children in a list by
 * position, and JSONClass keeps them in a dictionary by key. A read of a missing entry returns a
 * JSONLazyCreator bound to the container rather than null, except through the class's integer
 * indexer, which returns null. Each container writes itself as compact text, or as indented text
 * with three more spaces per nesting level, or as binary with a type byte and a count followed by
 * its children in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleJSON
{
    /// <summary>
    /// Ordered list of JSON nodes
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Any out-of-range read, including a negative index, yields a new JSONLazyCreator
                // for this array instead of throwing.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // Writing out of range appends rather than growing to the index: on a two-item
                // list, setting index 5 puts the value at index 2.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        //Keys are ignored on arrays
        public override JSONNode this[string aKey]
        {
            // A string read always returns a new lazy creator for this array, and a string write
            // appends, whatever the key.
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode removed = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return removed;
        }

        /// <summary>
        /// Returns the given node whether or not it was in the list; List.Remove drops only its
        /// first occurrence.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (JSONNode child in m_List)
                    yield return child;
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode child in m_List)
                yield return child;
        }

        public override string ToString()
        {
            string result = "[ ";
            foreach (JSONNode child in m_List)
            {
                // The opening "[ " is two characters, so any longer result means a child is
                // already written and needs a separator.
                if (result.Length > 2)
                    result += ", ";
                result += child.ToString();
            }
            result += " ]";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "[ ";
            foreach (JSONNode child in m_List)
            {
                // Each child goes on its own line, indented by the prefix plus three spaces, with
                // the comma left at the end of the previous line; the closing bracket sits on its
                // own line at the prefix.
                if (result.Length > 3)
                    result += ", ";
                result = result + "\n" + aPrefix + "   ";
                result += child.ToString(aPrefix + "   ");
            }
            result = result + "\n" + aPrefix + "]";
            return result;
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            // Binary layout: type byte 1, the child count as a 32-bit integer, then each child's
            // own serialization in list order.
            aWriter.Write((byte)1);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }

    /// <summary>
    /// Keyed collection of JSON nodes
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable
    {
        public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                // A missing key returns a lazy creator that holds the key; the read does not add
                // anything to the dictionary.
                if (m_Dict.ContainsKey(aKey))
                    return m_Dict[aKey];
                return new JSONLazyCreator(this, aKey);
            }
            set
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = value;
                else
                    m_Dict.Add(aKey, value);
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Position follows the dictionary's enumeration order, walked by ElementAt on each
                // call; unlike the string indexer, a bad index reads null and a bad write is
                // ignored.
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;
                return m_Dict.ElementAt(aIndex).Value;
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt(aIndex).Key;
                m_Dict[key] = value;
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        //Items without a key get a generated unique key
        public override void Add(string aKey, JSONNode aItem)
        {
            // A null or empty key gets a fresh GUID string, so such items do not overwrite each
            // other; a named key replaces any existing value.
            if (!string.IsNullOrEmpty(aKey))
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = aItem;
                else
                    m_Dict.Add(aKey, aItem);
            }
            else
            {
                m_Dict.Add(Guid.NewGuid().ToString(), aItem);
            }
        }

        public override JSONNode Remove(string aKey)
        {
            if (!m_Dict.ContainsKey(aKey))
                return null;
            JSONNode removed = m_Dict[aKey];
            m_Dict.Remove(aKey);
            return removed;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            KeyValuePair<string, JSONNode> entry = m_Dict.ElementAt(aIndex);
            m_Dict.Remove(entry.Key);
            return entry.Value;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            try
            {
                // First throws when no value matches, and the catch turns that into null; only the
                // first matching entry is removed.
                KeyValuePair<string, JSONNode> entry = m_Dict.Where(pair => pair.Value == aNode).First();
                m_Dict.Remove(entry.Key);
                return aNode;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
                    yield return pair.Value;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerating the class yields key/value pairs, whereas Childs yields only the values.
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
                yield return pair;
        }

        public override string ToString()
        {
            string result = "{";
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                // The opening brace is one character, so a length above two means a pair is
                // already written.
                if (result.Length > 2)
                    result += ", ";
                result = result + "\"" + Escape(pair.Key) + "\":" + pair.Value.ToString();
            }
            result += "}";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "{ ";
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                if (result.Length > 3)
                    result += ", ";
                result = result + "\n" + aPrefix + "   ";
                result = result + "\"" + Escape(pair.Key) + "\" : " + pair.Value.ToString(aPrefix + "   ");
            }
            result = result + "\n" + aPrefix + "}";
            return result;
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            // Binary layout: type byte 2, the entry count, then for each entry its key as a
            // length-prefixed string followed by its value.
            aWriter.Write((byte)2);
            aWriter.Write(m_Dict.Count);
            foreach (string key in m_Dict.Keys)
            {
                aWriter.Write(key);
                m_Dict[key].Serialize(aWriter);
            }
        }
    }
}
