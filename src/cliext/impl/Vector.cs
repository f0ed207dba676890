/*
 * Growable arrays of references over List<T>, with iterators that are just an offset plus the
 * owning vector. FileItemList, IIdListVector and OutStickiesViewList are this one type bound to
 * different element types. Positions are plain indexes: insert_n and erase_n shift every later
 * element, so iterators taken earlier keep their offsets but may then point at a different
 * element.
 */
using System;
using System.Collections.Generic;

namespace cliext.impl
{
    /// <summary>
    /// A vector of references. Disposing it empties it and leaves its elements alone: they stay in
    /// the list views and lists that hold them.
    /// </summary>
    public class VectorBase<TValue, TIter> : IDisposable
        where TIter : VectorIterator<TValue, TIter>, new()
    {
        private readonly List<TValue> _Myarray = new List<TValue>();

        public int _Mysize
        {
            get { return _Myarray.Count; }
        }

        public int size()
        {
            return _Myarray.Count;
        }

        public TValue at(int _Pos)
        {
            // Out-of-range positions, including end(), throw ArgumentOutOfRangeException from
            // List.
            return _Myarray[_Pos];
        }

        /// <summary>
        /// Inserts _Count copies of _Val before position _Where.
        /// </summary>
        public void insert_n(int _Where, int _Count, TValue _Val)
        {
            // Every copy goes in at the same index, so the block of copies ends up before the old
            // element at _Where; e.g. insert_n(0, 2, a) on [c] gives [a, a, c]. All copies are the
            // same reference.
            for (int _Idx = 0; _Idx < _Count; ++_Idx)
                _Myarray.Insert(_Where, _Val);
        }

        /// <summary>
        /// Erases the positions from _First up to, not including, _Last.
        /// </summary>
        public void erase_n(int _First, int _Last)
        {
            // Throws if the range runs past the end; _First == _Last removes nothing.
            _Myarray.RemoveRange(_First, _Last - _First);
        }

        public void erase(TIter _First, TIter _Last)
        {
            // Only the offsets are used; an iterator from another vector would be read as
            // positions in this one.
            erase_n(_First._Myoffset, _Last._Myoffset);
        }

        public TIter begin()
        {
            return make_iterator(0);
        }

        public TIter end()
        {
            // end() sits one past the last element, so it must never be dereferenced.
            return make_iterator(_Myarray.Count);
        }

        private TIter make_iterator(int _Offset)
        {
            TIter _Where = new TIter();
            _Where._Mycont = this;
            _Where._Myoffset = _Offset;
            return _Where;
        }

        public void Dispose()
        {
            _Myarray.Clear();
        }
    }

    /// <summary>
    /// A position in a vector.
    /// </summary>
    public class VectorIterator<TValue, TIter>
        where TIter : VectorIterator<TValue, TIter>, new()
    {
        internal VectorBase<TValue, TIter> _Mycont;
        internal int _Myoffset;

        public bool equal_to(ref TIter _Right)
        {
            // Two iterators match only on the same vector and offset, so loops compare against
            // end() of the same vector.
            return _Mycont == _Right._Mycont && _Myoffset == _Right._Myoffset;
        }

        public TValue get_ref()
        {
            return _Mycont.at(_Myoffset);
        }

        public void next()
        {
            ++_Myoffset;
        }

        public void move(int _Offset)
        {
            // Negative offsets step back; e.g. end().move(-1) on four elements lands on index 3.
            _Myoffset += _Offset;
        }
    }

    public class ListViewItemVector : VectorBase<OutStickies_DLL.ListViewItemEx, cliext.ListViewItemIterator>
    {
    }
}

namespace cliext
{
    public class ListViewItemIterator : impl.VectorIterator<OutStickies_DLL.ListViewItemEx, ListViewItemIterator>
    {
    }

    /// <summary>
    /// The vector of list view items that CreateItems fills.
    /// </summary>
    public class FileItemList : impl.ListViewItemVector
    {
    }

    public class IIdListIterator : impl.VectorIterator<OutStickies_DLL.IIdList, IIdListIterator>
    {
    }

    public class IIdListVector : impl.VectorBase<OutStickies_DLL.IIdList, IIdListIterator>
    {
    }

    public class OutStickiesViewIterator : impl.VectorIterator<OutStickies_DLL.OutStickiesView, OutStickiesViewIterator>
    {
    }

    public class OutStickiesViewList : impl.VectorBase<OutStickies_DLL.OutStickiesView, OutStickiesViewIterator>
    {
    }
}
