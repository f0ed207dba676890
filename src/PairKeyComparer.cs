/// <summary>
/// Holds a string comparison delegate for ordered storage of string-keyed
/// OutStickies_DLL.OutStickiesPG pairs, and adapts it to compare whole pairs by key. key_comp hands
/// back the stored delegate, while value_comp wraps _Value_compare so that pair comparisons go to
/// it. The constructor sets _Multi to false.
/// </summary>
internal class PairKeyComparer
	{
	public PairKeyComparer(Microsoft.VisualC.StlClr.BinaryDelegate<string, string,
		bool> _Pred)
		{	// construct from function pointer
		comp = _Pred;
		_Multi = false;
		}

	public Microsoft.VisualC.StlClr.BinaryDelegate<string,
		string, bool> key_comp()
		{	// get comparator
		return (comp);
		}

	public Microsoft.VisualC.StlClr.BinaryDelegate<
		Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG>,
		Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG>, bool> value_comp()
		{	// return wrapped function pointer
		// Each call builds a new delegate bound to this instance; because _Value_compare reads
		// comp when invoked, later changes to comp also apply to it.
		return (new Microsoft.VisualC.StlClr.BinaryDelegate<
			Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG>,
			Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG>, bool>(_Value_compare));
		}

	public static string get_key(
		ref Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG> _Val)
		{	// get key from value
		return (_Val.first);
		}

	public static void unmake_value(
		ref Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG> _Val)
		{	// don't do anything for this trait
		}

	[return: System.Runtime.InteropServices.MarshalAs(
		System.Runtime.InteropServices.UnmanagedType.U1)]
	internal bool _Value_compare(
		Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG> _Left,
		Microsoft.VisualC.StlClr.GenericPair<string, OutStickies_DLL.OutStickiesPG> _Right)
		{	// apply comparator to keys
		// Only the first elements are compared, so the OutStickiesPG values never affect the
		// result.
		return (comp(_Left.first, _Right.first));
		}

	internal Microsoft.VisualC.StlClr.BinaryDelegate<string,
		string, bool> comp;
	internal bool _Multi;
	}
