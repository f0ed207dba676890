/*
 * Wraps a WinForms tree view for browsing shell folders. Init stores the parent filer and the
 * control, sets up images and hooks the expand and select events. Selecting a node passes it as an
 * IIdList to the parent's ChangeFolder. SetNode_MT fills a node's children once, on a worker
 * thread. The list of workers is pruned as threads are added, and the remaining workers are
 * aborted on dispose. RMDirectory converts an item ID list to a path and removes the nodes whose
 * full ID list matches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using cliext;

namespace OutStickies_DLL
{
public unsafe partial class TreeView : IDisposable
{
	private OutStickiesFiler m_hParent;
	private System.Windows.Forms.TreeView m_hTreeView;
	/// <summary>
	/// Holds the threads started by SetNode_MT. Finished threads are pruned on each add, and the
	/// rest are aborted on dispose.
	/// </summary>
	private readonly List<Thread> m_ThreadList;


//----------------------
//　コンストラクタ
//----------------------
	public TreeView()
	{
		m_ThreadList = new List<Thread>();
	}
//----------------------
//　デストラクタ
//----------------------
	~TreeView()
	{
		// The finalizer does the same work as Dispose(true), so the listed threads are aborted
		// here too.
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		// Both dispose paths only abort the worker threads; the tree view control itself is not
		// disposed here.
		DeleteAllThread();
	}
//------------------------
//　初期化
//------------------------
	public bool Init(OutStickiesFiler hParent, System.Windows.Forms.TreeView hTreeView)
	{
		m_hParent = hParent;
		m_hTreeView = hTreeView;
		SetSystemImage();

		// Init must run before any node is expanded or selected, because these handlers use
		// m_hParent and m_hTreeView.
		hTreeView.BeforeExpand += new TreeViewCancelEventHandler( BeforeExpand );
		hTreeView.AfterSelect += new TreeViewEventHandler( AfterSelect );

		return true;
	}

//-------------------------
//　ツリービューを返す(TreeView.Handle用)
//-------------------------
	public System.Windows.Forms.TreeView GetTreeView()
	{
		return m_hTreeView;
	}

//-------------------------
//　子ノード格納（マルチスレッド）
//-------------------------
	private delegate IntPtr GetHWNDDelegate(TreeNodeEx ex);

	public bool SetNode_MT(TreeNodeEx ex, IShellFolder* m_pFolder)
	{
		// The isOpenFolder flag makes the child lookup run at most once per node; later calls just
		// return true.
		if( ex.isOpenFolder == false )	//サブフォルダ取得済みか判定
		{
			ex.isOpenFolder = true;
		
			//すでにサブフォルダが取られていたら削除
			ex.Nodes.Clear();

			//新スレッドにフォルダ構成を調べさせる
			Thread newThread = new Thread( new ParameterizedThreadStart( SetNode_MTfunc ) );
			// The node is passed as the thread parameter, and the thread is recorded only after it
			// has started.
			newThread.Start( ex );
			AddThread( newThread );
		}
		return true;
	}

	private static IntPtr GetHWND(TreeNodeEx ex)
	{
		return ex.TreeView.Handle;
	}

	private delegate void SetTreeNodeDelegate(TreeNodeEx ex, TreeNodeEx node);
	private static void SetTreeNode(TreeNodeEx ex, TreeNodeEx node)
	{
		//ノードのテキストとイメージをセットし、ツリービューに追加
		ex.Nodes.Add( node );
		SetIcon( node );
		// Name holds the file path so that RMDirectory can locate the node with Nodes.Find.
		node.Name = node.GetFilePath();

		//サブフォルダがあるなら子ノードとしてフォルダ記号を表示させる
		SarchHasFolder( node );
	}


	private delegate void OpenTreeNodeDelegate(TreeNodeEx ex);
	private static void OpenTreeNode_MT(TreeNodeEx ex)
	{
		ex.Expand();
	}

//-------------------------
//　ディレクトリ削除
//-------------------------
	public bool RMDirectory(_ITEMIDLIST* pidl)
	{
		// 131070 bytes leaves room for 65535 UTF-16 characters of converted path.
		char* szPath = (char*)Marshal.AllocHGlobal(131070);
		SHGetPathFromIDListW(pidl, szPath);	//絶対パスに変換
		// The String(char*) constructor reads up to the first null character.
		String hPath = new String(szPath);
		Marshal.FreeHGlobal((IntPtr)szPath);

	  TreeNode[] nodes;
	  // Passing true searches every level for nodes whose Name equals the path set by SetTreeNode.
	  nodes = m_hTreeView.Nodes.Find(hPath, true);
	  if( 0 < nodes.Length )
	  {
		 //pathが一致し、ILIsEqualでも一致した場合構成を更新
		 for( int i=0; i<nodes.Length; i++ ){
			TreeNodeEx hNode = (TreeNodeEx)(nodes[i]);
			// A path match alone is not enough; a nonzero ILIsEqual result means the two ID lists
			// are equal.
			if( ILIsEqual( pidl, hNode.GetIdListAll() ) != 0 ){
			   		 hNode.Remove();
			   		 hNode.Dispose();
			}
		 }
	  }

		return true;
	}

//-------------------------
//　セレクトイベント
//-------------------------
	private void AfterSelect(Object sender, TreeViewEventArgs e)
	{
		// Every node in this tree is expected to implement IIdList; otherwise the cast throws.
		IIdList pIdList = (IIdList)(e.Node);
		m_hParent.ChangeFolder(pIdList);
	}

//**************************************
//　補助関数
//**************************************

//************************
//　スレッド一覧を更新
//************************
	private void AddThread(Thread thread)
	{
		int it;

		//すでに終わったスレッドを削除
		it = 0;
		// The index advances only when a thread is kept, because RemoveAt shifts later items down.
		// For example, [dead, alive] removes index 0 and then keeps the live thread at index 0.
		while( it != m_ThreadList.Count )
			if( m_ThreadList[it].IsAlive )
				++it;
			else
				m_ThreadList.RemoveAt(it);

		m_ThreadList.Add( thread );
	}
//************************
//　スレッド破棄
//************************
	private void DeleteAllThread()
	{
		int it;

		it = 0;
		while( it != m_ThreadList.Count ){
			// Aborted threads stay in the list.
			m_ThreadList[it].Abort();
			++it;
		}
	}

	[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
	private static extern bool SHGetPathFromIDListW(_ITEMIDLIST* pidl, char* pszPath);

	[DllImport("shell32.dll")]
	private static extern int ILIsEqual(_ITEMIDLIST* pidl1, _ITEMIDLIST* pidl2);

}
}
