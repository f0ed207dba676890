using System;
using System.IO;
using System.Windows.Forms;

namespace OutStickies_DLL
{
	/// <summary>
	/// The file browser as a whole: it joins the folder tree, the file list, the comment list, the
	/// comment notes and the settings over the application's controls, and hears the shell's change
	/// notifications through the form it is registered with.
	/// </summary>
	public unsafe class OutStickiesFiler : IDisposable
	{
		/// <summary>
		/// The message the shell sends the registered form: WParam points at the two ID lists of
		/// the change, LParam is its SHCNE event.
		/// </summary>
		public const int WM_CHANGENOTIFY = 0x8000 + 1; // WM_APP + 1
		private const int SHCNRF_INTERRUPTLEVEL = 0x0001;
		private const int SHCNRF_SHELLLEVEL = 0x0002;
		private const int SHCNE_DELETE = 0x00000004;
		private const int SHCNE_RMDIR = 0x00000010;
		private const int CSIDL_DESKTOP = 0x0000;

		public CommentOption m_hCommentOption;
		public CommentListView m_hCommentListView;
		public CommentGraphic m_hCommentGraphic;
		public Error m_hError;
		public ListView m_hListView;
		public TreeView m_hTreeView;
		private uint m_ChangeNotifyID;

		/// <summary>
		/// Creates the parts over the application's controls and joins them. The comment list is
		/// set up before the file list, whose Init sets the view mode of the views added to it.
		/// </summary>
		public bool Init(System.Windows.Forms.TreeView hTreeView, ListViewEx hListView, Control hFolderNameControl,
			System.Windows.Forms.ListView hCommentListView, Form hToolTipOwner, string hOptionFileName, string hRootFolder)
		{
			m_hError = new Error();
			m_hCommentOption = new CommentOption();
			m_hCommentOption.Init(hOptionFileName);

			m_hCommentGraphic = new CommentGraphic();
			m_hCommentGraphic.Init(this, hToolTipOwner);

			m_hCommentListView = new CommentListView();
			m_hCommentListView.Init(this, hCommentListView);

			m_hListView = new ListView();
			m_hListView.AddListView(hListView, hFolderNameControl, m_hCommentOption, m_hError);
			m_hListView.Init(this);

			m_hTreeView = new TreeView();
			m_hTreeView.Init(this, hTreeView);
			// ルートフォルダ: 子を展開させるためにダミーを付けます
			TreeNodeEx hRoot = new TreeNodeEx(hRootFolder, Win32.ILCreateFromPathW(hRootFolder));
			hRoot.Nodes.Add(new TreeNodeEx("ダミー"));
			hTreeView.Nodes.Add(hRoot);
			return true;
		}

		public System.Windows.Forms.ListView GetCommentListView()
		{
			return m_hCommentListView.GetCommentListView();
		}

		/// <summary>
		/// Opens the folder in the file list and adds it to the history.
		/// </summary>
		public bool ChangeFolder(IIdList hIIdList)
		{
			return m_hListView.ChangeFolder_MT(hIIdList, m_hCommentOption, m_hError, true);
		}

		/// <summary>
		/// Registers hForm for the shell's change notifications of the whole namespace.
		/// </summary>
		public bool SetChangeNotify(Form hForm)
		{
			Win32.SHChangeNotifyEntry entry = new Win32.SHChangeNotifyEntry();
			_ITEMIDLIST* pDesktop = null;
			Win32.SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL_DESKTOP, &pDesktop);
			entry.pidl = pDesktop;
			entry.fRecursive = 1;
			m_ChangeNotifyID = Win32.SHChangeNotifyRegister(hForm.Handle, SHCNRF_INTERRUPTLEVEL | SHCNRF_SHELLLEVEL,
				SHCNE_DELETE | SHCNE_RMDIR | NativeMethods.SHCNE_RENAMEFOLDER, WM_CHANGENOTIFY, 1, ref entry);
			Win32.ILFree(pDesktop);
			return m_ChangeNotifyID != 0;
		}

		public void ClearChangeNotify()
		{
			if (m_ChangeNotifyID != 0)
			{
				Win32.SHChangeNotifyDeregister(m_ChangeNotifyID);
				m_ChangeNotifyID = 0;
			}
		}

		/// <summary>
		/// Handles the change notification message and lets every other message pass.
		/// </summary>
		public void ChangeNotifyWndProc(ref Message m)
		{
			if (m.Msg != WM_CHANGENOTIFY)
			{
				return;
			}
			_ITEMIDLIST** ppIdList = (_ITEMIDLIST**)m.WParam.ToPointer();
			switch (m.LParam.ToInt32())
			{
				case SHCNE_DELETE:
					m_hListView.DeleteNode(ppIdList[0]);
					break;
				case SHCNE_RMDIR:
					m_hTreeView.RMDirectory(ppIdList[0]);
					m_hListView.DeleteNode(ppIdList[0]);
					break;
				case NativeMethods.SHCNE_RENAMEFOLDER:
					string hFrom = CreateFilePath(ppIdList[0]);
					foreach (TreeNode hNode in m_hTreeView.GetTreeView().Nodes.Find(hFrom, true))
					{
						// The node keeps a copy of the new ID list: the shell's own is only lent.
						_ITEMIDLIST* pIdListAll = Win32.ILClone(ppIdList[1]);
						((TreeNodeEx)hNode).Rename(Path.GetFileName(CreateFilePath(pIdListAll)), pIdListAll, Win32.ILFindLastID(pIdListAll));
					}
					break;
			}
		}

		/// <summary>
		/// The path of an ID list; an empty string for none.
		/// </summary>
		public static string CreateFilePath(_ITEMIDLIST* pIdList)
		{
			char* szPath = stackalloc char[Win32.MAX_PATH];
			if (Win32.SHGetPathFromIDListW(pIdList, szPath) == 0)
			{
				return "";
			}
			return new string(szPath);
		}

		public void Dispose()
		{
			if (m_hTreeView != null)
			{
				m_hTreeView.Dispose();
				m_hListView.Dispose();
				m_hCommentListView.Dispose();
				m_hCommentGraphic.Dispose();
				m_hCommentOption.Dispose();
			}
		}
	}
}
