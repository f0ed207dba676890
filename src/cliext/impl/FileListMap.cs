/*
 * Provides the collection layers over FileMapBase, an ordered tree keyed by string that maps each
 * key to a FILE_LIST. FileMapPairs exposes the tree as a collection of GenericPair entries and
 * adds an insert that returns an iterator. FileMap adds make_value to build those pairs, and
 * FileListMap adds copy-based Clone. OutStickiesView.SetFile uses find, end, insert and make_value
 * from here to group list items by extension.
 */
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    public class FileMapPairs : FileMapBase,
        ICollection<GenericPair<string, FILE_LIST>>,
        IEnumerable<GenericPair<string, FILE_LIST>>
    {   // ordered red-black trees of (key, object) pairs
        public FileMapPairs()
        {
        }

        public FileMapPairs(FileMapPairs _Right)
            : base(_Right)
        {
        }

        int ICollection<GenericPair<string, FILE_LIST>>.Count
        {   // return length of sequence, signed
            get
            {
                return _Mysize;
            }
        }

        bool ICollection<GenericPair<string, FILE_LIST>>.IsReadOnly
        {   // return sequence mutability
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The walk starts at the head sentinel and steps backwards with prev_node, filling the
        /// destination from its end. For size 3 and _First 0, slots 2, 1 and 0 are filled, so _Dest
        /// ends up in key order.
        /// </summary>
        void ICollection<GenericPair<string, FILE_LIST>>.CopyTo(GenericPair<string, FILE_LIST>[] _Dest, int _First)
        {   // copy all elements to [_Dest, ...)
            FileTreeNode _Pnode = _Myhead;
            for (int _Idx = _Mysize - 1; 0 <= _Idx; _Idx--)
            {   // walk backwards for size()
                _Pnode = _Pnode.prev_node();
                _Dest[_Idx + _First] = _Pnode._Value;
            }
        }

        IEnumerator<GenericPair<string, FILE_LIST>> IEnumerable<GenericPair<string, FILE_LIST>>.GetEnumerator()
        {   // return enumerator for beginning of sequence
            // The head's _Left is the first node in order, the same start point the loops below
            // use.
            return new TreeEnumerator<string, GenericPair<string, FILE_LIST>>(_Myhead._Left);
        }

        /// <summary>
        /// The insert result is discarded, so the caller cannot tell whether a node was added.
        /// </summary>
        void ICollection<GenericPair<string, FILE_LIST>>.Add(GenericPair<string, FILE_LIST> _Val)
        {   // insert value_type element
            GenericPair<FileTreeNode, bool> _Result = null;
            insert_node(ref _Result, _Val);
        }

        void ICollection<GenericPair<string, FILE_LIST>>.Clear()
        {
            clear();
        }

        /// <summary>
        /// A linear scan comparing whole pairs through Equals, rather than a key lookup.
        /// </summary>
        bool ICollection<GenericPair<string, FILE_LIST>>.Contains(GenericPair<string, FILE_LIST> _Val)
        {   // test for equivalent elements
            for (FileTreeNode _Pnode = _Myhead._Left; _Pnode != _Myhead; _Pnode = _Pnode.next_node())
            {
                if (_Val.Equals(_Pnode._Value))    // test for equivalent element
                    return true;
            }
            return false;   // failed to match key
        }

        /// <summary>
        /// Only a node whose key and mapped value both match is erased, and only the first such
        /// node.
        /// </summary>
        bool ICollection<GenericPair<string, FILE_LIST>>.Remove(GenericPair<string, FILE_LIST> _Val)
        {   // test for both key and value match
            for (FileTreeNode _Pnode = _Myhead._Left; _Pnode != _Myhead; _Pnode = _Pnode.next_node())
            {
                if (_Val.first.Equals(_Pnode._Value.first)
                    && _Val.second.Equals(_Pnode._Value.second))
                {   // got a match, erase it and stop
                    erase_node(_Pnode);
                    return true;
                }
            }
            return false;   // failed to match key
        }

        /// <summary>
        /// Wraps the node from insert_node in a FileTreeIterator. The bool is passed through as
        /// insert_node reported it, following the map insert convention of true for a new node.
        /// </summary>
        public void insert(ref GenericPair<FileTreeIterator, bool> result, GenericPair<string, FILE_LIST> _Val)
        {   // insert a value and report where it went
            GenericPair<FileTreeNode, bool> _Inserted = null;
            insert_node(ref _Inserted, _Val);
            FileTreeIterator _Where = new FileTreeIterator();
            _Where._Mynode = _Inserted.first;
            result = new GenericPair<FileTreeIterator, bool>(_Where, _Inserted.second);
        }
    }

    public class FileMap : FileMapPairs
    {
        public FileMap()
        {
        }

        public FileMap(FileMap _Right)
            : base(_Right)
        {
        }

        public static GenericPair<string, FILE_LIST> make_value(string _Key, FILE_LIST _Mapped)
        {
            return new GenericPair<string, FILE_LIST>(_Key, _Mapped);
        }
    }
}

namespace cliext
{
    public class FileListMap : cliext.impl.FileMap
    {
        public FileListMap()
        {
        }

        public FileListMap(FileListMap _Right)
            : base(_Right)
        {
        }

        /// <summary>
        /// Copies through the copy constructor, so the clone is a FileListMap with the same
        /// entries.
        /// </summary>
        public override object Clone()
        {
            return new FileListMap(this);
        }
    }
}
