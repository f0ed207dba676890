using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    /// <summary>
    /// Dictionary view over the FileTree, keyed by extension string with one FILE_LIST per key;
    /// keys are unique, so adding an existing key leaves its value alone.
    /// </summary>
    public class FileMapBase : FileTree, IDictionary<string, FILE_LIST>
    {   // ordered red-black trees of (key, object) pairs, unique keys
        public FileMapBase()
        {
        }

        public FileMapBase(FileMapBase _Right)
            : base(_Right)
        {   // construct map from map
        }

        /// <summary>
        /// Reading a missing key inserts it with a default value rather than failing, so even a
        /// lookup grows the map by one entry.
        /// </summary>
        public virtual FILE_LIST this[string _Key]
        {   // find element matching _Key or insert with default mapped
            get
            {
                GenericPair<FileTreeNode, bool> _Result = null;
                // The pair is built with the key only, so on insert the mapped value starts at its
                // default; an existing node is returned unchanged.
                insert_node(ref _Result, new GenericPair<string, FILE_LIST>(_Key));
                return _Result.first._Value.second;
            }
            set
            {
                GenericPair<FileTreeNode, bool> _Result = null;
                insert_node(ref _Result, new GenericPair<string, FILE_LIST>(_Key));
                // Assigning goes through the same insert-or-find, so it overwrites an existing
                // value and creates the entry when the key is absent.
                _Result.first._Value.second = value;
            }
        }

        int ICollection<KeyValuePair<string, FILE_LIST>>.Count
        {   // return length of sequence, signed
            get
            {
                return _Mysize;
            }
        }

        bool ICollection<KeyValuePair<string, FILE_LIST>>.IsReadOnly
        {   // return sequence mutability
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fills _Dest from _First onward in key order; the array needs room for _Mysize slots past
        /// _First or the write throws.
        /// </summary>
        void ICollection<KeyValuePair<string, FILE_LIST>>.CopyTo(KeyValuePair<string, FILE_LIST>[] _Dest, int _First)
        {   // copy all elements to [_Dest, ...)
            FileTreeNode _Pnode = _Myhead;
            // Walking back from the head sentinel means the last node lands in the last slot,
            // keeping ascending order without a forward pass to count.
            for (int _Idx = _Mysize - 1; 0 <= _Idx; _Idx--)
            {   // walk backwards for size()
                _Pnode = _Pnode.prev_node();
                _Dest[_Idx + _First] = new KeyValuePair<string, FILE_LIST>(_Pnode._Value.first, _Pnode._Value.second);
            }
        }

        IEnumerator<KeyValuePair<string, FILE_LIST>> IEnumerable<KeyValuePair<string, FILE_LIST>>.GetEnumerator()
        {   // return enumerator for beginning of sequence
            return new FileTreeEnumerator(_Myhead._Left);
        }

        /// <summary>
        /// Unlike IDictionary's usual contract, a duplicate key does not throw here; insert_node
        /// leaves the existing entry and this returns silently.
        /// </summary>
        void IDictionary<string, FILE_LIST>.Add(string _Keyval, FILE_LIST _Mappedval)
        {   // insert string element
            GenericPair<FileTreeNode, bool> _Result = null;
            insert_node(ref _Result, new GenericPair<string, FILE_LIST>(_Keyval, _Mappedval));
        }

        void ICollection<KeyValuePair<string, FILE_LIST>>.Add(KeyValuePair<string, FILE_LIST> _Kvpair)
        {   // insert value_type element to avoid converting to map
            GenericPair<FileTreeNode, bool> _Result = null;
            insert_node(ref _Result, new GenericPair<string, FILE_LIST>(_Kvpair.Key, _Kvpair.Value));
        }

        void ICollection<KeyValuePair<string, FILE_LIST>>.Clear()
        {
            clear();
        }

        /// <summary>
        /// Linear scan over every node comparing key and value together, so cost grows with size
        /// even though the tree is ordered by key.
        /// </summary>
        bool ICollection<KeyValuePair<string, FILE_LIST>>.Contains(KeyValuePair<string, FILE_LIST> _Kvpair)
        {   // test for equivalent elements
            GenericPair<string, FILE_LIST> _Val = new GenericPair<string, FILE_LIST>(_Kvpair.Key, _Kvpair.Value);

            for (FileTreeNode _Pnode = _Myhead._Left; _Pnode != _Myhead; _Pnode = _Pnode.next_node())
            {
                if (_Val.Equals(_Pnode._Value))    // test for equivalent element
                    return true;
            }
            return false;   // failed to match key
        }

        bool IDictionary<string, FILE_LIST>.Remove(string _Keyval)
        {   // erase and count a _Keyval match
            return erase(_Keyval) != 0;
        }

        /// <summary>
        /// Matches both key and value; a pair with the right key but another value is left in place
        /// and false is returned.
        /// </summary>
        bool ICollection<KeyValuePair<string, FILE_LIST>>.Remove(KeyValuePair<string, FILE_LIST> _Kvpair)
        {   // test for both key and value match
            for (FileTreeNode _Pnode = _Myhead._Left; _Pnode != _Myhead; _Pnode = _Pnode.next_node())
            {
                if (_Kvpair.Key.Equals(_Pnode._Value.first)
                    && _Kvpair.Value.Equals(_Pnode._Value.second))
                {   // got a match, erase it and stop
                    // Returns at once after erase_node because the loop's next_node would
                    // otherwise run on a node that was just unlinked.
                    erase_node(_Pnode);
                    return true;
                }
            }
            return false;   // failed to match key
        }

        /// <summary>
        /// Builds a new list on each call in ascending key order; later changes to the map are not
        /// reflected in it.
        /// </summary>
        ICollection<string> IDictionary<string, FILE_LIST>.Keys
        {   // return all keys for enumerable
            get
            {
                List<string> _Vals = new List<string>();
                FileTreeIterator _Next = begin();
                while (true)
                {
                    FileTreeIterator _Last = end();
                    if (_Next.equal_to(ref _Last))
                        break;
                    _Vals.Add(_Next._Mynode._Value.first);
                    _Next.next();
                }
                return _Vals;
            }
        }

        ICollection<FILE_LIST> IDictionary<string, FILE_LIST>.Values
        {   // return all values for enumerable
            get
            {
                List<FILE_LIST> _Vals = new List<FILE_LIST>();
                FileTreeIterator _Next = begin();
                while (true)
                {
                    FileTreeIterator _Last = end();
                    if (_Next.equal_to(ref _Last))
                        break;
                    _Vals.Add(_Next._Mynode._Value.second);
                    _Next.next();
                }
                return _Vals;
            }
        }

        bool IDictionary<string, FILE_LIST>.ContainsKey(string _Keyval)
        {   // test if sequence contains _Keyval
            return count(_Keyval) != 0;
        }

        /// <summary>
        /// A missing key yields null and false, and unlike the indexer it never inserts.
        /// </summary>
        bool IDictionary<string, FILE_LIST>.TryGetValue(string _Keyval, out FILE_LIST _Mappedval)
        {   // find first element with _Keyval
            FileTreeIterator _Where = find(_Keyval);
            FileTreeIterator _Last = end();

            if (_Where.equal_to(ref _Last))
            {
                _Mappedval = null;
                return false;
            }
            _Mappedval = _Where._Mynode._Value.second;
            return true;
        }
    }
}
