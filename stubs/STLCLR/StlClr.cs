// Stand-in for the part of Visual C++'s STL/CLR assembly (Microsoft.VisualC.STLCLR) that the
// library calls: the pair, the comparison delegate, and the tree and node interfaces of the maps.
using System.Collections;

namespace Microsoft.VisualC.StlClr
{
    /// <summary>
    /// A key and its mapped value; two pairs are equal when both fields are equal.
    /// </summary>
    public class GenericPair<TValue1, TValue2>
    {
        public TValue1 first;
        public TValue2 second;

        public GenericPair()
        {
        }

        public GenericPair(TValue1 first)
        {
            this.first = first;
        }

        public GenericPair(TValue1 first, TValue2 second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool Equals(object right)
        {
            GenericPair<TValue1, TValue2> pair = right as GenericPair<TValue1, TValue2>;
            return pair != null && Equals(first, pair.first) && Equals(second, pair.second);
        }

        public override int GetHashCode()
        {
            return (first == null ? 0 : first.GetHashCode()) ^ (second == null ? 0 : second.GetHashCode());
        }
    }

    public delegate TResult BinaryDelegate<TArg1, TArg2, TResult>(TArg1 left, TArg2 right);

    /// <summary>
    /// An ordered map; enumerating it gives its values (the key pairs) in key order.
    /// </summary>
    public interface ITree<TKey, TValue> : IEnumerable
    {
    }
}

namespace Microsoft.VisualC.StlClr.Generic
{
    /// <summary>
    /// A node of an ordered map, as its enumerators walk it.
    /// </summary>
    public interface INode<TValue>
    {
        TValue _Value { get; }
        INode<TValue> next_node();
        bool is_head();
    }
}
