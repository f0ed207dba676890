using System;
using System.Collections;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class TreeNode2 : TreeNodeBase<TreeNode2, OutStickiesPG>
    {
    }

    internal struct TreeIterator
    {
        public TreeNode2 _Mynode;

        public bool equal_to(ref TreeIterator _Right)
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
        public PgEnumerator(TreeNode2 _First)
            : base(_First)
        {
        }
    }

    /// <summary>
    /// The ordered map of extension names to their programs, unique keys in the order of comp.
    /// </summary>
    internal class PgMapBase : PairKeyComparer, ITree<string, GenericPair<string, OutStickiesPG>>, IDisposable
    {
        public TreeNode2 _Myhead = TreeNode2.make_head();

        public PgMapBase()
            : base(TreeNode2.less)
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

        public void insert_node(ref GenericPair<TreeNode2, bool> _Result, GenericPair<string, OutStickiesPG> _Val)
        {
            _Result = _Myhead.insert(_Val, comp);
        }

        public TreeIterator find(string _Keyval)
        {
            TreeIterator _Where = new TreeIterator();
            _Where._Mynode = _Myhead.find(_Keyval, comp);
            return _Where;
        }

        public int count(string _Keyval)
        {
            return _Myhead.find(_Keyval, comp) == _Myhead ? 0 : 1;
        }

        public int erase(string _Keyval)
        {
            return _Myhead.erase(_Keyval, comp);
        }

        public void erase_node(TreeNode2 _Where)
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
