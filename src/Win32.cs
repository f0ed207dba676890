/*
 * Declares the Windows shell and user32 entry points the library calls, the native structures they
 * pass, and two helpers that query the shell's system icons. The ID list types mirror the native
 * layout, so pointers from ILCreateFromPathW, ILFindLastID and ILClone can be walked directly.
 * GetSystemImageList and GetIconIndex both go through SHGetFileInfoW, the first for the image list
 * handle and the second for a file's index in that list.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// An ID list: its SHITEMIDs follow one another up to one whose size is 0.
/// </summary>
public unsafe struct _ITEMIDLIST
{
	public _SHITEMID mkid;
}

public unsafe struct _SHITEMID
{
	public ushort cb; // このIDのバイト数(cb自身を含む)
	/// <summary>
	/// Declared with one byte, but the real data runs on for cb - 2 bytes after the size field;
	/// e.g. cb = 20 means 18 bytes of ID.
	/// </summary>
	public fixed byte abID[1];
}

public struct _WIN32_FIND_DATAW
{
}

public struct IShellFolder
{
}

/// <summary>
/// Used only as HWND__* for window handles; it has no fields of its own.
/// </summary>
public struct HWND__
{
}

/// <summary>
/// The Windows calls of the library, with the shell's icon queries built on them.
/// </summary>
public static unsafe class Win32
{
	public const int MAX_PATH = 260;
	public const uint SHGFI_SYSICONINDEX = 0x4000;
	public const uint SHGFI_LARGEICON = 0x0000;
	public const uint SHGFI_SMALLICON = 0x0001;
	public const uint SHGFI_USEFILEATTRIBUTES = 0x0010;
	public const uint FILE_ATTRIBUTE_DIRECTORY = 0x0010;

	/// <summary>
	/// Must match the native SHFILEINFOW exactly: Unicode text in fixed buffers of MAX_PATH and 80
	/// characters, so Marshal.SizeOf gives the cbFileInfo the call expects.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct SHFILEINFOW
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	public struct SHChangeNotifyEntry
	{
		public _ITEMIDLIST* pidl;
		/// <summary>
		/// Nonzero asks for notifications from the whole subtree under pidl.
		/// </summary>
		public int fRecursive;
	}

	[DllImport("user32.dll")]
	public static extern int GetWindowLongW(HWND__* hWnd, int nIndex);

	[DllImport("user32.dll")]
	public static extern int SetWindowLongW(HWND__* hWnd, int nIndex, int dwNewLong);

	[DllImport("user32.dll")]
	public static extern int SetWindowPos(HWND__* hWnd, nint hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

	[DllImport("user32.dll")]
	public static extern IntPtr SendMessageW(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

	[DllImport("shell32.dll")]
	public static extern void ILFree(_ITEMIDLIST* pidl);

	[DllImport("shell32.dll")]
	public static extern _ITEMIDLIST* ILFindLastID(_ITEMIDLIST* pidl);

	[DllImport("shell32.dll")]
	public static extern _ITEMIDLIST* ILClone(_ITEMIDLIST* pidl);

	[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
	public static extern _ITEMIDLIST* ILCreateFromPathW(string pszPath);

	[DllImport("shell32.dll")]
	public static extern int SHGetPathFromIDListW(_ITEMIDLIST* pidl, char* pszPath);

	[DllImport("shell32.dll")]
	public static extern int SHGetSpecialFolderLocation(IntPtr hwnd, int csidl, _ITEMIDLIST** ppidl);

	[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
	public static extern IntPtr SHGetFileInfoW(string pszPath, uint dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, uint uFlags);

	[DllImport("shell32.dll")]
	public static extern uint SHChangeNotifyRegister(IntPtr hwnd, int fSources, int fEvents, uint wMsg, int cEntries, ref SHChangeNotifyEntry pshcne);

	[DllImport("shell32.dll")]
	public static extern int SHChangeNotifyDeregister(uint ulID);

	/// <summary>
	/// The shell's system image list, large or small (SHGFI_LARGEICON / SHGFI_SMALLICON).
	/// </summary>
	public static IntPtr GetSystemImageList(uint uFlags)
	{
		SHFILEINFOW info = new SHFILEINFOW();
		// With SHGFI_SYSICONINDEX the return value is the image list handle;
		// SHGFI_USEFILEATTRIBUTES with FILE_ATTRIBUTE_DIRECTORY means the name "folder" need not
		// exist on disk. The icon index written into info is not used.
		return SHGetFileInfoW("folder", FILE_ATTRIBUTE_DIRECTORY, ref info, (uint)Marshal.SizeOf(info),
			SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES | uFlags);
	}

	/// <summary>
	/// The index of the file's icon in the system image list.
	/// </summary>
	public static int GetIconIndex(string hFilePath)
	{
		SHFILEINFOW info = new SHFILEINFOW();
		// Without SHGFI_USEFILEATTRIBUTES the shell looks at the real file; if the call fails,
		// info stays zeroed and index 0 is returned.
		SHGetFileInfoW(hFilePath, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_SYSICONINDEX);
		return info.iIcon;
	}
}
