/*
 * Exposes the ordered tree of string keys and OutStickiesPG values through IDictionary. Lookups
 * use the tree's find, count and erase. Enumeration and the scanning members walk nodes in key
 * order from _Myhead._Left and stop when they reach the _Myhead sentinel.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class PgDictionary : PgMapBase, IDictionary<string, OutStickiesPG>
    {
        public PgDictionary()
        {
        }
        public PgDictionary(PgDictionary right) : base(right)
        {
        }

        /// <summary>
        /// Both accessors go through insert_node, which yields the node for the key, new or
        /// existing. Reading a missing key therefore adds an entry built from the key alone. Use
        /// TryGetValue or ContainsKey to test for a key without adding it.
        /// </summary>
        public virtual OutStickiesPG this[string key]
        {
            get
            {
                GenericPair<PgTreeNode, bool> result = null;
                insert_node(ref result, new GenericPair<string, OutStickiesPG>(key));
                return result.first._Value.second;
            }
            set
            {
                GenericPair<PgTreeNode, bool> result = null;
                insert_node(ref result, new GenericPair<string, OutStickiesPG>(key));
                // Writing into the returned node replaces the value of an existing key instead of
                // adding a duplicate.
                result.first._Value.second = value;
            }
        }

        int ICollection<KeyValuePair<string, OutStickiesPG>>.Count
        {
            get { return _Mysize; }
        }

        bool ICollection<KeyValuePair<string, OutStickiesPG>>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Walks backwards from the sentinel and fills the slots from the last one down. With a
        /// size of 3 and first = 2, it writes indices 4, 3 and 2 in that order, leaving the pairs
        /// in ascending key order. An array that is too small throws from the indexing.
        /// </summary>
        void ICollection<KeyValuePair<string, OutStickiesPG>>.CopyTo(KeyValuePair<string, OutStickiesPG>[] dest, int first)
        {
            PgTreeNode node = _Myhead;
            for (int index = _Mysize - 1; index >= 0; index--)
            {
                node = node.prev_node();
                dest[index + first] = new KeyValuePair<string, OutStickiesPG>(node._Value.first, node._Value.second);
            }
        }

        IEnumerator<KeyValuePair<string, OutStickiesPG>> IEnumerable<KeyValuePair<string, OutStickiesPG>>.GetEnumerator()
        {
            return new PgEnumerator(_Myhead._Left);
        }

        /// <summary>
        /// The insert result is discarded, so the caller cannot tell whether a new entry was added.
        /// </summary>
        void IDictionary<string, OutStickiesPG>.Add(string key, OutStickiesPG value)
        {
            GenericPair<PgTreeNode, bool> result = null;
            insert_node(ref result, new GenericPair<string, OutStickiesPG>(key, value));
        }

        void ICollection<KeyValuePair<string, OutStickiesPG>>.Add(KeyValuePair<string, OutStickiesPG> pair)
        {
            GenericPair<PgTreeNode, bool> result = null;
            insert_node(ref result, new GenericPair<string, OutStickiesPG>(pair.Key, pair.Value));
        }

        void ICollection<KeyValuePair<string, OutStickiesPG>>.Clear()
        {
            clear();
        }

        /// <summary>
        /// A linear scan that compares the whole pair through GenericPair.Equals, not only the key.
        /// </summary>
        bool ICollection<KeyValuePair<string, OutStickiesPG>>.Contains(KeyValuePair<string, OutStickiesPG> pair)
        {
            GenericPair<string, OutStickiesPG> value = new GenericPair<string, OutStickiesPG>(pair.Key, pair.Value);
            for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
            {
                if (value.Equals(node._Value))
                {
                    return true;
                }
            }
            return false;
        }

        bool IDictionary<string, OutStickiesPG>.Remove(string key)
        {
            // erase returns how many entries it removed, so any nonzero count means the key was
            // present.
            return erase(key) != 0;
        }

        bool ICollection<KeyValuePair<string, OutStickiesPG>>.Remove(KeyValuePair<string, OutStickiesPG> pair)
        {
            for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
            {
                // Equals is called on pair.Value, so a null value throws instead of matching.
                if (pair.Key.Equals(node._Value.first) && pair.Value.Equals(node._Value.second))
                {
                    erase_node(node);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on each call in ascending key order. Changing the list does not change
        /// the map.
        /// </summary>
        ICollection<string> IDictionary<string, OutStickiesPG>.Keys
        {
            get
            {
                List<string> keys = new List<string>();
                for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
                {
                    keys.Add(node._Value.first);
                }
                return keys;
            }
        }

        ICollection<OutStickiesPG> IDictionary<string, OutStickiesPG>.Values
        {
            get
            {
                List<OutStickiesPG> values = new List<OutStickiesPG>();
                for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
                {
                    values.Add(node._Value.second);
                }
                return values;
            }
        }

        bool IDictionary<string, OutStickiesPG>.ContainsKey(string key)
        {
            return count(key) != 0;
        }

        bool IDictionary<string, OutStickiesPG>.TryGetValue(string key, out OutStickiesPG value)
        {
            PgTreeIterator found = find(key);
            PgTreeIterator end = new PgTreeIterator();
            end._Mynode = _Myhead;
            // An iterator on the head sentinel means find found nothing.
            if (found.equal_to(ref end))
            {
                value = null;
                return false;
            }
            value = found._Mynode._Value.second;
            return true;
        }
    }
}
