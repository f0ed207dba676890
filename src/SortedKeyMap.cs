/*
 * Holds a string comparison predicate and lets it order key/header pairs by their key alone:
 * value_comp wraps the stored predicate in a pair comparer, and get_key pulls the key out of a
 * pair.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

internal class SortedKeyMap {
    internal BinaryDelegate<string, string, bool> comp;
    internal bool _Multi;

    // CONSTRUCTOR
    public SortedKeyMap(BinaryDelegate<string, string, bool> _Pred) {
        comp = _Pred;
        _Multi = false;
    }

    // METHODS
    public BinaryDelegate<string, string, bool> key_comp() {
        return (comp);
    }

    public BinaryDelegate<GenericPair<string, OutStickiesHeader>, GenericPair<string, OutStickiesHeader>, bool> value_comp() {
        // Each call creates a new delegate bound to this instance, so it uses whatever comp
        // currently holds.
        return (new BinaryDelegate<GenericPair<string, OutStickiesHeader>, GenericPair<string, OutStickiesHeader>, bool>(_Value_compare));
    }

    public static string get_key(ref GenericPair<string, OutStickiesHeader> _Val) { // get key from value
      return _Val.first;
    }

    public static void unmake_value(ref GenericPair<string, OutStickiesHeader> _Val) { // no-op
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal bool _Value_compare(GenericPair<string, OutStickiesHeader> _Left, GenericPair<string, OutStickiesHeader> _Right) { // compare element values
      // Only the string keys reach comp, so the header values never affect ordering.
      return (comp(_Left.first, _Right.first));
    }
}
