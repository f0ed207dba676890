using System;
using System.Collections;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class HeaderTreeNode : TreeNodeBase<HeaderTreeNode, OutStickiesHeader>
    {
    }

    /// <summary>
    /// The ordered map of header names to their headers, unique keys in the order of comp.
    /// </summary>
    internal class HeaderTree : SortedKeyMap, ITree<string, GenericPair<string, OutStickiesHeader>>, IDisposable
    {
        public HeaderTreeNode _Myhead = HeaderTreeNode.make_head();

        public HeaderTree()
            : base(HeaderTreeNode.less)
        {
        }

        public int size()
        {
            return _Myhead._Mysize;
        }

        public void insert_node(ref GenericPair<HeaderTreeNode, bool> _Result, GenericPair<string, OutStickiesHeader> _Val)
        {
            _Result = _Myhead.insert(_Val, comp);
        }

        public int erase(string _Keyval)
        {
            return _Myhead.erase(_Keyval, comp);
        }

        public void Dispose()
        {
            _Myhead.clear();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TreeEnumerator<string, GenericPair<string, OutStickiesHeader>>(_Myhead._Left);
        }
    }
}

namespace cliext
{
    /// <summary>
    /// The map behind the settings' header list.
    /// </summary>
    internal class HeaderList : cliext.impl.HeaderTree
    {
        /// <summary>
        /// Adds the header under _Key, or replaces the one there.
        /// </summary>
        public OutStickiesHeader this[string _Key]
        {
            set
            {
                GenericPair<cliext.impl.HeaderTreeNode, bool> _Result = null;
                insert_node(ref _Result, new GenericPair<string, OutStickiesHeader>(_Key));
                _Result.first._Value.second = value;
            }
        }
    }
}
