/*
 * Adds a second ICollection view over the same tree, whose elements are the GenericPair objects
 * stored in the nodes, so no KeyValuePair wrappers are built. It also adds insert, which wraps the
 * inserted node in an iterator.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class PgPairCollection : PgDictionary, ICollection<GenericPair<string, OutStickiesPG>>
    {
        public PgPairCollection()
        {
        }
        public PgPairCollection(PgPairCollection right) : base(right)
        {
        }

        int ICollection<GenericPair<string, OutStickiesPG>>.Count
        {
            get { return _Mysize; }
        }

        bool ICollection<GenericPair<string, OutStickiesPG>>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Same backward fill as the KeyValuePair CopyTo, but it stores each node's own pair
        /// object.
        /// </summary>
        void ICollection<GenericPair<string, OutStickiesPG>>.CopyTo(GenericPair<string, OutStickiesPG>[] dest, int first)
        {
            PgTreeNode node = _Myhead;
            for (int index = _Mysize - 1; index >= 0; index--)
            {
                node = node.prev_node();
                dest[index + first] = node._Value;
            }
        }

        IEnumerator<GenericPair<string, OutStickiesPG>> IEnumerable<GenericPair<string, OutStickiesPG>>.GetEnumerator()
        {
            return new TreeEnumerator<string, GenericPair<string, OutStickiesPG>>(_Myhead._Left);
        }

        void ICollection<GenericPair<string, OutStickiesPG>>.Add(GenericPair<string, OutStickiesPG> value)
        {
            GenericPair<PgTreeNode, bool> result = null;
            insert_node(ref result, value);
        }

        void ICollection<GenericPair<string, OutStickiesPG>>.Clear()
        {
            clear();
        }

        bool ICollection<GenericPair<string, OutStickiesPG>>.Contains(GenericPair<string, OutStickiesPG> value)
        {
            for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
            {
                if (value.Equals(node._Value))
                {
                    return true;
                }
            }
            return false;
        }

        bool ICollection<GenericPair<string, OutStickiesPG>>.Remove(GenericPair<string, OutStickiesPG> value)
        {
            for (PgTreeNode node = _Myhead._Left; node != _Myhead; node = node.next_node())
            {
                // value.second.Equals is called, so a pair with a null second throws instead of
                // matching.
                if (value.first.Equals(node._Value.first) && value.second.Equals(node._Value.second))
                {
                    erase_node(node);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// result.second reports whether a new node was added. The iterator points at that node or
        /// at the one already holding the key.
        /// </summary>
        public void insert(ref GenericPair<PgTreeIterator, bool> result, GenericPair<string, OutStickiesPG> value)
        {
            GenericPair<PgTreeNode, bool> inserted = null;
            insert_node(ref inserted, value);
            PgTreeIterator position = new PgTreeIterator();
            position._Mynode = inserted.first;
            result = new GenericPair<PgTreeIterator, bool>(position, inserted.second);
        }
    }
}
