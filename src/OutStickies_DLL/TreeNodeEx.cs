/*
 * A tree node that carries a shell item: the full ITEMIDLIST, a pointer to its last item, and a
 * file path built from the full list, which also becomes the node's Name. Init sets this state,
 * Release frees the full list and clears it, and Rename and Dispose both call Release.
 */
using System;
using System.Windows.Forms;
namespace OutStickies_DLL
{
	public class TreeNodeEx : System.Windows.Forms.TreeNode, IIdList, IDisposable
	{
		public string m_hFilePath; // ファイルの完全パス名
		public bool isOpenFolder; // このノードの展開状態を保存します。
		public unsafe _ITEMIDLIST* m_pIdListAll; // ITEMIDLIST
		public unsafe _ITEMIDLIST* m_pIdList; // ITEMIDLIST親フォルダ以降のIDLIST


		public unsafe TreeNodeEx(string text, _ITEMIDLIST* pIdListAll, _ITEMIDLIST* pIdList) : base(text)
		{
			Init(pIdListAll, pIdList);
		}

		/// <summary>
		/// ILFindLastID returns a pointer inside pIdListAll, so m_pIdList is not owned on its own
		/// and is invalid once the full list is freed.
		/// </summary>
		public unsafe TreeNodeEx(string text, _ITEMIDLIST* pIdListAll) : this(text, pIdListAll, Win32.ILFindLastID(pIdListAll))
		{
		}

		public unsafe TreeNodeEx(string text) : this(text, null, null)
		{

		}

		public unsafe TreeNodeEx() : base()
		{
			Init(null, null);
		}

		public unsafe void Init(_ITEMIDLIST* pIdListAll, _ITEMIDLIST* pIdList)
		{
			isOpenFolder = false;
			m_pIdListAll = pIdListAll;
			m_pIdList = pIdList;
			string hFilePath = OutStickiesFiler.CreateFilePath(pIdListAll);
			m_hFilePath = hFilePath;
			// Name is the key that TreeNodeCollection lookups such as Find and ContainsKey match,
			// so nodes can be found by path.
			Name = hFilePath;
		}

		public unsafe void Release()
		{
			isOpenFolder = false;
			m_hFilePath = null;
			Name = null;
			if (m_pIdListAll != null)
			{
				// Only the full list is freed; m_pIdList is just cleared.
				Win32.ILFree(m_pIdListAll);
				m_pIdListAll = null;
			}
			m_pIdList = null;
		}

		public virtual string GetFilePath()
		{
			return m_hFilePath;
		}

		public virtual unsafe _ITEMIDLIST* GetIdList()
		{
			return m_pIdList;
		}

		public virtual unsafe _ITEMIDLIST* GetIdListAll()
		{
			return m_pIdListAll;
		}

		/// <summary>
		/// The comment file of this node's folder, as a new string that the caller frees with
		/// Marshal.FreeHGlobal.
		/// </summary>
		public unsafe char* CreateSavePath()
		{
			return (char*)System.Runtime.InteropServices.Marshal.StringToHGlobalUni(System.IO.Path.Combine(m_hFilePath, OutStickiesXML_DLL.OutStickiesXML.SAVE_FILE_NAME)).ToPointer();
		}

		public unsafe bool Rename(System.String text, _ITEMIDLIST* pIdListAll, _ITEMIDLIST* pIdList)
		{
			// Children are released and replaced with one placeholder so the node can be expanded
			// and refilled under its new identity.
			Text = text;
			// ツリーを閉じます
			Collapse();
			// 子ノードを破棄
			foreach (TreeNodeEx hNode in Nodes) hNode.Dispose();
			Nodes.Clear();
			// 子を追加させるためにダミーを生成します
			System.Windows.Forms.TreeNode hDmyNode = new TreeNodeEx("ダミー");
			// ノードを追加。
			Nodes.Add(hDmyNode);
			// Release must come before Init, or the old full list would be overwritten without
			// being freed.
			Release();
			Init(pIdListAll, pIdList);
			return true;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Children are disposed first, recursively down the tree; every child must be a
			// TreeNodeEx or the cast in foreach throws.
			foreach (TreeNodeEx hNode in Nodes) hNode.Dispose();
			Release();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
