/*
 * Map of extension names to FILE_LIST entries, kept as a binary tree of FileTreeNode under a head
 * sentinel that TreeNodeBase manages. The head doubles as end(), its _Left is the first node, and
 * every lookup or insert passes FileTreeNode.less, so keys stay unique and sorted.
 * FileTreeIterator walks the nodes in key order through next_node.
 */
using System;
using System.Collections;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    public class FileTreeNode : TreeNodeBase<FileTreeNode, FILE_LIST>
    {
    }

    public struct FileTreeIterator
    {
        public FileTreeNode _Mynode;

        public bool equal_to(ref FileTreeIterator _Right)
        {
            // Iterators compare by node reference; find on a missing key equals end() because both
            // point at the head.
            return _Mynode == _Right._Mynode;
        }

        public void next()
        {
            _Mynode = _Mynode.next_node();
        }
    }

    public class FileTreeEnumerator : PairEnumerator<FILE_LIST>
    {
        public FileTreeEnumerator(FileTreeNode _First)
            : base(_First)
        {
        }
    }

    /// <summary>
    /// The ordered map of extension names to their file lists, unique keys in ordinal order.
    /// </summary>
    public class FileTree : IEnumerable, IDisposable
    {
        public FileTreeNode _Myhead = FileTreeNode.make_head();

        public FileTree()
        {
        }

        public FileTree(FileTree _Right)
        {
            // The new map gets its own nodes, so later inserts or erases on either map leave the
            // other as it was (ContainerTests shows this).
            _Myhead.copy(_Right._Myhead, FileTreeNode.less);
        }

        public int _Mysize
        {
            get { return _Myhead._Mysize; }
        }

        public int size()
        {
            return _Mysize;
        }

        public void insert_node(ref GenericPair<FileTreeNode, bool> _Result, GenericPair<string, FILE_LIST> _Val)
        {
            // _Result.second is false when the key is already present; the stored value is kept
            // and _Result.first is the existing node.
            _Result = _Myhead.insert(_Val, FileTreeNode.less);
        }

        public FileTreeIterator find(string _Keyval)
        {
            FileTreeIterator _Where = new FileTreeIterator();
            _Where._Mynode = _Myhead.find(_Keyval, FileTreeNode.less);
            return _Where;
        }

        public int count(string _Keyval)
        {
            // Keys are unique, so the count is only ever 0 or 1.
            return _Myhead.find(_Keyval, FileTreeNode.less) == _Myhead ? 0 : 1;
        }

        public int erase(string _Keyval)
        {
            return _Myhead.erase(_Keyval, FileTreeNode.less);
        }

        public void erase_node(FileTreeNode _Where)
        {
            _Myhead.erase(_Where);
        }

        public void clear()
        {
            _Myhead.clear();
        }

        public FileTreeIterator begin()
        {
            FileTreeIterator _Where = new FileTreeIterator();
            _Where._Mynode = _Myhead._Left;
            return _Where;
        }

        public FileTreeIterator end()
        {
            FileTreeIterator _Where = new FileTreeIterator();
            _Where._Mynode = _Myhead;
            return _Where;
        }

        public virtual object Clone()
        {
            return new FileTree(this);
        }

        public void Dispose()
        {
            clear();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumeration starts at the first node and follows key order.
            return new TreeEnumerator<string, GenericPair<string, FILE_LIST>>(_Myhead._Left);
        }
    }
}
