using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext.impl
{
    /// <summary>
    /// Node of the ordered maps, which hold a few keys each. A map's nodes form a ring in key
    /// order through its head node: _Left leads to the next key and _Right to the one before, so
    /// the head's _Left is the first node and its _Right the last. The ring's logic is here, on
    /// the head, once for every map; the head also counts the nodes.
    /// </summary>
    public class TreeNodeBase<TNode, TMapped> : INode<GenericPair<string, TMapped>>
        where TNode : TreeNodeBase<TNode, TMapped>, new()
    {
        public GenericPair<string, TMapped> _Value;
        public TNode _Left;
        public TNode _Right;
        internal int _Mysize;
        private bool _Ishead;

        public TNode next_node()
        {
            return _Left;
        }

        public TNode prev_node()
        {
            return _Right;
        }

        public bool is_head()
        {
            return _Ishead;
        }

        GenericPair<string, TMapped> INode<GenericPair<string, TMapped>>._Value
        {
            get { return _Value; }
        }

        INode<GenericPair<string, TMapped>> INode<GenericPair<string, TMapped>>.next_node()
        {
            return _Left;
        }

        /// <summary>
        /// Ordinal order of the keys, for a map that is given no other.
        /// </summary>
        public static bool less(string _Left, string _Right)
        {
            return string.CompareOrdinal(_Left, _Right) < 0;
        }

        internal static TNode make_head()
        {
            TNode _Head = new TNode();
            _Head._Ishead = true;
            _Head._Left = _Head;
            _Head._Right = _Head;
            return _Head;
        }

        /// <summary>
        /// On the head: the first node whose key is not ordered before _Keyval, or the head.
        /// </summary>
        private TNode lower_bound(string _Keyval, BinaryDelegate<string, string, bool> comp)
        {
            TNode _Node = _Left;
            while (_Node != this && comp(_Node._Value.first, _Keyval))
                _Node = _Node._Left;
            return _Node;
        }

        /// <summary>
        /// On the head: the node with _Keyval, or the head when there is none.
        /// </summary>
        internal TNode find(string _Keyval, BinaryDelegate<string, string, bool> comp)
        {
            TNode _Node = lower_bound(_Keyval, comp);
            return _Node == this || comp(_Keyval, _Node._Value.first) ? (TNode)this : _Node;
        }

        /// <summary>
        /// On the head: inserts _Val unless its key is there already; gives the node that holds
        /// the key, and true only for a new node.
        /// </summary>
        internal GenericPair<TNode, bool> insert(GenericPair<string, TMapped> _Val, BinaryDelegate<string, string, bool> comp)
        {
            TNode _Where = lower_bound(_Val.first, comp);
            if (_Where != this && !comp(_Val.first, _Where._Value.first))
                return new GenericPair<TNode, bool>(_Where, false);
            TNode _Node = new TNode();
            _Node._Value = _Val;
            _Node._Left = _Where;
            _Node._Right = _Where._Right;
            _Where._Right._Left = _Node;
            _Where._Right = _Node;
            ++_Mysize;
            return new GenericPair<TNode, bool>(_Node, true);
        }

        /// <summary>
        /// On the head: takes _Node out of the ring.
        /// </summary>
        internal void erase(TNode _Node)
        {
            _Node._Right._Left = _Node._Left;
            _Node._Left._Right = _Node._Right;
            --_Mysize;
        }

        /// <summary>
        /// On the head: erases the node with _Keyval; gives how many were erased.
        /// </summary>
        internal int erase(string _Keyval, BinaryDelegate<string, string, bool> comp)
        {
            TNode _Node = find(_Keyval, comp);
            if (_Node == this)
                return 0;
            erase(_Node);
            return 1;
        }

        internal void clear()
        {
            _Left = (TNode)this;
            _Right = (TNode)this;
            _Mysize = 0;
        }

        /// <summary>
        /// On the head: inserts a new pair for each pair of the other map, so the copy is a map of
        /// its own.
        /// </summary>
        internal void copy(TNode _Righthead, BinaryDelegate<string, string, bool> comp)
        {
            for (TNode _Node = _Righthead._Left; _Node != _Righthead; _Node = _Node._Left)
                insert(new GenericPair<string, TMapped>(_Node._Value.first, _Node._Value.second), comp);
        }
    }

    /// <summary>
    /// Enumerates a map's pairs in key order from its first node.
    /// </summary>
    public class TreeEnumerator<TKey, TValue> : IEnumerator<TValue>
    {
        private readonly INode<TValue> _Myfirst;
        private INode<TValue> _Mynode;

        public TreeEnumerator(INode<TValue> _First)
        {
            _Myfirst = _First;
        }

        public bool MoveNext()
        {
            if (_Mynode == null)
                _Mynode = _Myfirst;
            else if (!_Mynode.is_head())
                _Mynode = _Mynode.next_node();
            return !_Mynode.is_head();
        }

        public TValue Current
        {
            get { return _Mynode._Value; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Reset()
        {
            _Mynode = null;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Enumerates a map's pairs in key order as KeyValuePairs.
    /// </summary>
    public class PairEnumerator<TMapped> : IEnumerator<KeyValuePair<string, TMapped>>
    {
        private readonly TreeEnumerator<string, GenericPair<string, TMapped>> _Mypairs;

        public PairEnumerator(INode<GenericPair<string, TMapped>> _First)
        {
            _Mypairs = new TreeEnumerator<string, GenericPair<string, TMapped>>(_First);
        }

        public bool MoveNext()
        {
            return _Mypairs.MoveNext();
        }

        public KeyValuePair<string, TMapped> Current
        {
            get { return new KeyValuePair<string, TMapped>(_Mypairs.Current.first, _Mypairs.Current.second); }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Reset()
        {
            _Mypairs.Reset();
        }

        public void Dispose()
        {
        }
    }
}
