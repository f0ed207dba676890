/*
 * Map of extension names to OutStickiesPG programs, built the same way as FileTree but with the
 * key order held in comp from PairKeyComparer instead of a fixed FileTreeNode.less. The head
 * sentinel marks "not found", so find returns the head for a missing key and count compares
 * against it. Enumeration starts at _Myhead._Left and walks nodes in comp order.
 */
using System;
using System.Collections;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class PgTreeNode : TreeNodeBase<PgTreeNode, OutStickiesPG>
    {
    }

    internal struct PgTreeIterator
    {
        public PgTreeNode _Mynode;

        public bool equal_to(ref PgTreeIterator _Right)
        {
            return _Mynode == _Right._Mynode;
        }

        public void next()
        {
            _Mynode = _Mynode.next_node();
        }
    }

    internal class PgEnumerator : PairEnumerator<OutStickiesPG>
    {
        public PgEnumerator(PgTreeNode _First)
            : base(_First)
        {
        }
    }

    /// <summary>
    /// The ordered map of extension names to their programs, unique keys in the order of comp.
    /// </summary>
    internal class PgMapBase : PairKeyComparer, ITree<string, GenericPair<string, OutStickiesPG>>, IDisposable
    {
        public PgTreeNode _Myhead = PgTreeNode.make_head();

        /// <summary>
        /// The default order is PgTreeNode.less.
        /// </summary>
        public PgMapBase()
            : base(PgTreeNode.less)
        {
        }

        public PgMapBase(PgMapBase _Right)
            : base(_Right.comp)
        {
            _Myhead.copy(_Right._Myhead, comp);
        }

        public int _Mysize
        {
            get { return _Myhead._Mysize; }
        }

        public int size()
        {
            return _Mysize;
        }

        public void insert_node(ref GenericPair<PgTreeNode, bool> _Result, GenericPair<string, OutStickiesPG> _Val)
        {
            // A key already present leaves its node as it was, with _Result.second false.
            _Result = _Myhead.insert(_Val, comp);
        }

        public PgTreeIterator find(string _Keyval)
        {
            PgTreeIterator _Where = new PgTreeIterator();
            _Where._Mynode = _Myhead.find(_Keyval, comp);
            return _Where;
        }

        public int count(string _Keyval)
        {
            // Keys are unique, so the count is only ever 0 or 1.
            return _Myhead.find(_Keyval, comp) == _Myhead ? 0 : 1;
        }

        public int erase(string _Keyval)
        {
            return _Myhead.erase(_Keyval, comp);
        }

        public void erase_node(PgTreeNode _Where)
        {
            _Myhead.erase(_Where);
        }

        public void clear()
        {
            _Myhead.clear();
        }

        public virtual object Clone()
        {
            return new PgMapBase(this);
        }

        public void Dispose()
        {
            clear();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TreeEnumerator<string, GenericPair<string, OutStickiesPG>>(_Myhead._Left);
        }
    }
}
